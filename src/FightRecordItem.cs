/*
 * Shows one fight-record row and lets the player replay it. Create instantiates the prefab under a
 * parent and calls SetRecord, which fills in the two sides' names, guild icons, kill score, fight
 * time, view count and pet icons, then calls Refresh to mark records already viewed. Tapping View
 * hands the record to WorldProxy for playback and opens FightMonitor. It also raises the local
 * view count, reports the view to the server by guid and runs callbackOnView. OnBtnView reads
 * thisRecord, so SetRecord must run first.
 */
using UnityEngine;
using LitJson;

public class FightRecordItem : MonoBehaviour
{
	public UISprite[] sprGuild;
	public UILabel labStarVs;
	public UILabel[] labName;
	public UILabel[] labGuild;
	public UISprite[] sprMyPets;
	public UISprite[] sprEnemyPets;
	public UILabel[] labMyPetsLv;
	public UILabel[] labEnemyPetsLv;
	public UILabel labPlayTimes;
	public UILabel labFightTime;
	public UIButton btnView;
	public GuildIcon[] guildIcon;

	/// <summary>
	/// Optional hook run after a view has been started and reported; when null, nothing extra
	/// happens.
	/// </summary>
	public DaldeDor.DelegateNoParam callbackOnView;
	
	// Use this for initialization
	void Start ()
	{
		btnView.onClick.Add(new EventDelegate(OnBtnView));
	}

	void OnBtnView()
	{
		// This must come before FightMonitor.Show, which is passed WorldProxy's fightRecord field
		// as it stands after this call.
		DaldeDor.WorldProxy.instance.OnPlayFightRecord(thisRecord.ToJsonData());
		FightMonitor.Show(DaldeDor.WorldProxy.instance.fightRecord);

		// The count is raised locally so the label updates at once; the server is told separately
		// through ViewRecord.
		++thisRecord.play_times;
		labPlayTimes.text = string.Format(DaldeDor.StrInfo.GetFormatVal("{0}次观看"), thisRecord.play_times);
		
		JsonData json = new JsonData();
		json["guid"] = thisRecord.guid;
		DaldeDor.WorldProxy.instance.SendDataToServer("ViewRecord", json);
		
		if (callbackOnView != null)
		{
			callbackOnView();
		}
	}

	// Update is called once per frame
	void Update ()
	{
	}
	
	DaldeDor.FightRecord thisRecord;
	void SetRecord(DaldeDor.FightRecord fr)
	{
		// The row object is renamed to the record guid.
		gameObject.name = fr.guid;
		thisRecord = fr;
		labStarVs.text = string.Format("{0} - {1}", thisRecord.kill[0], thisRecord.kill[1]);
		// Indexes 0 and 1 are the two sides; kill, side and teams are all read with these same
		// indexes.
		for (int i = 0; i < 2; ++i)
		{
			labName[i].text = thisRecord.side[i].name;
			labGuild[i].text = string.Empty;
			// Each side starts with the empty guild sprite and a blank guild label, which
			// SetRoleGuild may then fill from the side's serial.
			sprGuild[i].spriteName = "battle_tv_emptyleague";
			guildIcon[i].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			
			RoleCardMgr.cs.SetRoleGuild(thisRecord.side[i].serial, guildIcon[i], labGuild[i]);
		}
		
		labFightTime.text = DaldeDor.Timer.ToDateTime(thisRecord.t).ToString("yyyy-MM-dd HH:mm:ss");
		
		labPlayTimes.text = string.Format(DaldeDor.StrInfo.GetFormatVal("{0}次观看"), fr.play_times);
		thisRecord.RestorePersonData();
		// Each side has up to six pet slots. A null slot hides its parent object, and continue
		// moves on to the other side of the same slot. Nothing here re-shows a hidden slot.
		for (int t = 0; t < 6; ++t)
		{
			for (int s = 0; s < 2; ++s)
			{
				DaldeDor.PetData pd = thisRecord.teams[s].GetByIdx(t);
				if (pd == null)
				{
					if (s == 0)
					{
						sprMyPets[t].transform.parent.gameObject.SetActive(false);
					}
					else
					{
						sprEnemyPets[t].transform.parent.gameObject.SetActive(false);
					}
					continue;
				}
				if (s == 0)
				{
					sprMyPets[t].spriteName = pd.IconName();
					labMyPetsLv[t].text = "lv." + pd.lv.ToString();
				}
				else
				{
					sprEnemyPets[t].spriteName = pd.IconName();
					labEnemyPetsLv[t].text = "lv." + pd.lv.ToString();
				}
			}
		}
		Refresh();
	}
	
	void Refresh()
	{
		// The score's parent is shown only for guids in recordAlreadyView, and only those rows
		// switch to the battle_tv_bg2 background. Nothing here resets the sprite for rows that are
		// not found.
		bool found = DaldeDor.WorldProxy.instance.recordAlreadyView.Contains(thisRecord.guid);
		labStarVs.transform.parent.gameObject.SetActive(found);
		if (found)
		{
			GetComponent<UISprite>().spriteName = "battle_tv_bg2";
		}
	}
	
	public static FightRecordItem Create(Transform tParent, Vector3 pos, DaldeDor.FightRecord fr)
	{
		GameObject go = GameObject.Instantiate(Resources.Load("Dlg/prefab/FightRecordItem")) as GameObject;
		// Setting the parent keeps the world scale, so the local scale is reset to one afterwards
		// to match the parent.
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = pos;
		
		FightRecordItem item = go.GetComponent<FightRecordItem>();
		item.SetRecord(fr);
		
		return item;
	}
}
