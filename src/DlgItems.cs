/*
 * Shows the player's bag as tabbed columns of items, with a detail panel, a pet list and actions
 * that send item use, skill learning, holding and selling requests to the server. The mode in
 * showForWhat is set by the static Show helpers before Start runs, and it decides which panels
 * appear and which taps do anything. Column toggles feed OnColChange, which drives RefreshList.
 * RefreshList filters the item table, reuses or creates row objects in item2go and keeps a current
 * item selected. Tapping a selected item again opens the action menu, whose callback routes
 * through pet selection to the commit methods.
 */
using UnityEngine;
using System.Collections;
using DaldeDor;
using System.Collections.Generic;
using System;
using System.Globalization;
using LitJson;

public class DlgItems : MonitorBase
{
    public UIToggle[] columns;
    /// <summary>
    /// Index i of colName, sprForCol and itemBg belongs to column i; RefreshList matches colName
    /// entries against each item's bag field.
    /// </summary>
    public static string[] colName = new string[] { "回复", "道具", "招式学习器", "树果", "重要物品", "坐骑" };
    public static string[] sprForCol = new string[] { "bag_title_recover", "bag_title_thing", "bag_title_learning", "bag_title_tree", "bag_title_importent", "bag_title_free" };
    static string[] itemBg = new string[] { "bag_btn_recover", "bag_btn_thing", "bag_btn_learning", "bag_btn_tree", "bag_btn_importent", "bag_btn_free" };
    public UIScrollView itemList;
    public UIButton btnBack;
    public UIButton btnFilter;
    public DlgItems_WhatToDo whatToDo;
    public DlgItems_SelPet panelPets;
    public DlgItems_Tips tips;
    DlgItems_CurItemInfo curItemInfo;

    public UISprite sprBgForBag;
    public UISprite sprBgForStore;
    public UILabel labEmpty;
    public UIButton btnSelToAttach;
    public UILabel labFilter;
    Dictionary<ItemData, GameObject> item2go = new Dictionary<ItemData, GameObject>();
    /// <summary>
    /// Flips between 1 and -1 on each sort press; it starts at 1, so the first press sorts
    /// descending.
    /// </summary>
    int sortDesc = 1;
    System.Globalization.CultureInfo pinyin = new System.Globalization.CultureInfo(2052);
    public DaldeDor.DelegateNoParam onDestroyCallback;
    public int curColumn;
    public ItemData curItem;
    public PetData curPet;
    /// <summary>
    /// Dialog mode: 0 is view with pets, 2 is sell, 4 is chat attach and 11 is select with a
    /// visibility test; 3 also changes which panels show.
    /// </summary>
    public int showForWhat;
    public static class ShowForWhat
    {
        public const int View = 0;
    }
    int initTab;
    public delegate bool DelegateIntParamReturnBool(int param);
    /// <summary>
    /// Consulted only in mode 11; items for which it returns false are hidden.
    /// </summary>
    DelegateIntParamReturnBool visibleTest;
    /// <summary>
    /// Receives the chosen item id in modes 4 and 11 when the attach button is pressed.
    /// </summary>
    DelegateIntParam OnSelItemCallback;

    void Start()
    {
        MonitorEvent("PetData");
        MonitorEvent("ItemData");
        MonitorEvent("PetLevelUp");
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnSelToAttach.onClick.Add(new EventDelegate(OnBtnSelToAttach));
        btnFilter.onClick.Add(new EventDelegate(OnBtnFilter));
        foreach (UIToggle t in columns)
        {
            t.onChange.Add(new EventDelegate(OnColChange));
        }

        // Created before the first column switch, because RefreshList calls into it.
        curItemInfo = DlgItems_CurItemInfo.CreateFor(transform, showForWhat); 

        panelPets.gameObject.SetActive(showForWhat == 0);
        // The attach button is shown only in the two picking modes.
        btnSelToAttach.gameObject.SetActive(showForWhat == 4 || showForWhat == 11);
        if (showForWhat == 0)
        {
            panelPets.BuildList(this);
        }
        else if (showForWhat == 2)
        {
            sprBgForBag.gameObject.SetActive(false);
        }
        else if (showForWhat == 3)
        {
            sprBgForBag.gameObject.SetActive(false);
        }
        else if (showForWhat == 4)
        {
            DlgUtil.DeltaPanelDepth(gameObject, 400);
        }

        // Start never calls RefreshList itself. Switching the initial column on reaches
        // OnColChange through the handlers added above, and that builds the first list.
        columns[initTab].value = true;
    }

