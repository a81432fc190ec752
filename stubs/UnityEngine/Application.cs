// Stand-in for UnityEngine's Application, Screen, Debug and QualitySettings: paths and language from the environment, the log on standard error.
using System;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage { Chinese, English, Japanese, ChineseSimplified, ChineseTraditional }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static string s_dataDirSetting, s_dataDir;

		// GAME_DATA_DIR if set, else a folder under the system temp folder; created on first use.
		public static string persistentDataPath
		{
			get
			{
				string setting = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (s_dataDir != null && setting == s_dataDirSetting && Directory.Exists(s_dataDir)) return s_dataDir;
				string dir = string.IsNullOrEmpty(setting) ? Path.Combine(Path.GetTempPath(), "game-data") : setting;
				dir = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar);
				Directory.CreateDirectory(dir);
				s_dataDirSetting = setting;
				return s_dataDir = dir;
			}
		}

		// The program's own folder (Unity's Assets folder in the editor).
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); } }

		// GAME_LANGUAGE (a SystemLanguage name, e.g. Japanese) if set and valid, else English.
		public static SystemLanguage systemLanguage
		{
			get
			{
				string s = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
				return !string.IsNullOrEmpty(s) && Enum.TryParse(s.Trim(), true, out SystemLanguage lang) && Enum.IsDefined(typeof(SystemLanguage), lang)
					? lang : SystemLanguage.English;
			}
		}

		// The in-process server is reachable unless GAME_OFFLINE=1 plays a phone without a network.
		public static NetworkReachability internetReachability
		{
			get { return Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static int targetFrameRate = -1;

		public static void Quit() { EngineHost.QuitRequested = true; }

		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class Screen
	{
		static Screen() { EngineHost.OnReset += () => { width = DefaultSize(0); height = DefaultSize(1); }; }

		// GAME_SCREEN (WIDTHxHEIGHT, e.g. 1920x1080) if set and valid, else a 750x1334 phone held upright.
		static int DefaultSize(int axis)
		{
			string[] s = (Environment.GetEnvironmentVariable("GAME_SCREEN") ?? "").Split('x');
			return s.Length == 2 && int.TryParse(s[0], out int w) && int.TryParse(s[1], out int h) && w > 0 && h > 0
				? (axis == 0 ? w : h) : (axis == 0 ? 750 : 1334);
		}

		public static int width { get; private set; } = DefaultSize(0);
		public static int height { get; private set; } = DefaultSize(1);

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public enum ShadowQuality { Disable, HardOnly }

	public static class QualitySettings
	{
		public static ShadowQuality shadows;
	}

	public sealed class Logger
	{
		public bool logEnabled { get; set; } = true;
	}

	public static class Debug
	{
		public static Logger unityLogger { get; } = new Logger();

		static Debug() { EngineHost.OnReset += () => unityLogger.logEnabled = true; }

		static void Write(string prefix, object message)
		{
			if (unityLogger.logEnabled) Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }

		// Pauses the editor in Unity; nothing to pause here.
		public static void Break() { }
	}
}
