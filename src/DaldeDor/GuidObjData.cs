/*
 * Base record for persisted data keyed by a string guid and tagged with an owner uid and a dt
 * value. It round-trips those three fields through JSON. It builds SQL insert and delete text
 * against a table named after the lowercased runtime type, so GuidObjData maps to guidobjdata.
 * Subclasses override the virtual members to add fields.
 */
using System;
using LitJson;
using UnityEngine;

namespace DaldeDor
{
    //角色拥有的各种数据
    public class GuidObjData : JsonableData, ISqlData
    {
        public string guid;
        public int uid;
        public int dt;
        //保存建议用FromJsonData函数

        public GuidObjData()
        {

        }


        public virtual void FromJsonData(JsonData jData)
        {
            this.uid = (int)jData["uid"];
            this.guid = (string)jData["guid"];
            this.dt = (int)jData["dt"];
        }

        public virtual JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json["uid"] = uid;
            json["guid"] = guid;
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
            // GuidObjDataMgr.ReplaceData treats an incoming record whose uid is 0 as a request to
            // delete the stored one.
            return this.uid == 0;
        }

        public virtual string GetTableName()
        {
            return GetType().Name.ToLower();
        }

        public virtual string GetSqlInsert()
        {
            return string.Format("insert into {0} set uid={1},guid='{2}',dt={3}", GetTableName(), uid, SqlText.Escape(guid), dt);
        }
        public virtual string GetSqlUpdate()
        {
            return null;
        }
        public virtual string GetSqlDelete()
        {
            return string.Format("delete from {0} where guid='{1}'", GetTableName(), SqlText.Escape(guid));
        }
    }
   
}
