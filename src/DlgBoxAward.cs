/*
 * Opens a reward box step by step. Start shows the box sprite and the BP gain. Each tap on the
 * background reveals one cookie entry and adds its item to a hidden list. Once no entries remain,
 * a tap slides the box up and lays out the list; the next tap closes the dialog. The box must be
 * assigned through Show or InitDlg before Start, which reads it at once.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

using DaldeDor;

public class DlgBoxAward : MonoBehaviour
{
    private BoxContent box;
    public UIButton btnBg;
    public UISprite sprBox;
    public UISprite sprBp;
    public UISprite sprTieZhi;
    public UISprite sprFrame;
    public UIProgressBar bar;

    public UILabel labBarVal;
    public UILabel labTieZhiCnt;
    public UILabel labTieZhiName;
    public UILabel labTieZhiColor;
    public UILabel labTieZhiLv;

    public UILabel labBpCnt;
    public UILabel labBpInList;
    public UILabel labMyBp;
    public UILabel labCntInRedTip;
    public UILabel labBpInBox;

    public UIScrollView listItem;
    private RolePvpData pvpData;
    private bool bShowTotal;

    /// <summary>
    /// Indexed by the cookie color value, so colors 0 to 3 are the only ones with names.
    /// </summary>
    public static string[] colorName = new string[] { "普通", "稀有", "很稀有", "非常稀有" };
    

    void Start()
    {
        pvpData = WorldProxy.instance.mainRole.pvpData;

        btnBg.onClick.Add(new EventDelegate(OnBtnBg));
        listItem.gameObject.SetActive(false);
        sprTieZhi.gameObject.SetActive(false);
        sprBox.spriteName = "chest"+PvpBoxInfo.GetInfo(box.box).color;
        ((Transform)labBarVal.transform.parent).gameObject.SetActive(false);
        ShowBp();

      
    }

    

    /// <summary>
    /// The tap sequence depends on how many cookie entries remain. With two entries, taps one and
    /// two reveal them, tap three shows the list, and tap four destroys the dialog.
    /// </summary>
    void OnBtnBg()
    {
        if (box.cookies.Count > 0)
        {
            sprBp.gameObject.SetActive(false);
            sprTieZhi.gameObject.SetActive(true);
            ShowTieZhi();
        }
        else if (bShowTotal)
        {
            Destroy(this.gameObject);
        }
        else {
            bShowTotal = true;
            sprTieZhi.gameObject.SetActive(false);
            // Moves the box up to y 200. ShowList runs 0.25 s later, just before the 0.3 s tween
            // ends.
            TweenPosition.Begin(sprBox.gameObject, 0.3f, new Vector3(0, 200));
            Invoke("ShowList", 0.25f);
        }
    }


    void ShowBp()
    {
        sprBp.gameObject.SetActive(true);
        labBpCnt.text = "+" + box.bp;
        labBpInList.text = "+" + box.bp;
        labMyBp.text = WorldProxy.instance.mainRole.itemMgr.BP.ToString();
        labCntInRedTip.text = box.cookies.Count.ToString();
    }

    void ShowTieZhi()
    {
        // Handles only the first remaining entry per call. Each call also adds that entry's item
        // to listItem, so the list ends with one child per entry.
        foreach (KeyValuePair<int, int> tiezhi in box.cookies)
        {
            TieZhiInBox.SetTieZhi(tiezhi.Key, tiezhi.Value, sprTieZhi, sprFrame, labTieZhiCnt);
            RoleCookie roleCookie = WorldProxy.instance.mainRole.cookieMgr.FindById(tiezhi.Key);
            TieZhiInBox.Create(listItem.transform, tiezhi.Key, tiezhi.Value);
            // The key is split into its hundreds and its last two digits: key 1203 becomes
            // GetInfo(12, 3).
            CookieInfo cookieInfo = CookieInfo.GetInfo(tiezhi.Key / 100, tiezhi.Key % 100);
            labTieZhiName.text = cookieInfo.GetName();
            labTieZhiColor.text = StrInfo.GetFormatVal(colorName[(int)cookieInfo.color]);
            labTieZhiLv.text = StrInfo.Format("当前总数：{0}", roleCookie.dt.ToString());
            // The break right after Remove matters, because advancing a Dictionary enumerator
            // after the dictionary changes throws InvalidOperationException.
            box.cookies.Remove(tiezhi.Key);
            labCntInRedTip.text = box.cookies.Count.ToString();
            break;
        }
    }

    /// <summary>
    /// Lays out up to 8 items in one or two centred rows. For 3 items idx 0..2 gives x -240, 0,
    /// 240. For 7 items the top row of three sits at y 90, and the bottom four are 180 apart at x
    /// -270, -90, 90, 270. Any other total puts items at the origin.
    /// </summary>
    Vector3 GetListItemPos(int idx, int total) {

        if (total == 1)
        {
            return Vector3.zero;
        }

        if (total == 2) {
            return new Vector3(-120+240* idx,0);
        }

        if (total == 3) {
            return new Vector3(-240+240* idx, 0);
        }

        if (total == 4)
        {
            return new Vector3(-120 + 240 * (idx % 2), 120 - 240 * (idx / 2));
        }

        if (total == 5) {
            if (idx < 2)
            {
                return new Vector3(-120 + 240 * (idx), 120);
            }
            else {
                return new Vector3(-240 + 240 * (idx - 2), -120);
            }
        }

        if (total == 6)
        {
            return new Vector3(-240 + 240 * (idx % 3), 120 - 240 * (idx / 3));
        }

        if (total == 7)
        {
            if (idx < 3)
            {
                return new Vector3(-240 + 240 * (idx), 90);
            }
            else
            {
                return new Vector3(-270 + 180 * (idx - 3), -90);
            }
        }

        if (total == 8)
        {
            return new Vector3(-270 + 180 * (idx % 4), 90 - 180 * (idx / 4));
        }

        return Vector3.zero;
    }

    void ShowList()
    {
        // Indexed by the child count, so totals of 7 and 8 shrink items to 0.8 and smaller totals
        // keep full size.
        Vector3[] listItemScale = new Vector3[] { Vector3.one, Vector3.one, Vector3.one, Vector3.one, Vector3.one, Vector3.one, Vector3.one, new Vector3(0.8f, 0.8f, 0.8f), new Vector3(0.8f, 0.8f, 0.8f) };
        ((Transform)labCntInRedTip.transform.parent).gameObject.SetActive(false);
        listItem.gameObject.SetActive(true);
        
        for (int i = 0; i < listItem.transform.childCount; i++)
        {
            Transform child = listItem.transform.GetChild(i);
            child.localScale = listItemScale[listItem.transform.childCount];
            child.localPosition= GetListItemPos(i, listItem.transform.childCount);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void InitDlg(JsonData json)
    {
        if (json == null) return;
        box = new BoxContent();
        // The "param" value is itself a JSON string, so it is parsed a second time before the box
        // is filled.
        box.FromJsonData(JsonMapper.ToObject((string)json["param"]));
    }

    public static void Show(BoxContent boxAward) {
        GameObject _eft = DlgUtil.ShowDlg("Dlg/DlgBoxAward");
        _eft.GetComponent<DlgBoxAward>().box = boxAward;
    }
        
}
