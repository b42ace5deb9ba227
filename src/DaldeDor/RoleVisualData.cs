/*
 * Holds a role's appearance in two forms: RoleVisualData keeps eleven ints, and RoleLihuiData
 * keeps a nine-slot int array. Each converts to LitJson data and to a comma-separated column=value
 * list for SQL. The RoleVisualData getters turn a part id into a resource string through
 * ClothInfo.
 */
using LitJson;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
    public class RoleVisualData : JsonableData
    {
        public int body;
        public int wing;
        public int hair;
        public int hair_color;
        public int hat;
        public int cloth;
        public int sex;
        public int ride;
        public int tag;
        public int title;
        public int bubble;
        public RoleVisualData()
        {
        }

        public void FromJsonData(LitJson.JsonData json)
        {
            // Each of the eleven keys must be present as an int, or the lookup or cast throws and
            // leaves the earlier fields already assigned.
            body = (int)json["body"];
            wing = (int)json["wing"];
            hair = (int)json["hair"];
            hair_color = (int)json["hair_color"];
            hat = (int)json["hat"];
            cloth = (int)json["cloth"];
            sex = (int)json["sex"];
            ride = (int)json["ride"];
            tag = (int)json["tag"];
            title = (int)json["title"];
            bubble = (int)json["bubble"];
        }

        public JsonData ToJsonData()
        {
            // Writes the same keys that FromJsonData reads, so the output loads back into the same
            // values.
            return new JsonData
            {
                ["body"] = body,
                ["wing"] = wing,
                ["hair"] = hair,
                ["hair_color"] = hair_color,
                ["hat"] = hat,
                ["cloth"] = cloth,
                ["sex"] = sex,
                ["ride"] = ride,
                ["tag"] = tag,
                ["title"] = title,
                ["bubble"] = bubble
            };
        }

        public string ToSaveString()
        {
            // Produces assignments such as body=3,wing=0 and so on. All the values are ints, so
            // nothing is quoted or escaped.
            return string.Format("body={0},wing={1},hair={2},hair_color={3},hat={4},cloth={5},sex={6},ride={7},tag={8},title={9},bubble={10}",
                body,
                wing,
                hair,
                hair_color,
                hat,
                cloth,
                sex,
                ride,
                tag,
                title,
                bubble);
        }

        public string GetPartRes(int partId)
        {
            return ClothInfo.GetInfo(partId).res;
        }

        public string GetBody()
        {
            return ClothInfo.GetInfo(body).res;
        }

        public string GetHair()
        {
            return ClothInfo.GetInfo(hair).res;
        }

        public string GetWing()
        {
            return ClothInfo.GetInfo(wing).res;
        }

        public string GetCloth()
        {
            return ClothInfo.GetInfo(cloth).res;
        }

        public string GetHat()
        {
            return ClothInfo.GetInfo(hat).res;
        }
    }

	public class RoleLihuiData : JsonableData
	{
        /// <summary>
        /// Always nine entries: loading fills all nine and saving writes all nine.
        /// </summary>
        public int[] lihui = new int[9];
		public RoleLihuiData()
		{
		}

        public void FromJsonData(JsonData json)
        {
            // Accepts either an array, read by index 0 to 8 and needing at least nine elements, or
            // an object with the keys lihui0 to lihui8.
            if (json.IsArray)
            {
                for (int i = 0; i < lihui.Length; i++)
                {
                    lihui[i] = (int)json[i];
                }
            }
            else
            {
                for (int i = 0; i < lihui.Length; i++)
                {
                    lihui[i] = (int)json["lihui" + i];
                }
            }
        }

        public JsonData ToJsonData()
        {
            JsonData jsonData = new JsonData();
            // Always writes the array form, which FromJsonData accepts.
            jsonData.SetJsonType(JsonType.Array);
            for (int i = 0; i < lihui.Length; i++)
            {
                jsonData.Add(lihui[i]);
            }

            return jsonData;
        }

        public string ToSaveString()
        {
            string s = string.Empty;
            // Produces lihui0=a,lihui1=b and so on through lihui8, with commas only between the
            // items.
            for (int i = 0; i < lihui.Length; ++i)
            {
                if (i > 0) s += ",";
                s += string.Format("lihui{0}={1}", i, lihui[i]);
            }
            return s;
        }
    }
}