    void OnPetLevelUp(WorldEvent oneEvent)
    {
        PetData pet = WorldProxy.instance.mainRole.petMgr.Find(oneEvent.GetJsonStr("pet"));
        if (pet != null)
        {
            DlgFighterLevelUp.Show(pet, pet.lv, transform);
        }
    }

    void OnItemData(WorldEvent oneEvent)
    {
        JsonData json = oneEvent.GetJsonData("data");
        ItemData item = new ItemData();
        item.FromJsonData(json);
        // The event carries a fresh ItemData, so matching is by id. A zero count means the stack
        // is gone: the whole list is rebuilt with no selection, and RefreshList then picks the
        // first remaining item.
        if (item.cnt == 0)
        {
            curItem = null;
            RefreshList();
        }
        else if (curItem != null && item.id == curItem.id)
        {
            RefreshCurItem();
        }
        // The currency is refreshed on every item event, whichever item changed.
        curItemInfo.RefreshCurrency(990001);
    }

    void OnPetData(WorldEvent oneEvent)
    {
        panelPets.Refresh();
    }

    public void OnTapPet(PetData pet)
    {
        if (curPet !=pet)
        {
            SetCurPet(pet);
        }
    }

    public void OnTapItem(ItemData item)
    {
        // A first tap only selects. A second tap on the same item acts on it, and only modes 0 and
        // 2 define an action.
        if (curItem != item)
        {
            SetCurItem(item);
        }
        else //已经选中，查看如何处理该道具
        {
            if (showForWhat == 0)
            {
                whatToDo.ShowWhatToDo(this, OnWhatToDoCallback);
            }
            else if (showForWhat == 2)
            {
                DlgHowManyToDo.ShowSell(curItem, OnConfirmSell);
            }
        }
    }

    void OnConfirmSell(int sellCnt)
    {
        JsonData json = new JsonData();
        json["item"] = curItem.id;
        json["cnt"] = sellCnt;
        WorldProxy.instance.SendDataToServer("Sell", json);
    }

    void OnConfirmSetPetItemCallback(string btnName)
    {
        if (btnName == "YesSetPetItem")
        {
            SetPetItem();
        }
        else if (btnName == "NoSetPetItem")
        {
            whatToDo.ShowWhatToDo(this, OnWhatToDoCallback);
        }
    }

    void OnSelPetUseCallback()
    {
        // The last decimal digit of u_m decides targeting. A digit of 1 needs a chosen pet and
        // does nothing without one; 2 is used with or without a pet. For u_m 21, 21 % 10 is 1.
        if (curItem.info.u_m % 10 == 1)
        {
            if (curPet != null)
            {
                UseItemToPet();
            }
        }
        else if (curItem.info.u_m % 10 == 2)
        {
            UseItemToPet();
        }
    }

    void OnForgetSkillReturn(PetData pet, int skIdToForget, int skIdToLearn, System.Object param)
    {
        StartCoroutine(ShowForgetSkillToLearnSkillProgress(skIdToForget));
    }

    IEnumerator ShowForgetSkillToLearnSkillProgress(int skId)
    {
        // With a skill to forget, plays three tips 1.9 s apart and drops the skill from the local
        // pet between the first two. It then re-runs the learn check with that skill gone.
        if (skId > 0)
        {
            tips.Show(StrInfo.GetVal("1-2-3-空"));
            yield return new WaitForSeconds(1.9f);
            PetSkills.RemovePetSkill(curPet, skId);
            tips.Show(string.Format(StrInfo.GetFormatVal("pet_forget_skill"), curPet.GetName(), SkillInfo.GetInfo(skId).GetName()));
            yield return new WaitForSeconds(1.9f);
            tips.Show(StrInfo.GetVal("于是"));
            yield return new WaitForSeconds(1.9f);
            OnSelPetLearnCallback();
        }
    }

