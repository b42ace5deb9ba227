/*
 * Defines static game-data rows that are read from JSON tables through InfoMgr, the loader that
 * fills those tables at startup, string and localisation helpers, saved pet teams, and leaderboard
 * data. Before StaticTableLoader.LoadTables runs, gameDataPath and contentLoader must be set; it
 * then loads each table in a fixed order, and a few steps run between specific loads. Only a
 * server load pulls every map's data and the wild pet table. StrInfo finds UI text by the hash of
 * a lowercased key and returns the key itself when no row matches. Team holds pet guids that are
 * written to JSON as an array and to SQL as columns p0 to p5, and TeamMgr creates, repairs and
 * hands out copies of those teams through its PetMgr.
 */
using LitJson;
using SLua;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace DaldeDor
{
    /// <summary>
    /// Static row looked up by numeric id; GetInfo is a thin wrapper over the shared
    /// InfoMgr&lt;NameTagInfo&gt; table.
    /// </summary>
    public class NameTagInfo : StaticInfo
    {
        public string res;
        public int l;
        public int m;
        public int r;
        public int mc;
        public int fc;
        public int price;
        public int no_sell;
        public int open;
        public int init;
        public int x;
        public int y;

        public NameTagInfo()
        {
        }

        public static NameTagInfo GetInfo(int id)
        {
            return InfoMgr<NameTagInfo>.GetInfo(id);
        }

        /// <summary>
        /// Ignores nSex and returns true for every value, so no name tag is ever filtered out by
        /// it.
        /// </summary>
        public bool SexMatch(int nSex)
        {
            return true;
        }
    }

    public class BubbleInfo : StaticInfo
    {
        public string res;
        public int price;
        public int fc;
        public int no_sell;
        public int open;
        public int init;
        public int x;
        public int y;

        public BubbleInfo()
        {
        }

        public static BubbleInfo GetInfo(int id)
        {
            return InfoMgr<BubbleInfo>.GetInfo(id);
        }

        /// <summary>
        /// Ignores nSex and returns true for every value, so no bubble is ever filtered out by it.
        /// </summary>
        public bool SexMatch(int nSex)
        {
            return true;
        }
    }

    /// <summary>
    /// Static row reached by id through InfoMgr; v is created with three slots before any table
    /// data is assigned.
    /// </summary>
    public class IapInfo : StaticInfo
    {
        public int d;
        public int d2;
        public int d3;
        public int rmb;
        public int idx;
        public int[] v = new int[3];

        public IapInfo()
        {
        }

        public static IapInfo GetInfo(int iapId)
        {
            return InfoMgr<IapInfo>.GetInfo(iapId);
        }

        /// <summary>
        /// Delegates to InfoMgr&lt;IapInfo&gt;.Reload and returns its result unchanged.
        /// </summary>
        public static bool ReloadInfoMgr()
        {
            return InfoMgr<IapInfo>.Reload();
        }

        /// <summary>
        /// Copies the table's values into a new list, so callers can sort or change the list
        /// without touching the InfoMgr table; the order follows the table's Values enumeration.
        /// </summary>
        public static List<IapInfo> GetAll()
        {
            return new List<IapInfo>(InfoMgr<IapInfo>.table.Values);
        }

        /// <summary>
        /// Builds a JsonData tree by serialising this object with LitJson and parsing the text
        /// back, so the result mirrors the public fields as JsonMapper writes them.
        /// </summary>
        public JsonData ToJsonData()
        {
            return JsonMapper.ToObject(JsonMapper.ToJson(this));
        }
    }

    public class RoleIapData : GuidObjData
    {
        public RoleIapData()
        {
        }

        /// <summary>
        /// Supplies the table name that the GuidObjData base uses for this record type.
        /// </summary>
        public override string GetTableName()
        {
            return "iap";
        }
    }

    public class RideBuffInfo : StaticInfo
    {
        public string buff;

        public RideBuffInfo()
        {
        }

        public static RideBuffInfo GetInfo(int id)
        {
            return InfoMgr<RideBuffInfo>.GetInfo(id);
        }
    }

    public class ClothBuffInfo : StaticInfo
    {
        public string buff;

        public ClothBuffInfo()
        {
        }

        public static ClothBuffInfo GetInfo(int id)
        {
            return InfoMgr<ClothBuffInfo>.GetInfo(id);
        }
    }

    /// <summary>
    /// Row of the attribute matchup table: v holds one rate per destination attribute id, and id n
    /// is stored at v[n - 1].
    /// </summary>
    public class AttrInfo : StaticInfo
    {
        /// <summary>
        /// Sized for 18 destination ids, so only ids 1 to 18 can be read by GetRate without an
        /// index exception.
        /// </summary>
        public double[] v = new double[18];

        public AttrInfo()
        {
        }

        /// <summary>
        /// Finds the source row by name and the destination id by name, then returns the stored
        /// multiplier. A missing source row or a destination id of 0 both give a neutral 1.
        /// Example: if destAttr maps to id 4, the result is info.v[3].
        /// </summary>
        public static double GetRate(string sourceAttr, string destAttr)
        {
            AttrInfo info = InfoMgr<AttrInfo>.GetInfo(sourceAttr);
            int destId = InfoMgr<AttrInfo>.Name2Id(destAttr);
            if (info == null)
            {
                return (double)1f;
            }
            if (destId == 0)
            {
                return (double)1f;
            }
            return info.v[destId - 1];
        }

        /// <summary>
        /// Same lookup by ids. A destAttr of 0 returns 1 before any indexing, since v[-1] would
        /// throw; a destAttr above 18 still throws.
        /// </summary>
        public static double GetRate(int sourceAttr, int destAttr)
        {
            AttrInfo info = InfoMgr<AttrInfo>.GetInfo(sourceAttr);
            if (info == null)
            {
                return (double)1f;
            }
            if (destAttr == 0)
            {
                return (double)1f;
            }
            return info.v[destAttr - 1];
        }

        public static int Name2Id(string attr)
        {
            return InfoMgr<AttrInfo>.Name2Id(attr);
        }

        public static AttrInfo GetInfo(int attr)
        {
            return InfoMgr<AttrInfo>.GetInfo(attr);
        }
    }

    /// <summary>
    /// Callback that returns a table file's text for a file name; StaticTableLoader calls it
    /// through contentLoader.
    /// </summary>
    public delegate string StaticTableContentLoader(string fileName);

    public class StaticTableLoader
    {
        /// <summary>
        /// Root folder for data files. It is joined by plain string concatenation, so it needs a
        /// trailing separator: "data/" gives "data/static_table/iap.json".
        /// </summary>
        public static string gameDataPath;
        /// <summary>
        /// Must be assigned before LoadTables or LoadActivity, which call it without a null check.
        /// </summary>
        public static StaticTableContentLoader contentLoader;
        public static MapDataLoader mapDataLoader;
        /// <summary>
        /// After LoadActivity it holds the activity table re-serialised by InfoMgr, not the raw
        /// file text.
        /// </summary>
        public static string PvpActivityInfoInfoFileContent;

        public StaticTableLoader()
        {
        }

        /// <summary>
        /// Reads a table file from the static_table folder under gameDataPath; File.ReadAllText
        /// throws if the file is missing. Its signature matches StaticTableContentLoader.
        /// </summary>
        public static string StaticTableFileLoader(string tableName)
        {
            string filefullname = gameDataPath + "static_table/" + tableName;
            string content = System.IO.File.ReadAllText(filefullname);
            return content;
        }

        /// <summary>
        /// Loads every static table in a fixed order and returns true once done. The results of the
        /// individual loads are not checked, so a bad table shows up only through what InfoMgr
        /// itself does. With forServer set, it also loads full map data and the wild pet table.
        /// </summary>
        public static bool LoadTables(bool forServer)
        {
            string path = gameDataPath + "static_table/";
            // Constants are parsed first and go through contentLoader, while every later table
            // here is loaded by path.
            ConstVal.Parse(contentLoader("constval.json"));

            InfoMgr<StrInfo>.Load(path + "wz_ui.json", false);

            InfoMgr<StrInLua>.Load(path + "wz_script.json", true);

            InfoMgr<RegionInfo>.Load(path + "diqu.json", true);

            InfoMgr<BuffInfo>.Load(path + "buff.json", true);

            InfoMgr<MedalInfo>.Load(path + "jiangpai.json", true);
            InfoMgr<BadgeInfo>.Load(path + "daoguanhuizhang.json", true);
            InfoMgr<FameInfo>.Load(path + "shengwang.json", true);

            InfoMgr<AttrInfo>.Load(path + "shuxingxiangke.json", true);
            InfoMgr<SpecAttrInfo>.Load(path + "texing.json", true);
            InfoMgr<ItemInfo>.Load(path + "daoju.json", true);
            InfoMgr<PersonalityInfo>.Load(path + "gexing.json", true);
            InfoMgr<SkillInfo>.Load(path + "jineng.json", true);
            InfoMgr<PetInfo>.Load(path + "jingling.json", true);

            InfoMgr<EvolutionInfo>.Load(path + "jinglingjinhua.json", false);
            EvolutionInfo.RecalcEggId();

            //本区的图鉴排序
            InfoMgr<RegionInfo>.Traversal(delegate(RegionInfo regInfo)
            {
                // Each region sorts its handbook only after the region, pet and evolution tables
                // above have been loaded.
                regInfo.SortHandbook();
            });

            // Skill relation rule tables, each keyed by two ints, are loaded after the skill and
            // pet tables.
            RuleTable<int, int, SkillTeachRule>.Load(path + "jinengguanxijiaoxue.json");
            RuleTable<int, int, SkillBaseGetRule>.Load(path + "jinengguanxijichu.json");
            RuleTable<int, int, SkillBookRule>.Load(path + "jinengguanxijiqi.json");
            RuleTable<int, int, SkillEggRule>.Load(path + "jinengguanxiyichuan.json");
            RuleTable<int, int, SkillLevelLearnRule>.Load(path + "jinengguanxishengji.json");
            RuleTable<int, int, SkillEvoRule>.Load(path + "jinengguanxijinghua.json");

            InfoMgr<ExpInfo>.Load(path + "jingyan.json", false);
            InfoMgr<BodyTypeInfo>.Load(path + "tixing.json", true);
            InfoMgr<RoleBuffInfo>.Load(path + "rolebuff.json", false);

            //MapData地图数据中包含了MapInfo静态信息，所以会按需加载
            InfoMgr<MapInfo>.Load(path + "ditu.json", true);
            //只有在服务器启动时会把地图全部加载进来，客户端不必加载所有地图
            if (forServer)
            {
                // Server only: every map in the table is handed LoadMapDataFromFile as its reader.
                InfoMgr<MapInfo>.Traversal(delegate(MapInfo mInfo)
                {
                    mInfo.LoadMapData(LoadMapDataFromFile, forServer);
                });
            }
            //野外没有外部资源
            InfoMgr<MapPickInfo>.Load(path + "yewai.json", false);

            InfoMgr<NpcBaseInfo>.Load(path + "npc.json", true);
            // Depends on the NPC table loaded just above; it caches, in a static field, the list
            // returned for a fixed type tag.
            NpcBaseInfo.listFindGameNpc = NpcBaseInfo.GetNpcListByTp("巡回");

            InfoMgr<NpcPetInfo>.Load(path + "npcjingling.json", false);

            InfoMgr<NpcFightInfo>.Load(path + "npcshuzhi.json", false);

            InfoMgr<NpcWords>.Load(path + "npcduihua.json", false);
            InfoMgr<ShopItemInfo>.Load(path + "npcshangren.json", false);
            InfoMgr<NpcResInfo>.Load(path + "npcwaiguan.json", false);
            InfoMgr<NatureInfo>.Load(path + "xingge.json", true); //性格是静态数据

            InfoMgr<EggGroupInfo>.Load(path + "shengdanfenzu.json", true);
            if (forServer)
            {
                // Only the server loads the wild pet table.
                InfoMgr<WildPetInfo>.Load(path + "yeshengjingling_svr.json", false);
            }
            InfoMgr<BattleFieldInfo>.Load(path + "zhandoubeijing.json", false);
            InfoMgr<QuestInfo>.Load(path + "renwu.json", false);
            InfoMgr<SndInfo>.Load(path + "yinxiao.json", false);
            InfoMgr<PlantInfo>.Load(path + "shuguo.json", false);
            InfoMgr<TitleInfo>.Load(path + "chenghao.json", false);
            InfoMgr<ClothInfo>.Load(path + "zhujuexiangsu.json", false);

            InfoMgr<LihuiInfo>.Load(path + "zhujuelihui.json", false);

            InfoMgr<NameTagInfo>.Load(path + "zhujuemingpai.json", false);

            InfoMgr<BubbleInfo>.Load(path + "zhujueqipaokuang.json", false);

            InfoMgr<IapInfo>.Load(path + "iap.json", false);

            InfoMgr<ColorInfo>.Load(path + "yansebiao.json", false);

            InfoMgr<RideBuffInfo>.Load(path + "zuoqibuff.json", false);
            InfoMgr<ClothBuffInfo>.Load(path + "shizhuangbuff.json", false);

            InfoMgr<ArenaInfo>.Load(path + "pvpduanwei.json", false);
            InfoMgr<PvpExpInfo>.Load(path + "pvpexp.json", false);
            InfoMgr<PvpBoxInfo>.Load(path + "pvpbaoxiang.json", false);
            InfoMgr<BoxIdxQuest>.Load(path + "pvprenwubaoxiangshunxu.json", false);
            InfoMgr<BoxIdxWin>.Load(path + "pvpbaoxiangshunxu.json", false);

            InfoMgr<CookieFeedInfo>.Load(path + "bingganweishi.json", false);
            InfoMgr<CookieInfo>.Load(path + "binggan.json", false);

            InfoMgr<PvpQuestInfo>.Load(path + "pvprenwu.json", false);
            InfoMgr<PvpShopItemInfo>.Load(path + "pvpshangdian.json", false);

            InfoMgr<PetSkinInfo>.Load(path + "jinglinggensui.json", false);

            Console.WriteLine("StaticData loaded.");
            return true;
        }

        /// <summary>
        /// Reads the activity file through contentLoader and parses it into
        /// InfoMgr&lt;PvpActivityInfo&gt;. It then replaces the stored text with InfoMgr's own JSON
        /// output of the parsed table and logs the entry count with the current time.
        /// </summary>
        public static void LoadActivity()
        {
            PvpActivityInfoInfoFileContent = contentLoader("../lua/pvp_activity/activity.json");
            InfoMgr<PvpActivityInfo>.Parse(PvpActivityInfoInfoFileContent, false);
            PvpActivityInfoInfoFileContent = InfoMgr<PvpActivityInfo>.GetJsonStr();
            Console.WriteLine("LoadActivity " + InfoMgr<PvpActivityInfo>.table.Count + " @" + DateTime.Now);
        }

        /// <summary>
        /// Map data reader passed to MapInfo.LoadMapData. It returns the file text under
        /// gameDataPath/mapdata, or null when the file is missing or reading throws; in the second
        /// case the error and stack trace go to the console.
        /// </summary>
        public static string LoadMapDataFromFile(string mapFile)
        {
            string fpn = gameDataPath + "mapdata" + "/" + mapFile;
            try
            {
                if (System.IO.File.Exists(fpn))
                {
                    return System.IO.File.ReadAllText(fpn);
                }
                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("LoadMapBytesFromFile({0}) {1}\n{2}", new object[]
                {
                    mapFile,
                    ex.Message,
                    ex.StackTrace
                });
            }
            return null;
        }
    }

    /// <summary>
    /// Key-to-string map marked with SLua's CustomLuaClass attribute. The table is static, so every
    /// caller shares the one map that Parse fills.
    /// </summary>
    [CustomLuaClass]
    public class StringTable
    {
        private static MappingTable<string, string> tab = new MappingTable<string, string>();

        public StringTable()
        {
        }

        /// <summary>
        /// Returns the mapped value, or a fixed prefix followed by the key when GetValue gives
        /// null, so a missing entry shows its key instead of null.
        /// </summary>
        public static string GetStr(string key)
        {
            string value = tab.GetValue(key);
            if (value == null)
            {
                return "不存在" + key;
            }
            return value;
        }

        /// <summary>
        /// Passes the content to the shared MappingTable and returns its success flag; this fills
        /// the same static table GetStr reads.
        /// </summary>
        public static bool Parse(string content)
        {
            return tab.Parse(content);
        }
    }

    /// <summary>
    /// Localised UI string row: k is the lookup key, and name holds one text per language index.
    /// </summary>
    public class StrInfo : StaticInfo
    {
        /// <summary>
        /// Language index used by the single-argument GetVal; it indexes each row's name array.
        /// </summary>
        public static int language = 0;
        /// <summary>
        /// Keys for the four directions, indexed by EDir's int value and translated through GetVal.
        /// </summary>
        private static string[] dirNames = new string[]
        {
            "上", 
            "右", 
            "下", 
            "左"
        };
        /// <summary>
        /// Keys for seven stat names, indexed 0 to 6 by GetStatName.
        /// </summary>
        private static string[] statNames = new string[]
        {
            "攻击", 
            "防御", 
            "特攻", 
            "特防", 
            "速度", 
            "命中", 
            "闪避"
        };
        /// <summary>
        /// Keys for six stat names, indexed 0 to 5 by GetSixName, with the HP entry first.
        /// </summary>
        private static string[] sixNames = new string[]
        {
            "HP", 
            "攻击", 
            "防御", 
            "特攻", 
            "特防", 
            "速度"
        };
        public string k;

        public StrInfo()
        {
        }

        /// <summary>
        /// Rows are stored under the string hash of k, and GetVal hashes a lowercased key in the
        /// same way, so lookups ignore case.
        /// </summary>
        public override int GetKey()
        {
            return this.k.GetHashCode();
        }

        public override void Init()
        {
            base.Init();
            // Lowercases the key and turns each literal backslash-n pair into a newline, so stored
            // keys are in the lowercased form that GetVal hashes.
            this.k = this.k.ToLower().Replace("\\n", "\n");
        }

        /// <summary>
        /// Looks the key up by the hash of its lowercased form and returns that language's text;
        /// when no row exists it returns the key unchanged. languageIdx must fall inside the row's
        /// name array.
        /// </summary>
        public static string GetVal(string key, int languageIdx)
        {
            StrInfo strInfo = InfoMgr<StrInfo>.GetInfo(key.ToLower().GetHashCode());
            if (strInfo != null)
            {
                return strInfo.name[languageIdx];
            }
            return key;
        }

        /// <summary>
        /// Same as GetVal, but it also turns backslash-n pairs in the returned text into newlines.
        /// </summary>
        public static string GetFormatVal(string key)
        {
            return GetVal(key).Replace("\\n", "\n");
        }

        public static string GetVal(string key)
        {
            return GetVal(key, StrInfo.language);
        }

        public static string Format(string fmt, object obj)
        {
            return string.Format(fmt, obj);
        }

        public static string Format(string fmt, object obj0, object obj1)
        {
            return string.Format(fmt, obj0, obj1);
        }

        public static string Format(string fmt, object obj0, object obj1, object obj2)
        {
            return string.Format(fmt, obj0, obj1, obj2);
        }

        /// <summary>
        /// From four arguments upward, the overloads pack their arguments into an object array for
        /// string.Format's params form.
        /// </summary>
        public static string Format(string fmt, object obj0, object obj1, object obj2, object obj3)
        {
            return string.Format(fmt, new object[]
            {
                obj0,
                obj1,
                obj2,
                obj3
            });
        }

        public static string Format(string fmt, object obj0, object obj1, object obj2, object obj3, object obj4)
        {
            return string.Format(fmt, new object[]
            {
                obj0,
                obj1,
                obj2,
                obj3,
                obj4
            });
        }

        public static string Format(string fmt, object obj0, object obj1, object obj2, object obj3, object obj4, object obj5)
        {
            return string.Format(fmt, new object[]
            {
                obj0,
                obj1,
                obj2,
                obj3,
                obj4,
                obj5
            });
        }

        public static string Format(string fmt, object obj0, object obj1, object obj2, object obj3, object obj4, object obj5, object obj6)
        {
            return string.Format(fmt, new object[]
            {
                obj0,
                obj1,
                obj2,
                obj3,
                obj4,
                obj5,
                obj6
            });
        }

        public static string Format(string fmt, object obj0, object obj1, object obj2, object obj3, object obj4, object obj5, object obj6, object obj7)
        {
            return string.Format(fmt, new object[]
            {
                obj0,
                obj1,
                obj2,
                obj3,
                obj4,
                obj5,
                obj6,
                obj7
            });
        }

        /// <summary>
        /// dir must be 0 to 3; any other value throws from the array access.
        /// </summary>
        public static string GetDirName(int dir)
        {
            return GetVal(StrInfo.dirNames[dir]);
        }

        public static string GetDirName(EDir dir)
        {
            return GetDirName((int)dir);
        }

        /// <summary>
        /// stat must be 0 to 6, or the array access throws.
        /// </summary>
        public static string GetStatName(int stat)
        {
            return GetVal(StrInfo.statNames[stat]);
        }

        public static string GetSixName(int idx)
        {
            return GetVal(StrInfo.sixNames[idx]);
        }

        public static int IdxOf(string A, string B)
        {
            return A.IndexOf(B);
        }

        public static int LastIdxOf(string A, string B)
        {
            return A.LastIndexOf(B);
        }

        public static string Substring(string A, int startIdx, int len)
        {
            return A.Substring(startIdx, len);
        }

        public static string Replace(string A, string searchKey, string newStr)
        {
            return A.Replace(searchKey, newStr);
        }

        public static int StrLen(string A)
        {
            return A.Length;
        }

        /// <summary>
        /// Formats with group separators using the current culture's N format, then cuts the last
        /// three characters to drop the fraction. Example, with an en-US style culture: 1234567
        /// gives 1,234,567.00, which becomes 1,234,567. The cut assumes a two-digit fraction with a
        /// one-character decimal separator.
        /// </summary>
        public static string GetNumberString(int number)
        {
            string serial = number.ToString("N");
            return serial.Substring(0, serial.Length - 3);
        }

        public static int Compare(string str1, string str2)
        {
            return string.Compare(str1, str2);
        }

        /// <summary>
        /// Lowercases both strings with the current culture, then compares them ordinally by
        /// culture rules as string.Compare does.
        /// </summary>
        public static int CompareNoCase(string str1, string str2)
        {
            return string.Compare(str1.ToLower(), str2.ToLower());
        }

        /// <summary>  
        /// 过滤字符串中的emoji表情  
        /// </summary>  
        /// <param name="str"></param>  
        /// <returns></returns>  
        public static string FilterEmoji(string str)
        {
            // \p{Cs} matches surrogate code units, so this strips every character outside the
            // Basic Multilingual Plane. That covers most emoji but also any other supplementary
            // character.
            return System.Text.RegularExpressions.Regex.Replace(str, @"\p{Cs}", string.Empty); 
        }

        /// <summary>
        /// Each character of symbols is a separate delimiter, and empty pieces are dropped:
        /// Split("a,,b;c", ",;") gives a, b, c. Any exception, such as a null str, is logged and
        /// becomes a null result.
        /// </summary>
        public static string[] Split(string str, string symbols)
        {
            try
            {
                return str.Split(symbols.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception ex)
            {
                Console.WriteLine("StrInfo.Split {0}\n{1}", new object[]
                {
                    ex.Message,
                    ex.StackTrace
                });
            }
            return null;
        }

        /// <summary>
        /// Splits as Split does, then converts each piece with Convert.ToInt32: "3|5|8" with "|"
        /// gives [3, 5, 8]. A piece that is not an integer, or that overflows int, makes the whole
        /// call log the error and return null.
        /// </summary>
        public static int[] SplitToIntArray(string str, string symbols)
        {
            try
            {
                string[] strArray = str.Split(symbols.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                int[] intArray = new int[strArray.Length];
                for (int i = 0; i < strArray.Length; i++)
                {
                    intArray[i] = Convert.ToInt32(strArray[i]);
                }
                return intArray;
            }
            catch (Exception ex)
            {
                Console.WriteLine("StrInfo.SplitToIntArray {0}\n{1}", new object[]
                {
                    ex.Message,
                    ex.StackTrace
                });
            }
            return null;
        }

        /// <summary>
        /// Accepts only two lengths. At 32 characters, none of the listed characters may appear,
        /// hyphen included. At 36 characters, hyphens are allowed, but quotes, backslashes,
        /// brackets, braces and parentheses are not. Any other length is rejected, and the
        /// characters are not otherwise tested.
        /// </summary>
        public static bool ValidGuid(string guid)
        {
            if (guid.Length == 32)
            {
                if (guid.IndexOfAny(new char[]
                {
                    '-', 
                    '_', 
                    '"', 
                    '\'', 
                    '\\', 
                    ']', 
                    '[', 
                    '{', 
                    '}', 
                    '(', 
                    ')'
                }) >= 0)
                {
                    return false;
                }
                return true;
            }
            else
            {
                if (guid.Length != 36)
                {
                    return false;
                }
                if (guid.IndexOfAny(new char[]
                {
                    '"', 
                    '\'', 
                    '\\', 
                    ']', 
                    '[', 
                    '{', 
                    '}', 
                    '(', 
                    ')'
                }) >= 0)
                {
                    return false;
                }
                return true;
            }
        }
    }

    public class StrInLua : StaticInfo
    {
        public StrInLua()
        {
        }
    }

    /// <summary>
    /// Saved pet team: an ordered list of pet guids, of which at most six reach the SQL columns.
    /// </summary>
    public class Team : RoleObjData
    {
        public List<string> pets = new List<string>();

        public Team()
        {
        }

        /// <summary>
        /// Adds the guids as a JSON array under "pets" on top of the base fields; because the type
        /// is set explicitly, an empty team still writes an empty array.
        /// </summary>
        public override JsonData ToJsonData()
        {
            JsonData json = base.ToJsonData();
            JsonData petsJD = new JsonData();
            petsJD.SetJsonType(JsonType.Array);
            using (IEnumerator<string> enumerator = this.pets.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string guid = enumerator.Current;
                    petsJD.Add(guid);
                }
            }
            json["pets"] = petsJD;
            return json;
        }

        public override void FromJsonData(JsonData json)
        {
            // Cleared before reading, so a reused Team never keeps guids from an earlier load.
            this.pets.Clear();
            base.FromJsonData(json);
            // Prefers the "pets" array. Without it, the code reads the columns p0 to p5 that the
            // SQL methods write and skips null or empty slots. Example: p0 "a", p1 "", p2 "b"
            // gives pets [a, b].
            if (json.Keys.Contains("pets"))
            {
                JsonData petsJD = json["pets"];
                for (int i = 0; i < petsJD.Count; i++)
                {
                    this.pets.Add((string)petsJD[i]);
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    string petGuid = (string)json["p" + i];
                    if (string.IsNullOrEmpty(petGuid))
                    {
                        continue;
                    }
                    this.pets.Add(petGuid);
                }
            }
        }

        /// <summary>
        /// Appends ,p0='...' through ,p5='...' to the base insert text. Slots past the end of the
        /// list are written as empty strings, and guids beyond the sixth are not written. Example:
        /// with two pets, p0 and p1 get their guids and p2 to p5 get ''.
        /// </summary>
        public override string GetSqlInsert()
        {
            string s = base.GetSqlInsert();
            for (int i = 0; i < 6; i++)
            {
                s = s + ",p" + i + "='";
                if (i < this.pets.Count)
                {
                    s += EscapeSql(this.pets[i]);
                }
                s += "'";
            }
            return s;
        }

        /// <summary>
        /// Rewrites all six pet columns for the row matching uid and id, with empty strings in
        /// unused slots, so removing a pet also clears its old column.
        /// </summary>
        public override string GetSqlUpdate()
        {
            string s = string.Format("update {0} set ", this.GetTableName());
            for (int i = 0; i < 6; i++)
            {
                if (i > 0)
                {
                    s += ",";
                }
                s = s + "p" + i + "='";
                if (i < this.pets.Count)
                {
                    s += EscapeSql(this.pets[i]);
                }
                s += "'";
            }
            s += string.Format(" where uid={0} and id={1}", this.uid, this.id);
            return s;
        }

        /// <summary>
        /// Doubles each backslash and each single quote in the value; null is returned as is and
        /// appends as nothing when concatenated.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Membership is by guid, so any PetData with the same guid counts.
        /// </summary>
        public bool PetInTeam(PetData pet)
        {
            return this.PetInTeam(pet.guid);
        }

        public bool PetInTeam(string guid)
        {
            return this.pets.Contains(guid);
        }
    }

    /// <summary>
    /// Manages a role's teams on top of RoleObjDataMgr; petMgr must be set before any method that
    /// resolves or lists pets.
    /// </summary>
    public class TeamMgr : RoleObjDataMgr<Team>
    {
        public PetMgr petMgr;

        public TeamMgr()
        {
        }

        /// <summary>
        /// When team ids 1 to 5 are missing, they are created on demand through InitTeam; any other
        /// missing id gives null. The result holds clones, so changing them does not alter the
        /// stored pets.
        /// </summary>
        public List<PetData> GetTeamPets(int teamId)
        {
            Team tm = this.FindById(teamId);
            if (tm == null && teamId <= 5 && teamId > 0)
            {
                tm = this.InitTeam(teamId);
            }
            if (tm == null)
            {
                return null;
            }
            return this.GetTeamPets(tm);
        }

        /// <summary>
        /// Guids with no pet in petMgr are skipped, so the list can be shorter than the team; the
        /// order follows the team's list.
        /// </summary>
        public List<PetData> GetTeamPets(Team tm)
        {
            List<PetData> pets = new List<PetData>();
            using (List<string>.Enumerator enumerator = tm.pets.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string guid = enumerator.Current;
                    PetData pet = this.petMgr.Find(guid);
                    if (pet != null)
                    {
                        pets.Add(pet.Clone());
                    }
                }
            }
            return pets;
        }

        /// <summary>
        /// Returns null when the team id cannot be resolved, matching GetTeamPets.
        /// </summary>
        public FightTeam GetFightTeamById(int teamId)
        {
            FightTeam ftm = new FightTeam();
            ftm.pets = this.GetTeamPets(teamId);
            if (ftm.pets == null)
            {
                return null;
            }
            return ftm;
        }

        /// <summary>
        /// The team id must resolve, because a null list from GetTeamPets would make the foreach
        /// throw.
        /// </summary>
        public JsonData GetTeamPetsJsonData(int teamId)
        {
            JsonData ret = new JsonData();
            ret.SetJsonType(JsonType.Array);
            List<PetData> pets = this.GetTeamPets(teamId);
            foreach (PetData current in pets)
            {
                ret.Add(current.ToJsonData());
            }
            return ret;
        }

        /// <summary>
        /// Builds a detached Team from JSON without adding it to this manager.
        /// </summary>
        public static Team CreateTeamFromJson(JsonData json)
        {
            Team tm = new Team();
            tm.FromJsonData(json);
            return tm;
        }

        /// <summary>
        /// A new team keeps the given list instance as its own pets and is added. An existing team
        /// has its list cleared and refilled with the entries, then updated.
        /// </summary>
        public void SetTeam(int teamId, List<string> pets)
        {
            Team tm = this.FindById(teamId);
            if (tm == null)
            {
                tm = new Team();
                tm.id = teamId;
                tm.pets = pets;
                this.AddData(tm);
                return;
            }
            tm.pets.Clear();
            tm.pets.AddRange(pets);
            this.UpdateData(tm);
        }

        /// <summary>
        /// Removes the pet if present, but never below one member, or adds it if the team has fewer
        /// than six; it saves only when something changed. The team must exist, since FindById's
        /// result is used without a null check. Example: a team of six rejects a seventh guid and
        /// returns false.
        /// </summary>
        public bool TogglePetInTeam(string petGuid, int teamId)
        {
            bool bChanged = false;
            Team tm = this.FindById(teamId);
            if (tm.pets.Contains(petGuid))
            {
                if (tm.pets.Count > 1)
                {
                    tm.pets.Remove(petGuid);
                    bChanged = true;
                }
            }
            else
            {
                if (tm.pets.Count < 6)
                {
                    tm.pets.Add(petGuid);
                    bChanged = true;
                }
            }
            if (bChanged)
            {
                this.UpdateData(tm);
            }
            return bChanged;
        }

        /// <summary>
        /// Creates a missing team from the first six pets of GetAllPet, or fills an existing empty
        /// team the same way; a non-empty team is returned untouched. Example: with four pets
        /// owned, the team gets all four.
        /// </summary>
        public Team InitTeam(int tmId)
        {
            Team tm = this.FindById(tmId);
            if (tm == null)
            {
                tm = new Team();
                tm.id = tmId;
                List<PetData> all = this.petMgr.GetAllPet();
                for (int i = 0; i < 6 && i < all.Count; i++)
                {
                    tm.pets.Add(all[i].guid);
                }
                this.AddData(tm);
            }
            else
            {
                if (tm.pets.Count == 0)
                {
                    List<PetData> all2 = this.petMgr.GetAllPet();
                    for (int j = 0; j < 6 && j < all2.Count; j++)
                    {
                        tm.pets.Add(all2[j].guid);
                    }
                    this.UpdateData(tm);
                }
            }
            return tm;
        }

        /// <summary>
        /// Removes from every team each guid that petMgr no longer finds, saving after each
        /// removal, and reports whether any team changed.
        /// </summary>
        public bool FixAllTeam()
        {
            bool bChanged = false;
            this.DoEach(delegate(Team tm)
            {
                // Iterates a copy, because removing from tm.pets while enumerating it would throw
                // InvalidOperationException.
                List<string> pets = new List<string>(tm.pets);
                foreach (string guid in pets)
                {
                    if (this.petMgr.Find(guid) == null)
                    {
                        tm.pets.Remove(guid);
                        this.UpdateData(tm);
                        bChanged = true;
                    }
                }
            });
            return bChanged;
        }

        /// <summary>
        /// Runs InitTeam for each id from 1 up to the MaxTeam constant inclusive; GetTeamPets still
        /// auto-creates only ids 1 to 5, whatever MaxTeam is.
        /// </summary>
        public void InitAllTeam()
        {
            for (int teamId = 1; teamId <= ConstVal.GetVal("MaxTeam", 5); teamId++)
            {
                this.InitTeam(teamId);
            }
        }
    }

    /// <summary>
    /// One leaderboard entry; the JSON keys gname and lrank map to guild and rank_last.
    /// </summary>
    public class RoleInTopList : JsonableData
    {
        public int uid;
        public int rank;
        public int cup;
        public string name;
        public string guild = string.Empty;
        public int rank_last;

        public RoleInTopList()
        {
        }

        /// <summary>
        /// rank is read here, but Toplist.FromJsonData overwrites it with the entry's position.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            this.uid = (int)json["uid"];
            this.rank = (int)json["rank"];
            this.cup = (int)json["cup"];
            this.name = (string)json["name"];
            this.guild = (string)json["gname"];
            this.rank_last = (int)json["lrank"];
        }

        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json["uid"] = this.uid;
            json["rank"] = this.rank;
            json["cup"] = this.cup;
            json["name"] = this.name;
            json["gname"] = this.guild;
            json["lrank"] = this.rank_last;
            return json;
        }
    }

    /// <summary>
    /// Leaderboard for one season, with entries held in rank order.
    /// </summary>
    public class Toplist : JsonableData
    {
        public int season;
        public List<RoleInTopList> roles = new List<RoleInTopList>();
        public static int toplistShowItemLimit = 10;

        public Toplist()
        {
        }

        /// <summary>
        /// Accepts either a bare array, taking season from its first element, or an object with
        /// season and list. Each entry's rank is set to its position plus one, so the input order
        /// defines the ranks. A bare array must not be empty, since json[0] is read.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            this.roles.Clear();
            JsonData roleList = null;
            if (json.IsArray)
            {
                roleList = json;
                this.season = (int)json[0]["season"];
            }
            else
            {
                this.season = (int)json["season"];
                roleList = json["list"];
            }
            for (int i = 0; i < roleList.Count; i++)
            {
                RoleInTopList runk = new RoleInTopList();
                runk.FromJsonData(roleList[i]);
                runk.rank = i + 1;
                this.roles.Add(runk);
            }
        }

        /// <summary>
        /// Always writes the object form with season and list, which FromJsonData reads back.
        /// </summary>
        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json["season"] = this.season;
            json["list"] = new JsonData();
            json["list"].SetJsonType(JsonType.Array);
            foreach (RoleInTopList rank in this.roles)
            {
                json["list"].Add(rank.ToJsonData());
            }
            return json;
        }
    }
}
