/*
 * Holds one buff on a fighter: its id, a display string, a position, round counters and a PropMgr
 * of extra properties, all converted to and from JSON. ToJsonData and FromJsonData are virtual, so
 * subclasses can extend them. A PetData can be kept as JSON text in propMgr under "oriPet" and
 * rebuilt from it on demand.
 */
using System;
using LitJson;
using DaldeDor;

namespace DaldeDor
{
    public class BuffData : JsonableData
    {
        public BuffData()
        {
        }

        public virtual JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData["id"] = buffId;
            jData["cs"] = clientShow;
            jData["pos"] = pos;
            jData["prop"] = propMgr.ToJsonData();
            jData["er"] = effectRound;
            jData["lr"] = lifeRound;
            return jData;
        }

        public virtual void FromJsonData(JsonData json)
        {
            this.buffId = (int)json["id"];
            clientShow = (string)json["cs"];
            pos = (int)json["pos"];
            propMgr.FromJsonData(json["prop"]);
            // er and lr are optional on input. When they are absent, effectRound and lifeRound
            // keep their current values, which are 0 and 1 on a new object.
            if (json.Keys.Contains("er"))
            {
                effectRound = (int)json["er"];
            }
            if (json.Keys.Contains("lr"))
            {
                lifeRound = (int)json["lr"];
            }
        }

        public PetData GetOriPetData()
        {
            // Each call parses the stored text into a new PetData. Changes to the result are not
            // saved until it is passed to SetOriPetData.
            PetData pet = new PetData();
            JsonData json = JsonMapper.ToObject(propMgr.GetProp("oriPet"));
            pet.FromJsonData(json);
            return pet;
        }

        public void SetOriPetData(PetData pet)
        {
            propMgr.SetProp("oriPet", pet.ToJsonData().ToJson());
        }

        public int buffId;
        public string clientShow = string.Empty;
        public int effectRound;
        public int lifeRound = 1;
        public PropMgr propMgr = new PropMgr();
        public int pos;
    }
}