    void OnSelPetLearnCallback()
    {
        // Checks in order: the book must suit this pet, the pet must not already know the skill,
        // and a pet with four or more skills must first forget one. Only then is
        // LearnSkillWithItem sent.
        if (SkillBookRule.BeValid(curPet.id, curPet.idex, curItem.info.sk))
        {
            if (curPet.GetSkillIdx(curItem.info.sk) >= 0)
            {
                tips.Show(string.Format(StrInfo.GetFormatVal("dlgitems_alreadylearn"), curPet.GetName(), SkillInfo.GetInfo(curItem.info.sk).GetName()));
            }
            else if (curPet.SkillCount >= 4)
            {
                DlgSelSkillToForget.Show(curPet, curItem.info.sk, OnForgetSkillReturn, null);
            }
            else
            {
                JsonData data = new JsonData();
                data["pet"] = curPet.guid;
                data["item"] = curItem.id;
                data["del"] = 0;
                WorldProxy.instance.SendDataToServer("LearnSkillWithItem", data);
                tips.Show(string.Format(StrInfo.GetFormatVal("dlgitems_learnskillres"), curPet.GetName(), curItem.info.GetName()));
            }
        }
        else
        {
            tips.Show(string.Format(StrInfo.GetFormatVal("dlgitems_cannotlearn"), curPet.GetName(), SkillInfo.GetInfo(curItem.info.sk).GetName()));
        }
    }

    void OnSelPetHeldCallback()
    {
        // A pet already holding something gets a replace prompt; a No answer returns to the action
        // menu.
        if (curPet.item > 0) //替换已有装备
        {
            whatToDo.ShowConfirmSetPetItem(this, OnConfirmSetPetItemCallback);
        }
        else
        {
            SetPetItem();
        }
    }

    void OnSetRide()
    {
        RoleProxy mainRole = WorldProxy.instance.mainRole;
        if (ItemInfo.GetInfo(curItem.id).IsRide())
        {
            MainRoleCtrl.SetRide(curItem.id);
        }
    }

    void OnSetShortcut()
    {
        RoleProxy mainRole = WorldProxy.instance.mainRole;
        if (mainRole.HasShortcut(curItem.id))
        {
            mainRole.RemoveShortcut(curItem.id);
        }
        else
        {
            int exShortcut = mainRole.propMgr.GetPropInt("exShortcut");
            // Slots are 5 plus exShortcut. With exShortcut at 0 the sixth slot costs 100000; with
            // 2 the eighth costs 300000.
            if (mainRole.ShortcutCount() >= 5 + exShortcut)
            {
                DlgConfirm.Show(StrInfo.Format("快捷栏已满，是否花费{0}零花钱解锁第{1}个快捷栏", 100000 * (1 + exShortcut), 6 + exShortcut), OnConfirmExtendShortcut);
            }
            else
            {
                mainRole.AddShortcut(curItem.id);
            }
        }
    }

    void OnConfirmExtendShortcut(object param, int resp)
    {
        // Response 0 is taken as confirmation. The request carries the current exShortcut count,
        // not the new one.
        if (resp == 0)
        {
            WorldProxy.instance.SendDataToServer("ExtendShortcut", "exShortcut", WorldProxy.instance.mainRole.propMgr.GetPropInt("exShortcut"));
        }
    }

