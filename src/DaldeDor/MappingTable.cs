/*
 * Generic key-to-value table loaded from JSON shaped as {"pool":[{"key":...,"val":...}]}. Parse
 * replaces the whole content, and Load reads a file and hands its text to Parse.
 */
using System.Collections.Generic;
using LitJson;
using System.IO;

namespace DaldeDor
{
    public class MappingTable<T1, T2>
    {
        public Dictionary<T1, T2> table = new Dictionary<T1,T2>();
        public MappingTable()
        {

        }

        public T2 GetValue(T1 t1)
        {
            if (table.ContainsKey(t1))
            {
                return table[t1];
            }
            // A missing key gives default(T2), such as 0 or null, which cannot be told apart from
            // a stored default.
            return default(T2);
        }

        public void SetValue(T1 t1, T2 t2)
        {
            table[t1] = t2;
        }

        public bool Parse(string tabContent)
        {
            if (string.IsNullOrEmpty(tabContent))
            {
                return false;
            }
            // Cleared before deserializing, so an exception from JsonMapper leaves the table
            // empty. A repeated key keeps its last value, and an empty pool returns false.
            table.Clear();
            var pool = JsonMapper.ToObject<InfoPool>(tabContent);
            foreach (var info in pool.pool)
            {
                table[info.key] = info.val;
            }
            return table.Count > 0;
        }

        public bool Load(string fileName)
        {
            string content = File.ReadAllText(fileName);
            return Parse(content);
        }

        public class Info
        {
            public T1 key;
            public T2 val;
        }

        public class InfoPool
        {
            public Info[] pool;
        }
    }
}
