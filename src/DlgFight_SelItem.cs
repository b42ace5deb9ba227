/*
 * Lists the player's items that can be used in the current fight, filtered by the selected column
 * tab, and passes the chosen item and target pet to a caller's callback. Show sets the mode right
 * after creating the dialog and ahead of Start, which reads it to decide how many tabs to keep.
 * Tapping an item opens the use dialog. Its reply goes straight to the callback, or first through
 * a target-pet dialog when no pet was given and the item has a positive value in column 0 or 1.
 * Each route ends by calling the callback and closing this dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using DaldeDor;
using LitJson;

public class DlgFight_SelItem : MonoBehaviour {
	
	private int curColumn = 0;
	private List<GameObject> items = new List<GameObject>();
	private List<ItemData> listItemData = new List<ItemData>();
	private ItemData curItem;
	
	private static string[] itemBg={"bag_btn_recover", "bag_btn_tree", "bag_btn_learning", "bag_btn_thing"};
	
	public UIToggle[] cols;
	public UILabel labEmpty;
	public UIButton btnBack;
	public GameObject panelPets;
	public UIScrollView listItems;
	
	/// <summary>
	/// Mode 1 keeps only the first two tabs and shows only the fighter's current pet as the target;
	/// any other mode shows every team pet.
	/// </summary>
	private int myMode;	//1:选一只精灵用道具
	private DelegateOnSetUseItemParam myCallback;

	// Use this for initialization
	void Start () {
		
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		
		// Tabs at or past colSize are hidden and get no change handler, so in mode 1 only columns
		// 0 and 1 can be selected.
		int colSize = 4;
		if(myMode == 1){
			colSize = 2;
		}
		
		for(int i=0; i<cols.Length; i++){
			if(i>=colSize){
				cols[i].gameObject.SetActive(false);
				continue;
			}
			cols[i].onChange.Add(new EventDelegate(OnColChanged));
		}
		
		BuildList();
	}
	
	public void BuildList(){
		if(myMode == 1){	//1:选一只精灵用道具
			PetAsItemTarget.CreateOne(panelPets, WorldProxy.instance.curFight.GetDownFighter(0).curPet,
										new Vector3(0, 150, 0), curItem, null, true);
			
		}else{
			int i = 0;
			foreach(PetData pet in WorldProxy.instance.curFight.myFighter.team.pets){
				PetAsItemTarget.CreateOne(panelPets, pet, new Vector3(0, 250-100*i), curItem);
				i++;
			}
		}
	}
	
	void OnPress(){
	}
	
	void OnTapPet(PetData pet, ItemData item){
	}
	
	void OnBtnBack()
	{
		GameObject.Destroy(gameObject);
		ResMgr.PlaySndForCond("关闭界面");
	}
	
	void OnColChanged(){
		if(UIToggle.current.value){
			// The column index is read from the toggle's name starting at its seventh character,
			// so a name whose text from there on is 2 selects column 2.
			curColumn = System.Convert.ToInt32(UIToggle.current.name.Substring(6));
			RefreshList();
		}
	}
	
	void OnTapItem(ItemData item){
		curItem = item;
		PetData pet = null;
		if(myMode == 1){	//1:选一只精灵用道具
			pet = WorldProxy.instance.curFight.GetDownFighter(0).curPet;
		}
		
		DlgFight_UseItem.Show(curColumn, listItemData, 
									new DelegateOnSetUseItemParam(OnTapUseItem), curItem, pet);
		
	}
	
	void OnTapUseItem(PetData pet, ItemData item, JsonData json){
		// A null pet together with column 0 or 1 set means the item still needs a target, so the
		// player picks one, starting from the fighter's current pet.
		if(pet == null && (item.info.col[0] > 0 || item.info.col[1] > 0)){
			DlgFight_SelItemTarget.ShowFor(item, WorldProxy.instance.curFight.GetDownFighter(0).curPet, OnUseItemToPet);
		}else{
			OnUseItemToPet(pet, item, json);
		}
	}
	
	static public void Show(DelegateOnSetUseItemParam callback, int mode){
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_SelItem");
		go.transform.parent = FightMonitor.cs.transform;
		go.GetComponent<DlgFight_SelItem>().SetData(callback, mode);
	}
	
	void SetData(DelegateOnSetUseItemParam callback, int mode){
		myMode = mode;
		myCallback = callback;
	}
	
	void OnUseItemToPet(PetData pet, ItemData item, JsonData json){
		myCallback(pet, item, json);
		OnBtnBack();
	}
	
	bool TestCurSel(ItemData item){
		return curItem == item;
	}
	
	void RefreshList(){
		foreach(GameObject gItem in items){
			GameObject.Destroy(gItem);
		}
		items.Clear();
		listItemData.Clear();
		
		// Fight types above 1 are clamped to 1 to index the item's u_f flags, so a fight type of 3
		// reads u_f[1].
		int fightMask = WorldProxy.instance.curFight.fightType;
		if(fightMask > 1){
			fightMask = 1;
		}
		int valNoBall = WorldProxy.instance.curFight.propMgr.GetPropInt("Hunt");
		int enableBallCnt = WorldProxy.instance.curFight.propMgr.CountArrayProp("EnableBall");
		//玩家道具
		GameObject itemPref = Resources.Load("prefab/ItemInList") as GameObject;
		foreach(ItemData item in WorldProxy.instance.mainRole.itemMgr.table.Values){
			if(item.cnt > 0 && item.info != null && item.info.col[curColumn] > 0 
					&& item.info.u_f[fightMask] > 0){
				
				// When the Hunt property is positive, ball items are dropped except item 160005.
				// When it is zero, item 160005 itself is dropped. Negative values apply neither
				// rule.
				if(valNoBall > 0 && item.info.IsBall()){
					if(item.id != 160005)	//这个物品不是'摸摸头'
						continue;
				}else if(valNoBall == 0){
					if(item.id == 160005)
						continue;
				}
				
				//如果道具是精灵球，检查是否允许使用
				if(item.info.IsBall()){
					// A non-empty EnableBall list acts as a whitelist for balls and DisableBall as
					// a blacklist. Item 160013 is listed only when EnableBall names it explicitly.
					if(enableBallCnt > 0 && 
						!WorldProxy.instance.curFight.propMgr.ArrayPropContains("EnableBall", item.id)){
						continue;
					}
					
					if(WorldProxy.instance.curFight.propMgr.ArrayPropContains("DisableBall", item.id)){
						continue;
					}
					
					if(item.id == 160013 && //这个精灵球（生命球）
						!WorldProxy.instance.curFight.propMgr.ArrayPropContains("EnableBall", item.id)){
						continue;
					}
				}
				
				listItemData.Add(item);
				GameObject gItem = GameObject.Instantiate(itemPref) as GameObject;
				gItem.transform.parent = listItems.transform;
				gItem.transform.localScale = Vector3.one;
				// Rows step down 88 units from y=270, so the third row sits at 270-2*88=94.
				gItem.transform.localPosition = new Vector3(10, 270-items.Count*88f, 0);
				gItem.GetComponent<ItemInList>().SetItem(item, itemBg[curColumn], OnTapItem, TestCurSel);
				items.Add(gItem);
			}
		}
		
		// The empty label is shown only when no item passes the filters.
		labEmpty.enabled = listItemData.Count==0;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
