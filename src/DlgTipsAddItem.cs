/*
 * Toast for gaining or losing an item. Show sets the text once. For gains, a second message
 * follows naming the item and the bag it went to; each stage closes or advances after
 * delaySeconds.
 */
using UnityEngine;
using DaldeDor;

public class DlgTipsAddItem : MonoBehaviour {
    public UILabel labContent;
    public UIButton btnClose;

    float delaySeconds = 2.0f;

	// Use this for initialization
	void Start () {
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
	}

    // Update is called once per frame
    void Update () {
    }


    /// <summary>
    /// Second stage after a gain. If the item has no bag and CurrencyToBag is 0, it closes
    /// immediately. Otherwise it shows the bag text and closes after another delay.
    /// </summary>
    void ShowToBag() {
        if (string.IsNullOrEmpty(myItem.bag) && ConstVal.GetVal("CurrencyToBag",0) == 0) {
            OnBtnClose();
            return;
        }

        labContent.text = string.Format(DlgTalk.ParseTalkContent( StrInfo.GetFormatVal("tips_itemtobag")),
            myItem.GetName(),StrInfo.GetVal(myItem.bag));

        Invoke("OnBtnClose", delaySeconds);
    }

    void OnBtnClose() {
        Object.Destroy(this.gameObject);
    }

    void InitDlg(LitJson.JsonData json) {
        labContent.text = DlgTalk.ParseTalkContent(StrInfo.GetVal((string)json["param"]));
        Invoke("OnBtnClose", delaySeconds);
    }

    ItemInfo myItem;
    /// <summary>
    /// Text keys depend on the sign of delta and on whether the npc id resolves. A count above 1
    /// uses the plain key, otherwise the "1"-suffixed one, so delta 3 gives "tips_additem" with 3
    /// and delta 0 falls to the removal branch.
    /// </summary>
    void SetItem(ItemInfo item, int npc,int delta) {
        myItem = item;
        NpcBaseInfo ni = NpcBaseInfo.GetInfo(npc);
        if (delta > 0) {
            if (ni != null) {
                string key = Mathf.Abs(delta) > 1 ? "tips_additembynpc" : "tips_additembynpc1";
                labContent.text = string.Format(DlgTalk.ParseTalkContent( StrInfo.GetFormatVal(key)), ni.GetName(), item.GetName(), Mathf.Abs(delta));
            }
            else {
                 labContent.text = string.Format(DlgTalk.ParseTalkContent(StrInfo.GetFormatVal(Mathf.Abs(delta) > 1 ? "tips_additem" : "tips_additem1")), item.GetName(),Mathf.Abs(delta));
            }
            Invoke("ShowToBag", delaySeconds);
            // Tries a bag-specific sound first and plays the generic one only if that call returns
            // false.
            if (!ResMgr.PlaySndForCond("地图得到" + item.bag)) {
                ResMgr.PlaySndForCond("地图得到道具");
            }
        }
        else {
            if (ni != null) {
                string key = Mathf.Abs(delta) > 1 ? "tips_removeitembynpc" : "tips_removeitembynpc1";
                labContent.text = string.Format(DlgTalk.ParseTalkContent(StrInfo.GetFormatVal(key)), ni.GetName(), item.GetName(), Mathf.Abs(delta));
            }
            else {
                labContent.text = string.Format(DlgTalk.ParseTalkContent(StrInfo.GetFormatVal(Mathf.Abs(delta) > 1 ? "tips_removeitem" : "tips_removeitem1")), item.GetName(), Mathf.Abs(delta));
            }
            Invoke("OnBtnClose", delaySeconds);
        }
    }

    public static void Show(ItemInfo item,int npc, int delta) {
        GameObject go = DlgUtil.ShowDlg("Dlg/TipsAddItem");
        go.GetComponent<DlgTipsAddItem>().SetItem(item,npc, delta);
    }
}
