/*
 * Static helpers that Lua can call. They send console output to a log file, convert integer
 * dictionaries and lists to and from comma-separated strings, and cut tab- or character-separated
 * text into lines and columns that are handed to a caller's TxtTableParser. The delegates declared
 * here are callback signatures used by other classes. Dict2String/String2Dict and
 * List2String/String2List are inverse pairs over the same comma format.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using DaldeDor;
using SLua;

namespace DaldeDor
{
    public delegate void DelegateNoParam();
    public delegate void DelegateIntParam(int param);
    public delegate void DelegateObjParam(object param);
    public delegate void DelegateStrParam(string param);
    public delegate void DelegateOnChoosePet(PetData pet, object param);
    public delegate void DelegateOnSetUseItemParam(PetData pet, ItemData item, LitJson.JsonData json);
    public delegate void TxtTableParser(int line, string[] cols, object param);

    [SLua.CustomLuaClass]
    public class CommonFunction
    {
        public static void RedirectConsoleToFile(string runPath, string logPrefix)
        {
            string path = runPath + "/log/";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            // The path becomes runPath/log/<logPrefix>_MM_dd_HH_mm.log, so runs started in the
            // same minute share one file.
            path = path + logPrefix + "_";
            path += DateTime.Now.ToString("MM_dd_HH_mm") + ".log";
            Console.WriteLine("LogFile={0}", path);
            FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
            // OpenOrCreate plus a seek to the end makes an existing file grow instead of being
            // overwritten from its start.
            fs.Seek(0, SeekOrigin.End);
            StreamWriter writer = new StreamWriter(fs);

            Console.SetOut(writer);
            // With AutoFlush set, each Console write reaches the file at once, with no explicit
            // Flush needed.
            writer.AutoFlush = true;
        }

        //取字典type，count
        public static string Dict2String(Dictionary<int, int> dict)
        {
            // Keys and values alternate in one flat list: {3:5, 7:1} becomes "3,5,7,1", in the
            // dictionary's enumeration order. An empty dictionary gives "".
            string res = string.Empty;
            foreach (KeyValuePair<int, int> pair in dict)
            {
                if (res.Length > 0)
                    res = res + ",";
                res = res + pair.Key.ToString();
                res = res + "," + pair.Value.ToString();
            }
            return res;
        }

        // 取字典编码
        public static Dictionary<int, int> String2Dict(string str)
        {
            Dictionary<int, int> dict = new Dictionary<int, int>();
            // RemoveEmptyEntries makes "3,,5," read the same as "3,5".
            string[] splitParts = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (splitParts != null)
            {
                // Tokens are taken in pairs. An odd trailing token is ignored, so "3,5,7" gives
                // {3:5}. A repeated key makes dict.Add throw, and a non-numeric token makes
                // Convert.ToInt32 throw.
                for (int j = 0; j < splitParts.Length / 2; j++)
                {
                    int type = System.Convert.ToInt32(splitParts[j * 2]);
                    int v = System.Convert.ToInt32(splitParts[j * 2 + 1]);
                    dict.Add(type, v);
                }
            }
            return dict;
        }

        // 取数组编码
        public static string List2String(List<int> list)
        {
            // An empty list gives "", and [1,2,3] gives "1,2,3".
            string res = string.Empty;
            foreach (int item in list)
            {
                if (res.Length > 0)
                    res = res + ",";
                res = res + item.ToString();
            }
            return res;
        }

        public static List<int> String2List(string str)
        {
            List<int> list = new List<int>();
            string[] splitParts = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (splitParts != null)
            {
                for (int j = 0; j < splitParts.Length; j++)
                {
                    // Any token that is not an integer throws FormatException. An empty string
                    // gives an empty list.
                    int item = System.Convert.ToInt32(splitParts[j]);
                    list.Add(item);
                }
            }
            return list;
        }

        // 从文本中读取txt表 <int line#> <string[] col> <any param>
        public static bool LoadTableFromTxtSplitByTab(string ta, TxtTableParser parser, System.Object param)
        {
            return LoadTableFromTxt(ta, new char[] { '\t' }, parser, param);
        }
        public static bool LoadTableFromTxt(string ta, char[] splitChar, TxtTableParser parser, System.Object param)
        {
            if (ta != null)
            {
                string[] lines = ta.Split(new char[] { '\n', '\r' });
                for (int i = 0; i < lines.Length; i++)
                {
                    string strLine = lines[i];
                    string[] pts = strLine.Split(splitChar);
                    try
                    {
                        // A line with no separator, including every empty line, never reaches the
                        // parser.
                        if (pts.Length > 1)
                        {
                            parser(i, pts, param);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("LoadTableFromTxtException:{0},{1}\n{2}", ta, e.Message, e.StackTrace);
                        // The first exception stops the load and returns false. Rows already
                        // handed to the parser stay applied, and the whole input text is logged
                        // with the error.
                        return false;
                    }

                }
                return true;
            }
            else
            {
                Console.WriteLine("LoadTableFromTxt ta=null");
                return false;
            }
        }

    }
}
