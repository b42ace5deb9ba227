/*
 * Holds one owner's RoleObjData records in a dictionary keyed by id and forwards adds, updates and
 * removals to an optional ISqlDataOwner. JSON loading fills the table silently, while the access
 * methods notify the owner. Removals set dt to -1 before notifying. ReplaceData uses that same
 * convention to turn an incoming record with dt < 0 into a delete.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace DaldeDor
{
    //一类角色拥有的数据
    public class RoleObjDataMgr<T> : JsonableData 
        where T : RoleObjData, new()
    {
        
        public Dictionary<int, T> table = new Dictionary<int, T>();
        ISqlDataOwner owner;
        public DateTime dtUpdate = DateTime.Now;    //最后一次被修改:append[add/remove]/update/read[false]

        public RoleObjDataMgr()
        {

        }

        public virtual void SetOwner(ISqlDataOwner o)
        {
            this.owner = o;
        }

        public ISqlDataOwner GetOwner()
        {
            return this.owner;
        }

        public int GetOwnerUID()
        {
            // Requires an owner; with none set, this call throws NullReferenceException.
            return this.owner.GetUID();
        }


        #region JsonableData

        /// <summary>
        /// Appends without clearing and without owner callbacks. Invalid entries are skipped, and a
        /// repeated id makes Add throw.
        /// </summary>
        public virtual void FromJsonData(JsonData json)
        {
            for (int i = 0; i < json.Count; ++i)
            {
                T data = new T();
                data.FromJsonData(json[i]);
                if (data.ValidTest())
                {
                    table.Add(data.id, data);
                }
            }
        }

        //将整个对象转换为Json对象，返回给客户端
        public virtual JsonData ToJsonData()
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
        public T AddData(T data)
        {
            // A duplicate id or a failed ValidTest returns null instead of throwing. On success
            // the stored instance is returned.
            if (table.ContainsKey(data.id))
            {
                return null;
            }
            if (!data.ValidTest())
            {
                return null;
            }
            table.Add(data.id, data);
            if (owner != null)
            {
                data.uid = owner.GetUID();
                owner.OnDataNew(data);
            }
            return data;
        }

        //删除数据
        public bool RemoveData(int id)
        {
            if (table.ContainsKey(id))
            {
                T data = table[id];
                // Set before removal so the record handed to the owner already carries dt=-1.
                data.dt = -1;        //标记为删除
                table.Remove(id);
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
            if (this.table.ContainsKey(data.id))
            {
                data.dt = -1;        //标记为删除
                this.table.Remove(data.id);
                if (this.owner != null)
                {
                    this.owner.OnDataRemove(data);
                }
                return true;
            }
            return false;
        }

        public T FindById(int id)
        {
            if (table.ContainsKey(id))
            {
                return table[id];
            }
            return null;
        }

        public delegate bool FindFunc(T data);

        /// <summary>
        /// The dictionary's enumeration order decides which match is returned first.
        /// </summary>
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
            T oldData = FindById(data.id);
            if (oldData == null)
            {
                AddData(data);
                return;
            }
            if (data.DelTest())
            {
                RemoveData(oldData);
                return;
            }
            // Merging through JSON keeps the stored instance in place, and the owner's uid is
            // stamped afterwards.
            oldData.FromJsonData(data.ToJsonData());
            if (owner != null)
            {
                oldData.uid = owner.GetUID();
                owner.OnDataUpdate(oldData);
            }            
        }

        /// <summary>
        /// Notifies the owner for every record before emptying the table. Unlike RemoveData, dt is
        /// left unchanged.
        /// </summary>
        public void Clear()
        {
            if (this.owner != null)
            {
                foreach (T data in this.table.Values)
                {
                    owner.OnDataRemove(data);
                }
            }
            this.table.Clear();
        }
        #endregion

        
    }
}
