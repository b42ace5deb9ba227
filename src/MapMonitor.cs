/*
 * Drives the client's map view: it turns server world events into scene objects, dialogs and
 * replies sent back to the server. Start sets the static instance and registers a list of event
 * names, and every one of them has a matching On<Name> handler in this class. OnMapSaveData starts
 * DoLoadMapGameObject, which replaces curMapObject and then builds views for NPCs, map objects,
 * areas, plants and pick balls under it. The main role's object is parented to mapParent instead,
 * so it survives a map swap and is only deactivated while loading. The visualObjs, pickObjs and
 * plantObjs caches point into the current map, so they are cleared whenever that map is destroyed.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;
using DaldeDor;

[SLua.CustomLuaClass]
public class MapMonitor : MonitorBase
{
    /// <summary>
    /// Assigned in Start, not Awake, so static callers such as EnableMap find it null and do
    /// nothing until this component's first Start has run.
    /// </summary>
    public static MapMonitor cs;

    /// <summary>
    /// The instantiated map prefab. NPC, object, area, plant, pick ball, tap target and
    /// non-main-role views are all parented under it, so destroying it removes them together.
    /// </summary>
    private GameObject curMapObject;
    /// <summary>
    /// The main role's view. It lives under mapParent rather than curMapObject, which is why a map
    /// reload can hide it and show it again instead of recreating it.
    /// </summary>
    private GameObject mainRole;
    public GameObject goLogo;
    public GameObject goUILayer;


    public GameObject mapParent;
    /// <summary>
    /// Hidden in Start, ClearMap and on the "lightup" map prop; Update moves it to the main role's
    /// local position each frame.
    /// </summary>
    public GameObject goViewMask; //黑色蒙版，显示视野
    /// <summary>
    /// True from the start of DoLoadMapGameObject until all views are built and Step(100) has been
    /// shown; false again before the loading dialog is hidden.
    /// </summary>
    public bool bLoading = false;
    /// <summary>
    /// Seconds accumulated by Update; reset to zero each time it passes 300.
    /// </summary>
    private float timeInMap = 0f;

    /// <summary>
    /// Name-to-object cache filled by FindVisualObj. It holds references to scene objects inside
    /// curMapObject, so it must be cleared whenever that map is destroyed.
    /// </summary>
    Dictionary<string, GameObject> visualObjs = new Dictionary<string, GameObject>();//Map Instantiate objs
    /// <summary>
    /// Pick ball views keyed by MapPickInfo id, so Map_Pick events can remove a ball by id alone.
    /// </summary>
    Dictionary<int, GameObject> pickObjs = new Dictionary<int, GameObject>();
    /// <summary>
    /// Plant views keyed by the plant entry itself; RefreshPlantData uses it to refresh an existing
    /// view instead of creating a second one.
    /// </summary>
    Dictionary<MapPlantData, GameObject> plantObjs = new Dictionary<MapPlantData, GameObject>();

    /// <summary>
    /// Child index of the "UnderWaterLayer" object inside the loaded map; reset to 2 before each
    /// asset bundle map is scanned and left at 2 when no such child is found.
    /// </summary>
    public int underWaterLayer=2;
    public int shadowLayer = 16;

    /// <summary>
    /// Repositioned by RefreshTapMoveTarget and recreated on each map load; set to null whenever
    /// curMapObject is destroyed, because it is a child of that map.
    /// </summary>
    GameObject goTapTarget; //点屏幕走路时，戳一下的光圈

    GridPos mainRoleInitPos; //主角出生点

    void Awake()
    {
        // Scales uniformly by 1.732 times the screen height over 1280; a 720-pixel-high screen
        // gives 1.732 * 0.5625 ≈ 0.974.
        transform.localScale = new Vector3(1.732f, 1.732f, 1.732f) *(Screen.height/1280f);
    }
    // Use this for initialization
    void Start()
    {
        cs = this;
        // Takes the smaller of the width/720 and height/1280 ratios so the logo fits both axes;
        // 1440x1920 gives 2.0 and 1.5, so the scale is 1.5.
        float sfLogo = Screen.width / 720f;
        if ((Screen.width / 720f) > (Screen.height / 1280f))
        {
            sfLogo = Screen.height / 1280f;
        }
        goLogo.transform.localScale = new Vector3(sfLogo, sfLogo, sfLogo);

        goLogo.SetActive(true);
        goViewMask.SetActive(false);
        // Each name registered here has a handler named On plus that name in this class;
        // MapSaveData starts a map load and Disconnect tears the map down.
        MonitorEvent("MapSaveData");

        MonitorEvent("EnterMap");
        MonitorEvent("Disconnect");

        MonitorEvent("MapNpcData");
        MonitorEvent("MapObjData");

        MonitorEvent("Message");
        MonitorEvent("FlyToPos");
        MonitorEvent("RemoveEntity");

        MonitorEvent("ShowNpcTalk");
        MonitorEvent("ShowBillboard");

        MonitorEvent("CamNpc");

        MonitorEvent("PlantData");

        MonitorEvent("Map_Pick");

        MonitorEvent("Tutorial");

        MonitorEvent("PlaySE");
        MonitorEvent("BGM");
        MonitorEvent("RoleName");

        MonitorEvent("Emote");

        MonitorEvent("ShowShop");

        MonitorEvent("ShowPetLearnSkill");
        MonitorEvent("ShowConfirmDlg");
        MonitorEvent("ShowInputDlg");

        MonitorEvent("ShowTips");
        MonitorEvent("ChoosePet");

        MonitorEvent("ShowMsg");
        MonitorEvent("PetEvo");
        MonitorEvent("Lock");

        MonitorEvent("ShowMapObj");
        MonitorEvent("MapProp");

        MonitorEvent("Fishing");
        MonitorEvent("ShowPvpLvUp");
    }

    private void OnShowPvpLvUp(WorldEvent oneEvent)
    {
        DlgPvpLvup.Show(oneEvent.json);
    }

    void OnFishing(WorldEvent oneEvent)
    {
        DlgFishing.Show();
    }

    private void OnMapProp(WorldEvent oneEvent)
    {
        // Two independent checks on "prop": "lightup" hides the mask and the dark button,
        // "mapname" refreshes the map position shown in the top-right UI; any other value does
        // nothing.
        if (oneEvent.GetJsonStr("prop") == "lightup")
        {
            goViewMask.SetActive(false);
            if (UIMapDark.cs != null)
            {
                UIMapDark.cs.EnableBtnDark(false);
            }
        }

        if (oneEvent.GetJsonStr("prop") == "mapname")
        {
            if (MainUIRightTop.cs != null)
            {
                MainUIRightTop.cs.RefreshMapPos();
            }
        }
    }

    private void OnLock(WorldEvent oneEvent)
    {
        // Only a positive lockByScript closes these four dialogs; zero or a negative count leaves
        // the UI unchanged.
        if (WorldProxy.instance.mainRole.lockByScript > 0)
        {
            DlgUtil.HideDlg("Dlg/DlgMainMenu");
            DlgUtil.HideDlg("Dlg/DlgOtherRole");
            DlgUtil.HideDlg("Dlg/DlgItems");
            DlgUtil.HideDlg("Dlg/DlgPetsInBag");
        }
    }

    private void OnPetEvo(WorldEvent oneEvent)
    {
        DlgPetEvo.Show(oneEvent.json);
    }

    private void OnShowMsg(WorldEvent oneEvent)
    {
        // The callback closes over oneEvent, so "resp" is read from the event only when the
        // message finishes, and then passed to OnShowMsgFinish.
        DlgMsg.Show(oneEvent.GetJsonStr("msg"), oneEvent.GetJsonInt("sec"), delegate ()
        {
            OnShowMsgFinish(oneEvent.GetJsonData("resp"));
        });
    }

    void OnShowMsgFinish(JsonData resp)
    {
        // When resp is null no ShowMsgDone is sent, so a message without a response payload ends
        // silently.
        if (resp != null)
        {
            WorldProxy.instance.SendDataToServer("ShowMsgDone", resp);
        }
    }

    void OnChoosePet(WorldEvent oneEvent)
    {
        // The event JSON is handed to the picker as its callback parameter and comes back
        // unchanged to OnPetChoosed.
        DlgPetsInBag.ChoosePet(new DelegateOnChoosePet(OnPetChoosed), oneEvent.json, 2);
    }

    private void OnPetChoosed(PetData pet, System.Object param)
    {
        JsonData jdResp = param as JsonData;
        if (pet != null)
        {
            // The event JSON is reused as the reply: when a pet was chosen its guid is added as
            // "pet", and ChoosePet is sent either way, so a cancelled choice goes back without a
            // new "pet" value.
            jdResp["pet"] = pet.guid;
        }
        
        WorldProxy.instance.SendDataToServer("ChoosePet", jdResp);
    }

    void OnShowTips(WorldEvent oneEvent)
    {
        string title = oneEvent.GetJsonStr("title");
        string tips = oneEvent.GetJsonStr("tips");
        // A null or empty title selects the one-argument overload, so the dialog shows only the
        // tips text.
        if (string.IsNullOrEmpty(title))
        {
            DlgTips.Show(tips);
        }
        else
        {
            DlgTips.Show(title, tips);
        }
    }

    private void OnShowInputDlg(WorldEvent oneEvent)
    {
        DlgInput msg = DlgInput.Show(oneEvent.GetJsonStr("title"), new InputDlgCallback(OnInputDlgReturn), oneEvent.json);
        // Only a positive timeout sets lifeTime; zero or a missing value keeps the dialog's own
        // lifetime.
        if (oneEvent.GetJsonInt("timeout") > 0)
        {
            msg.lifeTime = oneEvent.GetJsonInt("timeout");
        }
    }

    void OnInputDlgReturn(System.Object param, string inputVal)
    {
        JsonData jdResp = param as JsonData;
        // The original event JSON comes back as param and is sent back with the typed text under
        // "resp", so the server gets all its own fields plus the answer.
        jdResp["resp"] = inputVal;
        WorldProxy.instance.SendDataToServer("InputDlgResp", jdResp);
    }

    void OnShowConfirmDlg(WorldEvent oneEvent)
    {
        DlgConfirm msg = DlgConfirm.Show(oneEvent.GetJsonStr("msg"), new OnDlgConfirmReturn(OnConfirmDlgReturn), oneEvent.json);
        if (oneEvent.GetJsonInt("timeout") > 0)
        {
            msg.lifeTime = oneEvent.GetJsonInt("timeout");
        }
    }

    void OnConfirmDlgReturn(System.Object param, int resp)
    {
        JsonData jdResp = param as JsonData;
        // Same reply pattern as the input dialog: the event JSON is echoed with the button result
        // stored as "resp".
        jdResp["resp"] = resp;
        WorldProxy.instance.SendDataToServer("ConfirmResp", jdResp);
    }

    private void OnShowPetLearnSkill(WorldEvent oneEvent)
    {
        // Starts the learn-skill chain. The same JsonData travels through every dialog in it, so
        // it must carry "sk", "pet" and "msg" for the later steps.
        DlgConfirm.Show(oneEvent.GetJsonStr("msg"), new OnDlgConfirmReturn(OnConfirmPetLearnSkill), oneEvent.json);
    }

    void OnConfirmPetLearnSkill(System.Object param, int resp)
    {
        JsonData jdParam = param as JsonData;
        // resp 0 is the confirm branch. Any other value opens a second confirmation whose callback
        // is OnRealGiveUp, with the same JsonData as its parameter.
        if (resp == 0)
        {
            //confirm learn skill
            int skId = (int)jdParam["sk"];
            // The pet is looked up by the guid in "pet"; if the main role no longer has it, the
            // chain stops here with nothing sent.
            PetData pd = WorldProxy.instance.mainRole.petMgr.Find((string)jdParam["pet"]);
            if (pd == null)
            {
                return;
            }
            // A pet with 4 or more skills goes through DlgSelSkillToForget, which calls
            // OnReplacePetSkill after a choice; otherwise that callback is run directly with 0 as
            // the skill to forget.
            if (pd.SkillCount >= 4) //需要忘记技能
            {
                DlgSelSkillToForget.Show(pd, skId, new DelegateReplaceSkill(OnReplacePetSkill), jdParam);
            }
            else
            {
                OnReplacePetSkill(pd, 0, skId, jdParam);
            }
        }
        else
        {
            //不学了，点击切按钮
            DlgConfirm.Show("就这样放弃学技能的机会，真的好吗？\n确定不学了？", new OnDlgConfirmReturn(OnRealGiveUp), jdParam);
        }
    }

    void OnRealGiveUp(System.Object obj, int resp)
    {
        JsonData jdParam = obj as JsonData;
        if (resp == 0)
        {
            //点确定
            if (jdParam.Keys.Contains("todoid"))
            {
                WorldProxy.instance.SendDataToServer("RemoveTodo", jdParam);
            }
        }
        else
        {
            //回到学技能提示
            DlgConfirm.Show((string)jdParam["msg"], new OnDlgConfirmReturn(OnConfirmPetLearnSkill), jdParam);
        }
    }

    //回调，宝可梦替换技能
    void OnReplacePetSkill(PetData pet, int skToForget, int skToLearn, System.Object callbackParam)
    {
        // skToLearn is not written here because "sk" is already in the JSON; only "pet" and "del"
        // are overwritten before PetLearnSkillInMap is sent.
        JsonData jdParam = callbackParam as JsonData;
        jdParam["pet"] = pet.guid;
        jdParam["del"] = skToForget;
        WorldProxy.instance.SendDataToServer("PetLearnSkillInMap", jdParam);
    }

    void OnShowShop(WorldEvent oneEvent)
    {
        ShopData sd = new ShopData();
        sd.FromJsonData(oneEvent.GetJsonData("shop"));
        DlgShop.Show(sd);
    }

    void OnEmote(WorldEvent oneEvent)
    {
        EntityIdData who = new EntityIdData();
        who.FromJsonData(oneEvent.GetJsonData("who"));
        int what = oneEvent.GetJsonInt("what");

        // Logs instead of throwing when the entity is unknown or has no GameObject view, so an
        // emote for an entity that has left the map is dropped.
        EntityProxy ep = WorldProxy.instance.curMap.FindEntity(who);
        if (ep != null)
        {
            GameObject epObj = ep.view as GameObject;
            if (epObj != null)
            {
                EmoteForEntity.ShowForEntity(epObj, what);
            }
            else
            {
                Debug.Log("EntityView null " + who.serial);
            }
        }
        else
        {
            Debug.Log("Entity not found. " + who.serial);
        }
    }

    void OnRoleName(WorldEvent oneEvent)
    {
    }

    void OnBGM(WorldEvent oneEvent)
    {
        string bgm = oneEvent.GetJsonStr("res");
        // A null or empty "res" falls back to the current map's own music.
        if (string.IsNullOrEmpty(bgm))
        {
            bgm = WorldProxy.instance.curMap.info.music;
        }
        
        ResMgr.cs.PlayMusic(bgm);
    }

    void OnPlaySE(WorldEvent oneEvent)
    {
        string sePrefab = oneEvent.GetJsonStr("se");
        string param = oneEvent.GetJsonStr("p");
        // Names without a slash are treated as living in the "se" folder: "hit" loads "se/hit",
        // while "fx/boom" is loaded as given.
        if (!sePrefab.Contains("/"))
        {
            sePrefab = "se/" + sePrefab;
        }
        GameObject seRes = Resources.Load(sePrefab) as GameObject;
        if (seRes != null)
        {
            GameObject goSe = Instantiate<GameObject>(seRes);
            // DontRequireReceiver means a prefab with no Play method is instantiated without an
            // error, and "p" is passed as the Play argument.
            goSe.SendMessage("Play", param, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnTutorial(WorldEvent oneEvent)
    {
        string title = oneEvent.GetJsonStr("title");

        // Loads "tutorial/" plus the title; when no such prefab exists the event is ignored.
        GameObject tuto = Resources.Load("tutorial/" + title) as GameObject;
        if (tuto != null)
        {
            GameObject goTutorial = Instantiate<GameObject>(tuto);
            goTutorial.SendMessage("Play", SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnCamNpc(WorldEvent oneEvent)
    {
        int npcIdConfig = oneEvent.GetJsonInt("num");
        EntityProxy ep = WorldProxy.instance.curMap.FindNpcById(npcIdConfig);
        MainRoleCtrl.SetCameraFollowEntity(ep);
    }

    void OnRemoveEntity(WorldEvent oneEvent)
    {
        EntityIdData eid = new EntityIdData();
        eid.FromJsonData(oneEvent.GetJsonData("eid"));
        // RemoveEntity removes the entity from the map model first; the view is destroyed only
        // when an entity was actually removed.
        EntityProxy ep = WorldProxy.instance.curMap.RemoveEntity(eid);
        if (ep != null)
        {
            GameObject epObj = ep.view as GameObject;
            Destroy(epObj);
        }
    }

    void OnPlantData(WorldEvent oneEvent)
    {
        RefreshPlantData();
    }

    void RefreshPlantData()
    {
        // Without a plant manager or a loaded map there is nothing to attach views to, so the call
        // returns; DoLoadMapGameObject calls it again once the map exists.
        if (WorldProxy.instance.mainRole.plantMgr == null)
        {
            return;
        }
        if (curMapObject == null)
        {
            return;
        }
        foreach (MapPlantData mpd in WorldProxy.instance.mainRole.plantMgr.listPlant)
        {
            // Only entries whose m equals the current map's saveData.mapId get a view; plants on
            // other maps are skipped.
            if (mpd.m == WorldProxy.instance.curMap.saveData.mapId)
            {
                // An entry that already has a view is refreshed in place; a new view is only built
                // when the entry has info.
                if (plantObjs.ContainsKey(mpd))
                {
                    plantObjs[mpd].GetComponent<BerryInMap>().RefreshPlant();
                }
                else if (mpd.info != null)
                {
                    GameObject npcRes = Instantiate(Resources.Load("prefab/berryInMap")) as GameObject;
                    npcRes.transform.parent = curMapObject.transform;
                    npcRes.transform.localScale = Vector3.one;
                    GridPos at = new GridPos(mpd.x, mpd.y);
                    // Grid coordinates are turned into local pixel coordinates by
                    // EntityProxy.GetPixelPos, the same conversion used for pick balls.
                    npcRes.transform.localPosition = EntityProxy.GetPixelPos(at);
                    npcRes.GetComponent<BerryInMap>().SetPlantData(mpd);
                    plantObjs.Add(mpd, npcRes);
                }
            }
        }
    }

    void OnMap_Pick(WorldEvent oneEvent)
    {
        Map_Pick mp = new Map_Pick();
        mp.FromJsonData(oneEvent.GetJsonData("data"));
        // Only the view is removed here, by the id inside "data"; an id with no ball is ignored by
        // RemovePickInfoObj.
        RemovePickInfoObj(mp.id);
    }

    void OnShowNpcTalk(WorldEvent oneEvent)
    {
        // Tap-to-walk movement is stopped first so the role does not keep walking while the talk
        // dialog is open.
        WorldProxy.instance.mainRole.StopMoveToTapGrid();
        NpcTalkData ntd = new NpcTalkData();
        ntd.FromJsonData(oneEvent.GetJsonData("data"));
        // The talk id is compared with the ConstVal "RobotCheckTalkId" value (the second argument
        // is its default); a match opens DlgTuringTest2 instead of the normal talk dialog.
        if (ntd.talk_id == DaldeDor.ConstVal.GetVal("RobotCheckTalkId", 1234567))
        {
            DlgTuringTest2.Show(ntd);
        }
        else
        {
            DlgTalk.Show(ntd);
        }
    }

    void OnShowBillboard(WorldEvent oneEvent)
    {
        string content = oneEvent.GetJsonStr("content");
        // "content" is a StringTable key, not display text; the message is shown with 10 as its
        // second argument.
        DlgMsg.Show(StringTable.GetStr(content), 10f, null);
    }

    public GameObject FindVisualObj(string obj_name)
    {
        // Cached names skip the scene search. This also lets an object be re-enabled later by
        // name, since GameObject.Find only finds active objects and a disabled one could not be
        // found again.
        if (visualObjs.ContainsKey(obj_name))
        {
            return visualObjs[obj_name];
        }
        // A miss is not cached, so a name that is not found is searched again on each call.
        GameObject retGO = GameObject.Find(obj_name);
        if (retGO != null)
        {
            visualObjs.Add(obj_name, retGO);
        }
        return retGO;
    }

    void OnShowMapObj(WorldEvent oneEvent)
    {
        string obj = oneEvent.GetJsonStr("obj");
        // Only "v" equal to 1 enables the object; any other value, including a missing one,
        // disables it.
        bool bEnable = (oneEvent.GetJsonInt("v") == 1);
        EnableVisualObj(obj, bEnable);
    }

    public void EnableVisualObj(string obj_name, bool bEnable)
    {
        GameObject go = FindVisualObj(obj_name);
        if (go != null)
        {
            go.SetActive(bEnable);
        }
    }

    void OnMessage(WorldEvent onEvent)
    {
        // Casts "message" directly, so a non-string value throws instead of showing a notice.
        string msg = (string)onEvent.json["message"];
        UINotice.ShowNotice(msg);
    }

    void ClearMap()
    {
        // goTapTarget is cleared with the map because it is a child of curMapObject and was
        // destroyed with it.
        if (curMapObject != null)
        {
            Destroy(curMapObject);
            curMapObject = null;
            goTapTarget = null;
        }
        if (mainRole != null)
        {
            Destroy(mainRole);
            mainRole = null;
        }
        // The caches hold references into the destroyed map, so they are emptied and the logo and
        // mask return to their pre-map state.
        visualObjs.Clear();
        pickObjs.Clear();
        plantObjs.Clear();
        goLogo.SetActive(true);
        goViewMask.SetActive(false);
        return;
    }

    /// <summary>
    /// Coroutine for one map load. Each stage is followed by a yield so the loading dialog can
    /// redraw between them, and each stage that can throw sits in its own try/catch outside any
    /// yield, because C# does not allow yield return inside a try block with a catch. The order
    /// matters: the old map is destroyed before unused assets are unloaded, the map exists before
    /// NPCs, objects and areas are parented to it, and MapLoaded is sent before those views are
    /// built.
    /// </summary>
    IEnumerator DoLoadMapGameObject()
    {
        // Progress markers are written to ResMgr.sw and flushed right away at each stage when it
        // is set.
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("DoLoadMapGameObject");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }
        bLoading = true;
        // The fade's object name is kept so it can be found and destroyed by name once the loading
        // dialog covers the screen.
        DlgDarking darkingCS = DlgDarking.BeginDark(2f);
        string darkingName = darkingCS.gameObject.name;
        yield return new WaitForSeconds(0.4f);

        UIMap.Show(false);
        // With the ConstVal "CloseDlgOnTransfer" value above zero (default 1), every dialog except
        // the fade is hidden.
        if (ConstVal.GetVal("CloseDlgOnTransfer",1) > 0)
        {
            DlgUtil.HideAllDlgExcept("Darking");
        }


        // The main role is only deactivated, because it lives under mapParent and is reused by the
        // new map.
        if (mainRole != null)
        {
            mainRole.SetActive(false);
        }
        TextAsset ta = Resources.Load<TextAsset>("tips");
        // Splits on both '\n' and '\r' with empty entries removed, so CRLF files do not yield
        // blank tips; one non-empty line is then chosen at random.
        string[] alltips = ta.text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        string tips = alltips[DaldeDor.MyRandom.Rand(alltips.Length)];
        yield return new WaitForSeconds(0.1f);
        DlgLoadingMap.Show(tips);
        DlgLoadingMap.Step(6);
        goLogo.SetActive(false);
        yield return null;

        // By now the loading dialog is up, so the fade started above is removed by the name
        // captured earlier.
        GameObject darkingGO = GameObject.Find(darkingName);
        if (darkingGO != null)
        {
            Destroy(darkingGO);
        }

        // The old map and every view under it are destroyed before UnloadUnusedAssets, so its
        // assets are no longer referenced when the unload runs.
        if (curMapObject != null)
        {
            Destroy(curMapObject);
            curMapObject = null;
            goTapTarget = null;
        }
        visualObjs.Clear();
        pickObjs.Clear();
        plantObjs.Clear();
        yield return null;

        DlgLoadingMap.Step(4);
        Resources.UnloadUnusedAssets();
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("UnloadUnusedAssets");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }

        yield return null;
        DlgLoadingMap.Step(4);

        transform.localPosition = new Vector3(9999,0,0);
        MapProxy curMap = WorldProxy.instance.curMap;
        GameStart.TDOnEvent("LoadMap", "id", curMap.info.GetName());
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("LoadMap {0}", curMap.info.GetName());
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }
        // Map data must finish loading before the pick data and prefab steps that read
        // curMap.info.
        yield return StartCoroutine(ResMgr.cs.LoadMapDataFromFile(curMap.info));
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("LoadMapDataFromFileDone");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }
        DlgLoadingMap.Step(4);
        yield return null;
        MapPickInfo.PrepareMapPickData(WorldProxy.instance.curMap.info);
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("PrepareMapPickDataDone");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }
        DlgLoadingMap.Step(4);
        yield return null;
        ResMgr.cs.PlayMusicLoop();
        bool bDark = (curMap.info.dark > 0 && curMap.saveData.propMgr.GetPropInt("lightup") == 0);
        bDark = false;
        goViewMask.SetActive(bDark);
        if (UIMapDark.cs != null)
        {
            UIMapDark.cs.EnableBtnDark(bDark);
        }
        // A prefab in Resources named after the numeric map id is used first, with id 1001 loading
        // "1001"; only when none exists does loading fall back to an asset bundle.
        GameObject prefab = Resources.Load(curMap.info.id + "") as GameObject;
        if (prefab != null)
        {
            curMapObject = Instantiate<GameObject>(prefab);
            curMapObject.transform.parent = mapParent.transform;
            curMapObject.transform.localScale = Vector3.one;
            curMapObject.transform.localPosition = Vector3.zero;

            DlgLoadingMap.Step(10);
            yield return null;
        }
        else
        {
            // The bundle name uses the save data's mapId modulo 100000, so mapId 2001005 gives
            // "map/1005".
            string prefabName = string.Format("map/{0}"
                , WorldProxy.instance.curMap.saveData.mapId % 100000
                );

            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("PrepareAssetBundle");
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }

            // Bundles that need preparing are prepared before LoadAssetBundle is called on the
            // same name.
            if (ResMgr.cs.AssetBundleNeedPrepare(prefabName))
            {
                yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(prefabName));
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("PrepareAssetBundleDone");
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }

            AssetBundle ab = ResMgr.cs.LoadAssetBundle(prefabName, false);
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("LoadAssetBundleDone");
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }

            DlgLoadingMap.Step(1);
            yield return null;
            if (ab != null)
            {
                // Dependencies are prepared and loaded one at a time, each followed by a progress
                // step and a frame yield, and kept in abs so they can be unloaded after the prefab
                // is instantiated.
                string[] deps = ResMgr.cs.GetAllDependencies(prefabName);
                if (ResMgr.sw != null)
                {
                    ResMgr.sw.WriteLine("GetAllDependenciesDone");
                }
                if (ResMgr.sw != null)
                {
                    ResMgr.sw.Flush();
                }

                DlgLoadingMap.Step(1);
                yield return null;
                AssetBundle[] abs = null;
                if (deps != null && deps.Length > 0)
                {
                    abs = new AssetBundle[deps.Length];

                    int idx = 0;
                    foreach (string depAb in deps)
                    {
                        if (ResMgr.sw != null)
                        {
                            ResMgr.sw.WriteLine("prepare depAb " + depAb);
                        }
                        if (ResMgr.sw != null)
                        {
                            ResMgr.sw.Flush();
                        }

                        if (ResMgr.cs.AssetBundleNeedPrepare(depAb))
                        {
                            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(depAb));
                        }
                        if (ResMgr.sw != null)
                        {
                            ResMgr.sw.WriteLine("prepare depAb done" + depAb);
                        }
                        if (ResMgr.sw != null)
                        {
                            ResMgr.sw.Flush();
                        }

                        abs[idx] = ResMgr.cs.LoadAssetBundle(depAb, false);
                        if (ResMgr.sw != null)
                        {
                            ResMgr.sw.WriteLine("loaddepAbdone ");
                        }
                        if (ResMgr.sw != null)
                        {
                            ResMgr.sw.Flush();
                        }
                        idx++;
                        DlgLoadingMap.Step(1);
                        yield return null;
                    }
                }

                // The asset name inside the bundle is the part after the last slash: "map/1005"
                // gives "1005".
                string prefabAsset = prefabName.Substring(prefabName.LastIndexOf('/') + 1);
                if (ResMgr.sw != null)
                {
                    ResMgr.sw.WriteLine("loadprefab " + prefabAsset);
                }
                if (ResMgr.sw != null)
                {
                    ResMgr.sw.Flush();
                }
                prefab = ab.LoadAsset<GameObject>(prefabAsset);
                DlgLoadingMap.Step(1);
                yield return null;
                // On failure the exception is logged and a message is shown whose callback opens
                // the login dialog.
                try
                {
                    GameObject go = Instantiate<GameObject>(prefab);
                    curMapObject = go;
                    curMapObject.transform.parent = mapParent.transform;
                    curMapObject.transform.localScale = Vector3.one;
                    curMapObject.transform.localPosition = Vector3.zero;
                }
                catch (SystemException e)
                {
                    if (ResMgr.sw != null)
                    {
                        ResMgr.sw.WriteLine("instantiate ex {0}\n{1} ", e.Message, e.StackTrace);
                    }
                    if (ResMgr.sw != null)
                    {
                        ResMgr.sw.Flush();
                    }
                    Debug.Log(e.Message);
                    Debug.Log(e.StackTrace);
                    DlgMsg.Show(StrInfo.Format("加载地图{0}失败!", WorldProxy.instance.curMap.info.GetName()), 10f, delegate ()
                    {
                        DlgLogin.Show();
                    });
                }

                if (ResMgr.sw != null)
                {
                    ResMgr.sw.WriteLine("unload ");
                }
                if (ResMgr.sw != null)
                {
                    ResMgr.sw.Flush();
                }
                DlgLoadingMap.Step(1);
                yield return null;
                // Unload(false) releases the bundles while keeping assets already loaded from
                // them, so the instantiated map stays intact.
                ab.Unload(false);
                if (abs != null)
                {
                    foreach (AssetBundle abInDeps in abs)
                    {
                        if (abInDeps != null)
                        {
                            abInDeps.Unload(false);
                        }
                    }
                }
                if (ResMgr.sw != null)
                {
                    ResMgr.sw.WriteLine("unloaddone ");
                }
                if (ResMgr.sw != null)
                {
                    ResMgr.sw.Flush();
                }
                DlgLoadingMap.Step(1);
                yield return null;
                //根据Map里每个物体在编辑器里的层号，计算真实层号
                underWaterLayer = 2;
                // Walks the map's top-level children in order and stops at the first null child.
                for (int iChild = 0; iChild < curMapObject.transform.childCount; iChild++)
                {
                    Transform child = curMapObject.transform.GetChild(iChild);
                    if (child != null)
                    {
                        // The first child named "UnderWaterLayer" sets underWaterLayer to its
                        // index and ends the scan, so children after it are not checked. Earlier
                        // children whose names contain both marker substrings have all their
                        // MeshRenderers moved to sorting layer "sl-role2".
                        if (child.name == "UnderWaterLayer")
                        {
                            underWaterLayer = iChild;
                            break;
                        }
                        else if (child.name.Contains("对象") && child.name.Contains("层"))
                        {
                            MeshRenderer[] mrs = child.GetComponentsInChildren<MeshRenderer>();
                            if (mrs != null)
                            {
                                foreach (MeshRenderer mr in mrs)
                                {
                                    mr.sortingLayerName = "sl-role2";
                                }
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                if (ResMgr.sw != null)
                {
                    ResMgr.sw.WriteLine("modifylayerdone ");
                }
                if (ResMgr.sw != null)
                {
                    ResMgr.sw.Flush();
                }
                DlgLoadingMap.Step(1);
                yield return null;

            }


            if (Application.isEditor)
            {
                Debug.Log("MapLoaded!");
            }
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("maploaded. ");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }

        DlgLoadingMap.Step(4);
        yield return null;

        JsonData jdMapLoaded = new JsonData();
        // MapLoaded carries the server timestamp and is sent as soon as the map object exists,
        // before the main role is reactivated and entity views are created.
        WorldProxy.instance.SendDataToServer("MapLoaded", "ts", Timer.SvrTimestampNow());

        DlgLoadingMap.Step(4);
        yield return null;

        // The main role kept from before the load is shown again only now that the new map exists
        // under mapParent.
        if (mainRole != null)
        {
            Debug.Log("Active MainRole.");
            mainRole.SetActive(true);
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("activemainrole ");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }

        DlgLoadingMap.Step(4);
        yield return null;

        //Create Npc
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("begincreatenpc ");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }
        try
        {
            // Returning true from the delegate continues the iteration over every NPC;
            // CreateViewForNpc catches its own exceptions and returns null on failure.
            WorldProxy.instance.curMap.npcMgr.DoEach(delegate (NpcProxy npc)
            {
                CreateViewForNpc(npc);
                return true;
            });
        }
        catch (System.Exception e)
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("{0}\n{1} ", e.Message, e.StackTrace);
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("createnpcdone ");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }
        DlgLoadingMap.Step(4);
        yield return null;

        //Create objs
        try
        {
            WorldProxy.instance.curMap.objMgr.DoEach(delegate (MapObjProxy obj)
            {
                CreateViewForObj(obj);
                return true;
            });
        }
        catch (System.Exception e)
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("{0}\n{1} ", e.Message, e.StackTrace);
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("createobjviewdone");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }
        DlgLoadingMap.Step(4);
        yield return null;

        //Create areas
        try
        {
            // Areas with an empty res get no view. Each created view is placed at the area's pixel
            // position and gets the same two monitors as map objects.
            WorldProxy.instance.curMap.areaMgr.DoEach(delegate (MapAreaProxy area)
            {
                if (!string.IsNullOrEmpty(area.res))
                {
                    GameObject objRes = Instantiate(Resources.Load("map_area/" + area.res)) as GameObject;
                    objRes.transform.parent = curMapObject.transform;
                    objRes.transform.localScale = Vector3.one;
                    objRes.transform.localPosition = area.GetPixelPos();
                    area.view = objRes;
                    objRes.AddComponent<MapObjMonitor>().SetEntity(area);
                    objRes.AddComponent<EntityMoveMonitor>().SetEntity(area);
                }
                return true;
            });
        }
        catch (System.Exception e)
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("{0}\n{1} ", e.Message, e.StackTrace);
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("create areas");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }
        DlgLoadingMap.Step(4);
        yield return null;

        //Tap Move Target
        try
        {
            // The tap marker is placed at the main role's current tap target, so it is correct
            // even before the first RefreshTapMoveTarget call.
            goTapTarget = Instantiate(Resources.Load("prefab/tapmovetarget")) as GameObject;
            goTapTarget.transform.parent = curMapObject.transform;
            goTapTarget.transform.localScale = Vector3.one;
            goTapTarget.transform.localPosition = WorldProxy.instance.mainRole.GetTapMoveTargetPixelPos();
        }
        catch (System.Exception e)
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("{0}\n{1} ", e.Message, e.StackTrace);
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("create tapmove done");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }

        yield return null;

        //Map Plant data
        try
        {
            // Runs now, after curMapObject exists; a PlantData event that arrived earlier returned
            // early because there was no map.
            RefreshPlantData();
        }
        catch (System.Exception e)
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("{0}\n{1} ", e.Message, e.StackTrace);
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("refreshplantdata done");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }
        DlgLoadingMap.Step(4);
        yield return null;

        //Create pickinfo object
        try
        {
            // Picks whose id the main role's mapPickMgr already holds are skipped, so only picks
            // not in that manager get a ball.
            foreach (MapPickInfo mpi in WorldProxy.instance.curMap.info.pickList)
            {
                if (WorldProxy.instance.mainRole.mapPickMgr.FindById(mpi.id) != null)
                {
                    continue;
                }
                else
                {
                    CreateViewForPickInfo(mpi);
                }
            }
        }
        catch (System.Exception e)
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("{0}\n{1} ", e.Message, e.StackTrace);
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("create pickinfo done");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }

        // The last progress call passes 100, after all views have been built.
        DlgLoadingMap.Step(100);
        yield return null;
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("step100");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }
        yield return null;

        // Cleared before the 0.2-second wait, so for that time the map counts as loaded while the
        // loading dialog is still shown.
        bLoading = false;

        yield return new WaitForSeconds(0.2f);
        // Hiding the loading dialog, restoring the dark button and checking the role state share
        // one try, so a throw in an earlier call skips the later ones.
        try
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("loadmaphide");
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
            DlgLoadingMap.Hide();
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("loadmaphidedone");
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
            if (UIMapDark.cs != null)
            {
                UIMapDark.cs.EnableBtnDark(bDark);
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("enablebtndarkdone");
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
            UIMapInteractive.cs.CheckMainRoleState();
        }
        catch (System.Exception e)
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("{0}\n{1} ", e.Message, e.StackTrace);
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("checkmainrolestatedone");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }
        yield return null;

        // LoadWhisper is requested only while the main role has no whisper manager.
        if (WorldProxy.instance.mainRole.whisperMgr == null)
        {
            WorldProxy.instance.SendDataToServer("LoadWhisper", "ts", Timer.TimestampNow());
        }

        GameStart.TDOnEvent("LoadMapDone", "id", curMap.info.GetName());
        yield return null;

        //map name effect
        try
        {
            MapNameEffect.Show();
        }
        catch (System.Exception e)
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("{0}\n{1} ", e.Message, e.StackTrace);
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.WriteLine("load map done");
        }
        if (ResMgr.sw != null)
        {
            ResMgr.sw.Flush();
        }

        // tsFirtEnterMap equal to zero marks the first map entry; it is set to the server time
        // before FirstEnterMap is sent, so later loads skip this block.
        if(WorldProxy.instance.mainRole.tsFirtEnterMap == 0)
        {
            WorldProxy.instance.mainRole.tsFirtEnterMap = Timer.SvrTimestampNow();
            WorldProxy.instance.SendDataToServer("FirstEnterMap", "ts", WorldProxy.instance.mainRole.tsFirtEnterMap);
        }
    }

    void OnMapSaveData(WorldEvent oneEvent)
    {
        // The "center" position is parsed before the load coroutine starts.
        mainRoleInitPos = new GridPos();
        mainRoleInitPos.FromJsonData(oneEvent.GetJsonData("center"));
        // Each MapSaveData event starts a new load coroutine.
        StartCoroutine(DoLoadMapGameObject());
    }

    public void OnShowOthersSettingChanged()
    {
        // Roles without a view get one only while showOthers is on; roles with a view lose it when
        // showOthers is off, except the main role, whose view is always kept.
        WorldProxy.instance.curMap.roleMgr.DoEach(delegate(RoleProxy role)
        {
            if(role.view == null)
            {
                if(GameSetting.showOthers)
                {
                    AddRole(role);
                }
            }
            else
            {
                // The view is set to null after destroying it so a later switch back on passes the
                // null check above and calls AddRole again.
                if(!GameSetting.showOthers && !role.IsMainRole()){
                    Destroy(role.view as GameObject);
                    role.view = null;
                }
            }
            return true;
        });
    }

    void OnEnterMap(WorldEvent oneEvent)
    {
        RoleProxy rp = WorldProxy.instance.curMap.roleMgr.Find(oneEvent.id.serial);
        if (rp == null)
        {
            Debug.Log("role null " + oneEvent.id.serial);
        }
        else
        {
            // The main role always gets a view; other roles only while showOthers is on. A role
            // missing from roleMgr is logged and skipped.
            if (rp.IsMainRole() || GameSetting.showOthers)
            {
                Debug.Log("AddRole " + rp.id.serial);
                AddRole(rp);
            }
            Debug.Log(rp.id.serial);
        }
    }

    GameObject CreateViewForPickInfo(MapPickInfo pickInfo)
    {
        try
        {
            Debug.Log("CreatePickInfo " + pickInfo.x + "," + pickInfo.y);

            if (pickInfo == null)
            {
                return null;
            }
            Debug.Log("CreateViewForPickInfo " + pickInfo.mapid);
            // The ball is named "Pick" plus the pick id, for example "Pick42".
            GameObject go = Instantiate(Resources.Load("prefab/ballInMap")) as GameObject;
            go.name = "Pick" + pickInfo.id;
            go.transform.parent = curMapObject.transform;
            go.transform.localScale = Vector3.one;
            GridPos gp = new GridPos(pickInfo.x, pickInfo.y);
            // Drawn 10 units below the grid cell's pixel position.
            go.transform.localPosition = EntityProxy.GetPixelPos(gp) + new Vector3(0f, -10f, 0f);
            // A duplicate id makes Add throw; the catch writes the error to ResMgr.sw and the
            // method returns null.
            pickObjs.Add(pickInfo.id, go);
            return go;
        } catch(System.Exception e)
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("CreateViewForPickInfo {0}\n{1}", e.Message, e.StackTrace);
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
        }

        return null;
    }

    public void RemovePickInfoObj(int pickId)
    {
        // Unknown ids are ignored, so repeated Map_Pick events for one id are harmless.
        if (pickObjs.ContainsKey(pickId))
        {
            Destroy(pickObjs[pickId]);
            pickObjs.Remove(pickId);
        }
    }

    void OnMapNpcData(WorldEvent oneEvent)
    {
        Debug.LogWarning("MapNpcData " + oneEvent.id.ToJsonData().ToJson());
        // A null result from the lookup or the cast is passed on, and CreateViewForNpc returns
        // null for it.
        NpcProxy np = WorldProxy.instance.curMap.FindEntity(oneEvent.id) as NpcProxy;
        CreateViewForNpc(np);
    }

    GameObject CreateViewForObj(MapObjProxy obj)
    {
        try
        {
            // The object's serial, as a string, is also the name of a matching object built into
            // the map prefab.
            string obj_name = obj.id.serial.ToString();
            // An object already in the map prefab is reused, and its monitors are added only when
            // missing; an existing component is rebound rather than duplicated.
            GameObject go = FindVisualObj(obj_name);
            if (go != null)
            {
                MapObjMonitor mom = go.GetComponent<MapObjMonitor>();
                if (mom == null)
                {
                    mom = go.AddComponent<MapObjMonitor>();
                }
                mom.SetEntity(obj);
                EntityMoveMonitor emm = go.GetComponent<EntityMoveMonitor>();
                if (emm == null)
                {
                    emm = go.AddComponent<EntityMoveMonitor>();
                }
                emm.SetEntity(obj);
            }
            else
            {
                // With no scene object, a view is built from "map_obj/" plus res; when res is
                // empty too, no view is made and the method returns null.
                if (!string.IsNullOrEmpty(obj.res))
                {
                    go = Instantiate(Resources.Load("map_obj/" + obj.res)) as GameObject;
                    go.transform.parent = curMapObject.transform;
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = obj.GetPixelPos();
                    go.name = obj_name;
                    go.AddComponent<MapObjMonitor>().SetEntity(obj);
                    go.AddComponent<EntityMoveMonitor>().SetEntity(obj);
                }
                Debug.Log("go not found.");
            }
            // obj.view is only overwritten when a view exists, so a failed lookup leaves any
            // earlier view in place.
            if (go != null)
            {
                obj.view = go;
            }
            return go;
        }
        catch (System.Exception e)
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("CreateViewForObj {0}\n{1}", e.Message, e.StackTrace);
            }
            if (ResMgr.sw != null)
            {
                ResMgr.sw.Flush();
            }
        }

        return null;
    }

    GameObject CreateViewForNpc(NpcProxy np)
    {
        try
        {
            if(np != null)
            {
                if (Application.isEditor)
                {
                    Debug.Log("npc_id=" + np.npc_id);
                }
                // The "res" prop has priority; otherwise res_mini from the base info's res_id is
                // used, and a missing base info or res_id of 0 or less leaves an empty name.
                string spriteName = np.propMgr.GetProp("res");
                if (string.IsNullOrEmpty(spriteName))
                {
                    NpcBaseInfo nbi = np.infoBase;
                    if (nbi != null && nbi.res_id > 0)
                    {
                        spriteName = NpcResInfo.GetInfo(nbi.res_id).res_mini;
                    }
                    else
                    {
                        spriteName = "";
                    }
                }
                // An NPC that already has a view is rebuilt from scratch, so a new NpcData event
                // can change its prefab or sprite.
                if (np.view != null)
                {
                    //车子等NPC可能会换形象
                    GameObject.Destroy(np.view as GameObject);
                }

                // vType 0 uses the plain NPC prefab; any other value uses the pet-style prefab
                // with its own animator.
                string npcPrefab = "npcInMap";
                if(np.vType != 0)
                {
                    npcPrefab = "NpcPetInMap";
                }

                GameObject npcRes = Instantiate(Resources.Load("prefab/" + npcPrefab)) as GameObject;
                np.view = npcRes;
                // The name joins npc_id, serial and entity name: npc_id 12, serial 345 and name
                // "guard" give "Npc12_345_guard".
                npcRes.name = "Npc" + np.npc_id + "_" + np.id.serial + "_" + np.id.name;
                npcRes.transform.parent = curMapObject.transform;
                npcRes.transform.localScale = Vector3.one;
                npcRes.transform.localPosition = Vector3.zero;

                //监视位置变化
                npcRes.GetComponent<EntityMoveMonitor>().SetEntity(np);

                // Sprite names get a folder prefix by prefab type; an empty name is passed as it
                // is, without the prefix.
                if(np.vType == 0)
                {
                    NpcAnimator na = npcRes.GetComponent<NpcAnimator>();
                    na.SetEntity(np);

                    na.SetSpriteRes(string.IsNullOrEmpty(spriteName) ? spriteName : "npc_overworld/" + spriteName);

                    if(np.propMgr.GetPropInt("uw") > 0)
                    {
                        na.SetUnderWater(1);
                    }
                }
                else
                {
                    EntityAnimator eaNpcPet = npcRes.GetComponent<EntityAnimator>();
                    eaNpcPet.SetEntity(np);
                    // For pet-style NPCs always_moving is set from the pet info's am value when
                    // the sprite name maps to a pet; otherwise it keeps its current value.
                    PetInfo pi = NpcResInfo.GetPetInfoFromRes(spriteName);
                    if(pi != null)
                    {
                        np.always_moving = (pi.am > 0);
                    }
                    eaNpcPet.SetSpriteRes(string.IsNullOrEmpty(spriteName) ? spriteName : "daldedor_overworld/" + spriteName);

                    if (np.propMgr.GetPropInt("uw") > 0)
                    {
                        eaNpcPet.SetUnderWater(1);
                    }
                }
                // The second argument is true exactly when no sprite name was found.
                npcRes.GetComponent<NpcMonitor>().SetEntity(np, string.IsNullOrEmpty(spriteName));
                return npcRes;
            }
        }
        catch (System.Exception e)
        {
            if (ResMgr.sw != null)
            {
                ResMgr.sw.WriteLine("CreateNpc {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        return null;
    }

    void OnMapObjData(WorldEvent oneEvent)
    {
        // Events for entities that are not map objects fail the cast and are ignored.
        MapObjProxy m = WorldProxy.instance.curMap.FindEntity(oneEvent.id) as MapObjProxy;
        if (m != null)
        {
            CreateViewForObj(m);
        }
    }

    void Update()
    {
        // Every 300 seconds on the map, unused assets are unloaded unless the ConstVal
        // "NoUnloadUnusedAssets" value is set to something other than 0.
        timeInMap += Time.deltaTime;
        if (timeInMap > 300)
        {
            timeInMap = 0;
            if (ConstVal.GetVal("NoUnloadUnusedAssets", 0) == 0)
            {
                Resources.UnloadUnusedAssets();
            }
        }

        if(mainRole != null)
        {
            // Keeps the mask centred on the main role each frame.
            goViewMask.transform.localPosition = mainRole.transform.localPosition;
        }
        return;
    }

    void OnDisconnect(WorldEvent oneEvent)
    {
        ClearMap();
    }

    public GameObject AddRole(RoleProxy role)
    {
        GameObject goRole = Instantiate(Resources.Load("prefab/roleInMap")) as GameObject;
        role.view = goRole;
        // A new main role object replaces the old one, which is destroyed, and it is parented to
        // mapParent so a map reload does not destroy it; MainRoleCtrl is added only to the main
        // role.
        if (role.IsMainRole())
        {
            goRole.AddComponent<MainRoleCtrl>();
            goRole.transform.parent = mapParent.transform;
            if(mainRole != null)
            {
                Destroy(mainRole);
            }
            mainRole = goRole;
            mainRole.SetActive(true);
        }
        else
        {
            // Other roles go under curMapObject, so a map must already be loaded and they are
            // destroyed with it.
            goRole.transform.parent = curMapObject.transform;
        }
        goRole.transform.localScale = Vector3.one;
        goRole.transform.localPosition = Vector3.zero;
        goRole.GetComponent<EntityMoveMonitor>().SetEntity(role);
        goRole.GetComponent<RoleAni>().SetRoleEntity(role);
        goRole.GetComponent<RoleMonitor>().SetEntity(role);

        return goRole;
    }

    public void PlayGrassEffect(EntityProxy role)
    {
        GameObject oriPrefab = Resources.Load("prefab/grassEffect") as GameObject;
        GameObject go = Instantiate<GameObject>(oriPrefab);
        go.transform.parent = goUILayer.transform;
        go.transform.localScale = Vector3.one;
        // The effect is placed 8 units above the role's next position under goUILayer and removed
        // after 0.35 seconds.
        go.transform.localPosition = role.GetNextPos() + new Vector3(0f, 8f, 0f);
        Destroy(go, 0.35f);

        ResMgr.PlaySndForCond("地图草丛");
    }

    public static void EnableMap(bool bEnable)
    {
        // Does nothing until Start has set cs.
        if (cs != null)
        {
            cs.mapParent.SetActive(bEnable);
        }
    }

    private void OnFlyToPos(WorldEvent oneEvent)
    {
        StartCoroutine(DoFlyToPos(oneEvent.json));
    }

    private IEnumerator DoFlyToPos(JsonData pos)
    {
        // The fade starts first, and the position change is applied after the 1-second wait, while
        // the screen is dark.
        DlgDarking.BeginDark(1f);
        yield return new WaitForSeconds(1f);
        // After the move is applied from the event JSON, following pets are reset to the role's
        // new position.
        WorldProxy.instance.curMap.OnEntityMove(pos);
        WorldProxy.instance.mainRole.ResetFollowPetsPos();
        yield return null;
        yield return null;
    }

    public void RefreshTapMoveTarget()
    {
        if (goTapTarget != null)
        {
            goTapTarget.transform.localPosition = DaldeDor.WorldProxy.instance.mainRole.GetTapMoveTargetPixelPos();
            // The marker's sorting layer is copied from the main role's shadow sprite so both draw
            // on the same layer; this line needs mainRole to exist whenever goTapTarget does.
            goTapTarget.GetComponentInChildren<SpriteRenderer>().sortingLayerName = mainRole.GetComponent<RoleAni>().goShadow.GetComponent<SpriteRenderer>().sortingLayerName;
        }
    }
}
