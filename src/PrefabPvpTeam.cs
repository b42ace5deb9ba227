/*
 * Renders one PvP team slot in one of three states: empty, locked beyond the role's allowance, or
 * unlocked with a tinted background, a name and a two-column grid of pet icons. SetTeam(int) first
 * destroys earlier icons, then chooses the state from the team id. For an unlocked team it picks a
 * color and hands off to the list overload, which builds the icons. The rename and unlock buttons
 * send the stored team id to the server.
 */
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class PrefabPvpTeam : MonoBehaviour
{
    public UILabel labTeamName;
    public UISprite bg;
    public UISprite sprNone;
    public UIButton btnLock;
    public UIButton btnRename;

    /// <summary>
    /// Filled by the list overload, which only adds to it; SetTeam(int) destroys and clears these
    /// before redrawing.
    /// </summary>
    List<GameObject> goPets = new List<GameObject>();
    int myTeamId = 0;
    // Use this for initialization
    void Start ()
    {
        btnRename.onClick.Add(new EventDelegate(OnBtnRename));
        btnLock.onClick.Add(new EventDelegate(OnBtnLock));
    }

    void OnBtnRename()
    {
        WorldProxy.instance.SendDataToServer("TapRenamePvpTeam", "team", myTeamId);
    }

    void OnBtnLock()
    {
        WorldProxy.instance.SendDataToServer("TapUnlockPvpTeam", "team", myTeamId);
    }
	// Update is called once per frame
	void Update () {
		
	}

    public int GetTeamId()
    {
        return myTeamId;
    }

    public string GetTeamName()
    {
        // A custom name stored as a role property is used when present; otherwise the default
        // numbered team label is used.
        string sz = WorldProxy.instance.mainRole.propMgr.GetProp("PvpTeamName" + myTeamId);
            if (string.IsNullOrEmpty(sz))
            {
                sz = StrInfo.Format("队伍{0}", myTeamId);
            }
        return sz;
    }
    public void SetTeam(int teamId)
    {
        myTeamId = teamId;
        foreach (GameObject go in goPets)
        {
            Destroy(go);
        }
        goPets.Clear();
        

        if (teamId == 0)
        {
            bg.color = Color.white;
            labTeamName.text = string.Empty;
            
            sprNone.gameObject.SetActive(true);
            btnLock.gameObject.SetActive(false);
            btnRename.gameObject.SetActive(false);
        } else if (teamId > ConstVal.GetVal("MaxTeam", 5) + WorldProxy.instance.mainRole.propMgr.GetPropInt("ExPvpTeam"))
        {
            btnLock.gameObject.SetActive(true);
            btnRename.gameObject.SetActive(false);
            labTeamName.text = StrInfo.Format("队伍{0}", teamId);
            bg.color = Color.white;
            sprNone.gameObject.SetActive(true);
        } else
        {
            int idx = teamId;
            // Ids past the table wrap through indexes 1 to 22, skipping the white at 0: with 23
            // colors, id 25 gives 1 + 24 % 22 = 3.
            if (teamId < colors.Length)
            {
                idx = teamId;
                bg.color = colors[idx];
                
            } else
            {
                idx = 1 + (teamId - 1) % (colors.Length - 1);
                bg.color = colors[idx];
            }
            btnLock.gameObject.SetActive(false);
            btnRename.gameObject.SetActive(true);
            sprNone.gameObject.SetActive(false);
            List<PetData> pets = WorldProxy.instance.mainRole.teamMgr.GetTeamPets(teamId);
            // The list overload sets the background again from the color passed in, so the same
            // color is passed here.
            SetTeam(pets,
                GetTeamName(),
                colors[idx]);
        }
    }

    public void SetTeam(List<PetData> pets, string teamName, Color32 crBg)
    {
        bg.color = crBg;
        sprNone.gameObject.SetActive(pets == null || pets.Count == 0);
        labTeamName.text = teamName;
        
        GameObject prefab = Resources.Load("Dlg/prefab/PetIconInPvpTeam") as GameObject;
        for (int i = 0; i < pets.Count; i++)
        {
            GameObject petIcon = GameObject.Instantiate(prefab);
            petIcon.transform.parent = transform;
            petIcon.transform.localScale = Vector3.one;
            // Two columns at x -60 and 60, with rows 110 apart starting at y 74: i 3 lands at (60,
            // -36).
            petIcon.transform.localPosition = new Vector3(60 * (i%2 == 0 ? -1 : 1), 74 - (i / 2) * 110);
            petIcon.GetComponent <PetIconInPvpTeam> ().SetPet(pets[i]);
            goPets.Add(petIcon);
        }
    }

    public static PrefabPvpTeam Create(Transform tParent)
    {
        GameObject go = Instantiate(Resources.Load("dlg/prefab/prefabpvpteam")) as GameObject;
        go.transform.parent = tParent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        return go.GetComponent<PrefabPvpTeam>();
    }

    static Color32[] colors = {
        new Color32(255,255,255,255),
        new Color32(255,94,94,255),
        new Color32(255,180,0,255),
        new Color32(255,220,0,255),
        new Color32(119,255,0,255),
        new Color32(0,255,200,255),
        new Color32(0,187,255,255),
        new Color32(179,95,255,255),
        new Color32(212,91,59,255),
        new Color32(202,166,70,255),
        new Color32(201,204,24,255),
        new Color32(83,204,24,255),
        new Color32(8,185,116,255),
        new Color32(0,129,224,255),
        new Color32(186,128,236,255),
        new Color32(121,127,255,255),
        new Color32(180,0,17,255),
        new Color32(212,126,73,255),
        new Color32(180,166,77,255),
        new Color32(88,180,95,255),
        new Color32(23,197,177,255),
        new Color32(121,187,231,255),
        new Color32(215,121,231,255),
    };
}
