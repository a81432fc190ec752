// The console host: builds the prefabs and the scene, runs the player loop at a fixed step, and takes the player's
// typed commands (see Host.Run). Tests drive the same Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Host
{
	/// <summary>
	/// Fixed frame length of 1/30 s, so one game second is 30 frames; Wait turns seconds into
	/// frames with it, and each Frame passes it to EngineHost.Frame.
	/// </summary>
	public const float Step = 1f / 30f;
	/// <summary>
	/// The game's assembly, where Tap looks up a class by its full or short name.
	/// </summary>
	static readonly Assembly s_game = typeof(GameCommonManager).Assembly;

	/// <summary>
	/// The scene's root objects from Scene.Build, handed to EngineHost.Load; empty until the first
	/// Boot.
	/// </summary>
	GameObject[] m_roots = new GameObject[0];
	/// <summary>
	/// Set by the scene loader while a frame runs; Frame sees it after the frame and rebuilds
	/// everything through Boot.
	/// </summary>
	string m_pendingScene;
	readonly bool m_log;

	// True once the game asked to quit or the player typed quit.
	public bool Ended { get; private set; }
	// The exceptions game code threw since the boot (also printed on standard error).
	public List<Exception> Errors { get { return EngineHost.Errors; } }

	// log: let Debug.Log write to standard error (the game turns Unity's logger off in GameCommonManager.Awake).
	public Host(bool log = false) { m_log = log; }

	// Builds the prefabs and the scene, wakes it and runs the first frame: the game boots to the title.
	public void Boot()
	{
		// A scene load comes through here too, so the engine state is cleared before the prefabs
		// and scene are built again.
		EngineHost.Reset();
		EngineHost.SceneLoader = name => m_pendingScene = name;
		// The flag is cleared in the finally block, so it is off even when building throws.
		EngineHost.Building = true;
		try
		{
			Prefabs.RegisterAll();
			m_roots = Scene.Build();
		}
		finally { EngineHost.Building = false; }
		// The folder beside the project where the developer's screenshot tool saves (Nordavik.SS.ScreenShot).
		Directory.CreateDirectory(Path.Combine(Application.dataPath, "..", "..", "Pict", "ScreenShot"));
		EngineHost.Load(m_roots);
		// Set after the scene is loaded, so it overrides the game turning the logger off during
		// its wake-up.
		Debug.unityLogger.logEnabled = m_log;
		Frame();
	}

	// One frame of game time; a scene load the game asked for is done after it.
	public void Frame()
	{
		EngineHost.Frame(Step);
		// The name is cleared before Boot, which runs a frame of its own; only a new request made
		// in that frame triggers another rebuild.
		if (m_pendingScene != null)
		{
			m_pendingScene = null;
			Boot();
		}
		if (EngineHost.QuitRequested) Ended = true;
	}

	public void Wait(float seconds)
	{
		// Always at least one frame. The small amount subtracted keeps float error from adding a
		// frame: 1 s gives 30 frames, not 31, and 0.1 s gives 3.
		int frames = Math.Max(1, (int)Math.Ceiling(seconds / Step - 1e-4));
		for (int i = 0; i < frames && !Ended; i++) Frame();
	}

	// The live component of type T: an active one first, else one on an inactive object of the scene (as a
	// button's reference in the scene would reach it).
	public static T Find<T>() where T : Component { return (T)Find(typeof(T)); }

	public static Component Find(Type type)
	{
		// FindObjectOfType only returns an active component; the loop below also looks at inactive
		// children of the scene roots.
		Component live = UnityEngine.Object.FindObjectOfType(type) as Component;
		if (live != null) return live;
		foreach (Transform root in SceneRoots())
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
				if (type.IsInstanceOfType(c) && c != null) return c;
		return null;
	}

	/// <summary>
	/// The game manager's object and the main canvas; nothing at all when there is no manager yet.
	/// </summary>
	static IEnumerable<Transform> SceneRoots()
	{
		GameCommonManager gcm = GameCommonManager.GetInstance();
		if (gcm == null) yield break;
		yield return gcm.transform;
		if (gcm.m_mainCanvas != null) yield return gcm.m_mainCanvas.transform;
	}

	// Runs one command line and returns what it printed (the game's own prints included).
	public string Run(string line)
	{
		var output = new StringWriter();
		TextWriter stdout = Console.Out;
		// The game's own Console prints go into the same buffer until the finally block restores
		// the real output.
		Console.SetOut(output);
		// If the error is a reflection wrapper with an inner exception, the catch below reports
		// the game's message and not the wrapper's.
		try { Command(line.Trim(), output); }
		catch (Exception e) { output.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException.Message : e.Message)); }
		finally { Console.SetOut(stdout); }
		return output.ToString();
	}

	void Command(string line, TextWriter o)
	{
		// Blank lines and lines starting with # do nothing, so command files can hold notes.
		if (line.Length == 0 || line.StartsWith("#")) return;
		// A null separator array splits on any whitespace, and runs of spaces give no empty words.
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string cmd = w[0].ToLowerInvariant();
		switch (cmd)
		{
			case "wait":
				// With no time given it waits one step, which is one frame.
				Wait(w.Length > 1 ? Num(w[1]) : Step);
				return;
			case "tap":
				Tap(w.Skip(1).ToArray(), o);
				Frame();
				return;
			case "click":
				// Takes the rest of the line, not just the second word, so a button name that
				// contains spaces still works.
				Click(line.Substring(w[0].Length).Trim(), o);
				Frame();
				return;
			case "key":
			{
				// KEY may be a chord, e.g. LeftShift+S: the keys go down together.
				if (w.Length < 2) throw new ArgumentException("key KEY[+KEY] [S]");
				// Key names are matched to KeyCode without regard to case.
				var keys = w[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToList();
				foreach (KeyCode key in keys) Input.SetKey(key, true);
				// "key LeftShift+S 0.5" holds both keys down for 15 frames, then releases them and
				// runs one more frame, so the game sees the press and the release.
				if (w.Length > 2) Wait(Num(w[2])); else Frame();
				foreach (KeyCode key in keys) Input.SetKey(key, false);
				Frame();
				return;
			}
			case "slide":
			{
				if (w.Length < 3) throw new ArgumentException("slide NAME VALUE");
				// The first enabled slider among the visible matches, the front-most first.
				Slider slider = Named(w[1]).Select(go => go.GetComponent<Slider>()).FirstOrDefault(s => s != null && s.enabled);
				if (slider == null) { o.WriteLine("slide: no slider " + w[1] + " on the screen"); return; }
				slider.value = Num(w[2]);
				Frame();
				return;
			}
			case "stick":
			{
				if (w.Length < 3) throw new ArgumentException("stick X Y [S]");
				Joystick stick = Find<Joystick>();
				if (stick == null) throw new InvalidOperationException("no joystick in the scene");
				// The stick is held for the given seconds or for one frame, then returned to the
				// centre for another frame.
				stick.Position = new Vector2(Num(w[1]), Num(w[2]));
				if (w.Length > 3) Wait(Num(w[3])); else Frame();
				stick.Position = Vector2.zero;
				Frame();
				return;
			}
			case "pointer":
				Pointer(w, o);
				Frame();
				return;
			case "type":
				// The line is already trimmed and its first four characters are the command word,
				// so the rest is the typed text; "type" alone sends an empty string.
				TouchScreenKeyboard.HostType(line.Length > 4 ? line.Substring(4).TrimStart() : "");
				Wait(3 * Step);
				return;
			case "screen":
				o.Write(Screen());
				return;
			case "quit":
				Ended = true;
				return;
			default:
				o.WriteLine("unknown command: " + w[0] + " (wait, tap, click, key, stick, slide, pointer, type, screen, quit)");
				return;
		}
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same on any machine.
	/// </summary>
	static float Num(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

	// tap Class.Method [args]: calls the public method on the live component of that class, as a button's listener.
	void Tap(string[] w, TextWriter o)
	{
		if (w.Length == 0 || !w[0].Contains('.')) throw new ArgumentException("tap Class.Method [args]");
		// The split is at the last dot, so "A.B.Open" names class A.B and method Open.
		string typeName = w[0].Substring(0, w[0].LastIndexOf('.'));
		string methodName = w[0].Substring(w[0].LastIndexOf('.') + 1);
		Type type = s_game.GetTypes().FirstOrDefault(t => t.FullName == typeName)
			?? s_game.GetTypes().FirstOrDefault(t => t.Name == typeName);
		if (type == null) throw new ArgumentException("no class " + typeName);
		string[] args = w.Skip(1).ToArray();
		// Candidates take at least as many parameters as were given, and every extra one must be
		// optional; the one with the fewest parameters wins, e.g. with one argument Open(int) is
		// chosen over Open(int, bool = false).
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
			.Where(m => m.Name == methodName && m.GetParameters().Length >= args.Length
				&& m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
			.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
		if (method == null) throw new ArgumentException("no public method " + type.Name + "." + methodName + " taking " + args.Length + " argument(s)");
		ParameterInfo[] ps = method.GetParameters();
		// Parameters without a typed argument get their declared default values.
		object[] values = ps.Select((p, i) => i < args.Length ? Arg(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		object target = null;
		if (!method.IsStatic)
		{
			if (!typeof(Component).IsAssignableFrom(type)) throw new ArgumentException(type.Name + " is not a component");
			target = Find(type);
			if (target == null) throw new InvalidOperationException("no " + type.Name + " in the scene");
		}
		object result;
		try { result = method.Invoke(target, values); }
		catch (TargetInvocationException e)
		{
			// An exception from game code is logged like the engine's own errors and printed in
			// full on standard error; the command output gets one line.
			EngineHost.Errors.Add(e.InnerException);
			Console.Error.WriteLine(e.InnerException);
			o.WriteLine("error: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			return;
		}
		// A method that returns a routine is started as a coroutine on its component, as a
		// button's listener would do.
		if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
	}

	static object Arg(string s, Type t)
	{
		if (t == typeof(string)) return s;
		// The word null gives null only for reference types; a string parameter keeps it as text.
		if (s == "null" && !t.IsValueType) return null;
		// An enum takes either its number or its name, in any case.
		if (t.IsEnum) return int.TryParse(s, out int n) ? Enum.ToObject(t, n) : Enum.Parse(t, s, true);
		// Only "1" or "true" in any case give true; every other word gives false.
		if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
		// A nullable parameter is converted to its underlying type.
		Type under = Nullable.GetUnderlyingType(t) ?? t;
		return Convert.ChangeType(s, under, CultureInfo.InvariantCulture);
	}

	// The visible objects named name (or whose path ends with /name), front-most (last drawn) first.
	static List<GameObject> Named(string name)
	{
		var found = new List<GameObject>();
		foreach (Transform root in SceneRoots())
			foreach (Transform t in root.GetComponentsInChildren<Transform>(false))
				if ((t.name == name || PathOf(t).EndsWith("/" + name)) && Visible(t)) found.Add(t.gameObject);
		// Children come in hierarchy order, and UI later in the hierarchy is drawn on top, so
		// reversing puts the front-most object first.
		found.Reverse();
		return found;
	}

	// NAME#N names the Nth (from 0, in screen order) of several objects named alike that have a T (the bag's cards, the words).
	static List<GameObject> Named<T>(string name) where T : Component
	{
		int hash = name.LastIndexOf('#'), nth = 0;
		// No #, a # at the start, or a non-number after it all fall back to the plain name.
		if (hash <= 0 || !int.TryParse(name.Substring(hash + 1), out nth)) return Named(name);
		List<GameObject> found = Named(name.Substring(0, hash));
		// Back to hierarchy order, so "WordObj#2" is the third visible WordObj with a T; no match
		// at all if there are fewer.
		found.Reverse();
		return found.Where(go => go.GetComponent<T>() != null).Skip(nth).Take(1).ToList();
	}

	void Click(string name, TextWriter o)
	{
		foreach (GameObject go in Named<Selectable>(name))
		{
			Button button = go.GetComponent<Button>();
			Toggle toggle = go.GetComponent<Toggle>();
			// An enabled Button is tried before an enabled Toggle; objects with neither are
			// skipped, and a false result means the control refused the press.
			bool? pressed = button != null && button.enabled ? button.HostClick() : toggle != null && toggle.enabled ? toggle.HostClick() : (bool?)null;
			if (pressed == null) continue;
			if (pressed == false) o.WriteLine("click: " + name + " cannot be pressed now");
			return;
		}
		o.WriteLine("click: no button " + name + " on the screen");
	}

	void Pointer(string[] w, TextWriter o)
	{
		if (w.Length < 5) throw new ArgumentException("pointer down|drag|up NAME X Y");
		// Any word other than down or up is taken as drag.
		EventTriggerType kind = w[1].ToLowerInvariant() == "down" ? EventTriggerType.PointerDown
			: w[1].ToLowerInvariant() == "up" ? EventTriggerType.PointerUp : EventTriggerType.Drag;
		var pos = new Vector2(Num(w[3]), Num(w[4]));
		// The mouse button counts as held for down and drag and as released for up.
		Input.SetMouse(pos, 0, kind != EventTriggerType.PointerUp);
		foreach (GameObject go in Named<EventTrigger>(w[2]))
		{
			EventTrigger trigger = go.GetComponent<EventTrigger>();
			// Stops at the first trigger that handles the event; the others are not raised.
			if (trigger != null && trigger.HostRaise(kind, new PointerEventData(pos))) return;
		}
		o.WriteLine("pointer: no event trigger " + w[2] + " on the screen");
	}

	// ---- the screen ----

	static string PathOf(Transform t)
	{
		var parts = new List<string>();
		// Walks up to the root, so the list is reversed to read from root to leaf.
		for (; t != null; t = t.parent) parts.Add(t.name);
		parts.Reverse();
		return string.Join("/", parts);
	}

	// Active, not shrunk to nothing, not faded out by a CanvasGroup.
	static bool Visible(Transform t)
	{
		if (!t.gameObject.activeInHierarchy) return false;
		// Checks the object itself and every ancestor, so a parent scaled to nothing or faded out
		// hides all its children.
		for (Transform p = t; p != null; p = p.parent)
		{
			if (Math.Abs(p.localScale.x) < 1e-3f || Math.Abs(p.localScale.y) < 1e-3f) return false;
			foreach (CanvasGroup g in p.GetComponents<CanvasGroup>())
				if (g.enabled && g.alpha < 0.01f) return false;
		}
		return true;
	}

	static string Rel(Transform t, Transform root)
	{
		string full = PathOf(t), top = PathOf(root);
		// Only a real path prefix followed by a slash is removed; otherwise the full path is kept.
		return full.StartsWith(top + "/") ? full.Substring(top.Length + 1) : full;
	}

	static bool Under(Transform t, Transform parent)
	{
		// An object counts as under itself.
		for (; t != null; t = t.parent) if (t == parent) return true;
		return false;
	}

	/// <summary>
	/// Continuation lines of a multi-line text are indented to sit below the first.
	/// </summary>
	static string Show(string text) { return text.Replace("\r", "").Replace("\n", "\n      "); }

	// What a person would see: the layers and popups open, the texts shown, the circle gauges' fill, the buttons to press.
	public string Screen()
	{
		var sb = new StringBuilder();
		GameCommonManager gcm = GameCommonManager.GetInstance();
		if (gcm == null || gcm.m_mainCanvas == null) return "(no scene)\n";
		Transform canvas = gcm.m_mainCanvas.transform;
		sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "=== screen: {0}{1}, day {2}, time {3:0.0} s ===",
			gcm.m_nowScene, gcm.IsGamePause() ? " (paused)" : "", gcm.m_passDay, Time.time));
		CharaBase player = gcm.GetPlayer();
		// The player line is left out on the title screen.
		if (gcm.m_nowScene != GameCommonManager.NOW_SCENE.TITLE && player != null && player.status != null)
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "player: island {0}, at ({1:0.0}, {2:0.0}, {3:0.0}), HP {4:0.#}/{5:0.#}, STA {6:0.#}/{7:0.#}{8}",
				player.status.IslandID, player.transform.position.x, player.transform.position.y, player.transform.position.z,
				player.status.HP, player.status.MaxHP, player.status.STA, player.status.MaxSTA, player.m_isDeath ? ", dead" : ""));
		// Enemies that have been destroyed drop out through Unity's null check.
		var enemies = gcm.m_enemyManager == null ? new List<EnemyAI>() : gcm.m_enemyManager.GetEnemyList().Where(e => e != null).ToList();
		if (enemies.Count > 0)
			sb.AppendLine("enemies: " + string.Join("; ", enemies.Select(e => string.Format(CultureInfo.InvariantCulture,
				"{0} on island {1} at ({2:0.0}, {3:0.0}, {4:0.0}), HP {5:0.#}/{6:0.#}{7}{8}", e.m_enemyType, e.GetIslandID(),
				e.transform.position.x, e.transform.position.y, e.transform.position.z, e.m_myCharaBase.status.HP, e.m_myCharaBase.status.MaxHP,
				e.GetHpGageCtrl() != null ? string.Format(CultureInfo.InvariantCulture, ", gauge {0:0%}", e.GetHpGageCtrl().GetGageRate()) : "",
				e.IsDeath() ? ", dead" : e.m_isPitfalls ? ", in a pit" : ""))));
		// Texts shown in the world: damage numbers and shouts.
		var worldTexts = UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshPro>()
			.Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text) && !Under(t.transform, canvas)).Select(t => t.text);
		if (worldTexts.Any()) sb.AppendLine("world texts: " + string.Join(", ", worldTexts));
		var layers = canvas.GetComponentsInChildren<Transform>(false)
			.Where(t => t != canvas && Visible(t) && (t.name.EndsWith("Layer") || t.name.EndsWith("objects") || t.name.StartsWith("BlockBG")
				|| t.name == "LoadingImage"))
			.Select(t => t.name);
		sb.AppendLine("layers: " + string.Join(", ", layers));
		var popups = canvas.GetComponentsInChildren<Popup>(false).Where(p => Visible(p.transform)).ToList();
		// Texts inside a popup are printed under that popup and are left out of the general list
		// below.
		var inPopup = new HashSet<Text>(popups.SelectMany(p => p.GetComponentsInChildren<Text>(false)));
		foreach (Popup p in popups)
		{
			sb.AppendLine("popup " + Rel(p.transform, canvas) + ":");
			foreach (Text t in p.GetComponentsInChildren<Text>(false))
				if (Visible(t.transform) && t.enabled && t.text.Length > 0) sb.AppendLine("    " + t.name + ": " + Show(t.text));
			var pb = p.GetComponentsInChildren<Button>(false).Where(b => Visible(b.transform)).Select(b => "[" + b.name + "]");
			if (pb.Any()) sb.AppendLine("    " + string.Join(" ", pb));
		}
		sb.AppendLine("texts:");
		foreach (Text t in canvas.GetComponentsInChildren<Text>(false))
			if (!inPopup.Contains(t) && t.enabled && t.text.Length > 0 && Visible(t.transform))
				sb.AppendLine("  " + Rel(t.transform, canvas) + ": " + Show(t.text));
		var circles = canvas.GetComponentsInChildren<CircleGage>(false).Where(c => Visible(c.transform))
			.Select(c => string.Format(CultureInfo.InvariantCulture, "{0} {1:0%}", c.name, c.GetComponentInChildren<Image>().fillAmount));
		if (circles.Any()) sb.AppendLine("circles: " + string.Join(", ", circles));
		var buttons = canvas.GetComponentsInChildren<Button>(false)
			.Where(b => Visible(b.transform) && b.enabled && b.interactable && !popups.Any(p => Under(b.transform, p.transform)))
			.Select(b => b.name).Distinct();
		sb.AppendLine("buttons: " + string.Join(" ", buttons));
		return sb.ToString();
	}
}

public static class Program
{
	// dotnet run --project start [FILE]: commands from FILE or standard input, one a line.
	public static int Main(string[] args)
	{
		// Commands come from the file named by the first argument, otherwise from standard input.
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		// Setting GAME_LOG to 1 lets Debug.Log write.
		var host = new Host(Environment.GetEnvironmentVariable("GAME_LOG") == "1");
		host.Boot();
		string line;
		// Stops at the end of the input or once the game or a quit command ends the host.
		while (!host.Ended && (line = input.ReadLine()) != null)
		{
			Console.Write(host.Run(line));
			// Flushed after each command, so a program reading through a pipe gets each reply as
			// soon as it is printed.
			Console.Out.Flush();
		}
		return 0;
	}
}
