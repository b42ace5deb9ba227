/*
 * Lets the player pick which team pet an item is used on: the first tap selects a pet and a second
 * tap on the same pet confirms. ShowFor stores the item, the callback and the initial selection
 * before Start builds one button per team pet. The button whose guid matches the initial selection
 * is marked. Confirming calls the callback and then closes the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using DaldeDor;
using LitJson;

public class DlgFight_SelItemTarget : MonoBehaviour {
	public UILabel labTarget;
	
	public GameObject containerPets;
	
	public UIButton btnBack;
	
	private PetData selPet;
	private ItemData myItem;
	private DelegateOnSetUseItemParam myCallback;
	
	private List<PetAsItemTarget> petBtns = new List<PetAsItemTarget>();

	// Use this for initialization
	void Start () {
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		labTarget.text = StrInfo.GetVal("要用于哪只精灵？");
		
		BuildList();
	}

	void OnBtnBack()
	{
		GameObject.Destroy(gameObject);
		ResMgr.PlaySndForCond("关闭界面");
	}
	
	// Update is called once per frame
	void Update () {
	}	
	
	public void OnTapPet(PetData pet, ItemData item, JsonData json){
		// A tap on a different pet only moves the highlight; the callback fires only when the
		// already selected pet is tapped again.
		if(selPet == pet){
			myCallback(pet, item, json);
			OnBtnBack();
		}else{
			selPet = pet;
			Refresh();
		}
	}
	
	public void BuildList(){
		int i = 0;
		foreach(PetData pet in WorldProxy.instance.curFight.myFighter.team.pets){
			PetAsItemTarget btn = PetAsItemTarget.CreateOne(containerPets, pet, 
									new Vector3(0, 250-100*i), myItem, OnTapPet, pet.guid == selPet.guid);
			petBtns.Add(btn);
			i++;
		}
	}
	
	public void Refresh(){
		foreach(PetAsItemTarget btn in petBtns){
			btn.RefreshState(btn.myPet==selPet);
		}
	}
	
	static public void ShowFor(ItemData item, PetData curSel, DelegateOnSetUseItemParam callback){
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_SelItemTarget");
		go.transform.parent = FightMonitor.cs.transform;
		DlgFight_SelItemTarget dlg = go.GetComponent<DlgFight_SelItemTarget>();
		dlg.myItem = item;
		dlg.myCallback = callback;
		dlg.selPet = curSel;
	}
}
