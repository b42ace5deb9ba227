/*
 * Shows one pet from the fighter's team in a normal or a detail panel. Toggles switch between
 * pets, and buttons swap the pet in, use an item on it or open its details. Show calls InitData,
 * which stores the callback and fills the panel before Start wires the buttons and toggles and
 * resets the view to the normal panel. Swapping reports the shown pet to the callback. Going back
 * from the normal panel reports null, while going back from details only returns to the normal
 * panel. Heal closes this dialog and opens the item list in mode 1, whose result goes to UIFight.
 */
using UnityEngine;
using DaldeDor;

public class DlgFight_SelPet2 : MonoBehaviour {
	public PetData curPet;
	
	static public DlgFight_SelPet2 cs;

	public UIToggle[] togsPets;
	public UIButton btnBack;
	public GameObject containerSkill;
	public UIButton btnChangePet;	
	public UIButton btnHeal;	
	public UIButton btnDetail;	
	private FightTeam team;
	
	public DlgFight_SelPet2_PanelDetail panelDetail;
	public DlgFight_SelPet2_PanelNormal panelNormal;
	public GameObject containerNormal;
	public GameObject containerDetail;
	
	/// <summary>
	/// 0 shows the normal panel and 1 the detail panel.
	/// </summary>
	private int mode = 0;
	private int petIdx;
	
	private DelegateOnChoosePet callback;
	private object callbackParam;

	// Use this for initialization
	void Start () {
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnChangePet.onClick.Add(new EventDelegate(OnBtnChangePet));
		btnHeal.onClick.Add(new EventDelegate(OnBtnHeal));
		btnDetail.onClick.Add(new EventDelegate(OnBtnDetail));
		
		int idx = 0;
		team = WorldProxy.instance.curFight.GetDownFighter(0).team;
		foreach(UIToggle btn in togsPets){
			// Each toggle is renamed to its slot index so that OnPetChanged can read the index
			// back from the name.
			btn.gameObject.name = idx.ToString();
			PetData pet = null;
			if(team.pets.Count > idx){
				pet = team.pets[idx];
			}
			// The toggle for the pet shown at open is switched on; toggles with no pet are hidden.
			if(pet == curPet){
				btn.value = true;
			}
			btn.onChange.Add(new EventDelegate(OnPetChanged));
			btn.gameObject.SetActive(pet != null);
			if(pet != null){
				// A pet with a positive idex uses a sprite named id-idex, so id 12 with idex 3
				// gives 12-3; other pets use the plain id.
				if(pet.idex > 0){
					btn.GetComponent<UISprite>().spriteName = pet.id+"-"+pet.idex;
				}else{
					btn.GetComponent<UISprite>().spriteName = ""+pet.id;
				}
			}
			idx++;
		}
		
		ChangeMode(0);
	}

	void OnDestroy()
	{
		if(cs == this){
			cs = null;
		}
	}
	
	void ChangeMode(int newMode){
		mode = newMode;
		containerNormal.SetActive(mode==0);
		containerDetail.SetActive(mode==1);
		if(mode == 0){
			panelNormal.Refresh(curPet);
		}else{
			panelDetail.Refresh(curPet);
		}
	}
	
	void OnBtnHeal()
	{
		GameObject.Destroy(gameObject);
		DlgFight_SelItem.Show(UIFight.cs.OnUseItemToPet, 1);
	}
	
	void OnBtnDetail(){
		ChangeMode(1);
	}
	
	//滚动条切换精灵
	void OnPetChanged(){
		FightTeam team = WorldProxy.instance.curFight.GetDownFighter(0).team;
		if(UIToggle.current.value){
			Vector3 pos = UIToggle.current.gameObject.transform.localPosition;
			petIdx = System.Convert.ToInt32(UIToggle.current.name);
			if(curPet != team.pets[petIdx]){
				SetPet(team.pets[petIdx]);
			}
		}else{
			Vector3 pos = UIToggle.current.gameObject.transform.localPosition;
			int idx = System.Convert.ToInt32(UIToggle.current.name);
			if(curPet == team.pets[idx]){
			}
		}
	}
	
	void OnBtnBack()
	{
		if(mode == 0){
			GameObject.Destroy(gameObject);
			if(callback != null){
				callback(null, callbackParam);
			}
		}else{
			ChangeMode(0);
		}
		ResMgr.PlaySndForCond("关闭界面");
	}
	
	void OnBtnChangePet()
	{
		if(callback != null){
			callback(curPet, callbackParam);
		}
		GameObject.Destroy(gameObject);
		ResMgr.PlaySndForCond("关闭界面");
	}
	
	void InitData(PetData pet, DelegateOnChoosePet cb, object cbParam){
		callback = cb;
		callbackParam = cbParam;
		
		curPet = pet;
		btnChangePet.GetComponentInChildren<UILabel>().text = StrInfo.GetVal("调换");
		
		
		SetPet(pet);
	}
	
	
	void SetPet(PetData pet){
		curPet = pet;
		if(mode == 0){
			panelNormal.Refresh(curPet);
		}else{
			panelDetail.Refresh(curPet);
		}
		
		FighterProxy fighter = WorldProxy.instance.curFight.GetDownFighter(0);
		// The change button shows only for a living pet that is not the fighter's current pet, or
		// when the fighter has no current pet.
		btnChangePet.gameObject.SetActive(curPet.Alive() && (fighter.curPet == null || fighter.curPet.guid != curPet.guid));
		// The heal button needs a fight type below 2, a living shown pet, a living current pet,
		// and no pending pet selection for the player's fighter.
		btnHeal.gameObject.SetActive(WorldProxy.instance.curFight.fightType < 2 && curPet.Alive() 
			&& fighter.curPet != null && fighter.curPet.Alive() 
			&& !WorldProxy.instance.curFight.MyFighterWaitSelPet());
	}

	// Update is called once per frame
	void Update () {
	}
	
	static public void Show(PetData pet, DelegateOnChoosePet cb, object cbParam){
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_SelPet2");
		DlgFight_SelPet2 dlg = go.GetComponent<DlgFight_SelPet2>();
		dlg.InitData(pet, cb, cbParam);
		cs = dlg;
	}
	
	static public void Close(){
		DlgUtil.HideDlg("Dlg/Fight/DlgFight_SelPet2");
	}
}
