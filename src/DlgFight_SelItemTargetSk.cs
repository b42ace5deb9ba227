/*
 * Lets the player choose which of a pet's moves an item should restore, and returns the choice to
 * a callback as JSON under the key "sk". Start creates a PetSkills panel under the dialog and
 * points it at the pet stored by Show. Going back also calls the callback, but passes null JSON in
 * place of a chosen move.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgFight_SelItemTargetSk : MonoBehaviour {
	public UIButton btnBack;
	
	public UILabel labMsg;
	
	private PetSkills skills;
	private ItemData myItem;
	private DelegateOnSetUseItemParam myCallback;
	private PetData selPet;

	// Use this for initialization
	void Start () {
		
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		
		GameObject go = Instantiate(Resources.Load("Dlg/Prefab/PetSkills")) as GameObject;
		go.transform.parent = this.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		skills = go.GetComponent<PetSkills>();
		skills.SetPet(selPet, OnSelSkill, 0, false, true, false);
	}

	void OnBtnBack()
	{
		GameObject.Destroy(gameObject);
		if(myCallback != null){
			myCallback(selPet, myItem, null);
		}
	}
	
	void OnSelSkill(int skillIdx){
		GameObject.Destroy(gameObject);
		if(myCallback != null){
			JsonData json = new JsonData();
			// The stored value is the skill id found in the tapped slot, not the slot index
			// itself.
			json["sk"] = selPet.skills[skillIdx];
			myCallback(selPet, myItem, json);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	static public void Show(PetData pet, ItemData item, DelegateOnSetUseItemParam callback){
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_SelItemTargetSk");
		if(FightMonitor.cs != null){
			go.transform.parent = FightMonitor.cs.transform;
		}
		DlgFight_SelItemTargetSk dlg = go.GetComponent<DlgFight_SelItemTargetSk>();
		dlg.myItem = item;
		dlg.myCallback = callback;
		dlg.selPet = pet;
		
		dlg.labMsg.text = StrInfo.GetVal("要回复哪个招式？");
		//精灵记忆水
		if(WorldProxy.instance.curFight != null){
			// When the fighter carries buff 54, the pet whose moves are listed becomes the pet
			// data returned by that buff's GetOriPetData, not the pet passed in.
			BuffData skMemory = WorldProxy.instance.curFight.GetDownFighter(0).GetBuff(54);
			if(skMemory != null){
				dlg.selPet = skMemory.GetOriPetData();
			}
		}
	}
}
