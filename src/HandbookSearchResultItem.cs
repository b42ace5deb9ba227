/*
 * One search result row. SetItem stores the pet and the whole result list, then shows the id, name
 * and icon. A tap opens DlgHandbookDetail with that list only when the player has a history record
 * for the pet; unmet pets ignore taps.
 */
using System.Collections.Generic;
using UnityEngine;

public class HandbookSearchResultItem : MonoBehaviour
{
	public UILabel labId;
	public UILabel labName;
	public UILabel labDesc;
	public UISprite sprIcon;
	public UISprite sprBall;

	DaldeDor.PetInfo myPet;
	
	List<DaldeDor.PetInfo> listPet;

	// Use this for initialization
	void Start ()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapItem));
	}
	
	void OnTapItem()
	{
		DaldeDor.Pet_History ph = DaldeDor.WorldProxy.instance.mainRole.petHistoryMgr.FindById(myPet.id);
		if (ph == null)
		{
			return;
		}

		DlgHandbookDetail.Show(myPet, listPet);
	}

	public void SetItem(DaldeDor.PetInfo pet, List<DaldeDor.PetInfo> listRes)
	{
		myPet = pet;
		// The whole result list is kept so it can be passed to the detail dialog along with the
		// pet.
		listPet = listRes;

		labId.text = myPet.id.ToString("D3");
		labName.text = myPet.GetName();
		labDesc.text = string.Empty;
		PetDetail.SetPetIcon(pet, sprIcon, 80.0f);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
