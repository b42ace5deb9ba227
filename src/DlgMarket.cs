/*
 * Runs the trading screen. Five panels share one spot: the visible one sits at x = 0 while the
 * rest wait at x = 1280. The mode panel leads to buy or sell, buy leads on to the bid and search
 * panels, and the back button steps back along that path. A static cs points to the live instance,
 * and the static opts filter outlives instances; OnSearchOptChanged applies it to the auction
 * table and hands the result to DlgMarket_Search. Start also shows the D and P amounts, refreshed
 * on ItemData events, and asks the server for the player's bids and sales.
 */
using DaldeDor;
using UnityEngine;
using JsonMapper = LitJson.JsonMapper;
using JsonData = LitJson.JsonData;
using DateTime = System.DateTime;
using StrInfo = DaldeDor.StrInfo;

/// <summary>
/// 交易界面
/// </summary>
public class DlgMarket : MonitorBase
{
    public UILabel labPName;
    public UILabel labDName;
    public UILabel labP;
    public UILabel labD;

    public UIButton btnBack;

    public GameObject goMode;       //模式选择
    public GameObject goBuy;        //购买
    public GameObject goSell;       //出售
    public GameObject goMyBid;      //我的竞拍列表
    public GameObject goSearch;     //搜索竞拍精灵

    public UIButton btnBuy;     //买入
    public UIButton btnSell;    //卖出
    public UIButton btnRule;    //规则

    /// <summary>
    /// Read by Start for the button labels and by OnBtnRule, so InitDlg must set it before Start
    /// for the labels to match.
    /// </summary>
    public int t = 1;   //拍卖类型, 1 精灵，0道具

    /// <summary>
    /// Cleared in OnDestroy only when it still points to this instance.
    /// </summary>
    public static DlgMarket cs = null;
    /// <summary>
    /// Static, so search options carry over between openings until OnSearchOptReset replaces them.
    /// </summary>
    public static PetSearchOpt opts = new PetSearchOpt();

    void Start()
    {
        // With the setting at 1, which is also the default, an earlier instance is destroyed so
        // only one market screen remains. With any other value several may coexist, and cs tracks
        // only the newest.
        if (ConstVal.GetVal("SingleMarket", 1) == 1 && cs != null)       //SingleMarket 为1 代表不能同时存在多个bid  
        {
            GameObject.Destroy(cs.gameObject);
        }
        cs = this;

        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnRule.onClick.Add(new EventDelegate(OnBtnRule));
        btnBuy.onClick.Add(new EventDelegate(OnBtnBuy));
        btnSell.onClick.Add(new EventDelegate(OnBtnSell));

        // Starts on the mode panel, with every other panel pushed to x = 1280.
        goMode.transform.localPosition = Vector3.zero;
        goBuy.transform.localPosition = new Vector3(1280, 0);
        goSell.transform.localPosition = new Vector3(1280, 0);
        goMyBid.transform.localPosition = new Vector3(1280, 0);
        goSearch.transform.localPosition = new Vector3(1280, 0);

        MonitorEvent("ItemData");       //监控DP

        labDName.text = DaldeDor.ItemInfo.GetInfo(990002).GetName();
        labPName.text = DaldeDor.ItemInfo.GetInfo(990001).GetName();
        btnBuy.GetComponentInChildren<UILabel>().text = StrInfo.GetVal(t == 0 ? "买入道具" : "买入精灵");
        btnSell.GetComponentInChildren<UILabel>().text = StrInfo.GetVal(t == 0 ? "卖出道具" : "卖出精灵");
        RefreshDP();

        WorldProxy.instance.SendDataToServer("LoadMyBid", "t", Timer.TimestampNow());
        WorldProxy.instance.SendDataToServer("LoadMySell", "t", 0);
    }

    private void OnBtnRule()
    {
        if (t == 1)
        {
            DlgIntro.Show("精灵交易规则", "精灵交易规则内容");
        }
        else
        {
            DlgIntro.Show("道具拍卖规则", "道具拍卖规则内容");
        }
    }

    /// <summary>
    /// 设置搜索的选项，之后根据选项筛选
    /// </summary>
    public void OnSearchOptChanged()
    {
        // Rebuilds the shared result list from the whole auction table each time; the refresh
        // below needs DlgMarket_Search.cs to be set.
        DlgMarket_Search.list.Clear();
        foreach (var bid in WorldProxy.instance.aucPetMgr.table.Values)
        {
            if (this.BidDataMatchOpts(bid))
            {
                DlgMarket_Search.list.Add(bid);
            }
        }
        DlgMarket_Search.cs.RefreshList();
    }

