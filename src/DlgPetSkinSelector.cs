/*
 * Lets the player choose a skin for the one pet given to Show, which stores the pet id and the
 * callback before Start draws the first skin. The arrows cycle through that pet's skins. An owned
 * skin shows OK, which passes its id to the callback. An unowned skin shows its price, its fame
 * requirement and an unlock button, which asks the server. A PetSkinData event redraws the view.
 * OK and btnOriSel call the callback and then close the dialog, while Back closes it without
 * calling the callback.
 */
using UnityEngine;
using DaldeDor;

public class DlgPetSkinSelector : MonitorBase {

    public UIButton btnBuy;

    public UILabel labPrice;
    public UILabel labName;
    public UILabel labFame;

    public UIButton btnBack;

    public UIButton btnLeft;
    public UIButton btnRight;

    public PetInUI piu;

    public UIButton btnFace;

    public UIButton btnOK;
    public UIButton btnOriSel;

    private System.Collections.Generic.List<PetSkinInfo> listSkin;
    int curPetId = 0;
    int curSkinIdx = 0;
    // Use this for initialization
    void Start () {
        btnBack.onClick.Add(new EventDelegate(delegate ()
        {
            GameObject.Destroy(gameObject);
        }));

        btnBuy.onClick.Add(new EventDelegate(this.OnBtnUnlock));

        btnLeft.onClick.Add(new EventDelegate(this.OnBtnLeft));
        btnRight.onClick.Add(new EventDelegate(this.OnBtnRight));

        btnFace.onClick.Add(new EventDelegate(this.OnBtnFace));

        labName.text = string.Empty;
        labPrice.text = string.Empty;
        labFame.text = string.Empty;

        MonitorEvent("PetSkinData");

        // Relies on Show having set curPetId, and on that id being a key in dictSkins.
        RefreshCurSkin();

        btnOK.onClick.Add(new EventDelegate(this.OnBtnOK));
        btnOriSel.onClick.Add(new EventDelegate(this.OnBtnSkin0Sel));
    }

    void OnBtnOK()
    {
        // OK is only visible for owned skins, so the id reported here is always one the player
        // has.
        callbackFunc(listSkin[curSkinIdx].id);
        GameObject.Destroy(gameObject);
    }
    void OnBtnSkin0Sel()
    {
        // Reports 0 rather than any skin id.
        callbackFunc(0);
        GameObject.Destroy(gameObject);
    }

    
    void RefreshCurSkin()
    {
        listSkin = PetSkinInfo.dictSkins[curPetId];
        // Keeps the index when it is valid for this pet's list and otherwise falls back to the
        // first skin.
        if (curSkinIdx >= listSkin.Count)
            curSkinIdx = 0;
        PetSkinInfo skinInfo = listSkin[curSkinIdx];

        piu.SetSpriteRes(skinInfo.res);

        if (skinInfo.scale > 0)
        {
            piu.transform.localScale = new Vector3(skinInfo.scale / 100f, skinInfo.scale / 100f, skinInfo.scale / 100f);
        }
        else
        {
            piu.transform.localScale = Vector3.one;
        }

        labName.text = skinInfo.GetName();

        //声望要求在总声望（目前等于友情点声望）小于要求声望时显示为红色，大于为绿色
        if (null == WorldProxy.instance.mainRole.petSkinMgr.FindById(skinInfo.id))
        {
            // Hiding OK for a locked skin means it cannot be confirmed until an unlock arrives and
            // the refresh shows OK again.
            btnOK.gameObject.SetActive(false);
            btnBuy.gameObject.SetActive(true);
            //价格显示
            labPrice.text = StrInfo.Format("友情点:{0}", skinInfo.price);
            //声望
            //声望要求的显示
            if (skinInfo.fame > 0)
            {
                int curStat = 0;
                //单位精灵的友情点声望为50002
                Fame fame = WorldProxy.instance.mainRole.fameMgr.FindById(50002);
                if (fame != null)
                {
                    curStat = fame.GetState();
                }
                // Reduced modulo 8 to index fameStateName, so 9 becomes 1. The reduced value is
                // written back into skinInfo.
                skinInfo.fame %= 8;
                labFame.text = StrInfo.Format("{0}声望 {1}{2}", FameInfo.GetInfo(50002).GetName(),
                    curStat >= skinInfo.fame ? "[00ff00]" : "[ff0000]", FameInfo.fameStateName[skinInfo.fame]);

            }
            else
            {
                labFame.text = string.Empty;
            }


        }
        else
        {
            btnBuy.gameObject.SetActive(false);
            labPrice.text = string.Empty;
            labFame.text = string.Empty;
            btnOK.gameObject.SetActive(true);
        }
    }

    void OnPetSkinData(WorldEvent one)
    {
        RefreshCurSkin();
    }

    void OnBtnFace()
    {
        piu.OnTap();
    }

    void OnBtnUnlock()
    {
        WorldProxy.instance.SendDataToServer("UnlockPetSkin", "skin", listSkin[curSkinIdx].id);
    }

    void OnBtnLeft()
    {
        if (listSkin == null || listSkin.Count <= 0)
            return;
        curSkinIdx--;
        if (curSkinIdx < 0)
        {
            curSkinIdx = listSkin.Count - 1;
        }
        RefreshCurSkin();
    }

    void OnBtnRight()
    {
        if (listSkin == null || listSkin.Count <= 0)
            return;
        curSkinIdx++;
        if (curSkinIdx >= listSkin.Count)
        {
            curSkinIdx = 0;
        }
        RefreshCurSkin();
    }

    // Update is called once per frame
    void Update () {
	
	}

    /// <summary>
    /// Assigned only by Show. OK and btnOriSel call it directly, so the dialog is meant to be
    /// opened through Show.
    /// </summary>
    DaldeDor.DelegateIntParam callbackFunc;
    public static void Show(int petId, DaldeDor.DelegateIntParam OnSel)
    {
        GameObject obj = DlgUtil.ShowDlg("Dlg/DlgPetSkinSelector", true);
        obj.GetComponent<DlgPetSkinSelector>().curPetId = petId;
        obj.GetComponent<DlgPetSkinSelector>().callbackFunc = OnSel;
    }
}
