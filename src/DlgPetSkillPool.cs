/*
 * Shows skill groups 0 through 5 for the pet given to Show as a scrollable list. Show stores the
 * pet before Unity runs Start, so Start can build the groups from it.
 */
using UnityEngine;
using DaldeDor;

public class DlgPetSkillPool : MonoBehaviour {

    public UIButton btnBack;

    public UIScrollView listSkill;

    PetInfo myPet;
	// Use this for initialization
	void Start () {
        btnBack.onClick.Add(new EventDelegate(delegate()
        {
            GameObject.Destroy(gameObject);
        }));

        PetSkillGroupItem.Create(listSkill.transform, myPet, 0);
        PetSkillGroupItem.Create(listSkill.transform, myPet, 1);
        PetSkillGroupItem.Create(listSkill.transform, myPet, 2);
        PetSkillGroupItem.Create(listSkill.transform, myPet, 3);
        PetSkillGroupItem.Create(listSkill.transform, myPet, 4);
        PetSkillGroupItem.Create(listSkill.transform, myPet, 5);

        // Resets the scroll view after all six groups have been parented to it.
        listSkill.ResetPosition();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public static void Show(PetInfo pet)
    {
        GameObject obj = DlgUtil.ShowDlg("Dlg/DlgPetSkillPool", true);
        obj.GetComponent<DlgPetSkillPool>().myPet = pet;
    }
}
