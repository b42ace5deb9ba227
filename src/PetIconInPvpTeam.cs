/*
 * Draws one PvP team cell in three states. SetPet shows a 160-size icon, an equipped mark and an
 * "Lv." label. SetPet0 uses sprite "0" and SetBlank uses no sprite, and both clear the mark and
 * the level.
 */
using UnityEngine;

public class PetIconInPvpTeam : MonoBehaviour {

	public UISprite sprPet;
	public UILabel labLv;
	public UISprite sprEq;
	// Use this for initialization
	void Start () {
	
	}
	
	public void SetPet(DaldeDor.PetData pet) {
        PetDetail.SetPetIcon(pet, sprPet, 160);
		// The equipped mark shows only when the pet carries an item id above zero.
		sprEq.enabled = pet.item > 0;
		labLv.text = "Lv."+pet.lv.ToString ();
	}

	public void SetPet0() {
		sprPet.spriteName = "0";
		sprEq.enabled = false;
		labLv.text = string.Empty;
	}

	public void SetBlank() {
		sprPet.spriteName = string.Empty;
		sprEq.enabled = false;
		labLv.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
