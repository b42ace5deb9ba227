/*
 * Shows the pet hatching in one egg slot and offers the actions for that slot. Show or InitDlg
 * sets myPos before Start. Refresh re-reads the egg from the role's egg manager and fills the
 * pet's stats, sprite and skills. RefreshTimeRemain runs every second and switches the buttons
 * between the hatching state and the ready state. A "PetEgg" event re-runs Refresh. Each action
 * sends its command to the server with myPos. Claiming the pet and confirmed release close the
 * dialog at once.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgEgg : MonitorBase {
    public UIButton btnBack;
    public UIButton btnSpeedUp;
    public UIButton btnChangeSex;
    public UILabel labTime;
    public UIButton btnGetPet;
    public UIButton btnRemove;
    public UILabel labName;
    public UILabel labLv;
    public UISprite sprPet;
    public UISprite sprShiny,sprBind,sprSex;
    public UILabel[] labPv;
    public UILabel labTx,labGx;
    public UIButton btnTx,btnGx;
    public UITexture tex6D;
    public PetSkills petSkills;
    private PetEgg myEgg;
    private int myPos;
	
	void Start () {
        btnBack.onClick.Add(new EventDelegate(() => { Destroy(gameObject);}));
        btnSpeedUp.onClick.Add(new EventDelegate(OnBtnSpeedUp));
        btnChangeSex.onClick.Add(new EventDelegate(OnBtnChangeSex));
        btnGetPet.onClick.Add(new EventDelegate(OnBtnGetPet));
        btnRemove.onClick.Add(new EventDelegate(OnBtnRemove));
        btnGx.onClick.Add(new EventDelegate(OnTapXg));
        btnTx.onClick.Add(new EventDelegate(OnTapTx));
        Refresh();
        InvokeRepeating("RefreshTimeRemain", 1, 1);
        MonitorEvent("PetEgg");
    }

    void OnTapXg(){
        // Reads the egg held from the last Refresh, so it reflects the last known data.
        NatureInfo info = NatureInfo.GetInfo(myEgg.child.xg);
        DlgTips.Show(info.GetName(), info.GetDesc());
    }
    void OnTapTx(){
        DlgTips.Show(myEgg.child.SpecAttrName, SpecAttrInfo.GetInfo(myEgg.child.tx).GetDesc());
    }

    void OnPetEgg(){
        Refresh();
    }

    void OnBtnSpeedUp(){
        // The speed-up dialog calls OnTapSpdUpItem back with the chosen item id only when the
        // player owns that item.
        DlgEggSpeedUp.Show(OnTapSpdUpItem);
    }

    void OnTapSpdUpItem(int itemId){
        JsonData jItem = new JsonData();
        jItem["item"] = itemId;
        jItem["pos"] = myPos;
        WorldProxy.instance.SendDataToServer("SpeedUpEgg", jItem);
    }

    void OnBtnChangeSex()
    {
        // pet.sex indexes this array, and 1 - sex swaps index 0 and 1 for the confirmation text.
        string[] nameSex = { "雌性", "雄性", "无性别" };
        DlgConfirm.Show(
            StrInfo.Format(
                "确定要消耗一个{0}调整孵化中的精灵的性别？\n{1} 变为 {2}",
                ItemInfo.GetInfo(ConstVal.GetVal("ItemChgEggSex", 550054)).GetName(),
                StrInfo.GetVal(nameSex[myEgg.child.sex]),
                StrInfo.GetVal(nameSex[1-myEgg.child.sex])
                ),
            OnConfirmChangeSex);
    }
    void OnConfirmChangeSex(object p){
        // The item count is checked again at confirm time, with the item id read from ConstVal and
        // a default when no value is configured.
        if (WorldProxy.instance.mainRole.itemMgr.GetItemCount(ConstVal.GetVal("ItemChgEggSex", 550054))>0)
        {
            WorldProxy.instance.SendDataToServer("ChangeEggSex", "pos", myPos);
        }else{
            DlgMsg.Show(StrInfo.Format("没有道具{0}", ItemInfo.GetInfo(ConstVal.GetVal("ItemChgEggSex", 550054)).GetName() ));
        }
    }

    void OnBtnGetPet()
    {
        WorldProxy.instance.SendDataToServer("GetPetInEgg", "pos", myPos);
        Destroy(gameObject);
    }

    void OnBtnRemove()
    {
        DlgConfirm.Show("确定要直接放生这只精灵吗？", OnConfirmRemovePetInEgg);
    }

    void OnConfirmRemovePetInEgg(object param, int resp)
    {
        // Only response 0 sends the release; any other response leaves everything unchanged.
        if (resp == 0)
        {
            WorldProxy.instance.SendDataToServer("RemovePetInEgg", "pos", myPos);
            Destroy(gameObject);
        }
    }

    void Refresh(){
        // The egg is read again on every call, so after a server update the dialog shows current
        // data.
        myEgg = DaldeDor.WorldProxy.instance.mainRole.eggMgr.GetEggAtPos(myPos);
        tex6D.SetPolygon(myEgg.child.Get6D(1));
        petSkills.SetPet(myEgg.child, null, 0, false, false, false);
        PetData pet = myEgg.child;

        labName.text = pet.GetName();
        labLv.text = pet.lv.ToString();

        sprSex.spriteName = PetDetail.petSexSprite[pet.sex];
        sprSex.MakePixelPerfect();
        // This first value is replaced on the next RefreshTimeRemain, which runs at the end of
        // Refresh.
        btnChangeSex.gameObject.SetActive(myEgg.child.info.non_sex == 0);

        sprPet.GetComponent<PetAniOnUI>().SetPet(pet, 200);
        
        sprShiny.gameObject.SetActive(pet.sg > 0);
        sprBind.gameObject.SetActive(pet.bind > 0);
        
        // Assumes both labPv and pet.pv hold at least six entries.
        for (int i = 0; i < 6; ++i)
            labPv[i].text = pet.pv[i].ToString();

        // The NGUI colour tag colours the trait yellow when txIdx is 2, and black otherwise.
        labTx.text = (pet.txIdx == 2 ? "[ffff00]" : "[000000]")+SpecAttrInfo.GetInfo(pet.tx).GetName();
        labGx.text = NatureInfo.GetInfo(pet.xg).GetName();
        RefreshTimeRemain();
    }

    void RefreshTimeRemain()
    {
        // dt is compared with server time, so the remaining time doesn't depend on the device
        // clock.
        if (Timer.SvrTimestampNow() < myEgg.dt)
        {
            labTime.text = StrInfo.Format("剩余孵化时间：{0}", Timer.Seconds2String(myEgg.dt - Timer.SvrTimestampNow()));
            // The sex change is only offered in slots below 100. Species with non_sex above 0 then
            // lose the button, and speed-up is centred at x 0.
            btnChangeSex.gameObject.SetActive(myPos<100);
            btnSpeedUp.gameObject.SetActive(true);
            btnGetPet.gameObject.SetActive(false);
            btnRemove.gameObject.SetActive(false);
            if(myEgg.child.info.non_sex>0)
            {
                btnChangeSex.gameObject.SetActive(false);
                btnSpeedUp.transform.localPosition = new Vector3(0, btnSpeedUp.transform.localPosition.y);
            }
        }
        else
        {
            // Nothing later reactivates the timer label, so it stays hidden once the egg is ready.
            labTime.gameObject.SetActive(false);
            btnChangeSex.gameObject.SetActive(false);
            btnSpeedUp.gameObject.SetActive(false);
            btnGetPet.gameObject.SetActive(true);
            btnRemove.gameObject.SetActive(true);
        }
    }
	void Update () {
        
    }

    private void InitDlg(JsonData jsonParam)
    {
        // The slot number arrives as a string under "param".
        myPos = System.Convert.ToInt32((string)jsonParam["param"]);
    }

    public static void Show(int pos){
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgEgg");
        DlgEgg egg = go.GetComponent<DlgEgg>();
        egg.myPos = pos;
    }
}
