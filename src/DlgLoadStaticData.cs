/*
 * Loads the game's static data tables one after another inside a single coroutine while a progress
 * bar and a percentage label show how far it has got. Start zeroes the bar and starts
 * LoadStaticData. LoadStaticData first waits for two ResMgr.cs coroutines, then reads each JSON
 * table through LoadStaticTableContent and hands it to the matching ConstVal, InfoMgr or RuleTable
 * parser. After most steps the bar grows and the coroutine yields one frame so Update can repaint
 * the label. When the last table is parsed it binds the world Lua script, destroys this dialog and
 * opens DlgEnterGame.
 */
using System;
using System.Collections;
using DaldeDor;
using UnityEngine;

public class DlgLoadStaticData : MonoBehaviour
{
    public UIProgressBar bar;
    public UILabel labProg;
    public UILabel labTitle;

    private void Start()
    {
        // The bar starts at zero so the 55 increments in LoadStaticData carry it to about 0.55
        // before the final assignment jumps it to 1.
        bar.value = 0;
        StartCoroutine(LoadStaticData());
    }

    /// <summary>
    /// Wraps ResMgr.LoadStaticTableContent; in the editor only, it also logs the table name with
    /// the current progress as a whole percentage, so a bar value of 0.12 logs 12.
    /// </summary>
    private string LoadStaticTableContent(string tableName)
    {
        if (Application.isEditor)
            Debug.Log("LoadStaticTableContent " + tableName + ", " + Convert.ToInt32(bar.value*100.0f));
        return ResMgr.LoadStaticTableContent(tableName);
    }

