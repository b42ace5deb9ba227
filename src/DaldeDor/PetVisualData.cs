/*
 * Describes how a pet looks: species id, transformation index, sex, shiny grade, skin and atlas
 * variant, together with a cached PetInfo definition. Reading JSON clears and reloads that
 * definition, which can then override the stored sex and grade. The static helpers build resource
 * name prefixes from id, idex and sg.
 */
using System;
using LitJson;

namespace DaldeDor
{
    public enum CardSex
    {
        CS_NONE = 2,
    }

    public enum CardSG
    {
        CSG_NORMAL = 0,
    }

    //宠物外观数据
    public class PetVisualData : JsonableData
    {
        public int id;                      //宠物id
        public int idex;                    //id扩展(变身)
        public int sex = 0;                 //0-male 1-famale 2-none
        public int sg = 0;                  //0-normal 1-varient  2-strong
        public int skin = 0;                //皮肤ID
        public int txIdx = 0;
        public int v = 0;                   //构图集数量最大为8

        public string guid=string.Empty;
        private PetInfo _info;

        public PetVisualData()
        {
           
        }
        
        public virtual bool ValidTest()
        {
            return (PetInfo.GetInfo(this.id, this.idex) != null);
        }

        public virtual void FromJsonData(JsonData jsonData)
        {         
            guid = (string)jsonData["guid"];
            id = (int)jsonData["id"];
            idex = (int)jsonData["idex"];
            sex = (int)jsonData["sex"];
            if (jsonData.Keys.Contains("tx"))
            {
                txIdx = (int)jsonData["tx"];
            }
            if (jsonData.Keys.Contains("v"))
            {
                v = (int)jsonData["v"];
            }
            // ResetInfo must follow the id and idex reads so that info looks up the new definition
            // before its flags are checked.
            ResetInfo();
            // A definition with non_sex set forces sex to 2, whatever the JSON held. Likewise,
            // non_shiny forces sg back to 0.
            if (info.non_sex > 0)
            {
                sex = (int)CardSex.CS_NONE;
            }
            sg = (int)jsonData["sg"];
            if (info.non_shiny > 0)
            {
                sg = (int)CardSG.CSG_NORMAL;
            }
            if(jsonData.Keys.Contains("skin"))
            {
                skin = (int)jsonData["skin"];
            }
        }

        public virtual JsonData ToJsonData()
        {
            JsonData jsonData = new JsonData();
            jsonData["guid"] = guid;
            jsonData["id"] = id;
            jsonData["idex"] = idex;
            jsonData["sex"] = sex;
            jsonData["sg"] = sg;
            jsonData["skin"] = skin;
            jsonData["tx"] = txIdx;
            jsonData["v"] = v;
            return jsonData;
        }

        public PetInfo info {
            get{
                if(this._info == null)
                {
                    this._info = PetInfo.GetInfo(this.id, this.idex);
                }
                return this._info;
            }
            private set
            {
            }
        }

        public string GetAtlasPrefix()
        {
            return GetAtlasPrefix(this.id, this.idex, this.sg);
        }
        public static string GetAtlasPrefix(int id, int idex, int sg)
        {
            // D3 pads the id to three digits. For example, id 7, idex 2, sg 1 gives 007_2_S, and
            // id 25 with idex 0 and sg 0 gives 025_.
            string path = id.ToString("D3") + "_";
            if (idex > 0)
            {
                path += idex.ToString() + "_";
            }
            if (sg > 0)
            {
                path += "S";
            } 
			return path;
        }

        public string GetOverWorldRes()
        {
            return GetOverWorldRes(this.id, this.idex, this.sg);
        }

        public static string GetOverWorldRes(int id, int idex, int sg)
        {
            // Same inputs in a different layout, with a lowercase s before the index: id 7, idex
            // 2, sg 1 gives 007s_2.
            string path = id.ToString("D3");
            if (sg > 0)
            {
                path += "s";
            }
            if (idex > 0)
            {
                path += "_" + idex.ToString();
            } 
            return path;
        }

        //发生了形变
        public void SetNewId(int idNew,int idexNew)
        {
            this.id = idNew;
            this.idex = idexNew;
            // Looks the definition up at once rather than clearing it, so info reflects the new
            // form straight away.
            this._info = PetInfo.GetInfo(idNew, idexNew);
        }

        public void ResetInfo()
        {
            // Forces the next info read to query PetInfo again.
            this._info = null;
        }
    
    }
}
