/*
 * Per-NPC battle settings: rewards, field, music and lines, loaded as static records. Init checks
 * each positive pet id against NpcPetInfo and prints a console warning for every missing one
 * without rejecting the record. If NpcPetInfo is not loaded yet, every positive pet id gets
 * reported.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace DaldeDor {
    [SLua.CustomLuaClass]
    public class NpcFightInfo : StaticInfo {
        //Npc类别
        public string type_name;  //name
        public int npc_type;  //Type
        public int surrender;  //surrender			1 可投降
        public int cd;  //cd
        public int noexp;  //no-exp战胜得不到游戏经验值1 为不得经验
        public int lv_up;  //对手等级+
        public int lv_max;  //不会升到超过等级
        public int award_item;  //奖励道具
        public int award_cnt;  //奖励数量
        public int award_medal;  //奖励勋章个数（了个不得道具）
        public int[] award_gold = new int[2];  //奖励金钱
        /// <summary>
        /// Ids are looked up through NpcPetInfo, whose records override GetKey to return their no
        /// field.
        /// </summary>
        public List<int> pet = new List<int>();  //宠物－单挑宠物id
        public List<int> item = new List<int>();

        //１．随机出现道具id 对应item_info表-  25101
        public int[] award_item2 = new int[5];
        //２．随机出现道具数量对应４中道具id-  20188
        public int[] award_cnt2 = new int[5];
        //３．４中已知道具出现概率总和为１０００，其余为剩余概率
        public int[] award_rate2 = new int[5];

        public int field_type;  //战斗场地，１为草地，２为水上，３为洞穴
        public int field;  //改参数影响１　战斗地点　２　战斗背景图
        public int platform;  //0:陆地 1:海上
        public int map_id;  //对战ID，当此每个map上有且只能有一个npc对战
        public string music_sign;
        public string music_fight;
        public string music_win;
        public string[] words = new string[3];
        public string talk0;  //战胜NPC讲话
        public string talk1;
        public NpcFightInfo() {
        }

        public override void Init() {
            base.Init();

            foreach (var petId in pet) {
                // Ids of 0 or below are treated as empty slots and not checked.
                if (petId > 0 && NpcPetInfo.GetInfo(petId) == null) {
                    Console.WriteLine("Npc {0} 携带精灵 {1} 不存在", id, petId);
                }
            }
        }

        public static NpcFightInfo GetInfo(int npcId) {
            return InfoMgr<NpcFightInfo>.GetInfo(npcId);
        }

        public static bool ReloadInfoMgr() {
            return InfoMgr<NpcFightInfo>.Reload();
        }
    };
}
