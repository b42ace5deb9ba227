/*
 * Builds a pet detail panel and two small widgets for pet lists and skill slots. SetPet copies a
 * PetData into curPet and fills labels, sprites, toggles and a radar texture. The button handlers
 * read curPet and open dialogs or send requests through WorldProxy. Start registers for "PetData"
 * events, and OnPetData refreshes state, stats and skin only when the incoming guid matches
 * curPet. The static helpers SetPetIcon, SetAttr and SetPetState are public so other widgets can
 * reuse them; PetIconInComputer uses SetPetIcon for its icon.
 */
using UnityEngine;
using System;
using LitJson;
using DaldeDor;

/// <summary>
/// Most handlers read curPet without a null check, so they assume SetPet has already run.
/// </summary>
public class PetDetail : MonitorBase
{
	public PetData curPet;
	public UILabel labNo;
	public UILabel labCharactor;	// 性格
	public UIButton btnXg;
	public UILabel labAttr0;
	public UILabel labAttr1;
	public UISprite sprAttr0;
	public UISprite sprAttr1;

	public UILabel labSpecAttr;	// 特性
	public UILabel labExpLvUp;	// 升级经验值

	public UILabel labName;
	public UILabel labCatcher;	// 捕获者
	public UILabel labGuid;	// guid，渠道Id
	public UILabel labItem;	// 持有物品
	public UIButton btnSpec;	// 特性按钮
	public UIButton btnItem;	// 持有物品按钮

	public UIProgressBar barExp;
	/// <summary>
	/// Start renames each non-null toggle's GameObject to a running index that counts only non-null
	/// entries, and OnTogTab parses that name back into curTab. A null entry therefore shifts the
	/// tab numbers of the toggles after it.
	/// </summary>
	public UIToggle[] togsValues;	// 0实际值，1个体，2努力

	// right
	public UISprite sprPet;
	public UILabel labPetName;
	public UILabel labLevel;
	public UISprite sprSex;
	public UILabel labHp;
	public UILabel labAttack;
	public UILabel labDefence;
	public UILabel labSpecAttack;
	public UILabel labSpecDefence;
	public UILabel labSpeed;
	public GameObject goShine;
	public GameObject goBind;

	public UISprite sprState;
	public UILabel labState;
	public UIToggle togFollow;
	public UIButton btnFollow;
	public UILabel labSkin;
	public UILabel labBall;
	public UILabel labQinMi;
	public UIButton btnNoItem;
	public UIButton btnFeed;	// 喂养
	public UIButton btnSkillPool;

	public PetSkillsMini skillsMini;
	/// <summary>
	/// 0 shows actual stats, 1 shows GetPv values and 2 shows the up array. Any other value leaves
	/// the stat labels unchanged but is still passed to Get6D.
	/// </summary>
	private int curTab = 0;
	public UITexture tex6D;		// 六维雷达图

	/// <summary>
	/// Values of 2 and above switch OnBtnItem and RefreshPetItem to read-only item display. Only 0
	/// lets the follow and feed controls appear.
	/// </summary>
	public int showForWhat = 0;	// 0 正常显示，1显示为战斗对手
	public bool showSkills = false;	// 是否显示SkillMini，SetPet时有效

	/// <summary>
	/// Silences the cry for the first SetPet call only; every later call to SetPet plays PetCry.
	/// </summary>
	private bool bFirstOpen = true;
	/// <summary>
	/// Eighteen rows of {resource prefix, type name}; attr2resprefix matches column 1 and returns
	/// column 0.
	/// </summary>
	public static string[,] attr2res = new string[,] {
		{"06",	"一般"},
		{"023",	"格斗"},
		{"08",	"飞行"},
		{"020",	"毒"},
		{"015",	"地面"},
		{"024",	"岩石"},
		{"025",	"虫"},
		{"018",	"幽灵"},
		{"019",	"钢"},
		{"07",	"火"},
		{"012",	"水"},
		{"013",	"草"},
		{"014",	"电"},
		{"016",	"超能力"},
		{"026",	"冰"},
		{"017",	"龙"},
		{"022",	"恶"},
		{"021",	"妖精"} };
	/// <summary>
	/// Indexed directly by pet.sex, so sex must be 0, 1 or 2.
	/// </summary>
	public static string[] petSexSprite = { "sex_female", "sex_male", "non_sex" };


