/*
 * Two-key rule tables: each closed generic type holds one static map from first key to second key
 * to rule, filled from JSON whose pool array lists the rules.
 */
using System.IO;
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
	public abstract class RuleItem<T1, T2>
	{
		public abstract T1 GetKey1();
		public abstract T2 GetKey2();

		protected RuleItem()
		{}

		public virtual void Init()
		{}
	}

	[SLua.CustomLuaClass]
	public class RuleTable<T1, T2, T3>
		where T3 : RuleItem<T1, T2>
	{
		public static Dictionary<T1, Dictionary<T2, T3> > rules = new Dictionary<T1, Dictionary<T2, T3> >();

		public class RuleItemPool<T>
		{
			public T[] pool;
		}

		public delegate bool TraversalFunc(T1 t1, T2 t2, T3 t3);

		public RuleTable()
		{
		}

		public static T3 GetRule(T1 t1, T2 t2)
		{
			if (rules.ContainsKey(t1) && rules[t1].ContainsKey(t2))
				return rules[t1][t2];
			return null;
		}

		public static bool Parse(string tabContent)
		{
			// Clears first, so a parse that throws leaves no rules. Init runs before keys are read
			// because rule keys may be computed there, and later duplicates overwrite earlier
			// ones. Returns true when any rule loaded.
			rules.Clear();
			RuleItemPool<T3> pool = JsonMapper.ToObject<RuleItemPool<T3> >(tabContent);
			foreach (T3 info in pool.pool)
			{
				info.Init();
				T1 key1 = info.GetKey1();
				T2 key2 = info.GetKey2();
				if (!rules.ContainsKey(key1))
					rules[key1] = new Dictionary<T2, T3>();
				rules[key1][key2] = info;
			}
			return rules.Count > 0;
		}

		public static bool Load(string fileName)
		{
			string tabContent = File.ReadAllText(fileName);
			// An empty file returns false and keeps the current rules.
			if (string.IsNullOrEmpty(tabContent))
				return false;
			return Parse(tabContent);
		}

		public static void Traversal(TraversalFunc func)
		{
			foreach (KeyValuePair<T1, Dictionary<T2, T3> > info1 in rules)
			{
				foreach (KeyValuePair<T2, T3> info2 in info1.Value)
				{
					// Returning false from func stops the whole walk.
					if (!func.Invoke(info1.Key, info2.Key, info2.Value))
					{
						return;
					}
				}
			}
		}
	}
}
