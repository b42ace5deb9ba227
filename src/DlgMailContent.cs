/*
 * Shows one mail's title, content, remaining time and attachments, and hands the mail back through
 * a callback when the get button is pressed. Show creates the dialog and assigns the mail and
 * callback, and Start, which Unity runs later, depends on both being set. Attachments fill shared
 * slots, pets first and then items, using one index across the icon and label arrays. Any item
 * that marks attachments still held on the server is left out and triggers another
 * GetMailAttachment request.
 */
using UnityEngine;
using DaldeDor;
using StrInfo = DaldeDor.StrInfo;

/// <summary>
/// 邮件内容
/// </summary>
public class DlgMailContent : MonoBehaviour
{
    public UILabel labTitle;        //邮件标题
    public UILabel labContent;      //邮件内容
    public UILabel labTime;
    public UIButton btnGet;
    public UIButton btnCancel;

    public UILabel labBtnGet;       //收取附件中……过程中需要隐藏
    public UISprite[] itemIcon;        //附件道具
    public UISprite[] petIcon;         //附件精灵
    public UILabel[] labItem;

    private Mail myMail;
    private SelMailDelegate callback;

    void Start()
    {
        btnCancel.onClick.Add(new EventDelegate(() => { Destroy(gameObject); }));
        btnGet.onClick.Add(new EventDelegate(OnBtnGet));
        labTitle.text = myMail.title;
        labContent.text = myMail.content;

        labTime.text = StrInfo.Format("剩余时间：{0}", Timer.TimeSpan2String(myMail.RemainTime(), 2));

        bool bGettingAttachment = false;       //是否正在收取附件

        // Must run before attachPets and attachItems are read.
        myMail.UnpackAttachment();
        // Shared slot index: each pet or item shown takes the next slot and clears the other kind
        // of icon in it, so the three arrays must be at least as long as the number of attachments
        // shown.
        int addCnt = 0;
        if (myMail.attachPets != null)
        {
            for (int i = 0; i < myMail.attachPets.Count; i++)
            {
                PetDetail.SetPetIcon(myMail.attachPets[i], petIcon[addCnt], 80);
                itemIcon[addCnt].spriteName = string.Empty;
                labItem[addCnt].text = string.Empty;
                addCnt++;
            }
        }
        if (myMail.attachItems != null)
        {
            for (int i = 0; i < myMail.attachItems.Count; i++)
            {
                ItemData item = myMail.attachItems[i];
                petIcon[addCnt].spriteName = string.Empty;
                // Such an item takes no slot, because addCnt is not advanced, and the next
                // attachment reuses that slot.
                if (item.info.sub.Contains("邮件附件"))     //是装备附件说明
                {
                    labItem[addCnt].text = string.Empty;
                    bGettingAttachment = true;      //还有附件在邮件服务器上，那么还要再次查询
                    continue;
                }
                // An atlas value above 0 selects atlasItem1 instead of atlasItem.
                if (item.info.atlas > 0)
                    this.itemIcon[addCnt].atlas = ResMgr.atlasItem1;
                else
                    this.itemIcon[addCnt].atlas = ResMgr.atlasItem;
                this.itemIcon[addCnt].spriteName = item.info.icon;
                // The id test uses integer division and remainder: 990002 gives 9900 and 2, and
                // 990018 gives 9900 and 18, so both match, while 990004 does not.
                if ((myMail.attachItems[0].id / 100) == 9900 && ((myMail.attachItems[0].id % 100) <= 3 || (myMail.attachItems[0].id % 100) == 18))    //神树,宝珠
                {
                    itemIcon[addCnt].MakePixelPerfect();
                    itemIcon[addCnt].color = Color.black;
                    labItem[addCnt].transform.localPosition -= new Vector3(30, 0);
                }

                labItem[addCnt].text = "x" + item.cnt;
                addCnt++;
            }
        }

        // When no pet or item is shown, the button is relabelled "删除"; pressing it still goes
        // through the callback.
        if (addCnt == 0)
        {
            labBtnGet.text = StrInfo.GetVal("删除");
        }

        // Clears the unused slots up to itemIcon's length, indexing petIcon and labItem the same
        // way.
        for (; addCnt < itemIcon.Length; addCnt++)
        {
            itemIcon[addCnt].spriteName = string.Empty;
            labItem[addCnt].text = string.Empty;
            petIcon[addCnt].spriteName = string.Empty;
        }

        if (bGettingAttachment)
        {
            WorldProxy.instance.SendDataToServer("GetMailAttachment", "guid", myMail.guid);
        }
    }

    private void OnBtnGet()
    {
        // When opened from DlgMail, the callback is OnGetMailAttachment, which sends the request
        // and removes the mail's row.
        callback(myMail);
        Destroy(gameObject);
    }

    void Update()
    {
    }

    public static void Show(Mail mail, SelMailDelegate func)
    {
        GameObject go = DlgUtil.ShowDlg("dlg/DlgMailContent", true);
        DlgMailContent cs = go.GetComponent<DlgMailContent>();
        cs.myMail = mail;
        cs.callback = func;
    }
}
