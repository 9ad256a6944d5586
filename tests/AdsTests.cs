using System;
using System.Collections.Generic;
using System.Linq;
using Core.Ads;
using Core.Audio;
using Core.Events;
using Core.Utils;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// One AdsManager serves the whole class, as in the game: its handlers stay subscribed to the
	/// networks' events for the life of the program, and nothing enables ads again after a
	/// purchase, so the purchase comes last.
	/// </summary>
	[TestCaseOrderer("Tests.DeclarationOrderer", "Game.Tests")]
	public class AdsTests
	{
		private readonly AdsManager m_ads = AdsManager.Instance;
		private readonly List<string> m_log = new List<string>();

		/// <summary>
		/// xUnit builds a new instance per test, so each starts with empty PlayerPrefs and only
		/// "level_end" allowed; the AdsManager is shared.
		/// </summary>
		public AdsTests()
		{
			PlayerPrefs.DeleteAll();
			m_ads.SetCanShowIntersitialAtLocationDelegate(location => location == "level_end");
		}

		private void Log(string condition, string stackTrace, LogType type)
		{
			m_log.Add(condition);
		}

		/// <summary>
		/// Records the result only if show calls back before returning; a later callback leaves
		/// null.
		/// </summary>
		private AdsManager.VideoResult? Play(Action<Action<AdsManager.VideoResult>, string> show)
		{
			AdsManager.VideoResult? result = null;
			show(r => result = r, "shop");
			return result;
		}

		[Fact]
		public void InterstitialWithoutAGateOrRefusedOrFailingCallsOnFinishAtOnce()
		{
			int finished = 0;
			m_ads.SetCanShowIntersitialAtLocationDelegate(null);
			Assert.False(m_ads.TryToShowInterstitial("level_end", () => finished++));
			m_ads.SetCanShowIntersitialAtLocationDelegate(location => false);
			Assert.False(m_ads.TryToShowInterstitial("level_end", () => finished++));
			Assert.Equal(2, finished);

			m_ads.SetCanShowIntersitialAtLocationDelegate(location => true);
			m_ads.LoadInterstitial();
			AdsProviderBase.FailNext(509);
			// Subscribed only around the failing call, and removed in finally, since the static
			// event outlives the test.
			Application.logMessageReceived += Log;
			try
			{
				m_ads.TryToShowInterstitial("level_end", () => finished++);
			}
			finally
			{
				Application.logMessageReceived -= Log;
			}
			Assert.Equal(3, finished);
			Assert.Contains("Analytics event: ad_interstitial_show_failed location=level_end ads_provider_error=509", m_log);
			Assert.True(AudioManager.Instance.AudioEnabled);
		}

		[Fact]
		public void InterstitialShowsAtAnAllowedLocationAndFinishesAfterItCloses()
		{
			int finished = 0;
			bool? audioDuringAd = null;
			// Reads the audio state at the moment the ad is displayed, to show it is off during
			// the ad.
			Application.LogCallback listener = (condition, stackTrace, type) =>
			{
				if (condition.Contains("ad_interstitial_displayed"))
				{
					audioDuringAd = AudioManager.Instance.AudioEnabled;
				}
			};
			AudioManager.Instance.SetAudioEnable(true, false, false);
			Application.logMessageReceived += Log;
			Application.logMessageReceived += listener;
			try
			{
				// Refused by the gate, yet onFinish still runs: that is the first of the two
				// finishes.
				Assert.False(m_ads.TryToShowInterstitial("menu", () => finished++));
				m_ads.LoadInterstitial();
				Assert.True(m_ads.TryToShowInterstitial("level_end", () => finished++));
			}
			finally
			{
				Application.logMessageReceived -= Log;
				Application.logMessageReceived -= listener;
			}
			Assert.Equal(2, finished);
			Assert.Equal(1, SaveDataManager.GetInt("interstitials_watched", 0));
			Assert.Contains("Analytics event: ad_interstitial_displayed location=level_end", m_log);
			Assert.Contains("Analytics event: ad_interstitial_closed location=level_end", m_log);
			Assert.False(audioDuringAd);
			Assert.True(AudioManager.Instance.AudioEnabled);
		}

		[Fact]
		public void CrossPromotionInterstitialShowsInsteadOfTheNetworksAd()
		{
			Action close = null;
			int finished = 0;
			m_ads.SetCrossPromotionInterstialDelegates((closeCallback, location) => close = closeCallback, () => true, null, () => false);
			try
			{
				Assert.True(m_ads.TryToShowInterstitial("level_end", () => finished++));
				Assert.True(m_ads.IsCrossPromotionInterstitialActive());
				Assert.Equal(0, finished);
				Assert.Equal(0, SaveDataManager.GetInt("interstitials_watched", 0));

				close();
				Assert.False(m_ads.IsCrossPromotionInterstitialActive());
				Assert.Equal(1, finished);
			}
			finally
			{
				m_ads.SetCrossPromotionInterstialDelegates(null, () => false, null, () => false);
			}
		}

		[Fact]
		public void RewardedVideoCallsBackHowItEnded()
		{
			Assert.Equal(AdsManager.VideoResult.Finished, Play(m_ads.ShowUserRequestedAd));
			AdsProviderBase.FailNext(520);
			Assert.Equal(AdsManager.VideoResult.FailedNoInternet, Play(m_ads.ShowUserRequestedAd));
			AdsProviderBase.FailNext(3);
			Assert.Equal(AdsManager.VideoResult.Failed, Play(m_ads.ShowUserRequestedAd));

			AdsManager.VideoResult? result = null;
			AdsProviderBase.CloseNextVideoBeforeReward();
			m_ads.ShowUserRequestedAd(r => result = r, "shop");
			// 7 frames of 0.25 s is 1.75 s with no result; 9 frames, 2.25 s, gives Skipped.
			SceneTest.Frames(7, 0.25f);
			Assert.Null(result);
			SceneTest.Frames(2, 0.25f);
			Assert.Equal(AdsManager.VideoResult.Skipped, result);
			Assert.True(AudioManager.Instance.AudioEnabled);
		}

		[Fact]
		public void PlayableAdFinishesOnlyWhenRewardedBeforeItCloses()
		{
			Assert.Equal(AdsManager.VideoResult.Finished, Play((onFinish, location) => m_ads.ShowPlayableAd(onFinish, location)));
			AdsProviderBase.CloseNextVideoBeforeReward();
			// Closed before the reward, a playable ad reports Failed where a rewarded video
			// reports Skipped.
			Assert.Equal(AdsManager.VideoResult.Failed, Play((onFinish, location) => m_ads.ShowPlayableAd(onFinish, location)));
			AdsProviderBase.FailNext(520);
			Assert.Equal(AdsManager.VideoResult.FailedNoInternet, Play((onFinish, location) => m_ads.ShowPlayableAd(onFinish, location)));
			Assert.True(AudioManager.Instance.AudioEnabled);
		}

		[Fact]
		public void BannerLoadsAfterTheStoreIsFetchedAndRetriesAfterTwiceTheWait()
		{
			AdsProviderBase banner = m_ads.GetBannerAdsProvider();
			MarketEvents.SendProductsFetchedEvent();
			// 19 frames, 4.75 s, is just short of the first load, which comes by 5.25 s and is
			// made to fail.
			SceneTest.Frames(19, 0.25f);
			Assert.False(banner.BannerShown);
			AdsProviderBase.FailNext(1);
			SceneTest.Frames(2, 0.25f);
			Assert.False(banner.BannerShown);

			// The failed load is retried after 10 s, twice the first wait.
			SceneTest.Frames(38, 0.25f);
			Assert.False(banner.BannerShown);
			// 9.5 s further on nothing shows; 1.5 s more and the retry has loaded the banner.
			SceneTest.Frames(6, 0.25f);
			Assert.True(banner.BannerShown);

			m_ads.SetBannerPosition(AdsManager.BannerPosition.TOP);
			Assert.Equal(AdsManager.BannerPosition.TOP, banner.BannerPosition);
			m_ads.EnableBannerAds(false);
			Assert.False(banner.BannerShown);
			InventoryEvents.SendInventoryFetchedEvent(false);
			Assert.False(banner.BannerShown);
			m_ads.EnableBannerAds(true);
			Assert.True(banner.BannerShown);
		}

		[Fact]
		public void NoAdsTimeHoldsInterstitialsUntilItPassesAndThePurchaseStopsAds()
		{
			m_ads.GiveFreeNoAdsTime(150);
			long end = m_ads.GetFreeNoAdsTime();
			// The second grant extends the stored end, an epoch time in milliseconds, by 150
			// rather than counting from now.
			m_ads.GiveFreeNoAdsTime(150);
			Assert.Equal(end + 150, m_ads.GetFreeNoAdsTime());
			Assert.False(m_ads.GetBannerAdsProvider().BannerShown);
			Assert.False(m_ads.TryToShowInterstitial("level_end"));

			// Sleeps to end + 200, 50 ms past the extended end; Max keeps the wait at zero or more
			// for Thread.Sleep.
			System.Threading.Thread.Sleep((int)Math.Max(0, end + 200 - Date.GetEpochTimeMills()));
			Assert.True(m_ads.TryToShowInterstitial("level_end"));
			Assert.Equal(0, m_ads.GetFreeNoAdsTime());
			Assert.True(m_ads.GetBannerAdsProvider().BannerShown);

			List<bool> available = new List<bool>();
			Action<bool> listener = available.Add;
			AdEvents.AdsAvailable += listener;
			try
			{
				m_ads.OnPurchasedNoAds();
			}
			finally
			{
				AdEvents.AdsAvailable -= listener;
			}
			Assert.Equal(new[] { false }, available);
			Assert.False(m_ads.GetBannerAdsProvider().BannerShown);
			Assert.True(m_ads.IsInterstitialReady());
			Assert.False(m_ads.TryToShowInterstitial("level_end"));
		}
	}
}
