/*
 * Lays out one chat message inside a scroll view and handles taps on it. Create instantiates the
 * prefab, SetItem fills labels, icons and bubble sizes from the ProtocolChat, and ResetPosition
 * stacks the item under the previous child, scrolling when it overflows. The sender serial picks
 * the layout: negative values are notices, 0 is system, the main role's serial is right-aligned
 * and other positive serials are left-aligned. Taps on the name, title or head icon open a role
 * menu, and taps on the content resolve the link under the touch.
 */
using UnityEngine;
using System.Collections.Generic;
using DaldeDor;
using LitJson;

public class ChatItem : MonitorBase
{
    public UIButton btnHeadIcon;
    public UIPanel panelIcon;
    public UILabel labTitle;
    public UILabel labName;
    public UISprite sprBubble;
    public UILabel  labContent;
    public UIWidget container;

    public UISprite sprSys;
    public UISprite sprCrownOU;
    public UISprite sprCrownAG;
    public UISprite sprHonor;

    ProtocolChat myChat;
    List<PetData> pets;

    /// <summary>
    /// Created by the first SetItem that finds a role card, then reused afterwards.
    /// </summary>
    RoleLihuiInDlg headIcon;
    // Use this for initialization
    void Start()
    {
        btnHeadIcon.onClick.Add(new EventDelegate(this.OnTapHeadIcon));

        // Content taps go to the link lookup, while the head icon, title and name all open the
        // same role menu.
        labContent.GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(this.OnTapLink));
        labTitle.GetComponent<UIButton>().onClick.Add(new EventDelegate(this.OnTapHeadIcon));
        labName.GetComponent<UIButton>().onClick.Add(new EventDelegate(this.OnTapHeadIcon));
    }

    void OnTapLink()
    {
        // Converts the touch to UI space, then subtracts the local offsets of the label and its
        // ancestors up to the DlgChat transform (or up to DlgRoot). This leaves a point in the
        // label's own coordinates for GetUrlAtPosition.
        Vector2 lp = MainRoleCtrl.World2UI(UICamera.lastEventPosition);
        lp.x -= labContent.transform.localPosition.x;
        lp.y -= labContent.transform.localPosition.y;
        Transform trans = labContent.transform.parent;
        while (!trans.name.Contains("DlgChat"))
        {
            lp.x -= trans.localPosition.x;
            lp.y -= trans.localPosition.y;

            trans = trans.parent;
            if (trans.name.Contains("DlgRoot"))
            {
                break;
            }
        }

        string url = labContent.GetUrlAtPosition(lp);
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        // Links are told apart by shape. A 38-character link starting with "fr" sends the
        // remaining 36 characters to the server. Exactly 36 characters are matched against pet
        // guids. Anything else is read as an item id.
        if (url.Length == 38 && url.Substring(0, 2) == "fr")
        {
            WorldProxy.instance.SendDataToServer("TapLinkFr", "guid", url.Substring(2));
        }
        else if (url.Length == 36)
        {
            // Attachments are parsed into PetData once and cached in pets, and later taps reuse
            // that list.
            if (myChat.attachments != null && pets == null)
            {
                pets = new List<PetData>();
                for (int i = 0; i < myChat.attachments.Count; i++)
                {
                    PetData data = new PetData();
                    data.FromJsonData(myChat.attachments[i]);
                    pets.Add(data);
                }
            }

            if (pets != null)
            {
                foreach (var pet in pets)
                {
                    // The first pet whose guid matches is shown.
                    if (pet.guid == url)
                    {
                        DlgPetDetail.ShowForChatContent(pet);
                        break;
                    }
                }                
            }
            
        }
        else
        {
            int itemId = DlgChat.Str2ItemId(url);
            Debug.Log("itemid=" + itemId);
            ItemInfo info = ItemInfo.GetInfo(itemId);
            // When no item info exists for the id, nothing is shown.
            if (info != null)
            {
                DlgTips.Show(info.GetName(), info.GetDesc());
            }
        }
    }
    void OnTapHeadIcon()
    {
        // System messages (serial 0) and the player's own messages get no menu.
        if (myChat.sender.serial == 0 || myChat.sender.serial == WorldProxy.instance.mainRoleSerial)
        {
            return;
        }
        var menu = new List<PopupMenuItem>();
        PopupMenu.AddMenuItem(menu, "查看", OnViewRole);
        // The add-friend entry appears only when the sender is not already in the friend manager.
        if (WorldProxy.instance.mainRole.friendMgr.FindById(myChat.sender.serial) == null)
        {
            PopupMenu.AddMenuItem(menu, "加为好友", OnAddFriend);
        }
        PopupMenu.AddMenuItem(menu, "私聊", OnPopupMenuWhisper);
        PopupMenu.AddMenuItem(menu, "举报", this.OnTipOff);
        PopupMenu.AddMenuItem(menu, "加入黑名单", this.OnAddBlacklist);

        PopupMenu.Show(this.gameObject, menu);
    }
    void OnViewRole(PopupMenuItem item)
    {
        DlgUtil.DeltaPanelDepth(DlgRoleCard.Show(myChat.sender.serial), 500);
    }
    void OnAddFriend(PopupMenuItem item)
    {
        WorldProxy.instance.SendDataToServer("AddFriend", "roleid", myChat.sender.serial);
        // The tip appears right after the request is sent, without waiting for a reply.
        DlgTips.Show("添加成功！");
    }
    void OnPopupMenuWhisper(PopupMenuItem item)
    {
        DlgChat.Show();
        DlgChat.cs.WhisperTo(this.myChat.sender.serial);
    }
    void OnTipOff(PopupMenuItem item)
    {
        JsonData data = new JsonData();
        // The report carries the whole sender record as JSON under "role".
        data["role"] = this.myChat.sender.ToJsonData();

        WorldProxy.instance.SendDataToServer("ReportOther", data);
    }
    void OnAddBlacklist(PopupMenuItem item)
    {
        WorldProxy.instance.mainRole.AddBlacklist(this.myChat.sender.serial);
        DlgTips.Show("添加成功！");
    }
    void OnRoleCard(WorldEvent oneEvent)
    {
        // RoleCard events for other roles are ignored. On a match, monitoring stops and SetItem
        // runs again so the card lookup is retried.
        if (oneEvent.GetJsonInt("roleid") == myChat.sender.serial)
        {
            CancelMonitorEvent("RoleCard");
            SetItem(myChat);
        }
    }
    void SetItem(ProtocolChat chat)
    {
        myChat = chat;
        // Title and honor width are reset first because SetItem can run again on the same item,
        // and the later steps set them only when data exists.
        labTitle.text = string.Empty;
        sprHonor.width = 0;
        // Serial -1 hides the system and crown marks, 0 shows only the system mark, and every
        // other serial goes through the role card.
        if(chat.sender.serial == -1)
        {
            sprSys.gameObject.SetActive(false);
            sprCrownAG.gameObject.SetActive(false);
            sprCrownOU.gameObject.SetActive(false);
        }
        else if (chat.sender.serial == 0)
        {
            sprSys.gameObject.SetActive(true);
            sprCrownAG.gameObject.SetActive(false);
            sprCrownOU.gameObject.SetActive(false);
        }
        else
        {
            sprSys.gameObject.SetActive(false);

            RoleCard role = WorldProxy.instance.GetRoleCard(chat.sender.serial);
            if (role == null)
            {                
                // Without a cached card, text and bubble are still laid out now. Icon, title,
                // honor and crowns are filled when OnRoleCard reruns SetItem.
                MonitorEvent("RoleCard");
            }
            else
            {
                if (GameSetting.enableChatIcon)
                {
                    if (headIcon == null)
                    {
                        headIcon = RoleLihuiInDlg.CreateHeadIcon(panelIcon.transform, role.sex, role.lihui, chat.sender.serial == WorldProxy.instance.mainRoleSerial);
                    }
                    else
                    {
                        headIcon.SetLihuiData(role.lihui);
                    }
                }

                // For the player's own messages the title comes from the main role's visual data,
                // but a positive title on the role card overrides it below.
                if (chat.sender.serial == WorldProxy.instance.mainRoleSerial && WorldProxy.instance.mainRole.visual.title > 0)
                {
                    labTitle.text = TitleInfo.GetInfo(WorldProxy.instance.mainRole.visual.title).GetName();
                }

                if (role.title > 0)
                {
                    labTitle.text = TitleInfo.GetInfo(role.title).GetName();
                }

                if (!string.IsNullOrEmpty(role.honor))
                {
                    sprHonor.atlas = ResMgr.atlasNameTag;
                    sprHonor.spriteName = "h" + role.honor;
                    sprHonor.MakePixelPerfect();
                    float scale = 1.0f;
                    // Honor images taller than 54 are scaled down to a height of 54, keeping their
                    // aspect. For example, 80 by 108 gets scale 0.5 and becomes 40 by 54.
                    if (sprHonor.height > 54)
                    {
                        scale = 54.0f / sprHonor.height;
                        sprHonor.width = System.Convert.ToInt32(sprHonor.width * scale);
                        sprHonor.height = System.Convert.ToInt32(sprHonor.height * scale);
                    }                    
                }
                else
                {
                    sprHonor.width = 0;
                }
                // Crown sprites are chosen from the sender's cup1 and cup2 values, and their
                // active state is not changed here.
                sprCrownOU.spriteName = DlgToplist.GetCrownOU(chat.sender.serial, role.pvp.cup1);
                sprCrownAG.spriteName = DlgToplist.GetCrownAG(chat.sender.serial, role.pvp.cup2);
            }
        }
        labContent.text = chat.content;
        // Text that fits within height 24 shrinks to its natural size. So does text up to 48 high
        // when the height comes from an explicit newline. Any other taller text keeps the label's
        // width.
        if (labContent.height > 24)
        {
            if (labContent.text.Contains("\n") && labContent.height <= 48)
            {
                labContent.AssumeNaturalSize();
            }
        }
        else
        {
            labContent.AssumeNaturalSize();
        }

        int border = 8;
        int tailX = 0, tailY = -2;
        UISpriteData atlasSprite = null;
        // Bubble 0 uses built-in sprites: notice sprites per negative serial with white text, a
        // second style for the player's own lines, and the default for everyone else. All of these
        // raise the text tail offset from -2 to 9.
        if (chat.bubble == 0)
        {
            if (chat.sender.serial < 0)
            {
                labContent.color = Color.white;

                if (chat.sender.serial == -1)
                {
                    sprBubble.spriteName = "union_tips";
                }
                else if (chat.sender.serial == -2)
                {
                    sprBubble.spriteName = "union_tips2";
                }
                else if (chat.sender.serial == -3)
                {
                    sprBubble.spriteName = "union_tipsbg";
                }
            }
            else
            {
                if (chat.sender.serial == WorldProxy.instance.mainRole.id.serial)
                {
                    sprBubble.spriteName = "chat_content_bg2";
                    labContent.color = Color.white;
                }
                else
                {
                    sprBubble.spriteName = "chat_content_bg";
                }

            }
            tailY += 11;
        }
        else
        {
            BubbleInfo info = BubbleInfo.GetInfo(chat.bubble);
            if (ResMgr.atlasBubble != null)
            {
                sprBubble.atlas = ResMgr.atlasBubble.GetComponent<UIAtlas>();
                sprBubble.spriteName = info.res;
            }
            // fc 0 gives white text and any other value gives black. The bubble's x and y tail
            // offsets shift the text.
            labContent.color = info.fc == 0 ? Color.white : Color.black;
            tailX = info.x;
            tailY += info.y;
        }
        atlasSprite = sprBubble.GetAtlasSprite();

        // The bubble is never narrower than its sprite; otherwise it widens to the text width plus
        // the left and right borders.
        sprBubble.width = Mathf.Max(atlasSprite.borderLeft + atlasSprite.borderRight + labContent.width, atlasSprite.width);
        
        // Notice bubbles (negative serial) take exactly the text height plus borders, while player
        // bubbles are never shorter than the sprite.
        if (chat.sender.serial < 0)
        {
            sprBubble.height = atlasSprite.borderTop + atlasSprite.borderBottom + labContent.height;
        }
        else
        {
            sprBubble.height = Mathf.Max(atlasSprite.borderTop + atlasSprite.borderBottom + labContent.height, atlasSprite.height);
        }        
        labName.text = chat.sender.name;
        labName.AssumeNaturalSize();
        labTitle.AssumeNaturalSize();

        // Height never drops below 120. A 60-high bubble with a 24-high name gives 108, which is
        // raised to 120.
        container.height = Mathf.Max(120, sprBubble.height + labName.height + 24);

        // Notices only move the bubble, centred. A serial of 0 that is not the main role's matches
        // no branch and keeps the prefab positions.
        if (chat.sender.serial < 0)
        {
            // The bubble's top sits the name height plus two borders (16) below the container's
            // top edge.
            sprBubble.transform.localPosition = new Vector3(0f, container.height / 2 - labName.height - sprBubble.height / 2 - 2 * border);
        }
        else if (chat.sender.serial == WorldProxy.instance.mainRole.id.serial)
        {
            btnHeadIcon.transform.localPosition = new Vector3(300f, container.height / 2 - 50);

            // The player's own line is right-aligned, with the title's right edge at 240 minus the
            // name width. That leaves room for the name, whose offset is built from both
            // half-widths plus 8.
            labTitle.transform.localPosition = new Vector3(240 - labName.width - labTitle.width / 2, container.height / 2 - labName.height / 2 - border);
            labName.transform.localPosition = new Vector3(labTitle.width / 2 + labName.width / 2 + 8, 0f);

            // The bubble's right edge lines up with x 240.
            sprBubble.transform.localPosition = new Vector3(240 - sprBubble.width / 2, container.height / 2 - labName.height - sprBubble.height / 2 - 2 * border);

            sprCrownOU.transform.localPosition = new Vector3(-labTitle.width - labName.width / 2 - 32 - 44, 0f);
            sprHonor.transform.localPosition = new Vector3(labTitle.transform.localPosition.x - labTitle.width / 2 - sprHonor.width / 2 - 96f, 48f);
        }
        else if (chat.sender.serial > 0)
        {
            btnHeadIcon.transform.localPosition = new Vector3(-300f, container.height / 2 - 50);
            // On the left side the honor image starts at -240 and the title begins right after it,
            // so a zero honor width puts the title's left edge at -240.
            sprHonor.transform.localPosition = new Vector3(-240 + sprHonor.width / 2, 48f);

            labTitle.transform.localPosition = new Vector3(-240 + sprHonor.width + labTitle.width / 2, container.height / 2 - labName.height / 2 - border);
            labName.transform.localPosition = new Vector3(labTitle.width / 2 + labName.width / 2 + 8, 0f);

            // The bubble's left edge lines up with x -240.
            sprBubble.transform.localPosition = new Vector3(-240 + sprBubble.width / 2, container.height / 2 - labName.height - sprBubble.height / 2 - 2 * border);

            sprCrownOU.transform.localPosition = new Vector3(labName.width / 2 + 32, 0f);
        }

        // The text is centred in the bubble's inner area, using half the border difference on each
        // axis plus the tail offset. Left and right borders of 20 and 10 with tailX 0 shift the
        // text 5 to the right.
        labContent.transform.localPosition = new Vector3((atlasSprite.borderLeft - atlasSprite.borderRight) / 2 + tailX, (atlasSprite.borderBottom - atlasSprite.borderTop) / 2 + tailY);

        // Colliders are resized to the final label sizes so that taps match the visible text.
        labContent.GetComponent<BoxCollider2D>().size = new Vector2(labContent.width, labContent.height);
        labTitle.GetComponent<BoxCollider2D>().size = new Vector2(labTitle.width, labTitle.height);
        labName.GetComponent<BoxCollider2D>().size = new Vector2(labName.width, labName.height);
    }
    void ResetPosition()
    {
        // Relies on this item being the last child of the scroll view, which is how Create leaves
        // it.
        Transform panel = this.transform.parent;
        if (panel.childCount < 2)
        {
            // The only item is placed with its top at the panel's top edge.
            this.transform.localPosition = new Vector3(0f, panel.GetComponent<UIPanel>().height / 2 - this.container.height/2);
        }
        else
        {
            ChatItem prev = panel.GetChild(panel.childCount - 2).GetComponent<ChatItem>();
            // Later items stack flush under the previous sibling, with their centres half of each
            // container height apart.
            this.transform.localPosition = new Vector3(0f, prev.transform.localPosition.y - prev.container.height / 2 - this.container.height / 2);

            UIScrollView list = panel.GetComponent<UIScrollView>();
            // barHeight is how far the new item's bottom reaches below the visible panel bottom,
            // given the list's offset. With list y 0, panel height 600 and an item centred at -280
            // with height 120, the bottom is at -340, so barHeight is 40 and the list moves up 40.
            float barHeight = -this.transform.localPosition.y + container.height / 2 - list.transform.localPosition.y - list.panel.height / 2;
            if(barHeight > 0)
            {
                // When the previous item sits more than 500 below after the list offset, the list
                // is left where it is.
                if (list.transform.localPosition.y + prev.transform.localPosition.y > -500)
                {
                    list.MoveRelative(new Vector3(0, barHeight));
                }
            }
        }
    }
    public static ChatItem Create(UIScrollView list, ProtocolChat chat, bool bWhiteName = false, int maxChatHis = 32)
    {
        GameObject go = Object.Instantiate(Resources.Load("Dlg/prefab/chatitem")) as GameObject;
        go.transform.parent = list.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        ChatItem cs = go.GetComponent<ChatItem>();       
        // The icon panel is one depth above the list so that head icons draw over it.
        cs.panelIcon.depth = list.panel.depth + 1;
        // SetItem must run before ResetPosition, which reads the container height that SetItem
        // computes.
        cs.SetItem(chat);
        if (bWhiteName)
        {
            cs.labName.color = Color.white;
        }
        cs.ResetPosition();

        // Once the count passes maxChatHis (32 by default), the single oldest child is destroyed.
        // Unity removes it at the end of the frame, and the remaining items keep their positions.
        if (list.transform.childCount > maxChatHis)
        {
            Destroy(list.transform.GetChild(0).gameObject);
        }

        return cs;
    }
}
