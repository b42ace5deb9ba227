/*
 * One pet slot in the fight pet-selection dialog. SetPet stores the pet, a tap callback and the
 * owning dialog, and RefreshPet then draws either an empty, non-clickable slot or the pet's icon,
 * HP bar, state and markers. A tap calls the callback with the pet, and the change button forwards
 * the pet to the dialog's OnChangePet. Both handlers use what SetPet stored, so it must run first.
 */
using UnityEngine;
using DaldeDor;

public class Pet4FightSel : MonoBehaviour
{
  public UISprite sprBg;
  public UISprite sprPet;
  public UILabel labLevel;
  public UILabel labName;
  public UILabel labHpCur;
  public UILabel labHpMax;
  public UIProgressBar barHp;
  public UISprite sprBar;
  public UISprite sprSex;
  public GameObject sprSel;
  public GameObject container;
  public GameObject speEquip;
  public UISprite sprState;
  public UILabel labState;
  public UIButton btnChangePet;
  public UILabel labInFight;
  public GameObject goItem;
  public GameObject goShine;

  private DelegateObjParam funcBack;
  public PetData myPet;
  public DlgFight_SelPet dlgPets;

  // Use this for initialization
  void Start()
  {
    GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    btnChangePet.onClick.Add(new EventDelegate(OnBtnChangePet));
  }

  void OnBtnChangePet()
  {
    dlgPets.OnChangePet(myPet);
  }

  void OnTap()
  {
    funcBack(myPet);
  }


  public void SetPet(PetData pet, DelegateObjParam callback, DlgFight_SelPet dlg)
  {
    dlgPets = dlg;
    funcBack = callback;
    myPet = pet;
    RefreshPet();
  }

  void RefreshPet()
  {
    // A null pet disables both the button and the collider, so the empty slot cannot be tapped.
    if (myPet == null)
    {
      container.SetActive(false);
      sprBg.spriteName = "fight_spirt_empty";
      GetComponent<UIButton>().enabled = false;
      GetComponent<BoxCollider2D>().enabled = false;
    }
    else
    {
      gameObject.name = "p" + myPet.name;
      // A reference comparison with the dialog's current pet decides whether the selection marker
      // is shown.
      bool bFight = dlgPets.curPet == myPet;
      container.SetActive(true);
      goShine.SetActive(myPet.sg > 0);
      sprSex.spriteName = PetDetail.petSexSprite[myPet.sex];
      sprBg.spriteName = myPet.Alive() ? "daldedor-05_02" : "spirt_red1";
      
      GetComponent<UIButton>().enabled = true;
      GetComponent<BoxCollider2D>().enabled = true;
      PetDetail.SetPetIcon(myPet, sprPet, 80);
      speEquip.SetActive(myPet.item > 0);
      goItem.SetActive(false);
      // The change button is hidden here and no branch below shows it again. During a fight, only
      // the in-fight label and the button's text change.
      btnChangePet.gameObject.SetActive(false);
      if (WorldProxy.instance.curFight != null)
      {
        // Only GetDownFighter(0) is checked. The in-fight label is shown when that fighter's
        // current pet has the same guid as this pet.
        FighterProxy myFg = WorldProxy.instance.curFight.GetDownFighter(0);
        if (myFg != null && myFg.curPet != null && myPet.guid == myFg.curPet.guid)
        {
          labInFight.enabled = true;
        }
        else
        {
          btnChangePet.GetComponentInChildren<UILabel>().text = StrInfo.GetVal("\u8c03\u6362");
          labInFight.enabled = false;
        }
      }

      labName.text = myPet.GetName();
      labLevel.text = myPet.lv.ToString();
      labHpCur.text = myPet.hp.ToString() + "/";
      labHpMax.text = myPet.GetHpMax().ToString();
      // Multiplying by 1f forces float division. For example, 30 hp out of 120 gives 0.25, which
      // still picks red because the thresholds are inclusive.
      barHp.value = 1f * myPet.hp / myPet.GetHpMax();
      if (barHp.value <= 0.25f)
        sprBar.spriteName = "bar_red";
      else if (barHp.value <= 0.5f)
        sprBar.spriteName = "bar_yellow";
      else
        sprBar.spriteName = "bar_green";

      sprSel.SetActive(bFight);

      PetDetail.SetPetState(myPet, sprState, labState, true);
    }
  }
  // Update is called once per frame
  void Update()
  {

  }
}
