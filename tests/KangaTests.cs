/*
 * Tests the server client's requests, its JSON decoder, server documents filled from decoded
 * hashtables and the analytics user-acquisition events. FromJson decodes text into a Hashtable and
 * hands it to a new document's FromHashtable; LogWhile gathers Unity log messages during an
 * action, which is how the tests see which analytics events went out. Timestamps and sent flags
 * for the events persist through SaveDataManager, so repeated calls within a test build on each
 * other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Core.Utils;
using Kanga;
using KangaObjects;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class KangaTests : SceneTest
	{
		/// <summary>
		/// Save-data category under which the analytics events keep their timestamp lists as JSON
		/// arrays.
		/// </summary>
		private const string TIMESTAMPS = "analytics_UA_events_timeStamps";

		/// <summary>
		/// The text must decode to a JSON object; a top-level array would fail the cast to
		/// Hashtable.
		/// </summary>
		private static T FromJson<T>(string json) where T : ServerObjectDocument, new()
		{
			T document = new T();
			document.FromHashtable((Hashtable)JSON.JsonDecode(json));
			return document;
		}

		private static List<string> LogWhile(Action action)
		{
			List<string> lines = new List<string>();
			// Only the message text is kept; stack trace and log type are dropped.
			Application.LogCallback listener = (condition, stackTrace, type) => lines.Add(condition);
			Application.logMessageReceived += listener;
			try
			{
				action();
			}
			finally
			{
				Application.logMessageReceived -= listener;
			}
			return lines;
		}

		[Fact]
		public void RequestUsesOnlyTheCacheUntilSignInAndCarriesTheUTCOffset()
		{
			string zone = Environment.GetEnvironmentVariable("TZ");
			try
			{
				Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
				// ClearCachedData makes the local time zone be read again, so the new TZ value
				// takes effect; the finally block restores the old value the same way.
				TimeZoneInfo.ClearCachedData();
				Request request = new Request();
				Assert.Equal(9, request.utcOffset);
				// Before a player id is known a request may only use the cache; setting the id
				// lifts that for requests built afterwards.
				Assert.True(request.onlyUseCache);

				Server.Instance.AuthDetails.authPlayerId = "player-1";
				Assert.False(new Request().onlyUseCache);
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", zone);
				TimeZoneInfo.ClearCachedData();
			}
		}

		[Fact]
		public void RequestDataComesBackFromItsJson()
		{
			RequestData data = new RequestData { uri = "players/1" };
			data.args["count"] = 3;
			data.args["quote"] = "say \"hi\"\n";
			data.args["nested"] = new Hashtable { { "level", 2 } };

			RequestData copy = new RequestData();
			// Round trip through GetJson and the decoder: quotes, newline and the nested table
			// must come back unchanged.
			copy.FromHashtable((Hashtable)JSON.JsonDecode(data.GetJson()));

			Assert.Equal("players/1", copy.uri);
			Assert.Equal(data.time, copy.time);
			// The count must decode as a boxed int, since a boxed long 3 would not equal 3 here.
			Assert.Equal(3, copy.args["count"]);
			Assert.Equal("say \"hi\"\n", copy.args["quote"]);
			Assert.Equal(2, ((Hashtable)copy.args["nested"])["level"]);
		}

		[Fact]
		public void TextThatIsNotJsonDecodesToNull()
		{
			// Truncated or non-JSON text gives null rather than an exception.
			Assert.Null(JSON.JsonDecode("{\"a\": "));
			Assert.Null(JSON.JsonDecode("not json"));
			Assert.Equal(1.5, JSON.JsonDecode("1.5"));
			// Numbers decode to double when fractional and to long when beyond the int range.
			Assert.Equal(5000000000L, JSON.JsonDecode("5000000000"));
		}

		[Fact]
		public void ServerDocumentsAreFilledFromTheServersJson()
		{
			// The server's snake_case keys fill the matching fields, and the list of rules becomes
			// rule objects in order.
			Currency currency = FromJson<Currency>("{\"id\":\"c1\",\"code\":\"gold\",\"gifted_at_registration\":50,\"purchase_rules\":[{\"id\":\"r1\"},{\"id\":\"r2\"}]}");
			Assert.Equal("c1", currency.id);
			Assert.Equal("gold", currency.code);
			Assert.Equal(50, currency.giftedAtRegistration);
			Assert.Equal(new[] { "r1", "r2" }, currency.purchaseRules.Select(rule => rule.id));

			CrossPromotionAd ad = FromJson<CrossPromotionAd>("{\"actioned_url\":\"https://example.invalid/go\",\"timer_ms\":5000000000,\"loop_count\":2}");
			Assert.Equal("https://example.invalid/go", ad.actionUrl);
			Assert.Equal(5000000000L, ad.timer);
			Assert.Equal(2, ad.loopCount);

			Bank bank = FromJson<Bank>("{\"balances\":{\"gold\":10,\"gems\":3}}");
			Assert.Equal(new Dictionary<string, int> { { "gold", 10 }, { "gems", 3 } }, bank.balances);

			Inventory inventory = FromJson<Inventory>("{\"balances\":{\"sword\":2}}");
			Assert.Equal(2, inventory.GetInventoryItemBalance("sword"));
			Assert.Equal(0, inventory.GetInventoryItemBalance("shield"));

			GameSettings settings = FromJson<GameSettings>("{\"ad_settings\":{\"id\":\"all\"}}");
			Assert.Equal("all", settings.GetAdSettings().id);
			// A second FromHashtable without ad_settings leaves the earlier value in place; with
			// both set, GetAdSettings returns the android entry.
			settings.FromHashtable((Hashtable)JSON.JsonDecode("{\"ad_settings_android\":{\"id\":\"android\"}}"));
			Assert.Equal("android", settings.GetAdSettings().id);
			Assert.Equal("all", settings.adSettings.id);
		}

		[Fact]
		public void CrossPromotionLocationIntParamsFallBackWhenMissing()
		{
			CrossPromotionLocationInfo location = FromJson<CrossPromotionLocationInfo>("{\"name\":\"menu\",\"show_ads\":true,\"custom_settings\":{\"max\":3,\"none\":null}}");
			Assert.Equal("menu", location.name);
			Assert.True(location.showAds);
			Assert.Equal(3, location.GetIntParam("max", 7));
			// A null or absent setting returns the given fallback, as does a null settings table.
			Assert.Equal(7, location.GetIntParam("none", 7));
			Assert.Equal(7, location.GetIntParam("absent", 7));

			location.customSettings = null;
			Assert.Equal(7, location.GetIntParam("max", 7));
		}

		[Fact]
		public void GameSettingsComeFromTheShippedDocument()
		{
			GameSettings settings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
			GameSettings.UserAdquisitionEventsSettings events = settings.userAdquisitionEventsSettings;
			// The shipped thresholds: 3 sessions or 600000 ms of play within 86400000 ms, and 2 ad
			// clicks; the event names below are built from them.
			Assert.Equal((3, 86400000), (events.YSessionsInXMilliseconds.Y, events.YSessionsInXMilliseconds.X));
			Assert.Equal((600000, 86400000), (events.YTimeSpentInXMilliseconds.Y, events.YTimeSpentInXMilliseconds.X));
			Assert.Equal(2, events.YAdsClickedInXMilliseconds.Y);
			Assert.NotNull(settings.GetAdSettings());
		}

		[Fact]
		public void SessionsEventIsSentOnceWhenYSessionsFallWithinX()
		{
			List<string> log = LogWhile(() =>
			{
				AnalyticUAEvents.TryToSendEventYSessionsInXHours();
				AnalyticUAEvents.TryToSendEventYSessionsInXHours();
			});
			Assert.Empty(log);
			// Two sessions stay below Y=3: nothing is logged, but both timestamps are saved.
			Assert.Equal(2, ((ArrayList)JSON.JsonDecode(SaveDataManager.GetString(TIMESTAMPS, AnalyticUAEvents.EVENT_YSESSIONINXHOURS_ID, null))).Count);

			log = LogWhile(() =>
			{
				AnalyticUAEvents.TryToSendEventYSessionsInXHours();
				AnalyticUAEvents.TryToSendEventYSessionsInXHours();
				AnalyticUAEvents.TryToSendEventYSessionsInXHours();
			});
			Assert.Equal(new[] { "Analytics event: 3SessionsIn86400000Milliseconds" }, log);
			// The third session reaches Y and the event is logged once; the flag saved under "Y_X"
			// keeps the fourth and fifth calls from sending it again.
			Assert.True(SaveDataManager.GetBool(AnalyticUAEvents.EVENT_YSESSIONINXHOURS_ID, "3_86400000", false));
		}

		[Fact]
		public void AdCounterEventsAreSentOnceAtTheirThresholds()
		{
			(Action send, int y, string name)[] counters =
			{
				(AnalyticUAEvents.TryToSendEventYAdsWatchedInXHours, 5, "5AdsWatchedIn86400000Milliseconds"),
				(AnalyticUAEvents.TryToSendEventYInterAdsWatchedInXHours, 3, "3InterAdsWatchedIn86400000Milliseconds"),
				(AnalyticUAEvents.TryToSendEventYRewardAdsWatchedInXHours, 3, "3RewardAdsWatchedIn86400000Milliseconds"),
				(AnalyticUAEvents.TryToSendEventYPlayableAdsWatchedInXHours, 2, "2PlayableAdsWatchedIn86400000Milliseconds"),
				(AnalyticUAEvents.TryToSendEventYAdsClickedInXHours, 2, "2AdsClickedIn86400000Milliseconds"),
			};
			foreach ((Action send, int y, string name) in counters)
			{
				List<string> log = LogWhile(() =>
				{
					// 2·Y calls for each counter, yet each event must be logged exactly once.
					for (int i = 0; i < y * 2; i++)
					{
						send();
					}
				});
				Assert.Equal(new[] { "Analytics event: " + name }, log);
			}
		}

		[Fact]
		public void TimeSpentEventIsSentWhenPeriodsAddUpToY()
		{
			string id = AnalyticUAEvents.EVENT_YTIMESPENTINXHOURS_ID;
			long now = Date.GetEpochTimeMills();
			// An earlier run left two periods of 300000 ms each.
			SaveDataManager.SetString(TIMESTAMPS, id + "Begin", JSON.JsonEncode(new ArrayList { now - 900000, now - 500000 }));
			SaveDataManager.SetString(TIMESTAMPS, id + "End", JSON.JsonEncode(new ArrayList { now - 600000, now - 200000 }));

			List<string> log = LogWhile(() =>
			{
				AnalyticUAEvents.BeginYTimeSpentInXHours();
				AnalyticUAEvents.EndYTimeSpentInXHours();
			});
			// The saved periods sum to 600000 ms, equal to Y, so the near-zero period from this
			// Begin and End is enough to send the event.
			Assert.Equal(new[] { "Analytics event: 600000TimeSpentIn86400000Milliseconds" }, log);
			Assert.True(SaveDataManager.GetBool(id, "600000_86400000", false));
		}

		[Fact]
		public void AnEndWithoutItsBeginClearsBothSavedLists()
		{
			// The time-spent lists are loaded once a run, so this run is a fresh load of the game.
			AssemblyLoadContext run = new AssemblyLoadContext("fresh run", true);
			try
			{
				Assembly game = run.LoadFromAssemblyPath(typeof(AnalyticUAEvents).Assembly.Location);
				// Types from the new context differ from the compile-time ones, so every call goes
				// through reflection.
				Func<string, string, object[], object> call = (type, method, args) => game.GetType(type).GetMethod(method).Invoke(null, args);
				string id = AnalyticUAEvents.EVENT_YTIMESPENTINXHOURS_ID;
				long now = Date.GetEpochTimeMills();
				call("Core.Utils.SaveDataManager", "SetString", new object[] { TIMESTAMPS, id + "Begin", "[" + (now - 900000) + "," + (now - 800000) + "]" });
				call("Core.Utils.SaveDataManager", "SetString", new object[] { TIMESTAMPS, id + "End", "[]" });

				// With two begins and no ends, End has no begin to pair with, and both saved lists
				// must end up empty.
				call("Kanga.AnalyticUAEvents", "EndYTimeSpentInXHours", null);

				Assert.Equal("[]", call("Core.Utils.SaveDataManager", "GetString", new object[] { TIMESTAMPS, id + "Begin", null }));
				Assert.Equal("[]", call("Core.Utils.SaveDataManager", "GetString", new object[] { TIMESTAMPS, id + "End", null }));
			}
			finally
			{
				run.Unload();
			}
		}
	}
}
