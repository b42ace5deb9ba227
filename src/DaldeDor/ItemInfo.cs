/*
 * Item records that, on Init, register themselves in three shared static indexes: sub-type names,
 * item ids per sub-type, and sub-types seen per bag. Init also gives items with any of u_m, u_f or
 * equip set a default script name. Static helpers look records up through InfoMgr<ItemInfo> by id
 * or by name. Instance predicates classify an item by substring tests on its bag or sub text, or
 * by id range. Nothing in this class clears the indexes, so each Init adds to whatever earlier
 * calls left there.
 */
using System;
using System.Collections.Generic;

namespace DaldeDor {
    [SLua.CustomLuaClass]
    public class ItemInfo : StaticInfo {
        /// <summary>
        /// Distinct sub-type names in first-seen order, collected only from items whose bind is 0.
        /// </summary>
        public static List<string> subTypes = new List<string> ();
        /// <summary>
        /// Sub-type name to the ids of every item listing it; each id appears at most once per
        /// list, so running Init again for the same record adds no duplicate.
        /// </summary>
        public static Dictionary<string, List<int>> subType2List = new Dictionary<string, List<int>> ();
        /// <summary>
        /// Bag name to the distinct sub-types that occurred in items of that bag, bound or not.
        /// </summary>
        public static Dictionary<string, List<string>> bag2subTypes = new Dictionary<string, List<string>> ();

        public string effect;
        public int u_m = 0;
        public int equip = 0;
        public int u_p = 0;
        public int times = 0;
        public int sk = 0;
        public int sec = 0;
        public int sell = 0;
        public int power = 0;
        public string sub;
        public string bag;
        public string color;
        public int stack;
        public string icon;
        public string z_a;
        public int z_p = 0;
        public int hide = 0;
        public int keep = 0;
        public string lua;
        public int bind = 0;
        public int s_l = 0;
        public int[] u_f = new int[2];
        public int[] col = new int[4];

        public int auc = 1;
        public int[] m = new int[2];
        public int atlas = 0;

        public ItemInfo () {
        }

        public override void Init () {
            base.Init ();
            if (!string.IsNullOrEmpty (sub)) {
                // sub may list several types joined by '+'; for example "A+B+" yields "A" and "B",
                // because empty pieces are dropped, and each piece is trimmed below.
                string[] sPool = sub.Split (new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
                if (sPool != null) {
                    // The bag's list is created before the loop because every piece is added to
                    // it; bag must not be null here, since a Dictionary key cannot be null.
                    if (!bag2subTypes.ContainsKey (bag)) {
                        bag2subTypes.Add (bag, new List<string> ());
                    }
                    for (int i = 0; i < sPool.Length; i++) {
                        string stype = sPool[i].Trim ();
                        // Items with bind set still go into subType2List and bag2subTypes but are
                        // kept out of subTypes.
                        if (bind == 0 && !subTypes.Contains (stype)) {
                            subTypes.Add (stype);
                        }
                        if (!subType2List.ContainsKey (stype)) {
                            subType2List.Add (stype, new List<int> ());
                        }
                        if (!subType2List[stype].Contains (id)) {
                            subType2List[stype].Add (id);
                        }
                        if (!bag2subTypes[bag].Contains (stype)) {
                            bag2subTypes[bag].Add (stype);
                        }
                    }
                }
            }
            if (u_m > 0 || u_f[0] > 0 || u_f[1] > 0 || equip > 0) {
                if (string.IsNullOrEmpty (lua)) {
                    // D6 pads the id to six digits, so id 42 with equip 1 and no lua gets
                    // "item000042"; longer ids are written in full.
                    lua = "item" + id.ToString ("D6");
                }
            }
        }

        public static ItemInfo GetInfo (int itemId) {
            return InfoMgr<ItemInfo>.GetInfo (itemId);
        }

        public static ItemInfo GetInfoByName (string nameCn) {
            return InfoMgr<ItemInfo>.GetInfo (nameCn);
        }

        public static string GetItemName (int itemId) {
            var info = GetInfo (itemId);
            if (info == null) {
                // An unknown id yields a placeholder such as "InvalidItem7" instead of null.
                return "InvalidItem" + itemId.ToString ();
            }
            return info.GetName ();
        }

        public bool IsSkillBook () {
            // These predicates assume bag (or sub, for the sub-based ones) is non-null and match
            // by plain substring.
            return bag.Contains ("招式");
        }

        public bool IsPoison () {
            return bag.Contains ("回复");
        }

        public bool IsBerry () {
            return bag.Contains ("树果");
        }

        public bool IsGemStone () {
            // Gem stones are recognised by id alone: the inclusive range 145016 to 145032, plus
            // 146009.
            return (id >= 145016 && id <= 145032) || id == 146009;
        }

        public bool IsBall () {
            return sub.Contains ("精灵球");
        }

        public bool IsKeyItem () {
            return bag.Contains ("重要");
        }

        public bool IsRide () {
            return bag.Contains ("坐骑");
        }

        public SkillInfo GetSkill () {
            return SkillInfo.GetInfo (sk);
        }

        public bool IsPetEgg () {
            return sub.Contains ("精灵蛋");
        }

        public static bool IsBanKuai (int itemId) {
            // Being static, this accepts raw ids: 0 and unknown ids both give false instead of
            // throwing; a found item still needs a non-null sub.
            if (itemId == 0) {
                return false;
            }
            ItemInfo info = GetInfo (itemId);
            if (info == null) {
                return false;
            }
            return info.sub.Contains ("板块");
        }

        public bool IsMegaEvoStone () {
            return sub.Contains ("超进化石");
        }

        public static bool ReloadInfoMgr () {
            return InfoMgr<ItemInfo>.Reload ();
        }
    };
}
