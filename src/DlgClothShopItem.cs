/*
 * Holds one row of the clothing list. SetItem records the part, id, tap callback and mode, then
 * fills the name, price and an optional bonus text from the table that belongs to the part.
 * Refresh marks owned rows in the shop or hides the price in changer mode. A tap sends the part,
 * id and the row itself back to the owning dialog.
 */
using UnityEngine;
using DaldeDor;

public class DlgClothShopItem : MonoBehaviour
{
	public UILabel		labName;
	public UILabel		labColor;
	public UILabel		labPrice;
	public UILabel		labBuy;
	public UIWidget		goContainer;
	public GameObject	goSel;
	public int			myPart;
	public int			myId;

	OnTapItem			callback;
    int         myMode;

	void Start () {
        var btn = GetComponent<UIButton>();
		btn.onClick.Add(new EventDelegate(OnTap));
		SetSelState(false);
	}
	
	void OnTap() {
		callback(myPart, myId, this);
	}

	void Update() {
	}

	public void SetSelState(bool bSel) {
		goSel.SetActive(bSel);
	}

	/// <summary>
	/// Body, cloth, wing, hair and hat read ClothInfo. Name tags and bubbles read their own tables.
	/// All of these except color also look up ClothBuffInfo by the same id and show its text when
	/// one exists.
	/// </summary>
	public void SetItem(int part, int id, OnTapItem ontap, int mode) {
		callback = ontap;
		myPart = part;
		myId = id;
        myMode = mode;

		switch (myPart) {
        case (int)EClothPart.Body:
        case (int)EClothPart.Cloth:
        case (int)EClothPart.Wing:
        case (int)EClothPart.Hair:
        case (int)EClothPart.Hat:
			var info = ClothInfo.GetInfo(myId);
			labName.text = info.GetName();
			labColor.text = string.Empty;
			labPrice.text = info.price.ToString();
			var buff = ClothBuffInfo.GetInfo(myId);
			if (buff != null) {
				labColor.text = buff.buff;
			}
			break;
        case (int)EClothPart.Color:
            var info2 = ColorInfo.GetInfo(myId);
            labName.text = info2.GetName();
            labColor.text = string.Empty;
            labPrice.text = info2.price.ToString();
            break;
        case (int)EClothPart.NameTag:
            var info3 = NameTagInfo.GetInfo(myId);
            labName.text = info3.GetName();
            labColor.text = string.Empty;
            labPrice.text = info3.price.ToString();
			var buff3 = ClothBuffInfo.GetInfo(myId);
			if (buff3 != null) {
				labColor.text = buff3.buff;
			}
            break;
        case (int)EClothPart.Bubble:
            var info4 = BubbleInfo.GetInfo(myId);
            labName.text = info4.GetName();
            labColor.text = string.Empty;
            labPrice.text = info4.price.ToString();
			var buff4 = ClothBuffInfo.GetInfo(myId);
			if (buff4 != null) {
				labColor.text = buff4.buff;
			}
            break;
		default:
			break;
		}

		Refresh();
	}

	/// <summary>
	/// In shop mode, an owned id shows the owned label and dims the container to gray at alpha 0.8.
	/// In changer mode, both the owned label and the price are hidden.
	/// </summary>
	public void Refresh() {
        if (myMode == 0) {
            var cloth = WorldProxy.instance.mainRole.clothMgr.FindById(myId);
            if (cloth != null) {
                labBuy.gameObject.SetActive(true);
                goContainer.color = Color.gray;
                goContainer.alpha = 0.8f;
            }
            else {
                labBuy.gameObject.SetActive(false);
            }
        }
        else {
            labBuy.gameObject.SetActive(false);
            labPrice.gameObject.SetActive(false);
        }
	}

	public delegate void OnTapItem(int part, int id, DlgClothShopItem item);
}
