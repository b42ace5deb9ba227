/*
 * Trainer pet templates keyed by their no field instead of id. Init turns up to four skill names
 * into skill ids, mapping two special literals to fixed ids without a name lookup. It sums the
 * per-slot rates into totalRate and resolves the trait name into tx. GetRandSkillIdxByRate then
 * picks a slot, weighted by those rates.
 */
using System;
using LitJson;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
    public class NpcPetInfo : StaticInfo {
        public int no;  //精灵Ｉｄ
        public int idex;  //精灵特殊ＩＤ

        public string stx;  //特性
        public int tx;  //特性ＩＤ
        public int u;  //精灵ＵＩ
        public int lv;  //精灵等级
        public int xg;  //性格：0=严格
        public int xb;  //性别：１为公 ０为 母

        public int qm;  //精灵球
        public int sg;  //精灵出场选１

        public int ball;  //图标
        public int item;  //道具
        public string nc;  //昵称
        public string[] skill = new string[4];  //技能名，空表示无技能，随机为序号，等级随机：
        public int[] rate = new int[4];  //和1000有关
        //候选技能概率
        private int totalRate = 0;

        public int[] skills = new int[4];
        //0-5个人资质
        public int[] pv = new int[6];
        //0-5个人努力值
        public int[] up = new int[6];  //；对应努力值加减（按1000等比例）

        public NpcPetInfo() {

        }

        public override int GetKey() {
            return no;
        }

        public override void Init() {
            base.Init();
            // totalRate grows in the loop's increment step, so every slot's rate counts, even one
            // whose skill name is empty and skipped by continue; rates {500,300,0,200} give 1000.
            for (int i = 0; i < skill.Length; totalRate += rate[i], i++) {
                if (string.IsNullOrEmpty(skill[i])) {
                    continue;
                }
                if (skill[i] == "等级随机") {
                    skills[i] = 9899;
                }
                else if (skill[i] == "随机") {
                    skills[i] = 9898;
                }
                else {
                    skills[i] = SkillInfo.Name2Id(skill[i].Trim());
                }
            }
            // A trait text of "0" means no trait; any other value is trimmed and looked up, so stx
            // must be non-null.
            if (stx == "0") {
                tx = 0;
            }
            else {
                tx = InfoMgr<SpecAttrInfo>.Name2Id(stx.Trim());
            }
        }

        public static NpcPetInfo GetInfo(int petInfoId) {
            return InfoMgr<NpcPetInfo>.GetInfo(petInfoId);
        }

        public static bool ReloadInfoMgr() {
            return InfoMgr<NpcPetInfo>.Reload();
        }

        /// <summary>
        /// Walks the slots, subtracting rates; with rates {500,300,0,200} and a draw of 850, the
        /// slot-0 test leaves 350, slot 1 leaves 50, 50 is not below 0, and 50 &lt; 200 returns 3.
        /// Returns -1 if no slot absorbs the draw.
        /// </summary>
        public int GetRandSkillIdxByRate()
        {
            int randVal = MyRandom.Rand(totalRate);
            for (int i = 0; i < skills.Length; i++)
            {
                if (randVal < rate[i])
                {
                    return i;
                }
                randVal -= rate[i];
            }
            return -1;
        }
    };
}
