/*
 * A pet slot in the bag dialog. SetPet stores the owning DlgPetsInBag, a tap callback and the pet,
 * then RefreshPet draws the slot. A null pet gives an empty slot whose contents, button and
 * collider are turned off. The dialog's state steers the look: its curPet marks the selection. A
 * non-null dialog callback switches to a pick mode, with the change button relabelled and pet
 * dragging disabled. Otherwise the slot's item view is refreshed.
 */
using UnityEngine;
using DaldeDor;

public class PetBtnInBag : MonoBehaviour {

	public UISprite sprBg;
	public UISprite	sprPet;
	public UILabel	labLevel;
	public UILabel	labName;
	public UILabel	labHpCur;
	public UILabel	labHpMax;
	public UISprite	sprSex;
	public UIProgressBar	barHp;
	public UISprite	sprBar;
	public GameObject sprSel;
	public GameObject container;
	public GameObject speEquip;
	public UISprite	sprState;
	public UILabel	labState;
	public UIButton	btnChangePet;
	public UILabel labInFight;
	public GameObject goItem;
	public GameObject goShine;
	public UIButton	btnDismiss;
	public UILabel	labEggClass;
	public GameObject	goBind;

	public DlgPetsInBag dlgPets;

	DelegateObjParam funcBack = null;
	public PetData myPet;

	// Use this for initialization
	void Start () {
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
		btnChangePet.onClick.Add(new EventDelegate(OnBtnChangePet));
		btnDismiss.onClick.Add (new EventDelegate(OnBtnDismiss));
		// The dismiss button is kept only in the editor.
		if (!Application.isEditor)
			btnDismiss.gameObject.SetActive(false);
	}

	void OnBtnDismiss()
	{
		dlgPets.OnDismissPet( myPet );
	}

	void OnBtnChangePet()
	{
		dlgPets.OnChangePet( myPet );
	}

	void OnTap()
	{
		// The tap passes the pet to the callback given in SetPet.
		funcBack(myPet);
	}

	public void SetPet( PetData pet , DelegateObjParam callback, DlgPetsInBag dlg)
	{
		dlgPets = dlg;
		funcBack = callback;
		myPet = pet;
		RefreshPet();
	}

	void RefreshPet()
	{
		if (myPet == null)
		{
			container.SetActive(false);
			sprBg.spriteName = "daldedor-05_01";
			sprBg.MakePixelPerfect();
			GetComponent<UIButton>().enabled = false;
			GetComponent<BoxCollider2D>().enabled = false;
			return;
		}

		// The object is renamed to "p" followed by the pet's name field.
		name = "p"+myPet.name;
		// Selection is a reference comparison with the dialog's current pet.
		bool isSel = ( dlgPets.curPet == myPet );

		container.SetActive(true);
		goShine.SetActive(myPet.sg > 0);
		goBind.SetActive(myPet.bind>0 );

		sprSex.spriteName = PetDetail.petSexSprite[myPet.sex];
		sprSex.MakePixelPerfect();
		// The background sprite differs for pets that are alive and those that are not.
		sprBg.spriteName = ( myPet.Alive()?"daldedor-05_02":"spirt_red1" );

		GetComponent<UIButton>().enabled = true;
		GetComponent<BoxCollider2D>().enabled = true;
		PetDetail.SetPetIcon( myPet, sprPet, 120);
		speEquip.SetActive(myPet.item>0);
		if ( dlgPets.callback != null )	// 选择战斗用精灵的界面
		{
			goItem.SetActive(false);
			btnChangePet.gameObject.SetActive(true);
			labInFight.enabled = false;
			btnChangePet.GetComponentInChildren<UILabel>().text = StrInfo.GetVal("选定");
			GetComponentInChildren<DragDropMyPet>().enabled = false;
		}
		else
		{
			btnChangePet.gameObject.SetActive(false);
			labInFight.enabled = false;
			speEquip.SetActive(myPet.item > 0 );
			goItem.GetComponent<DragDropPetItem>().Refresh();
		}

		labName.text = myPet.GetName();
		labEggClass.text = myPet.info.egg_class;
		// The egg class is shown only when GetShowForWhat on the dialog returns 11.
		labEggClass.gameObject.SetActive(dlgPets.GetShowForWhat() == 11);
		labLevel.text = myPet.lv.ToString();
		labHpCur.text = myPet.hp.ToString()+"/";
		labHpMax.text = myPet.GetHpMax().ToString();
		barHp.value = 1.0f*myPet.hp /myPet.GetHpMax();
		// HP bar colour thresholds: up to 0.25 is red, up to 0.5 is yellow, and anything higher is
		// green. For example, 30/100 gives 0.3, which is yellow.
		if (barHp.value <= 0.25f)
			sprBar.spriteName = "bar_red";
		else if (barHp.value <=0.5f)
			sprBar.spriteName = "bar_yellow";
		else
			sprBar.spriteName = "bar_green";

		sprSel.SetActive(isSel);
		PetDetail.SetPetState( myPet, sprState, labState, true );
	}

	void Update () {
	
	}
}
