using System.Globalization;
using UnityEngine;

namespace Gameplay
{
	/// <summary>
	/// PlayerPrefs keeps no long, so a long is kept as its text.
	/// </summary>
	public static class PlayerPrefsExtension
	{
		public static long GetLong(string key, long defaultValue)
		{
			return long.TryParse(PlayerPrefs.GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out long value) ? value : defaultValue;
		}

		public static void SetLong(string key, long value)
		{
			PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}
	}
}
