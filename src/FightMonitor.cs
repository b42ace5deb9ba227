/*
 * Renders one fight, either live or replayed from a record, as timed visual effects, sounds and
 * dialogs on a Unity scene. The static Show picks the music, stores the optional replay record in
 * the static record field and opens the matching entry dialog or transition. When the component
 * starts, Awake resolves which FightProxy to draw, and Start builds the render texture, loads the
 * field, binds both fighters and subscribes to world events. Each frame Update plays the fight's
 * queued FightVisualEffectNode entries once their start time has passed, and PlayNode dispatches
 * on node type. When the queue drains, AllNodesPlayed hands control back to the record or the
 * fight, and the end-of-fight coroutines darken the screen and destroy this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DaldeDor;

/*
 * 战斗Monitor，负责把一个战斗过程通过视觉效果节点展示
 * */

[SLua.CustomLuaClass]
public class FightMonitor : MonitorBase
{
    /// <summary>
    /// The fight being drawn; Awake fills it from the record or the world's current fight when it
    /// is not already set, and the end-of-fight coroutines set it back to null.
    /// </summary>
    public FightProxy fight;
    //NGUI Texture
    public UITexture texBg;
    /// <summary>
    /// Far background layer; RefreshField always gives it the same texture as texBg.
    /// </summary>
    public UITexture texBgFar;
    /// <summary>
    /// Platform image under the near-side fighter; it is disabled in Start and stays hidden unless
    /// RefreshField loads its bundle.
    /// </summary>
    public UITexture texPt0;
    public UITexture texPt1;
    /// <summary>
    /// Screen-space effect camera; Start points it at a render texture shown through textureRender.
    /// </summary>
    public GameObject[] goPetInfo;
    GameObject cameraDefault;
    GameObject fightSeParent;
    public Camera cameraSE;
    public UITexture textureRender;
    
    /// <summary>
    /// Instance most recently started; it is set in Start, so it is not available while Awake runs.
    /// </summary>
    public static FightMonitor cs;
    /// <summary>
    /// Index into the two random battle tracks chosen in Show for fightType 0.
    /// </summary>
    static int musicIdx = 0;
    /// <summary>
    /// Two view slots, where index 0 is the side given by fight.monitorFightSide and index 1 is the
    /// other side; the GetFighterGo mapping relies on this order.
    /// </summary>
    public GameObject[] fighterRoot;
    public GameObject[] seParents;
    public GameObject[] fighterState;
    public GameObject fightCenter;
    public GameObject[] frameSEParent;

    /// <summary>
    /// Resolves the fight before Start runs: a replay record's fight wins over the world's current
    /// fight. If neither exists, the object destroys itself and returns, so no later setup runs
    /// against a null fight.
    /// </summary>
    void Awake()
    {
        if (fight == null)
        {
            if (record != null)
            {
                fight = record.fight;
                if (Application.isEditor)
                {
                    Debug.Log("Fight=Record.fight");
                }
            }
            else if (WorldProxy.instance != null)
            {
                fight = WorldProxy.instance.curFight;
                if (Application.isEditor)
                {
                    Debug.Log("Fight=WorldProxy.curfight");
                }
            }
            else
            {
                Object.Destroy(gameObject);
                return;
            }
        }
    }

    /// <summary>
    /// Start registers for key input, and OnDestroy must balance that with a Pop.
    /// </summary>
    void Start()
    {
        KeyInputMgr.Push(this);

        // The render size is the screen size divided by the dialog scale, plus 7, rounded to an
        // int, then floored to a multiple of 4. For example, width 1280 at scale 1 gives 1287,
        // then 321 * 4 = 1284; width 1281 gives 1288, which is kept.
        int w = System.Convert.ToInt32(Screen.width / DlgUtil.dlgScale.x + 7) / 4 * 4;
        int h = System.Convert.ToInt32(Screen.height / DlgUtil.dlgScale.y + 7) / 4 * 4;
        var rt = new RenderTexture(w, h, 32, RenderTextureFormat.Default);
        // Multisampling is forced down to 1 before Create so that the texture is allocated without
        // antialiasing.
        if( rt.antiAliasing > 1 ) rt.antiAliasing = 1;
        var b = rt.Create();
        textureRender.mainTexture = rt;
        textureRender.width = rt.width;
        textureRender.height = rt.height;
        cameraSE.targetTexture = rt;
        if (Application.isEditor)
        {
            Debug.Log("cameraSE");
        }
        // The static instance and the event subscriptions are set only after the render target
        // exists, so handlers that arrive later find the camera set up.
        cs = this;
        MonitorEvent("FightRoundBegin");
        MonitorEvent("FightNodes");
        MonitorEvent("FighterTime");
        MonitorEvent("FightEnd");
        MonitorEvent("FighterStateChanged");
        MonitorEvent("RefreshPetInFight");
        MonitorEvent("PvpRes");
        MonitorEvent("FightProp");
        fightSeParent = GameObject.Find("fightSeParent");
        // Both platform images are hidden before the asynchronous field load, so they stay off
        // until their bundles have loaded.
        if (fight != null)
        {
            texPt0.enabled = false;
            texPt1.enabled = false;
            StartCoroutine(RefreshField());
        }
        // Binds fight side 0 and side 1 to their view slots; GetFightCtrlAt maps each side through
        // monitorFightSide.
        GetFightCtrlAt(0).SetFighter(fight.GetFighterAt(0));
        GetFightCtrlAt(1).SetFighter(fight.GetFighterAt(1));
        // A fight at round 0 in any state other than the one tested here shows no entrance here
        // unless it is a replay. A replay of fightType 2 skips the entrance: it reports all nodes
        // played to the record at once and enables input. Other replays run the normal entrance.
        // Fights past round 0, or in that state, go straight to FightContinue.
        if (fight.round < 1 && fight.state != "等待出场")
        {
            //还没开始战斗，显示一个开场动画
            if (Application.isEditor)
            {
                Debug.Log("round 0 " + fight.state);
            }
            if (record != null)
            {
                //回放开始不播放
                if (fight.fightType == 2)
                {
                    record.OnAllNodesPlayed(gameObject);
                    UIFight.cs.EnableOperate(true);
                }
                else
                {
                    StartCoroutine(FightContinue());
                }
            }
        }
        else
        {
            //直接进入战斗
            StartCoroutine(FightContinue());
        }
        // The default camera is looked up here so that OnDestroy can reactivate it; if none is
        // found, OnDestroy skips that step.
        cameraDefault = GameObject.Find("Camera_Default");
    }

