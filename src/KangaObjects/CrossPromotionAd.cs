/*
 * Server document for a cross-promotion ad, adding its location, name, index, video and backup
 * image URLs, loop count, status, action URL and timer to the base mappings.
 */
using Core.Utils;

namespace KangaObjects
{
	[System.Serializable]
	public class CrossPromotionAd : Kanga.ServerObjectDocument
	{
		public string locationId;
		public string name;
		public int adIndex;
		public string videoUrl;
		public int loopCount;
		public string status;
		public string actionUrl;
		public string backupImageUrl;
		public long timer;

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping( "location_id", () => this.locationId, false );
			AddMapping( "name", () => this.name, false );
			AddMapping( "ad_index", () => this.adIndex, false );
			AddMapping( "video_url", () => this.videoUrl, false );
			AddMapping( "loop_count", () => this.loopCount, false );
			AddMapping( "status", () => this.status, false );
			// Filled from the server key "actioned_url".
			AddMapping( "actioned_url", () => this.actionUrl, false );
			AddMapping( "backup_image_url", () => this.backupImageUrl, false );
			// The timer value is read from the "timer_ms" key.
			AddMapping( "timer_ms", () => this.timer, false );
		}
	}
}
