/*
 * Offers a fixed row of speed-up items and returns the chosen one to the caller. Start fills each
 * slot i with item 550051 + i, along with its name, count and icon, and names both of the slot's
 * buttons after that id. The handlers read the id back from UIButton.current. Tapping an owned
 * item calls the callback that Show stored, then closes; tapping an item the player lacks only
 * shows a message.
 */
using UnityEngine;
using DaldeDor;

public class DlgEggSpeedUp : MonoBehaviour {
    public UIButton btnClose;
    public UIButton[] btnItem;
    public UILabel[] labItemName;
    public UILabel[] labItemCnt;
    public UISprite[] sprItem;
    public UIButton[] btnItemInfo;
    DelegateIntParam callback;
	// Use this for initialization
	void Start () {
        btnClose.onClick.Add(new EventDelegate(()=>{
            Destroy(gameObject);
        }));
        // labItemName, labItemCnt, sprItem and btnItemInfo must each be at least as long as
        // btnItem.
        for(int i=0;i<btnItem.Length;++i){
            // Slot 0 is 550051, slot 1 is 550052, and so on.
            int itemId = 550051 + i;
            btnItem[i].gameObject.name = itemId.ToString();
            btnItem[i].onClick.Add(new EventDelegate(OnTapItem));
            labItemName[i].text = ItemInfo.GetInfo(itemId).GetName();
            int n = DaldeDor.WorldProxy.instance.mainRole.itemMgr.GetItemCount(itemId);
            // A zero count gets the NGUI red colour tag.
            if(n>0)
                labItemCnt[i].text = "x" + n;
            else
                labItemCnt[i].text = "[ff0000]x"+n;
            sprItem[i].spriteName = ItemInfo.GetInfo(itemId).icon;
            if(ItemInfo.GetInfo(itemId).atlas>0)
                sprItem[i].atlas = ResMgr.atlasItem1;
            btnItemInfo[i].gameObject.name = itemId.ToString();
            btnItemInfo[i].onClick.Add(new EventDelegate(OnItemInfo));
        }
	}

    void OnItemInfo(){
        int itemId = System.Convert.ToInt32(UIButton.current.name);
        DlgTips.Show(ItemInfo.GetInfo(itemId).GetName(), ItemInfo.GetInfo(itemId).GetDesc());
    }

    void OnTapItem(){
        int itemId = System.Convert.ToInt32(UIButton.current.name);
        // The count is checked again at tap time, so the callback only ever gets an item the
        // player holds.
        if(WorldProxy.instance.mainRole.itemMgr.GetItemCount(itemId)>0)
        {
            callback(itemId);
            Destroy(this.gameObject);
        }else{
            DlgMsg.Show(StrInfo.Format("没有{0}", ItemInfo.GetInfo(itemId).GetName() ));
        }
    }
	// Update is called once per frame
	void Update () {
	
	}

    public static void Show(DelegateIntParam func){
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgEggSpeedUp");
        DlgEggSpeedUp dlg = go.GetComponent<DlgEggSpeedUp>();
        dlg.callback = func;
    }
}
