/*
 * A map object whose resource, blocking, state and interaction values all live in propMgr, loaded
 * from the prop key. Its pixel positions are shifted by an offset derived from se_x and se_y.
 */
using LitJson;

using UnityEngine;

using SLua;

namespace DaldeDor
{

    [CustomLuaClass]
    public class MapObjProxy : EntityProxy
    {
        public MapObjProxy()
        {
        }

        public string res { get { return propMgr.GetProp("res"); } }
        public int zd { get { return propMgr.GetPropInt("zd"); } }
        public int state { get { return propMgr.GetPropInt("state"); } }
        public int interactive { get { return propMgr.GetPropInt("skill"); } }

        virtual public Vector3 GetSeek()
        {
            // Offsets are negated and shifted. Example: se_x 10 and se_y 4 give (-26, 24, 0).
            var seX = -propMgr.GetPropInt("se_x") - 16;
            var seY = -propMgr.GetPropInt("se_y") + 28;
            return new Vector3(seX, seY, 0);
        }
        public override Vector3 GetPixelPos()
        {
            Vector3 pos = base.GetPixelPos();
            pos += GetSeek();
            return pos;
        }
        public override Vector3 GetNextPos()
        {
            Vector3 pos = base.GetNextPos();
            pos += GetSeek();
            return pos;
        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            propMgr.FromJsonData(jData["prop"]);
            // Assigned after the initial load; OnPropChanged then messages the view.
            propMgr.afterSetProp = OnPropChanged;
        }

        /// <summary>
        /// Returns 0 when the object has no skill, or when jh_ plus the direction number is
        /// positive (direction 2 reads jh_2); otherwise it returns the skill value.
        /// </summary>
        public int GetInteractive(EDir dir)
        {
            if (interactive == 0)
            {
                return 0;
            }
            else
            {
                string propName = "jh_" + ((int)dir).ToString();
                if (propMgr.GetPropInt(propName) > 0)
                {
                    return 0;
                }
                else
                {
                    return interactive;
                }
            }
        }

        /// <summary>
        /// can role enter this object?
        /// </summary>
        public bool CanRoleEnter(RoleProxy role)
        {
            // A positive zd blocks entry from every side. Otherwise zd followed by the approach
            // direction, computed from the role's grid to the object's grid, blocks only that one
            // direction.
            if(zd > 0)
            {
                return false;
            }

            int faceDir = GridPos.CalcFaceDir(role.pos.grid, pos.grid);
            if(propMgr.GetPropInt("zd" + faceDir.ToString()) > 0)
            {
                UnityEngine.Debug.LogWarning("obj " + id.serial + " zd" + faceDir.ToString());
                return false;
            }
            return true;
        }
    }
}
