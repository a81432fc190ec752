// Stand-in for Unity's player loop: frames, Time, the lifecycle messages, coroutines, Invoke and Destroy, driven by a host program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1.0f;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		/// <summary>
		/// This moves only when Frame is called, so it stays fixed within a frame; Unity's
		/// realtimeSinceStartup is the real clock and changes during a frame too.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
	}

	public class WaitForEndOfFrame { }
	public sealed class WaitForSeconds
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed class WaitUntil
	{
		internal readonly Func<bool> m_predicate;
		public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
	}
	public sealed class WaitWhile
	{
		internal readonly Func<bool> m_predicate;
		public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal Func<bool> m_wait;
		internal bool m_endOfFrame, m_done;
		internal int m_frame;   // the frame it last ran in
	}

	// What a host program uses to run the engine: frames, the scene build, and the hooks of the other stand-ins.
	public static class EngineHost
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float time)> s_destroyQueue = new List<(Object, float)>();
		static readonly List<(MonoBehaviour owner, string method, float time)> s_invokes = new List<(MonoBehaviour, string, float)>();
		static List<Action> s_posted = new List<Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int s_frame;

		public static event Action OnTweenUpdate;
		public static event Action OnReset;
		public static Action<string> SceneLoader;
		public static bool QuitRequested;
		// Objects created while Building is true stay dormant (scene being built, prefabs) until Load wakes them.
		public static bool Building;
		// Exceptions thrown by game code; like Unity, the loop logs them and goes on.
		public static readonly List<Exception> Errors = new List<Exception>();

		public static void Post(Action action) { s_posted.Add(action); }

		public static void Load(params GameObject[] roots)
		{
			var all = roots.SelectMany(r => r.Hierarchy(true)).ToList();
			foreach (GameObject go in all)
			{
				go.m_live = true;
				s_objects.Add(go);
			}
			foreach (GameObject go in all.Where(g => g.activeInHierarchy))
				foreach (Component c in go.m_components.ToList()) Awaken(c);
		}

		public static void Reset()
		{
			OnReset?.Invoke();
			foreach (GameObject go in s_objects.ToList()) MarkDestroyed(go);
			s_objects.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_invokes.Clear();
			s_posted.Clear();
			Errors.Clear();
			QuitRequested = false;
			Time.timeScale = 1.0f;
		}

		public static void Frame(float dt)
		{
			s_frame++;
			// No cap applies, so a long dt passes through whole, while Unity limits deltaTime to
			// Time.maximumDeltaTime, a third of a second by default.
			Time.deltaTime = dt * Time.timeScale;
			Time.unscaledTime += dt;
			Time.time += Time.deltaTime;

			var posted = s_posted;
			s_posted = new List<Action>();
			foreach (Action a in posted) Guard(a);

			foreach (MonoBehaviour b in Behaviours().Where(b => !b.m_started).ToList())
			{
				if (b.m_destroyed || !b.isActiveAndEnabled || b.m_started) continue;
				b.m_started = true;
				Message(b, "Start");
			}
			// Physics steps exactly once per frame here, whatever dt is; Unity's fixed-step loop
			// may run zero or several physics steps in one frame.
			Guard(Physics.Step);
			foreach (MonoBehaviour b in Behaviours().Where(b => b.m_started).ToList())
				if (!b.m_destroyed && b.isActiveAndEnabled) Message(b, "Update");

			foreach (var inv in s_invokes.Where(i => i.time <= Time.time).ToList())
			{
				s_invokes.Remove(inv);
				if (inv.owner) Call(inv.owner, FindMethod(inv.owner.GetType(), inv.method, 0), null);
			}
			// A coroutine that ran earlier in this frame (started in Start or Update) goes on in the next one, as in Unity.
			foreach (Coroutine c in s_coroutines.ToList())
				if (!c.m_endOfFrame && !c.m_done && c.m_frame != s_frame && (c.m_wait == null || c.m_wait())) Step(c);
			Guard(() => OnTweenUpdate?.Invoke());
			foreach (MonoBehaviour b in Behaviours().Where(b => b.m_started).ToList())
				if (!b.m_destroyed && b.isActiveAndEnabled) Message(b, "LateUpdate");
			foreach (Coroutine c in s_coroutines.Where(c => c.m_endOfFrame).ToList())
			{
				c.m_endOfFrame = false;
				if (!c.m_done) Step(c);
			}
			Input.EndFrame();

			foreach (var d in s_destroyQueue.Where(d => d.time <= Time.time).ToList())
			{
				s_destroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return s_objects.ToList().SelectMany(go => go.m_components.OfType<MonoBehaviour>().ToList());
		}

		internal static IEnumerable<Component> LiveComponents(Type type)
		{
			return s_objects.Where(go => !go.m_destroyed && go.activeInHierarchy)
				.SelectMany(go => go.m_components).Where(c => !c.m_destroyed && type.IsInstanceOfType(c));
		}

		// ---- lifecycle ----

		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			var key = (type, name, paramCount);
			if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount);
			s_methods[key] = found;
			return found;
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static object Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			if (m == null) return null;
			try
			{
				object result = m.Invoke(b, args);
				// Any message that returns an IEnumerator becomes a coroutine here, Awake and
				// Update included; Unity allows coroutines for Start and event messages but not
				// for Awake or Update.
				if (result is IEnumerator routine) return StartCoroutine(b, routine);
				return result;
			}
			catch (Exception e) { Report(e); return null; }
		}

		static void Message(MonoBehaviour b, string name) { Call(b, FindMethod(b.GetType(), name, 0), null); }

		internal static void Awaken(Component c)
		{
			if (c is MonoBehaviour b && !b.m_awoken && !b.m_destroyed)
			{
				b.m_awoken = true;
				Message(b, "Awake");
				if (b.isActiveAndEnabled) Message(b, "OnEnable");
			}
		}

		internal static void Enable(Behaviour c)
		{
			if (!(c is MonoBehaviour b) || !b.m_gameObject.m_live) return;
			if (!b.m_awoken) Awaken(b);
			else Message(b, "OnEnable");
		}

		internal static void Disable(Behaviour c)
		{
			if (c is MonoBehaviour b && b.m_gameObject != null && b.m_gameObject.m_live && b.m_awoken) Message(b, "OnDisable");
		}

		internal static List<Behaviour> ActiveBehaviours(GameObject root)
		{
			return root.Hierarchy(false).SelectMany(go => go.m_components.OfType<Behaviour>()).Where(b => b.isActiveAndEnabled).ToList();
		}

		// Sends Awake/OnEnable/OnDisable to what an activation or re-parenting turned on or off.
		internal static void ActivationChanged(GameObject root, List<Behaviour> before)
		{
			if (!root.m_live) return;
			var after = ActiveBehaviours(root);
			foreach (Behaviour b in before.Except(after))
			{
				Disable(b);
				if (!b.m_gameObject.activeInHierarchy) StopCoroutines(b as MonoBehaviour);
			}
			foreach (GameObject go in root.Hierarchy(false).ToList())
				foreach (Component c in go.m_components.ToList())
				{
					if (c is MonoBehaviour m && !m.m_awoken) Awaken(m);
					else if (c is Behaviour b && after.Contains(b) && !before.Contains(b)) Enable(b);
				}
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float t) { s_destroyQueue.Add((obj, Time.time + t)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				foreach (GameObject g in go.Hierarchy(true).ToList())
					foreach (Component c in g.m_components.ToList()) DestroyComponent(c);
				go.transform.DetachFromParent();
				foreach (GameObject g in go.Hierarchy(true).ToList()) MarkDestroyed(g);
			}
			else if (obj is Component c && !(c is Transform))
			{
				DestroyComponent(c);
				c.m_destroyed = true;
			}
			else obj.m_destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b && b.m_gameObject != null && b.m_gameObject.m_live && b.m_awoken && !b.m_destroyed)
			{
				if (b.isActiveAndEnabled) Message(b, "OnDisable");
				Message(b, "OnDestroy");
				StopCoroutines(b);
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Component c in go.m_components) c.m_destroyed = true;
			s_objects.Remove(go);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float t) { s_invokes.Add((owner, method, Time.time + t)); }
		internal static void CancelInvoke(MonoBehaviour owner, string method) { s_invokes.RemoveAll(i => i.owner == owner && i.method == method); }

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { m_owner = owner };
			c.m_stack.Push(routine);
			s_coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine, IEnumerator e)
		{
			foreach (Coroutine c in s_coroutines)
				if (c.m_owner == owner && (c == routine || (e != null && c.m_stack.Contains(e)))) c.m_done = true;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			if (owner == null) return;
			foreach (Coroutine c in s_coroutines) if (ReferenceEquals(c.m_owner, owner)) c.m_done = true;
		}

		// Runs a coroutine to its next yield and records what it waits for.
		static void Step(Coroutine c)
		{
			c.m_wait = null;
			c.m_frame = s_frame;
			while (!c.m_done)
			{
				if (c.m_owner.m_destroyed) { c.m_done = true; return; }
				IEnumerator top = c.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); c.m_done = true; return; }
				if (!more)
				{
					c.m_stack.Pop();
					if (c.m_stack.Count == 0) c.m_done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.m_stack.Push(nested); continue; }
				c.m_wait = WaitFor(y);
				if (y is WaitForEndOfFrame) c.m_endOfFrame = true;
				return;
			}
		}

		static Func<bool> WaitFor(object y)
		{
			switch (y)
			{
				case WaitForSeconds w:
					float until = Time.time + w.m_seconds;
					return () => Time.time >= until;
				case WaitUntil u: return u.m_predicate;
				case WaitWhile w: return () => !w.m_predicate();
				case Coroutine other: return () => other.m_done;
				default: return null;
			}
		}
	}
}
