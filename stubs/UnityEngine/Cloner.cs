// Stand-in for Unity's Instantiate: copies a hierarchy and the fields Unity would serialize, with references inside it pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			bool building = EngineHost.Building;
			EngineHost.Building = true;
			GameObject copy = CopyTree(source, map);
			EngineHost.Building = building;
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.Where(p => p.Key is Component).ToList())
				CopyFields(pair.Key, pair.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			// When Instantiate runs while Building is already true, the copy stays dormant with no
			// Awake until a later Load; Unity has no such state and wakes an active clone during
			// Instantiate.
			if (!building) EngineHost.Load(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, m_activeSelf = source.activeSelf };
			map[source] = go;
			foreach (Component c in source.m_components.Where(c => !c.m_destroyed))
			{
				if (c is Transform) { map[c] = go.transform; continue; }
				var nc = (Component)Activator.CreateInstance(c.GetType());
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (Transform child in source.transform.Children())
				CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		// A field Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized] (JsonUtility uses it too).
		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		// The object's own serialized fields, from the most derived type up to the engine's base classes.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f) || !Copyable(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		static bool Copyable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			// Delegate fields count as copyable here, with their targets remapped into the copy;
			// Unity does not serialize delegates, so its clone leaves them as the field
			// initializer sets them.
			if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case Delegate d: return Delegate.Combine(d.GetInvocationList().Select(x => RemapDelegate(x, map)).ToArray());
				case string _: return value;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
					return na;
				case IList list:
					var nl = (IList)Activator.CreateInstance(list.GetType());
					foreach (object item in list) nl.Add(CopyValue(item, map));
					return nl;
			}
			Type t = value.GetType();
			if (t.IsValueType) return value;
			object copy = Activator.CreateInstance(t, true);
			CopyFields(value, copy, map);
			return copy;
		}

		static Delegate RemapDelegate(Delegate d, Dictionary<Object, Object> map)
		{
			if (d.Target is Object o && map.TryGetValue(o, out Object target))
				return Delegate.CreateDelegate(d.GetType(), target, d.Method);
			return d;
		}
	}
}
