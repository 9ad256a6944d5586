/*
 * Describes the game settings document. GameSettings maps three top-level keys onto nested
 * documents, and UserAdquisitionEventsSettings maps seven keys onto YInXMilliseconds, each holding
 * a pair of ints. One FromHashtable call on the root fills the whole tree, because ConvertValue
 * recurses into each nested Hashtable. Keys missing from the JSON leave their fields null or zero.
 */
namespace KangaObjects
{
	[System.Serializable]
	public class GameSettings : Kanga.ServerObjectDocument
	{
		public AdSettings adSettings;
		public AdSettings adSettingsAndroid;
		public UserAdquisitionEventsSettings userAdquisitionEventsSettings;

		protected override void AddMappings()
		{
			// The base call also maps "id", so every nested document reads its own id.
			base.AddMappings();
			AddMapping( "ad_settings", () => this.adSettings, false );
			AddMapping( "ad_settings_android", () => this.adSettingsAndroid, false );
			AddMapping( "user_adquisition_events_settings", () => this.userAdquisitionEventsSettings, false );
		}

		/// <summary>
		/// Maps nothing beyond the base, so only the "id" of an ad settings object is read.
		/// </summary>
		[System.Serializable]
		public class AdSettings : Kanga.ServerObjectDocument
		{
		}

		/// <summary>
		/// Each user acquisition event fires once Y is reached within X milliseconds.
		/// </summary>
		[System.Serializable]
		public class UserAdquisitionEventsSettings : Kanga.ServerObjectDocument
		{
			public YInXMilliseconds YSessionsInXMilliseconds;
			public YInXMilliseconds YTimeSpentInXMilliseconds;
			public YInXMilliseconds YAdsWatchedInXMilliseconds;
			public YInXMilliseconds YInterAdsWatchedInXMilliseconds;
			public YInXMilliseconds YRewardAdsWatchedInXMilliseconds;
			public YInXMilliseconds YPlayableAdsWatchedInXMilliseconds;
			public YInXMilliseconds YAdsClickedInXMilliseconds;

			protected override void AddMappings()
			{
				base.AddMappings();
				AddMapping( "y_sessions_in_x_milliseconds", () => this.YSessionsInXMilliseconds, false );
				AddMapping( "y_time_spent_in_x_milliseconds", () => this.YTimeSpentInXMilliseconds, false );
				AddMapping( "y_ads_watched_in_x_milliseconds", () => this.YAdsWatchedInXMilliseconds, false );
				AddMapping( "y_inter_ads_watched_in_x_milliseconds", () => this.YInterAdsWatchedInXMilliseconds, false );
				AddMapping( "y_reward_ads_watched_in_x_milliseconds", () => this.YRewardAdsWatchedInXMilliseconds, false );
				AddMapping( "y_playable_ads_watched_in_x_milliseconds", () => this.YPlayableAdsWatchedInXMilliseconds, false );
				AddMapping( "y_ads_clicked_in_x_milliseconds", () => this.YAdsClickedInXMilliseconds, false );
			}
		}

		[System.Serializable]
		public class YInXMilliseconds : Kanga.ServerObjectDocument
		{
			/// <summary>
			/// Ints, so {"y":3,"x":600000} gives Y = 3 and X = 600000. An X above 2147483647 ms,
			/// about 24.8 days, does not fit and throws during conversion.
			/// </summary>
			public int Y;
			public int X;

			protected override void AddMappings()
			{
				base.AddMappings();
				AddMapping( "y", () => this.Y, false );
				AddMapping( "x", () => this.X, false );
			}
		}
	}
}
