/*
 * Draws one slot of a pet-show board, whose manager may be the main role's or another role's.
 * SetSlot picks one of three states from the slot's PetShowData: no data means locked with only
 * the unlock button, an empty guid means open with only the set button, and a guid means filled
 * with the icon, a shiny mark, a value label, a special text and the clear button. The button
 * handlers only send UnlockPetShow, SetPetShow or ResetPetShow requests keyed by slot, so
 * redrawing needs another SetSlot call. On another role's board all buttons are hidden, and
 * tapping the icon requests that pet's details from the server.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

/// <summary>
/// 用于展示者主界面
/// </summary>
public class PetIconInPetShow : MonoBehaviour {

	public UISprite sprIcon;
	public UILabel labLv;
	public UIButton sprUnlock;
	public UIButton sprSet;
	public UIButton btnClear;
	public UILabel lab6v;
	public UILabel labTx;
	public UISprite sprShiny;

	RoleObjDataMgr<DaldeDor.PetShowData> myMgr;
	/// <summary>
	/// The slot index stays -1 until SetSlot assigns it.
	/// </summary>
	int mySlot = -1;

	// Use this for initialization
	void Start () {
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
		sprUnlock.onClick.Add( new EventDelegate(OnBtnUnlock));
		sprSet.onClick.Add (new EventDelegate (OnBtnSet));
		btnClear.onClick.Add (new EventDelegate(OnBtnClear));
	}

	void OnBtnUnlock() {
		WorldProxy.instance.SendDataToServer ("UnlockPetShow", "slot", mySlot);
	}

	void OnBtnSet() {
		DlgPetSelector.Show (OnSetPet, null);
	}

	void OnBtnClear() {
		WorldProxy.instance.SendDataToServer ("ResetPetShow", "slot", mySlot);
	}

	void OnTap() {
		// Tapping a slot on the main role's own board does nothing, so details are requested only
		// for other boards.
		if (myMgr == WorldProxy.instance.mainRole.petShowMgr) {
			return;
		}
		PetShowData petShow = myMgr.FindById(mySlot);
		if (petShow != null && string.IsNullOrEmpty(petShow.pet.guid) == false) {
			WorldProxy.instance.SendDataToServer ("ShowPetDetail", "guid", petShow.pet.guid);
		}
	}

    void OnSetPet(PetData pet, object obj)
    {
        JsonData data = new JsonData();
        data["slot"] = mySlot;
        // The pet defaults to an empty string, but a request is sent only when a pet was chosen,
        // so cancelling the selector sends nothing.
        data["pet"] = string.Empty;
        if (pet != null)
        {
            data["pet"] = pet.guid;
            WorldProxy.instance.SendDataToServer("SetPetShow", data);
        }
    }

	public void SetSlot(int idx, RoleObjDataMgr<DaldeDor.PetShowData> mgr) {
		mySlot = idx;
		myMgr = mgr;
		DaldeDor.PetShowData data = mgr.FindById (mySlot);
		
		if (data == null) {
			Debug.Log ("data "+mySlot+" null");
			sprUnlock.gameObject.SetActive(true);
			sprSet.gameObject.SetActive(false);
			btnClear.gameObject.SetActive(false);
			labLv.text = string.Empty;
			sprIcon.enabled = false;
			sprShiny.enabled = false;
			lab6v.text = string.Empty;
			labTx.text = string.Empty;
		}
		else if (string.IsNullOrEmpty(data.pet.guid)) {
			Debug.Log ("data "+mySlot+" petguid null");
			sprUnlock.gameObject.SetActive(false);
			sprSet.gameObject.SetActive(true);
			btnClear.gameObject.SetActive(false);
			labLv.text = string.Empty;
			sprIcon.enabled = false;
			sprShiny.enabled = false;
			lab6v.text = string.Empty;
			labTx.text = string.Empty;
		}
		else {
			Debug.Log ("data "+mySlot+" pet show");
			sprIcon.enabled = true;
            PetDetail.SetPetIcon(data.pet.info, sprIcon, 80);
			
			sprUnlock.gameObject.SetActive(false);
			sprSet.gameObject.SetActive(false);
			btnClear.gameObject.SetActive(true);
			labLv.text = string.Empty;
			sprShiny.enabled = data.pet.sg > 0;
			lab6v.text = string.Empty;
			// A v of 6 shows "6v", and zero or less leaves the label blank.
			if (data.pet.v > 0) {
				lab6v.text = string.Format("{0}v", data.pet.v);
			}
			labTx.text = string.Empty;
			// Only txIdx 2 shows a text, which is the localized string for a fixed key.
			if (data.pet.txIdx == 2) {
				labTx.text = StrInfo.GetVal("隐");
			}
		}

		// This runs after whichever branch above ran and overrides its button choices for any
		// board that is not the main role's.
		if (myMgr != WorldProxy.instance.mainRole.petShowMgr) {
			sprUnlock.gameObject.SetActive(false);
			sprSet.gameObject.SetActive(false);
			btnClear.gameObject.SetActive(false);
		}
	}	

	// Update is called once per frame
	void Update () {
	}
}
