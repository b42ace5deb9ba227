/*
 * Keeps per-role item records and a generic manager, SaveableDataMgr<T>, that holds each item
 * object twice: once in a guid-keyed table and once in the list of its container_type, four lists
 * in all. Items come in through FromJsonData/FromJsonString (a bulk load that then renumbers bag
 * positions), AddToBag/AddToContainer or UpdateItem, and leave through RemoveByGuid. Moves
 * (SwapPos, SetPos) edit container_type and pos on the shared objects and then pass each changed
 * item to the static _itemUpdater hook, which does nothing until a caller assigns it.
 * Serialization goes item by item through each record's own ToJsonData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson; 

// 背包物品的逻辑数据。目前包括 装备 和 宝石 
namespace DaldeDor
{
    // Only Bag is used; it is the default and the first of the 4 container lists.
    public enum EContainerType
    {
        /// <summary>
        /// The enum value indexes SaveableDataMgr.containers, so any value must stay below that
        /// array's length of 4.
        /// </summary>
        Bag = 0,
    }

    /// <summary>
    /// Base record for anything stored in a container; subclasses can override GetId,
    /// GetIdInHandbook and the JSON pair to add their own fields.
    /// </summary>
    public class DbTableData : JsonableData
    {
        /// <summary>
        /// Key of SaveableDataMgr.table, so AddToBag and AddToContainer refuse a second item with
        /// the same guid.
        /// </summary>
        public string guid; // 全局唯一id
        public int uid; // 角色id
        public EContainerType container_type=EContainerType.Bag;  // 存储容器类型，即背包，或降魔衣橱
        
        /// <summary>
        /// Set to the list length on add; ResetAllPosInContainer rewrites it to the list index.
        /// </summary>
        public int pos;  // 在容器type中的位置

        /// <summary>
        /// Returns 0 here, so on the base type FindInBagById(0) matches the first bag item.
        /// </summary>
        public virtual int GetId()
        {
            return 0;
        }
        public bool InBag()
        {
            return container_type == EContainerType.Bag;
        }
        /// <summary>
        /// Copies by a JSON round trip, so only the fields that d writes and this object's
        /// FromJsonData reads carry over.
        /// </summary>
        public virtual void Clone(DbTableData d)
        {
            JsonData json = d.ToJsonData();
            FromJsonData(json);
        }
        /// <summary>
        /// Read by GetHandbook; every base-type item reports 0.
        /// </summary>
        public virtual int GetIdInHandbook()
        {
            return 0;
        }

        ///////////////// JsonableData Impl /////////////////////// {
        public virtual JsonData ToJsonData()
        {
            // container_type is written as its integer value, and FromJsonData casts it back.
            JsonData json = new JsonData()
            {
                ["guid"] = (JsonData)guid,
                ["container_type"] = (JsonData)((int)container_type),
                ["uid"] = (JsonData)uid,
                ["pos"] = (JsonData)pos,
            };
            return json;
        }
        public virtual void FromJsonData(JsonData jsonData)
        {
            guid = (string)jsonData["guid"];
            // uid is optional in the input and defaults to 0; guid, container_type and pos are
            // read unconditionally.
            if(jsonData.Keys.Contains("uid"))
                uid = (int)jsonData["uid"];
            else
                uid = 0;
            container_type = (EContainerType)(int)jsonData["container_type"];
            pos = (int)jsonData["pos"];
        }
        public virtual string GetSaveString()
        {
            return null;
        }
        ///////////////// JsonableData Impl /////////////////////// }
    }

    /// <summary>
    /// Signatures for the static _newItemSaver and _itemUpdater hooks on SaveableDataMgr&lt;T&gt;.
    /// </summary>
    public delegate void DelegateSaveNewItemToDB<T>(T data);
    public delegate void DelegateSaveItemToDB<T>(T data);

    // 物品管理类，可以用于背包管理，临时物品管理，降魔衣橱管理等
    // 一个物品管理类，包括一个数据库表和一个物品集合
    [SLua.CustomLuaClass]
    public class SaveableDataMgr<T> : JsonableData where T:DbTableData, new() 
    {
        /// <summary>
        /// Primary index; TotalCount, Find, GetHandbook and Traversal read only this, never the
        /// container lists.
        /// </summary>
        protected Dictionary<string, T> table= new Dictionary<string,T>();
        /// <summary>
        /// Static, so it is shared by every manager of the same T; while it is null,
        /// SaveNewItemToDB does nothing.
        /// </summary>
        public static DelegateSaveNewItemToDB<T> _newItemSaver;
        public static DelegateSaveItemToDB<T> _itemUpdater;
        /// <summary>
        /// Four lists indexed by (int)EContainerType, holding the same objects as table;
        /// FindInStoreById reads index 1 directly.
        /// </summary>
        public List<T>[] containers = new List<T>[4];

        public SaveableDataMgr()
        {
            // Fills every slot so that no container index ever yields null.
            for (int i = 0; i < containers.Length; i++)
            {
                containers[i] = new List<T>();
            }
        }
        
        // 快捷接口
        public List<T> bag { get { return containers[(int)EContainerType.Bag]; } }

        public int TotalCount()
        {
            return table.Count;
        }

        /// <summary>
        /// AddToBag and AddToContainer do not call this; the caller decides when a new item is
        /// saved.
        /// </summary>
        public void SaveNewItemToDB(T data)
        {
            if (_newItemSaver != null)
            {
                _newItemSaver(data);
            }
        }
        public void UpdateItemToDB(T data)
        {
            if (_itemUpdater != null)
            {
                _itemUpdater(data);
            }
        }

        public override string ToString()
        {
            JsonData jd = ToJsonData();
            string json = jd.ToJson();
            return json;
        }

        // Pack all items one by one
        public JsonData PackAllInContainer(EContainerType ct)
        {
            JsonData json = new JsonData();
            json.SetJsonType(JsonType.Array);
            foreach(T item in containers[(int)ct])
            {
                json.Add(item.ToJsonData());
            }
            return json;
        }

        // sort by pos
        public void SortContainer(EContainerType ct)
        {
            List<T> con = containers[(int)ct];
            // Ascending pos, e.g. items with pos 3, 0, 2 end up ordered 0, 2, 3.
            con.Sort((left,right)=>left.pos<right.pos ? -1 : 1);
        }

        // 数据预处理。 背包是绝对不允许连续性问题，可以用紧凑方式来作处理
        public void ResetAllPosInContainer(EContainerType ct)
        { 
            // Writes the list index into pos, so positions become 0..Count-1 in list order, e.g.
            // pos 5 then 9 become 0 then 1.
            for (int i = 0; i < containers[(int)ct].Count;i++ )
            {
                containers[(int)ct][i].pos = i;
            }
        }
        /// <summary>
        /// Covers every container; the order follows dictionary enumeration, not pos.
        /// </summary>
        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json.SetJsonType(JsonType.Array);
            foreach (var item in table.Values)
            {
                json.Add(item.ToJsonData());
            }
            return json;
        }

        /// <summary>
        /// Expects a JSON array and adds to the current contents without clearing them; items are
        /// appended in input order, and only the bag is renumbered afterwards.
        /// </summary>
        public void FromJsonData(JsonData jsonData)
        {
            for (int i = 0; i < jsonData.Count; i++)
            {
                T item = new T();
                item.FromJsonData(jsonData[i]);
                table[item.guid] = item;
                // A container_type outside 0..3 throws IndexOutOfRangeException here.
                containers[(int)item.container_type].Add(item);
            }

            ResetAllPosInContainer(EContainerType.Bag);
        }

        public void FromJsonString(string jsonStr)
        {
            JsonData jsonList = JsonMapper.ToObject(jsonStr);
            FromJsonData(jsonList);
        }
        //-------------- ADD  --------------
        // Return true if success
        public bool AddToBag(T data)
        {
            // On a duplicate guid, neither the stored item nor data is changed.
            if (table.ContainsKey(data.guid))
            {
                return false;
            }
            table[data.guid] = data;
            data.container_type = EContainerType.Bag;
            // Appends at the end: a bag holding 3 items gives the new item pos 3.
            data.pos = containers[(int)EContainerType.Bag].Count;
            containers[(int)EContainerType.Bag].Add(data);
            return true;
        }
        /// <summary>
        /// Indexes the list, not pos; an index out of range returns null.
        /// </summary>
        public T GetInBagByIdx(int idxInBag)
        {
            if (idxInBag >= 0 && idxInBag < containers[(int)EContainerType.Bag].Count)
            {
                return containers[(int)EContainerType.Bag][idxInBag];
            }
            return null;
        }
        /// <summary>
        /// Exchanges container_type and pos between the two items. If they shared a container, only
        /// the fields change and the list order stays the same; both items are then sent to
        /// _itemUpdater.
        /// </summary>
        public void SwapPos(T d1, T d2)
        {
            EContainerType con = d1.container_type;
            d1.container_type = d2.container_type;
            d2.container_type = con;
            
            int tmp = d1.pos;
            d1.pos = d2.pos;
            d2.pos = tmp;

            // After the swap, d1.container_type names d2's old list, so d2 is removed from there
            // and d1 from its own old list, and each is then appended to its new list.
            if (d1.container_type != d2.container_type)
            {
                // the same dt object pointer also exists in containers
                containers[(int)d1.container_type].Remove(d2);
                containers[(int)d2.container_type].Remove(d1);
                containers[(int)d1.container_type].Add(d1);
                containers[(int)d2.container_type].Add(d2);
            }
            UpdateItemToDB(d1);
            UpdateItemToDB(d2);
            
        }
        /// <summary>
        /// Within the same container, only pos changes and the list order is left alone; across
        /// containers, the item moves to the end of the target list. table is not touched.
        /// </summary>
        public void SetPos(T d, EContainerType con, int newPos)
        {
            if (d.container_type == con)
            {
                d.pos = newPos;
            }
            else
            {
                containers[(int)d.container_type].Remove(d);
                d.container_type = con;
                d.pos = newPos;
                containers[(int)d.container_type].Add(d);
            }
            UpdateItemToDB(d);
        }
        // Return true if success
        public bool AddToContainer(T data, EContainerType con)
        {
            if (table.ContainsKey(data.guid))
            {
                return false;
            }
            table[data.guid] = data;
            data.container_type = con;
            data.pos = containers[(int)con].Count;
            containers[(int)con].Add(data);
            return true;
        }
        //-------------- REMOVE  --------------
        public T RemoveByGuid(string guid)
        {
            T t = Find(guid);
            if (null != t)
            {
                containers[(int)t.container_type].Remove(t);
                table.Remove(t.guid);
            }
            return t;
        }
        //-------------- UPDATE --------------
        public void UpdateItem(T d)
        {
            T t = Find(d.guid);
            if (null != t)
            {
                int old_con = (int)t.container_type;
                t.Clone(d);
                if ((int)t.container_type != old_con)
                {
                    containers[old_con].Remove(t);
                    containers[(int)t.container_type].Add(t);
                }
            }
            else
            {
                AddToContainer(d, d.container_type);
            }
        }
        //-------------- GET --------------
        public T Find(string guid)
        {
            // A null guid throws from Dictionary.ContainsKey.
            if (table.ContainsKey(guid))
            {
                return table[guid];
            }
            return null;
        }
        /// <summary>
        /// Linear scan in list order; the first match wins.
        /// </summary>
        public T FindInBagById(int id)
        {
            foreach(T item in containers[(int)EContainerType.Bag])
            {
                if(item.GetId()==id)
                {
                    return item;
                }
            }
            return null;
        }
        public T FindInStoreById(int id)
        {
            foreach (T item in containers[1])
            {
                if (item.GetId() == id)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Distinct GetIdInHandbook values across all containers.
        /// </summary>
        public HashSet<int> GetHandbook()
        {
            HashSet<int> set = new HashSet<int>();
            foreach (T item in table.Values)
            {
                if (set.Contains(item.GetIdInHandbook()))
                {
                    continue;
                }
                set.Add(item.GetIdInHandbook());
            }
            return set;
        }

        /// <summary>
        /// Returns the first match in dictionary enumeration order, or null.
        /// </summary>
        public T Find(FindFunc func)
        {
            foreach (T item in table.Values)
            {
                if (func(item))
                {
                    return item;
                }
            }
            return null;
        }
        // 发现一个符合条件的符合后停止搜索
        public delegate bool FindFunc(T t);

        /// <summary>
        /// func must not add or remove items, because changing a Dictionary while enumerating it
        /// throws InvalidOperationException.
        /// </summary>
        public void Traversal(TraversalFunc func)
        {
            foreach (T item in table.Values)
            {
                func(item);
            }
        }

        public delegate void TraversalFunc(T t);
    }
}
