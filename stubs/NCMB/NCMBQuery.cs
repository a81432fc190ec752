// Stand-in for the NCMB SDK's NCMBQuery<T>: a search of one class in the in-process store (NCMBStore), computed from the stored rows; the answer comes on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NCMB
{
    public class NCMBQuery<T> where T : NCMBObject
    {
        private readonly string m_className;
        private readonly List<Func<JObject, bool>> m_conditions = new List<Func<JObject, bool>>();
        private string m_orderKey;

        public NCMBQuery(string theClassName)
        {
            m_className = theClassName;
        }

        // The server's default page size is 100; it accepts 1 to 1000.
        public int Limit { get; set; } = 100;

        public int Skip { get; set; } = 0;

        public NCMBQuery<T> WhereEqualTo(string key, object value)
        {
            JToken expected = NCMBStore.ToToken(value);
            m_conditions.Add(row => Equal(row[key], expected));
            return this;
        }

        // A row without the field matches too.
        public NCMBQuery<T> WhereNotEqualTo(string key, object value)
        {
            JToken expected = NCMBStore.ToToken(value);
            m_conditions.Add(row => !Equal(row[key], expected));
            return this;
        }

        // Only a value of the same kind (number with number, text with text) is compared.
        public NCMBQuery<T> WhereGreaterThan(string key, object value)
        {
            JToken bound = NCMBStore.ToToken(value);
            m_conditions.Add(row => NCMBStore.SameKind(row[key], bound) && 0 < NCMBStore.Compare(row[key], bound));
            return this;
        }

        public NCMBQuery<T> OrderByDescending(string key)
        {
            m_orderKey = key;
            return this;
        }

        public void FindAsync(Action<List<T>, NCMBException> callback)
        {
            Func<List<JObject>> search = Snapshot();
            int limit = Limit;
            int skip = Skip;
            EngineHost.Post(() =>
            {
                List<T> found = null;
                NCMBException error = null;
                try
                {
                    if (limit < 1 || 1000 < limit)
                    {
                        throw new NCMBException("limit must be between 1 and 1000: " + limit);
                    }
                    found = new List<T>();
                    foreach (JObject row in search().Skip(Math.Max(0, skip)).Take(limit))
                    {
                        NCMBObject obj = new NCMBObject(m_className);
                        obj.SetFromRow(row);
                        found.Add((T)obj);
                    }
                }
                catch (NCMBException ex)
                {
                    found = null;
                    error = ex;
                }
                catch (Exception ex)
                {
                    found = null;
                    error = new NCMBException(ex.Message);
                }
                if (callback != null)
                {
                    callback(found, error);
                }
            });
        }

        // Counts every matching row (Limit and Skip do not apply).
        public void CountAsync(Action<int, NCMBException> callback)
        {
            Func<List<JObject>> search = Snapshot();
            EngineHost.Post(() =>
            {
                int count = 0;
                NCMBException error = null;
                try
                {
                    count = search().Count;
                }
                catch (Exception ex)
                {
                    error = new NCMBException(ex.Message);
                }
                if (callback != null)
                {
                    callback(count, error);
                }
            });
        }

        // The search as it stands now; run later against the rows stored then.
        private Func<List<JObject>> Snapshot()
        {
            string className = m_className;
            List<Func<JObject, bool>> conditions = new List<Func<JObject, bool>>(m_conditions);
            string orderKey = m_orderKey;
            return () =>
            {
                IEnumerable<JObject> rows = NCMBStore.Rows(className).Where(row => conditions.All(c => c(row)));
                if (orderKey != null)
                {
                    rows = rows.OrderByDescending(row => row[orderKey], Comparer<JToken>.Create(NCMBStore.Compare));
                }
                return rows.ToList();
            };
        }

        private static bool Equal(JToken actual, JToken expected)
        {
            if (actual == null)
            {
                return false;
            }
            if (NCMBStore.SameKind(actual, expected))
            {
                return NCMBStore.Compare(actual, expected) == 0;
            }
            return JToken.DeepEquals(actual, expected);
        }
    }
}