    /// <summary>
    /// Loads the background bundle and then, when the field has a platform, both platform bundles,
    /// each named under "fight_bg/". A bundle is prepared first only when ResMgr reports that it
    /// needs preparing. A missing background falls back to the bundled default texture, while a
    /// missing platform just disables that image. ChangeField nodes start this coroutine again, so
    /// a field change reloads all three images.
    /// </summary>
    System.Collections.IEnumerator RefreshField()
    {
        string abName = "fight_bg/" + fight.field.GetBg();
        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }
        AssetBundle abBg = ResMgr.cs.LoadAssetBundle(abName, true);

        if (abBg != null)
        {
            texBg.mainTexture = abBg.LoadAsset<Texture2D>(fight.field.GetBg());
        }
        else
        {
            texBg.mainTexture = Resources.Load<Texture2D>("default_fight_bg");
        }
        texBgFar.mainTexture = texBg.mainTexture;

        if (fight.field.platform > 0)
        {
            abName = "fight_bg/" + fight.field.GetPt0();
            if (ResMgr.cs.AssetBundleNeedPrepare(abName))
            {
                yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
            }
            AssetBundle abPt0 = ResMgr.cs.LoadAssetBundle(abName, true);

            if (abPt0 != null)
            {
                texPt0.enabled = true;
                texPt0.mainTexture = abPt0.LoadAsset<Texture2D>(fight.field.GetPt0());
            }
            else
            {
                texPt0.enabled = false;
            }

            abName = "fight_bg/" + fight.field.GetPt1();
            if (ResMgr.cs.AssetBundleNeedPrepare(abName))
            {
                yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
            }
            AssetBundle abPt1 = ResMgr.cs.LoadAssetBundle(abName, true);

            if (abPt1 != null)
            {
                texPt1.enabled = true;
                texPt1.mainTexture = abPt1.LoadAsset<Texture2D>(fight.field.GetPt1());
            }
            else
            {
                texPt1.enabled = false;
            }
        }
        else
        {
            texPt0.enabled = false;
            texPt1.enabled = false;
        }
        yield return null;
    }

    /// <summary>
    /// Undoes Start: it pops the key input entry, closes both pet-selection dialogs, reactivates
    /// the default camera, and destroys every effect left under fightSeParent, including looping SE
    /// effects that were never given a destroy timer.
    /// </summary>
    public override void OnDestroy()
    {
        KeyInputMgr.Pop(this);

        base.OnDestroy();
        DlgFight_SelPet.Close();
        DlgFight_SelPet2.Close();
        if (cameraDefault != null)
        {
            cameraDefault.SetActive(true);
        }
        if (fightSeParent != null)
        {
            NGUITools.DestroyChildren(fightSeParent.transform);
        }
        DlgUtil.HideDlg("Dlg/DlgNpcSE");
    }

    /// <summary>
    /// Copies one string property from the event into the fight's property manager. OnFightEnd
    /// later reads the "ResDlg" property to decide whether to wait for a result dialog.
    /// </summary>
    void OnFightProp(WorldEvent oneEvent)
    {
        if (Application.isEditor)
        {
            Debug.Log(oneEvent.GetJsonStr("prop") + "=" + oneEvent.GetJsonStr("val"));
        }
        if (fight != null)
        {
            fight.propMgr.SetProp(oneEvent.GetJsonStr("prop"), oneEvent.GetJsonStr("val"));
        }
    }

    void OnPvpRes(WorldEvent oneEvent)
    {
        StartCoroutine(Dark2PvpRes(oneEvent.json));
    }

    /// <summary>
    /// Darkens for 0.5 s, shows the PvP result dialog, then waits two frames before tearing down.
    /// For a replay, the record's guid is added to the viewed list, and any GameObject named after
    /// that guid gets a Refresh message; DontRequireReceiver keeps a missing handler from causing
    /// an error. The world's current fight is cleared only if it is still this fight, so a newer
    /// fight is left alone.
    /// </summary>
    System.Collections.IEnumerator Dark2PvpRes(JsonData json)
    {
        DlgDarking.BeginDark(0.5f);
        yield return new WaitForSeconds(0.5f);
        DlgPvp_Res.Show(fight, json);
        yield return null;
        yield return null;
        if (record != null)
        {
            WorldProxy.instance.recordAlreadyView.Add(record.guid);
            GameObject go = GameObject.Find(record.guid);
            if (go != null)
            {
                go.SendMessage("Refresh", null, SendMessageOptions.DontRequireReceiver);
            }
        }
        if (WorldProxy.instance.curFight == fight)
        {
            WorldProxy.instance.curFight = null;
        }
        fight = null;
        record = null;
        ResMgr.cs.PlayMusicLoop();
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// FightContinue calls this with a null event, so it must not read oneEvent. Every PvP fight,
    /// and any live fight whose "ResDlg" property is positive, waits for the PvpRes event to tear
    /// down through Dark2PvpRes. Everything else darkens back to the map at once.
    /// </summary>
    void OnFightEnd(WorldEvent oneEvent)
    {
        if (fight != null && (fight.fightType == 2 || (record == null && fight.propMgr.GetPropInt("ResDlg") > 0)))
        {
            //pvp发结果，显示结果界面
            if (Application.isEditor)
            {
                Debug.Log("Wait PvpRes");
            }
        }
        else
        {
            StartCoroutine(Dark2Map());
        }
    }

    /// <summary>
    /// Same teardown as Dark2PvpRes, but without a result dialog or replay bookkeeping.
    /// </summary>
    System.Collections.IEnumerator Dark2Map()
    {
        DlgDarking.BeginDark(0.5f);
        yield return new WaitForSeconds(0.5f);
        if (WorldProxy.instance.curFight == fight)
        {
            WorldProxy.instance.curFight = null;
        }
        fight = null;
        record = null;
        ResMgr.cs.PlayMusicLoop();
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// Replays ignore live state changes. Otherwise any open pet-selection dialog is closed first,
    /// and the fight's state picks one of three outcomes. If the local fighter must act, the timers
    /// refresh, input is enabled and a prompt shows for 2 s. If it must pick a pet, a dialog opens
    /// that will not accept an empty choice. In any other state, input is disabled.
    /// </summary>
    void OnFighterStateChanged(WorldEvent oneEvent)
    {
        if (record != null)
        {
            return;
        }
        if (Application.isEditor)
        {
            Debug.Log("OnFighterStateChanged " + oneEvent.GetJsonInt("num"));
        }
        DlgFight_SelPet.Close();
        DlgFight_SelPet2.Close();
        if (fight == null)
        {
            return;
        }
        if (fight.MyFighterWaitAction())
        {
            GetFighterStateAt(0).RefreshTime();
            GetFighterStateAt(1).RefreshTime();
            UIFight.cs.EnableOperate(true);
            DlgFightMsg.Show(string.Format(StrInfo.GetFormatVal("{0}该怎么办？"), fight.myFighter.GetName()), 2.0f);
        }
        else if (fight.MyFighterWaitSelPet())
        {
            DlgFight_SelPet.ChoosePet(new DelegateOnChoosePet(OnChangeAlivePetCallback));
        }
        else
        {
            UIFight.cs.EnableOperate(false);
        }
    }

    /// <summary>
    /// The two leading frame waits let the scene finish starting before input is enabled, and only
    /// a live fight gets input. The entrance shows the far-side pet, then the near-side pet, with a
    /// cry after each and 0.5 s between steps, about 2 s in total. The sequence then either hands
    /// input to the player or reports the nodes as played.
    /// </summary>
    IEnumerator FightContinue()
    {
        yield return null;
        UIFight.cs.EnableOperate(record == null);
        yield return null;
        if (fight.state == "End")
        {
            if (Application.isEditor)
            {
                Debug.Log("Fight already end");
            }
            OnFightEnd(null);
        }
        else
        {
            GetFightCtrlAt(1).ShowCurPetIn();
            yield return new WaitForSeconds(0.5f);
            if (fight.fighters[1] != null && fight.fighters[1].curPet != null)
            {
                PetDetail.PetCry(fight.fighters[1].curPet);
            }
            yield return new WaitForSeconds(0.5f);
            GetFightCtrlAt(0).ShowCurPetIn();
            yield return new WaitForSeconds(0.5f);
            if (fight.fighters[0] != null && fight.fighters[0].curPet != null)
            {
                PetDetail.PetCry(fight.fighters[0].curPet);
            }
            yield return new WaitForSeconds(0.5f);
            if (fight.MyFighterWaitAction())
            {
                UIFight.cs.EnableOperate(true);
            }
            else
            {
                AllNodesPlayed();
            }
            UIFight.cs.RefreshWeather();
        }
    }
    /// <summary>
    /// Shared between the static Show and the instance. When it is not null, this monitor plays a
    /// replay: input stays off and completion goes to the record instead of the fight.
    /// </summary>
    static public FightRecordProxy record = null;
    /// <summary>
    /// A replay advances its own timeline first, which can fill nodesToPlay before the queue is
    /// checked below.
    /// </summary>
    void Update()
    {
        if (record != null)
        {
            record.Update(gameObject);
        }
        if (fight == null)
        {
            return;
        }

        if (fight.nodesToPlay == null || fight.nodesToPlay.Count == 0)
        {
            return;
        }
        // Node times are milliseconds measured from fight.nodeTimeBegin. All nodes that are due
        // are played in list order within this one frame. The loop stops at the first node that is
        // not yet due, so the queue is treated as sorted by ms. For example, with dt = 1.25 s,
        // dtms is 1250, so a node at ms 1200 plays and one at 1300 waits.
        float dt = Time.time - fight.nodeTimeBegin;
        int dtms = System.Convert.ToInt32(dt * 1000.0f);
        while (fight.nodesToPlay.Count > 0)
        {
            FightVisualEffectNode node = fight.nodesToPlay[0];
            if (node.ms <= dtms)
            {
                fight.nodesToPlay.RemoveAt(0);
                PlayNode(node);
                // Only the node that empties the queue schedules completion, after its own
                // duration; a 600 ms node calls AllNodesPlayed 0.6 s later. A duration of 99000 or
                // more schedules nothing, so completion has to come from another path, such as the
                // dialog callbacks below that call AllNodesPlayed. Invoke finds the method by its
                // name string, so renaming AllNodesPlayed breaks this call.
                if (fight.nodesToPlay.Count == 0 && node.duration < 99000)
                {
                    Invoke("AllNodesPlayed", node.duration / 1000.0f);
                }
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// The HUD refresh is wrapped in a try block so that an exception there is logged without
    /// blocking the handoff below. That handoff is what lets the record or the fight move on to its
    /// next step.
    /// </summary>
    public void AllNodesPlayed()
    {
        try
        {
            GetFighterStateAt(0).RefreshBalls();
            GetFighterStateAt(1).RefreshBalls();
            GetFighterStateAt(0).RefreshYc();
            GetFighterStateAt(1).RefreshYc();
        }
        catch (System.SystemException ex)
        {
            Debug.LogError(ex.Message);
            Debug.LogError(ex.StackTrace);
        }
        if (record != null)
        {
            record.OnAllNodesPlayed(gameObject);
        }
        else
        {
            fight.AllNodesPlayed();
        }
    }

    /// <summary>
    /// Callback for ChoosePet and ChangeDeadPet nodes. If the node's "Force" parameter is positive,
    /// an empty choice reopens the dialog with the same node. Otherwise the choice is sent as
    /// FighterChoosePet, with the pet guid or the literal "xx" when none was picked.
    /// </summary>
    void OnPetChoosed(PetData pet, object param)
    {
        FightVisualEffectNode node = param as FightVisualEffectNode;
        if (node.GetIntParam("Force") > 0 && pet == null)
        {
            DlgFightMsg.Show(StrInfo.GetVal("必须选择替换的精灵！"), 1.5f);
            DlgFight_SelPet.ChoosePet(new DelegateOnChoosePet(OnPetChoosed), node);
        }
        else
        {
            JsonData jdata = new JsonData();
            jdata["fight"] = fight.fightId;
            jdata["pet"] = (pet == null ? "xx" : pet.guid);
            WorldProxy.instance.SendDataToServer("FighterChoosePet", jdata);
        }
    }

    /// <summary>
    /// Unlike OnPetChoosed, an empty choice is never accepted here: it always reopens the dialog
    /// until a pet is picked.
    /// </summary>
    void OnChangeAlivePetCallback(PetData pet, object param)
    {
        if (pet == null)
        {
            DlgFightMsg.Show(StrInfo.GetVal("必须选择替换的精灵！"), 1.5f);
            DlgFight_SelPet.ChoosePet(new DelegateOnChoosePet(OnChangeAlivePetCallback));
        }
        else
        {
            JsonData jdata = new JsonData();
            jdata["fight"] = fight.fightId;
            jdata["pet"] = (pet == null ? "xx" : pet.guid);
            WorldProxy.instance.SendDataToServer("FighterChoosePet", jdata);
        }
    }

    /// <summary>
    /// Builds a PetData from the node's "pet" JSON and asks whether to forget a skill for the new
    /// skill "sk". The node is passed on so the later callbacks can read "pet", "sk" and "lv".
    /// </summary>
    void OnNodePetLearnSkill(FightVisualEffectNode node)
    {
        PetData pet = new PetData();
        pet.FromJsonData(node.jsonParam["pet"]);
        int newSk = node.GetIntParam("sk");
        DlgFight_ForgetOrNot.Show(pet, newSk, new DelegateOnForgetOrNot(OnForgetOrNot), node);
    }

    void OnNodePetEvo(FightVisualEffectNode node)
    {
        PetData pet = new PetData();
        pet.FromJsonData(node.jsonParam["pet"]);
        int evo = node.GetIntParam("evo");
    }

    /// <summary>
    /// A selection of 0 declines the new skill and ends the node at once. Any other value looks up
    /// the live pet in the current fight's own team by guid, so the forget dialog shows the skills
    /// that pet has now, not the snapshot in the node.
    /// </summary>
    void OnForgetOrNot(int sel, object param)
    {
        if (sel == 0)
        {
            AllNodesPlayed();
        }
        else
        {
            FightVisualEffectNode node = param as FightVisualEffectNode;
            PetData pet = new PetData();
            pet.FromJsonData(node.jsonParam["pet"]);
            PetData fpet = WorldProxy.instance.curFight.myFighter.team.Find(pet.guid);
            DlgSelSkillToForget.Show(fpet, node.GetIntParam("sk"), new DelegateReplaceSkill(OnSelSkillToForget), node);
        }
    }

    /// <summary>
    /// Sends the learn request to the server. "del" carries the skill being replaced, and "lv" is
    /// the level taken from the node.
    /// </summary>
    static void PetLearnSkillLvup(PetData pet, int lv, int skToLearn, int skToForget)
    {
        JsonData jdata = new JsonData();
        jdata["pet"] = pet.guid;
        jdata["sk"] = skToLearn;
        jdata["lv"] = lv;
        jdata["del"] = skToForget;
        WorldProxy.instance.SendDataToServer("PetLearnSkillInFight", jdata);
    }

    void OnSelSkillToForget(PetData pet, int skToForget, int skToLearn, object param)
    {
        StartCoroutine(PetReplaceSkill(pet, skToForget, skToLearn, param as FightVisualEffectNode));
    }

    /// <summary>
    /// A skToForget of 0 means the player gave up learning: one 1.5 s message is shown and nothing
    /// is sent. Otherwise a forget message and a learn message show 1.5 s apart, and the request
    /// goes out between them, about 3 s in total. Both paths end the node with AllNodesPlayed.
    /// </summary>
    IEnumerator PetReplaceSkill(PetData pet, int skToForget, int skToLearn, FightVisualEffectNode node)
    {
        if (skToForget == 0)
        {
            ShowActionDesc(string.Format(StrInfo.GetVal("{0}放弃了学习\n{1}"), pet.GetName(), SkillInfo.GetInfo(skToLearn).GetName()), 1.5f);
            yield return new WaitForSeconds(1.5f);
        }
        else
        {
            ShowActionDesc(string.Format(StrInfo.GetVal("{0}忘记了\n{1}"), pet.GetName(), SkillInfo.GetInfo(skToForget).GetName()), 1.5f);
            yield return new WaitForSeconds(1.5f);
            ShowActionDesc(string.Format(StrInfo.GetVal("{0}学会了\n{1}"), pet.GetName(), SkillInfo.GetInfo(skToLearn).GetName()), 1.5f);
            PetLearnSkillLvup(pet, node.GetIntParam("lv"), skToLearn, skToForget);
            yield return new WaitForSeconds(1.5f);
        }
        AllNodesPlayed();
    }

    void OnRenameReturn(object param)
    {
        AllNodesPlayed();
    }

    /// <summary>
    /// A null pet from the detail dialog means the player chose not to keep the pet. The guid in
    /// "p" is sent as RemovePet, the pet is removed locally as well, and the node ends. A non-null
    /// pet leads to a rename confirmation that carries the same JSON.
    /// </summary>
    void OnConfirmKeepFromPetDetail(PetData pet, object param)
    {
        if (pet == null)
        {
            JsonData json = param as JsonData;
            pet = WorldProxy.instance.mainRole.petMgr.Find((string)json["p"]);
            JsonData jdata = new JsonData();
            jdata["pet"] = pet.guid;
            WorldProxy.instance.SendDataToServer("RemovePet", jdata);
            WorldProxy.instance.mainRole.petMgr.RemoveByGuid(pet.guid);
            AllNodesPlayed();
        }
        else
        {
            DlgConfirm.Show(StrInfo.GetVal("confirm_rename_pet"), new OnDlgConfirmReturn(OnConfirmRenamePetReturn), param);
        }
    }

    /// <summary>
    /// Response 0 opens the rename dialog, and OnRenameReturn ends the node after it. Any other
    /// response sets "resp" to 0 and sends the JSON back using the protocol name stored in its
    /// "proto" field, then ends the node.
    /// </summary>
    void OnConfirmRenamePetReturn(object param, int response)
    {
        if (response == 0)
        {
            DlgRename.ShowRename(param as JsonData, new DelegateObjParam(OnRenameReturn));
        }
        else
        {
            JsonData json = param as JsonData;
            json["resp"] = 0;
            WorldProxy.instance.SendDataToServer((string)json["proto"], json);
            AllNodesPlayed();
        }
    }

    /// <summary>
    /// Applies one node's effect to the model and the view, based on the node type string. The
    /// ZSkill and ChgTeam checks are separate if statements ahead of the else-if chain. Because the
    /// type names differ, at most one branch still runs. node.where is a fight side, and helpers
    /// map it to a view slot through monitorFightSide.
    /// </summary>
    void PlayNode(FightVisualEffectNode node)
    {
        if (fight == null)
        {
            return;
        }
        if (Application.isEditor)
        {
            Debug.Log("PlayNode " + node.nodeType);
        }
        if (node.nodeType == "ZSkill")
        {
            ZSkillEffect.Play(node.GetStrParam("sk"));
        }

        if (node.nodeType == "ChgTeam")
        {
            fight.GetFighterAt(node.where).curTeam = node.GetIntParam("newTeam");
            if (Application.isEditor)
            {
                Debug.Log("chgTeam To " + fight.GetFighterAt(node.where).curTeam + "/" + fight.GetFighterAt(node.where).teamList.Count);
            }
        }
        if (node.nodeType == "NamePet")
        {
            // A positive "confirm" opens the pet detail dialog in mode 9, so the player first
            // decides whether to keep the pet. Without "confirm", the rename dialog opens directly
            // with no completion callback.
            if( node.GetIntParam("confirm") > 0 ){
                string pguid = (string)node.jsonParam["p"];
                PetData pet = DaldeDor.WorldProxy.instance.mainRole.petMgr.Find(pguid);
                DlgPetDetail.ShowFor(9, pet, new DelegateOnChoosePet(OnConfirmKeepFromPetDetail), node.jsonParam);
            }
            else
            {
                DlgRename.ShowRename(node.jsonParam, null);
            }
        }
        else if (node.nodeType == "Mega")
        {
            fight.GetFighterAt(node.where).megaEvo = 1;
        }
        else if (node.nodeType == "ChangeField")
        {
            // Both field and platform are overwritten before the reload, because RefreshField
            // reads platform to decide whether to load the platform images.
            fight.field.field = node.GetIntParam("f");
            fight.field.platform = node.GetIntParam("p");
            StartCoroutine(RefreshField());
        }
        else if (node.nodeType == "SetItem")
        {
            fight.GetFighterAt(node.where).curPet.item = node.GetIntParam("item");
        }
        else if (node.nodeType == "RefreshTemp")
        {
            fight.RefreshTempData(node.jsonParam);
            GetFightCtrlAt(0).RefreshPetUnder();
            GetFightCtrlAt(1).RefreshPetUnder();
        }
        else if (node.nodeType == "RefreshPets")
        {
            fight.RefreshPetsAndBuff(node.jsonParam);
            RefreshBallsAndYc();
        }
        else if (node.nodeType == "Snd4Cnd")
        {
            ResMgr.PlaySndForCond(node.GetStrParam("cnd"));
        }
        else if (node.nodeType == "PvpRes")
        {
            // Victory music and a message naming the loser play only when the winner is the
            // monitored side; a loss shows the winner's name. A winner value that matches neither
            // side shows nothing. The message lasts as long as the node.
            int winner = node.GetIntParam("winner");
            if (winner == fight.monitorFightSide)
            {
                ResMgr.cs.PlayMusic("bgm304");
                DlgFightMsg.Show(string.Format(StrInfo.GetFormatVal("成功打败了\n{0}"), (fight.GetFighterAt(1 - winner).GetOwner().id.name)), node.duration / 1000.0f);
            }
            else if (winner == (1 - fight.monitorFightSide))
            {
                DlgFightMsg.Show(string.Format(StrInfo.GetFormatVal("被{0}\n打败了!"), (fight.GetFighterAt(winner).GetOwner().id.name)), node.duration / 1000.0f);
            }
        }
        else if (node.nodeType == "BackToPC")
        {
            if (node.where == fight.GetDownFighter(0).myPos)
            {
                DlgFightLose.Show(node.GetStrParam("msg"));
            }
        }
        else if (node.nodeType == "PetLearnSkill")
        {
            OnNodePetLearnSkill(node);
        }
        else if (node.nodeType == "ChoosePet")
        {
            // Only the player matched by GetDownFighter(0) gets the dialog, and its callback ends
            // the node. For the other side, a 2 s waiting message shows and the node ends at once.
            if (node.where == fight.GetDownFighter(0).myPos)
            {
                DlgFight_SelPet.ChoosePet(new DelegateOnChoosePet(OnPetChoosed), node);
            }
            else
            {
                DlgFightMsg.Show(StrInfo.GetVal("等待对方选择精灵"), 2.0f);
                AllNodesPlayed();
            }
        }
        else if (node.nodeType == "ChangeDeadPet")
        {
            if (!fight.GetDownFighter(0).curPet.Alive())
            {
                DlgFight_SelPet.ChoosePet(new DelegateOnChoosePet(OnPetChoosed), node);
            }
        }
        else if (node.nodeType == "Music")
        {
            ResMgr.cs.PlayMusic(node.GetStrParam("music"));
        }
        else if (node.nodeType == "PetCry")
        {
            PetData pet = fight.GetFighterAt(node.where).curPet;
            PetDetail.PetCry(pet);
        }
        else if (node.nodeType == "NpcEnter")
        {
            // The second argument, 99999, is passed on to DlgNpcSE. OnDestroy hides that dialog.
            DlgNpcSE.Show(node.GetIntParam("npc"), 99999);
        }
        else if (node.nodeType == "NpcTalk")
        {
            DlgNpcTalkInFight.Show(node);
        }
        else if (node.nodeType == "FighterStat")
        {
            FighterStatChangeEff(node.where, node.GetIntParam("up"));
        }
        else if (node.nodeType == "FighterShake")
        {
            ShakeFighter(node.where);
        }
        else if (node.nodeType == "SkEff")
        {
            // Frame-based skill effect, positioned by side and offset by the node's "msDiff"
            // value.
            FramsEffect.Play(node.GetIntParam("sk"), node.where, node.GetIntParam("msDiff"));
        }
        else if (node.nodeType == "Snd")
        {
            string snd = node.GetStrParam("snd");
            if (!string.IsNullOrEmpty(snd))
            {
                ResMgr.PlaySnd(snd);
            }
        }
        else if (node.nodeType == "SE")
        {
            StartCoroutine(PlaySE(node));
        }
        else if (node.nodeType == "DeltaHp")
        {
            DeltaHp(node);
        }
        else if (node.nodeType == "ShowActionDesc")
        {
            ShowActionDesc(node.GetStrParam("msg"), node.duration / 1000.0f);
        }
        else if (node.nodeType == "FlashFighter")
        {
            FlashFighter(node.where);
        }
        else if (node.nodeType == "FighterLeave")
        {
            FighterLeave(node.where);
            GetFighterStateAt(node.where).RefreshBalls();
        }
        else if (node.nodeType == "FighterEnter")
        {
            if (Application.isEditor)
            {
                Debug.Log("FighterEnter " + node.GetStrParam("pet"));
            }
            FighterEnter(node.where, node.GetStrParam("pet"));
        }
        else if (node.nodeType == "FighterMoveToTarget")
        {
            GetFightCtrlAt(node.where).MoveToTarget();
        }
        else if (node.nodeType == "SpecAttrEffect")
        {
            SpecAttrEffect(node.where, node.GetIntParam("tx"));
        }
        else if (node.nodeType == "CatchPet")
        {
            StartCoroutine(FighterCatch(node.where, node.jsonParam));
        }
        else if (node.nodeType == "Escape")
        {
            if (node.GetIntParam("res") == 1)
            {
                ResMgr.PlaySndForCond("战斗逃跑");
            }
            fight.fightreports.Add("    " + node.GetStrParam("msg"));
        }
        else if (node.nodeType == "DeltaExp")
        {
            // The stored pet always takes the absolute "val". The bar animates by "exp" / 100 only
            // when that pet is on the field; for example, exp 250 animates by 2.5.
            string pguid = node.GetStrParam("pet");
            PetData pet = fight.GetFighterAt(node.where).team.Find(pguid);
            if (pet != null)
            {
                pet.exp = node.GetIntParam("val");
            }
            if (fight.GetFighterAt(node.where).curPet.guid == pguid)
            {
                GetFighterStateAt(node.where).DeltaExp(node.GetIntParam("exp") / 100.0f);
            }
        }
        else if (node.nodeType == "PetLevelUp")
        {
            //升级飘字
            ResMgr.PlaySndForCond("战斗等级提升了");
            string pguid = node.GetStrParam("pet");
            FighterProxy fp = fight.GetDownFighter(0);
            PetData pet = fp.team.Find(pguid);
            DlgFighterLevelUp.Show(pet, node.GetIntParam("lv"), null);
        }
        else if (node.nodeType == "StatLevel")
        {
            int idxLvl = node.GetIntParam("stat");
            int newLv = node.GetIntParam("lv");
            int deltaLv = node.GetIntParam("delta");
            // The absolute new level is stored for stat index "stat", and only the sign of "delta"
            // picks the up or down effect.
            fight.GetFighterAt(node.where).stat_level[idxLvl] = newLv;
            FighterStatChangeEff(node.where, deltaLv);
        }
        else if (node.nodeType == "AddBuff")
        {
            // The buff is added or updated by (buffId, pos). An existing buff is refreshed in
            // place, and that same instance is passed to the view, so the view and the table hold
            // one object.
            BuffData buff = new BuffData();
            buff.FromJsonData(node.jsonParam["bf"]);
            BuffData br = fight.FindBuff(buff.buffId, buff.pos);
            if (br == null)
            {
                fight.buffTable.Add(buff);
            }
            else
            {
                br.FromJsonData(node.jsonParam["bf"]);
                buff = br;
            }
            GetFighterStateAt(buff.pos).RefreshYc();
            GetFighterStateAt(buff.pos).RefreshBalls();
            UIFight.cs.RefreshWeather();
            GetFightCtrlAt(buff.pos).OnBuffAdd(buff);
        }
        else if (node.nodeType == "RefreshBuff")
        {
            BuffData nb = new BuffData();
            nb.FromJsonData(node.jsonParam["bf"]);
            // Only the first buff matching by id and side is updated; if none matches, the node
            // does nothing.
            foreach (BuffData b2 in fight.buffTable)
            {
                if (b2.buffId == nb.buffId && b2.pos == nb.pos)
                {
                    b2.FromJsonData(node.jsonParam["bf"]);
                    break;
                }
            }
        }
        else if (node.nodeType == "DelBuff")
        {
            BuffData buff = new BuffData();
            buff.FromJsonData(node.jsonParam["bf"]);
            foreach (BuffData b2 in fight.buffTable)
            {
                if (b2.buffId == buff.buffId && b2.pos == buff.pos)
                {
                    // The loop breaks right after Remove, so it stops before enumerating the
                    // changed collection. The view is still told about the parsed buff even when
                    // nothing matched.
                    fight.buffTable.Remove(b2);
                    break;
                }
            }
            GetFightCtrlAt(buff.pos).OnBuffDel(buff);
            UIFight.cs.RefreshWeather();
        }
        else if (node.nodeType == "PetOut")
        {
            GetFightCtrlAt(node.where).PetOut(node.GetIntParam("dir"));
        }
        else if (node.nodeType == "PetIn")
        {
            GetFightCtrlAt(node.where).PetIn(node.GetIntParam("dir"));
        }
        else if (node.nodeType == "PetData")
        {
            //宠物数据更新，比如增加暴击次数
            PetData pet = new PetData();
            pet.FromJsonData(node.jsonParam["pet"]);
            FighterProxy fp = fight.GetFighterAt(node.where);
            PetData p2 = fp.team.Find(pet.guid);
            // The info keys are compared before CloneFrom overwrites p2, so the model is reloaded
            // only when the pet's info key actually changed.
            bool chg = p2.info.GetKey() != pet.info.GetKey();
            p2.CloneFrom(pet);
            GetFighterStateAt(node.where).RefreshAll();
            if (chg)
            {
                GetFightCtrlAt(node.where).RefreshLook();
            }
        }
        else if (node.nodeType == "DestroyGO")
        {
            GameObject go = GameObject.Find(node.GetStrParam("GO"));
            if (go != null)
            {
                Destroy(go);
            }
        }
    }

    /// <summary>
    /// Catch sequence for a ball of type "ball" with "shake" wobbles. The throw plays for 0.65 s,
    /// then the background zooms and the far-side slot moves over 0.2 s. After another 0.45 s the
    /// target shrinks into the ball, and after 2.5 s more the throw effect is removed. The "pet"
    /// field decides the result: a non-empty value means success, and an empty one means the pet
    /// escapes.
    /// </summary>
    System.Collections.IEnumerator FighterCatch(int pos, JsonData json)
    {
        string pet = (string)json["pet"];
        int shakeTimes = (int)json["shake"];
        int ball = (int)json["ball"];
        string resPath = "catchse/";
        GameObject go = Instantiate(Resources.Load(resPath + "throwball_" + ball.ToString())) as GameObject;
        go.transform.parent = fightSeParent.transform;
        ResMgr.PlaySndForCond("战斗丢球到地");
        yield return new WaitForSeconds(0.85f - 0.20f);
        TweenScale.Begin(texBg.gameObject, 0.20f, new Vector3(1.55f, 1.35f, 1.0f));
        TweenPosition.Begin(texBg.gameObject, 0.20f, new Vector3(-260.0f, 310.0f, 0.0f));
        TweenPosition.Begin(fighterRoot[1], 0.20f, new Vector3(220.0f, -16.0f, 0.0f));
        yield return new WaitForSeconds(0.45f);
        GetFightCtrlAt(1).ScaleToBall();
        yield return new WaitForSeconds(2.50f);
        Destroy(go);
        // Each wobble loads prefab shakeball_{ball}_{n}, starting at n = 1; ball 2 with 3 shakes
        // uses shakeball_2_1 to shakeball_2_3. Each wobble lasts 0.8 s and its prefab is removed
        // 0.2 s later, or 0.3 s later for the last wobble.
        for (int i = 0; i < shakeTimes; i++)
        {
            string shakeRes = string.Format("shakeball_{0}_{1}", ball, i + 1);
            GameObject shake = Instantiate(Resources.Load(resPath + shakeRes)) as GameObject;
            shake.transform.parent = fightSeParent.transform;
            ResMgr.PlaySndForCond("战斗进球摇动");
            yield return new WaitForSeconds(0.8f);
            if (i < shakeTimes - 1)
            {
                Destroy(shake, 0.2f);
            }
            else
            {
                Destroy(shake, 0.3f);
            }
        }
        if (!string.IsNullOrEmpty(pet))
        {
            ResMgr.PlaySndForCond("战斗捕获成功");
            fight.fightreports.Add("    捕获成功！");
            GameObject ok = Instantiate(Resources.Load(resPath + "catchok_" + ball.ToString())) as GameObject;
            ok.transform.parent = fightSeParent.transform;
            Destroy(ok, 4.0f);
            ResMgr.cs.PlayMusic("bgm405");
            yield return new WaitForSeconds(4.0f);
        }
        else
        {
            // On escape, the pet scales back out, and the background zoom is undone over 0.2 s
            // before the escape effect is removed 0.4 s later.
            GameObject escape = Instantiate(Resources.Load(resPath + "PetOutBall")) as GameObject;
            escape.transform.parent = fightSeParent.transform;
            yield return new WaitForSeconds(0.7f);
            GetFightCtrlAt(1).ScaleToPos();
            TweenScale.Begin(texBg.gameObject, 0.20f, Vector3.one);
            TweenPosition.Begin(texBg.gameObject, 0.20f, new Vector3(0.0f, 352.0f, 0.0f));
            TweenPosition.Begin(fighterRoot[1], 0.20f, new Vector3(220.0f, -16.0f, 0.0f));
            fight.fightreports.Add("    捕获失败！");
            yield return new WaitForSeconds(0.4f);
            Destroy(escape);
        }
    }

    /// <summary>
    /// Shows the ability effect on the fighter's status panel and logs the pet and ability names.
    /// The line breaks in the logged text are removed so the report line stays on one line.
    /// </summary>
    void SpecAttrEffect(int pos, int specAttr)//前景效果添加
    {
        GetFighterStateAt(pos).ShowSpecAttrEffect(specAttr);
        fight.fightreports.Add("    " + string.Format(StrInfo.GetFormatVal("{0}的\n{1}"), fight.GetFighterAt(pos).curPet.GetName(), SpecAttrInfo.GetInfo(specAttr).GetName()).Replace("\n", string.Empty));
    }

    void FighterLeave(int pos)
    {
        GameObject goFighter = GetFighterGo(pos);
        FighterCtrl fighter = goFighter.GetComponent<FighterCtrl>();
        fighter.PetLeave();

        GetFighterStateAt(pos).SetFighterNoPet();
    }

    /// <summary>
    /// The model's current pet is switched before the view reads it. Both selection dialogs are
    /// closed here because the choice they offered has been made.
    /// </summary>
    void FighterEnter(int pos, string newPetGuid)
    {
        fight.GetFighterAt(pos).ChangePet(newPetGuid);
        GetFightCtrlAt(pos).PetChanged();
        GetFighterStateAt(pos).RefreshYc();
        DlgFight_SelPet.Close();
        DlgFight_SelPet2.Close();
    }

    /// <summary>
    /// Every on-screen action message is also added to fight.fightreports, indented and with its
    /// line breaks removed.
    /// </summary>
    void ShowActionDesc(string desc, float seconds)
    {
        DlgFightMsg.Show(desc, seconds);
        fight.fightreports.Add("    " + desc.Replace("\n", string.Empty));
    }

    /// <summary>
    /// HP is set to the absolute "CurHp" value; the status panel then animates from its shown
    /// value.
    /// </summary>
    void DeltaHp(FightVisualEffectNode node)
    {
        fight.fighters[node.where].curPet.hp = node.GetIntParam("CurHp");
        GetFighterStateAt(node.where).DeltaHp();
    }

    void ShakeFighter(int pos)
    {
        FighterCtrl fc = GetFightCtrlAt(pos);
        fc.Shake();
    }

    void FlashFighter(int pos)
    {
        FighterCtrl fc = GetFightCtrlAt(pos);
        fc.Flash();
    }

    /// <summary>
    /// A positive "up" plays the StatUp prefab and any other value plays StatDown. The effect is
    /// placed and scaled differently for the near side and the far side, and it is destroyed after
    /// 1.5 s.
    /// </summary>
    void FighterStatChangeEff(int pos, int up)
    {
        //属性增益减益
        string res = (up > 0 ? "StatUp" : "StatDown");
        GameObject eff = Instantiate(Resources.Load(res)) as GameObject;
        if (pos == fight.monitorFightSide)
        {
            eff.transform.localPosition = new Vector3(-0.304f, 0.422f, 0.0f);
            eff.transform.localScale = new Vector3(0.21f, 0.21f, 0.18f);
        }
        else
        {
            eff.transform.localPosition = new Vector3(0.346f, 0.670f, 0.0f);
            eff.transform.localScale = new Vector3(0.15f, 0.15f, 0.13f);
        }
        Destroy(eff, 1.5f);
        ResMgr.PlaySndForCond(up > 0 ? "战斗提升buff" : "战斗debuff");
    }
    public FighterCtrl GetFightCtrlAt(int pos)
    {
        GameObject fighter = GetFighterGo(pos);
        return fighter.GetComponent<FighterCtrl>();
    }

    /// <summary>
    /// Fight side to view slot: the monitored side is slot 0 and the other side is slot 1. For
    /// example, with monitorFightSide 1, pos 1 maps to slot 0 and pos 0 maps to slot 1. GetSeParent
    /// and GetFighterStateGo use the same mapping.
    /// </summary>
    public GameObject GetFighterGo(int pos)
    {
        return fighterRoot[pos == fight.monitorFightSide ? 0 : 1];
    }

    public GameObject GetSeParent(int pos)
    {
        return seParents[pos == fight.monitorFightSide ? 0 : 1];
    }

    public FighterStateInfo GetFighterStateAt(int pos)
    {
        GameObject fighterState = GetFighterStateGo(pos);
        return fighterState.GetComponent<FighterStateInfo>();
    }

    public GameObject GetFighterStateGo(int pos)
    {
        return fighterState[pos == fight.monitorFightSide ? 0 : 1];
    }

    /// <summary>
    /// Stores the side's fight-wide and per-round remaining time from "sf" and "sr", then redraws
    /// its timer.
    /// </summary>
    public void OnFighterTime(WorldEvent oneEvent)
    {
        int pos = oneEvent.GetJsonInt("pos");
        FighterProxy fp = fight.GetFighterAt(pos);
        fp.secFight = oneEvent.GetJsonInt("sf");
        fp.secRound = oneEvent.GetJsonInt("sr");
        GetFighterStateAt(pos).RefreshTime();
    }

    void RefreshBallsAndYc()
    {
        GetFighterStateAt(0).RefreshBalls();
        GetFighterStateAt(1).RefreshBalls();
        GetFighterStateAt(0).RefreshYc();
        GetFighterStateAt(1).RefreshYc();
    }

    /// <summary>
    /// Turn timers are redrawn only in PvP (fightType 2). Every round adds a header with the round
    /// number to fightreports.
    /// </summary>
    void OnFightRoundBegin(WorldEvent oneEvent)
    {
        if (fight.fightType == 2)
        {
            GetFighterStateAt(0).RefreshTime();
            GetFighterStateAt(1).RefreshTime();
        }
        RefreshBallsAndYc();
        fight.fightreports.Add(string.Format("第{0}回合", fight.round));
    }

    void OnFightNodes(WorldEvent oneEvent)
    {
    }

    /// <summary>
    /// Always updates the monitored side. Data for the pet on the field is cloned into it;
    /// otherwise it goes to the team member with the same guid.
    /// </summary>
    void OnRefreshPetInFight(WorldEvent oneEvent)
    {
        if (Application.isEditor)
        {
            Debug.Log("RefreshPetInFight");
        }
        int pos = fight.monitorFightSide;
        PetData newData = new PetData();
        newData.FromJsonData(oneEvent.json);
        PetData oldData = fight.GetFighterAt(pos).curPet;
        if (oldData != null && newData.guid == oldData.guid)
        {
            oldData.CloneFrom(newData);
            if (Application.isEditor)
            {
                Debug.Log("CloneFrom newData");
                Debug.Log(oldData.skills[3]);
            }
        }
        else
        {
            if (Application.isEditor)
            {
                Debug.Log("what the fuck");
            }
            fight.GetFighterAt(pos).team.Find(newData.guid).CloneFrom(newData);
        }
        GetFighterStateAt(pos).RefreshAll();
    }

    /// <summary>
    /// Chooses the seL2R variant when the acting side is the monitored side and seR2L otherwise.
    /// The effect is loaded from bundle "se/" + name, falling back to Resources "SE/" + name, and
    /// nothing is spawned if both fail. A positive "repos" places it over the acting pet.
    /// </summary>
    System.Collections.IEnumerator PlaySE(FightVisualEffectNode node)
    {
        string snd = node.GetStrParam("snd");
        bool repos = node.GetIntParam("repos") > 0;
        string seRes = (fight.monitorFightSide == node.where ? node.GetStrParam("seL2R") : node.GetStrParam("seR2L"));
        string abName = "se/" + seRes;
        if (Application.isEditor)
        {
            Debug.Log("seRes=" + seRes);
        }
        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }
        AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
        GameObject sePrefab = null;
        if (ab != null)
        {
            sePrefab = ab.LoadAsset<GameObject>(seRes);
        }
        if (sePrefab == null)
        {
            sePrefab = Resources.Load("SE/" + seRes) as GameObject;
            if (Application.isEditor)
            {
                Debug.Log("PlaySE from resource " + seRes);
            }
        }
        if (sePrefab != null)
        {
            GameObject se = GameObject.Instantiate<GameObject>(sePrefab);
            se.name = seRes;
            se.transform.parent = fightSeParent.transform;
            if (repos)
            {
                if (fight.monitorFightSide == node.where)
                {
                    //我方精灵
                    se.transform.localPosition = new Vector3(-0.314f, 0.413f, 0.0f);
                }
                else
                {
                    //对方精灵
                    se.transform.localPosition = new Vector3(0.314f, 0.600f, 0.0f);
                }
            }

            if (!string.IsNullOrEmpty(snd))
            {
                ResMgr.PlaySnd(snd);
            }

            // A "loop" value of 0 means a one-shot effect, removed after the node duration with a
            // 2 s minimum: 800 ms lasts 2 s, and 3500 ms lasts 3.5 s. A looping effect stays until
            // OnDestroy clears fightSeParent.
            if (node.GetIntParam("loop") == 0)
            {
                float t = node.duration / 1000.0f;
                if (t < 2.0f)
                {
                    t = 2.0f;
                }
                Destroy(se, t);
            }
        }
    }

    /// <summary>
    /// Static entry point, called before any monitor exists. A null argument means a live fight:
    /// the static record is cleared and the world's current fight is used. A record means a replay
    /// of that record's fight. Music is chosen by fightType: 0 is random, 1 uses the NPC's track or
    /// a random one, and 2 is fixed. PvP opens a dialog based on state, or the VS screen for a
    /// replay, and other types run a black transition.
    /// </summary>
    public static void Show(FightRecordProxy fr = null)
    {
        DlgUtil.HideDlg("Dlg/DlgGuild");
        FightProxy fight = WorldProxy.instance.curFight;
        if (fr == null)
        {
            record = null;
        }
        else
        {
            record = fr;
            fight = fr.fight;
        }
        if (fight.fightType == 0)
        {
            //随机音乐
            musicIdx = MyRandom.Rand(100) % 2;
            string[] mls = new string[] { "BGM401", "BGM403" };
            fight.music = mls[musicIdx];
        }
        else if (fight.fightType == 1)
        {
            int idNpc = fight.npcId;
            DaldeDor.NpcFightInfo nf = DaldeDor.NpcFightInfo.GetInfo(idNpc);
            if (nf != null)
            {
                fight.music = nf.music_fight;
            }
            else
            {
                fight.music = ((MyRandom.Rand(100) % 2) == 0 ? "BGM401" : "BGM403");
            }
        }
        else if (fight.fightType == 2)
        {
            fight.music = "BGM303";
        }

        //进入过场动画阶段
        if (fight.fightType == 2)
        {
            if (fr == null)
            {
                //pvp直接打开界面
                if (fight.state == "WaitOrderPets")
                {
                    DlgPvp_OrderPets.Show(fight);
                }
                else if (fight.state == "WaitSelPets")
                {
                    DlgPvp_SelPets.Show(fight);
                }
                else
                {
                    DlgUtil.ShowDlg("Dlg/PanelFight", true);
                }
            }
            else
            {
                //pvp回放，显示Pvp_Vs
                DlgPvp_VS.Show(fight);
            }
        }
        else
        {
            SE_BlackToFight.DoEffect();
        }
        if (DlgChat.cs != null)
        {
            DlgChat.cs.TweenShow(false);
        }
        ResMgr.cs.PlayMusicLoop();
        // This is a static method with no MonoBehaviour of its own, so the background preload runs
        // as a coroutine on ResMgr. That lets loading begin before the fight panel and its monitor
        // exist.
        ResMgr.cs.StartCoroutine(ResMgr.cs.PrepareFightBg(fight));
        DlgDarking.BeginLight();
    }

    /// <summary>
    /// Hides the fight panel and asks Unity to release assets that are no longer referenced.
    /// </summary>
    public static void Hide()
    {
        DlgUtil.HideDlg("Dlg/PanelFight");
        Resources.UnloadUnusedAssets();
    }
}
