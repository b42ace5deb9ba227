/*
 * Shows a small panel of action buttons when the main role faces something it can interact with on
 * the map, and turns a tap into a role-controller call, a server message or an item use.
 * CheckMainRoleState probes targets in a fixed priority order: NPC, plant, map area, map object,
 * pickable ball, then a change of tile type. The first probe that accepts fills buttons through
 * SetBtnSkill and slides the panel in with TweenShow. fot remembers the kind of target so that
 * OnBtnTap can resolve codes shared between kinds, such as 9907, 9910 and 9911. Update and a
 * once-a-second CheckHide slide the panel out when the role starts moving or faces a different
 * NPC.
 */
using System;
using UnityEngine;
using LitJson;
using DaldeDor;

public class UIMapInteractive : MonoBehaviour {
	/// <summary>
	/// Kind of target last shown. It is set by the ShowFor methods and read by OnBtnTap and
	/// CheckHide.
	/// </summary>
	enum FacedObjType {
		Nothing		= 0,
		Npc			= 1,	// 面对了 Npc
		MapObj		= 2,	// 面对了地图上可交互的对象，目前只有种植来使用
		PickableObj	= 3,	// 面对了可捡取的对象
		DiffTile	= 4,	// 通过跳跃，需要显示相应的技能
		Dark		= 5,	// 洞穴内，看不见，要高亮对方
	};
	public UIButton [] btns;
	public UISprite sprBg;
	public TweenPosition tp;
	/// <summary>
	/// Static handle set in Awake. OnDestroy clears it only while it still points at this instance,
	/// so a newer instance keeps its handle.
	/// </summary>
	public static UIMapInteractive cs = null;

	FacedObjType fot = FacedObjType.Nothing;
	bool curVisible = false;
	NpcProxy npcFaced;
	/// <summary>
	/// Number of buttons filled so far. Each ShowFor method resets it to 0 before calling
	/// SetBtnSkill, which writes at this index and then increments it.
	/// </summary>
	int visibleBtns = 0;

