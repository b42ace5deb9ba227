/*
 * Shows one mail as a row in a list. SetMail stores the mail and a selection callback, then fills
 * the title, one attachment icon and a remaining-time label. A button click later passes the
 * stored mail back through that callback, so SetMail must run before the row is clicked.
 */
using UnityEngine;
using DaldeDor;

public delegate void SelMailDelegate(Mail mail);

public class MailInList : MonoBehaviour
{

  public UILabel labTitle;
  public UILabel labTime;
  public UISprite itemIcon;
  public UISprite petIcon;
  DaldeDor.Mail myMail;
  SelMailDelegate selCallback;
  // Use this for initialization
  void Start()
  {
    GetComponent<UIButton>().onClick.Add(new EventDelegate(OnSelChange));
  }

  void OnSelChange()
  {
    selCallback(myMail);
  }

  // Update is called once per frame
  void Update()
  {

  }

  public void SetMail(Mail mail, SelMailDelegate OnSel)
  {
    myMail = mail;
    selCallback = OnSel;
    labTitle.text = mail.title;
    // Attachments are unpacked here, before the attachPets and attachItems lists are read below.
    myMail.UnpackAttachment();
    // A pet attachment takes precedence over items. Only the first entry of either list is shown,
    // and the other icon is blanked.
    if (myMail.attachPets != null && myMail.attachPets.Count > 0)
    {
      PetDetail.SetPetIcon(myMail.attachPets[0], petIcon, 80);
      itemIcon.spriteName = string.Empty;
    }
    else if (myMail.attachItems != null && myMail.attachItems.Count > 0)
    {
      itemIcon.spriteName = myMail.attachItems[0].info.icon;
      if (myMail.attachItems[0].info.atlas > 0)
        itemIcon.atlas = ResMgr.atlasItem1;
      // Integer division selects ids 990000 to 990099. Of those, only ids whose last two digits
      // are 0 to 3 or 18 get the black tint: 990018 does, 990004 does not.
      if (myMail.attachItems[0].id / 100 == 9900)
      {
        if (myMail.attachItems[0].id % 100 <= 3 || myMail.attachItems[0].id % 100 == 18)
        {
          itemIcon.MakePixelPerfect();
          itemIcon.color = Color.black;
        }
      }
      petIcon.spriteName = string.Empty;
    }
    else
    {
      itemIcon.spriteName = string.Empty;
      petIcon.spriteName = string.Empty;
    }
    string _rColorPre = "[000000]";
    // Less than 72 hours left switches the colour prefix to red. With 71.5 hours left the text is
    // red; with exactly 72 it stays black.
    if (myMail.RemainTime().TotalHours < 72)
      _rColorPre = "[ff0000]";
    labTime.text = string.Format("{0}\u5269\u4f59:{1}", _rColorPre, Timer.TimeSpan2String(myMail.RemainTime(), 2));
  }
}
