/*
 * Skill-choice dialog for a fight turn. Show instantiates it under the fight monitor and calls
 * Init, which fills a PetSkills list and four Z-skill slots from the current pet of down fighter
 * 0, and shows either the Mega toggle or the Z button depending on the switch string. Toggling
 * Mega sets megaEvo, and opening the Z panel sets zSkill. Picking any skill closes the dialog and
 * passes the index plus both flags to UIFight. The static cs tracks the live instance so Hide can
 * close it.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class FightSelSkill : MonoBehaviour
{
  public UISprite sprMegaEvo;
  public GameObject goZ;
  public GameObject panelZ;
  public GameObject content;

  public UIButton btnBack;

  public UIButton btnClosePanelZ;

  PetSkills skills;

  public GameObject goSE;

  public PetZSkill[] zSkills;

  static FightSelSkill cs;

  int megaEvo = 0;
  int zSkill = 0;
  bool enableBtnZ = false;

  float lastKeyDown = 0;

  void Start ()
  {
    cs = this;
    // Inverse of the world scale, so goSE ends up at unit world scale. A parent chain scaled 0.5
    // gives a local scale of 2.
    goSE.transform.localScale = new Vector3(1f / goSE.transform.lossyScale.x, 1f / goSE.transform.lossyScale.y, 1f / goSE.transform.lossyScale.z);
    // Multiplying by the local scale makes the offset -0.4 in world units on x and y.
    goSE.transform.localPosition = new Vector3(-0.4f * goSE.transform.localScale.x, -0.4f * goSE.transform.localScale.y);
    goSE.SetActive(false);
    btnBack.onClick.Add(new EventDelegate(OnBtnBack));
    sprMegaEvo.GetComponent<UIToggle>().onChange.Add(new EventDelegate(OnTapMega));
    UIButton button = goZ.GetComponent<UIButton>();
    button.onClick.Add(new EventDelegate(OnTapZ));

    // Start runs after Show has called Init, so enableBtnZ already reflects the switch.
    goZ.SetActive(enableBtnZ);
    panelZ.active = false;
    btnClosePanelZ.onClick.Add(new EventDelegate(OnCloseZ));
  }

  void OnTapMega()
  {
    megaEvo = UIToggle.current.value ? 1 : 0;
    if (goSE != null)
    {
      goSE.SetActive(megaEvo > 0);
    }
  }

  private void OnCloseZ()
  {
    // Clears the Z flag, so a skill picked afterwards from the normal list is not sent as Z.
    zSkill = 0;
    goZ.active = true;
    panelZ.active = false;
  }

  private void OnTapZ()
  {
    zSkill = 1;
    panelZ.active = zSkill == 1;
    goZ.active = false;
  }

  void OnBtnBack()
  {
    Destroy(gameObject);
    ResMgr.PlaySndForCond("关闭界面");
  }

  void OnDestroy()
  {
    if (Application.isEditor)
    {
      DlgDebug_FightSelSkill.Hide();
    }
    // Cleared only for this instance, so a newer dialog's reference survives.
    if (cs == this)
    {
      cs = null;
    }
  }

  void Update ()
  {
    if (Input.GetKeyDown(KeyCode.LeftAlt))
    {
      // A second LeftAlt press within 1 s of the stored press opens the debug dialog. Such a press
      // does not refresh lastKeyDown.
      if (Time.realtimeSinceStartup - lastKeyDown < 1)
      {
        if (Application.isEditor && WorldProxy.instance.mainRole.propMgr.GetPropInt("GM") > 0)
        {
          DlgDebug_FightSelSkill.Show();
        }
      }
      else
      {
        lastKeyDown = Time.realtimeSinceStartup;
      }
    }
  }

  // 参数是MegaEvolution或Z的开关
  void Init(string strSwitch)
  {
    // Only the exact strings "MEGA" or "Z" enable a button. Any other value enables neither.
    bool enableBtnMega= strSwitch == "MEGA";
    enableBtnZ = strSwitch == "Z";
    Debug.Log("switch:" + strSwitch);
    if (enableBtnZ)
    {
      Debug.Log("Enable Z");
    }

    FightProxy fight        = WorldProxy.instance.curFight;
    FighterProxy fighter    = fight.GetDownFighter(0);
    PetData pet             = fighter.curPet;

    Object prefab = Resources.Load("Dlg/Prefab/PetSkills");
    GameObject go = Object.Instantiate(prefab) as GameObject;
    go.transform.parent       = transform;
    go.transform.localScale   = Vector3.one;
    go.transform.localPosition= Vector3.zero;
    skills                    = go.GetComponent<PetSkills>();
    skills.SetPet(pet,new DelegateIntParam(OnSelSkill),0,true,true,false);

    sprMegaEvo.gameObject.SetActive(enableBtnMega);
    if (Application.isEditor)
    {
      Debug.Log("pet skills=" + pet.skills[0] + "," + pet.skills[1] + "," + pet.skills[2] + "," + pet.skills[3]);
    }
    goZ.SetActive(enableBtnZ);
    // zSkills needs at least four entries, one per pet skill slot 0 to 3.
    for (int i = 0; i < 4; i++)
    {
      zSkills[i].SetPetSkill(pet.GetZSkill(i), new DelegateIntParam(OnSelSkill), i);
    }
  }

  void OnSelSkill(int idx)
  {
    // Destroy takes effect at the end of the frame, so megaEvo and zSkill are still valid for the
    // UIFight call.
    OnBtnBack();
    UIFight.cs.OnSelSkill(idx, megaEvo, zSkill);
  }

  public static void Show(string megaSwitch)
  {
    GameObject go = DlgUtil.ShowDlg("Dlg/Fight/FightSelSkill",true);
    go.transform.parent = FightMonitor.cs.transform;
    // Init runs immediately after instantiation, before Start.
    go.GetComponent<FightSelSkill>().Init(megaSwitch);
  }

  public static void Hide()
  {
    if (cs != null)
    {
      Destroy(cs.gameObject);
    }
  }
}
