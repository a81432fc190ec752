// Stand-in for UnityEngine's PlayerPrefs: kept in a JSON file (playerprefs.json) under Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.json";

		// Values are int, float or string, as in Unity; a getter of another type sees the default.
		static Dictionary<string, object> s_values;
		static string s_file;

		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, FileName);
				if (s_values == null || s_file != file) Read(file);
				return s_values;
			}
		}

		static void Read(string file)
		{
			s_file = file;
			s_values = new Dictionary<string, object>();
			if (!File.Exists(file)) return;
			JObject root;
			try { root = JObject.Parse(File.ReadAllText(file)); }
			catch (JsonException e)
			{
				Debug.LogWarning("PlayerPrefs: " + file + " is not valid JSON, starting empty: " + e.Message);
				return;
			}
			foreach (var p in root)
			{
				switch (p.Value.Type)
				{
					case JTokenType.Integer: s_values[p.Key] = p.Value.Value<int>(); break;
					case JTokenType.Float: s_values[p.Key] = p.Value.Value<float>(); break;
					case JTokenType.String: s_values[p.Key] = p.Value.Value<string>(); break;
				}
			}
		}

		static void Write()
		{
			var root = new JObject();
			foreach (var p in s_values)
			{
				switch (p.Value)
				{
					case int i: root[p.Key] = i; break;
					// Written with a decimal point so it reads back as a float.
					case float f: root[p.Key] = new JValue(f); break;
					case string s: root[p.Key] = s; break;
				}
			}
			string tmp = s_file + ".tmp";
			File.WriteAllText(tmp, root.ToString(Formatting.Indented));
			File.Move(tmp, s_file, true);
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// The whole file is rewritten after every change, unlike Unity, which keeps changes in
			// memory until Save is called or the application quits.
			Write();
		}

		static T Get<T>(string key, T defaultValue)
		{
			return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Write();
		}

		public static void Save()
		{
			if (Values != null) Write();
		}
	}
}