    public PetSearchOpt OnSearchOptReset()
    {
        opts = new PetSearchOpt();
        return opts;
    }

    /// <summary>
    /// 筛选出指定拍卖数据
    /// </summary>
    private bool BidDataMatchOpts(BidData bid)
    {
        // Expired bids are dropped before the state check and the option match.
        if (bid.dt < Timer.TimestampNow())
        {
            return false;             //拍卖已经结束了
        }

        if (bid.sts > BidState.bidding)      //拍卖已经完成了
        {
            return false;
        }

        return opts.Match(bid);
    }

    public override void OnDestroy()
    {
        // Destroy is deferred, so an older instance replaced in Start runs OnDestroy after cs
        // already points to the new one; this check keeps cs from being cleared in that case.
        if (cs == this)
        {
            cs = null;
        }
        base.OnDestroy();
    }

    private void OnItemData(WorldEvent oneEvent)
    {
        RefreshDP();
    }

    /// <summary>
    /// 刷新精灵点，道具点
    /// </summary>
    private void RefreshDP()
    {
        labD.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.D);
        labP.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.P);
    }

    /// <summary>
    /// 切换显示面板，显示我的竞拍列表
    /// </summary>
    public void ShowMyBid()
    {
        goMode.transform.localPosition = new Vector3(1280, 0);
        goBuy.transform.localPosition = new Vector3(1280, 0);
        goSell.transform.localPosition = new Vector3(1280, 0);
        goMyBid.transform.localPosition = Vector3.zero;
        goSearch.transform.localPosition = new Vector3(1280, 0);
    }

    /// <summary>
    /// 切换显示面板，显示搜索竞拍列表
    /// </summary>
    public void ShowSearch()
    {
        goMode.transform.localPosition = new Vector3(1280, 0);
        goBuy.transform.localPosition = new Vector3(1280, 0);
        goSell.transform.localPosition = new Vector3(1280, 0);
        goMyBid.transform.localPosition = new Vector3(1280, 0);
        goSearch.transform.localPosition = Vector3.zero;
    }

    private void OnBtnBack()
    {
        // Finds the visible panel by x below 1: mode closes the screen, the bid or search panel
        // returns to buy, and buy or sell returns to mode.
        if (goMode.transform.localPosition.x < 1)
        {
            Destroy(gameObject);
        }
        else if (goMyBid.transform.localPosition.x < 1 || goSearch.transform.localPosition.x < 1)
        {
            OnBtnBuy();
        }
        else if (goBuy.transform.localPosition.x < 1 || goSell.transform.localPosition.x < 1)
        {
            goMode.transform.localPosition = Vector3.zero;
            goBuy.transform.localPosition = new Vector3(1280, 0);
            goSell.transform.localPosition = new Vector3(1280, 0);
            goMyBid.transform.localPosition = new Vector3(1280, 0);
            goSearch.transform.localPosition = new Vector3(1280, 0);
        }
    }

    private void OnBtnBuy()
    {
        goMode.transform.localPosition = new Vector3(1280, 0);
        goBuy.transform.localPosition = Vector3.zero;
        goSell.transform.localPosition = new Vector3(1280, 0);
        goMyBid.transform.localPosition = new Vector3(1280, 0);
        goSearch.transform.localPosition = new Vector3(1280, 0);
        // SendMessage calls a method named RefreshList on goBuy's components.
        goBuy.SendMessage("RefreshList");
    }

    /// <summary>
    /// 出售要精灵，先看看是否有权限出售
    /// </summary>
    private void OnBtnSell()
    {
        // The MarketSell property must be above 0; otherwise the panels stay as they are and a
        // message is shown.
        if (WorldProxy.instance.mainRole.propMgr.GetPropInt("MarketSell") > 0)     //有资格出售
        {
            goMode.transform.localPosition = new Vector3(1280, 0);
            goBuy.transform.localPosition = new Vector3(1280, 0);
            goSell.transform.localPosition = Vector3.zero;
            goMyBid.transform.localPosition = new Vector3(1280, 0);
            goSearch.transform.localPosition = new Vector3(1280, 0);
        }
        else
        {
            DlgMsg.Show("你还不能在交易所出售商品", 5, null);
        }
    }

    private void InitDlg(JsonData json)
    {
        // Changes t only when "t" is present and is an int; otherwise the default 1 stays.
        if (json.Keys.Contains("t") && json["t"].IsInt)     //拍卖类型
        {
            t = (int)json["t"];
        }
    }

    void Update()
    {
    }
}