	void Awake() {
		cs = this;
		foreach (UIButton btn in btns) {
			btn.playSndOnClick = false;
			btn.onClick.Add(new EventDelegate(OnBtnTap));
		}
	}
	// 可交互
	void OnBtnTap() {
		TweenHide();
		// SetBtnSkill names each button "skill_<id>", so names[1] is the id; for example
		// "skill_9907" gives 9907.
		string [] names = UIButton.current.name.Split('_');
		int skillId = Convert.ToInt32(names[1]);
		// Ids above 9900 are panel options rather than pet skills; SetBtnSkill takes their labels
		// from "opttitle" plus the id.
		if (skillId > 9900) {
			switch(skillId) {
			case 9901:	// 树果
				WorldProxy.instance.SendDataToServer("PlantGet", "item", 0);
				ResMgr.PlaySndForCond("地图得到树果");
				break;
			case 9902:
				DlgPlant.Show();
				break;
			case 9903:
				WorldProxy.instance.SendDataToServer("PlantWater", "item", 0);
				break;
			case 9904:	// chat
				MainRoleCtrl.cs.WantChatToNpc(null);
				break;
			case 9905:	// buy
				MainRoleCtrl.cs.WantBuy();
				break;
			case 9906:	// sell
				MainRoleCtrl.cs.WantSell();
				break;
			// 9907 is placed for NPCs, pickable balls and growing plants, so the action depends on
			// fot. For any other fot the tap only hides the panel.
			case 9907:	// 互动
				if (fot == FacedObjType.Npc) {
					MainRoleCtrl.cs.WantChatToNpc(null);
				} else if (fot == FacedObjType.PickableObj) {
					MainRoleCtrl.cs.WantPick();
				} else if (fot == FacedObjType.MapObj) {
					WorldProxy.instance.SendDataToServer("PlantView", "item", 0);
				}
				break;
			case 9908:	// 攀爬
				MainRoleCtrl.cs.WantCastSkill(skillId);
				break;
			case 9909:	// 冲浪
				MainRoleCtrl.cs.WantCastSkill(skillId);
				break;
			case 9910:	// 钓鱼
				if (fot == FacedObjType.DiffTile) {
					MainRoleCtrl.cs.WantFish();
				}
				break;
			case 9911:	// 碰壁打碎树
				if (fot == FacedObjType.DiffTile) {
					MainRoleCtrl.cs.WantCrashTree();
				}
				break;
			}
		} else {
			// 技能类
			if (WorldProxy.instance.mainRole.petMgr.PetInBagHasSkill(skillId) || ResMgr.bDebugDevice) {
				MainRoleCtrl.cs.WantCastSkill(skillId);
				// Casting ids 70, 148 or 432 also sets a matching prop on the current map's save
				// data.
				if (skillId == 70) {
					WorldProxy.instance.curMap.saveData.propMgr.SetProp("skill70", 1);
				}
				if (skillId == 148) {
					WorldProxy.instance.curMap.saveData.propMgr.SetProp("skill148", 1);
				}
				if (skillId == 432) {
					WorldProxy.instance.curMap.saveData.propMgr.SetProp("skill432", 1);
				}
			} else {
				// 是否可以使用道具
				int itemId = ConstVal.SkillId2ItemId(skillId);
				int itemCont = WorldProxy.instance.mainRole.itemMgr.GetItemCount(itemId);
				if (itemCont > 0) {	// 有没有该技能的道具
					if (ConstVal.GetVal("ConfirmUseSkillItem", 0) > 0) {
						ItemInfo ii = ItemInfo.GetInfo(itemId);
						DlgConfirm.Show(string.Format(StrInfo.GetFormatVal("sure_use_item"), ii.GetName(), itemCont), new DelegateObjParam(OnConfirmUseItem), itemId);
					} else {
						OnConfirmUseItem(itemId);
					}
				} else {
					DlgMsg.Show(StrInfo.GetFormatVal("pet_no_skill"), 10f, null);
				}
			}
		}
	}
	/// <summary>
	/// Hides the panel as soon as the role's current grid differs from its next grid, that is once
	/// a step has begun, or when the world, role or map is gone.
	/// </summary>
	public void Update() {
		if (curVisible) {
			if (WorldProxy.instance == null || WorldProxy.instance.mainRole == null || WorldProxy.instance.curMap == null
			    ||WorldProxy.instance.mainRole.pos.grid != WorldProxy.instance.mainRole.move.gridNext) {
				TweenHide();
			}
		}
	}
	void OnConfirmUseItem(object iParam) {
		int itemId = Convert.ToInt32(iParam);
		MainRoleCtrl.cs.WantUseItem(itemId);
	}
	void OnDestroy() {
		if (cs == this) {
			cs = null;
		}
	}

	/// <summary>
	/// Runs once a second through the InvokeRepeating started in ShowForNpc. It hides the panel
	/// when the role now faces a different NPC or none. The CancelInvoke in TweenHide ends the
	/// repetition.
	/// </summary>
	void CheckHide() {
		if (curVisible && WorldProxy.instance.mainRole != null) {
			if (fot == FacedObjType.Npc) {
				if (npcFaced == null || npcFaced != WorldProxy.instance.mainRole.GetNpcFaced()) {
					TweenHide();
				}
			} 
		}
	}

