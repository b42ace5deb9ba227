/*
 * Base record for persisted data keyed by an integer id within one owner's uid, with a dt value
 * whose negative sign marks deletion. It round-trips uid, id and dt through JSON. It builds
 * insert-ignore, replace and delete statements against the lowercased type name, which subclasses
 * may override.
 */
using System;
using LitJson;
using UnityEngine;
using SLua;

namespace DaldeDor
{
    //角色拥有的各种数据
    public class RoleObjData : JsonableData, ISqlData
    {
        public int uid;
        public int id;
        public int dt;
        //保存建议用FromJsonData函数

        public RoleObjData()
        {

        }
  
        public virtual void FromJsonData(JsonData jData)
        {
            uid = (int)jData["uid"];
            id = (int)jData["id"];
            dt = (int)jData["dt"];
        }

        public virtual JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json["uid"] = uid;
            json["id"] = id;
            json["dt"] = dt;
            return json;
        }

        //有效性测试
        public virtual bool ValidTest()
        {
            return true;
        }

        //删除测试
        public virtual bool DelTest()
        {
            // RoleObjDataMgr sets dt to -1 when removing, and its ReplaceData treats an incoming
            // record with negative dt as a delete.
            return dt < 0;
        }

        public virtual string GetTableName()
        {
            return GetType().Name.ToLower();
        }

        public virtual string GetSqlInsert()
        {
            return string.Format("insert ignore {0} set uid={1},id={2},dt={3}", GetTableName(), uid, id, dt);
        }
        public virtual string GetSqlUpdate()
        {
            return string.Format("replace {0} set uid={1},id={2},dt={3}", GetTableName(), uid, id, dt);
        }
        public virtual string GetSqlDelete()
        {
            return string.Format("delete from {0} where uid={1} and id={2}", GetTableName(), uid, id);
        }
    }
   
}
