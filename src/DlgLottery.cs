/*
 * Builds a number-picking lottery panel. Start lays out one DlgLotteryItem for each number from 1
 * to maxNum, and tapping those items adds or removes entries in listNumbers, up to selCnt picks.
 * The one, ten and typed-count paths all end in Buy, which needs exactly selCnt picks, sorts them
 * into a comma string and asks for confirmation; only a confirmed answer sends the JSON to the
 * server. InitDlg can replace maxNum, selCnt and lotteryType from a comma string, but Start reads
 * maxNum to build the grid, so InitDlg only shapes the grid if it runs before Start.
 */
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;
using LitJson;
using System;

public class DlgLottery : MonoBehaviour
{
    public UIButton btnBack;
    public UIButton btnOne;
    public UIButton btnTen;
    public UIButton btnMore;
    public UIButton btnRandom;
    /// <summary>
    /// Sent as "ltp" in the buy request; it stays 0 unless InitDlg sets it.
    /// </summary>
    private int lotteryType;

    /// <summary>
    /// 抽奖号码，key是号码1~30，val是抽奖箱
    /// </summary>
    private Dictionary<int, DlgLotteryItem> items = new Dictionary<int, DlgLotteryItem>();
    /// <summary>
    /// Also the grid size: Start creates exactly this many number items.
    /// </summary>
    private int maxNum = 30;           //抽奖数字
    private int selCnt = 5;            //最多可以选择

    /// <summary>
    /// 当前选中数字列表
    /// </summary>
    private List<int> listNumbers = new List<int>();

    void Start()
    {
        GameObject prefab = Resources.Load("Dlg/DlgLottery_item") as GameObject;
        for (int i = 1; i <= maxNum; i++)
        {
            GameObject go = GameObject.Instantiate(prefab, transform) as GameObject;
            go.transform.localScale = Vector3.one;
            // Six columns 100 units apart starting at x = -250, and rows 100 units apart going
            // down from y = 300; for i = 8, (i-1) = 7 gives column 7 % 6 = 1 (x = -150) and row 7
            // / 6 = 1 (y = 200).
            go.transform.localPosition = new Vector3(-250 + (i - 1) % 6 * 100, 300 - (i - 1) / 6 * 100);
            DlgLotteryItem item = go.GetComponent<DlgLotteryItem>();
            // Gives the item its number and OnTapNum, so every tap on it comes back here with that
            // number.
            item.SetLotteryNum(i, OnTapNum);
            items.Add(i, item);
        }

        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnOne.onClick.Add(new EventDelegate(OnBtnOne));
        btnTen.onClick.Add(new EventDelegate(OnBtnTen));
        btnMore.onClick.Add(new EventDelegate(OnBtnMore));
        btnRandom.onClick.Add(new EventDelegate(OnBtnRand));
    }

    private void OnTapNum(int num)
    {
        // Tapping a picked number always unpicks it. A new number is added only while fewer than
        // selCnt are picked, so extra taps at the cap are ignored.
        if (listNumbers.Contains(num))
        {
            listNumbers.Remove(num);
            items[num].SetSelState(false);
        }
        else if (listNumbers.Count < selCnt)
        {
            listNumbers.Add(num);
            items[num].SetSelState(true);
        }
    }

    private void OnBtnBack()
    {
        Destroy(gameObject);
    }

    private void OnBtnOne()
    {
        Buy(1);
    }

    private void OnBtnTen()
    {
        Buy(10);
    }

    private void OnBtnMore()
    {
        // Checked before prompting, so the player is not asked for a count that Buy would reject
        // anyway.
        if (listNumbers.Count != selCnt)
        {
            DlgMsg.Show(StrInfo.Format("请先选好{0}个数字", selCnt), 3f, null);
            return;
        }

        DlgInput.Show("请输入要买的注数", OnInputBack, null);
    }

    private void OnInputBack(object param, string inputVal)
    {
        // Empty input does nothing. Non-numbers and values outside 1..99999 show the same error.
        if (!string.IsNullOrEmpty(inputVal))
        {
            int num = 0;
            if (int.TryParse(inputVal, out num))
            {
                if (num > 0 && num <= 99999)
                    Buy(num);
                else
                    DlgMsg.Show("不合适的数字", 3f, null);
            }
            else
            {
                DlgMsg.Show("不合适的数字", 3f, null);
            }
        }
    }

    private void OnBtnRand()
    {
        // Clears the old highlights first, because the selection list is rebuilt from scratch.
        for (int i = 0; i < listNumbers.Count; i++)
        {
            items[listNumbers[i]].SetSelState(false);
        }
        listNumbers.Clear();
        // Inserts each number from 1 to items.Count at a position returned by MyRandom.Rand, which
        // builds a shuffled order; the loop below then keeps only the first selCnt entries.
        for (int i = 1; i <= items.Count; i++)
        {
            listNumbers.Insert(MyRandom.Rand(0, listNumbers.Count), i);
        }
        while (listNumbers.Count > selCnt) { listNumbers.RemoveAt(selCnt); }

        for (int i = 0; i < listNumbers.Count; i++)
        {
            items[listNumbers[i]].SetSelState(true);
        }
    }

    private void Buy(int cnt)
    {
        if (listNumbers.Count != selCnt)
        {
            DlgMsg.Show(StrInfo.Format("请先选好{0}个数字", selCnt), 3f, null);
            return;
        }
        // Sorting makes the code string independent of tap order: picks 12, 3, 25, 7, 1 become
        // "1,3,7,12,25".
        listNumbers.Sort();
        string param = string.Empty;
        for (int i = 0; i < listNumbers.Count; i++) { param += string.Format("{0},", listNumbers[i]); }
        param = param.Substring(0, param.Length - 1);                   //去除最后一个“，”

        // The JSON is not sent here. It travels as the confirm dialog's parameter and comes back
        // in OnConfirmBuy.
        JsonData jd = new JsonData();
        jd["code"] = param;
        jd["cnt"] = cnt;
        jd["ltp"] = this.lotteryType;       //抽奖类型
        jd["MaxNum"] = maxNum;              //最大球数
        jd["SelCnt"] = selCnt;              //选择球的个数,必须是这个数字才能购买
        DlgConfirm.Show(StrInfo.Format("确定购买{0}注彩票？\n彩票号码是：{1}", cnt, param), OnConfirmBuy, jd);
    }

    private void OnConfirmBuy(object param, int resp)
    {
        // Only a response of 0 sends the request; any other answer drops the purchase.
        if (resp == 0)
        {
            JsonData cp = param as JsonData;
            WorldProxy.instance.SendDataToServer("LotteryBuy", cp);
        }
    }

    void Update()
    {
    }

    private void InitDlg(JsonData json)
    {
        if (json.Keys.Contains("param"))
        {
            string val = (string)json["param"];
            // Empty fields are dropped before counting, so "30,5,2" sets maxNum 30, selCnt 5 and
            // lotteryType 2, while "30" changes only maxNum.
            string[] paramVal = val.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (paramVal.Length > 0)
                maxNum = System.Convert.ToInt32(paramVal[0]);
            if (paramVal.Length > 1)
                selCnt = System.Convert.ToInt32(paramVal[1]);
            if (paramVal.Length > 2)
                lotteryType = System.Convert.ToInt32(paramVal[2]);

        }
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgLottery", true);
    }
}
