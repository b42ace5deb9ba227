/*
 * Builds one leaderboard row for a ranked role. Create positions the row by rank and stores its
 * data before Unity calls Start; Start then fills the labels and has RoleCardMgr set the guild
 * icon and label.
 */
using UnityEngine;
using DaldeDor;

public class PvpToplistItem : MonoBehaviour
{
    public UISprite sprRank;
    public UILabel labRank;
    public UILabel labCupCnt;
    public UILabel labName;
    public UILabel labGuild;
    public GuildIcon guildIcon;
    // Use this for initialization
    RoleInTopList rit = null;
    void Start ()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
        // Ranks 1 to 3 get their own numbered sprite; every other rank shares one.
        if (rit.rank <= 3)
        {
            sprRank.spriteName = "battle_rank_no" + rit.rank;
        } else
        {
            sprRank.spriteName = "battle_rank_noqit";
        }

        labRank.text = rit.rank.ToString();
        labCupCnt.text = rit.cup.ToString();
        labName.text = rit.name;
        
        labGuild.text = rit.guild;
        guildIcon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        RoleCardMgr.cs.SetRoleGuild(rit.uid, guildIcon, labGuild);
    }

    void OnTap()
    {
    }

	// Update is called once per frame
	void Update ()
    {
		
	}

    public static PvpToplistItem Create(Transform tParent, RoleInTopList rit)
    {
        GameObject go = Instantiate(Resources.Load("Dlg/prefab/pvptoplistitem")) as GameObject;
        go.transform.parent = tParent;
        go.transform.localScale = Vector3.one;
        // Rows run 92 units apart from y 200, so rank 1 is at 200 and rank 3 at 16.
        go.transform.localPosition = new Vector3(0, 200 - (rit.rank - 1) * 92);
        PvpToplistItem pti = go.GetComponent<PvpToplistItem>();
        pti.rit = rit;
        return pti;
    }
}
