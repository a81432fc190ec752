// Stand-in for the NCMB SDK's NCMBObject: one row of a class in the in-process store (NCMBStore); the answer to SaveAsync and FetchAsync comes on a later frame.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NCMB
{
    public class NCMBObject
    {
        private readonly string m_className;
        private readonly Dictionary<string, object> m_fields = new Dictionary<string, object>();

        public NCMBObject(string className)
        {
            m_className = className;
        }

        public string ObjectId { get; set; }

        // A value read from the server comes back as long, double, string, bool, List<object>,
        // Dictionary<string, object> or null; a value set here stays as it was set.
        public object this[string key]
        {
            get { return m_fields[key]; }
            set { m_fields[key] = value; }
        }

        public bool ContainsKey(string key)
        {
            return m_fields.ContainsKey(key);
        }

        public void SaveAsync()
        {
            SaveAsync(null);
        }

        // Without an ObjectId it creates the row and sets ObjectId; with one it writes these fields into that row.
        public void SaveAsync(Action<NCMBException> callback)
        {
            string objectId = ObjectId;
            JObject fields = new JObject();
            foreach (KeyValuePair<string, object> field in m_fields)
            {
                if (field.Key != NCMBStore.OBJECT_ID)
                {
                    fields[field.Key] = NCMBStore.ToToken(field.Value);
                }
            }
            EngineHost.Post(() =>
            {
                NCMBException error = null;
                try
                {
                    if (string.IsNullOrEmpty(objectId))
                    {
                        ObjectId = NCMBStore.Create(m_className, fields);
                    }
                    else if (!NCMBStore.Update(m_className, objectId, fields))
                    {
                        error = NCMBException.NotFound(m_className, objectId);
                    }
                }
                catch (Exception ex)
                {
                    error = new NCMBException(ex.Message);
                }
                Answer(callback, error);
            });
        }

        // Replaces the fields with those of the stored row named by ObjectId.
        public void FetchAsync(Action<NCMBException> callback)
        {
            string objectId = ObjectId;
            EngineHost.Post(() =>
            {
                NCMBException error = null;
                try
                {
                    JObject row = string.IsNullOrEmpty(objectId) ? null : NCMBStore.Get(m_className, objectId);
                    if (row == null)
                    {
                        error = NCMBException.NotFound(m_className, objectId);
                    }
                    else
                    {
                        SetFromRow(row);
                    }
                }
                catch (Exception ex)
                {
                    error = new NCMBException(ex.Message);
                }
                Answer(callback, error);
            });
        }

        internal void SetFromRow(JObject row)
        {
            m_fields.Clear();
            foreach (JProperty property in row.Properties())
            {
                if (property.Name == NCMBStore.OBJECT_ID)
                {
                    ObjectId = (string)property.Value;
                }
                else
                {
                    m_fields[property.Name] = NCMBStore.ToPlain(property.Value);
                }
            }
        }

        private static void Answer(Action<NCMBException> callback, NCMBException error)
        {
            if (callback != null)
            {
                callback(error);
            }
            else if (error != null)
            {
                Debug.LogWarning("NCMB: " + error.Message);
            }
        }
    }
}