	/// <summary>
	/// Each later probe runs only while shouldHide is still true, so an NPC outranks a plant, a
	/// plant outranks an area, and so on. A role not under local move control gets no panel at all.
	/// </summary>
	public void CheckMainRoleState() {
		if (WorldProxy.instance == null || WorldProxy.instance.mainRole == null || WorldProxy.instance.curMap == null
		    || WorldProxy.instance.mainRole.moveCtrlBy != EMoveCtrlBy.Local) {
			fot = FacedObjType.Nothing;
			TweenHide();
			return;
		}
		npcFaced = WorldProxy.instance.mainRole.GetNpcFaced();
		bool shouldHide = true;
		if (npcFaced != null) {
			if (ShowForNpc(npcFaced)) {
				shouldHide = false;
			}
		}
		if (shouldHide) {
			MapPlantData plant = WorldProxy.instance.mainRole.GetPlantDataFaced();
			if (plant != null) {
				ShowForPlant(plant);
				shouldHide = false;
			}
		}
		if (shouldHide) {
			MapAreaProxy area = WorldProxy.instance.mainRole.GetAreaFaced();
			if (area != null) {	// 是否面向了可互动的，暂时只有洞穴的门可以互动
				if (ShowForMapArea(area)) {
					shouldHide = false;
				}
			}
		}
		if (shouldHide) {
			MapObjProxy mapObj = WorldProxy.instance.mainRole.GetObjFaced();
			if (mapObj != null) {	// 是否面向了可互动的对象
				if (ShowForMapObj(mapObj)) {
					shouldHide = false;
				}
			}
		}
		if (shouldHide) {
			int pick = WorldProxy.instance.mainRole.GetValidPickFaced();
			if (pick > 0) {	// 是否面向了离身上，掉落的可拾取的精灵球
				if (ShowForBallInMap(pick)) {
					shouldHide = false;
				}
			}
		}
		if (shouldHide) {	// 是否需要显示跳跃
			EWalkable curTM = WorldProxy.instance.mainRole.GetTileCur();
			EWalkable nextTM = WorldProxy.instance.mainRole.GetTileFaced();
			// The tile probe runs when the faced tile type differs from the current one, and also
			// when standing on V2 even if both tiles are the same.
			if (curTM != nextTM || curTM == EWalkable.V2) {
				if (ShowForGrid(nextTM, curTM)) {
					shouldHide = false;
				}
			}
		}
		if (shouldHide) {
			fot = FacedObjType.Nothing;
			TweenHide();
		}
	}

	/// <summary>
	/// Does nothing when no button was filled. SetBtnCount runs on every call so that a panel
	/// already showing picks up a new count; the tween plays only on the change from hidden to
	/// shown.
	/// </summary>
	void TweenShow() {
		if (visibleBtns > 0) {
			SetBtnCount(visibleBtns);
			if (!curVisible) {
				tp.enabled = true;
				tp.PlayForward();
				curVisible = true;
			}
		}
	}

	void TweenHide() {
		// Cancels even when the panel is already hidden, so the repeating CheckHide stops.
		CancelInvoke();
		if (curVisible) {
			tp.enabled = true;
			tp.PlayReverse();
			curVisible = false;
		}
	}

	/// <summary>
	/// Writes into btns[visibleBtns], so callers reset visibleBtns first and must not fill more
	/// buttons than btns holds. The sprite name is the id as text.
	/// </summary>
	public void SetBtnSkill(int skillId) {
		btns[visibleBtns].name = "skill_" + skillId;
		btns[visibleBtns].normalSprite = skillId.ToString();
		if (skillId < 9900) {
			btns[visibleBtns].GetComponentInChildren<UILabel>().text = SkillInfo.GetInfo(skillId).GetName();
		} else {
			btns[visibleBtns].GetComponentInChildren<UILabel>().text = StrInfo.GetVal("opttitle" + skillId);
		}
		visibleBtns ++;
	}

	// 面向了树树果
	public bool ShowForPlant(MapPlantData pd) {
		int skillId = 0;
		// A plant with p of 0 gets 9902, which opens DlgPlant. A plant whose state is below 5 gets
		// 9907, which sends PlantView. Any other plant gets 9901, which sends PlantGet.
		if (pd.p == 0) {
			skillId = 9902;
		} else if (pd.GetState() < 5) {
			skillId = 9907;
		} else {
			skillId = 9901;
		}
		fot = FacedObjType.MapObj;
		visibleBtns = 0;
		SetBtnSkill(skillId);
		TweenShow();
		return true;
	}

	// 显示地图上可交互的对象，返回是否显示
	public bool ShowForMapObj(MapObjProxy obj) {
		// The object reports a skill id for the direction the role faces; 0 or less means nothing
		// to offer, and the panel is hidden.
		int nSkill = obj.GetInteractive((EDir)WorldProxy.instance.mainRole.move.faceDir);
		if (nSkill > 0) {
			fot = FacedObjType.MapObj;
			visibleBtns = 0;
			SetBtnSkill(nSkill);
			TweenShow();
			return true;
		} else {
			fot = FacedObjType.Nothing;
			TweenHide();
			return false;
		}
	}

