/*
 * Common NPC records with lookups by id, type-substring queries and a fame-shop helper. Type tests
 * and GetNpcListByTp match substrings of tp, not whole values. GetRandFindGameNpc draws from the
 * static listFindGameNpc, which starts null and must be assigned before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
    public class NpcBaseInfo : StaticInfo {
        //NPC通用信息

        public string tp = string.Empty;  //类型
        public string rnd_face = string.Empty;  //随机头象
        public int res_id;  //资源ID
        public int opt;  //效果
        public int color;  //显示颜色
        public int vision;  //显示距离
        public int move_mode;  //移动模式
        public int move_param;  //移动参数
        public int under_water;  //可站立在水上
        public int hide_name;  //不显示名字
        public int cd;  //CD
        public string lua = string.Empty;  //脚本

        public List<QuestInfo> quests;

        public NpcBaseInfo() {
        }

        public static NpcBaseInfo GetInfo(int npc_id) {
            return InfoMgr<NpcBaseInfo>.GetInfo(npc_id);
        }

        public static bool ReloadInfoMgr() {
            return InfoMgr<NpcBaseInfo>.Reload();
        }

        public static string GetNpcName(int npcId)
        {
            var npcInfo = GetInfo(npcId);
            if (npcInfo == null)
            {
                // An unknown id yields a placeholder such as "InvalidNpc12".
                return "InvalidNpc" + npcId.ToString();
            }
            return npcInfo.GetName();
        }

        public bool IsBillboard()
        {
            return tp.Contains("告示牌");
        }

        public bool IsFindGameNpc()
        {
            return tp.Contains("巡回");
        }

        /// <summary>
        /// Because matching is by substring, an empty query returns every NPC, and a short query
        /// also returns NPCs with longer types containing it.
        /// </summary>
        public static List<int> GetNpcListByTp(string tp)
        {
            List<int> listRes = new List<int>();
            InfoMgr<NpcBaseInfo>.Traversal((NpcBaseInfo info) =>
            {
                if (info.tp.Contains(tp))
                {
                    listRes.Add(info.id);
                }
            });
            return listRes;
        }

        public static List<int> listFindGameNpc = null;

        public static List<int> GetRandFindGameNpc(int limitCnt) {
            List<int> listRes = new List<int>();
            foreach (int npc_id in listFindGameNpc) {
                // Shuffles by inserting each id at a random position from 0 to the current count;
                // the third id, for example, goes to Rand(100)%3.
                listRes.Insert(MyRandom.Rand(100)%(1+listRes.Count), npc_id);
            }
            // Keeps the first limitCnt ids; limitCnt must not be negative, or RemoveRange throws.
            if (listRes.Count > limitCnt) {
                listRes.RemoveRange(limitCnt, listRes.Count - limitCnt);
            }
            return listRes;
        }

        public bool IsFameShop()
        {
            return tp.Contains("声望商店");
        }

        public int GetFameIdOfFameShop()
        {
            if (!IsFameShop())
            {
                return 0;
            }
            // Removes both literals from the first name wherever they occur, and the remainder is
            // resolved as a fame name; non-shops return 0 before this point.
            string fameName = name[0];
            fameName = fameName.Replace("声望", string.Empty).Replace("商店", string.Empty);
            return InfoMgr<FameInfo>.Name2Id(fameName);
        }
    };
}