	// Use this for initialization
	void Start()
	{
		// Every button reference is optional; a null one just leaves that action unbound.
		if (btnFollow != null)
		{
			btnFollow.onClick.Add(new EventDelegate(OnBtnFollow));
		}

		if (btnSpec != null)
		{
			btnSpec.onClick.Add(new EventDelegate(OnBtnSpecAttr));
		}
		if (btnItem != null)
		{
			btnItem.onClick.Add(new EventDelegate(OnBtnItem));
		}
		if (btnXg != null)
		{
			btnXg.onClick.Add(new EventDelegate(OnBtnXg));
		}
		if (btnNoItem != null)
		{
			btnNoItem.onClick.Add(new EventDelegate(OnBtnNoItem));
		}
		if (btnSkillPool != null)
		{
			btnSkillPool.onClick.Add(new EventDelegate(OnBtnSkillPool));
		}
		int i = 0;
		foreach (UIToggle tog in togsValues)
		{
			if (tog == null) continue;
			tog.gameObject.name = i.ToString();
			i++;
			tog.onChange.Add(new EventDelegate(this.OnTogTab));
		}
		
		if (btnFeed != null)
		{
			btnFeed.onClick.Add(new EventDelegate(this.OnBtnFeed));
			// Stays hidden until RefreshPetParams shows it on tab 2.
			btnFeed.gameObject.SetActive(false);
		}

		// OnPetData handles the events registered here.
		MonitorEvent("PetData");
	}

	void OnBtnSkillPool()
	{
		DlgPetSkillPool.Show(curPet.info);
	}

	void OnPetData(WorldEvent oneEvent)
	{
		try
		{
			// The parsed pet is used for the guid match and for SetPetState only. RefreshPetParams
			// and RefreshSkin still read curPet, which is not replaced here.
			PetData pet = new PetData();
			pet.FromJsonData(oneEvent.GetJsonData("data"));
			if (curPet != null && pet.guid == curPet.guid)
			{
				SetPetState(pet, sprState, labState);
				RefreshPetParams();
				RefreshSkin();
			}
		}
		catch (Exception ex)
		{
			// The exception is logged to ResMgr.sw when that writer exists, then flushed, and it
			// does not propagate out of the handler.
			if (ResMgr.sw != null) ResMgr.sw.WriteLine("PetDetail.OnPetData {0}\n{1}", ex.Message, ex.StackTrace);
			if (ResMgr.sw != null) ResMgr.sw.Flush();
		}
	}

	void OnBtnFeed()
	{
		JsonData jd = new JsonData();
		// Only the guid is sent, and nothing here redraws the panel.
		jd["pet"] = curPet.guid;
		WorldProxy.instance.SendDataToServer("OnBtnFeed", jd);
	}

	void OnBtnNoItem()
	{
		// Applies only to a pet in box 0 that the main role owns; the item dialog's destroy
		// callback redraws the item row.
		if (curPet.box == 0 && WorldProxy.instance.mainRole.petMgr.Find(curPet.guid) != null)
		{
			DlgItems dlg = DlgItems.Show(0);
			dlg.onDestroyCallback = delegate()
			{
				RefreshPetItem();
			};
		}
	}

	void OnBtnFollow()
	{
		if (curPet != null && WorldProxy.instance.mainRole.petMgr.Find(curPet.guid) != null)
		{
			// A following pet is stopped directly. Otherwise, a pet with skins opens the selector
			// and OnSelSkin finishes the change; any other pet starts following at once. togFollow
			// is set by hand each time to mirror the new state.
			if (WorldProxy.instance.mainRole.PetIsFollowing(curPet.guid))
			{
				WorldProxy.instance.mainRole.SetPetFollow(curPet, false);
				togFollow.value = false;
			}
			else
			{
				// 如果有对应多形态皮肤，则选择皮肤
				if (PetSkinInfo.dictSkins.ContainsKey(curPet.id))
					DlgPetSkinSelector.Show(curPet.id, OnSelSkin);
				else
				{
					WorldProxy.instance.mainRole.SetPetFollow(curPet, true);
					togFollow.value = true;
				}
			}
		}
	}
	
