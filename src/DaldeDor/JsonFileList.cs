using System.Collections.Generic;
#if NOT_UNITY3D
using LitJson;
#else
using UnityEngine;
#endif

namespace DaldeDor
{
    public class JsonFileInList
    {
        public string name;
        public string md5;
        public int size;
        public JsonFileInList()
        {

        }

        //< 便于分析用的临时变量
        private static JsonFileInList jfilTemp = new JsonFileInList();
    }

    public class JsonFileList
    {
        Dictionary<string, JsonFileInList> dict = null;

        public List<JsonFileInList> files = new List<JsonFileInList>();

        public JsonFileList()
        {

        }

        public JsonFileInList Find(string name)
        {
            //< 必要时预处理
            if(dict == null)
            {
                dict = new Dictionary<string, JsonFileInList>();
                foreach(JsonFileInList jfil in files)
                {
                    dict.Add(jfil.name, jfil);
                }
            }

            //< 快速搜索
            if(dict.ContainsKey(name))
            {
                return dict[name];
            }
            return null;
        }

        public void Add(JsonFileInList jfil)
        {
            if (dict == null)
            {
                Find(jfil.name);
            }
            if (dict.ContainsKey(jfil.name))
            {
                files.Remove(dict[jfil.name]);
                dict[jfil.name] = jfil;
            }
            else
            {
                dict.Add(jfil.name, jfil);
            }
            files.Add(jfil);
        }
    }
}
