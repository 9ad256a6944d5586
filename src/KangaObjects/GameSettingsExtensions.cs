/*
 * Returns the Android ad settings when they are present, otherwise the general ad settings.
 */
namespace KangaObjects
{
	public static class GameSettingsExtensions
	{
        public static GameSettings.AdSettings GetAdSettings(this GameSettings obj)
        {
            if (obj.adSettingsAndroid != null)
            {
                return obj.adSettingsAndroid;
            }
            return obj.adSettings;

        }
    }
}
