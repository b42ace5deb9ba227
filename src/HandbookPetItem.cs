/*
 * A grid cell for one pet in DlgHandbookGlobal. SetPet looks up the player's history for the pet.
 * Without history the cell shows the unknown marker with a blank name and icon; with history it
 * shows the name, icon and a ball coloured by whether listData has entries. The first tap selects
 * the cell; tapping the selected cell opens DlgHandbookDetail only for met pets.
 */
using UnityEngine;
using DaldeDor;

public class HandbookPetItem : MonoBehaviour
{
	public UILabel labId;
	public UILabel labName;
	public UISprite sprHave;
	public UISprite sprPet;
	public UISprite sprUnknown;
	
	public UISprite sprSel;
	
	DlgHandbookGlobal dlg;

	public DaldeDor.PetInfo myPet;

	public DaldeDor.Pet_History ph; //if not null, player has met this pet

	// Use this for initialization
	void Start ()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}
	
	void OnTap()
	{
		// A tap on the selected cell never changes the selection; for an unmet pet it does
		// nothing.
		if (this == dlg.curSel)
		{
			if (ph != null)
			{
				DlgHandbookDetail.Show(myPet, null);
			}
			return;
		}
		dlg.SetCurSel(this);
	}
	
	public void SetPet(DaldeDor.PetInfo pet, DlgHandbookGlobal dlgParent)
	{
		myPet = pet;
		dlg = dlgParent;

		labId.text = pet.id.ToString("D3");
		ph = WorldProxy.instance.mainRole.petHistoryMgr.FindById(pet.id);
		labName.text = ph == null ? string.Empty : pet.GetName();

		sprUnknown.enabled = (ph == null);
		sprHave.enabled = !(ph == null);
		if (ph != null)
		{
			// The full ball means history entries exist; the grey ball means the pet was met with
			// no entries.
			if (ph.listData.Count > 0)
			{
				sprHave.spriteName = "handbook_ball";
			}
			else
			{
				sprHave.spriteName = "handbook_ball_gray";
			}
			PetDetail.SetPetIcon(pet, sprPet, 60);
			GetComponent<UIButton>().defaultColor = Color.white;
		}
		else
		{
			sprPet.spriteName = string.Empty;
		}

		// The highlight is read from dlg.curSel when the cell is filled, which relies on dlg
		// having been set above.
		sprSel.enabled = (this == dlg.curSel);
	}
}