    /// <summary>
    /// Acts only in mode 0. Without a current pet, Learn, Held and pet-targeted Use first open pet
    /// selection with the matching callback; with a pet, the same callbacks run at once. UseAll
    /// sends the whole stack count.
    /// </summary>
    void OnWhatToDoCallback(string btnName)
    {
        if (showForWhat == 0)
        {
            if (curPet == null)
            {
                if (btnName == "Learn")
                {
                    panelPets.ShowForSelPet(StrInfo.GetFormatVal("dlgitems_whotolearn"), OnSelPetLearnCallback);
                }
                else if (btnName == "Use")
                {
                    if (curItem.info.u_m % 10 == 1)
                    {
                        panelPets.ShowForSelPet(StrInfo.GetFormatVal("dlgitems_whotouse"), OnSelPetUseCallback);
                    }
                    else if (curItem.info.u_m % 10 == 2)
                    {
                        OnSelPetUseCallback();
                    }
                }
                else if (btnName == "UseAll")
                {
                    JsonData json = new JsonData();
                    json["cnt"] = curItem.cnt;
                    CommitUseItemToPet(json);
                }
                else if (btnName == "Held")
                {
                    panelPets.ShowForSelPet(StrInfo.GetFormatVal("dlgitems_whotoheld"), OnSelPetHeldCallback);
                }
                else if (btnName == "Ride")
                {
                    OnSetRide();
                }
                else if (btnName == "shortcut")
                {
                    OnSetShortcut();
                }
            }
            else
            {
                if (btnName == "Learn")
                {
                    OnSelPetLearnCallback();
                }
                else if (btnName == "Use")
                {
                    OnSelPetUseCallback();
                }
                else if (btnName == "UseAll")
                {
                    JsonData json = new JsonData();
                    json["cnt"] = curItem.cnt;
                    CommitUseItemToPet(json);
                }
                else if (btnName == "Held")
                {
                    OnSelPetHeldCallback();
                }
                else if (btnName == "Ride")
                {
                    OnSetRide();
                }
                else if (btnName == "shortcut")
                {
                    OnSetShortcut();
                }
            }
        }
    }

    public void SetCurItem(ItemData item)
    {
        curItem = item;
        // The detail panel and pet list are redrawn on every selection change, including a change
        // to null.
        curItemInfo.RefreshCurItemInfo(curItem, 990001);
        panelPets.Refresh();
    }

    public void OnItemFav(ItemData item, bool bFav)
    {
        int fav= bFav? 1 : 0;
    }

    void OnColChange()
    {
        // Only the toggle turning on is handled. Its name must be column followed by the index, so
        // column3 gives 3. The filter saved for that column is restored, defaulting to all.
        if (UIToggle.current.value)
        {
            curColumn = System.Convert.ToInt32(UIToggle.current.name.Substring("column".Length));
            labFilter.text = PlayerPrefs.GetString("DlgItemsFilter" + curColumn, "全部");
            RefreshList();
        }
    }

    bool TestCurSel(ItemData item)
    {
        return curItem == item;
    }

    void RefreshList()
    {
        if (colName == null)
        {
            colName = new string[6];
            for (int i = 0; i < colName.Length; ++i)
            {
                colName[i] = StrInfo.GetVal("item_col" + i);
            }
        }
        curItemInfo.SetTitle(curColumn);
        List<ItemData> listItemShow = new List<ItemData>();//所有显示的道具类型
        // Filters in order: stacks above zero, sellable items in mode 2, visibleTest in mode 11,
        // the chosen sub-type filter, then the bag column.
        foreach (ItemData item in WorldProxy.instance.mainRole.itemMgr.table.Values)
        {
            if (item.cnt <= 0)
            {
                continue;
            }
            if (showForWhat == 2 && item.info.sell <= 0)
            {
                continue;
            }
            if (showForWhat == 11 && visibleTest != null && !visibleTest(item.id))
            {
                continue;
            }
            if (labFilter.text != "全部" && item.info != null && !item.info.sub.Contains(labFilter.text))
            {
                continue;
            }
            if (item.info != null && item.info.bag.Contains(colName[curColumn]))
            {
                listItemShow.Add(item);
            }
        }

        labEmpty.enabled = listItemShow.Count == 0;

        // Rows are keyed by ItemData reference. Entries still shown move to the new map and keep
        // their objects, unmatched entries get new rows, and whatever is left in the old map is
        // destroyed after the loop.
        Dictionary<ItemData, GameObject> oldItem2Go = item2go;
        item2go = new Dictionary<ItemData, GameObject>();
        // A selection that fell out of the list is cleared, and the loop then selects the first
        // shown item whenever none is selected.
        if (!listItemShow.Contains(curItem))
        {
            SetCurItem(null);
        }
        GameObject prefab = Resources.Load("prefab/iteminlist") as GameObject;
        for (int i = 0; i < listItemShow.Count; i++)
        {
            ItemData item = listItemShow[i];
            if (oldItem2Go.ContainsKey(item))
            {
                // Reused rows are only repositioned here, not rebound.
                item2go.Add(item, oldItem2Go[item]);
                oldItem2Go.Remove(item);
            }
            else
            {
                GameObject go = GameObject.Instantiate(prefab) as GameObject;
                go.transform.parent = itemList.transform;
                go.transform.localScale = Vector3.one;      
                go.GetComponent<ItemInList>().SetItem(item, itemBg[curColumn], OnTapItem, TestCurSel);
                item2go.Add(item, go);
            }
            // Rows sit 88 apart from y 302: index 0 at 302, 1 at 214, 2 at 126.
            item2go[item].transform.localPosition = new Vector3(10, 302 - i * 88, 0);
            if (curItem == null)
            {
                SetCurItem(item);
            }
        }
        foreach (GameObject go in oldItem2Go.Values)
        {
            GameObject.Destroy(go);
        }
        oldItem2Go.Clear();
        itemList.ResetPosition();
    }

