/*
 * Lists the main role's pets as buttons and lets the item dialog react to pet taps, with a
 * selection mode that runs a one-shot callback when a pet is picked. BuildList links the parent
 * dialog and creates the rows. ShowForSelPet stores the callback and raises the panel. ShowNormal,
 * reached by cancel or by a completed pick, clears the callback and lowers the panel again.
 */
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgItems_SelPet : MonoBehaviour
{
    public UILabel labWho;
    public UIButton btnCancel;
    public GameObject goContainer;

    public DlgItems dlgItems;

    /// <summary>
    /// Non-null only between ShowForSelPet and ShowNormal; its presence is what marks selection
    /// mode.
    /// </summary>
    DaldeDor.DelegateNoParam funcWhenTapPet = null;

    List<PetBtnInDlgItems> petBtns = new List<PetBtnInDlgItems>();
    
    // Use this for initialization
    void Start()
    {
        goContainer.SetActive(false);

        btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
    }

    void OnBtnCancel()
    {
        ShowNormal();
    }

    
	// Update is called once per frame
	void Update()
    {
	}

    /// <summary>
    /// The parent always handles the tap first; the callback runs only in selection mode, and the
    /// panel then returns to normal.
    /// </summary>
    public void OnTapPet(DaldeDor.PetData pet)
    {
        dlgItems.OnTapPet(pet);
        if (funcWhenTapPet != null)
        {
            funcWhenTapPet();
            this.ShowNormal();
        }
    }

    public void BuildList(DlgItems dlgParent)
    {
        this.dlgItems = dlgParent;

        GameObject prefab = Resources.Load("Prefab/PetInDlgItems") as GameObject;
        for (int i = 0; i < WorldProxy.instance.mainRole.petMgr.bag.Count; ++i)
        {
            PetData pet = WorldProxy.instance.mainRole.petMgr.bag[i];

            GameObject obj = Instantiate(prefab);
            obj.transform.parent = this.gameObject.transform;
            obj.transform.localScale = Vector3.one;
            // Rows step down 100 units from y 200: the first pet sits at 200 and the fourth at
            // -100.
            obj.transform.localPosition = new Vector3(0, 200 - 100 * i, 0);

            PetBtnInDlgItems petBtn = obj.GetComponent<PetBtnInDlgItems>();
            petBtn.SetPet(this, dlgItems, pet);
            petBtn.RefreshState();
            this.petBtns.Add(petBtn);
        }
    }

    public void Refresh()
    {
        foreach (PetBtnInDlgItems btn in this.petBtns)
        {
            btn.RefreshState();
        }
    }

    public void ShowForSelPet(string whatFor, DaldeDor.DelegateNoParam callback)
    {
        this.funcWhenTapPet = callback;

        //更改panel深度
        gameObject.GetComponent<UIPanel>().depth = 211;
        goContainer.SetActive(true);
        labWho.text = whatFor;
    }

    public void ShowNormal()
    {
        this.funcWhenTapPet = null;
        // Depth is lowered only if it still holds the value that ShowForSelPet set.
        if (GetComponent<UIPanel>().depth == 211)
            GetComponent<UIPanel>().depth = 208;
        goContainer.SetActive(false);
    }
}
