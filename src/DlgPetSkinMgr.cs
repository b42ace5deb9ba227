/*
 * Browses pet skins. A coroutine builds a grid with one icon per pet id in PetSkinInfo.dictSkins,
 * tapping an icon selects that pet, and the arrows cycle through its skins. RefreshCurSkin shows
 * the selected skin's sprite, scale and name. For a skin the player doesn't own, it also shows the
 * price, the fame requirement and the unlock button. Unlocking only sends a request to the server.
 * A later PetSkinData event runs RefreshCurSkin again, which then sees the skin as owned.
 */
using UnityEngine;
using System.Collections;
using DaldeDor;
using System.Collections.Generic;

public class DlgPetSkinMgr : MonitorBase {

    public UIButton btnBuy;

    public UILabel labPrice;
    public UILabel labName;
    public UILabel labFame;

    public UIScrollView list;

    public UIButton btnBack;

    public UIButton btnLeft;
    public UIButton btnRight;

    public PetInUI piu;

    public UIButton btnFace;

    /// <summary>
    /// 0 means no pet has been chosen yet. The first key RefreshList enumerates becomes the current
    /// pet.
    /// </summary>
    int curPetId = 0;
    int curSkinIdx = 0;
    private List<PetSkinInfo> listSkin;
    // Use this for initialization
    void Start () {
        btnBack.onClick.Add(new EventDelegate(delegate()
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

        StartCoroutine(RefreshList());

        MonitorEvent("PetSkinData");
    }

    /// <summary>
    /// Redraws the current skin, for example after an unlock changes which skins are owned.
    /// </summary>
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

    void OnConfirmUnlock(System.Object obj)
    {
        WorldProxy.instance.SendDataToServer("UnlockPetSkin", "skin", listSkin[curSkinIdx].id);
    }

    void OnBtnLeft()
    {
        // listSkin is null until RefreshCurSkin has run for some pet, so the arrows do nothing
        // before that.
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

    /// <summary>
    /// Waits one frame after loading the prefab, then adds one icon per frame. Icons are laid out
    /// 12 per row and centred: x = 56*(col-5.5), so column 0 is at -308 and column 11 at 308; y =
    /// (6-row)*56, so row 0 is at 336. Each icon is named by its pet id for OnTapIcon.
    /// </summary>
    IEnumerator RefreshList()
    {
        GameObject prefab = Resources.Load("Dlg/prefab/PetIconInSkinList") as GameObject;
        yield return null;
        int cntPerLine = 12;
        int maxLine = 13;
        int row = 0;
        int col = 0;
        foreach(var kv in PetSkinInfo.dictSkins)
        {
            GameObject goIcon = MonoBehaviour.Instantiate(prefab, list.transform) as GameObject;
            goIcon.name = kv.Key.ToString();
            goIcon.transform.localScale = Vector3.one;
            //居中，所以分+- ((cntPerLine - 1) / 2)
            goIcon.transform.localPosition = new Vector3(56 * (col - (cntPerLine - 1) / 2.0f), (((maxLine - 1) / 2.0f) - row) * 56, 0);
            PetDetail.SetPetIcon(PetInfo.GetInfo(kv.Key, 0), goIcon.GetComponentInChildren<UISprite>(), 80);
            goIcon.GetComponent<UIButton>().onClick.Add(new EventDelegate(this.OnTapIcon));

            col++;
            if (col >= cntPerLine)
            {
                col = 0;
                row++;
            }

            if (curPetId == 0)
            {
                curPetId = kv.Key;
                RefreshCurSkin();
            }

            yield return null;
        }
    }

    void RefreshCurSkin()
    {
        // curPetId must be a key in dictSkins. A skin index that is out of range for the new pet
        // falls back to 0.
        listSkin = PetSkinInfo.dictSkins[curPetId];
        if (curSkinIdx >= listSkin.Count)
            curSkinIdx = 0;
        PetSkinInfo skinInfo = listSkin[curSkinIdx];

        if (skinInfo.scale > 0)
        {
            // scale is a percentage: 150 becomes 1.5 on each axis. A value of 0 or less means the
            // default scale.
            piu.transform.localScale = new Vector3(skinInfo.scale / 100f, skinInfo.scale / 100f, skinInfo.scale / 100f);
        }
        else
        {
            piu.transform.localScale = Vector3.one;
        }
        piu.SetSpriteRes(skinInfo.res);

        labName.text = skinInfo.GetName();

        //声望要求在总声望（目前等于友情点声望）小于要求声望时显示为红色，大于为绿色
        if (null == WorldProxy.instance.mainRole.petSkinMgr.FindById(skinInfo.id))
        {
            // No owned record for this skin id means it is still locked, so the buy button and the
            // price are shown.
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
                // The requirement is reduced modulo 8 before it is used as an index into
                // fameStateName, so 10 becomes 2. The reduced value is stored back into skinInfo.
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
        }
    }

    void OnTapIcon()
    {
        // The icon's name is the pet id that RefreshList gave it.
        int id = System.Convert.ToInt32(UIButton.current.name);
        curPetId = id;
        curSkinIdx = 0;
        RefreshCurSkin();
    }

    // Update is called once per frame
    void Update () {
	
	}

    void InitDlg(LitJson.JsonData json)
    {
        
    }
}
