/*
 * Runs a clothing dialog with two modes, both working on a private copy of the main role's look.
 * Mode 0 is a shop listing every sellable entry; any other mode lists only owned entries and can
 * apply the look. A tab change clears the item list and refills it, a few items per frame. Tapping
 * an item puts it on the preview. Tapping the same item again, if it is not owned, opens a buy
 * confirmation whose result comes back as a BuyClothRes event. Show sets mode before Start runs,
 * so Start and the list builder can branch on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgClothShop : MonitorBase
{
	/// <summary>
	/// Working copy of the role's look; taps, take-off and OnBtnChange edit or read this copy,
	/// never the live role until OnBtnChange copies it back.
	/// </summary>
	public RoleVisualData	visualPreview = new RoleVisualData();

	public UIButton			btnBack;
	public UIButton			btnTakeOff;
	public UIButton			btnChange;
	public UILabel			labEmpty;
	public UILabel			labLeft;
	public UILabel			labRight;
	public UIWidget			goCurItemTips;
	public UIScrollView		listView;
	public UIToggle[]		tabs;
	public UILabel			labCoinName;
	public UILabel			labCoin;
	public UIButton			btnTurnAround;

	public RoleClothPreview	preview;

    /// <summary>
    /// 0 means shop; any other value means the owned-items changer. It is read in Start, in
    /// RebuildShopItems and by each row's SetItem.
    /// </summary>
    int             mode;
    /// <summary>
    /// Part id of the selected tab, equal to the tab index plus one; read by RefreshBtnTakeOff and
    /// OnBtnTakeOff.
    /// </summary>
    int				curTab;
    /// <summary>
    /// Price of the selected entry, set on the first tap and shown in the buy prompt on the second.
    /// </summary>
    int				curItemPrice;
	/// <summary>
	/// Row last tapped; it is cleared on every rebuild, so the first tap after a tab change always
	/// counts as a new selection.
	/// </summary>
	DlgClothShopItem curItem;
	/// <summary>
	/// Seconds left before the name tip fades; Update counts it down while it is zero or more.
	/// </summary>
	float			curItemTipsLife;

	void OnFightStart() {
		Destroy(gameObject);
	}

    void Awake() {
    }

    void Start () {
		MonitorEvent("FightStart");
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnTakeOff.onClick.Add(new EventDelegate(OnBtnTakeOff));
		btnTurnAround.onClick.Add(new EventDelegate(OnBtnTurnAround));
        // Shop mode hides the take-off and apply buttons and keeps the coin display. Changer mode
        // hides the coin display's parent and wires the apply button instead.
        if (mode == 0) {
            btnTakeOff.gameObject.SetActive(false);
            btnChange.gameObject.SetActive(false);
        }
        else {
            labCoin.transform.parent.gameObject.SetActive(false);
            btnChange.onClick.Add(new EventDelegate(OnBtnChange));
        }

		// Copies the main role's look through a JSON round trip, then clears ride so the preview
		// is built with ride set to 0.
		visualPreview.FromJsonData(WorldProxy.instance.mainRole.visual.ToJsonData());
		visualPreview.ride = 0;

		// Each tab is renamed to its one-based index so OnTabChange can parse the part id back
		// from UIToggle.current.name; tab 0 stands for part 1.
		for (int i = 0; i < tabs.Length; ++i) {
			var tmpTab = tabs[i];
			tmpTab.name = (i+1).ToString();
			tmpTab.onChange.Add(new EventDelegate(OnTabChange));
		}
		// Switching the first tab on fires OnTabChange, which builds the first list.
		tabs[0].value = true;

		preview.SetVisual(visualPreview);
		goCurItemTips.alpha = 0f;

		labCoinName.text = ItemInfo.GetInfo(990002).GetName();
		labCoin.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.D);

		// Each monitored name has a matching On-prefixed handler in this class.
		MonitorEvent("BuyClothRes");
		MonitorEvent("ItemData");
    }

	void OnBtnTurnAround() {
		preview.TurnAround();
	}

	void OnItemData(WorldEvent oneEvent) {
		labCoin.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.D);
	}

	void OnTabChange() {
		var part = Convert.ToInt32(UIToggle.current.name);
		// Toggles also fire when switched off; only the newly selected tab triggers a rebuild.
		if (UIToggle.current.value) {
			curTab = part;
			// Stops an unfinished rebuild from the previous tab, so two rebuilds never add rows at
			// once. It also stops any preview refresh started from this component.
			StopAllCoroutines();
			StartCoroutine(RebuildShopItems(part));
			RefreshBtnTakeOff();
		}
	}

	/// <summary>
	/// Shows take-off on the Hat and Wing tabs and hides it on the others. This runs on every tab
	/// change in both modes.
	/// </summary>
	void RefreshBtnTakeOff() {
		btnTakeOff.gameObject.SetActive(curTab == (int)EClothPart.Hat || curTab == (int)EClothPart.Wing);
	}

	void RefreshPreview() {
		StartCoroutine(preview.RefreshParts());
	}

	void RefreshPart(RolePart partType) {
		StartCoroutine(preview.RefreshPart(partType));
	}

	IEnumerator RebuildShopItems(int tabId) {
		NGUITools.DestroyChildren(listView.transform);
		labEmpty.gameObject.SetActive(false);
		curItem = null;
		// Waits one frame after clearing, before the prefab is loaded and new rows are added.
		yield return null;

		var prefab = Resources.Load("Dlg/Prefab/DlgClothShop_Item") as GameObject;
		// The shop lists from the static tables: all colors, name tags and bubbles whose no_sell
		// is 0, and cloth entries of this part with open 0, a positive price and a matching sex.
		if (mode == 0) {
			var listToShow = new List<StaticInfo>();
			if (tabId == (int)EClothPart.Color) {
				var it = InfoMgr<ColorInfo>.table.Values.GetEnumerator();
				while (it.MoveNext()) {
					listToShow.Add(it.Current);
				}
			}
			else if (tabId == (int)EClothPart.NameTag) {
				var it = InfoMgr<NameTagInfo>.table.Values.GetEnumerator();
				while (it.MoveNext()) {
					var info = it.Current;
                    if (info.no_sell == 0) {
					    listToShow.Add(info);
                    }
				}
			}
			else if (tabId == (int)EClothPart.Bubble) {
				var it = InfoMgr<BubbleInfo>.table.Values.GetEnumerator();
				while (it.MoveNext()) {
					var info = it.Current;
                    if (info.no_sell == 0) {
					    listToShow.Add(info);
                    }
				}
			}
			else {
				var it = InfoMgr<ClothInfo>.table.Values.GetEnumerator();
				while (it.MoveNext()) {
					var info = it.Current;
					if (info.open == 0 && info.price > 0 && info.part == tabId) {
						// An empty sex fits everyone; otherwise it must equal the label chosen by
						// the role's sex code, where 0 selects the first literal.
						if (info.sex == string.Empty || info.sex == (WorldProxy.instance.mainRole.visual.sex == 0 ? "女" : "男")) {
							listToShow.Add(info);
						}
					}
				}
			}
			yield return null;

			var clothMgr = WorldProxy.instance.mainRole.clothMgr;
			// Unowned entries sort before owned ones, and ties go by ascending id. If left is
			// owned and right is not, the result is 1, so left goes after right.
			listToShow.Sort((left, right) => {
                var hadLeft = clothMgr.FindById(left.id);
                var hadRight = clothMgr.FindById(right.id);
                if (hadLeft != null && hadRight == null) {
                    return 1;
                }
                if (hadLeft == null && hadRight != null) {
                    return -1;
                }
                return left.id - right.id;
			});
			yield return null;

			foreach (var info in listToShow) {
				var item = Instantiate(prefab) as GameObject;
				item.transform.parent = listView.transform;
				item.transform.localScale = Vector3.one;
				// childCount already includes the row just parented, so rows stack 108 units apart
				// from y 270: the first at 270, the second at 162, the third at 54.
				item.transform.localPosition = new Vector3(0, 270-(listView.transform.childCount-1)*108, 0);
				item.GetComponent<DlgClothShopItem>().SetItem(tabId, info.id, OnTapItem, mode);
				yield return null;
			}
			listView.ResetPosition();

			// The empty label shows only when no rows were added, and names the part from
			// PartNames indexed by the tab's part id.
			labEmpty.gameObject.SetActive(listView.transform.childCount == 0);
			labEmpty.text = string.Format(StrInfo.GetFormatVal("当前没有{0}"), ClothInfo.PartNames[tabId]);
		}
        else {
            // for change clothes dialog
            var it = WorldProxy.instance.mainRole.clothMgr.table.Values.GetEnumerator();
            // Changer mode walks the owned records in table order, without sorting. It keeps those
            // whose id resolves in the table for this tab; cloth also has to match the part and
            // sex.
            while (it.MoveNext()) {
                var rc = it.Current;
                if (tabId == (int)DaldeDor.EClothPart.Color) {
                    var info = ColorInfo.GetInfo(rc.id);
                    if (info != null) {
                        var item = Instantiate(prefab) as GameObject;
                        item.transform.parent = listView.transform;
                        item.transform.localScale = Vector3.one;
                        item.transform.localPosition = new Vector3(0, 270 - (listView.transform.childCount-1) * 108, 0);
                        item.GetComponent<DlgClothShopItem>().SetItem(tabId, info.id, OnTapItem, mode);
                        yield return null;
                    }
                }
                else if (tabId == (int)DaldeDor.EClothPart.NameTag) {
                    var info = NameTagInfo.GetInfo(rc.id);
                    if (info != null) {
                        var item = Instantiate(prefab) as GameObject;
                        item.transform.parent = listView.transform;
                        item.transform.localScale = Vector3.one;
                        item.transform.localPosition = new Vector3(0, 270 - (listView.transform.childCount-1) * 108, 0);
                        item.GetComponent<DlgClothShopItem>().SetItem(tabId, info.id, OnTapItem, mode);
                        yield return null;
                    }
                }
                else if (tabId == (int)DaldeDor.EClothPart.Bubble) {
                    var info = BubbleInfo.GetInfo(rc.id);
                    if (info != null) {
                        var item = Instantiate(prefab) as GameObject;
                        item.transform.parent = listView.transform;
                        item.transform.localScale = Vector3.one;
                        item.transform.localPosition = new Vector3(0, 270 - (listView.transform.childCount-1) * 108, 0);
                        item.GetComponent<DlgClothShopItem>().SetItem(tabId, info.id, OnTapItem, mode);
                        yield return null;
                    }
                }
                else {
					var info = ClothInfo.GetInfo(rc.id);
					if (info != null && info.part == tabId) {
						if (info.sex == string.Empty || info.sex == (WorldProxy.instance.mainRole.visual.sex == 0 ? "女" : "男")) {
							var item = Instantiate(prefab) as GameObject;
							item.transform.parent = listView.transform;
							item.transform.localScale = Vector3.one;
							item.transform.localPosition = new Vector3(0, 270 - (listView.transform.childCount-1) * 108, 0);
							item.GetComponent<DlgClothShopItem>().SetItem(info.part, info.id, OnTapItem, mode);
							yield return null;
						}
					}
                }
            }
            listView.ResetPosition();

            labEmpty.gameObject.SetActive(listView.transform.childCount == 0);
            labEmpty.text = string.Format(StrInfo.GetFormatVal("当前没有{0}"), ClothInfo.PartNames[tabId]);
        }
	}

    /// <summary>
    /// Applies the tapped entry to the preview copy and redraws only the affected part. Wing
    /// redraws its front layer too, and hair color redraws the hair.
    /// </summary>
    void OnTapItem(int part, int infoId, DlgClothShopItem item) {
		switch (part) {
		case (int)EClothPart.Body:
			visualPreview.body = infoId;
			RefreshPart(RolePart.Body);
			break;
		case (int)EClothPart.Cloth:
			visualPreview.cloth = infoId;
			RefreshPart(RolePart.Cloth);
			break;
		case (int)EClothPart.Wing:
			visualPreview.wing = infoId;
			RefreshPart(RolePart.Wing);
            RefreshPart(RolePart.WingFront);
			break;
		case (int)EClothPart.Hair:
			visualPreview.hair = infoId;
			RefreshPart(RolePart.Hair);
			break;
		case (int)EClothPart.Color:
			visualPreview.hair_color = infoId;
			RefreshPart(RolePart.Hair);
			break;
		case (int)EClothPart.Hat:
			visualPreview.hat = infoId;
			RefreshPart(RolePart.Hat);
			break;
		case (int)EClothPart.NameTag:
			visualPreview.tag = infoId;
			preview.RefreshNameTag(null);
			break;
		case (int)EClothPart.Bubble:
			visualPreview.bubble = infoId;
            preview.RefreshBubble();
			break;
		default:
			break;
		}

		// A tap on a new row moves the highlight and shows its name tip for 2 seconds. A repeat
		// tap on the same row is the purchase gesture.
		if (item != curItem) {
			if (curItem != null) {
				curItem.SetSelState(false);
			}
			item.SetSelState(true);
			curItem = item;
            
            if (part == (int)EClothPart.Color) {
                var info = ColorInfo.GetInfo(infoId);
                labLeft.text = info.GetName();
				labRight.text = string.Empty;
				curItemPrice = info.price;
            }
            else if (part == (int)EClothPart.NameTag) {
                var info = NameTagInfo.GetInfo(infoId);
                labLeft.text = info.GetName();
				labRight.text = string.Empty;
				curItemPrice = info.price;
            }
            else if (part == (int)EClothPart.Bubble) {
                var info = BubbleInfo.GetInfo(infoId);
                labLeft.text = info.GetName();
				labRight.text = string.Empty;
				curItemPrice = info.price;
            }
            else {
				var info = ClothInfo.GetInfo(infoId);
				labLeft.text = info.GetName();
				labRight.text = string.Empty;
				curItemPrice = info.price;
            }

			goCurItemTips.alpha = 1.0f;
			curItemTipsLife = 2f;
		}
        else {
			// Buying is offered only when the role does not already own the id; the price shown is
			// the one stored at the first tap.
			var hadCloth = WorldProxy.instance.mainRole.clothMgr.FindById(infoId);
			if (hadCloth == null) {
				var strPrice = string.Format(StrInfo.GetFormatVal("{0}，确定要购买吗？"), curItemPrice);
				DlgClothShop_Confirm.Show(strPrice, OnConfirmBuy);
			}
			else {
				// 已拥有物品，点击无动作。
			}
        }
    }

    /// <summary>
    /// Sends the buy request for the highlighted row; the reply arrives as a BuyClothRes event.
    /// </summary>
    void OnConfirmBuy() {
        JsonData jd = new JsonData();
        jd["buy"] = curItem.myId;
		jd["part"] = curItem.myPart;
        WorldProxy.instance.SendDataToServer("BuyCloth", jd);
    }

    /// <summary>
    /// A non-zero res shows the server's error. On success the row is refreshed so it shows as
    /// owned, and a two-line talk dialog opens.
    /// </summary>
    void OnBuyClothRes(WorldEvent oneEvent) {
        if (oneEvent.GetJsonInt("res") != 0) {
            DlgMsg.Show(oneEvent.GetJsonStr("error"));
        }
        else {
            if (curItem != null) {
                curItem.Refresh();
            }

            var talkContent = new List<string>();
            talkContent.Add(StrInfo.GetFormatVal("非常感谢！"));
            talkContent.Add(StrInfo.GetFormatVal("要换装的话，\n请到附近的试衣间！"));
            DlgClothShop_Talk.Show(talkContent);
        }
    }

    void OnBtnBack() {
        Destroy(gameObject);
    }

    /// <summary>
    /// Sets the wing or hat of the preview copy to 0 and redraws that part. The other tabs do
    /// nothing here.
    /// </summary>
    void OnBtnTakeOff() {
		switch (curTab) {
		case (int)EClothPart.Wing:
			visualPreview.wing = 0;
			StartCoroutine(preview.RefreshPart(RolePart.Wing));
			break;
		case (int)EClothPart.Hat:
			visualPreview.hat = 0;
			StartCoroutine(preview.RefreshPart(RolePart.Hat));
			break;
		}
    }

    /// <summary>
    /// Writes the preview copy into the live role's look and also sends it to the server as
    /// SetCloth.
    /// </summary>
    void OnBtnChange() {
        WorldProxy.instance.mainRole.visual.FromJsonData(visualPreview.ToJsonData());
        JsonData jd = new JsonData();
        jd["visual"] = visualPreview.ToJsonData();
        WorldProxy.instance.SendDataToServer("SetCloth", jd);
    }

    /// <summary>
    /// The tip life starts at 0, so the first Update fades the already hidden tip once and then
    /// drops the value below zero. After a tap, the fade starts once the 2-second life runs out.
    /// </summary>
    void Update() {
        if (curItemTipsLife >= 0f) {
            curItemTipsLife -= Time.deltaTime;
            if (curItemTipsLife <= 0f) {
                TweenAlpha.Begin(goCurItemTips.gameObject, 0.2f, 0f);
            }
        }
        // While the chat dialog is visible, the preview is moved to x 2048; otherwise it sits at
        // the origin.
        preview.transform.localPosition = DlgChat.Visible() ? new Vector3(2048f, 0f, 0f) : Vector3.zero;
    }

    // 脚本加载后，根据属性初始化
    private void InitDlg(JsonData jsonParam) {
        mode = Convert.ToInt32((string)jsonParam["param"]);
    }

    /// <summary>
    /// Start runs after this returns, so the mode set here is already in place when the buttons and
    /// the first list are built.
    /// </summary>
    public static void Show(int mode = 0) {
        GameObject dlgObj = DlgUtil.ShowDlg("Dlg/DlgClothShop");
        var dlg = dlgObj.GetComponent<DlgClothShop>();
        dlg.mode = mode;
    }
}
