// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour): Unity is not available here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object
	{
		static int s_nextID = 1;
		readonly int m_instanceID = s_nextID++;
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		public int GetInstanceID() { return m_instanceID; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return m_instanceID; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj, float t = 0.0f) { if (!IsNull(obj)) EngineHost.QueueDestroy(obj, t); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, position, rotation); }

		/// <summary>
		/// Only components are searched, so asking for GameObject finds nothing here, while Unity's
		/// FindObjectOfType and FindObjectsOfType also return active GameObjects.
		/// </summary>
		public static Object FindObjectOfType(Type type) { return EngineHost.LiveComponents(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return EngineHost.LiveComponents(typeof(T)).Cast<T>().ToArray(); }
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } }
		public bool CompareTag(string t) { return m_gameObject.CompareTag(t); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				bool was = isActiveAndEnabled;
				m_Enabled = value;
				if (!was && isActiveAndEnabled) EngineHost.Enable(this);
				else if (was && !isActiveAndEnabled) EngineHost.Disable(this);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName, 1);
			return StartCoroutine((IEnumerator)m.Invoke(this, new[] { value }));
		}
		public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutine(this, routine, null); }
		public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutine(this, null, routine); }
		public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time); }
		public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
	}

	public class GameObject : Object
	{
		internal bool m_live;
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		Transform m_transform;

		/// <summary>
		/// Any string is accepted as a tag here; Unity throws when a tag not defined in the project
		/// is assigned.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_live = !EngineHost.Building;
			// Every GameObject gets a RectTransform here, so GetComponent<RectTransform>() is
			// never null on a live object, while in Unity an object that is not a UI element has a
			// plain Transform and that call gives null.
			m_transform = new RectTransform();
			Attach(m_transform);
			if (m_live) EngineHost.s_objects.Add(this);
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get { return m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			var before = EngineHost.ActiveBehaviours(this);
			m_activeSelf = value;
			EngineHost.ActivationChanged(this, before);
		}

		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (m_live && activeInHierarchy) EngineHost.Awaken(c);
			return c;
		}

		IEnumerable<Component> Alive() { return m_components.Where(c => !c.m_destroyed); }

		public Component GetComponent(Type type) { return Alive().FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return Alive().OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return Alive().OfType<T>().ToArray(); }

		internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in m_transform.Children())
				foreach (GameObject go in child.gameObject.Hierarchy(includeInactive)) yield return go;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		// includeInactive is about the children: the object asked is searched even while it is inactive (a node built
		// under a hidden layer finds its own Button, as the game expects).
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var result = new List<T>();
			foreach (Component c in Hierarchy(true).SelectMany(go => go.Alive()))
				if (c is T t && (includeInactive || c.gameObject == this || c.gameObject.activeInHierarchy)) result.Add(t);
			return result.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// Calls a message method (OnTriggerEnter, ...) on the MonoBehaviours of this object, disabled ones too, as the engine does.
		internal void Send(string method, object arg)
		{
			foreach (var b in m_components.OfType<MonoBehaviour>().ToList())
			{
				if (b.m_destroyed) continue;
				MethodInfo m = EngineHost.FindMethod(b.GetType(), method, 1);
				if (m != null) EngineHost.Call(b, m, new[] { arg });
			}
		}
	}
}
