/*
 * A FIFO of RoleObjData records ordered by id, where the queue assigns ids itself from a running
 * counter. Loading sorts by id and moves the counter past the highest id seen. PushBack appends
 * with the next id and PopFront removes the head; both notify an optional owner.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace DaldeDor
{
    //一类角色拥有的数据
    public class RoleObjDataQueue<T> : JsonableData
        where T : RoleObjData, new()
    {

        public List<T> queue = new List<T>();
        public int nextId = 1;
        ISqlDataOwner owner;
        public int Count { get { return this.queue.Count; } }
        public RoleObjDataQueue()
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
        #region JsonableData

        public void FromJsonData(JsonData json)
        {
            for (int i = 0; i < json.Count; ++i)
            {
                T data = new T();
                data.FromJsonData(json[i]);
                queue.Add(data);
                // Ids 5, 2, 9 leave nextId at 10 and, after the sort, the order 2, 5, 9. The
                // counter only grows, so a later load never lowers it.
                if (data.id >= nextId)
                {
                    nextId = data.id + 1;
                }
            }
            queue.Sort(delegate(T left, T right)
            {
                return left.id - right.id;
            });
        }

        //将整个对象转换为Json对象，返回给客户端
        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json.SetJsonType(JsonType.Array);
            foreach (T data in queue)
            {
                json.Add(data.ToJsonData());
            }
            return json;
        }

        #endregion

        #region 数据访问        

        //插入新数据
        public void PushBack(T data)
        {
            // Any id the caller set is overwritten, which keeps ids increasing from front to back.
            data.id = nextId++;
            queue.Add(data);
            if (owner != null)
            {
                data.uid = owner.GetUID();
                owner.OnDataNew(data);
            }
        }

        public T GetData()
        {
            if(queue.Count>0)
            {
                return queue[0];
            }
            return null;
        }

        public T PopFront()
        {
            T data = null;
            if(this.queue.Count>0)
            {
                data = queue[0];
                // RemoveAt(0) shifts the remaining elements, so each pop costs time proportional
                // to the queue length.
                this.queue.RemoveAt(0);
                if (owner != null)
                {
                    owner.OnDataRemove(data);
                }

            }
            return data;
        }
        public T GetBackData()
        {
            if (queue.Count > 0)
            {
                return queue[queue.Count-1];
            }
            return null;
        }
        #endregion


    }
}
