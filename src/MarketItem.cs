/*
 * Displays one auction listing. SetData stores the bid data, sets the item or pet icon, name and
 * count once, and then calls Refresh. Start also schedules Refresh every second, so the price,
 * time left and ownership marks follow changes to the BidData and to the main role's own bid
 * records. Refresh reads myAuc directly, so SetData has to run before the first repeating call.
 * OnTap opens the bid dialog for the stored listing.
 */
using UnityEngine;
using DaldeDor;

public class MarketItem : MonoBehaviour
{

  public UISprite sprItem;
  public UISprite sprPet;
  public UILabel labName;
  public UILabel labCnt;
  public UISprite sprPt;
  public UILabel labPrice;
  public UILabel labTime;
  public UIButton btnTap;
  public UISprite sprBuyer;
  public UILabel labMine;
  public UISprite sprShiny;
  public UILabel labHideSpecAttr;
  public UILabel labBidTimes;

  BidData myAuc;
  BidRes myRes;

  // Use this for initialization
  void Start()
  {
    btnTap.onClick.Add(new EventDelegate(OnTap));
    // The first call comes one second after Start, and after that once a second.
    InvokeRepeating("Refresh", 1, 1);
  }

  void OnTap()
  {
    DlgMarketBid.Show(myAuc);
  }

  // Update is called once per frame
  void Update()
  {

  }

  void Refresh()
  {
    // This lookup is repeated on every tick. A non-null result means the main role holds a bid
    // record for this listing.
    myRes = WorldProxy.instance.mainRole.FindBidRes(myAuc.guid);
    myAuc.ParseData();
    sprPt.atlas = ResMgr.atlasItem;
    sprPt.spriteName = myAuc.pt.ToString();
    labPrice.text = StrInfo.GetNumberString(myAuc.price);
    if (myAuc.pt == 990001)
      labPrice.color = Color.yellow;
    else
      labPrice.color = Color.white;
    if (myAuc.dt > Timer.TimestampNow())
      labTime.text = Timer.AuctionTimeRemain(myAuc.dt);
    else
      labTime.text = StrInfo.GetVal("[00FF00]竞拍已结束");

    // Label priority: the role's own listing first; then outbid, meaning the role has a bid record
    // but is not the current buyer; then withdrawn, meaning the state is past bidding while the
    // end time is still ahead; otherwise blank.
    if(myAuc.uid==WorldProxy.instance.mainRoleSerial)
    {
      labMine.text = "本人商品";
      labBidTimes.text = StrInfo.Format("{0}次竞标", myAuc.t);
    }
    else if (myRes != null && myAuc.buyer != WorldProxy.instance.mainRoleSerial)
      labMine.text = StrInfo.GetVal("[FF0000]竞标被超越");
    else if (myAuc.sts > BidState.bidding && myAuc.dt > Timer.TimestampNow())
      labMine.text = "卖家已撤回";
    else
      labMine.text = string.Empty;

    // The mark uses the same tests. The current buyer gets the deal mark, and a role that has a
    // bid record but is not the buyer gets the surpass mark.
    if (myAuc.buyer == WorldProxy.instance.mainRoleSerial)
      sprBuyer.spriteName = "deal_mark_icon";
    else if (myRes != null)
      sprBuyer.spriteName = "deal_surpass_icon";
    else
      sprBuyer.spriteName = string.Empty;
  }

  public void SetData(BidData bidData)
  {
    myAuc = bidData;
    myAuc.ParseData();
    gameObject.name = myAuc.guid;
    // Item listings take the icon atlas and a count from the item info. Pet listings show level
    // and TotalPv, plus a green suffix when GetFullPvCount is positive; for example, a count of 3
    // adds " [00ff00]3V[-]".
    if (myAuc.IsItem())
    {
      sprPet.spriteName = string.Empty;

      if (myAuc.item.info.atlas > 0)
        sprItem.atlas = ResMgr.atlasItem1;
      else
        sprItem.atlas = ResMgr.atlasItem;

      sprItem.spriteName = myAuc.item.info.icon;
      labName.text = myAuc.GetName();
      labCnt.text = string.Format("x{0}", myAuc.item.cnt);
      labHideSpecAttr.text = string.Empty;
    }
    else
    {
      sprItem.spriteName = string.Empty;
      PetDetail.SetPetIcon(myAuc.pet, sprPet, 80);
      labName.text = myAuc.pet.info.GetName();
      int pvcount = myAuc.pet.GetFullPvCount();

      string sPVtext = string.Empty;
      if (pvcount > 0)
        sPVtext = string.Format(" [00ff00]{0}V[-]", pvcount);

      labCnt.text = StrInfo.Format("Lv.{0} \u4e2a\u4f53\u503c{1}{2}", myAuc.pet.lv, myAuc.pet.TotalPv(), sPVtext);
      labHideSpecAttr.text = (myAuc.pet.txIdx == 2) ? StrInfo.GetVal("[00ff00]\u9690\u85cf\u7279\u6027") : string.Empty;
    }
    // The shiny marker is hidden whenever there is no pet or its sg is 0.
    sprShiny.gameObject.SetActive(myAuc.pet != null && myAuc.pet.sg > 0);
    // Calling Refresh now fills the dynamic labels without waiting for the first repeating call.
    Refresh();
  }
}
