/*
 * A persistent Unity singleton that sits between the world proxy and the scene. Start creates the
 * world proxy, hooks up its logging, routes entity messages into a per-object queue and begins a
 * 3-second ping. Each Update delivers the queued GameObject messages, advances the world, takes at
 * most one world event and sometimes sends a timing report. Each event is preprocessed by name
 * into dialog, sound or pet handling. One frame later it goes to the GameObjects registered in
 * eventMonitor, while post-processing runs straight away. Update uses world without a null check,
 * so Start must have run on this instance first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DaldeDor;
using MMONetworkFrame;
using LitJson;
using SLua;

[CustomLuaClass]
public class WorldHost : MonoBehaviour  {
    /// <summary>
    /// Holds the last event fetched in Update; ProcessEvent and its helpers take the event as a
    /// parameter that shadows this field.
    /// </summary>
    WorldEvent oneEvent;
    /// <summary>
    /// The surviving instance, set in Awake and cleared in OnDestroy only by that same instance.
    /// </summary>
    public static WorldHost cs = null;
    WorldProxy world;
    /// <summary>
    /// Maps an event name to the objects that receive "On"+name. Destroyed objects are removed
    /// lazily when SendMessageToMonitors next walks that list.
    /// </summary>
    Dictionary<string, List<GameObject>> eventMonitor = new Dictionary<string, List<GameObject>>();    // 监听unity消息的脚本
    /// <summary>
    /// Realtime of the last timing report. Update measures the report interval from it and sends it
    /// as s0.
    /// </summary>
    float tLastRealtimeSinceStartup = 0f;
    /// <summary>
    /// Sum of unscaled frame deltas since the last report, sent as "elasped" so it can be compared
    /// with the realtime span s1 minus s0.
    /// </summary>
    float timeElasped = 0;

	/// <summary>
	/// Both readers and writers lock this dictionary before touching it.
	/// </summary>
	Dictionary<GameObject, List<string>> objViewMsgs = new Dictionary<GameObject, List<string>>();	// 本帧待发送出去的消息

    DateTime dtLastPlaySnd = DateTime.Now;

    void Awake()
    {
        // The first instance is kept and survives scene loads; any later copy destroys its own
        // GameObject.
        if (cs == null)
        {
            cs = this;
            GameObject.DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    public void BindLuaScript()
    {
    }

    public void Start()
    {
        // A duplicate that was destroyed in Awake skips setup, so only the kept instance owns a
        // world proxy.
        if( cs == this)
        {
            world = new WorldProxy();
            world.log = UnityEngine.Debug.Log;
            world.logError = UnityEngine.Debug.LogError;
            Connection.logError = UnityEngine.Debug.LogError;

			// Entity messages are not sent at once; they go into objViewMsgs and are delivered at
			// the start of the next Update.
			EntityProxy.sendMsg = this.SendMessageToGameObject;
            // The first ping comes 3 seconds after Start, then one every 3 seconds.
            InvokeRepeating("PingServer", 3f, 3f);

        }
    }

    /// <summary>
    /// Wall-clock time of the last report, sent as dt0. nextReportSeconds starts at 30 and is
    /// redrawn after each report.
    /// </summary>
    DateTime dtLast = DateTime.Now;
    float nextReportSeconds = 30f;
    void PingServer()
    {
        // A ping is skipped, not queued, while there is no live TCP connection.
        if( world!= null && world.tcpConn != null && world.tcpConn.Alive())
        {
            var data = new JsonData();
            data["proto"] = "Ping";
            data["t"] = Timer.TimestampNow();
            world.tcpConn.SendJson(data);
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // On regaining focus while a map is loaded, the connection is checked, since it may have
        // dropped while the app was in the background.
        if( hasFocus == true && world != null && world.curMap != null)
        {
            world.TestConnectionAlive();
        }

    }

    /// <summary>
    /// No default is given: an absent key, or a value of another JSON type, makes the lookup or
    /// cast throw.
    /// </summary>
    public static Int32 GetJsonInt(JsonData json, string key)
    {
        return (Int32)json[key];
    }

    public static String GetJsonStr(JsonData json, string key)
    {
        return (String)json[key];
    }

    void OnDestroy()
    {
        // The identity check stops a destroyed duplicate from clearing the kept instance's
        // reference.
        if( cs == this)
        {
            cs = null;
        }
    }

	/// <summary>
	/// 向unity发送消息，消息在下一次Update开始时发送。
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="msg"></param>
	void SendMessageToGameObject(object obj, string msg)
	{
		// Takes the same lock as ProcessCacheViewMessages, so a flush never sees a list that is
		// half added to.
		lock (objViewMsgs)
		{
			try
			{
				GameObject go = obj as GameObject;
				// A null obj, or one that is not a GameObject, is dropped without logging.
				if (go != null)
				{
					// Messages for one object keep their call order, and duplicates are kept, so
					// each copy is delivered.
					if (!objViewMsgs.ContainsKey(go))
					{
						objViewMsgs.Add(go, new List<string>());
					}
					objViewMsgs[go].Add(msg);
				}
			}
			catch (Exception ce)
			{
				Debug.LogError(ce.Message);
				Debug.LogError(ce.StackTrace);
			}
		}
	}

	void ProcessCacheViewMessages()
	{
		lock (objViewMsgs)
		{
			foreach (var kvp in objViewMsgs)
			{
				// An exception stops the rest of that object's messages, but other objects are
				// still served.
				try
				{
					if (kvp.Key != null)
					{
						foreach (var msg in kvp.Value) // 假设消息非常小 
						{
							kvp.Key.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				catch (Exception ce)
				{
					Debug.Log(ce.Message);
				}
			}
			// Clearing after every object has been handled means each queued message is sent at
			// most once, even if its delivery threw.
			objViewMsgs.Clear();
		}
	}

    public void Update ()
    {
		// Messages queued since the last frame reach their objects before the world advances.
		ProcessCacheViewMessages();

        world.Update(Time.unscaledDeltaTime);

        // The break limits this to one event per frame. Three queued events take three frames to
        // handle.
        while( (oneEvent = WorldProxy.instance.GetEvent())!=null)
        {
            ProcessEvent(oneEvent);
            break;
        }

        timeElasped += Time.unscaledDeltaTime;
        float curRealtime = Time.realtimeSinceStartup;
        // With the last report at 100s and an interval of 30, a frame at 131.2s reports s0=100 and
        // s1=131, then starts a new interval.
        if (curRealtime - tLastRealtimeSinceStartup > nextReportSeconds) {
            nextReportSeconds = MyRandom.Rand(20, 40);
            var data = new JsonData();
            data["s0"] = Convert.ToInt32(tLastRealtimeSinceStartup);
            data["s1"] = Convert.ToInt32(curRealtime);
            tLastRealtimeSinceStartup = curRealtime;
            data["elasped"] = Convert.ToInt32(timeElasped);
            timeElasped = 0;
            data["dt0"] = dtLast.ToString("yyyy-MM-dd HH:mm:ss");
            data["dt1"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            dtLast = DateTime.Now;
            data["t"] = Timer.TimestampNow();
            // The counters reset even when nothing is sent, which happens in the editor or before
            // a main role exists.
            if (WorldProxy.instance != null && WorldProxy.instance.mainRole != null && !Application.isEditor) {
                WorldProxy.instance.SendDataToServer("TimeCheck", data);
            }
        }
    }

    public void MonitorEvent(string eventName, GameObject go)
    {
        // A null object is ignored. The same object can be added twice and will then get each
        // event twice.
        if( go != null)
        {
            if (!eventMonitor.ContainsKey(eventName))
            {
                eventMonitor[eventName] = new List<GameObject>();
            }
            eventMonitor[eventName].Add(go);
        }
    }

    public void UnMonitorEvent(string eventName, GameObject go)
    {
        // The dictionary indexer throws if nothing was ever registered for eventName.
        eventMonitor[eventName].Remove(go);
    }


	void OnDisconnected() {
		// Dialogs and the fight monitor are closed first. A channel switch reconnects on its own.
		// An account switch or failed login clears both flags and shows login. Otherwise the
		// player is asked whether to reconnect.
		DlgUtil.HideAllDlg();
		FightMonitor.Hide();
        if( GameStart.switchChannel ) {
            GameStart.cs.AutoReconnect();
        } else {
            if( GameStart.switchAccount || GameStart.loginFailFlag ) {
                GameStart.switchAccount = false;
                GameStart.loginFailFlag = false;
                DlgLogin.Show();
            } else {
                DlgConfirm.Show(StrInfo.GetFormatVal("连接已断开！ 是否立即重新连接？"), OnConfirmAutoReconnect, null);
            }
        }
	}

    // 执行WorldEvent后的流程
    void PostProcessEvent(WorldEvent oneEvent) {
        if( oneEvent.eventName == "Disconnect" ) {
            OnDisconnected();
        }
    }

    // 自动重连服务器返回
    void OnConfirmAutoReconnect(object param, int resp)
    {
        // Response 0 reconnects only if a channel service is known; any other case falls back to
        // the login dialog.
        if (resp == 0 && !string.IsNullOrEmpty(UserBaseInfo.instance.channelService))
        {
            GameStart.cs.EnterGame();
        } else {
            DlgLogin.Show();
        }
    }

    // 执行WorldEvent前的预处理
    void PreprocessEvent(WorldEvent oneEvent)
    {
        // Event names not matched here do nothing at this stage but still reach the monitors.
        if (oneEvent.eventName == "FightStart") {
            FightMonitor.Show(null);
        } else if (oneEvent.eventName == "PlayFightRecord") {
            FightMonitor.Show(WorldProxy.instance.fightRecord);
        } else if( oneEvent.eventName== "EnterGameOK")
        {
            DlgBusy.Hide();
        }else if( oneEvent.eventName == "InitRole")
        {
            DlgBusy.Hide();
            DlgCreateRole.Show();
        }else if( oneEvent.eventName == "Json")
        {
        }else if( oneEvent.eventName == "DoLua")
        {
            DoLuaScript(oneEvent.GetJsonStr("lua"));
        }
        else if (oneEvent.eventName == "LoginRes")
        {
            DlgBusy.Hide();
            // Once the 5-second message closes, setting loginFailFlag before Shutdown makes
            // OnDisconnected, if it runs next, show login instead of the reconnect prompt.
            DlgMsg.Show((string)oneEvent.json["msg"], 5f, ()=> {
                if (GameStart.tcpClient != null) {
                    GameStart.loginFailFlag = true;
                    GameStart.tcpClient.Shutdown();
                }
            });
        }else if( oneEvent.eventName == "PlaySnd")
        {
            ResMgr.PlaySnd(oneEvent.GetJsonStr("snd"));
        }else if( oneEvent.eventName == "PlaySndInfo" )
        {
            ResMgr.PlaySndForCond(oneEvent.GetJsonStr("cond"));
        }else if( oneEvent.eventName == "RenamePet" ) {
            // A positive confirm value asks first. The event JSON is passed along so the callback
            // can open the rename dialog or decline.
            if( oneEvent.GetJsonInt("confirm") > 0 ) {
                DlgConfirm.Show(StrInfo.GetVal( "confirm_rename_pet" ), OnConfirmRenamePetReturn, oneEvent.json);
            }else {
                DlgRename.ShowRename(oneEvent.json, null);
            }
        }else if( oneEvent.eventName == "Item&Npc") {
            Int32 itemId = oneEvent.GetJsonInt("item");
            Int32 npcId = -1;
            // npc stays -1 when the key is missing, and -1 stops the item tip from showing.
            if( oneEvent.json.Keys.Contains("npc"))
            {
                // 有可能没有Npc服装，比如从商城添加
                npcId = oneEvent.GetJsonInt("npc");
            }
            if ( npcId >= 0){
                DlgTipsAddItem.Show(ItemInfo.GetInfo(itemId), npcId, (int)oneEvent.GetJsonInt("cnt"));
            }
        }else if( oneEvent.eventName == "PetData") {
            try
            {
                PetData petdata = new PetData();
                petdata.FromJsonData((JsonData)oneEvent.json["data"]);
                // A uid of 0 removes the pet by guid. Otherwise it is added or updated, and its
                // history is updated at the role's current map.
                if (petdata.uid == 0)
                {
                    WorldProxy.instance.mainRole.petMgr.RemoveByGuid(petdata.guid);
                }
                else
                {
                    RoleProxy roleProxy = WorldProxy.instance.mainRole;
                    // The analytics event fires only for a guid not yet held, before UpdateItem
                    // adds it.
                    if ( roleProxy.petMgr.Find(petdata.guid) == null ) {
                        GameStart.TDOnEvent("AddPet", "ID", petdata.ID.ToString());
                    }
                    roleProxy.petMgr.UpdateItem(petdata);
                    roleProxy.petHistoryMgr.UpdatePetHistory(petdata, roleProxy.pos.mapId);
                }
            }
            catch (Exception oe)
            {
                // Failures are written to ResMgr.sw when that writer exists; otherwise they are
                // dropped.
                if (ResMgr.sw != null)
                {
                    ResMgr.sw.WriteLine("WorldHost.PetData {0}\n{1}", oe.Message, oe.StackTrace);
                }
                if (ResMgr.sw != null)
                {
                    ResMgr.sw.Flush();
                }
            }
        }else if( oneEvent.eventName == "Prop" ) {
            String prop = oneEvent.GetJsonStr("prop");
            String val = oneEvent.GetJsonStr("val");
            // 因为有其他地方监听了Prop消息，所以这里不需要处理。
        }else if( oneEvent.eventName == "ShowUI" ) {
            OnShowUI(oneEvent);
        }else if( oneEvent.eventName == "CloseUI" ) {
            OnCloseUI(oneEvent);
        }else if( oneEvent.eventName == "WhisperTo" ) {
            WhisperTo( oneEvent.GetJsonInt("role") );
        }else if( oneEvent.eventName == "BoxAward") {
            var boxContent = new BoxContent();
            boxContent.FromJsonData(oneEvent.json);
            DlgBoxAward.Show(boxContent);
        } else if (oneEvent.eventName == "OpenUrl") {
            GameStart.cs.OpenWebSite(oneEvent.GetJsonStr("url"));
        }
    }

    void OnShowUI(WorldEvent oneEvent)
    {
        string uiName = oneEvent.GetJsonStr("ui");
        bool isHideDiffentDlg = true;
        // Contains matches any name that includes DlgPetMgr, and such dialogs leave other open
        // dialogs visible.
        if (uiName.Contains("DlgPetMgr"))
        {
            isHideDiffentDlg = false;
        }
        GameObject go = DlgUtil.ShowDlg("Dlg/" + uiName, isHideDiffentDlg);
        // The dialog's InitDlg gets the whole event JSON, not just the ui name.
        go.SendMessage("InitDlg", oneEvent.json, SendMessageOptions.DontRequireReceiver);
        // resp=1表示需要返回
        Int32 resp = oneEvent.GetJsonInt("resp");
        // The server asks for an acknowledgement with resp greater than 0, and the event JSON is
        // echoed back as ShowUIDone.
        if( resp > 0) {
            WorldProxy.instance.SendDataToServer("ShowUIDone", oneEvent.json);
        }
    }

    void OnCloseUI(WorldEvent oneEvent)
    {
        string uiName = oneEvent.GetJsonStr("ui");
        // Find looks up the object by the same "Dlg/" path that OnShowUI uses.
        GameObject go = GameObject.Find("Dlg/" + uiName);
        if( go != null ) {
            GameObject.Destroy(go);
         } else {
            UnityEngine.Debug.Log("Cannot find ui Dlg/" + uiName);
        }
        // 返回消息给服务器
        Int32 resp = oneEvent.GetJsonInt("resp");
        if( resp > 0) {
            WorldProxy.instance.SendDataToServer("CloseUIDone", oneEvent.json);
        }
    }

    void OnConfirmRenamePetReturn(System.Object param, int response) {
        // Response 0 opens the rename dialog. Any other response sends the JSON back with resp=0
        // under its own proto name.
        if( response == 0 ) {
            DlgRename.ShowRename( param as JsonData, null );
        }else {
            JsonData json = param as JsonData;
            json["resp"] = 0;
            WorldProxy.instance.SendDataToServer( (string)json["proto"], json);
        }
    }

    public bool CheckSafeCode() {
        // Passes if the code was already verified or no SafeCode property is set. Otherwise it
        // prompts and returns false, so the caller must stop and wait for the server.
        if( WorldProxy.instance.mainRole.SafeCodeOK || string.IsNullOrEmpty(WorldProxy.instance.mainRole.propMgr.GetProp("SafeCode"))) {
            return true;
        }else {
            DlgInput.Show("请输入安全码", OnInputSafeCodeReturn, null);
            return false;
        }
    }

    void OnInputSafeCodeReturn(System.Object obj, String resp) {
        // An empty entry is treated as cancel and nothing is sent.
        if(string.IsNullOrEmpty(resp)) {
            return;
        }
        WorldProxy.instance.SendDataToServer("InputSafeCode", "code", resp);
    }

    public void DoLuaScript(string luaScriptFile) {
    }

    void ProcessEvent(WorldEvent oneEvent)
    {
        // Preprocessing and post-processing run now, but monitors get the event a frame later. So
        // disconnect dialogs from PostProcessEvent appear before monitors see the Disconnect
        // event.
        PreprocessEvent(oneEvent);

        StartCoroutine(CallOnRoleCardDelay(oneEvent));

        PostProcessEvent(oneEvent);
    }

    void SendMessageToMonitors(WorldEvent oneEvent)
    {
        if (eventMonitor.ContainsKey(oneEvent.eventName))
        {
            // Walking backward lets RemoveAt drop destroyed entries without skipping the next one.
            for (int i = eventMonitor[oneEvent.eventName].Count - 1; i >= 0; i--)
            {
                try
                {
                    GameObject monitor = eventMonitor[oneEvent.eventName][i];
                    if (monitor == null) // 监视对象被销毁了
                    {
                        eventMonitor[oneEvent.eventName].RemoveAt(i);
                    }
                    else
                    {
                        try {
                            // The receiver method name comes from the event, so a PetData event
                            // calls OnPetData with the WorldEvent.
                            monitor.SendMessage("On" + oneEvent.eventName, oneEvent, SendMessageOptions.DontRequireReceiver);
                        }catch (Exception ce)
                        {
                            if (ResMgr.sw != null)
                            {
                                ResMgr.sw.WriteLine("WorldEvent {0} {1}\n{2}", oneEvent.eventName, ce.Message, ce.StackTrace);
                            }
                            if (ResMgr.sw != null)
                            {
                                ResMgr.sw.Flush();
                            }
                        }
                    }
                }
                catch (Exception ee)
                {
                    if (ResMgr.sw != null)
                    {
                        ResMgr.sw.WriteLine("WorldEvent {0} {1}\n{2}", oneEvent.eventName, ee.Message, ee.StackTrace);
                    }
                    if (ResMgr.sw != null)
                    {
                        ResMgr.sw.Flush();
                    }
                }
            }
        }
    }

    IEnumerator CallOnRoleCardDelay(WorldEvent oneEvent)
    {
        // Holds delivery for one frame so the current frame's preprocessing and post-processing
        // finish first.
        yield return null;
        SendMessageToMonitors(oneEvent);
    }

    #region 玩家情感投射相关的功能
    public void WhisperTo(Int32 targetRoleId)
    {
        StartCoroutine(OpenChatAndWhisperTo(targetRoleId));
    }

    IEnumerator OpenChatAndWhisperTo(Int32 targetRoleId)
    {
        DlgChat.Show();
        // The chat dialog gets one frame after Show before DlgChat.cs is used to start the
        // whisper.
        yield return null;
        DlgChat.cs.WhisperTo(targetRoleId);
    }
    #endregion

    #region 宠物进化相关的功能

    // 宠物进化成功
    public void OnPetEvoDone(JsonData oriJson)
    {
        string guid = (string)oriJson["guid"];
        Int32 evo = (Int32)oriJson["evo"];
        Int32 petId = (Int32)oriJson["petId"];
        Int32 petIdex = (Int32)oriJson["petIdex"];
        PetData pet = WorldProxy.instance.mainRole.petMgr.Find(guid);
        PetInfo petInfo = PetInfo.GetInfo(petId, petIdex);
        // Only evo==1 asks the player. Any other value confirms at once, as if response 0 were
        // given.
        if (evo == 1) {
            DlgConfirm.Show(StrInfo.Format("{0}进化成{1}，确定进化完成，取消则放弃进化", pet.GetName(), petInfo.GetName()), OnConfirmEvo, oriJson);
        }else {
            OnConfirmEvo(oriJson, 0);
        }
    }

    void OnConfirmEvo(object obj, int resp)
   {
        JsonData json = obj as JsonData;
        // The dialog response is inverted for the server: 0 (confirm) sends res=1, and anything
        // else sends res=0.
        if (resp == 0)
        {
            json["res"] = 1;
        }
        else
        {
            json["res"] = 0;
        }
        WorldProxy.instance.SendDataToServer("PetEvoDone", json);
    }
    #endregion
}
