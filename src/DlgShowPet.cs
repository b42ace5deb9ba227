/*
 * Shows the main role's pet-show slots as a six-column icon grid and rebuilds it on each
 * PetShowData event. Refresh clears the grid, adds one icon per entry in petShowMgr.table, then
 * adds one more icon at the next id.
 */
using UnityEngine;

using DaldeDor;
using LitJson;

public class DlgShowPet : MonitorBase {

    public UIScrollView list;
    public UIButton btnClose;
	// Use this for initialization
	void Start () {
        btnClose.onClick.Add(new EventDelegate(()=> {
            Destroy(gameObject);
        }));

        prefab = Resources.Load("Dlg/prefab/PetIconInPetShow") as GameObject;

        Refresh();
        MonitorEvent("PetShowData");
	}

    GameObject prefab;
    void OnPetShowData(WorldEvent oneEvent)
    {
        Refresh();
    }

    void Refresh()
    {
        NGUITools.DestroyChildren(list.transform);

        // maxId grows by one for each entry whose id is not below it, so entries with ids 0, 1, 2
        // visited in that order leave it at 3 and the extra slot lands at id 3.
        int maxId = 0;
        foreach (var data in WorldProxy.instance.mainRole.petShowMgr.table.Values)
        {
            CreateItemAt(data.id);
            if (data.id >= maxId)
            {
                maxId++;
            }
        }

        CreateItemAt(maxId);

        list.ResetPosition();
    }

    void CreateItemAt(int maxId)
    {
        GameObject go = GameObject.Instantiate(prefab, list.transform);
        // The slot id picks the cell: column id % 6 and row id / 6, with cells 112 apart starting
        // from (-280, 280). Id 7 lands at (-168, 168).
        go.transform.localPosition = new Vector3(-280 + maxId % 6 * 112, 280 - maxId / 6 * 112);
        go.GetComponent<PetIconInPetShow>().SetSlot(maxId, WorldProxy.instance.mainRole.petShowMgr);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgShowPet");
    }
}
