/*
 * Stores role cookies in the cookie table; an id is valid only if it is both a cookie key and a
 * pet id.
 */
using UnityEngine;
using LitJson;

namespace DaldeDor {
	public class RoleCookie : RoleObjData {
		public override string GetTableName ()
		{
			return "cookie";
		}
		public override bool ValidTest ()
		{
			return CookieInfo.GetInfoByKey (this.id) != null && PetInfo.GetInfo (this.id) != null;
		}
	}
}
