/*
 * Plays a pet evolution sequence driven by server JSON. Show builds the dialog and SetEvo finds
 * the pet by guid and the target PetInfo, then starts the DoEvo coroutine, which runs timed steps
 * of music, sounds and messages. On completion it swaps the animation, sets "res" to 1 and passes
 * the JSON to WorldHost.cs.OnPetEvoDone. Stop, shown only when "evo" is 1, sends the JSON back as
 * "PetEvoDone" and fades out instead. The static cs field points at the live dialog and is cleared
 * whenever that dialog closes.
 */
using System.Collections;
using DaldeDor;
using LitJson;
using UnityEngine;

public class DlgPetEvo : MonoBehaviour
{
  public UILabel labMsg;
  public PetAniOnUI petAni;
  public UIButton btnBg;
  public GameObject seBg;
  public GameObject seFront;
  public GameObject goPetInfo;
  public UIButton btnStop;

  /// <summary>
  /// Cleared only when it still points at this instance, so closing an older dialog never unsets a
  /// newer one.
  /// </summary>
  public static DlgPetEvo cs = null;

  private int step;

  private JsonData oriJson;

  private PetData pet;

  private int newPetId;
  private int newPetIdex;

  private PetInfo newPetInfo;

  /// <summary>
  /// Cleared by Stop; DoEvo finishes the evolution only while it is still true.
  /// </summary>
  private bool doing = false;
  private int evoType = 1;

  private void Start()
  {
    this.btnBg.onClick.Add(new EventDelegate(this.OnBtnBg));
    this.seFront.SetActive(false);
    this.btnStop.onClick.Add(new EventDelegate(this.OnBtnStop));

    DlgPetEvo.cs = this;
  }

  private void OnBtnBg()
  {

  }

  private void OnBtnStop()
  {
    // "res" holds whatever DoEvo last wrote, 0 once the sequence has started.
    WorldProxy.instance.SendDataToServer("PetEvoDone", oriJson);
    // Stopping every coroutine ends DoEvo, so its completion branch cannot run after Dark2Map
    // starts.
    this.StopAllCoroutines();
    doing = false;
    StartCoroutine(Dark2Map());
  }

  IEnumerator Dark2Map()
  {
    this.btnStop.gameObject.SetActive(false);
    labMsg.text = string.Format(StrInfo.GetFormatVal("evolution_stop"), pet.GetName());
    // The stop message stays 1 s, then a 0.5 s fade runs before the dialog is destroyed.
    yield return new WaitForSeconds(1f);
    DlgDarking.BeginDark(0.5f);
    yield return new WaitForSeconds(0.5f);
    if (DlgPetEvo.cs == this)
    {
      DlgPetEvo.cs = null;
    }
    Destroy(this.gameObject);
    ResMgr.cs.PlayMusicLoop();
  }

  private void OnDestroy()
  {
    if (DlgPetEvo.cs == this)
    {
      DlgPetEvo.cs = null;
    }
  }

  private void Update()
  {

  }

  private void SetEvo(JsonData json)
  {
    oriJson = json;
    string guid = (string)json["guid"];
    evoType = (int)json["evo"];
    this.newPetId = (int)json["petId"];
    this.newPetIdex = (int)json["petIdex"];
    this.pet = WorldProxy.instance.mainRole.petMgr.Find(guid);
    this.newPetInfo = PetInfo.GetInfo(this.newPetId, this.newPetIdex);
    this.petAni.SetPet(this.pet, 240);
    // Only evo type 1 can be stopped.
    this.btnStop.gameObject.SetActive(evoType == 1);
    PetDetail.PetCry(this.pet);
    StartCoroutine(DoEvo());
  }

  IEnumerator DoEvo()
  {
    doing = true;
    // wait prev dlg remove
    yield return null;
    yield return null;

    ResMgr.cs.PlayMusic("bgm701");
    oriJson["res"] = 0;
    yield return null;
    labMsg.text = string.Format(StrInfo.GetFormatVal("evolution_begin"), this.pet.GetName());

    this.step = 1;
    ResMgr.PlaySndForCond("战斗进化报警");
    // box expand & shrink
    yield return new WaitForSeconds(3.2f);

    this.seFront.SetActive(true);
    // icon hue appear
    yield return new WaitForSeconds(1.2f);
    if (doing)
    {
      this.btnStop.gameObject.SetActive(false);
      this.step = 10;
      this.petAni.SetPet(this.newPetInfo, this.pet.sg, this.pet.sex, 240);
      ResMgr.PlaySndForCond("战斗祝贺进化");
      this.labMsg.text = string.Format(StrInfo.GetFormatVal("evolution_complete"), this.pet.GetName(), this.newPetInfo.GetName());
      // "res" becomes 1 only here, after a completed evolution.
      oriJson["res"] = 1;
      // 2 s to show the result, then a 0.5 s fade before the server handoff and destroy.
      yield return new WaitForSeconds(2f);
      DlgDarking.BeginDark(0.5f);
      yield return new WaitForSeconds(0.5f);
      WorldHost.cs.OnPetEvoDone(oriJson);
      if (DlgPetEvo.cs == this)
      {
        DlgPetEvo.cs = null;
      }
      Destroy(this.gameObject);

      ResMgr.cs.PlayMusicLoop();
    }
  }

  public static void Show(JsonData json)
  {
    
    GameObject go = DlgUtil.ShowDlg("Dlg/DlgPetEvo", true);
    DlgPetEvo dlg = go.GetComponent<DlgPetEvo>();
    dlg.SetEvo(json);
  }
}
