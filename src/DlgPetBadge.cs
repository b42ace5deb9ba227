/*
 * Badge view for one pet, showing its name, level, sex icon and animation, with one toggle per bag
 * slot for switching pets. Show creates the dialog and calls SetPet at once, so curPet is already
 * set when Start runs. Start names each toggle after its slot index, checks the toggle holding
 * curPet and hides toggles for empty slots. A selected toggle is raised and loads the pet from its
 * slot.
 */
using UnityEngine;
using DaldeDor;

public class DlgPetBadge : MonoBehaviour
{
  public PetData curPet;

  public UIButton btnBack;

  public UILabel[] labDesc;

  public UIToggle[] togsPets;
  public UISprite sprPet;
  public UILabel labPetName;
  public UILabel labLevel;
  public UISprite sprSex;

  public GameObject badgeContainer;

  void Start()
  {
    this.btnBack.onClick.Add(new EventDelegate(this.OnBtnBack));

    int idx = 0;
    int petValidCount = WorldProxy.instance.mainRole.petMgr.bag.Count;
    foreach (UIToggle one in this.togsPets)
    {
      one.gameObject.name = idx.ToString();
      PetData p = null;
      if (WorldProxy.instance.mainRole.petMgr.bag.ContainsKey(idx))
      {
        p = WorldProxy.instance.mainRole.petMgr.bag[idx];
      }
      // Pets are compared by reference, so only the same PetData object from the bag marks its
      // toggle.
      if (p == this.curPet)
      {
        one.value = true;
      }
      one.onChange.Add(new EventDelegate(this.OnPetChanged));
      one.gameObject.SetActive(p != null);

      idx++;
    }
  }

  private void OnBtnBack()
  {
    Destroy(this.gameObject);
    ResMgr.PlaySndForCond("关闭界面");
  }

  private void Update()
  {

  }

  private void OnPetChanged()
  {
    if (UIToggle.current.value)
    {
      Vector3 v = UIToggle.current.gameObject.transform.localPosition;
      // The selected toggle is lifted to y 30 and an unselected one drops back to y 0.
      UIToggle.current.gameObject.transform.localPosition = new Vector3(v.x, 30.0f, 0);
      // The toggle's name, set in Start, is read back as the bag slot index.
      int idx = System.Convert.ToInt32(UIToggle.current.name);
      this.SetPet(WorldProxy.instance.mainRole.petMgr.bag[idx]);
    }
    else
    {
      Vector3 v = UIToggle.current.gameObject.transform.localPosition;
      UIToggle.current.gameObject.transform.localPosition = new Vector3(v.x, 0, 0);
    }
  }

  private void SetPet(PetData pet)
  {
    this.curPet = pet;
    this.labPetName.text = pet.name;
    this.labLevel.text = pet.lv.ToString();
    // Sex is used directly as an index into PetDetail.petSexSprite.
    this.sprSex.spriteName = PetDetail.petSexSprite[pet.sex];
    this.sprSex.MakePixelPerfect();
    this.sprPet.GetComponent<PetAniOnUI>().SetPet(this.curPet, 200);
  }

  public static void Show(PetData pet)
  {
    GameObject go = DlgUtil.ShowDlg("Dlg/DlgPetBadge", true);
    go.GetComponent<DlgPetBadge>().SetPet(pet);
  }
}
