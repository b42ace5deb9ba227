/*
 * Dialog that lists the wild pets of the current map. Start wires the back button and starts a
 * coroutine. The coroutine keeps the map's wild-pet entries whose hb is 0 and lays them out in the
 * scroll view, one per frame. A heading row is added whenever the area type or condition changes,
 * and pet cells fill rows of five. If no entries remain, it shows a tip and destroys itself.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DaldeDor;

public class DlgMonsterInMap : MonoBehaviour
{
    public UILabel labMapName;

    public UIScrollView listMonster;
    public UIButton btnBack;

	// Use this for initialization
	void Start ()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        StartCoroutine(PrepareWildPetList());
	}

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    IEnumerator PrepareWildPetList()
    {
        labMapName.text = WorldProxy.instance.curMap.info.GetName();
        // list the wildpet for that map
        List<WildPetInfo> listPet = null;
        if (WildPetInfo.mapWildPetList.ContainsKey(WorldProxy.instance.curMap.info.id))
        {
            listPet = new List<WildPetInfo>();
            foreach(WildPetInfo info in WildPetInfo.mapWildPetList[WorldProxy.instance.curMap.info.id])
            {
                if (info.hb == 0)
                {
                    listPet.Add(info);
                }
            }
        }
        if (listPet != null && listPet.Count > 0)
        {
            // show the pets
            GameObject prefab = Resources.Load("prefab/wildpetinmap") as GameObject;
            // Cells step 120 to the right starting at -240. Once x passes 240, after five cells at
            // -240, -120, 0, 120 and 240, the next row starts 120 lower.
            int xStart = -240;
            int yStart = 0;
            for(int i=0;i<listPet.Count;++i)
            {
                WildPetInfo petInfo = listPet[i];
                // Grouping depends on neighbouring entries sharing area type and condition. Equal
                // groups that are not next to each other each get their own heading.
                if (i == 0 || petInfo.area_type_i != listPet[i - 1].area_type_i || petInfo.cond != listPet[i - 1].cond)
                {
                    // new line
                    if (xStart > -240)
                    {
                        yStart -= 120;
                    }
                    GameObject goType = Instantiate(Resources.Load("prefab/wildpetinmapmeettype"), listMonster.transform) as GameObject;
                    goType.transform.localPosition = new Vector3(0, yStart);
                    goType.GetComponent<UILabel>().text = StrInfo.Format("遇敌方式/条件: {0}{1}", petInfo.area_type, string.IsNullOrEmpty(petInfo.cond)?string.Empty:"/" + petInfo.cond);
                    yStart -= 60;
                    xStart = -240;
                }

                GameObject goPet = GameObject.Instantiate(prefab) as GameObject;
                goPet.transform.parent = listMonster.transform;
                goPet.transform.localScale = Vector3.one;
                goPet.transform.localPosition = new Vector3(xStart, yStart);
                goPet.GetComponent<WildPetInMap>().SetWildPet(petInfo);
                xStart += 120;
                if (xStart > 240)
                {
                    xStart = -240;
                    yStart -= 120;
                }
                // Placing one cell per frame spreads the instantiation over several frames.
                // ResetPosition runs only after all cells are placed.
                yield return null;
            }
            listMonster.ResetPosition();
        }
        else
        {
            Debug.Log("No wild pet in this map " + DaldeDor.WorldProxy.instance.curMap.info.id);
            DlgTips.Show(StrInfo.GetVal("no_wildpet"));
            Destroy(gameObject);
        }
    }

    void Update()
    {
    }

	// static show
	public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgMonsterInMap", true);
    }
}
