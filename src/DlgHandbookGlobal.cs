/*
 * Builds the global handbook list, one row per entry of PetInfo.handbookGlobal, and shows the
 * selected row's number, name and picture. BuildList creates the rows across frames and selects
 * the first one. Each row then calls SetCurSel, which moves the highlight and starts loading the
 * picture from an asset bundle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgHandbookGlobal : MonoBehaviour
{
    public UILabel labId;
    public UILabel labName;
    public UITexture texPet;
    public UIScrollView listPet;
    public UIButton btnBack;
    public UIButton btnSearch;

    /// <summary>
    /// Row whose highlight is on; the first built row gets selected because this starts out null.
    /// </summary>
    public HandbookPetItem curSel;

    // Use this for initialization  
    void Start () {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));
        StartCoroutine(BuildList());
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    void OnBtnSearch()
    {
        DlgHandbookSearch.Show();
    }

    /// <summary>
    /// Waits one frame, then adds one row per frame, each 92 units below the last, so row 2 sits at
    /// y = 360 - 184 = 176.
    /// </summary>
    IEnumerator BuildList()
    {
        yield return null;

        GameObject goPrefab = Resources.Load("Dlg/Prefab/HandbookPetItem") as GameObject;

        int i = 0;
        foreach(var pet in PetInfo.handbookGlobal)
        {
            GameObject go = UnityEngine.Object.Instantiate(goPrefab);
            go.transform.parent = listPet.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(130, 360 - i * 92, 0);

            var script = go.GetComponent<HandbookPetItem>();
            script.SetPet(pet, this);
            if(curSel == null)
            {
                SetCurSel(script);
            }

            i++;
            yield return null;
        }

    }

    /// <summary>
    /// The id shows as three digits, so 7 becomes 007. A row with null ph gets "????" and the "000"
    /// picture at 132 pixels; otherwise it gets the id-named picture at 256.
    /// </summary>
    public void SetCurSel(HandbookPetItem item)
    {
        if(curSel != null)
        {
            curSel.sprSel.enabled = false;
        }
        curSel = item;

        labId.text = curSel.myPet.id.ToString("D3");
        labName.text = item.ph == null ? "????" : curSel.myPet.GetName();

        curSel.sprSel.enabled = true;

        if(item.ph != null)
        {
            StartCoroutine(SetPetTexture(item.myPet.id.ToString("D3")));
            texPet.width = 256;
            texPet.height = 256;
        }
        else
        {
            StartCoroutine(SetPetTexture("000"));
            texPet.width = 132;
            texPet.height = 132;
        }
    }

    /// <summary>
    /// Clears the old picture first and prepares the bundle only if needed. It then loads the
    /// texture named like the bundle suffix; a null bundle leaves the texture empty.
    /// </summary>
    IEnumerator SetPetTexture(string assetName)
    {
        texPet.mainTexture = null;

        string abName = "daldedor_in_handbook/" + assetName;
        if(ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }
        AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName);
        if(ab != null)
        {
            texPet.mainTexture = ab.LoadAsset<Texture2D>(assetName);
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgHandbookGlobal");
    }
}
