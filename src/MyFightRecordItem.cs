/*
 * Shows one of the main role's fight records as a list row. Create instantiates the prefab under a
 * parent and calls SetRecord. SetRecord works out which of the two sides is the main role and lays
 * out names, guilds, cups, result, time and up to six pets per side, always placing the main role
 * in slot 0. The view button replays the stored record in the fight monitor. The share button
 * reports the share to the server and, if sharing is enabled and the role has a guild, posts a
 * link in guild chat.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class MyFightRecordItem : MonoBehaviour
{
  public UISprite[] sprGuild;
  public GuildIcon[] guildIcon;
  public UILabel labWin;
  public UILabel labStarVs;
  public UILabel[] labName;
  public UILabel[] labGuild;
  public UILabel[] labCup;
  public UISprite[] sprCup;
  public UISprite[] sprMyPets;
  public UISprite[] sprEnemyPets;
  public UILabel[] labMyPetsLv;
  public UILabel[] labEnemyPetsLv;
  public UILabel labCupDelta;
  public UISprite sprCupDelta;
  public UILabel labFightTime;
  public UIButton btnShare;
  public UIButton btnView;

  FightRecord thisRecord;
  // Use this for initialization
  void Start()
  {
    btnView.onClick.Add(new EventDelegate(OnBtnView));
    btnShare.onClick.Add(new EventDelegate(OnBtnShare));
  }

  void OnBtnShare()
  {
    // The server is told about every share press, before the enableShareFR switch is checked.
    JsonData json = new JsonData();
    json["guid"] = thisRecord.guid;
    json["vs"] = string.Format("{0} vs {1}", thisRecord.side[0].name, thisRecord.side[1].name);
    json["fighttime"] = thisRecord.t;
    WorldProxy.instance.SendDataToServer("ShareFr", json);
    // When the switch is 0, which is the default here, nothing is posted to chat and no message is
    // shown.
    if(ConstVal.GetVal("enableShareFR", 0)==0)
    {
      return;
    }
    // Posting to chat needs a guild with a non-empty gid. Without one, the player sees a
    // three-second notice instead.
    if (WorldProxy.instance.mainRole.myGuild != null && !string.IsNullOrEmpty( WorldProxy.instance.mainRole.myGuild.gid ))
    {
      ProtocolChat chat = new ProtocolChat();
      chat.sender = WorldProxy.instance.mainRole.id;
      chat.dt = System.DateTime.Now;
      // The link markup carries the record guid prefixed with "fr", followed by both side names.
      chat.content = StrInfo.Format("\u5206\u4eab\u6218\u6597\u8bb0\u5f55[url=fr{0}] {1} vs {2}[/url]", thisRecord.guid, thisRecord.side[0].name, thisRecord.side[1].name);
      WorldProxy.instance.SendDataToServer("ChatInGuild", chat.ToJsonData());
      DlgMsg.Show("\u5df2\u5206\u4eab\u5230\u7cbe\u7075\u56e2", 3, null);
    }
    else
    {
      DlgMsg.Show("\u53ea\u80fd\u5206\u4eab\u5230\u7cbe\u7075\u56e2\uff0c\u800c\u4f60\u6ca1\u6709\u7cbe\u7075\u56e2", 3, null);
    }
  }

  void OnBtnView()
  {
    // The record is pushed through WorldProxy first, and the monitor then reads
    // WorldProxy.fightRecord, so this order matters.
    WorldProxy.instance.OnPlayFightRecord(thisRecord.ToJsonData());
    FightMonitor.Show(WorldProxy.instance.fightRecord);
  }


  void SetRecord(FightRecord fr)
  {
    thisRecord = fr;
    // Side 0 is taken as the main role unless side 1's serial matches. Every per-side array below
    // uses idxMy for the left column and 1 - idxMy for the right. For example, if the role is side
    // 1, the score reads kill[1] - kill[0].
    int idxMy = 0;
    if (WorldProxy.instance.mainRoleSerial == fr.side[1].serial)
      idxMy = 1;

    labStarVs.text = string.Format("{0} - {1}", fr.kill[idxMy], fr.kill[1 - idxMy]);
    labName[0].text = fr.side[idxMy].name;
    labGuild[0].text = string.Empty;
    sprGuild[0].spriteName = "battle_tv_emptyleague";
    // The empty-guild placeholder is set first. SetRoleGuild then fills the icon and label for the
    // given serial.
    guildIcon[0].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
    RoleCardMgr.cs.SetRoleGuild(thisRecord.side[idxMy].serial, guildIcon[0], labGuild[0]);
    labCup[0].text = fr.cups[idxMy].ToString();
    // Cup sprites change only when mode is positive; at mode 0 the prefab's sprites remain. Mode
    // 2, for example, gives battle_icon_cup2.
    if (fr.mode > 0)
    {
      sprCup[0].spriteName = "battle_icon_cup" + fr.mode;
      sprCup[1].spriteName = "battle_icon_cup" + fr.mode;
      sprCupDelta.spriteName = "battle_icon_cup" + fr.mode;
    }
    labName[1].text = fr.side[1-idxMy].name;
    labGuild[1].text = string.Empty;
    StrInfo.GetVal("\u65e0\u516c\u4f1a");
    sprGuild[1].spriteName = "battle_tv_emptyleague";
    guildIcon[1].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

    RoleCardMgr.cs.SetRoleGuild(thisRecord.side[1-idxMy].serial, guildIcon[1], labGuild[1]);
    labCup[1].text = fr.cups[1 - idxMy].ToString();
    

    // Win or loss is shown from the main role's view, by comparing its side index with winSide.
    if (idxMy == fr.winSide)
      labWin.text = StrInfo.GetFormatVal("胜利");
    else
      labWin.text = StrInfo.GetFormatVal("失败");

    labCupDelta.text = fr.cupDelta[idxMy].ToString();

    labFightTime.text = Timer.ToDateTime(fr.t).ToString("yyyy-MM-dd HH:mm:ss");
    
    // This is called before the loop below reads fr.teams.
    fr.RestorePersonData();

    // Each side has six fixed slots. An empty slot hides the parent object of its icon, and
    // nothing in this method shows it again.
    for (int i = 0; i < 6; i++)
    {
      PetData mydata = fr.teams[idxMy].GetByIdx(i);
      PetData enemydata = fr.teams[1-idxMy].GetByIdx(i);
      if (mydata == null)
      {
        sprMyPets[i].transform.parent.gameObject.SetActive(false);
      }
      else
      {
        sprMyPets[i].spriteName = mydata.IconName();
        labMyPetsLv[i].text = "lv." + mydata.lv;
      }

      if (enemydata == null)
      {
        sprEnemyPets[i].transform.parent.gameObject.SetActive(false);
      }
      else
      {
        sprEnemyPets[i].spriteName = enemydata.IconName();
        labEnemyPetsLv[i].text = "lv." + enemydata.lv;
      }

    }
  }

  // Update is called once per frame
  void Update()
  {

  }

  public static MyFightRecordItem Create(Transform tParent, Vector3 pos, FightRecord fr)
  {
    // The prefab is loaded from Resources on every call. The scale is reset to one after
    // parenting, so the parent's scale does not change the row's size.
    GameObject go = GameObject.Instantiate(Resources.Load("Dlg/prefab/MyFightRecordItem")) as GameObject;
    go.transform.parent = tParent;
    go.transform.localScale = Vector3.one;
    go.transform.localPosition = pos;
    MyFightRecordItem item = go.GetComponent<MyFightRecordItem>( );
    item.SetRecord(fr);
    return item;
  }


}
