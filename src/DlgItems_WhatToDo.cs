/*
 * Shows a pop-up of action buttons for the item dialog's current item, or a yes/no prompt about an
 * item a pet already holds, and reports the choice by name. Both Show methods first hide every
 * pooled button, then fill and enable buttons from index 0, giving each a label and a button name.
 * OnTapBtn reads that name from the tapped button and passes it to the stored callback. The panel
 * keeps the parent dialog and the callback until the next Show.
 */
using UnityEngine;
using DaldeDor;

public class DlgItems_WhatToDo : MonoBehaviour
{
    public GameObject goContainer;
    public UIButton[] btns;
    public UILabel labWhat;
    
    DlgItems dlgItems;
    DaldeDor.DelegateStrParam callbackFunc = null;

	// Use this for initialization
	void Start()
    {
        this.goContainer.SetActive(false);

        foreach (UIButton btn in this.btns)
        {
            btn.onClick.Add(new EventDelegate(OnTapBtn));
        }
	}

    /// <summary>
    /// The panel is hidden before the callback runs, so a callback that opens the panel again
    /// leaves it visible.
    /// </summary>
    void OnTapBtn()
    {
        string whatto = UIButton.current.name;
        DaldeDor.DelegateStrParam callback = this.callbackFunc;

        this.Hide();

        if (callback != null)
        {
            callback(whatto);
        }
    }

    void Hide()
    {
        this.goContainer.SetActive(false);
    }

	// Update is called once per frame
	void Update()
    {
	}

    public void ShowConfirmSetPetItem(DlgItems dlg, DaldeDor.DelegateStrParam callback)
    {
        this.dlgItems = dlg;
        this.callbackFunc = callback;
                       
        goContainer.SetActive(true);

        // Needs the parent's curPet to be set; the text names the pet and the item it holds.
        labWhat.text = string.Format(StrInfo.GetFormatVal("dlgitems_petalreadyheld"), dlgItems.curPet.GetName(), dlgItems.curPet.itemName);
        for (int i = 0; i < this.btns.Length; ++i)
        {
            this.btns[i].gameObject.SetActive(false);
        }

        // Yes and No always take the first two slots.
        int ibtn = 0;
        this.btns[ibtn].GetComponentInChildren<UILabel>().text = StrInfo.GetVal("是");
        this.btns[ibtn].name = "YesSetPetItem";
        this.btns[ibtn].gameObject.SetActive(true);
        ibtn++;

        this.btns[ibtn].GetComponentInChildren<UILabel>().text = StrInfo.GetVal("否");
        this.btns[ibtn].name = "NoSetPetItem";
        this.btns[ibtn].gameObject.SetActive(true);
        ibtn++;
    }

    /// <summary>
    /// Only the View mode fills buttons; in any other mode the panel opens with every button hidden
    /// and the label unchanged.
    /// </summary>
    public void ShowWhatToDo(DlgItems dlgParent, DaldeDor.DelegateStrParam callback)
    {
        this.callbackFunc = callback;

        this.dlgItems = dlgParent;

        goContainer.SetActive(true);

        for (int i = 0; i < this.btns.Length; ++i)
        {
            this.btns[i].gameObject.SetActive(false);
        }

        // 玩家身上的道具
        if (this.dlgItems.showForWhat == DlgItems.ShowForWhat.View)
        {
            // ibtn counts the enabled buttons. btns must have enough slots for every button an
            // item qualifies for plus Cancel, or the indexing throws.
            int ibtn = 0;
            // 可以使用的道具
            if (this.dlgItems.curItem.info.u_m > 0)
            {
                this.btns[ibtn].GetComponentInChildren<UILabel>().text = StrInfo.GetVal("使用");
                this.btns[ibtn].name = "Use";
                this.btns[ibtn].gameObject.SetActive(true);
                ibtn++;

                // 全部打开宝箱
                if (this.dlgItems.curItem.cnt > 1 && this.dlgItems.curItem.info.u_m / 10 == 1)
                {
                    this.btns[ibtn].GetComponentInChildren<UILabel>().text = StrInfo.GetVal("全部打开");
                    this.btns[ibtn].name = "UseAll";
                    this.btns[ibtn].gameObject.SetActive(true);
                    ibtn++;
                }
            }
            
            // 技能书
            if (this.dlgItems.curItem.info.IsSkillBook())
            {
                this.btns[ibtn].GetComponentInChildren<UILabel>().text = StrInfo.GetVal("使用");
                this.btns[ibtn].name = "Learn";
                this.btns[ibtn].gameObject.SetActive(true);
                ibtn++;
            }

            // 宠物装备
            if (this.dlgItems.curItem.info.equip > 0)
            {
                this.btns[ibtn].GetComponentInChildren<UILabel>().text = StrInfo.GetVal("携带");
                this.btns[ibtn].name = "Held";
                this.btns[ibtn].gameObject.SetActive(true);
                ibtn++;
            }

            // 坐骑
            if (this.dlgItems.curItem.info.IsRide())
            {
                // The label toggles on whether the role's current ride id equals this item's id.
                this.btns[ibtn].GetComponentInChildren<UILabel>().text = StrInfo.GetVal(WorldProxy.instance.mainRole.move.ride == this.dlgItems.curItem.info.id ? "取消骑乘" : "骑乘");
                this.btns[ibtn].name = "Ride";
                this.btns[ibtn].gameObject.SetActive(true);
                ibtn++;
            }

            // Shortcut handling applies when u_m's units digit is 2 or the item is a ride, except
            // for item id 231015. For example, u_m 12 qualifies and 13 does not.
            if (this.dlgItems.curItem.info.u_m % 10 == 2 || this.dlgItems.curItem.info.IsRide())
            {
                if (dlgItems.curItem.id != 231015)
                {
                    this.btns[ibtn].GetComponentInChildren<UILabel>().text = StrInfo.GetVal(WorldProxy.instance.mainRole.HasShortcut(this.dlgItems.curItem.info.id) ? "移出快捷栏" : "加入快捷栏");
                    this.btns[ibtn].name = "shortcut";
                    this.btns[ibtn].gameObject.SetActive(true);
                    ibtn++;
                }
            }

            this.btns[ibtn].GetComponentInChildren<UILabel>().text = StrInfo.GetVal("取消");
            this.btns[ibtn].name = "Cancel";
            this.btns[ibtn].gameObject.SetActive(true);
            ibtn++;

            // Cancel is always added, so an ibtn of 1 means no other action applied.
            if (ibtn <= 1)
            {
                //没有可操作的东西
                this.labWhat.text = StrInfo.GetVal("dlgitems_nothingtodo");
                return;
            }
            else if (this.dlgItems.curPet == null || this.dlgItems.curItem.info.IsRide())
            {
                this.labWhat.text = string.Format(StrInfo.GetFormatVal("dlgitems_whattodo1"), this.dlgItems.curItem.info.GetName());
            }
            else
            {
                this.labWhat.text = string.Format(StrInfo.GetFormatVal("dlgitems_whattodo"), this.dlgItems.curItem.info.GetName(), this.dlgItems.curPet.GetName());
            }
        }
    }

}
