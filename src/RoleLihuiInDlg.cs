/*
 * Holds a role's set of preview textures inside a dialog, and ResMgr fills them. Create
 * instantiates it under a parent with a given scale and position. CreateHeadIcon mirrors it with a
 * negative x scale. SetLihuiData clears the old textures before asking ResMgr to load new ones.
 */
using UnityEngine;
using DaldeDor;

public class RoleLihuiInDlg : MonoBehaviour {

	public UITexture[] texPreview;
    public UITexture texPreview6_2; 
	public GameObject goContainer;

	// Use this for initialization
	void Start () {
		
    }

    public static RoleLihuiInDlg Create(Transform tParent, Vector3 scale, Vector3 pos)
    {
        GameObject g = Instantiate(Resources.Load("Dlg/prefab/RoleLihuiInDlg")) as GameObject;
        g.transform.parent = tParent;
        g.transform.localScale = scale;
        g.transform.localPosition = pos;
        return g.GetComponent<RoleLihuiInDlg>();
    }

    public static RoleLihuiInDlg CreateHeadIcon(Transform tParent, int sex, RoleLihuiData lihuiData, bool mirror = false)
    {
        float s = (mirror ? -1 : 1);
        RoleLihuiInDlg r = RoleLihuiInDlg.Create(tParent, new Vector3(s, 1, 1), Vector3.zero);
        r.SetLihuiData(lihuiData, true);
        return r;
    }
    public void SetAlpha(float alpha)
    {
        GetComponent<UIWidget>().alpha = alpha;
    }

    public void SetLihuiData(RoleLihuiData data, bool fromRes = false)
	{
		// Hides the container and clears the textures first; one texPreview entry is cleared per
		// data.lihui entry, so texPreview needs at least that many.
		goContainer.SetActive (false);
        texPreview6_2.mainTexture = null;
        for (int i = 0; i < data.lihui.Length; i++) {
			texPreview[i].mainTexture = null;
		}
        if (fromRes)
        {
            ResMgr.cs.SetRoleLihuiRes(this, data);
        }
        else {
            ResMgr.cs.SetRoleLihui(this, data);
        }
	}

	// Update is called once per frame
	void Update () {
		
	}
}