    /// <summary>
    /// Requires curItem to be non-null and to have a row in item2go, or the lookup throws. A
    /// positive count rebinds the row. Otherwise the row is removed and the selection cleared,
    /// without repositioning the other rows.
    /// </summary>
    void RefreshCurItem()
    {
        if (curItem.cnt > 0)
        {
            item2go[curItem].GetComponent<ItemInList>().SetItem(curItem, itemBg[curColumn], OnTapItem, TestCurSel);
            SetCurItem(curItem);
        }
        else
        {
            GameObject go = item2go[curItem];
            item2go.Remove(curItem);
            GameObject.Destroy(go);
            SetCurItem(null);
        }
    }

    void OnBtnBack()
    {
        GameObject.Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    /// <summary>
    /// Base cleanup runs first, then the optional callback the opener supplied.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (onDestroyCallback != null)
        {
            onDestroyCallback();
        }
    }

    void OnBtnSortByName()
    {
        // Sorting only tweens rows to new positions over 0.2 s, comparing names under culture
        // 2052. item2go keeps its order, and the next RefreshList lays rows out again in list
        // order.
        sortDesc *= -1;
        List<ItemData> li = new List<ItemData>(item2go.Keys);
        li.Sort((left, right) => sortDesc * string.Compare(left.info.GetName(), right.info.GetName(), pinyin, CompareOptions.None));
        for (int i = 0; i < li.Count; ++i)
        {
            TweenPosition.Begin(item2go[li[i]], 0.2f, new Vector3(10, 302 - i * 88, 0));
        }
    }

    void OnBtnSortByType()
    {
        sortDesc *= -1;
        List<ItemData> li = new List<ItemData>(item2go.Keys);
        // Works like the name sort, keyed on the sub-type string.
        li.Sort((left, right) => sortDesc * string.Compare(left.info.sub, right.info.sub, pinyin, CompareOptions.None));
        for (int i = 0; i < li.Count; ++i)
        {
            TweenPosition.Begin(item2go[li[i]], 0.2f, new Vector3(10, 302 - i * 88, 0));
        }
    }

    public void SetCurPet(PetData pet)
    {
        curPet = pet;
        panelPets.Refresh();
    }

    void OnSelTargetSkillBack(PetData pet, ItemData item, JsonData json)
    {
        // Nothing is sent when the target-skill dialog returns null.
        if (json == null)
        {
            return;
        }
        CommitUseItemToPet(json);
    }

    void CommitUseItemToPet(JsonData json)
    {
        // Without a pet an empty guid is sent, and callers fill other keys such as cnt beforehand.
        // Right after sending, the row is redrawn from curItem's current data.
        json["pet"] = curPet != null ? curPet.guid : string.Empty;
        json["item"] = curItem.id;
        WorldProxy.instance.SendDataToServer("UseItemToPet", json);
        if (curPet != null)
        {
            tips.Show(string.Format(StrInfo.GetFormatVal("dlgitems_useitemtopetres"), curItem.info.GetName(), curPet.GetName()));
        }
        else
        {
            tips.Show(string.Format(StrInfo.GetFormatVal("dlgitems_useitemres"), curItem.info.GetName()));
        }
        RefreshCurItem();
    }

