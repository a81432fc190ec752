// Stand-in for the NCMB server's data store (NIFCLOUD mobile backend): the classes and their rows kept in ncmb.json in Application.persistentDataPath, loaded lazily and written on every change; out of reach with no network.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NCMB
{
    // File format: { "ClassName": [ { "objectId": "...", "field": value, ... }, ... ], ... }
    internal static class NCMBStore
    {
        public const string FILE_NAME = "ncmb.json";
        public const string OBJECT_ID = "objectId";

        private static JObject s_data;
        private static string s_path;
        private static readonly System.Random s_random = new System.Random();

        // The host's reset between runs makes the next request read the file again.
        static NCMBStore() { EngineHost.OnReset += Reset; }

        public static void Reset()
        {
            s_data = null;
        }

        private static JObject Data
        {
            get
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    throw new NCMBException("The server cannot be reached.");
                }
                string path = Path.Combine(Application.persistentDataPath, FILE_NAME);
                if (s_data == null || path != s_path)
                {
                    s_data = null;
                    s_data = Load(path);
                    s_path = path;
                }
                return s_data;
            }
        }

        private static JObject Load(string path)
        {
            JObject data = new JObject();
            if (!File.Exists(path))
            {
                return data;
            }
            string text = File.ReadAllText(path);
            if (string.IsNullOrWhiteSpace(text))
            {
                return data;
            }
            // A row written without an objectId (a file seeded by hand) gets one.
            JObject root = (JObject)Parse(text);
            foreach (JProperty cls in root.Properties())
            {
                foreach (JObject row in (JArray)cls.Value)
                {
                    if (row[OBJECT_ID] == null || row[OBJECT_ID].Type != JTokenType.String)
                    {
                        row.Remove(OBJECT_ID);
                        row.AddFirst(new JProperty(OBJECT_ID, NewId(root)));
                    }
                }
            }
            return root;
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(s_path));
            string tmp = s_path + ".tmp";
            File.WriteAllText(tmp, s_data.ToString(Formatting.Indented));
            File.Move(tmp, s_path, true);
        }

        public static JToken Parse(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                return JToken.ReadFrom(reader);
            }
        }

        // A value as the server would keep it: what it reads back from its JSON text.
        public static JToken ToToken(object value)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }
            return Parse(JsonConvert.SerializeObject(value));
        }

        // A stored value as the SDK hands it out: long, double, string, bool, List<object>,
        // Dictionary<string, object> or null.
        public static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dic[property.Name] = ToPlain(property.Value);
                    }
                    return dic;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JTokenType.Integer:
                    object integer = ((JValue)token).Value;
                    return integer is long ? integer : (object)Convert.ToDouble(integer);
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value);
                case JTokenType.Boolean:
                    return (bool)((JValue)token).Value;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }

        private static string NewId(JObject data)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            while (true)
            {
                char[] id = new char[16];
                for (int i = 0; i < id.Length; i++)
                {
                    id[i] = chars[s_random.Next(chars.Length)];
                }
                string str = new string(id);
                if (FindRow(data, str) == null)
                {
                    return str;
                }
            }
        }

        private static JObject FindRow(JObject data, string objectId)
        {
            foreach (JProperty cls in data.Properties())
            {
                foreach (JObject row in (JArray)cls.Value)
                {
                    if ((string)row[OBJECT_ID] == objectId)
                    {
                        return row;
                    }
                }
            }
            return null;
        }

        public static List<JObject> Rows(string className)
        {
            List<JObject> rows = new List<JObject>();
            JArray array = Data[className] as JArray;
            if (array != null)
            {
                foreach (JObject row in array)
                {
                    rows.Add(row);
                }
            }
            return rows;
        }

        public static JObject Get(string className, string objectId)
        {
            foreach (JObject row in Rows(className))
            {
                if ((string)row[OBJECT_ID] == objectId)
                {
                    return row;
                }
            }
            return null;
        }

        // Adds a row and returns its new objectId.
        public static string Create(string className, JObject fields)
        {
            JObject data = Data;
            JObject row = new JObject();
            string objectId = NewId(data);
            // Only objectId is added here, while the NCMB server also stamps createDate and
            // updateDate on every new row, so a query or sort on those fields finds nothing in
            // this stub.
            row[OBJECT_ID] = objectId;
            foreach (JProperty property in fields.Properties())
            {
                row[property.Name] = property.Value;
            }
            JArray array = data[className] as JArray;
            if (array == null)
            {
                array = new JArray();
                data[className] = array;
            }
            array.Add(row);
            Save();
            return objectId;
        }

        // Writes the fields into the existing row; false when there is no such row.
        public static bool Update(string className, string objectId, JObject fields)
        {
            JObject row = Get(className, objectId);
            if (row == null)
            {
                return false;
            }
            foreach (JProperty property in fields.Properties())
            {
                // The fields are copied in as given and updateDate is left untouched, unlike the
                // NCMB server, which refreshes updateDate on every update.
                row[property.Name] = property.Value;
            }
            Save();
            return true;
        }

        // Orders two stored values: null and missing first, then numbers, strings, objects, arrays, booleans.
        public static int Compare(JToken a, JToken b)
        {
            int rankA = Rank(a);
            int rankB = Rank(b);
            if (rankA != rankB)
            {
                return rankA.CompareTo(rankB);
            }
            switch (rankA)
            {
                case 1:
                    if (a.Type == JTokenType.Integer && b.Type == JTokenType.Integer
                        && ((JValue)a).Value is long && ((JValue)b).Value is long)
                    {
                        return ((long)a).CompareTo((long)b);
                    }
                    return Convert.ToDouble(((JValue)a).Value).CompareTo(Convert.ToDouble(((JValue)b).Value));
                case 2:
                    return string.CompareOrdinal((string)a, (string)b);
                case 5:
                    return ((bool)a).CompareTo((bool)b);
                default:
                    return JToken.DeepEquals(a, b) ? 0 : string.CompareOrdinal(a.ToString(), b.ToString());
            }
        }

        public static bool SameKind(JToken a, JToken b)
        {
            return a != null && b != null && Rank(a) == Rank(b) && Rank(a) != 0;
        }

        private static int Rank(JToken token)
        {
            if (token == null)
            {
                return 0;
            }
            switch (token.Type)
            {
                case JTokenType.Integer:
                case JTokenType.Float:
                    return 1;
                case JTokenType.String:
                    return 2;
                case JTokenType.Object:
                    return 3;
                case JTokenType.Array:
                    return 4;
                case JTokenType.Boolean:
                    return 5;
                default:
                    return 0;
            }
        }
    }
}
