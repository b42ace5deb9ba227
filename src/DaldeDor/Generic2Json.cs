/*
 * Converts string-to-int dictionaries and int lists to and from LitJson trees. A dictionary
 * becomes an object whose "tab" array holds one {"n":key,"s":value} record per entry. An int list
 * becomes a bare JSON array.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace DaldeDor
{
    //各种容器类数据与Json之间的转换
    public class Generic2Json
    {
        //转换成Json的键值对
        public static JsonData Dict2Json(Dictionary<string, int> dict)
        {
            JsonData jsonData = new JsonData();
            // Typing "tab" as an array up front means an empty dictionary still gives {"tab":[]}.
            // For example, {"a":3} gives {"tab":[{"n":"a","s":3}]}.
            jsonData["tab"] = new JsonData();
            jsonData["tab"].SetJsonType(JsonType.Array);
            foreach (KeyValuePair<string, int> e in dict)
            {
                JsonData jd = new JsonData();
                jd["n"] = e.Key;
                jd["s"] = e.Value;
                jsonData["tab"].Add(jd);
            }
            return jsonData;
        }
        //将数好值转换成Dictionary数据类型
        public static void Json2Dict(JsonData jsonData, ref Dictionary<string, int> table)
        {
            // The caller's reference is replaced by a fresh dictionary rather than filled, so
            // earlier contents are dropped. A repeated name in "tab" makes Add throw.
            table = new Dictionary<string, int>();
            for (int i = 0; i < jsonData["tab"].Count; ++i)
            {
                string name = (string)jsonData["tab"][i]["n"];
                int score = (int)jsonData["tab"][i]["s"];
                table.Add(name, score);
            }
        }
        //转换成Json数组
        public static JsonData ListInt2Json(List<int> listInt)
        {
            JsonData jsonData = new JsonData();
            // Typing the node as an array makes an empty list still serialize as [].
            jsonData.SetJsonType(JsonType.Array);
            for (int i = 0; i < listInt.Count; ++i)
            {
                jsonData.Add(listInt[i]);
            }
            return jsonData;
        }
        //将Json数据转换成一个整数的链表类型
        public static List<int> Json2ListInt(JsonData json)
        {
            List<int> listInt = new List<int>();
            for (int i = 0; i < json.Count; ++i)
            {
                int value = (int)json[i];
                listInt.Add(value);
            }
            return listInt;
        }
    }
}
