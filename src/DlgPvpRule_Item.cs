/*
 * Fills one arena row in the rules list with the arena name, minimum cups, arena picture and
 * section sprite. Its info button opens that arena's detail dialog.
 */
using UnityEngine;

using LitJson;
using ICSharpCode.SharpZipLib.Zip;

using DaldeDor;

public class DlgPvpRule_Item : MonoBehaviour
{
    public UILabel labName;
    public UILabel labCups;
    public UIButton btnInfo;
    public UITexture texArena;
    public UISprite sprLv;
    public GameObject goSplit;
    ArenaInfo myArena;
    // Use this for initialization
    void Start()
    {
        btnInfo.onClick.Add(new EventDelegate(this, "OnBtnInfo"));
    }
    void OnBtnInfo()
    {
        DlgPvpArenaDetail.Show(myArena);
    }
    // Update is called once per frame
    void Update()
    {

    }
    public void SetArena(ArenaInfo info, int mode)
    {
        myArena = info;
        labName.text = myArena.GetName();
        // The "+" marks the cup count as a threshold.
        labCups.text = myArena.cups.ToString() + "+";
        texArena.mainTexture = Resources.Load("pvp/battle_sports" + myArena.arena.ToString()) as Texture2D;
        // For example, arena 3 section 2 uses sprite "battle_sports3_2".
        sprLv.spriteName = string.Format("battle_sports{0}_{1}", myArena.arena, myArena.sec);
        goSplit.SetActive(false);
        // Mode 0 keeps the prefab's cup icon. Modes 1 and 2 switch to "battle_icon_cup1" and
        // "battle_icon_cup2".
        if (mode > 0)
        {
            labCups.GetComponentInChildren<UISprite>().spriteName = "battle_icon_cup" + mode;
        }
    }
}
