/*
 * Records, per item id, when a role first owned an item (dt) and when the role first viewed it
 * (vt), and stores these records through RoleObjDataMgr. A vt of 0 means the item still counts as
 * new. AddItem and SetItemViewTime create records on demand, and SetItemViewTime writes an update
 * only when it filled in a zero field.
 */
using LitJson;

namespace DaldeDor
{
    public class Item_History : RoleObjData
    {
        public int vt;// 右下角显示NEW的时间
        public Item_History() : base()
        {

        }

        public override JsonData ToJsonData()
        {
            JsonData jData = base.ToJsonData();
            jData["vt"] = this.vt;
            return jData;
        }

        public override void FromJsonData(JsonData json)
        {
            base.FromJsonData(json);
            this.vt = (int)json["vt"];
        }

        public override string GetSqlInsert()
        {
            // The insert is the base column list plus vt.
            return base.GetSqlInsert() + ",vt=" + this.vt;
        }

        public override string GetSqlUpdate()
        {
            // The format arguments are out of order: {1}=vt, {4}=dt, {2}=uid, {3}=id. Only vt and
            // dt are written.
            return string.Format("update {0} set vt={1},dt={4} where uid={2} and id={3}", 
                GetTableName(), vt, uid, id, dt);
        }
    }

    // 人物道具使用记录
    public class ItemHistoryMgr : RoleObjDataMgr<Item_History>
    {
        public ItemHistoryMgr()
        {

        }

        public bool ItemIsNew(int item_id)
        {
            Item_History history = FindById(item_id);
            if (history != null)
                return history.vt == 0;
            // An item with no record also counts as new.
            return true;
        }

        public void SetItemViewTime(int item_id)
        {
            Item_History history = FindById(item_id);
            if (history == null)
            {
                history = new Item_History();
                history.id = item_id;
                history.dt = Timer.TimestampNow();
                // An item viewed before any record exists gets dt and vt set to the same moment.
                history.vt = Timer.TimestampNow();
                this.AddData(history);
            }
            else
            {
                bool bUpdate = false;
                if (history.dt == 0)// 修复老bug
                {
                    history.dt = Timer.TimestampNow();
                    bUpdate = true;
                }
                if (history.vt == 0)
                {
                    history.vt = Timer.TimestampNow();
                    bUpdate = true;
                }
                // Nothing is written when both fields were already set, so repeat views cost no
                // update.
                if (bUpdate)
                {
                    this.UpdateData(history);
                }
            }

        }

        public void AddItem(int item_id)
        {
            Item_History history = FindById(item_id);
            if (history == null)
            {
                history = new Item_History();
                history.id = item_id;
                history.dt = Timer.TimestampNow();
                // vt stays 0 here, so ItemIsNew keeps returning true until SetItemViewTime runs.
                this.AddData(history);
            }
        }

        // 返回第一次拥有该道具的时间
        public int FirstGetItemTime(int item_id)
        {
            Item_History history = FindById(item_id);
            if (history != null)
                return history.dt;
            // Returns 0 when the item was never obtained.
            return 0;
        }
    }
}
