/*
 * One guild member row. Create instantiates the prefab, places it by rank and calls SetData, which
 * fills the medal, rank, score, name and role text. A tap sends the member's JSON under the mem
 * key as TapGuildMember.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class GuildMemberItem : MonoBehaviour
{
	public UISprite sprRank;
	public UILabel labRank;
	public UILabel labCupCnt;
	public UILabel labName;
	public UILabel labPriv;
	
	public RoleGuild rg;

	/// <summary>
	/// Indexed by rg.priv (0, 1 or 2); each entry is passed through StrInfo.GetVal before display.
	/// </summary>
	string[] member_priv_name = { "团员", "副团长", "团长" };
	
	// Use this for initialization
	void Start ()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

	void OnTap()
	{
		JsonData json = new JsonData();
		json["mem"] = rg.ToJsonData();
		WorldProxy.instance.SendDataToServer("TapGuildMember", json);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void SetData(RoleGuild rit)
	{
		rg = rit;
		// Ranks up to 3 use numbered medal sprites, so rank 2 gives battle_rank_no2; higher ranks
		// share one generic sprite.
		if (rg.rank <= 3)
		{
			sprRank.spriteName = "battle_rank_no" + rg.rank.ToString();
		}
		else
		{
			sprRank.spriteName = "battle_rank_noqit";
		}
		labRank.text = rg.rank.ToString();
		labCupCnt.text = rg.score.ToString();
		labName.text = rg.name;
		labPriv.text = StrInfo.GetVal(member_priv_name[rg.priv]);
	}
	
	public static GuildMemberItem Create(Transform tParent, RoleGuild rit)
	{
		GameObject go = GameObject.Instantiate(Resources.Load("Dlg/prefab/guildmemberitem")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		// Rows stack 82 units apart starting from y = 200 for rank 1, so rank 3 sits at 200 - 2*82
		// = 36.
		go.transform.localPosition = new Vector3(0, 200 - (rit.rank - 1) * 82);
		GuildMemberItem item = go.GetComponent<GuildMemberItem>();
		item.SetData(rit);
		return item;
	}
}
