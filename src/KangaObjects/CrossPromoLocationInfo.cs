using System.Collections;

namespace KangaObjects
{
	public static class CrossPromotionLocationExtension
	{
		/// <summary>
		/// Returns an int value from the customSettings.
		/// </summary>
		/// <param name="param">Key of the value in the customSettings.</param>
		/// <param name="fallbackValue">Will return this value if the param doesn't exists.</param>
		public static int GetIntParam( this CrossPromotionLocationInfo config, string param, int fallbackValue = 0 )
		{
			// Falls back when customSettings is null, the key is absent, or the stored value is
			// null.
			if ( config.customSettings != null && config.customSettings.ContainsKey( param ) )
			{
				// The cast unboxes, so the value must be a boxed int. A long or double stored
				// there throws InvalidCastException.
				return ( config.customSettings[param] == null ) ? fallbackValue : (int) config.customSettings[param];
			}
			return fallbackValue;
		}
	}

	[System.Serializable]
	public class CrossPromotionLocationInfo : Kanga.ServerObjectDocument
	{
		public string name;
		public bool mute;
		public bool showAds;
		public bool dailyReset;
		public Hashtable customSettings;

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping( "name", () => this.name, false );
			AddMapping( "mute", () => this.mute, false );
			AddMapping( "show_ads", () => this.showAds, false );
			AddMapping( "daily_reset", () => this.dailyReset, false );
	        AddMapping("custom_settings", () => this.customSettings, false);
		}
	}
}
