/*
 * One award cell in the PvP result list. Create instantiates the prefab under a parent at unit
 * scale and the origin. One SetAward method then fills the icon and labels for a box, cup, BP,
 * experience, currency or item. Every setter hides goFull, except a box whose mode has no empty
 * slot.
 */
using UnityEngine;
using DaldeDor;

public class DlgPvp_Res_Award : MonoBehaviour {

	public UISprite icon;
	public UILabel labCnt;
	public UILabel labTitle;
	public UILabel labItemCnt;
	public GameObject goFull;

	void Start() {
	
	}

	public void SetAwardBox(int box, int mode) {
		PvpBoxInfo info = PvpBoxInfo.GetInfo(box);
		icon.spriteName = "chest" + info.color;
		icon.width = 120;
		icon.height = 120;
		labCnt.text = string.Empty;
		// If the mode has an empty slot, the full marker is hidden. If not, goFull stays as the
		// prefab had it and the icon switches to chest2.
		if(WorldProxy.instance.mainRole.pvpData.HasEmptySlot(mode)) {
			goFull.SetActive(false);
		} else {
			icon.spriteName = "chest2";
		}
	}

	public void SetAwardCup(int cnt, int cupMode) {
		icon.spriteName = "battle_icon_cup";
		if(cupMode > 0) {
			icon.spriteName = "battle_icon_cup" + cupMode;
		}
		icon.width = 90;
		icon.height = 90;
		// Positive counts get a plus sign and others keep their own sign, so 12 shows +12, -8
		// shows -8, and 0 shows 0.
		if(cnt > 0) {
			labCnt.text = "+" + cnt;
		} else {
			labCnt.text = cnt.ToString();
		}
		goFull.SetActive(false);
	}

	public void SetAwardBP(int cnt) {
		icon.spriteName = "battle_chest_stone";
		icon.MakePixelPerfect();
		labCnt.text = (cnt > 0 ? "+" : string.Empty) + cnt;
		goFull.SetActive(false);
	}

	public void SetAwardExp(int cnt) {
		icon.spriteName = "battle_chest_exp";
		icon.MakePixelPerfect();
		labCnt.text = (cnt > 0 ? "+" : string.Empty) + cnt;
		goFull.SetActive(false);
	}

	public void SetAwardCurrency(int currency, int cnt) {
		ItemInfo info = ItemInfo.GetInfo(currency);
		// A positive atlas value selects the second item atlas. The sprite is then named by the
		// currency id.
		if(info.atlas > 0) {
			icon.atlas = ResMgr.atlasItem1;
		} else {
			icon.atlas = ResMgr.atlasItem;
		}
		icon.spriteName = currency.ToString();
		icon.MakePixelPerfect();
		labCnt.text = (cnt > 0 ? "+" : string.Empty) + cnt;
		goFull.SetActive(false);
	}

	public void SetAwardItem(int itemId, int cnt, string title) {
		ItemInfo info = ItemInfo.GetInfo(itemId);
		if(info.atlas > 0) {
			icon.atlas = ResMgr.atlasItem1;
		} else {
			icon.atlas = ResMgr.atlasItem;
		}
		// The item's icon goes on the sprite, and its name goes in labCnt rather than a count.
		icon.spriteName = info.icon;
		icon.MakePixelPerfect();
		labCnt.text = info.GetName();
		// The count label is set only above 1, so a single item leaves it as the prefab had it.
		if(cnt > 1) {
			labItemCnt.text = cnt.ToString();
		}
		labTitle.text = title;
		goFull.SetActive(false);
	}

	public static DlgPvp_Res_Award Create(Transform tParent) {
		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Dlg/Prefab/DlgPvp_Res_Award"));
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;

		return go.GetComponent<DlgPvp_Res_Award>();
	}
}
