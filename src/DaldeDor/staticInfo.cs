/*
 * Loads static game tables from JSON and serves them by id. InfoMgr<T> keeps one static table per
 * row type; Parse and Load fill it from a document whose pool array lists the rows, with each row
 * going through Add (which calls Init) and name-to-id maps built on request. Reload re-reads the
 * last loaded file into a new table and swaps it in only when the row count matches. StaticInfo is
 * the row base, with per-language names and descriptions that fall back to language 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
    public class BuffInfo : StaticInfo
    {
        /// <summary>
        /// Buff ids 1 to 6 are the stat stages (HasBuff1_6); BUFF_sp is the last.
        /// </summary>
        public enum ENUM_BUFF
        {
            BUFF_sp = 6,
        }

        // Values of target_type. Chosen: 0, the default, is left to a buff on one position.
        public enum TargetType
        {
            whole = 1,
            enemy = 2,
        }

        /// <summary>
        /// Weather ids (FightProxy.GetWeather) start at 1.
        /// </summary>
        public enum ENUM_WEATHER
        {
            BUFF_WEATHER_NONE = 0,
        }

        public int target_type;
        public int inherit;
        public string se;
        public int visible;
        public int order;
        /// <summary>
        /// Returns null for an id that is not loaded.
        /// </summary>
        public static BuffInfo GetInfo(int itemId)
        {
            return InfoMgr<BuffInfo>.GetInfo(itemId);
        }
    }
    // ***** StaticInfo ***** //
    // 静态基本数据，可以通过一个id对应唯一数据
    public class StaticInfo
    {
        public int id;
        public List<string> name = new List<string>();
        public List<string> desc = new List<string>();

        public virtual int GetKey()
        {
            return id;
        }
        /// <summary>
        /// Only name[0] is trimmed; subclasses that override this call base.Init.
        /// </summary>
        public virtual void Init()
        {
            if (name.Count > 0)
            {
                name[0] = name[0].Trim();
            }
        }

        /// <summary>
        /// An index past the list yields an empty string, and an empty entry falls back to name[0]:
        /// for ["Sword",""], index 1 gives "Sword".
        /// </summary>
        public string GetName(int langIdx)
        {
            if (langIdx >= name.Count)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(name[langIdx]))
            {
                return name[0];
            }
            return name[langIdx];
        }

        public string GetName()
        {
            return GetName(StrInfo.language);
        }

        public string GetDesc(int langIdx)
        {
            if (langIdx >= desc.Count)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(desc[langIdx]))
            {
                return desc[0];
            }
            return desc[langIdx];
        }

        public string GetDesc()
        {
            return GetDesc(StrInfo.language);
        }
    }

    [SLua.CustomLuaClass]
    public class InfoMgr<T> where T : StaticInfo
    {
        /// <summary>
        /// Matches the top-level pool array that JsonMapper reads and writes.
        /// </summary>
        public class InfoPool<TInfo>
        {
            public TInfo[] pool;
        }
        /// <summary>
        /// Set by Load and read by Reload; Parse alone leaves it unchanged.
        /// </summary>
        private static string myFile = string.Empty;
        public static Dictionary<int, T> table = new Dictionary<int, T>();
        // map name to id
        static public Dictionary<string, int> name0id = new Dictionary<string, int>();
        public static Dictionary<string, int> name1id = new Dictionary<string, int>(); // 中文和英文名的对应表，用于辅助

        /// <summary>
        /// Updated only by Add(T); MinID 0 counts as unset, so the first key sets it, and Parse's
        /// table.Clear resets neither value.
        /// </summary>
        public static int MaxID = 0;
        public static int MinID = 0;
        public static T GetInfo(int infoId)
        {
            if (table.ContainsKey(infoId))
            {
                return table[infoId];
            }
            return null;
        }

        public static void Add(T info)
        {
            // Init runs before GetKey, so a key computed in Init is in place; a repeated key
            // replaces the earlier row.
            info.Init();
            table[info.GetKey()] = info;
            if(info.GetKey()>MaxID)
            {
                MaxID = info.GetKey();
            }
            if (info.GetKey() < MinID || MinID == 0)
            {
                MinID = info.GetKey();
            }
        }

        public static void Add(T info, Dictionary<int,T> tab)
        {
            info.Init();
            tab[info.GetKey()] = info;
        }
        
        /// <summary>
        /// Walks dictionary order to the drawn position and returns null if that position is not
        /// below Count.
        /// </summary>
        public static T GetRandomOne()
        {
            int seed = MyRandom.Rand(table.Count);
            int cnt = 0;
            foreach (KeyValuePair<int,T> kvp in table)
            {
                if (cnt == seed)
                {
                    return kvp.Value;
                }
                cnt++;
            }
            return null;
        }

        // parse from content
        // needNameMap: build a name2id map (only for tables read by Name2Id / GetInfo(string))
        public static bool Parse(string tabContent, bool needNameMap = false)
        {
            // Empty content returns false and leaves the table as it is; otherwise the table is
            // cleared, but the name maps are not.
            if (string.IsNullOrEmpty(tabContent))
            {
                return false;
            }
            table.Clear();
            InfoPool<T> data = JsonMapper.ToObject<InfoPool<T>>(tabContent);
            foreach (T info in data.pool)
            {
                Add(info);
                if (needNameMap)
                {// language 0 must be CN
                    // Requires at least one name whenever needNameMap is true.
                    name0id[info.name[0]] = info.GetKey();
                    if (info.name.Count > 1 && !string.IsNullOrEmpty(info.name[1]))
                    {
                        name1id[info.name[1]] = info.GetKey();
                    }
                }
            }
            return table.Count > 0;
        }
        public static bool Parse(string tabContent, Dictionary<int, T> tab)
        {
            if (string.IsNullOrEmpty(tabContent))
            {
                return false;
            }
            tab.Clear();
            InfoPool<T> data = JsonMapper.ToObject<InfoPool<T>>(tabContent);
            foreach (T info in data.pool)
            {
                Add(info, tab);
            }
            return tab.Count > 0;
        }
        // parse file
        // needNameMap: 是否需要把描述和ID做个对应
        public static bool Load(string fileName, bool needNameMap)
        {
            myFile = fileName;
            string tabContent = File.ReadAllText(myFile);
            return Parse(tabContent, needNameMap);
        }

        /// <summary>
        /// Produces the same pool shape that Parse reads.
        /// </summary>
        public static string GetJsonStr()
        {
            InfoPool<T> pool = new InfoPool<T>();
            pool.pool = new T[table.Values.Count];
            int i = 0;
            foreach (T info in table.Values)
            {
                pool.pool[i] = info;
                i++;
            }
            return JsonMapper.ToJson(pool);
        }
        //Reload info file
        public static bool Reload()
        {
            // On a count mismatch, a false parse or an exception, the old table stays, a line is
            // logged, and the method returns false. Name maps, MaxID and MinID are not rebuilt.
            try
            {
                string tabContent = File.ReadAllText(myFile);
                Dictionary<int, T> tmpTable = new Dictionary<int, T>();
                if (Parse(tabContent, tmpTable))
                {
                    if (table.Count == tmpTable.Count)
                    {
                        // Anyone holding the old dictionary reference keeps the old rows.
                        table = tmpTable;
                        return true;
                    }
                    else
                    {
                        Console.WriteLine("Reload {0} fail. OldCount={1}, NewCount={2}", myFile, table.Count, tmpTable.Count);
                    }
                }
                else
                {
                    Console.WriteLine("Reload {0} fail. ParseReturnFalse", myFile);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ReloadException:{0}\n{1}\n{2}", myFile, ex.Message, ex.StackTrace); 
            }
            return false;
        }

        public static T Find(FindFunc func)
        {
            foreach (T t in table.Values)
            {
                if(func(t))
                {// found
                    return t;
                }
            }
            return null;
        }
        // 用于随时修改InfoTable的内容
        public static void Traversal(TraversalFunc func)
        {
            foreach(T info in table.Values)
            {
                func(info);
            }
        }
        // 生成 name2id 表。
        public static void BuildNameIdMap()
        {
            // Keys by sil.id, not by GetKey.
            Traversal((sil) =>
            {
                name0id[sil.name[0]] = sil.id;
            });
        }
        // 将名字转换成Info 的id。
        // 1. 有些表包含了2种语言的名字。必定有一个是中文。
        public static int Name2Id(string cn)
        {
            if (string.IsNullOrEmpty(cn))
            {
                return 0;
            }
            if (name0id.ContainsKey(cn))
            {
                return name0id[cn];
            }
            else if (name1id.ContainsKey(cn))
            {
                return name1id[cn];
            }
            Console.WriteLine("不存在的{1}：[{0}]", cn, typeof(T).Name);
            return 0;
        }
        //////////////////////////
        //通过名字查找Info
        public static T GetInfo(string nameCn)
        {
            return GetInfo(Name2Id(nameCn));
        }
        public delegate bool FindFunc(T t);
        public delegate void TraversalFunc(T t);
    }
}