	void OnSelSkin(int skinId)
	{
		PetSkinInfo si = PetSkinInfo.GetInfo(skinId);
		// A shiny-only skin on a non-shiny pet shows a message and returns before any follow
		// change.
		if (si != null && si.sg > 0 && curPet.sg == 0)
		{
			DlgMsg.Show(StrInfo.Format("{0}只有闪光精灵才能使用", si.GetName()), 3f, null);
			return;
		}
		
		// The server is told only when the skin differs, but the local skin, the follow state and
		// the label are updated on both paths.
		if (curPet.skin != skinId)
		{
			JsonData jd = new JsonData();
			jd["pet"] = curPet.guid;
			jd["skin"] = skinId;
			WorldProxy.instance.SendDataToServer("SetPetSkin", jd);
		}
		
		curPet.skin = skinId;
		WorldProxy.instance.mainRole.SetPetFollow(curPet, true);
		togFollow.value = true;
		RefreshSkin();
	}

	void OnTapShine()
	{
		// Flips sg between 0 and 1, for example 0 becomes 1. Clearing curPet defeats the same-pet
		// early return in SetPet, which forces a full redraw and also plays the cry.
		curPet.sg = 1 - curPet.sg;
		PetData pet = curPet;
		curPet = null;
		SetPet(pet, showSkills);
	}

	void OnTapPetSex()
	{
		if (curPet.info.non_sex == 0)
		{
			// Same redraw trick as OnTapShine. The non_sex guard keeps sex at 0 or 1, so 1 - sex
			// stays a valid petSexSprite index.
			curPet.sex = 1 - curPet.sex;
			PetData pet = curPet;
			curPet = null;
			SetPet(pet, showSkills);
		}
	}

	void OnBtnXg()
	{
		DlgTips.Show(NatureInfo.GetInfo(curPet.xg).GetName(), NatureInfo.GetInfo(curPet.xg).GetDesc());
	}

	void OnBtnItem()
	{
		// In item display mode the button only shows the item's tip; it never equips or removes.
		if (showForWhat >= 2) // 道具
		{
			ItemInfo ii = ItemInfo.GetInfo(curPet.item);
			if (ii != null)
			{
				DlgTips.Show(ii.GetName(), ii.GetDesc());
			}
			return;
		}

		// An equipped item asks for confirmation to remove it, passing curPet as the dialog
		// parameter. An empty slot opens a selector limited by FilterCanEquip.
		if (curPet.item > 0)
		{
			string strTip = string.Format("{0}\n{1}\n{2}", curPet.itemInfo.GetName(), curPet.itemInfo.GetDesc(), StrInfo.GetFormatVal("要卸下这个物品放回背包吗？"));
			DlgConfirm.Show(strTip, OnConfirmRemovePetItem, curPet);
		}
		else
		{
			DlgItems.ShowForSelect(OnSelItemForCurPet, FilterCanEquip, 1);
		}
	}
	void OnSelItemForCurPet(int itemId)
	{
		// Re-checks that the slot is still empty, because this runs later from the selection
		// dialog.
		if (curPet.item == 0)
		{
			WorldProxy.instance.mainRole.SetPetItem(curPet, itemId);
			RefreshPetItem();
		}
	}

	bool FilterCanEquip(int itemId)
	{
		return ItemInfo.GetInfo(itemId).equip > 0;
	}

