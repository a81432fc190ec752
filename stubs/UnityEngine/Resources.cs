// Stand-in for UnityEngine's Resources: prefabs registered by the host, text files from the Resources folder beside the program, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class ResourceRequest
	{
		public bool isDone { get; internal set; }
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		// Unity hands out the same asset for the same path; so do the loaded texts and the placeholders (keyed by lower-case path).
		static readonly Dictionary<(string, Type), Object> s_loaded = new Dictionary<(string, Type), Object>();

		// ---- host API ----

		// Makes asset (e.g. a prefab GameObject built while EngineHost.Building) the one found at path.
		public static void Register(string path, Object asset) { s_registered[Normalize(path)] = asset; }

		// ---- Unity API ----

		// The asset at path whatever its type: a registered one, else a text file, else art placeholder named by the folder
		// (Texture.../Sprite... a Texture2D, Sound.../Audio... an AudioClip), else null.
		public static Object Load(string path)
		{
			path = Normalize(path);
			if (s_registered.TryGetValue(path, out Object asset) && asset != null) return asset;
			Object text = LoadText(path);
			if (text != null) return text;
			Type art = ArtTypeOf(path);
			return art == null ? null : Placeholder(path, art);
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			var request = new ResourceRequest();
			EngineHost.Post(() =>
			{
				request.asset = Load(path, typeof(T));
				request.isDone = true;
			});
			return request;
		}

		// Nothing is held that could be let go.
		public static void UnloadUnusedAssets() { }

		// ---- lookup ----

		static Object Load(string path, Type type)
		{
			path = Normalize(path);
			if (s_registered.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset)) return asset;
			return type == typeof(Texture2D) || type == typeof(AudioClip) ? Placeholder(path, type) : null;
		}

		static Object LoadText(string path)
		{
			if (s_loaded.TryGetValue((path.ToLowerInvariant(), typeof(TextAsset)), out Object cached) && cached != null) return cached;
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			string file = FindFile(root, path + ".csv");
			if (file == null) return null;
			var text = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
			s_loaded[(path.ToLowerInvariant(), typeof(TextAsset))] = text;
			return text;
		}

		// Unity's Resources paths are not case-sensitive; the file system here may be.
		static string FindFile(string root, string relative)
		{
			string exact = Path.Combine(root, relative);
			if (File.Exists(exact)) return exact;
			string dir = root;
			string[] parts = relative.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(dir)) return null;
				bool last = i == parts.Length - 1;
				IEnumerable<string> entries = last ? Directory.EnumerateFiles(dir) : Directory.EnumerateDirectories(dir);
				dir = entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
				if (dir == null) return null;
			}
			return dir;
		}

		static Type ArtTypeOf(string path)
		{
			string folder = path.Contains('/') ? path.Substring(0, path.LastIndexOf('/')).ToLowerInvariant() : "";
			if (folder.Contains("texture") || folder.Contains("sprite") || folder.Contains("image")) return typeof(Texture2D);
			if (folder.Contains("sound") || folder.Contains("audio") || folder.Contains("bgm")) return typeof(AudioClip);
			return null;
		}

		// A blank asset of the asked type, named after the last part of its path like a Unity asset.
		static Object Placeholder(string path, Type type)
		{
			if (s_loaded.TryGetValue((path.ToLowerInvariant(), type), out Object cached) && cached != null) return cached;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object made = type == typeof(Texture2D) ? new Texture2D(1, 1) : new AudioClip(name);
			made.name = name;
			s_loaded[(path.ToLowerInvariant(), type)] = made;
			return made;
		}

		static string Normalize(string path) { return (path ?? "").Replace('\\', '/').TrimStart('/'); }
	}
}
