// Stand-in for the Unity engine, which is the host of these scripts and is not rebuilt here:
// attributes, the console, player prefs, random numbers, resources and device info.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }

		public string menuName { get; set; }

		public int order { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent)
		{
		}
	}

	public enum ScreenOrientation
	{
		Portrait = 1
	}

	public enum LogType
	{
		Error = 0,
		Log = 3
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void SendLogMessage(object message, LogType type)
		{
			Console.WriteLine(message);
			logMessageReceived?.Invoke(message?.ToString(), string.Empty, type);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Application.SendLogMessage(message, LogType.Log);
		}

		public static void LogError(object message)
		{
			Application.SendLogMessage(message, LogType.Error);
		}
	}

	/// <summary>
	/// Kept in memory for the process.
	/// </summary>
	public static class PlayerPrefs
	{
		/// <summary>
		/// Unity writes these to disk, so they last across runs; here they end with the process.
		/// </summary>
		private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0)
		{
			return s_values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			s_values[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return s_values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			s_values[key] = value;
		}

		public static bool HasKey(string key)
		{
			return s_values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			s_values.Remove(key);
		}

		public static void DeleteAll()
		{
			s_values.Clear();
		}
	}

	public static class Random
	{
		private static System.Random s_random = new System.Random();

		public static void InitState(int seed)
		{
			s_random = new System.Random(seed);
		}

		/// <summary>
		/// From min to max, max excluded.
		/// </summary>
		public static int Range(int minInclusive, int maxExclusive)
		{
			return s_random.Next(minInclusive, maxExclusive);
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>
		/// Reads Resources/path.json beside the program; null when there is none.
		/// </summary>
		public static T Load<T>(string path) where T : TextAsset, new()
		{
			// Only .json files are found here; Unity also loads .txt and .bytes text assets.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			return File.Exists(file) ? new T { name = Path.GetFileName(path), text = File.ReadAllText(file) } : null;
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// In megabytes, as this machine reports it.
		/// </summary>
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

		public static int processorCount => Environment.ProcessorCount;
	}
}
