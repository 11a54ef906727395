// Stands in for the Unity engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return EngineHost.Platform; } }
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
		public static string temporaryCachePath { get { return EngineHost.TemporaryCachePath; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get { return EngineHost.LoadedScene; } }

		/// <summary>
		/// OpenURL only records and logs the URL, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); EngineHost.Log("Log", "OpenURL: " + url); }
		public static void Quit() { EngineHost.Log("Log", "Application.Quit"); EngineHost.Quit(); }
		public static void LoadLevel(string name) { EngineHost.RequestScene(name); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string FilePath { get { return Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json"); } }
		internal static void ResetCache() { values = null; }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, JsonElement>();
					try
					{
						if (File.Exists(FilePath))
							values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? values;
					}
					catch (Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
				}
				return values;
			}
		}
		/// <summary>
		/// Every set writes the whole store to PlayerPrefs.json at once, where Unity keeps changes
		/// in memory until Save or quit.
		/// </summary>
		static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}

	public enum ScreenOrientation { Portrait = 1 }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 1136;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
		internal static void Reset() { width = 640; height = 1136; fullScreen = true; orientation = ScreenOrientation.Portrait; sleepTimeout = SleepTimeout.SystemSetting; }
	}

	public enum KeyCode { None = 0, Escape = 27, R = 114 }

	public static class Input
	{
		public static Vector3 mousePosition { get { return EngineHost.MousePosition; } }
		public static Vector3 acceleration { get { return EngineHost.Acceleration; } }
		public static int touchCount { get { return EngineHost.TouchCount; } }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool GetMouseButton(int button) { return EngineHost.MouseButton(button, 0); }
		public static bool GetMouseButtonDown(int button) { return EngineHost.MouseButton(button, 1); }
		public static bool GetMouseButtonUp(int button) { return EngineHost.MouseButton(button, 2); }
		public static bool GetKeyDown(KeyCode key) { return EngineHost.KeyDown(key); }
	}

	public static class Debug
	{
		static string Text(object message, object[] more)
		{
			var s = message?.ToString() ?? "Null";
			if (more != null) foreach (var m in more) if (!(m is Object)) s += " " + m;
			return s;
		}
		public static void Log(object message) { EngineHost.Log("Log", Text(message, null)); }
		public static void LogWarning(object message) { EngineHost.Log("Warning", Text(message, null)); }
		public static void LogError(object message) { EngineHost.Log("Error", Text(message, null)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		/// <summary>
		/// The context object is ignored here; Unity uses it to point at that object in the editor.
		/// </summary>
		public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { EngineHost.Log("Exception", exception.ToString()); }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public enum TouchScreenKeyboardType { ASCIICapable = 1, NumbersAndPunctuation = 2 }

	// Java calls do nothing on this machine and answer the type's default; InfoAvailable answers
	// as the native side does.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		// No Java here: an object answer is a blank Java object, any other answer the default.
		static T Answer<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default(T); }
		public T Call<T>(string methodName, params object[] args) { return methodName == "InfoAvailable" ? (T)(object)Available() : Answer<T>(); }
		// The machine's available memory in MB (MemAvailable, in kB in /proc/meminfo).
		static long Available() { return long.Parse(File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemAvailable:")).Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) / 1024; }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(); }
		/// <summary>
		/// Dispose does nothing, as no Java reference is ever held, where Unity releases the Java
		/// object.
		/// </summary>
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
	}
}
