/*
 * Runs the chat dialog: world and local channel tabs, private whisper conversations, message
 * sending and attaching pets or items as links. The dialog is a single instance kept in a static
 * field, and it is hidden by moving it to (2048, 2048) rather than being disabled, so Visible and
 * TweenShow judge visibility from its x position. Switching tabs rebuilds the list from the main
 * role's stored history in a coroutine, while incoming messages arrive through OnChatPublic and
 * OnChatPrivate. DoSend strips markup, resolves the channel and receiver, gathers pet attachments
 * from link tags and sends a "Chat" request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DaldeDor;
using UnityEngine;

/// <summary>
/// Inspector-wired dialog that takes world events through MonitorBase.
/// </summary>
public class DlgChat : MonitorBase
{
    public UIInput chatInput;
    public UIButton btnSend;
    public UIButton btnLaba;
    public UILabel labLabaCnt;
    public UIButton btnAttachment;
    public UILabel labNotice;
    public UIButton btnCloseNotice;
    public UIButton btnClose;

    /// <summary>
    /// channels, tabText, tabContent, tabList and tabSlider are parallel arrays indexed by tab: 0
    /// world, 1 local, 2 whisper.
    /// </summary>
    public UIToggle[] channels;
    public UILabel[] tabText;
    public UIWidget[] tabContent;
    public UIScrollView[] tabList;
    public UISlider[] tabSlider;
    public UISprite bgCenter;
    public UILabel labTopTitle;
    public UIButton btnPetInBag;
    public UIButton btnPetInComputer;
    public UIButton btnPetInPc2;
    public UIButton btnItems;
    public UIWidget containerBot; // 底部隐藏的按钮

    public GameObject goWhisperLeft;
    public GameObject goWhisperRight;
    public UILabel labWhisperTargetName;
    public UIButton btnBackToWhisperList;
    public UIScrollView listWhisperList;
    public UIScrollView listWhisperContent;

    public GameObject goNewChat;

    /// <summary>
    /// The live instance, or null when no dialog exists.
    /// </summary>
    public static DlgChat cs;

    /// <summary>
    /// Index of the selected tab, set only in OnChannelChanged from the toggle's name.
    /// </summary>
    private int curTab;
    private bool bUseLaba;
    /// <summary>
    /// Whisper conversation currently open in the content view, or null before one is chosen.
    /// </summary>
    private WhisperData wdCur;
	/// <summary>
	/// Tab label keys; the second is formatted with the player's channel number in Start.
	/// </summary>
	private string[] tabName = new string[]{"世界", "频道{0}", "私聊"};

    void Awake()
    {
        // Only the first instance claims the static slot.
        if (DlgChat.cs == null)
        {
            DlgChat.cs = this;
        }
    }

    public override void OnDestroy()
    {
        // Clears the slot only if this instance owns it, so destroying a second copy leaves the
        // live one registered.
        if (DlgChat.cs == this)
        {
            DlgChat.cs = null;
        }
        base.OnDestroy();
    }

    void Start()
    {
        labTopTitle.text = DaldeDor.StrInfo.GetVal("聊天");
        chatInput.onChange.Add(new EventDelegate(OnInputChange));
        chatInput.label.supportEncoding = true;
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
        btnSend.onClick.Add(new EventDelegate(OnBtnSend));
        btnLaba.onClick.Add(new EventDelegate(OnLaba));
        btnAttachment.onClick.Add(new EventDelegate(OnBtnAttach));
        btnPetInBag.onClick.Add(new EventDelegate(OnBtnPetInBag));
        btnPetInComputer.onClick.Add(new EventDelegate(OnBtnPetInComputer));
        btnPetInPc2.onClick.Add(new EventDelegate(OnBtnPetInPc2));
        btnItems.onClick.Add(new EventDelegate(OnBtnItems));
        btnBackToWhisperList.onClick.Add(new EventDelegate(OnBtnBackToWhisperList));
        btnCloseNotice.onClick.Add(new EventDelegate(DisableNotice));
        labNotice.gameObject.SetActive(false);
        // Requests the current chat warning with the current timestamp; the reply comes back as
        // the "ChatWarning" event monitored below.
        WorldProxy.instance.SendDataToServer("ChatWarning", "ts", DaldeDor.Timer.TimestampNow());

        for (int i = 0; i < channels.Length; ++i)
        {
            tabText[i].text = string.Format(StrInfo.GetVal(tabName[i]), UserBaseInfo.instance.myChannel);
            // The name starts with the tab index, and OnChannelChanged reads that single leading
            // digit back to learn which tab fired.
            channels[i].name = i + "channel";
            channels[i].onChange.Add(new EventDelegate(OnChannelChanged));
        }

        // OnChatWarning and OnItemData below take the WorldEvent for these two names.
        MonitorEvent("ChatWarning");
        MonitorEvent("ItemData");
		RefreshLaba();

        RefreshNewChat();
        // Polls the new-message flag every 2 seconds after a 2 second delay, on top of the
        // immediate refresh above.
        InvokeRepeating("RefreshNewChat", 2f, 2f);
    }

    void RefreshNewChat()
    {
        goNewChat.SetActive(WorldProxy.HasNewChat());
        UINotice.RefreshNewChatSign();
    }

    private void OnItemData(WorldEvent oneEvent)
    {
		RefreshLaba();
    }

    private void OnLaba()
    {
		DoSend(true);
    }

    private int GetLabaCount()
    {
		return WorldProxy.instance.mainRole.GetItemMgr().GetItemCount(ConstVal.GetVal("laba_itemid"));
    }

    private void RefreshLaba()
    {
		// Shows how many items with the configured "laba_itemid" the player holds; it is refreshed
		// whenever item data changes.
		labLabaCnt.text = GetLabaCount().ToString();
    }

    private void OnChatWarning(WorldEvent oneEvent)
    {
        labNotice.text = oneEvent.GetJsonStr("msg");
        labNotice.gameObject.SetActive(true);
        // The notice hides itself after 10 seconds unless the close button hides it sooner.
        Invoke("DisableNotice", 10);
    }

    private void DisableNotice()
    {
        labNotice.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sizes the centre panel to the space between a 208-unit top strip and an 86-unit bottom strip
    /// on a 640-unit layout, minus the bottom container's y offset. For a container at y = -520:
    /// 640 - 208 - 86 + 520 = 866 high, centred at y = 640 - 208 - 433 = -1; the list then gets 858
    /// and the slider 818.
    /// </summary>
    private void RecalcListHeight()
    {
        int topShow = 208;
        int botShow = 86;
        int heightCenter = 640 - topShow - botShow - System.Convert.ToInt32(containerBot.transform.localPosition.y);
        bgCenter.height = heightCenter;
        bgCenter.transform.localPosition = new Vector3(0f, 640 - topShow - heightCenter / 2);

        heightCenter -= 8;
        tabContent[curTab].height = heightCenter;
        // Only the current tab's list and slider are resized.
        tabList[curTab].panel.SetRect(0f, 0f, 720f, heightCenter);
        tabSlider[curTab].GetComponent<UIWidget>().height = heightCenter - 40;
    }

    private void OnBtnPetInBag()
    {
        DlgPetsInBag.ShowForChatAttach(OnPetSel, null).transform.parent = transform;
    }

    private void OnPetSel(PetData pet, object param)
    {
        if (pet != null)
        {
            // Appends a link tag carrying the pet guid; DoSend later treats a 36-character value
            // as a pet guid and attaches the pet's data.
            string origin = chatInput.value;
            string cur = origin + "[url="+pet.guid+"]["+pet.GetName()+"][/url]";
            chatInput.value = cur;
            // If the input changed the assigned text (for example by shortening it), the link
            // would be broken, so the original text is put back.
            if (chatInput.value != cur)
            {
                chatInput.value = origin;
            }
            // Toggles the attachment bar back after the pick.
            OnBtnAttach();
        }
    }

    private void OnBtnPetInComputer()
    {
        DlgPetMgr.ShowForChatAttach(OnPetSel, null).transform.parent = transform;
    }

    private void OnBtnPetInPc2()
    {
        // 开启第一层的box
        int DefaultPcOpenCount = 91;
        int boxIdMax = Mathf.Min(99, 90 + WorldProxy.instance.mainRole.propMgr.GetPropInt("pc2"));
        if (boxIdMax < DefaultPcOpenCount)
        {
            DlgMsg.Show("你还没有开启高级电脑", 3);
            return;
        }
        DlgPetMgr dpm = DlgPetMgr.ShowForChatAttach(OnPetSel, null).GetComponent<DlgPetMgr>();
        dpm.transform.parent = transform;
        dpm.pc = 2;
        dpm.boxIdMin = DefaultPcOpenCount;
        dpm.boxIdMax = boxIdMax;
        dpm.curBox = DefaultPcOpenCount;
    }

    private void OnBtnItems()
    {
        DlgItems.ShowForChatAttach(OnItemSel).transform.parent = transform;
    }

    /// <summary>
    /// Encodes an item id for a link tag as hex of itemId + (1234 + rnd) * 100 followed by rnd + 73
    /// as three hex digits, so the same item gives different strings. For itemId 5 and rnd 0:
    /// 123405 is "1e20d" and 73 is "049", giving "1e20d049".
    /// </summary>
    public static string ItemId2Str(int itemId)
    {
        int rnd = MyRandom.Rand(4000);
        return (itemId + (1234 + rnd) * 100).ToString("x") + (rnd + 73).ToString("x3");
    }

    /// <summary>
    /// Reverses ItemId2Str and returns 0 when the string is too short or not parsable hex. Tracing
    /// "1e20d049": the last three digits give 0x049 = 73, minus 73 is rnd 0; the rest gives 0x1e20d
    /// = 123405, minus 1234 * 100 is 5.
    /// </summary>
    public static int Str2ItemId(string str)
    {
        if (str.Length <= 4)
        {
            return 0;
        }

        // In the editor a six-character string is read as a plain decimal item id.
        if (Application.isEditor && str.Length == 6)  // DEBUG 临时方案
        {
            return System.Convert.ToInt32(str);
        }

        int rndPart = 0;
        try
        {
            // Convert.ToInt32 with base 16 accepts the "0x" prefix, so the added "0x0" does not
            // change the value.
            rndPart = Convert.ToInt32("0x0" + str.Substring(str.Length - 3), 16);
            rndPart -= 73;
            int itemId = System.Convert.ToInt32("0x0" + str.Substring(0, str.Length - 3), 16);
            itemId -= (1234 + rndPart) * 100;
            return itemId;
        }
        catch (Exception e)
        {
        }
        return 0;
    }

    private void OnItemSel(int itemId)
    {
        ItemInfo info = ItemInfo.GetInfo(itemId);
        string origin = chatInput.value;
        string cur = origin + "[url=" + ItemId2Str(itemId) + "]["+info.GetName()+"][/url]";
        chatInput.value = cur;
        if (chatInput.value != cur)
        {
            chatInput.value = origin;
        }
        OnBtnAttach();
    }

    IEnumerator RefreshPublic(EChannel ch)
    {
        // 0 - 世界 1 - 城镇 2 - 私聊
        int idx = ch == EChannel.Local ? 1 : 0;
        // Old rows are cleared for the tab whether or not any history exists.
        NGUITools.DestroyChildren(tabList[idx].transform);

        if (WorldProxy.instance.mainRole.chatHistory != null)
        {
            // Unity destroys objects only at the end of the frame, so the rows are re-added one
            // frame later to avoid mixing with the dying ones.
            yield return null; // 等待destroy

            // chatHistory is indexed with the same 0 world, 1 local layout as the tabs.
            foreach (ProtocolChat pc in WorldProxy.instance.mainRole.chatHistory[idx])
            {
                OnChatPublic(pc);
            }
        }
    }

    public void OnChatPublic(ProtocolChat prot)
    {
        // 收到数据时再次过滤
        if (prot.channel == EChannel.Local || prot.channel == EChannel.World)
        {
            if (!GameSetting.enableChat)
            {
                return;
            }
            if (WorldProxy.instance.mainRole.blacklist.FindById(prot.sender.serial) != null)
            {
                return;
            }
            // Adds the row to the tab matching the message's channel, keeping at most "MaxChatHis"
            // rows (default 32).
            ChatItem.Create(tabList[prot.channel == EChannel.Local ? 1 : 0], prot, false, ConstVal.GetVal("MaxChatHis", 32));
        }
    }

    public void OnChatPrivate(WhisperData wd, ProtocolChat prot)
    {
        if (WorldProxy.instance.mainRole.blacklist.FindById(prot.sender.serial) != null)
        {
            return;
        }

        // Messages for a conversation that is not open are not drawn; only its list entry is
        // refreshed below.
        if (wdCur != null && wd.id == wdCur.id)
        {
            ChatItem.Create(listWhisperContent, prot, false, ConstVal.GetVal("MaxChatHis", 32));
            if (prot.sender.serial == wdCur.id)
            {
                // A message from the partner carries their current name, which replaces the title.
                labWhisperTargetName.text = prot.sender.name;
            }
            if (curTab == 2)
            {
                UpdateReadWhisperTime();
            }
        }

        // Whisper list entries are found by the GameObject name "WhisperItem" plus the
        // conversation id.
        GameObject objWhisperItem = GameObject.Find("WhisperItem" + wd.id);
        if (objWhisperItem != null)
        {
            objWhisperItem.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
        }
    }


    //------------------------------------------------
    /// 静态方法

    static public bool Visible()
    {
        // Shown means the dialog sits near x = 0; hidden dialogs are parked at x = 2048.
        return DlgChat.cs != null && DlgChat.cs.transform.localPosition.x < 10;
    }

    static private GameObject CreateIfNotExist()
    {
        if (DlgChat.cs == null)
        {
            GameObject go = DlgUtil.ShowDlg("Dlg/DlgChat");
            // Created off-screen so the following TweenShow(true) passes its already-shown check
            // and brings it in.
            go.transform.localPosition = new Vector3(2048, 2048);
            return go;
        }
        else
        {
            return DlgChat.cs.gameObject;
        }
    }

    static public void Show()
    {
        if (DlgChat.cs != null)
        {
            DlgChat.cs.TweenShow(true);
        }
        else
        {
            GameObject go = CreateIfNotExist();
            go.GetComponent<DlgChat>().TweenShow(true);
        }
    }

    public void TweenShow(bool bShow)
    {
        if (bShow)
        {
            // Already at the origin, so nothing to do; otherwise it jumps to the origin, marks the
            // open whisper read and hides the world dialog.
            if (Mathf.Abs(transform.localPosition.x) < 2f)
            {
                return;
            }
            transform.localPosition = Vector3.zero;
            UpdateReadWhisperTime();
            DlgUtil.HideDlg("Dlg/DlgWorld");
        }
        else
        {
            if (Mathf.Abs(transform.localPosition.x) > 1024)
            {
                return;
            }
            transform.localPosition = new Vector3(2048, 2048);
        }
    }

    public void OnBtnClose()
    {
        // The "CloseDlgChat" setting (default 1) picks between destroying the dialog and only
        // parking it off-screen, which keeps its state.
        if (ConstVal.GetVal("CloseDlgChat", 1) > 0)
        {
            Destroy(gameObject);
        }
        else
        {
            TweenShow(false);
        }
    }

    void Update()
    {

    }

    public void OnInputChange()
    {

    }

    public void OnBtnSend()
    {
		DoSend(false);
    }

	private void DoSend(bool bUseLaba)
	{
        string content = StrInfo.FilterEmoji(chatInput.value);
        if (string.IsNullOrEmpty(content))
        {
            return;
        }

        Debug.Log("FilterEmoji done");

        // With chat colour disabled, every [...] tag is removed except link tags. For "a[ff0000]b"
        // the '[' at 1 and ']' at 8 have no '[' between them, so "[ff0000]" is cut, giving "ab";
        // for "[x[y]" the first '[' is not the last before ']', so only it is cut. Link tags are
        // skipped by moving start past the next "[/url]". The loop stops after 32 passes.
        if (ConstVal.GetVal("EnableChatColor") == 0)
        {
            int start = 0;
            int lbrBeg = content.IndexOf('[', start);
            int cycle = 0;

            Debug.Log(content);

            while (lbrBeg >= 0)
            {
                ++cycle;
                if (cycle > 32)
                {
                    Debug.Log("loop > 32");
                    break;
                }
                if (lbrBeg + 5 <= content.Length && content.Substring(lbrBeg, 5) == "[url=")
                {
                    start = content.IndexOf("[/url]", start) + 6; // 6
                    lbrBeg = content.IndexOf('[', start);
                }
                else
                {
                    int rbrIdx = content.IndexOf(']', lbrBeg);
                    if (rbrIdx > 0)
                    {
                        int lbrlast = content.LastIndexOf('[', rbrIdx);
                        if (lbrlast == lbrBeg)
                        {
                            content = content.Remove(lbrBeg, rbrIdx - lbrBeg + 1);
                        }
                        else
                        {
                            content = content.Remove(lbrBeg, 1);
                        }
                        lbrBeg = content.IndexOf('[', start);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }


        ProtocolChat pc = new ProtocolChat();
        // 私聊需要显示each other，私聊本身不包含想关信息，需要靠conversation id和existing list的RoleCard里query
		if (curTab == 0 || curTab == 1)
		{
            if (!GameSetting.enableChat && ConstVal.GetVal("TipsOnDisableChat", 1) > 0)
            {
                DlgMsg.Show("你当前屏蔽了聊天", 3);
            }
			pc.channel = EChannel.Local;
			if (curTab == 0)
			{
				pc.channel = EChannel.World;
			}
            if (bUseLaba)
            {
                if (GetLabaCount() <= 0)
                {
                    DlgMsg.Show(StrInfo.GetFormatVal("缺少道具[喇叭]"), 3);
                    return;
                }
                else
                {
                    pc.channel = EChannel.World;
                }
            }
		}
        else if (curTab == 2)
        {
            pc.channel = EChannel.Whisper;
            if (wdCur == null)
            {
                return;
            }
            // Positive ids use the cached role card's full id when one is loaded; otherwise only
            // the serial is sent.
            if (wdCur.id > 0)
            {
                RoleCard pc_receiver = WorldProxy.instance.GetRoleCard(wdCur.id);
                if (pc_receiver != null)
                {
                    pc.receiver = pc_receiver.id;
                }
                else
                {
                    pc.receiver = new EntityIdData();
                    pc.receiver.serial = wdCur.id;
                }
            }
            else // 系统消息之类的，让服务器构建完整的EntityIdData
            {
                pc.receiver = new EntityIdData();
                pc.receiver.serial = wdCur.id;
            }
        }

		pc.sender = WorldProxy.instance.mainRole.id;
        // Walks every "[url=serial][text][/url]" tag: a tag with empty text has its markup removed
        // and the scan resumes where it began; a 36-character serial is looked up as a pet and, if
        // owned, its data is added to the attachments array. A tag missing its ']' or "[/url]"
        // shows an error, empties the input and stops the walk.
        int url = content.IndexOf("[url=");
        while (url >= 0)
        {
            int rNext = content.IndexOf("]", url);
            if (rNext < 0)
            {
                DlgMsg.Show("超链接错误,不能发送", 3);
                chatInput.value = string.Empty;
                break;
            }
            string serial = content.Substring(url + 5, rNext - url - 5);
            int urlend = content.IndexOf("[/url]", rNext);
            if (urlend < 0)
            {
                DlgMsg.Show("超链接错误,不能发送", 3);
                chatInput.value = string.Empty;
                break;
            }
            string textType = content.Substring(rNext + 1, urlend - rNext - 1);

            if (string.IsNullOrEmpty(textType)) // 空属性，去掉超链接
            {
                content = content.Remove(urlend, 6);
                content = content.Remove(url, rNext - url + 1);
                urlend = url;
            }
            else if (serial.Length == 36)
            {
                if (pc.attachments == null)
                {
                    pc.attachments = new LitJson.JsonData();
                    pc.attachments.SetJsonType(LitJson.JsonType.Array);
                }
                PetData petData = WorldProxy.instance.mainRole.petMgr.Find(serial);
                if (petData != null)
                {
                    pc.attachments.Add(petData.ToJsonData());
                }
            }

            url = content.IndexOf("[url=", urlend);
        }
        pc.content = content;
        pc.dt = System.DateTime.Now;

        // The badge check comes after the message is built; failing it returns before sending, so
        // the typed text stays in the input.
        if (ConstVal.GetVal("ChatNeedBadgeCnt", 0) > WorldProxy.instance.mainRole.badgeMgr.table.Count)
        {
            DlgMsg.Show(DaldeDor.StrInfo.Format("至少需要获得{0}个道馆徽章才能发言", ConstVal.GetVal("ChatNeedBadgeCnt", 0)), 3);
            return;
        }

        WorldProxy.instance.SendDataToServer("Chat", pc.ToJsonData());
        chatInput.value = string.Empty;
	}

    public void OnBtnEmote()
    {

    }

    private void OnBtnAttach()
    {
        chatInput.label.supportEncoding = true;
        // Toggles the bottom bar: from y = -640 (below -521) it moves up to -520, otherwise back
        // down to -640.
        TweenPosition.Begin(containerBot.gameObject, 0.2f, new Vector3(0, containerBot.transform.localPosition.y < -521 ? -520 : -640));
    }

    public void OnBtnVoice()
    {

    }

    public void OnChannelChanged()
    {
        // The deselected tab's label turns white and its content is moved off to x = 2048.
        if (!UIToggle.current.value)
        {
            // Reads the tab index from the first character of the toggle name set in Start, so it
            // only works for indexes 0 to 9.
            int idx = System.Convert.ToInt32(UIToggle.current.name.Substring(0, 1));
            tabText[idx].color = Color.white;
            tabContent[idx].transform.localPosition = new Vector3(2048, tabContent[idx].transform.localPosition.y);
            return;
        }

        curTab = System.Convert.ToInt32(UIToggle.current.name.Substring(0, 1));
        tabText[curTab].color = new Color32(89, 123, 239, 255);
        tabContent[curTab].transform.localPosition = new Vector3(0, tabContent[curTab].transform.localPosition.y);

        // 0 - 世界 1 - 城镇 2 - 私聊
        switch (curTab)
        {
            case 0:
                StartCoroutine(RefreshPublic(EChannel.World));
                break;
            case 1:
                StartCoroutine(RefreshPublic(EChannel.Local));
                break;
            case 2:
                StartCoroutine(RefreshWhispers());
                break;
        }
    }

    /// <summary>
    /// Opens the whisper tab if needed, which rebuilds the conversation list through
    /// OnChannelChanged, then slides to the chosen conversation.
    /// </summary>
    public void WhisperTo(int roleId)
    {
        wdCur = WorldProxy.instance.mainRole.whisperMgr.GetWhisperData(roleId);
        if (curTab != 2)
        {
            channels[2].value = true;
        }
        TurnToWhisperTarget(wdCur);
    }

    IEnumerator RefreshWhispers()
    {
        // Same deferred destroy and one-frame wait as RefreshPublic.
        NGUITools.DestroyChildren(tabList[2].transform);
        yield return null;

        WorldProxy.instance.mainRole.whisperMgr.FilterByBlacklist(WorldProxy.instance.mainRole.blacklist);
        List<WhisperData> wdList = WorldProxy.instance.mainRole.whisperMgr.GetSortedList();
        for (int i = 0; i < wdList.Count; ++i)
        {
            if (WorldProxy.instance.mainRole.blacklist.FindById(wdList[i].id) != null)
            {
                continue;
            }
            // Conversations deleted with no newer message are left out.
            if (wdList[i].GetLastChatTime() > wdList[i].GetDelTime()) // 在删除之后添加过聊天记录
            {
                WhisperItem.Create(tabList[2], wdList[i]);
            }
        }
        tabList[2].ResetPosition();

        // Counted as read only when the whisper tab is on screen.
        if (tabContent[2].transform.localPosition.x < 10) // 视野范围内则算作已读
        {
            UpdateReadWhisperTime();
        }
    }

    IEnumerator RefreshWhisperContent()
    {
        NGUITools.DestroyChildren(listWhisperContent.transform);
        yield return null;
        // Ids of 0 or below are group conversations whose title comes from groupWhisperName at
        // index -id, for example id -1 uses entry 1.
        if (wdCur.id <= 0)
        {
            labWhisperTargetName.text = DaldeDor.StrInfo.GetVal(WhisperItem.groupWhisperName[-1 * wdCur.id]);
        }
        else
        {
            RoleCard rc = (WorldProxy.instance.GetRoleCard(wdCur.id));
            if (rc != null)
            {
                labWhisperTargetName.text = rc.id.name;
            }
            else
            {
                labWhisperTargetName.text = string.Empty;
            }
        }

        List<ProtocolChat> chatList = wdCur.GetChatHistory();
        foreach (ProtocolChat pc in chatList)
        {
            ChatItem.Create(listWhisperContent, pc, false, ConstVal.GetVal("MaxChatHis", 32));
            // A message sent by the partner overrides the title with the name it carries.
            if (pc.sender.serial == wdCur.id)
            {
                labWhisperTargetName.text = pc.sender.name;
            }
        }
        UpdateReadWhisperTime();
    }

    public void UpdateReadWhisperTime()
    {
        // Only marks read while the dialog and whisper tab are shown, for a real player (id above
        // 0) with messages newer than the stored read time rt; the local record and the server are
        // updated together.
        if (Mathf.Abs(transform.localPosition.x) < 10 && curTab == 2)
        {
            if (tabContent[2].transform.localPosition.x < 10 && wdCur != null && wdCur.id > 0 && wdCur.rt < wdCur.GetLastChatTime()) // _SYSTEM_WHISPER_ID
            {
                WorldProxy.instance.mainRole.whisperMgr.ReadWhisper(wdCur.id, wdCur.GetLastChatTime());
                WorldProxy.instance.SendDataToServer("ReadWhisper", "roleid", wdCur.id);
            }
        }
    }

    public void TurnToWhisperTarget(WhisperData wd)
    {
        wdCur = wd;
        // Slides the whisper tab 720 units left to reveal the conversation view;
        // OnBtnBackToWhisperList slides it back to x = 0.
        TweenPosition.Begin(tabContent[2].gameObject, 0.2f, new Vector3(-720, 540, 0));

        StartCoroutine(RefreshWhisperContent());
    }

    private void OnBtnBackToWhisperList()
    {
        TweenPosition.Begin(tabContent[2].gameObject, 0.2f, new Vector3(0, 540, 0));
    }
}