	void OnConfirmRemovePetItem(object param, int resp)
	{
		// Only response 0 removes the item. The parent is then notified with SendMessage, and
		// DontRequireReceiver avoids an error when it has no handler.
		if (resp == 0)
		{
			WorldProxy.instance.mainRole.SetPetItem(curPet, 0);
			RefreshPetItem();
			transform.parent.gameObject.SendMessage("PetItemChanged", curPet, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnBtnSpecAttr()
	{
		SpecAttrInfo sai = SpecAttrInfo.GetInfo(curPet.tx);
		string name = sai.GetName();
		// A txIdx of 2 marks the hidden trait; SetPet colours it and PetIconInComputer shows a
		// marker for it.
		if (curPet.txIdx == 2)
		{
			name += "[-](隐藏特性)";
		}
		DlgTips.Show(name, sai.GetDesc());
	}

	void OnTogTab()
	{
		// onChange fires for the toggle turning off as well, so only the one turning on updates
		// curTab.
		if (UIToggle.current.value)
		{
			curTab = Convert.ToInt32(UIToggle.current.name);

			RefreshPetParams();
		}
	}

	// attr value to wanjia's resource prefix
	public static string attr2resprefix(string attr)
	{
		// The bound of 18 matches the table's row count; an unknown name returns string.Empty.
		for (int j = 0; j < 18; j++)
		{
			if (attr2res[j, 1] == attr)
			{
				return attr2res[j, 0];
			}
		}
		return string.Empty;
	}

	// pet cry audio effect
	public static void PetCry(PetData pet)
	{
		// Both overloads start ResMgr.cs.PetCry as a coroutine on ResMgr.cs.
		ResMgr.cs.StartCoroutine(ResMgr.cs.PetCry(pet.info));
	}
	public static void PetCry(PetInfo pet)
	{
		ResMgr.cs.StartCoroutine(ResMgr.cs.PetCry(pet));
	}

	public void RefreshPetSkills()
	{
		// The mini skill list is hidden unless showSkills is true, and it is filled only when
		// shown.
		skillsMini.gameObject.SetActive(showSkills);
		if (showSkills)
		{
			skillsMini.SetPet(curPet);
		}
	}
	public void RefreshPetItem()
	{
		// In item display mode btnNoItem is disabled.
		if (showForWhat >= 2 && btnNoItem != null)
		{
			btnNoItem.enabled = false;
		}
		if (labItem != null)
		{
			if (curPet.item > 0)
			{
				labItem.text = curPet.itemName;
				btnItem.gameObject.SetActive(true);
				btnNoItem.enabled = false;
				// An owned pet shown in normal mode gets a different button sprite than any other
				// case.
				if (showForWhat == 0 && WorldProxy.instance.mainRole.petMgr.Find(curPet.guid) != null)
				{
					btnItem.normalSprite = "TY_14_01";
				}
				else
				{
					btnItem.normalSprite = "fight_sprit_tips";
				}
			}
			else
			{
				labItem.text = StrInfo.GetVal("[BfBfBf]没有物品");
				// With no item, the button is visible only for an owned pet in normal mode, so a
				// player can equip one.
				btnItem.gameObject.SetActive(WorldProxy.instance.mainRole.petMgr.Find(curPet.guid) != null && showForWhat == 0);
				btnNoItem.enabled = false;
				btnItem.normalSprite = "TY_14";
			}
		}

	}
	public void RefreshBtnFollow()
	{
		if (togFollow != null)
		{
			// 箱子中的宠物不显示跟随图标
			if (WorldProxy.instance.mainRole.petMgr.Find(curPet.guid) != null)
			{
				togFollow.value = WorldProxy.instance.mainRole.PetIsFollowing(curPet.guid);
				// The toggle shows only in normal mode, and only for a pet in box 0 or when the
				// role property FollowInMgr equals 1.
				bool bShow = (curPet.box == 0 || WorldProxy.instance.mainRole.propMgr.GetPropInt("FollowInMgr") == 1) && showForWhat == 0;
				togFollow.gameObject.SetActive(bShow);
				btnFollow.gameObject.SetActive(bShow);
			}
			else
			{
				togFollow.gameObject.SetActive(false);
				btnFollow.gameObject.SetActive(false);
			}
		}
	}


	public void SetPet(PetData pet, bool showSk = false)
	{
		// Compares by reference. Passing the displayed object again with the same flag does
		// nothing, but a new PetData with the same guid redraws.
		if (pet == curPet && showSk == showSkills)
		{
			return;
		}
		showSkills = showSk;

		curPet = pet;
		if (bFirstOpen)
		{
			bFirstOpen = false;
		}
		else
		{
			PetCry(pet);
		}
		// D3 pads the number, for example id 7 becomes "007".
		labNo.text = pet.info.id.ToString("D3");
		labAttr0.text = AttrInfo.GetInfo(pet.info.attr_i[0]).GetName();
		// For example, type 3 gives "attr03-1". The second sprite is set even when attr_i[1] is 0,
		// and only its label is left empty.
		sprAttr0.spriteName = "attr" + pet.info.attr_i[0].ToString("D2") + "-1";
		sprAttr1.spriteName = "attr" + pet.info.attr_i[1].ToString("D2") + "-1";
		labAttr1.text = string.Empty;
		if (pet.info.attr_i[1] > 0)
		{
			labAttr1.text = AttrInfo.GetInfo(pet.info.attr_i[1]).GetName();
		}
		labCharactor.text = NatureInfo.GetInfo(pet.xg).GetName();

		// normal
		labSpecAttr.text = pet.SpecAttrName;
		if (pet.txIdx == 2) // 特性
		{
			labSpecAttr.text = "[ffff00]" + pet.SpecAttrName;
		}

		// From level 100 up the bar is full with no text. Below that, 250 exp of 1000 gives a bar
		// value of 0.25.
		if (pet.lv >= 100)
		{
			labExpLvUp.text = string.Empty;
			barExp.value = 1;
		}
		else
		{
			labExpLvUp.text = pet.exp.ToString() + "/" + pet.GetExpLevelUp().ToString();
			barExp.value = pet.exp * 1f / pet.GetExpLevelUp();
		}

		labName.text = pet.GetName();
		labCatcher.text = pet.cxer;
		labGuid.text = pet.info.egg_class;

		RefreshPetItem();

		// A zero ball is replaced by a fixed default id, and this writes that id into the pet
		// object itself.
		if (pet.ball == 0)
		{
			pet.ball = 16001;
		}
		if (labBall != null)
		{
			labBall.text = ItemInfo.GetInfo(pet.ball).GetName();
		}
		labQinMi.text = pet.qm.ToString();
		RefreshBtnFollow();

		// right
		labPetName.text = pet.GetName();
		labLevel.text = pet.lv.ToString();
		sprSex.spriteName = petSexSprite[pet.sex];
		sprSex.MakePixelPerfect();
		goShine.SetActive(curPet.sg > 0);
		goBind.SetActive(curPet.bind > 0);

		SetPetState(pet, sprState, labState);
		RefreshPetParams();

		RefreshPetSkills();

		// The static sprite is cleared before PetAniOnUI takes over the display at size 200.
		sprPet.atlas = null;
		sprPet.spriteName = string.Empty;
		sprPet.GetComponent<PetAniOnUI>().SetPet(curPet, 200);

		RefreshSkin();
	}

	public void RefreshSkin()
	{
		if (labSkin != null)
		{
			if (curPet.skin > 0)
			{
				labSkin.text = PetSkinInfo.GetInfo(curPet.skin).GetName();
			}
			else
			{
				labSkin.text = string.Empty;
			}
		}
	}

	public static void SetPetState(PetData myPet, UISprite sprState, UILabel labState, bool bShowDie=true)
	{
		// Dying takes priority when hp is 0 or less and bShowDie is set. Otherwise yc picks the
		// sprite, for example yc 2 gives "tag_01_03", and yc 0 hides it while leaving labState
		// unchanged.
		if (myPet.hp <= 0 && bShowDie)
		{
			sprState.spriteName = "tag_01_01";
			labState.text = StrInfo.GetVal("濒死");
			sprState.gameObject.SetActive(true);
		}
		else
		{
			if (myPet.yc > 0)
			{
				sprState.spriteName = "tag_01_0" + (myPet.yc + 1).ToString();
				labState.text = BuffInfo.GetInfo(myPet.yc).GetName();
			}
			sprState.gameObject.SetActive(myPet.yc > 0);
		}
	}

	public static void SetPetSex(PetData pet, UISprite sprSex)
	{
		sprSex.spriteName = petSexSprite[pet.sex];
	}


	public static void SetPetIcon(PetData myPet, UISprite sprPet, float maxSize = 120)
	{
		SetPetIcon(myPet.info, sprPet, maxSize);
	}
	public static void SetPetIcon(PetInfo myPet, UISprite sprPet, float maxSize=120)
	{
		// Uses the cached icon atlas when the CachePetIcon constant, which defaults to 1, is
		// positive and the atlas is loaded; otherwise the sprite's current atlas is kept.
		if (ConstVal.GetVal("CachePetIcon", 1) > 0 && ResMgr.atlasPetIcon != null)
		{
			sprPet.atlas = ResMgr.atlasPetIcon;
		}
		sprPet.spriteName = myPet.id.ToString();
		if (myPet.idex > 0)
		{
			sprPet.spriteName += "-" + myPet.idex.ToString();
		}
		sprPet.MakePixelPerfect();
		// The scale fits the native sprite into maxSize and is clamped between 1 and 3. At 120, a
		// 60x40 sprite gives min(2, 3) = 2, and a 200x100 sprite gives 0.6, which is raised to 1.
		float f = Mathf.Min(maxSize / sprPet.width, maxSize / sprPet.height);
		if (f < 1) f = 1;
		if (f > 3) f = 3;
		sprPet.transform.localScale = new Vector3(f, f, 1);
	}

	public static void SetAttr(string attr, UISprite sprAttr, UILabel labAttr)
	{
		// Converts the type name to its id with Name2Id and draws through the int overload.
		SetAttr(AttrInfo.Name2Id(attr), sprAttr, labAttr);
	}
	public static void SetAttr(int attr, UISprite sprAttr, UILabel labAttr)
	{
		// An attr of 0 still sets "attr00-1" but empties the label.
		sprAttr.spriteName = "attr" + attr.ToString("D2") + "-1";
		if (attr > 0)
		{
			labAttr.text = AttrInfo.GetInfo(attr).GetName();
		}
		else
		{
			labAttr.text = string.Empty;
		}
	}

	void RefreshPetParams()
	{
		if (btnFeed != null)
		{
			// Evaluated before the null return; a null curPet short-circuits the condition to
			// false and hides the button.
			btnFeed.gameObject.SetActive(curPet != null && curPet.box==0 && showForWhat == 0 && WorldProxy.instance.mainRole.petMgr.Find(curPet.guid)!=null && curTab == 2);
		}

		if (curPet == null) return;

		if (curTab == 0) // 实际值
		{
			labHp.text = curPet.hp.ToString() + "/" + curPet.GetHpMax().ToString();
			labAttack.text = (Convert.ToInt32(curPet.GetAttack())).ToString();
			labDefence.text = (Convert.ToInt32(curPet.GetDefence())).ToString();
			labSpecAttack.text = (Convert.ToInt32(curPet.GetSpecAttack())).ToString();
			labSpecDefence.text = (Convert.ToInt32(curPet.GetSpecDefence())).ToString();
			labSpeed.text = (Convert.ToInt32(curPet.GetSpeed())).ToString();
		}
		else if (curTab == 1) // 个体值
		{
			labHp.text = curPet.GetPv(0).ToString();
			labAttack.text = curPet.GetPv(1).ToString();
			labDefence.text = curPet.GetPv(2).ToString();
			labSpecAttack.text = curPet.GetPv(3).ToString();
			labSpecDefence.text = curPet.GetPv(4).ToString();
			labSpeed.text = curPet.GetPv(5).ToString();
		}
		else if (curTab == 2) // 努力值
		{
			labHp.text = curPet.up[0].ToString();
			labAttack.text = curPet.up[1].ToString();
			labDefence.text = curPet.up[2].ToString();
			labSpecAttack.text = curPet.up[3].ToString();
			labSpecDefence.text = curPet.up[4].ToString();
			labSpeed.text = curPet.up[5].ToString();

			// The icon under the feed button is refreshed only while the button is active.
			if (btnFeed != null && btnFeed.gameObject.activeInHierarchy)
			{
				btnFeed.GetComponentInChildren<PetBigIcon>().SetPet(curPet.info);
			}
		}
		
		// The radar polygon follows the same tab as the labels.
		tex6D.SetPolygon(curPet.Get6D(curTab));
	}


	// Update is called once per frame
	void Update()
	{
	}

	public static PetDetail Create(Transform tParent)
	{
		// Assigning transform.parent keeps the world position, so local scale and position are
		// reset right after.
		GameObject go = Instantiate(Resources.Load("Dlg/prefab/PetDetailInfo")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		return go.GetComponent<PetDetail>();
	}
}

/// <summary>
/// Fills one compact pet entry with its icon at size 80 plus markers for item, lock, shiny state,
/// hidden trait and GetFullPvCount.
/// </summary>
public class PetIconInComputer : MonoBehaviour
{
	public UISprite sprIcon;		// 图标
	public UISprite sprEq;			// 装备
	public UILabel labLv;		// 等级
	public UILabel lab6v;		// 六维总数
	public UILabel labTx;		// 特性
	public UISprite sprLock;		// 锁
	public UISprite sprShiny;		// 闪光

	// Use this for initialization
	void Start()
	{

	}

	public void SetPet(PetData pet)
	{
		PetDetail.SetPetIcon(pet, sprIcon, 80f);

		sprEq.enabled = pet.item > 0;
		labLv.text = "Lv." + pet.lv.ToString();
		sprLock.enabled = pet.bh > 0;
		// For example, a count of 3 shows "3v", and 0 shows nothing.
		lab6v.text = pet.GetFullPvCount() > 0 ? string.Format("{0}v", pet.GetFullPvCount()) : string.Empty;
		labTx.text = pet.txIdx == 2 ? "隐" : string.Empty;
		sprShiny.enabled = pet.sg > 0;
	}
}

/// <summary>
/// One skill slot. SetPetSkill draws it from a PetSkills parent's arrSkId and current pet, and
/// SetSkill draws it from a bare skill id.
/// </summary>
public class PetSkillInDlgPetDetail : MonoBehaviour
{
	public UILabel labSkillName;
	public UILabel labSkillType;
	public UILabel labPP;
	public UISprite sprBg;
	public UITexture texBg;
	public UISprite sprType;
	public GameObject sprSel;
	public UIButton btnInfo;
	public UILabel labEffect;

	public GameObject goForFight;
	public GameObject goContainer;	// 如果没有技能，隐藏这个对象来让两个块覆盖

	private PetSkills dlgParent;
	private int myIdx = 0;

	private SkillInfo myInfo;
	// Use this for initialization
	void Start()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(this.OnSel));
		btnInfo.onClick.Add(new EventDelegate(OnBtnInfo));
		sprSel.SetActive(false);
	}

	void OnSel()
	{
		if (dlgParent != null)
		{
			dlgParent.OnSelSkill(myIdx);
		}
	}

	void OnBtnInfo()
	{
		if (dlgParent != null)
		{
			dlgParent.ShowSkillInfo(myIdx);
		}
		else
		{
			// Without a parent, the tip uses myInfo, which only SetSkill assigns.
			DlgTips.Show(myInfo.GetName(), myInfo.GetDesc());
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (dlgParent != null)
		{
			// Polls the parent's curIdx every frame so the highlight follows selection changes
			// made elsewhere.
			sprSel.SetActive(dlgParent.curIdx == myIdx);
		}
	}

	public void SetPetSkill(PetSkills petSkills, int skillIdx, bool bForFight, bool z=false)
	{
		goForFight.SetActive(bForFight);
		myIdx = skillIdx;
		dlgParent = petSkills;
		// A zero skill id hides the slot's content and disables its collider, so it cannot be
		// selected.
		goContainer.SetActive(dlgParent.arrSkId[myIdx] > 0);
		GetComponent<BoxCollider2D>().enabled = dlgParent.arrSkId[myIdx] > 0;
		if (dlgParent.arrSkId[myIdx] > 0)
		{
			SkillInfo info = SkillInfo.GetInfo(dlgParent.arrSkId[myIdx]);
			labSkillName.text = info.GetName();
			// In z mode the name gets a "Z" prefix unless pp is 1, and the PP label is hidden
			// further down.
			if (z && info.pp != 1)
			{
				labSkillName.text = "Z" + info.GetName();
			}
			labSkillType.text = AttrInfo.GetInfo(info.attr_i).GetName();
			int ppRemain = info.pp;
			// Indices below 4 read remaining PP and the maximum from the pet, while other slots
			// show info.pp for both. The maximum never falls below info.pp.
			if (myIdx < 4)
			{
				ppRemain = dlgParent.curPet.GetPPRemain(info.id);
			}
			int ppMax = info.pp;
			if (myIdx < 4)
			{
				ppMax = dlgParent.curPet.ppMax[myIdx];
			}
			if (ppMax < info.pp) ppMax = info.pp;

			string colorPP = string.Empty;
			// The bands use integer division. With ppMax 10 the limits are 3 and 5, so remaining 3
			// gets the second tag, 4 or 5 gets the third, and 6 or more gets none.
			if (ppRemain <= 0)
			{
				colorPP = "[FF0000]";
			}
			else if (ppRemain <= ppMax / 3)
			{
				colorPP = "[EA9B0E]";
			}
			else if (ppRemain <= ppMax / 2)
			{
				colorPP = "[ffff00]";
			}
			labPP.text = "PP " + colorPP + ppRemain.ToString() + "[ffffff]/" + colorPP + ppMax.ToString();
			labPP.gameObject.active = !z;
			if (sprBg != null)
			{
				sprBg.spriteName = "attr" + info.attr_i.ToString("D2");
			}
			sprType.spriteName = "attr" + info.attr_i.ToString("D2") + "-1";
			labEffect.transform.parent.gameObject.SetActive(info.type_i != 2);

			// The fight property NoPreShowSkEff hides the effectiveness hint.
			if (bForFight && WorldProxy.instance.curFight != null && WorldProxy.instance.curFight.propMgr.GetPropInt("NoPreShowSkEff") > 0)// 禁止预判技能效果
			{
				labEffect.transform.parent.gameObject.SetActive(false);
			}

			if (bForFight) // 相克效果
			{
				PetData targetPet = WorldProxy.instance.curFight.GetUpFighter(0).curPet;
				
				// The two rates against the target's types are multiplied, so 2 and 0.5 give 1,
				// which is the normal band.
				double ra = AttrInfo.GetRate(info.attr, targetPet.info.attr[0]);
				double rb = AttrInfo.GetRate(info.attr, targetPet.info.attr[1]);
				Debug.Log("xiangke=" + ra + "," + rb);
				ra = ra * rb;

				// With AttrShift, a product below 0.9 (immunity included) becomes 2, one above 1.1
				// becomes 0.5, and one near 1 is unchanged. For example, 0 becomes 2 and shows
				// high_effect.
				if (bForFight && WorldProxy.instance.curFight != null && WorldProxy.instance.curFight.propMgr.GetPropInt("AttrShift") > 0)// 相克翻转
				{
					if (ra < 0.1) ra = 2;
					else if (ra < 0.9) ra = 2;
					else if (ra > 1.1) ra = 0.5;
				}

				// The bands are below 0.1 for no effect, below 0.9 for low, above 1.1 for high,
				// and normal otherwise; each band sets its own gradient and text.
				if (ra < 0.1)
				{
					labEffect.gradientTop = new Color(218f / 255, 52f / 255, 52f / 255);
					labEffect.gradientBottom = new Color(152f / 255, 30f / 255, 30f / 255);
					labEffect.applyGradient = true;
					labEffect.text = StrInfo.GetVal("no_effect");
				}
				else if (ra < 0.9)
				{
					labEffect.gradientTop = new Color(192f / 255, 216f / 255, 254f / 255);
					labEffect.gradientBottom = new Color(157f / 255, 131f / 255, 204f / 255);
					labEffect.applyGradient = true;
					labEffect.text = StrInfo.GetVal("low_effect");
				}
				else if (ra > 1.1)
				{
					labEffect.gradientTop = new Color(221f / 255, 207f / 255, 131f / 255);
					labEffect.gradientBottom = new Color(193f / 255, 144f / 255, 42f / 255);
					labEffect.applyGradient = true;
					labEffect.text = StrInfo.GetVal("high_effect");
				}
				else
				{
					labEffect.gradientTop = new Color(218f / 255, 218f / 255, 218f / 255);
					labEffect.gradientBottom = new Color(152f / 255, 152f / 255, 152f / 255);
					labEffect.applyGradient = true;
					labEffect.text = StrInfo.GetVal("normal_effect");
				}
			}
		}
		else
		{
			// An empty slot clears only the backgrounds; the text labels keep their previous
			// values.
			if (sprBg != null)
			{
				sprBg.spriteName = "empty";
			}
			if (texBg != null)
			{
				texBg.mainTexture = null;
			}
		}
	}

	public void SetSkill(int sk)
	{
		// Zero hides the content. Any other id shows full PP as pp/pp, clears the selection and
		// fight parts, and stores the info for OnBtnInfo.
		if (sk == 0)
		{
			if (sprBg != null)
			{
				sprBg.spriteName = "empty";
			}
			if (texBg != null)
			{
				texBg.mainTexture = null;
			}	
			goContainer.SetActive(false);
		}
		else
		{
			goContainer.SetActive(true);
			SkillInfo info = SkillInfo.GetInfo(sk);
			myInfo = info;
			labSkillName.text = info.GetName();
			labSkillType.text = AttrInfo.GetInfo(info.attr_i).GetName();
			labPP.text = "PP " + info.pp.ToString() + "/" + info.pp.ToString();
			if (sprBg != null)
			{
				sprBg.spriteName = "attr" + info.attr_i.ToString("D2");
			}

			sprType.spriteName = "attr" + info.attr_i.ToString("D2") + "-1";
			sprSel.SetActive(false);
			goForFight.SetActive(false);
		}
	}
}
