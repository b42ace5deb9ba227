/*
 * Holds one owner's records of a GuidObjData type in a dictionary keyed by guid and reports
 * changes to an optional ISqlDataOwner. Loading from JSON fills the table without notifying the
 * owner. AddData, RemoveData, UpdateData and ReplaceData forward changes, and AddData and
 * ReplaceData also stamp the owner's uid onto the record. Without an owner, changes stay in memory
 * only.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace DaldeDor
{
    //一类角色拥有的数据
    public class GuidObjDataMgr<T> : JsonableData
        where T : GuidObjData, new()
    {
        public Dictionary<string, T> table = new Dictionary<string, T>();
        public ISqlDataOwner owner;
        public DateTime dtUpdate = DateTime.Now;    //最后一次被修改:append[add/remove]/update/read[false]

        public GuidObjDataMgr()
        {

        }

        public void SetOwner(ISqlDataOwner o)
        {
            owner = o;
        }

        public List<T> GetPool()
        {
            // Returns a snapshot list. Later table changes do not alter it, though the records
            // themselves are shared.
            return new List<T>(this.table.Values);
        }


        #region JsonableData

        /// <summary>
        /// Appends to the existing table without clearing it and without owner callbacks. Entries
        /// failing ValidTest are skipped, and a guid already present makes Add throw.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            for (int i = 0; i < json.Count; ++i)
            {
                T data = new T();
                data.FromJsonData(json[i]);
                if (data.ValidTest())
                {
                    this.table.Add(data.guid, data);
                }
            }
        }

        //将整个对象转换为Json对象，返回给客户端
        public LitJson.JsonData ToJsonData()
        {
            JsonData jsonData = new JsonData();
            jsonData.SetJsonType(JsonType.Array);
            foreach (T data in this.table.Values)
            {
                jsonData.Add(data.ToJsonData());
            }
            return jsonData;
        }

        #endregion

        #region 数据访问       

        //插入新数据
        public void AddData(T data)
        {
            if (!data.ValidTest())
            {
                return;
            }
            // The record enters the table before uid is stamped. A duplicate guid throws here,
            // before the owner hears anything.
            table.Add(data.guid, data);
            if (owner != null)
            {
                data.uid = owner.GetUID();
                owner.OnDataNew(data);
            }
        }

        //删除数据
        public bool RemoveData(string guid)
        {
            if (this.table.ContainsKey(guid))
            {
                // The stored instance is fetched before removal so the owner receives the object
                // that was actually in the table.
                T data = this.table[guid];
                this.table.Remove(guid);
                if (owner != null)
                {
                    owner.OnDataRemove(data);
                }
                return true;
            }
            return false;
        }
        //删除数据
        public bool RemoveData(T data)
        {
            if (this.table.ContainsKey(data.guid))
            {
                this.table.Remove(data.guid);
                if (owner != null)
                {
                    // The owner is given the argument, which may be a different instance from the
                    // one stored under the same guid.
                    owner.OnDataRemove(data);
                }
                return true;
            }
            return false;
        }

        public T FindByGuid(string guid)
        {
            if (table.ContainsKey(guid))
            {
                return table[guid];
            }
            return null;
        }

        public delegate bool FindFunc(T data);

        public T FindData(FindFunc func)
        {
            foreach (T data in table.Values)
            {
                if (func(data))
                {
                    return data;
                }
            }
            return null;
        }

        public delegate void TraversalFunc(T data);
        public void DoEach(TraversalFunc doEachFunc)
        {
            foreach (T data in table.Values)
            {
                doEachFunc(data);
            }
        }

        //一些数据已经发生变化，通知特定数据执行更新
        public void UpdateData(T data)
        {
            if (this.owner != null)
            {
                this.owner.OnDataUpdate(data);
            }
        }
        //使用数据来替换整个容器中的数据，all old data maybe invalidate when call this function
        public void ReplaceData(T data)
        {
            T old = FindByGuid(data.guid);
            if (old == null)
            {
                AddData(data);
                return;
            }
            // An incoming uid of 0 deletes the existing entry. A guid not yet stored is added
            // above regardless of its uid.
            if (data.DelTest())
            {
                RemoveData(old);
                return;
            }
            // Copying through JSON keeps the existing instance in the table, so references held
            // elsewhere see the new values. The owner's uid then overwrites whatever uid the
            // incoming record carried.
            old.FromJsonData(data.ToJsonData());
            if (owner != null)
            {
                old.uid = owner.GetUID();
                owner.OnDataUpdate(old);
            }
        }

        public T NewData()
        {
            return new T();
        }
        #endregion
    }
}
