/*
 * Table row describing how one pet form can obtain one skill, keyed for RuleTable lookups by
 * petId*100+petIdEx and skillId. Init parses skillId from T2 without its first character, and five
 * integer flags from the comma-separated val.
 */
using System;

namespace DaldeDor
{
    public class SkillLearnRule : RuleItem<int, int>
    {
        public int petId;
        public int petIdEx; // 0,1,2 for monster evolution
        public string T2; // skill key
        public string val;

        public int skillId;
        public int initGet;
        public int levelLearn;
        public int bookLearn;
        public int npcTeach;
        public int eggGet;
        public SkillLearnRule()
        {
        }
        public override int GetKey1()
        {
            // Example: petId 12 and petIdEx 2 give 1202; petIdEx must stay below 100 for keys to
            // stay distinct.
            return petId * 100 + petIdEx;
        }
        public override int GetKey2()
        {
            return skillId;
        }
        public override void Init()
        {
            try
            {
                // Drops the first character and parses the rest, e.g. "x15" gives 15.
                skillId = Convert.ToInt32(T2.Substring(1));
                string[] parts = val.Split(',');
                int i = 0;
                initGet = Convert.ToInt32(parts[i++]);
                levelLearn = Convert.ToInt32(parts[i++]);
                bookLearn = Convert.ToInt32(parts[i++]);
                npcTeach = Convert.ToInt32(parts[i++]);
                eggGet = Convert.ToInt32(parts[i++]);
            }
            catch (Exception ex)
            {
                // Fields parsed before a failure keep their values, and later ones stay 0.
                Console.WriteLine("init SkillLearnRule {0}, {1}, {2},{3}", petId, petIdEx, T2, ex.Message);
            }
        }
        public static SkillLearnRule GetRule(int petKey, int skillId)
        {
            return RuleTable<int, int, SkillLearnRule>.GetRule(petKey, skillId);
        }
    }
}
