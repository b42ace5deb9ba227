/*
 * Opens the first pet-choice screen in a fight: a grid of six slots for the fighter's team.
 * Tapping a pet hands off to DlgFight_SelPet2 with the same callback and closes this dialog. Going
 * back reports null to the callback, OnChangePet reports the given pet, and both close the dialog.
 * The static cs field points at the dialog last opened through ChoosePet and is cleared when that
 * instance is destroyed.
 */
using UnityEngine;
using DaldeDor;

public class DlgFight_SelPet : MonoBehaviour {
	
	static public DlgFight_SelPet cs;

	public GameObject goPetsParent;		//存放精灵按钮
	
	public UIButton btnBack;
	
	public GameObject goBg;
	
	public PetData curPet;
	
	public DelegateOnChoosePet callback;
	private object callbackParam;
	
	// Use this for initialization
	void Start () {
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		goBg.transform.localScale = DlgUtil.bgScale;
		RefreshList();
	}
	
	void OnDestroy()
	{
		if(cs == this){
			cs = null;
		}
	}
	
	void RefreshList(){
		for(int i=0; i<goPetsParent.transform.childCount; i++){
			Destroy(goPetsParent.transform.GetChild(i).gameObject);
		}
		GameObject goPet = Resources.Load("Dlg/fight/Pet4FightSel") as GameObject;
		FightTeam team = WorldProxy.instance.curFight.GetDownFighter(0).team;
		for(int i=0; i<6; i++){
			GameObject goPetCur = GameObject.Instantiate(goPet) as GameObject;
			goPetCur.transform.parent = goPetsParent.transform;
			goPetCur.transform.localScale = Vector3.one;
			// Slots alternate between x=-176 and x=176, with odd slots 40 lower, and each pair
			// moves down 180; slot 3 sits at (176, -76-180) = (176, -256).
			goPetCur.transform.localPosition = new Vector3((i%2==0)?-176:176, ((i%2==0)?-36:-76)-(i/2*180));
			PetData pet = null;
			// Slots past the team size get a null pet.
			if(team.pets.Count > i){
				pet = team.pets[i];
			}
			goPetCur.GetComponent<Pet4FightSel>().SetPet(pet, OnTapPet, this);
		}
	}
	
	void OnBtnBack()
	{
		if(callback != null){
			callback(null, callbackParam);
		}
		CloseDlg();
	}
	
	void OnTapPet(object obj){
		PetData pet = obj as PetData;
		curPet = pet;
		
		DlgFight_SelPet2.Show(pet, callback, callbackParam);
		CloseDlg();
	}
	
	public void OnChangePet(PetData myPet){
		if(callback != null){
			callback(myPet, callbackParam);
		}
		CloseDlg();
	}
	
	public void CloseDlg(){
		Destroy(gameObject);
	}

	// Update is called once per frame
	void Update () {
	}
	
	static public void ChoosePet(DelegateOnChoosePet callback, object callbackParam = null){
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_SelPet");
		DlgFight_SelPet dlg = go.GetComponent<DlgFight_SelPet>();
		dlg.callback = callback;
		dlg.callbackParam = callbackParam;
		cs = dlg;
	}
	
	static public void Close(){
		DlgUtil.HideDlg("Dlg/Fight/DlgFight_SelPet");
	}
}
