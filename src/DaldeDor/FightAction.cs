using System;
using LitJson;
using SLua;

namespace DaldeDor
{
    /// <summary>
    /// Values of FightAction.action. The code sends 1 (change pet), 2 (use item), 3 (skill) and 4
    /// (surrender) as bare numbers; FAT_ItemTarget carries another payload, so it takes 5.
    /// </summary>
    public enum FightActionType
    {
        FAT_ItemTarget = 5,
    }

    /// <summary>
    /// A fight command; item, pet and skill are read from and written to the json sub-object.
    /// </summary>
    [CustomLuaClass]
    public class FightAction : JsonableData
    {
        // Fighter states (FighterProxy.myState): the two in which FighterStateInfo shows the round
        // timer; which one is which is chosen.
        public const int Wait = 1;
        public const int Change = 3;

        public FightAction()
        {
        }

        public int skill_id
        {
            get
            {
                return (int)this.json["sk"];
            }
            set
            {
                this.json["sk"] = value;
            }
        }

        /// <summary>
        /// Throws when no "item" key has been set.
        /// </summary>
        public int item_id
        {
            get
            {
                return (int)this.json["item"];
            }
        }

        public string pet
        {
            get
            {
                return (string)this.json["pet"];
            }
        }

        public int GetParamInt()
        {
            return Convert.ToInt32(param);
        }

        public void FromJsonData(JsonData jsonData)
        {
            action = (int)jsonData["a"];
            param = (string)jsonData["p"];
            target = (int)jsonData["t"];
            json = jsonData["j"];
        }

        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData["a"] = action;
            jData["p"] = param;
            jData["t"] = target;
            jData["j"] = json;
            return jData;
        }

        public override string ToString()
        {
            return action.ToString() + "_" + json.ToJson() + "_" + param;
        }

        public void SetActionUseItem(int itemId, PetData pet, int skId)
        {
            // 2 is the action code this method assigns for using an item.
            action = 2;
            json["item"] = itemId;
            json["pet"] = (pet != null) ? pet.guid : string.Empty;
            json["sk"] = skId;
        }

        public int action;

        public int target;
        public bool executed;

        public JsonData json = new JsonData();

        public string param = string.Empty;
    }
}
