/*
 * Draws one pet cell in a team-management dialog, bound either to a box slot or to a team
 * position; the unused index stays -1. Refresh reads the dialog's curTeam, curBox and curPet on
 * setup and then every 0.5 s, so the cell follows dialog changes without needing a callback.
 * Toggle changes are forwarded to the dialog's OnPetChanged.
 */
using UnityEngine;

public class PetIconInTeamMgr : MonoBehaviour {

	public UISprite sprIcon;
	public UIToggle tog;
	public UILabel labLv;
	public UISprite sprInTeam;
	public UISprite sprEq;
	public UIWidget container;

	DlgTeamMgr dlgTeamMgr;
	int myIdxInBox = -1;
	int myIdxInTeam = -1;
	// Use this for initialization
	void Start () {
		// The first call comes 0.5 s after Start, and Refresh dereferences dlgTeamMgr at that
		// point.
		InvokeRepeating ("Refresh", 0.5f, 0.5f);

	}
	
	public void SetPetInBox(int idxInBox, DlgTeamMgr dlg)
	{
		dlgTeamMgr = dlg;
		myIdxInBox = idxInBox;
		Refresh ();
	
		// The toggle hookup is skipped when no dialog is given.
		if (dlg != null) {
			tog.onChange.Add(new EventDelegate(dlg.OnPetChanged));
		}
	}

	public void SetPetInTeam(int idxInTeam, DlgTeamMgr dlg)
	{
		dlgTeamMgr = dlg;
		// A cell inside the team hides its in-team marker, because every pet in it is in the team.
		sprInTeam.gameObject.SetActive (false);

		myIdxInTeam = idxInTeam;
		Refresh ();

		tog.onChange.Add(new EventDelegate(dlg.OnPetChanged));
	}

	public void Refresh() {
		DaldeDor.Team team = DaldeDor.WorldProxy.instance.mainRole.teamMgr.FindById (dlgTeamMgr.curTeam);
		DaldeDor.PetData pet = null;
		// Box mode wins whenever a box index was set, and the team path is used only when it is
		// negative.
		if (myIdxInBox >= 0) {
			pet = DaldeDor.WorldProxy.instance.mainRole.petMgr.GetPetAtBox (dlgTeamMgr.curBox, myIdxInBox);

			if (pet != null)
			{
				sprInTeam.enabled = team.pets.Contains(pet.guid);
			}
		}
		else if (team.pets.Count > myIdxInTeam) {
			pet = DaldeDor.WorldProxy.instance.mainRole.petMgr.Find(team.pets[myIdxInTeam]);
		}

		if (pet == null) {
			container.gameObject.SetActive (false);
		}
		else {
			tog.name = pet.guid;
			container.gameObject.SetActive (true);
            PetDetail.SetPetIcon(pet, sprIcon, 80);
			sprEq.enabled = pet.item > 0;
			labLv.text = "Lv."+pet.lv.ToString ();
		}
		// The toggle is on only for the dialog's current pet.
		tog.value = (pet != null && dlgTeamMgr.curPet == pet);

		// When the dialog has no current pet, every cell's toggle is forced on, including hidden
		// ones.
		if (dlgTeamMgr.curPet == null) {
			tog.value = true;
		}	
	}
}