    private IEnumerator LoadStaticData()
    {
        // Each increment adds one percent. No increment happens inside a parse, so the bar moves
        // only between tables.
        float step = 0.01f;
        bar.value += step;
        // Yielding null gives control back for one frame, so the bar and the label are redrawn
        // between steps.
        yield return null;

        // Yielding on StartCoroutine makes the table loads below wait until both ResMgr coroutines
        // have finished.
        yield return StartCoroutine(ResMgr.cs.LoadABManifest());
        bar.value += step;
        yield return null;

        yield return StartCoroutine(ResMgr.cs.LoadNameTagAndBubble());
        bar.value += step;
        yield return null;

        bar.value += step;
        yield return null;

        ConstVal.Parse(LoadStaticTableContent("constval.json"));
        bar.value += step;
        yield return null;

        InfoMgr<StrInfo>.Parse(LoadStaticTableContent("wz_ui.json"));
        InfoMgr<StrInLua>.Parse(LoadStaticTableContent("wz_script.json"));

        bar.value += step;
        yield return null;

        InfoMgr<ArenaInfo>.Parse(LoadStaticTableContent("pvpduanwei.json"));
        {
            string attrRuleContent = LoadStaticTableContent("shuxingxiangke.json");
            // The extra true is passed to the parsers for shuxingxiangke, texing, diqu, gexing,
            // tixing and ditu and left out for the rest; what it selects is decided inside
            // InfoMgr.Parse.
            InfoMgr<AttrInfo>.Parse(attrRuleContent, true);
            bar.value += step;
            yield return null;
        }
        InfoMgr<SpecAttrInfo>.Parse(LoadStaticTableContent("texing.json"), true);
        bar.value += step;
        yield return null;

        InfoMgr<RegionInfo>.Parse(LoadStaticTableContent("diqu.json"), true);
        bar.value += step;
        yield return null;
        InfoMgr<MedalInfo>.Parse(LoadStaticTableContent("jiangpai.json"));
        bar.value += step;
        yield return null;
        InfoMgr<BuffInfo>.Parse(LoadStaticTableContent("buff.json"));
        bar.value += step;
        yield return null;
        InfoMgr<BadgeInfo>.Parse(LoadStaticTableContent("daoguanhuizhang.json"));
        bar.value += step;
        yield return null;
        InfoMgr<FameInfo>.Parse(LoadStaticTableContent("shengwang.json"));
        bar.value += step;
        yield return null;
        InfoMgr<ItemInfo>.Parse(LoadStaticTableContent("daoju.json"));
        bar.value += step;
        yield return null;
        InfoMgr<PersonalityInfo>.Parse(LoadStaticTableContent("gexing.json"), true);
        bar.value += step;
        yield return null;
        InfoMgr<SkillInfo>.Parse(LoadStaticTableContent("jineng.json"));
        bar.value += step;
        yield return null;
        // Both static PetInfo collections are emptied just before jingling.json is parsed, so a
        // repeated load does not start from their previous contents.
        PetInfo.handbookGlobal.Clear();
        PetInfo.caPetList.Clear();
        InfoMgr<PetInfo>.Parse(LoadStaticTableContent("jingling.json"));
        bar.value += step;
        yield return null;
        InfoMgr<EvolutionInfo>.Parse(LoadStaticTableContent("jinglingjinhua.json"));
        bar.value += step;
        yield return null;

        // Every region's handbook is sorted only after the jingling.json and jinglingjinhua.json
        // parses. Moved earlier, the sort would run before those tables are loaded.
        InfoMgr<RegionInfo>.Traversal(regInfo => { regInfo.SortHandbook(); });

        bar.value += step;
        yield return null;
        RuleTable<int, int, SkillTeachRule>.Parse(LoadStaticTableContent("jinengguanxijiaoxue.json"));
        bar.value += step;
        yield return null;
        RuleTable<int, int, SkillBaseGetRule>.Parse(LoadStaticTableContent("jinengguanxijichu.json"));
        bar.value += step;
        yield return null;
        RuleTable<int, int, SkillBookRule>.Parse(LoadStaticTableContent("jinengguanxijiqi.json"));
        bar.value += step;
        yield return null;
        RuleTable<int, int, SkillEggRule>.Parse(LoadStaticTableContent("jinengguanxiyichuan.json"));
        bar.value += step;
        yield return null;
        RuleTable<int, int, SkillLevelLearnRule>.Parse(LoadStaticTableContent("jinengguanxishengji.json"));
        bar.value += step;
        yield return null;
        RuleTable<int, int, SkillEvoRule>.Parse(LoadStaticTableContent("jinengguanxijinghua.json"));
        bar.value += step;
        yield return null;
        InfoMgr<ExpInfo>.Parse(LoadStaticTableContent("jingyan.json"));
        bar.value += step;
        yield return null;
        InfoMgr<ClothBuffInfo>.Parse(LoadStaticTableContent("shizhuangbuff.json"));
        bar.value += step;
        yield return null;
        InfoMgr<RoleBuffInfo>.Parse(LoadStaticTableContent("rolebuff.json"));
        bar.value += step;
        yield return null;
        InfoMgr<QuestInfo>.Parse(LoadStaticTableContent("renwu.json"));
        bar.value += step;
        yield return null;
        InfoMgr<BodyTypeInfo>.Parse(LoadStaticTableContent("tixing.json"), true);
        bar.value += step;
        yield return null;
        InfoMgr<MapInfo>.Parse(LoadStaticTableContent("ditu.json"), true);
        // Fills MapInfo.dictWorldMapIntro from the parsed map entries, so it must run after the
        // ditu.json parse. Entries with an empty wname or intro are skipped, and when two maps
        // share a wname the one visited last wins because the indexer overwrites.
        InfoMgr<MapInfo>.Traversal(info =>
            {
                if (!string.IsNullOrEmpty(info.wname) && !string.IsNullOrEmpty(info.intro))
                    MapInfo.dictWorldMapIntro[info.wname] = info.intro;
            });
        bar.value += step;
        yield return null;
        InfoMgr<NpcBaseInfo>.Parse(LoadStaticTableContent("npc.json"));
        {
            NpcBaseInfo nbi = NpcBaseInfo.GetInfo(1020101);
            bar.value += step;
            yield return null;
        }
        InfoMgr<NpcFightInfo>.Parse(LoadStaticTableContent("npcshuzhi.json"));
        bar.value += step;
        yield return null;
        InfoMgr<NpcResInfo>.Parse(LoadStaticTableContent("npcwaiguan.json"));
        bar.value += step;
        yield return null;
        InfoMgr<ShopItemInfo>.Parse(LoadStaticTableContent("npcshangren.json"));
        bar.value += step;
        yield return null;
        InfoMgr<PlantInfo>.Parse(LoadStaticTableContent("shuguo.json"));
        bar.value += step;
        yield return null;
        InfoMgr<NatureInfo>.Parse(LoadStaticTableContent("xingge.json"));
        bar.value += step;
        yield return null;
        InfoMgr<EggGroupInfo>.Parse(LoadStaticTableContent("shengdanfenzu.json"));
        bar.value += step;
        yield return null;
        // The map list is emptied before yeshengjingling.json is parsed, so a repeat load does not
        // keep earlier entries.
        WildPetInfo.mapWildPetList.Clear();
        InfoMgr<WildPetInfo>.Parse(LoadStaticTableContent("yeshengjingling.json"));
        bar.value += step;
        yield return null;
        InfoMgr<MapPickInfo>.Parse(LoadStaticTableContent("yewai.json"));
        bar.value += step;
        yield return null;
        InfoMgr<SndInfo>.Parse(LoadStaticTableContent("yinxiao.json"));
        bar.value += step;
        yield return null;
        InfoMgr<BattleFieldInfo>.Parse(LoadStaticTableContent("zhandoubeijing.json"));
        bar.value += step;
        yield return null;
        InfoMgr<NameTagInfo>.Parse(LoadStaticTableContent("zhujuemingpai.json"));
        InfoMgr<TitleInfo>.Parse(LoadStaticTableContent("chenghao.json"));
        InfoMgr<BubbleInfo>.Parse(LoadStaticTableContent("zhujueqipaokuang.json"));
        bar.value += step;
        yield return null;
        InfoMgr<ClothInfo>.Parse(LoadStaticTableContent("zhujuexiangsu.json"));
        bar.value += step;
        yield return null;
        InfoMgr<LihuiInfo>.Parse(LoadStaticTableContent("zhujuelihui.json"));
        bar.value += step;
        yield return null;
        InfoMgr<RideBuffInfo>.Parse(LoadStaticTableContent("zuoqibuff.json"));
        bar.value += step;
        yield return null;
        InfoMgr<ColorInfo>.Parse(LoadStaticTableContent("yansebiao.json"));
        bar.value += step;
        yield return null;
        InfoMgr<PvpExpInfo>.Parse(LoadStaticTableContent("pvpexp.json"));
        InfoMgr<PvpCrownInfo>.Parse(LoadStaticTableContent("pvpcrown.json"));
        bar.value += step;
        yield return null;
        InfoMgr<PvpBoxInfo>.Parse(LoadStaticTableContent("pvpbaoxiang.json"));
        bar.value += step;
        yield return null;
        InfoMgr<CookieFeedInfo>.Parse(LoadStaticTableContent("bingganweishi.json"));
        bar.value += step;
        yield return null;
        InfoMgr<CookieInfo>.Parse(LoadStaticTableContent("binggan.json"));
        bar.value += step;
        yield return null;

        bar.value += step;
        yield return null;

        InfoMgr<PvpQuestInfo>.Parse(LoadStaticTableContent("pvprenwu.json"));
        bar.value += step;
        yield return null;

        InfoMgr<PetSkinInfo>.Parse(LoadStaticTableContent("jinglinggensui.json"));
        // After the last table is parsed, each per-region wild-pet list is sorted in place with
        // its element type's default ordering.
        foreach (var lst in WildPetInfo.regionWildPetList.Values)
            lst.Sort();

        bar.value += step;
        yield return null;

        bar.value += step;
        yield return null;

        // The bar snaps to full however far the steps got. The four empty yields let the finished
        // bar show for a few frames before the Lua binding runs.
        bar.value = 1;
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        WorldHost.cs.BindLuaScript();
        yield return null;

        // Unity defers Destroy to the end of the frame, so this coroutine still reaches
        // DlgEnterGame.Show.
        Destroy(gameObject);
        DlgEnterGame.Show();
    }

    private void Update()
    {
        // Repaints the percentage every frame from the bar value, so 0.37 becomes "37.00 %".
        labProg.text = (bar.value*100.0f).ToString("0.00") + " %";
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgLoadStaticData");
    }
}
