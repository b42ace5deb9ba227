/*
 * Pet detail dialog with several modes held in showForWhat, which decide the buttons, bag toggles,
 * panel depth and when the callback runs. ShowFor sets the mode before InitData; InitDlg instead
 * reads the mode from JSON, keeps the JSON and uses NotifyServer as the callback so the JSON is
 * sent back as "ShowPetDetailResp". InitData creates the skills and detail children once, and
 * SetPet fills both with the current pet. In modes 0 to 2 toggles switch among bag slots, and
 * OnPetData reloads the pet in the tracked slot. Mode 9 offers keep or drop, with a second
 * confirmation for special pets.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgPetDetail : MonitorBase
{
  public PetData curPet;

  public UIToggle[] togsPets;
  public UIButton btnBack;
  public UIButton btnMedal;

  private PetSkills petSkills;
  private PetDetail petDetail;

  public UIButton btnChangePet;

  public UIButton btnKeep;
  public UIButton btnDrop;

  public UIButton btnConfirm;
  public UILabel labConfirmMsg;

  /// <summary>
  /// Modes as used: 0 plain view, 1 choose (swap), 2 chat attach, 3 chat content, 9 keep or drop;
  /// 11 is treated like 2 in InitData but gets no depth raise.
  /// </summary>
  private int showForWhat;

  /// <summary>
  /// Bag slot of the displayed pet, -1 until Start finds it or a toggle is chosen.
  /// </summary>
  private int petIdx = -1;

  private DelegateOnChoosePet callback;
  private object callbackParam;

  /// <summary>
  /// Set only by InitDlg; null when the dialog comes from ShowFor.
  /// </summary>
  private LitJson.JsonData jsonResp = null;

  private void Start()
  {
    this.MonitorEvent("PetData");

    this.btnBack.onClick.Add(new EventDelegate(this.OnBtnBack));
    this.btnMedal.onClick.Add(new EventDelegate(this.OnBtnMedal));
    this.btnChangePet.onClick.Add(new EventDelegate(this.OnBtnChangePet));
    this.btnMedal.gameObject.SetActive(false);
    // Keep only closes, and OnBtnBack in mode 9 then hands curPet to the callback.
    this.btnKeep.gameObject.SetActive(this.showForWhat == 9);
    this.btnDrop.gameObject.SetActive(this.showForWhat == 9);
    this.btnKeep.onClick.Add(new EventDelegate(this.OnBtnBack));
    this.btnDrop.onClick.Add(new EventDelegate(this.OnBtnDrop));
    this.btnConfirm.onClick.Add(new EventDelegate(this.OnBtnConfirm));

    // Modes 0 to 2 get bag toggles, modes 3 and 9 hide them, and other modes leave them as the
    // prefab has them.
    if (this.showForWhat < 3)
    {
      int idx = 0;
      foreach (UIToggle one in this.togsPets)
      {
        one.gameObject.name = idx.ToString();
        PetData p = null;
        if (WorldProxy.instance.mainRole.petMgr.bag.ContainsKey(idx))
        {
          p = WorldProxy.instance.mainRole.petMgr.bag[idx];
        }
        // Reference match with curPet checks that toggle and records its slot for OnPetData.
        if (p == this.curPet)
        {
          one.value = true;
          this.petIdx = idx;
        }
        one.onChange.Add(new EventDelegate(this.OnPetChanged));
        one.gameObject.SetActive(p != null);
        if (p != null)
        {
          ItemInfo info = ItemInfo.GetInfo(p.ball);

          if (info != null)
          {
            one.gameObject.GetComponent<UISprite>().spriteName = info.icon;
            // A positive atlas value moves the icon to ResMgr.atlasItem1; otherwise the prefab's
            // atlas stays.
            if (info.atlas > 0)
            {
              one.gameObject.GetComponent<UISprite>().atlas = ResMgr.atlasItem1;
            }
          }
          else
          {
            // Fallback icon when the pet's ball has no ItemInfo.
            one.GetComponent<UISprite>().spriteName = "160001";
          }
        }

        idx++;
      }
    }
    else if (this.showForWhat == 3 || this.showForWhat == 9)
    {
      foreach (UIToggle one in this.togsPets)
      {
        one.gameObject.SetActive(false);
      }
    }
  }

  private void OnBtnDrop()
  {
    DlgConfirm.Show("确定要放生这只精灵吗？", this.OnConfirmDrop, null);
  }

  private void OnConfirmDrop(object callObj, int resp)
  {
    // resp 0 means the player confirmed.
    if (resp == 0)
    {
      string msg = string.Empty;
      // Shiny pets (sg > 0) or any pv entry of 31 or more need a second confirmation; e.g. pv {12,
      // 31, 5} stops the loop at index 1.
      if (curPet.sg > 0)
      {
        msg = "这只精灵可是闪光的哦，确定要放生吗？";
      }
      else
      {
        for (int i = 0; i < this.curPet.pv.Length; ++i)
        {
          if (this.curPet.pv[i] >= 31)
          {
            msg = "这只精灵可是有个体值满的哦，确定要放生吗？";
            break;
          }
        }
      }
      if (string.IsNullOrEmpty(msg))
      {
        if (callback != null)
        {
          // Drop is reported by calling the callback with a null pet.
          callback(null, callbackParam);
        }
        Destroy(this.gameObject);
      }
      else
      {
        DlgConfirm.Show(msg, this.SureConfirmDrop, null);
      }
    }
  }

  private void SureConfirmDrop(object obj, int resp)
  {
    if (resp == 0)
    {
      if (callback != null)
      {
        callback(null, callbackParam);
      }
      Destroy(this.gameObject);
    }
  }

  private void OnPetData(WorldEvent oneEvent)
  {
    // The display changes only while the tracked slot still holds a pet; with petIdx -1 or an
    // emptied slot it stays as it is.
    if (WorldProxy.instance.mainRole.petMgr.bag.ContainsKey(this.petIdx))
    {
      this.SetPet(WorldProxy.instance.mainRole.petMgr.bag[this.petIdx]);
    }
  }

  /// <summary>
  /// Instantiates the prefab under t at unit scale and the local origin; CreatePetSkills below does
  /// the same for the skills prefab.
  /// </summary>
  public static PetDetail CreatePetDetail(Transform t)
  {
    Object prefab = Resources.Load("Dlg/prefab/PetDetailInfo");
    GameObject go = prefab as GameObject;
    GameObject one = MonoBehaviour.Instantiate(go);
    one.transform.parent = t;
    one.transform.localScale = Vector3.one;
    one.transform.localPosition = Vector3.zero;
    return one.GetComponent<PetDetail>();
  }

  public static PetSkills CreatePetSkills(Transform t)
  {
    Object prefab = Resources.Load("Dlg/prefab/PetSkills");
    GameObject go = prefab as GameObject;
    GameObject one = MonoBehaviour.Instantiate(go);
    one.transform.parent = t;
    one.transform.localScale = Vector3.one;
    one.transform.localPosition = Vector3.zero;
    return one.GetComponent<PetSkills>();
  }

  private void OnPetChanged()
  {
    if (UIToggle.current.value)
    {
      Vector3 v = UIToggle.current.gameObject.transform.localPosition;
      UIToggle.current.gameObject.transform.localPosition = new Vector3(v.x, 30, 0);
      // The toggle name gives the slot, which OnPetData then follows.
      this.petIdx = System.Convert.ToInt32(UIToggle.current.name);

      // Spin and reload only when a different pet is chosen: +360 degrees over 0.3 s here, -360 on
      // the toggle losing the current pet.
      if (this.curPet != WorldProxy.instance.mainRole.petMgr.bag[petIdx])
      {
        RotationBall.AttachGameObject(UIToggle.current.gameObject, 360, 0.3f);

        this.SetPet(WorldProxy.instance.mainRole.petMgr.bag[petIdx]);
      }
    }
    else
    {
      Vector3 v = UIToggle.current.gameObject.transform.localPosition;
      UIToggle.current.gameObject.transform.localPosition = new Vector3(v.x, 0, 0);
      int idx = System.Convert.ToInt32(UIToggle.current.name);

      if (this.curPet == WorldProxy.instance.mainRole.petMgr.bag[idx])
      {
        RotationBall.AttachGameObject(UIToggle.current.gameObject, -360, 0.3f);
      }
    }
  }

  private void OnBtnBack()
  {
    // Mode 9 always calls the callback with curPet on close, mode 3 only when one is set, and
    // other modes close without calling it.
    if (this.showForWhat == 9)
    {
      this.callback(this.curPet, this.callbackParam);
    }
    else if (this.showForWhat == 3)
    {
      if (this.callback != null)
      {
        this.callback(this.curPet, this.callbackParam);
      }
    }

    Destroy(this.gameObject);
    ResMgr.PlaySndForCond("关闭界面");
  }

  private void OnBtnMedal()
  {
    DlgPetBadge.Show(this.curPet);
  }

  private void OnBtnChangePet()
  {
    // btnChangePet is hidden in modes 3 and 9, so the OnBtnBack that follows adds no second
    // callback call.
    if (this.callback != null)
    {
      this.callback(curPet, callbackParam);
    }
    OnBtnBack();
  }

  private void OnBtnConfirm()
  {
    if (this.jsonResp != null)
    {
      // The flag goes into the JSON that NotifyServer sends, which OnBtnBack triggers only in
      // modes 3 and 9.
      this.jsonResp["resp"] = 1;
    }
    OnBtnBack();
  }

  private void InitData(PetData pet, DelegateOnChoosePet cb, object cbParam)
  {
    this.callback = cb;
    this.callbackParam = cbParam;

    this.curPet = pet;

    // Mode 3 hides both buttons and puts the panel 500 deeper.
    if (this.showForWhat == 3)
    {
      this.btnChangePet.gameObject.SetActive(false);
      this.btnMedal.gameObject.SetActive(false);
      this.GetComponent<UIPanel>().depth += 500;
    }
    else if (this.callback != null)
    {
      if (this.showForWhat == 1)
      {
        this.btnChangePet.GetComponentInChildren<UILabel>().text = StrInfo.GetVal("调换");
        // In mode 1 the param may be a PetData; swap is offered only for a living pet that
        // differs from that one.
        this.btnChangePet.gameObject.SetActive(curPet.Alive() && (cbParam == null || (cbParam as PetData).guid != curPet.guid));
        this.btnMedal.gameObject.SetActive(false);
      }
      else if (this.showForWhat == 2 || this.showForWhat == 11)
      {
        this.btnChangePet.gameObject.SetActive(true);
        this.btnChangePet.GetComponentInChildren<UILabel>().text = StrInfo.GetVal("选定");
        this.btnMedal.gameObject.SetActive(false);
      }
      else if (this.showForWhat == 9)
      {
        this.btnChangePet.gameObject.SetActive(false);
        this.btnMedal.gameObject.SetActive(false);
      }
    }
    else
    {
      this.btnChangePet.gameObject.SetActive(false);
      this.btnMedal.gameObject.SetActive(true);
    }

    // The children are made once and reused; petDetail gets the mode only when it is created.
    if (this.petSkills == null)
    {
      this.petSkills = DlgPetDetail.CreatePetSkills(this.transform);
    }
    if (this.petDetail == null)
    {
      this.petDetail = DlgPetDetail.CreatePetDetail(this.transform);
      this.petDetail.showForWhat = this.showForWhat;
    }
    this.SetPet(pet);
  }

  private void SetPet(PetData pet)
  {
    this.curPet = pet;
    // The last flag and the forget button are on only in mode 0.
    this.petSkills.SetPet(curPet, null, 0, false, true, this.showForWhat == 0);
    this.petDetail.SetPet(curPet, false);

    this.petSkills.btnForget.gameObject.SetActive(this.showForWhat == 0);
  }

  private void Update()
  {

  }

  public static GameObject Show(PetData pet)
  {
    return DlgPetDetail.ShowFor(0, pet, null, null);
  }

  public static GameObject ShowForChoosePet(PetData pet, DelegateOnChoosePet callback, object param)
  {
    GameObject go = DlgPetDetail.ShowFor(1, pet, callback, param);
    return go;
  }

  public static GameObject ShowForChatAttach(PetData pet, DelegateOnChoosePet callback, object param)
  {
    return DlgPetDetail.ShowFor(2, pet, callback, param);
  }

  public static GameObject ShowForChatContent(PetData pet)
  {
    return DlgPetDetail.ShowFor(3, pet, null, null);
  }

  public static GameObject ShowFor(int forWhat, PetData pet, DelegateOnChoosePet callback, object param)
  {
    GameObject go = DlgUtil.ShowDlg("Dlg/DlgPetDetail", true);
    DlgPetDetail cs = go.GetComponent<DlgPetDetail>();
    cs.showForWhat = forWhat;
    cs.InitData(pet, callback, param);
    // Modes 2 to 9 get their panel depth raised by 500; modes 0, 1 and 11 do not.
    if (forWhat >= 2 && forWhat < 10)
    {
      DlgUtil.DeltaPanelDepth(go, 500);
    }
    if (Application.isEditor)
    {
      // Editor-only log of the pet's guid.
      Debug.Log("精灵guid=" + pet.guid);
    }
    return go;
  }

  private void InitDlg(LitJson.JsonData json)
  {
    // With no "mode" key the dialog opens in mode 0.
    int formWhat = 0;
    if (json.Keys.Contains("mode"))
    {
      formWhat = (int)json["mode"];
    }
    this.showForWhat = formWhat;
    this.jsonResp = json;

    // The confirm button shows when enableConfirm is above 0; its message is optional.
    if (json.Keys.Contains("enableConfirm"))
    {
      this.btnConfirm.gameObject.SetActive(((int)json["enableConfirm"]) > 0);
      if (json.Keys.Contains("msgConfirm"))
      {
        this.labConfirmMsg.text = StrInfo.GetVal((string)json["msgConfirm"]);
      }
    }
    PetData pet = new PetData();
    pet.FromJsonData(json["pet"]);
    // The callback param is null, and NotifyServer ignores the pet and sends the stored JSON as it
    // stands.
    this.InitData(pet, this.NotifyServer, null);
    if (this.showForWhat >= 2 && this.showForWhat < 10)
    {
      DlgUtil.DeltaPanelDepth(this.gameObject, 500);
    }
  }

  private void NotifyServer(PetData pet, object param)
  {
    WorldProxy.instance.SendDataToServer("ShowPetDetailResp", jsonResp);
  }
}
