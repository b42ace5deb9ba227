/*
 * Runs the pet storage dialog: a team row of up to six pets (box myTeam) above a grid for one
 * storage box (curBox), with the selected pet shown in a PetDetail panel. Start wires the buttons,
 * builds the team row, works out the box range from pc and role props, then fills the grid through
 * SetBox. Selecting an icon toggle sets curPet, and the move, protect, release and rename actions
 * work on curPet and curBox and send requests to the server. showForWhat chooses the mode: 0 shows
 * the management buttons, and 2 (set by ShowForChatAttach) shows a select button that hands curPet
 * to a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgPetMgr : MonitorBase {
    /// <summary>
    /// Pet whose toggle is on and whose details are shown; null after a release and after switching
    /// boxes unless the pet is in box 0.
    /// </summary>
    private PetData curPet;
    private PetDetail petDetail;
    public UnityEngine.GameObject petsInBag;
    public UIButton btnBack;
    public UIButton btnFind;
    public UIButton btnRemove;
    public UIButton btnLeft;
    public UIButton btnRight;
    public UnityEngine.GameObject goBox;
    public UILabel labBox;
    public UIButton btnSetPos;
    public UIButton btnSelForAttach;
    public UIButton btnUnlock;
    public UnityEngine.GameObject sprLock;
    public UnityEngine.GameObject sprRename;
    public UILabel labTeam;
    public UIButton btnFilter;
    public UIButton btnSeek;
    public UIButton btnProtect;
    private PetMgr petMgr;
    /// <summary>
    /// Box key of the team row; team pets have box 0 or 100 and above, which GetPetLocation lays
    /// out as a single row.
    /// </summary>
    public int myTeam;
    /// <summary>
    /// When 2, the box range is 91..99 instead of 1..90.
    /// </summary>
    public int pc;
    private DelegateOnChoosePet onSelCallback;
    private object onSelCallbackParam;
    /// <summary>
    /// 0 for normal management and 2 for chat attach; it is copied into petDetail in SetPet.
    /// </summary>
    private int showForWhat;
    private PetSearchOpt opts = new PetSearchOpt();
    /// <summary>
    /// Inclusive range that the left, right and seek controls step through; RefreshBoxName
    /// recomputes it.
    /// </summary>
    public int boxIdMin = 1;
    public int boxIdMax = 10;
    public int curBox = 1;

    private void Start() {
        ResMgr.PlaySndForCond("地图打开电脑");
        btnBack.onClick.Add(new EventDelegate(this.OnBtnBack));
        btnFind.onClick.Add(new EventDelegate(this.OnBtnFind));
        btnRemove.onClick.Add(new EventDelegate(this.OnBtnRemove));
        btnLeft.onClick.Add(new EventDelegate(this.OnBtnLeft));
        btnRight.onClick.Add(new EventDelegate(this.OnBtnRight));
        btnSetPos.onClick.Add(new EventDelegate(this.OnBtnSetPos));
        btnUnlock.onClick.Add(new EventDelegate(this.OnBtnUnlock));

        // The team row is built before the buttons are shown or hidden; SetBox at the end then
        // fills the grid for curBox.
        RebuildPetsInBag();
        btnSelForAttach.onClick.Add(new EventDelegate(this.OnBtnSelForAttach));
        // Mode 2 shows only select and seek; mode 0 shows all management buttons plus seek.
        btnSelForAttach.gameObject.SetActive(showForWhat == 2);
        btnSetPos.gameObject.SetActive(showForWhat == 0);
        btnRemove.gameObject.SetActive(showForWhat == 0);
        btnProtect.gameObject.SetActive(showForWhat == 0);
        btnProtect.onClick.Add(new EventDelegate(this.OnBtnProtect));
        btnFilter.gameObject.SetActive(showForWhat == 0);
        btnFilter.onClick.Add(new EventDelegate(this.OnBtnFilter));
        btnSeek.gameObject.SetActive(showForWhat == 0 || showForWhat == 2);
        btnSeek.onClick.Add(new EventDelegate(this.OnBtnSeek));
        MonitorEvent("Prop");
        MonitorEvent("PetData");
        RefreshBoxName();
        SetBox(curBox);
    }
    private void OnBtnSeek() {
        DlgInput.Show(StrInfo.GetVal("请指定要跳转的盒子名"), new InputDlgCallback(this.OnSeekBoxInput), null);
    }
    /// <summary>
    /// Checks every box in range against its custom BoxName prop, or the default label when none is
    /// set, and opens the first exact match.
    /// </summary>
    private void OnSeekBoxInput(object param, string inputVal) {
        if (string.IsNullOrEmpty(inputVal)) {
            return;
        }
        for (int box = boxIdMin; box <= boxIdMax; box++) {
            string boxName = WorldProxy.instance.mainRole.propMgr.GetProp("BoxName" + box.ToString());
            if (string.IsNullOrEmpty(boxName)) {
                // Boxes above 90 are shown with the number minus 90 and a prefix string, so box 93
                // is labelled with 3 and the prefix.
                boxName = string.Format(StrInfo.GetVal("{1}盒子{0}"), box <= 90 ? box : box - 90, box <= 90 ? string.Empty : "高级");
            }
            if (boxName == inputVal) {
                SetBox(box);
                return;
            }
        }
        // Reached only when no box in range matches the input.
        DlgMsg.Show(StrInfo.Format("没找到{0}", inputVal), 3f, null);
    }
    /// <summary>
    /// Parses the event data into a PetData. A uid of 0 starts a refresh on the next frame, and the
    /// icon of curPet is updated from curPet itself, not from the parsed data.
    /// </summary>
    private void OnPetData(WorldEvent oneEvent) {
        try {
            PetData pet = new PetData();
            pet.FromJsonData(oneEvent.json["data"]);
            if (pet.uid == 0) {
                Refresh();
            }
            if (curPet != null) {
                GameObject go = GameObject.Find(curPet.guid);
                if (go != null) {
                    PetIconInComputer ctl = go.GetComponent<PetIconInComputer>();
                    if (ctl != null) {
                        ctl.SetPet(curPet);
                    }
                }
            }
        }
        catch (Exception e) {
            if (ResMgr.sw != null) {
                ResMgr.sw.WriteLine("OnPetData {0}\n{1}", e.Message, e.StackTrace);
            }
            if (ResMgr.sw != null) {
                ResMgr.sw.Flush();
            }
        }        
    }
    private void OnBtnProtect() {
        // The flag is flipped locally before the server request, so the buttons reflect the new
        // state at once; a nonzero bh hides the release button.
        curPet.bh = curPet.bh == 0 ? 1 : 0;
        WorldProxy.instance.SendDataToServer("PetProtect", "guid", curPet.guid);
        RefreshBtnState();
        if (curPet.bh > 0) {
            DlgMsg.Show(StrInfo.Format("{0}开启保护，不能直接放生", curPet.GetName()), 3f, null);
        }
    }
    private void OnBtnFilter() {
        DlgMarketSearchOpt.Show(opts, new DelegateNoParam(this.OnSearchOptionChanged), new DlgMarketSearchOpt.DelegateResetOpts(this.OnSearchOptionReset));
    }
    /// <summary>
    /// Gives the search dialog a fresh option set and keeps it as the filter for later redraws.
    /// </summary>
    private PetSearchOpt OnSearchOptionReset() {
        opts = new PetSearchOpt();
        return opts;
    }
    private void OnSearchOptionChanged() {
        // Redraws the grid so icons that fail the new filter are grayed.
        SetBox(curBox);
    }
    private void OnProp(WorldEvent oneEvent) {
        RefreshBoxName();
    }
    /// <summary>
    /// Derives the box range from props, keeps curBox at or above the minimum, and updates the
    /// label, lock and rename markers. Example with exBox 3: the range is 1..14, boxes 1..13 are
    /// usable and box 14 shows the lock. With pc2 2: the range is 91..93 and box 93 is the locked
    /// one.
    /// </summary>
    private void RefreshBoxName() {
        if (pc == 2) {
            boxIdMin = 91;
            boxIdMax = Mathf.Min(99, 91 + WorldProxy.instance.mainRole.propMgr.GetPropInt("pc2"));
        } else {
            boxIdMin = 1;
            boxIdMax = Mathf.Min(90, 11 + WorldProxy.instance.mainRole.propMgr.GetPropInt("exBox"));
        }
        if (curBox < boxIdMin) {
            curBox = boxIdMin;
        }
        string boxName = WorldProxy.instance.mainRole.propMgr.GetProp("BoxName" + curBox.ToString());
        if (string.IsNullOrEmpty(boxName)) {
            boxName = string.Format(StrInfo.GetVal("{1}盒子{0}"), curBox <= 90 ? curBox : curBox - 90, curBox <= 90 ? string.Empty : "高级");
        }
        labBox.text = boxName;
        // The lock marks the single box just past the usable ones, which is also the box
        // OnBtnUnlock can unlock.
        sprLock.SetActive((curBox <= 90 && curBox == 11 + WorldProxy.instance.mainRole.propMgr.GetPropInt("exBox"))
            || (curBox > 90 && curBox <= 99 && !(curBox < 91 + WorldProxy.instance.mainRole.propMgr.GetPropInt("pc2"))));
        // The rename marker is shown only when the lock is hidden.
        sprRename.SetActive(!sprLock.activeInHierarchy);
        if (curBox <= 90) {
            // The two box ranges use different background sprites.
            labBox.transform.parent.GetComponent<UISprite>().spriteName = "ty_03";
        } else {
            labBox.transform.parent.GetComponent<UISprite>().spriteName = "tag_01_03";
        }
    }
    
    public override void OnDestroy() {
        // Tells the server the dialog closed before the base cleanup runs.
        WorldProxy.instance.SendDataToServer("DlgClose", "dlg", "DlgPetMgr");
        base.OnDestroy();
    }
    private void OnBtnSelForAttach() {
        // Destroys the dialog, then passes curPet and the saved parameter to the caller's
        // callback.
        UnityEngine.Object.Destroy(this.gameObject);
        onSelCallback.Invoke(curPet, onSelCallbackParam);
    }
    /// <summary>
    /// Recreates icons for team slots 0..5. Each icon is named after its pet guid, which
    /// GameObject.Find and OnPetChanged depend on.
    /// </summary>
    private void RebuildPetsInBag() {
        petMgr = WorldProxy.instance.mainRole.petMgr;
        NGUITools.DestroyChildren(this.petsInBag.transform);
        GameObject iconPre = Resources.Load("Dlg/prefab/peticonincomputer") as GameObject;
        for (int i = 0; i < 6; i++) {
            PetData pet = petMgr.GetPetAtBox(myTeam, i);
            if (pet != null) {
                GameObject go = GameObject.Instantiate(iconPre);
                go.transform.parent = this.petsInBag.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = GetPetLocation(pet);
                go.name = pet.guid;
                PetIconInComputer ctl = go.GetComponent<PetIconInComputer>();

                ctl.SetPet(pet);
                // Pets that fail the current filter stay selectable but are drawn gray.
                if (!opts.Match(pet)) {
                    ctl.GetComponent<UISprite>().color = Color.gray;
                }

                go.GetComponent<UIToggle>().onChange.Add(new EventDelegate(this.OnPetChanged));
                // While nothing is selected, the icon's toggle is switched on.
                if (curPet == null) {
                    go.GetComponent<UIToggle>().value = true;
                }
            }
        }
    }
    /// <summary>
    /// Moves curPet between the team and the open box. A team pet goes into the first empty slot of
    /// curBox, and a boxed pet goes into the team row.
    /// </summary>
    private void OnBtnSetPos() {
        if (curPet == null) {
            return;
        }
        if (curPet.box == 0 || curPet.box >= 100) {
            // Box 0 and boxes 100..109 must keep at least one pet, so their last pet cannot leave.
            if ((curPet.box == 0 || (curPet.box >= 100 && curPet.box < 110)) && petMgr.PetCountInBox(curPet.box) == 1) {
                DlgMsg.Show(StrInfo.GetFormatVal("至少需要一只随行精灵。"), 5f, null);
            } else if ((curBox <= 90 && curBox > 10 + WorldProxy.instance.mainRole.propMgr.GetPropInt("exBox"))
                || (curBox > 90 && curBox > 90 + WorldProxy.instance.mainRole.propMgr.GetPropInt("pc2"))) {
                DlgMsg.Show("当前盒子还没有解锁，请先解锁。", 3f, null);
            } else {
                int emptyPos = petMgr.GetEmptyPosInBox(curBox);
                // A negative slot means the box is full.
                if (emptyPos < 0) {
                    DlgMsg.Show(StrInfo.GetFormatVal("当前盒子没有空位了"), 5f, null);
                } else {
                    int oldIdx = curPet.idxInBox;
                    int oldBox = curPet.box;
                    WorldProxy.instance.mainRole.SetPetPos(curPet, emptyPos);
                    TweenToRightPos(curPet);
                    // After a team pet leaves, the remaining team icons are tweened to the
                    // positions the move gave them.
                    if (oldIdx <= petMgr.PetCountInBox(oldBox)) {
                        RefreshPetsInBag();
                    }
                }
            }
        } else if (petMgr.BoxIsFull(myTeam)) {
            DlgMsg.Show(StrInfo.GetFormatVal("最多只能6只随行精灵"), 5f, null);
        } else {
            WorldProxy.instance.mainRole.SetPetPos(curPet, petMgr.GetEmptyPosInBox(myTeam));
            TweenToRightPos(curPet);
        }
        RefreshBtnState();
    }
    /// <summary>
    /// Requires a live icon named after the pet's guid; also refreshes the detail panel when the
    /// pet is the current one.
    /// </summary>
    public void PetItemChanged(PetData pet) {
        GameObject go = GameObject.Find(pet.guid);
        PetIconInComputer ctl = go.GetComponent<PetIconInComputer>();
        ctl.SetPet(pet);
        if (pet == this.curPet) {
            petDetail.RefreshPetItem();
        }
    }
    /// <summary>
    /// Checks run in order: protection flag, last pet in box 0 or 100..109, then the safety code,
    /// before asking for confirmation.
    /// </summary>
    private void OnBtnRemove() {
        if (curPet == null) {
            return;
        }
        if (curPet.bh > 0) {
            DlgMsg.Show("精灵被保护中，不能放生。", 3f, null);
            return;
        }
        if ((curPet.box == 0 || (curPet.box >= 100 && curPet.box < 110)) && WorldProxy.instance.mainRole.petMgr.PetCountInBox(curPet.box) == 1) {
            DlgMsg.Show(StrInfo.GetFormatVal("不能放生仅剩的一只随行精灵。"), 5f, null);
            return;
        }
        if (WorldHost.cs.CheckSafeCode()) {
            DlgConfirm.Show(string.Format(StrInfo.GetFormatVal("确定要放生{0}吗？"), curPet.GetName()), new OnDlgConfirmReturn(this.OnConfirmRemove), curPet);
        }
    }
    private void OnConfirmRemove(object param, int resp) {
        // Response 0 counts as confirmed. A pet with sg above 0, or any pv entry of 31 or more,
        // asks a second time before it is released.
        if (resp == 0) {
            PetData pet = param as PetData;
            string warning = string.Empty;
            if (pet.sg > 0) {
                warning = "这只精灵可是闪光的哦，确定要放生吗？";
            } else {
                for (int i = 0; i < pet.pv.Length; i++) {
                    if (pet.pv[i] >= 31) {
                        warning = "这只精灵可是有个体值满的哦，确定要放生吗？";
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(warning)) {
                JsonData json = new JsonData();
                json["pet"] = pet.guid;
                WorldProxy.instance.SendDataToServer("RemovePet", json);
                // The local pet list is updated at the same time as the server request, without
                // waiting for a reply.
                WorldProxy.instance.mainRole.petMgr.RemoveByGuid(pet.guid);
                curPet = null;
            } else {
                DlgConfirm.Show(warning, new OnDlgConfirmReturn(this.SureConfirmDrop), pet);
            }
        }
    }
    private void Refresh() {
        this.StartCoroutine(this.DoRefresh());
    }
    /// <summary>
    /// Waits one frame, then rebuilds the team row and the grid.
    /// </summary>
    private IEnumerator DoRefresh() {
        yield return null;
        this.RebuildPetsInBag();
        this.SetBox(curBox);
    }
    /// <summary>
    /// Second confirmation; on response 0 it releases the pet the same way as OnConfirmRemove.
    /// </summary>
    private void SureConfirmDrop(object obj, int resp) {
        if (resp == 0) {
            PetData pet = obj as PetData;
            JsonData json = new JsonData();
            json["pet"] = pet.guid;
            WorldProxy.instance.SendDataToServer("RemovePet", json);
            WorldProxy.instance.mainRole.petMgr.RemoveByGuid(pet.guid);
            this.curPet = null;
        }
    }
    public void RefreshPetsInBag() {
        // Re-tweens each team pet to the position of its current idxInBox.
        foreach (PetData pet in WorldProxy.instance.mainRole.petMgr.boxs[myTeam].Values) {
            TweenToRightPos(pet);
        }
    }
    /// <summary>
    /// Reparents a pet's icon to the team row or the grid; if the pet is in neither, the icon is
    /// destroyed.
    /// </summary>
    private void TweenToRightPos(PetData pet) {
        GameObject go = GameObject.Find(pet.guid);
        Transform trans = GetPetIconParent(pet);
        if (trans == null) {
            Destroy(go);
            return;
        }
        go.transform.parent = trans;
        go.SetActive(false); go.SetActive(true);
        TweenPosition.Begin(go, 0.2f, GetPetLocation(pet));
    }
    /// <summary>
    /// The team key is checked before curBox, so a pet whose box equals both lands in the team row.
    /// </summary>
    public Transform GetPetIconParent(PetData pet) {
        if (pet.box == myTeam) {
            return this.petsInBag.transform;
        }
        if (pet.box == curBox) {
            return this.goBox.transform;
        }
        return null;
    }
    /// <summary>
    /// Team row: x = -250 + 100*idx, so slots 0..5 span -250..250. Grid: 7 columns with 100-unit
    /// spacing from x -300 and rows going down from y 100. Example: idx 9 gives (-100, 0).
    /// </summary>
    public static Vector3 GetPetLocation(PetData pet) {
        if (pet.box == 0 || pet.box >= 100) {
            return new Vector3(-250 + 100 * pet.idxInBox, 0, 0);
        }
        return new Vector3(-300 + 100*(pet.idxInBox % 7), 100 - 100 * (pet.idxInBox / 7),0);
    }
    /// <summary>
    /// Inverse of the grid layout, with both terms rounded to the nearest integer. Example: (-100,
    /// 0) gives 2 - 7*(-1) = 9.
    /// </summary>
    public static int LocationToIdxInBox(Vector3 pos) {
        return Convert.ToInt32((pos.x + 300f) / 100f) - 7 * Convert.ToInt32((pos.y - 100f) / 100f);
    }
    /// <summary>
    /// Looks up both pets through the icon names, which are pet guids.
    /// </summary>
    public void SwapPetPos(GameObject go1, GameObject go2) {
        PetData pet1 = WorldProxy.instance.mainRole.petMgr.Find(go1.name);
        PetData pet2 = WorldProxy.instance.mainRole.petMgr.Find(go2.name);
        WorldProxy.instance.mainRole.SwapPetPos(pet1, pet2);
    }
    public void OnBtnLeft() {
        if (curBox > boxIdMin) {
            SetBox(curBox - 1);
        }
    }
    public void OnBtnRight() {
        if (curBox < boxIdMax) {
            SetBox(curBox + 1);
        }
    }

    /// <summary>
    /// Reacts only when a toggle turns on, and finds the pet by the toggle's object name.
    /// </summary>
    private void OnPetChanged() {
        if (UIToggle.current.value) {
            string goname = UIToggle.current.name;
            PetData pet = WorldProxy.instance.mainRole.petMgr.Find(goname);
            this.SetPet(pet);
        }
    }
    /// <summary>
    /// Dereferences curPet, so a pet must be selected first. The set-position label depends on
    /// whether the pet is in a team box (0 or 100 and above).
    /// </summary>
    private void RefreshBtnState() {
        btnSetPos.GetComponentInChildren<UILabel>().text = StrInfo.GetVal(curPet.box == 0 || curPet.box >= 100 ? "放入盒子" : "携带随行");
        btnRemove.gameObject.SetActive(curPet.bh == 0 && showForWhat == 0);
        btnProtect.GetComponentInChildren<UILabel>().text = StrInfo.GetVal(curPet.bh == 0 ? "保护" : "取消保护");
        petDetail.RefreshBtnFollow();
    }
    /// <summary>
    /// The detail panel is created on first use and reused for later pets; the skill pool button is
    /// hidden each time.
    /// </summary>
    private void SetPet(PetData pet) {
        curPet = pet;
        if (petDetail == null) {
            petDetail = DlgPetDetail.CreatePetDetail(this.transform);
        }
        petDetail.showForWhat = showForWhat;
        petDetail.SetPet(curPet, true);
        petDetail.btnSkillPool.gameObject.SetActive(false);
        RefreshBtnState();
    }
    private void OnBtnBack() {
        // Sends the open box to the server before the dialog is destroyed.
        WorldProxy.instance.SendDataToServer("PetMgrBox", "box", curBox);
        UnityEngine.Object.Destroy(this.gameObject);
        ResMgr.PlaySndForCond("地图关闭电脑");
    }
    private void OnBtnFind() {
    }
    /// <summary>
    /// Reads the team key and the start box from JSON. A param of 0 falls back to the first box of
    /// the chosen range, and a pc2 key selects the 91..99 range.
    /// </summary>
    private void InitDlg(JsonData json) {
        myTeam = (int)json["team"];
        if (json.Keys.Contains("teamName")) {
            labTeam.text = StrInfo.GetVal((string)json["teamName"]);
        }
        if (json.Keys.Contains("pc2")) {
            pc = 2;
            boxIdMin = 91;
            boxIdMax = Mathf.Min(99, 91 + WorldProxy.instance.mainRole.propMgr.GetPropInt("pc2"));
            curBox = Convert.ToInt32((string)json["param"]);
            if (curBox == 0) {
                curBox = 91;
            }
        } else {
            curBox = Convert.ToInt32((string)json["param"]);
            if (curBox == 0) {
                curBox = 1;
            }
            boxIdMin = 1;
            boxIdMax = Mathf.Min(11 + WorldProxy.instance.mainRole.propMgr.GetPropInt("exBox"), 90);
        }
    }
    private void OnBtnUnlock() {
        // Only the locked box past the usable range can be unlocked; any other positive box opens
        // the rename prompt instead.
        if (curBox <= 90 && curBox == 11 + WorldProxy.instance.mainRole.propMgr.GetPropInt("exBox")) {
            WorldProxy.instance.SendDataToServer("OnBtnUnlockBox", "box", curBox);
        } else if (curBox > 90 && curBox <= 99 && curBox == 91 + WorldProxy.instance.mainRole.propMgr.GetPropInt("pc2")) {
            WorldProxy.instance.SendDataToServer("OnBtnUnlockBox", "box", curBox);
        } else if (curBox > 0) {
            // The rename cost comes from ConstVal, with 1000 used when the value is absent.
            DlgInput.Show(StrInfo.Format("给盒子改名需要{0}点券，请输入", ConstVal.GetVal("RenameBoxCost", 1000)), new InputDlgCallback(this.OnBoxNameInput), null);
        }
    }
    private void OnBoxNameInput(object param, string resp) {
        // An empty name sends nothing.
        if (!string.IsNullOrEmpty(resp)) {
            JsonData json = new JsonData();
            json["box"] = curBox;
            json["name"] = resp;
            WorldProxy.instance.SendDataToServer("RenameBox", json);
        }
    }
    /// <summary>
    /// Switches the grid to box idx: clears a selection outside box 0, refreshes the label and
    /// lock, then recreates the icons from petMgr.boxs[idx].
    /// </summary>
    private void SetBox(int idx) {
        petMgr = WorldProxy.instance.mainRole.petMgr;
        if (curPet != null && curPet.box > 0) {
            curPet = null;
        }
        curBox = idx;
        RefreshBoxName();
        NGUITools.DestroyChildren(goBox.transform);
        GameObject iconPre = Resources.Load("Dlg/prefab/peticonincomputer") as GameObject;
        foreach (PetData pet in petMgr.boxs[curBox].Values) {
            GameObject go = GameObject.Instantiate(iconPre);
            go.transform.parent = goBox.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = GetPetLocation(pet);
            PetIconInComputer ctl = go.GetComponent<PetIconInComputer>();
            ctl.SetPet(pet);
            if (!opts.Match(pet)) {
                ctl.GetComponent<UISprite>().color = Color.gray;
            }
            go.name = pet.guid;
            go.GetComponent<UIToggle>().onChange.Add(new EventDelegate(this.OnPetChanged));
            if (curPet == null) {
                go.GetComponent<UIToggle>().value = true;
            }
        }
        // If nothing is selected after the grid is built, the pet in team slot 0 is chosen and its
        // toggle is switched on.
        if (curPet == null) {
            PetData firstPet = petMgr.GetPetAtBox(myTeam, 0);
            if (firstPet != null) {
                curPet = firstPet;
                GameObject.Find(firstPet.guid).GetComponent<UIToggle>().value = true;
            }
        }
    }

    public static void Show() {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgPetMgr", false);
    }
    /// <summary>
    /// Opens the dialog in mode 2, where the select button hands the chosen pet to the callback. It
    /// also lifts the panel depth by 400 and returns the dialog object.
    /// </summary>
    public static GameObject ShowForChatAttach(DelegateOnChoosePet callback, object param = null) {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgPetMgr", false);
        DlgPetMgr dlg = go.GetComponent<DlgPetMgr>();
        dlg.onSelCallback = callback;
        dlg.onSelCallbackParam = param;
        dlg.showForWhat = 2;
        // Start recomputes this range through RefreshBoxName.
        dlg.boxIdMax = Mathf.Min(11 + WorldProxy.instance.mainRole.propMgr.GetPropInt("exBox"), 90);
        DlgUtil.DeltaPanelDepth(go, 400);
        return go;
    }
}