    public void UseItemToPet()
    {
        bool bUseItem = false;
        // Skill books are not used through this path.
        if (curItem.info.IsSkillBook())
        {

        }
        else if (curItem.info.u_m > 0)
        {
            // Items whose base name contains PP but not 多, and the one listed id, first ask which
            // skill to target. Other usable items are sent with no extra fields.
            if ((curItem.info.GetName(0).Contains("PP") && !curItem.info.GetName(0).Contains("多")) || curItem.id == 223006)
            {
                DlgFight_SelItemTargetSk.Show(curPet, curItem, OnSelTargetSkillBack);
            }
            else
            {
                JsonData json = new JsonData();
                CommitUseItemToPet(json);
            }
        }
    }

    public void SetPetItem()
    {
        WorldProxy.instance.mainRole.SetPetItem(curPet, curItem.id);
        tips.Show(string.Format(StrInfo.GetFormatVal("dlgitems_heldres"), curPet.GetName(), curItem.info.GetName()));
        RefreshCurItem();
    }

    public void DoFuncToPet(PetData pet)
    {
        // Acts only during a fight. It sends the item as an item-target action, with the id in
        // both skill_id and param, then closes the dialog.
        if (WorldProxy.instance.curFight != null)
        {
            FightAction action = new FightAction();
            action.action = (int)FightActionType.FAT_ItemTarget;
            action.skill_id = curItem.id;
            action.param = curItem.id.ToString();
            UIFight.cs.SendFightAction(action);
            OnBtnBack();
        }
    }

    void Update()
    {
    }

    void InitDlg(JsonData json)
    {
        if (json == null)
        {
            return;
        }
        // Only the value sell changes the mode, to 2; other values leave it as set.
        string param = (string)json["param"];
        if (param == "sell")
        {
            showForWhat = 2;
        }
    }

    void OnBtnSelToAttach()
    {
        if (curItem != null)
        {
            // Destroy takes effect at the end of the frame, so the callback still runs on a live
            // dialog.
            Destroy(gameObject);
            OnSelItemCallback(curItem.id);
        }
    }

    void OnBtnFilter()
    {
        List<string> li = new  List<string>(ItemInfo.bag2subTypes[colName[curColumn]]);
        // All is inserted at index 0, so OnFilterOptSel subtracts 1: choice 2 maps to the column's
        // sub-type at index 1.
        li.Insert(0, "全部");
        DlgOptions.Show("选择过滤类型", li, OnFilterOptSel);
    }

    void OnFilterOptSel(object obj)
    {
        JsonData json = obj as JsonData;
        // A resp of 0 applies the choice; the filter is then saved per column and the list
        // rebuilt.
        if ((int)json["resp"] == 0)
        {
            if ((int)json["sel"] == 0)
            {
                labFilter.text = "全部";
            }
            else
            {
                labFilter.text = ItemInfo.bag2subTypes[colName[curColumn]][(int)json["sel"] - 1];
            }
            PlayerPrefs.SetString("DlgItemsFilter" + curColumn, labFilter.text);
            RefreshList();
        }
    }

    /// <summary>
    /// The mode is set right after the prefab is shown and before Unity runs Start on the new
    /// object, which reads it.
    /// </summary>
    static public DlgItems Show(int mode)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgItems");
        DlgItems items = go.GetComponent<DlgItems>();
        items.showForWhat = mode;
        return items;
    }

    static public DlgItems ShowForChatAttach(DelegateIntParam onSel)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgItems");
        DlgItems items = go.GetComponent<DlgItems>();
        items.showForWhat = 4;
        items.OnSelItemCallback = onSel;
        return items;
    }

    /// <summary>
    /// initTab picks which column toggle Start turns on.
    /// </summary>
    static public DlgItems ShowForSelect(DelegateIntParam onSel, DelegateIntParamReturnBool testVisible, int initTab = 0)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgItems");
        DlgItems items = go.GetComponent<DlgItems>();
        items.showForWhat = 11;
        items.OnSelItemCallback = onSel;
        items.visibleTest = testVisible;
        items.initTab = initTab;
        return items;
    }
}
