/*
 * Shows one pet species cell in a handbook area and forwards taps to the owning DlgHandbookArea
 * with the pet id. SetPetId must run before any tap. The icon depends on the main role's pet
 * history: an unknown pet gets a gray placeholder, and a known pet with an empty listData gets its
 * real icon tinted gray.
 */
using UnityEngine;

public class PetIconForHandbookArea : MonoBehaviour {

	public UISprite sprIcon;

	DlgHandbookArea dlgParent;
	DaldeDor.PetInfo myPet;

	// Use this for initialization
	void Start () {
		GetComponent<UIButton>().onClick.Add( new EventDelegate(OnTapIcon));
	}

	void OnTapIcon() {
		dlgParent.OnTapIcon (gameObject, myPet.id);
	}

	// Update is called once per frame
	void Update () {
	}

	public void SetPetId(int petId, DlgHandbookArea dlg)
	{
		this.dlgParent = dlg;
		// A null lookup is only logged here.
		myPet = DaldeDor.PetInfo.GetInfo(petId, 0);
		if (myPet == null) {
			Debug.Log ("invalid pet id "+petId);
		}
		
		DaldeDor.Pet_History petH = DaldeDor.WorldProxy.instance.mainRole.petHistoryMgr.FindById (petId);
		// With no history entry, the placeholder is set and the method returns before the real
		// icon is drawn.
		if (petH == null) {
			sprIcon.transform.localScale = Vector3.one;
			sprIcon.spriteName = "handbook_pet_sprint_icon";
			sprIcon.color = Color.gray;
			return;
		}

        PetDetail.SetPetIcon(myPet, sprIcon, 80);

		if (petH.listData.Count == 0) {
			sprIcon.color = Color.gray;
		}
	}
}
