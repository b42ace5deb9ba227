/*
 * Shows one bounty offer held as a JSON object. SetData clears the optional labels and the buyer
 * mark, then decodes the target field into either an item or a pet with shiny and hidden flags. It
 * then sets the price, currency sprites, ownership label and expiry text. SetResData can later
 * overwrite the ownership label, and a tap opens the detail dialog with the same JSON.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class OfferItem : MonoBehaviour
{
  public UISprite sprItem;
  public UISprite sprPet;
  public UILabel labName;
  public UILabel labCnt;
  public UILabel labPrice;
  public UILabel labTime;
  public UIButton btnTap;
  public UISprite sprBuyer;
  public UILabel labMine;
  public UISprite sprShiny;
  public UILabel labHideSpecAttr;
  public UILabel labBidTimes;
  public UISprite[] sprCurrency;

  JsonData myJson;
  void Start()
  {
    btnTap.onClick.Add(new EventDelegate(OnTap));
  }

  void OnTap()
  {
    DlgOfferDetail.Show(myJson);
  }


  // Update is called once per frame
  void Update()
  {

  }

  public void SetData(JsonData json)
  {
    // These fields are reset first, so nothing from an earlier SetData call remains.
    labBidTimes.text = string.Empty;
    labHideSpecAttr.text = string.Empty;
    labTime.text = string.Empty;
    sprBuyer.enabled = false;
    myJson = json;
    int target = (int)json["target"];
    gameObject.name = (string)json["guid"];
    // Targets below 999999 are read as item ids. Larger targets hold a pet id in the digits above
    // the last four.
    if (target < 999999)
    {
      ItemInfo myItem = ItemInfo.GetInfo(target);
      sprItem.spriteName = myItem.icon;
      if (myItem.atlas > 0)
        sprItem.atlas = ResMgr.atlasItem1;
      else
        sprItem.atlas = ResMgr.atlasItem;
      sprItem.enabled = true;
      sprPet.enabled = false;
      sprShiny.enabled = false;
      labHideSpecAttr.text = string.Empty;
      labName.text = myItem.GetName();
      labCnt.text = string.Empty;
    }
    else
    {
      PetInfo myPet = PetInfo.GetInfo(target / 10000);
      sprItem.enabled = false;
      PetDetail.SetPetIcon(myPet, sprPet, 80);
      // Worked example: target 1231100 gives pet id 123. The remainder 1100 has thousands digit 1,
      // so shiny; the hundreds digit of 1231100 is 1, so hidden.
      int shiny = (target - (target / 10000) * 10000) / 1000;
      Debug.Log(shiny);
      sprShiny.enabled = shiny > 0;
      int hide = (target - (target / 1000) * 1000) / 100;
      Debug.Log(hide);
      labHideSpecAttr.text = hide > 0 ? "隐" : string.Empty;
      labName.text = (string)json["name"];
    }
    labPrice.text = StrInfo.GetNumberString((int)json["price"]);
    if ((int)json["pt"] == 990001)
      labPrice.color = Color.yellow;
    else
      labPrice.color = Color.white;

    // Every currency sprite takes the pt value as its sprite name in the item atlas.
    for (int i = 0; i < sprCurrency.Length; i++)
    {
      sprCurrency[i].atlas = ResMgr.atlasItem;
      sprCurrency[i].spriteName = ((int)json["pt"]).ToString();
    }

    int buyer = (int)json["uid"];
    int owner = (int)json["provider"];
    int expire = (int)json["expire"];
    // A match on uid takes precedence over a match on provider. In both cases the buyer mark
    // appears only when expire is earlier than the current server time.
    if (buyer == WorldProxy.instance.mainRoleSerial)
    {
      labMine.text = "\u6211\u53d1\u5e03\u7684";
      if (expire < Timer.SvrTimestampNow())
      {
        sprBuyer.enabled = true;
      }
    }
    else if (owner == WorldProxy.instance.mainRoleSerial)
    {
      labMine.text = "\u6211\u63d0\u4f9b\u7684";
      if (expire < Timer.SvrTimestampNow())
        sprBuyer.enabled = true;
    }
    else
    {
      labMine.text = string.Empty;
    }

    // Expiry text appears only when provider is positive. Here expire equal to now already counts
    // as expired, whereas the mark above needs expire to be strictly earlier.
    if (owner > 0)
    {
      if (expire <= Timer.SvrTimestampNow())
        labTime.text = "悬赏已到期";
      else
        labTime.text = Timer.AuctionTimeRemain(expire);
    }
  }

  /// <summary>
  /// This only ever overwrites labMine, and only when ts is 0 and uid is not the main role.
  /// Otherwise the label set by SetData stays.
  /// </summary>
  public void SetResData(JsonData res)
  {
    if ((int)res["ts"] == 0 && WorldProxy.instance.mainRoleSerial != (int)res["uid"])
    {
      labMine.text = "悬赏被超越";
    }
  }
}
