// Stand-in for UnityEngine's JsonUtility: JSON of the fields Unity would serialize (public or [SerializeField], not properties), by Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

		/// <summary>
		/// Newtonsoft also writes and reads top-level arrays, dictionaries and plain values, which
		/// Unity's JsonUtility does not handle.
		/// </summary>
		public static string ToJson(object obj) { return obj == null ? "" : JsonConvert.SerializeObject(obj, s_settings); }

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			return JsonConvert.DeserializeObject<T>(json, s_settings);
		}

		sealed class FieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var fields = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
					fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(Cloner.Serialized));
				return fields;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
		}
	}
}
