/*
 * Defines the two-method JSON contract shared by the data classes. Generic helpers map lists of
 * such objects to and from JSON arrays, and a quoting helper prepares strings placed into SQL
 * text.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
    public interface JsonableData
    {
        JsonData ToJsonData();
        void FromJsonData(JsonData json);
    }

    public class GenericJsonable<T> where T : JsonableData, new()
    {
        public static LitJson.JsonData Arr2Json(List<T> list)
        {
            JsonData jsonData = new JsonData();
            jsonData.SetJsonType(JsonType.Array);
            foreach (JsonableData json in list)
            {
                jsonData.Add(json.ToJsonData());
            }
            return jsonData;
        }

        public static List<T> Json2Arr(JsonData json)
        {
            List<T> list = new List<T>();
            Json2Arr(json, list);
            return list;
        }

        /// <summary>
        /// Appends to the given list without clearing it, creating one new T per array element.
        /// </summary>
        public static void Json2Arr(JsonData json, List<T> list)
        {
            for (int i = 0; i < json.Count; ++i)
            {
                T data = new T();
                data.FromJsonData(json[i]);
                list.Add(data);
            }
        }
    }

    //SQL字符串字面量转义
    internal static class SqlText
    {
        public static string Escape(string value)
        {
            // Null and empty both become an empty string. Otherwise backslashes and single quotes
            // are doubled, so O'Neil becomes O''Neil.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
