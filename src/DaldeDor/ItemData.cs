/*
 * Item stack record: a RoleObjData keyed by item id that adds a count and persists to the item
 * table. An id counts as valid only when ItemInfo has a definition for it.
 */
using LitJson;
using UnityEngine;
using SLua;

namespace DaldeDor
{
    [CustomLuaClass]
    public class ItemData : RoleObjData
    {
        public int cnt;
        private ItemInfo _info;       

        public ItemData() { 
        
        }

        public override bool ValidTest()
        {
            return (ItemInfo.GetInfo(id) != null);
        }

        public override string GetTableName()
        {
            return "item";
        }

        public override JsonData ToJsonData()
        {
            JsonData jsonData = base.ToJsonData();
            jsonData["cnt"] = cnt;
            return jsonData;
        }
        public override void FromJsonData(JsonData jsonData)
        {
            base.FromJsonData(jsonData);
            cnt = (int)jsonData["cnt"];
        }
        public override string GetSqlInsert()
        {
            // Extends the base insert. For example, uid=1, id=2, dt=3, cnt=5 gives "insert ignore
            // item set uid=1,id=2,dt=3,cnt=5".
            return base.GetSqlInsert() + string.Format(",cnt={0}",cnt);
        }
        public override string GetSqlUpdate()
        {
            return string.Format("update item set cnt={0} where uid={1} and id={2}", cnt, uid, id);
        }

        public ItemInfo info
        {
            get {
                // A null lookup is retried on the next read. Once found, the definition is kept
                // for later reads.
                if (_info == null)
                {
                    _info = ItemInfo.GetInfo(id);
                }
                return this._info;
            }
            private set
            {
            }
        }
        
        public bool Create(int itemId,int count)
        {
            this.id = itemId;
            this.cnt = count;
            return true;
        }
    }
}
