/*
 * Defines buff templates and a role's buffs, which are saved as uid, id and dt rows in the buff
 * table.
 */
using UnityEngine;

namespace DaldeDor {
	public class RoleBuffInfo : StaticInfo {
		public int duration = 0;
		public int rank = 0; //稀有度
		public string icon = null;
		public string lua = null;

        public static RoleBuffInfo GetInfo(int id) {
            return InfoMgr<RoleBuffInfo>.GetInfo(id);
        }
	}


    public class RoleBuffData : RoleObjData {
        public override bool ValidTest()
        {
            return this.info != null;
        }
        public override string GetTableName()
        {
            return "buff";
        }
        public RoleBuffInfo info {
            get {
                return RoleBuffInfo.GetInfo(this.id);
            }
        }
        public override string GetSqlUpdate()
        {
            // An insert that overwrites dt when the row already exists, so insert and update share
            // one statement.
            return string.Format("insert into buff set uid={0},id={1},dt={2} on DUPLICATE KEY update dt={2}", uid, id, dt);
        }
        public override string GetSqlInsert()
        {
            return this.GetSqlUpdate();
        }
    }
}
