/*
 * Lets the player choose an egg item to hatch in slot myPos, which defaults to 100. Start first
 * checks the slot: if it already holds an egg, this dialog closes and DlgEgg opens instead. The
 * select button opens an item picker limited by TestEgg, and a positive choice is stored and
 * shown. Hatch sends "HatchEgg" with the slot and the item, then closes.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgEggSelect : MonoBehaviour {
    
    public UILabel labTitle;
    public UILabel labTime;
    public UIButton btnSelect;
    public UIButton btnHatch;
    public UIButton btnClose;
    private int myEggItem;
    private int myPos = 100;
	void Start () {
        btnClose.onClick.Add(new EventDelegate( ()=>{
            Destroy(this.gameObject);
        }));
        btnSelect.onClick.Add(new EventDelegate(OnBtnSel));
        btnHatch.onClick.Add(new EventDelegate(OnBtnHatch));
        // This runs in Start, so a slot given through InitDlg is already applied.
        PetEgg eggNow = WorldProxy.instance.mainRole.eggMgr.GetEggAtPos(myPos);
        if(eggNow!=null){
            Destroy(gameObject);
            DlgEgg.Show(myPos);
        }else
            Refresh();
	}

    void OnBtnSel(){
        DlgItems.ShowForSelect(OnSelEgg, TestEgg, 4);
    }

    void OnSelEgg(int itemId)
    {
        // A zero or negative id from the picker leaves the previous choice in place.
        if(itemId>0){
            myEggItem = itemId;
            Refresh();
        }
    }

    bool TestEgg(int itemId){
        // Only items whose sub category is the egg category string pass the filter.
        return ItemInfo.GetInfo(itemId).sub == "精灵蛋";
    }

    void OnBtnHatch()
    {
        JsonData jData = new JsonData();
        jData["pos"] = myPos;
        jData["item"] = myEggItem;
        WorldProxy.instance.SendDataToServer("HatchEgg", jData);
        Destroy(gameObject);
    }

    void Refresh(){
        // While no egg is chosen, only the prompt and the select button are visible.
        if(myEggItem==0){
            labTime.gameObject.SetActive(false);
            btnHatch.gameObject.SetActive(false);
            labTitle.text = StrInfo.GetVal("请选择要孵化的蛋");
        }else{
            labTitle.text = ItemInfo.GetInfo(myEggItem).GetName();
            btnSelect.gameObject.SetActive(false);
            btnHatch.gameObject.SetActive(true);
            // The first argument is myEggItem % 100000 / 100 and the second is myEggItem % 100, so
            // 1234567 gives 345 and 67.
            PetInfo pi = PetInfo.GetInfo(myEggItem % 100000 / 100, myEggItem % 100);
            labTime.gameObject.SetActive(true);
            // An item with no matching PetInfo shows a blank time instead of failing.
            if(pi!=null)
                labTime.text = StrInfo.Format("孵化需要：{0}分钟", pi.egg_life);
            else
                labTime.text = string.Empty;
            UISprite spr = labTime.GetComponentInChildren<UISprite>();
            ItemInfo info = ItemInfo.GetInfo(myEggItem);
            spr.spriteName = info.icon;
            // The atlas is switched only for items flagged with atlas above 0; otherwise the
            // prefab's atlas stays.
            if(info.atlas>0){
                spr.atlas = ResMgr.atlasItem1;
            }
        }
       
    }
	void Update () {
	
	}

    private void InitDlg(JsonData json)
    {
        myPos = System.Convert.ToInt32((string)json["param"]);
    }
}