	// 显示地图上可交互的区域点，返回是否显示
	public bool ShowForMapArea(MapAreaProxy area) {
		// An area in state 1 is rejected without touching the panel, so CheckMainRoleState goes on
		// to the map-object probe.
		if (area.state == 1) {
			return false;
		}
		int nSkill = area.GetInteractive((EDir)WorldProxy.instance.mainRole.move.faceDir);
		if (nSkill > 0) {
			fot = FacedObjType.MapObj;
			visibleBtns = 0;
			SetBtnSkill(nSkill);
			TweenShow();
			return true;
		} else {
			fot = FacedObjType.Nothing;
			TweenHide();
			return false;
		}
	}

	// skill: 聊天=9904, 互动=9907
	// 面向了Npc
	public bool ShowForNpc(NpcProxy npc) {
		if (Application.isEditor) {
			UnityEngine.Debug.Log("ShowForNpc " + npc.id.name + ", " + npc.id.serial);
		}
		visibleBtns = 0;
		// interactiveType 0 fills no button and returns false without hiding. Type 1 offers chat
		// (9904), and any other value offers 9907.
		if (npc.interactiveType == 0) {	// 不需要显示
		} else if (npc.interactiveType == 1) {
			SetBtnSkill(9904);
		} else {	// 需要互动
			SetBtnSkill(9907);
		}
		if (visibleBtns > 0) {
			fot = FacedObjType.Npc;
			TweenShow();
			// Starts CheckHide after 1 second, then repeats it every second.
			InvokeRepeating("CheckHide", 1f, 1f);
			return true;
		} else {
			fot = FacedObjType.Nothing;
			return false;
		}
	}

	// skill: 互动=9907
	// 面向了地图上的精灵球
	public bool ShowForBallInMap(int pickId) {
		fot = FacedObjType.PickableObj;
		visibleBtns = 0;
		SetBtnSkill(9907);
		TweenShow();
		return true;
	}

	void SetBtnCount(int cnt) {
		for (int i = 0; i < btns.Length; i ++) {
			btns[i].gameObject.SetActive(i < cnt);
		}
		// The background grows by 110 per visible button; for example, 2 buttons give a height of
		// 220.
		sprBg.height = 110 * cnt;
	}

	// 面向的地图格子 与 对象地图格子 不同
	public bool ShowForGrid(EWalkable walkable, EWalkable walkableCur) {
		Debug.Log("ShowForGrid " + walkable);
		visibleBtns = 0;
		// Standing on V2 while fishingWith is 0 offers fishing alone, whatever the faced tile is.
		if (walkableCur == EWalkable.V2 && WorldProxy.instance.mainRole.fishingWith == 0) {
			fot = FacedObjType.DiffTile;
			SetBtnSkill(9910);
			TweenShow();
			return true;
		}
		// Standing on V3 and facing V2 gives two buttons, 57 and 9910. Facing V12 gives 291.
		// Facing V1 where GetYdFaced returns 5 gives 9911.
		if (walkableCur == EWalkable.V3) {
			if (walkable == EWalkable.V2) {
				fot = FacedObjType.DiffTile;
				SetBtnSkill(57);
				SetBtnSkill(9910);
				TweenShow();
				return true;
			} else if (walkable == EWalkable.V12) {
				fot = FacedObjType.DiffTile;
				SetBtnSkill(291);
				TweenShow();
				return true;
			} else if (walkable == EWalkable.V1 && WorldProxy.instance.mainRole.GetYdFaced() == 5) {
				fot = FacedObjType.DiffTile;
				SetBtnSkill(9911);
				TweenShow();
				return true;
			}
		}
		// Reached only when no case matched, so visibleBtns is still 0 and the panel is hidden.
		if (visibleBtns == 0) {
			fot = FacedObjType.Nothing;
			TweenHide();
		}
		return false;
	}
}
