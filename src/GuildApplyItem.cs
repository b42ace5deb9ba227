/*
 * Shows one guild join application from a JSON object with the keys name, dt and badge. A tap
 * sends that same JSON object back to the server as TapGuildApplyRole.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class GuildApplyItem : MonoBehaviour
{
	public UILabel labName;
	public UILabel labDt;
	public UILabel labCupCnt;
	public UISprite sprBadge;
	
	public JsonData myJson;
	
	// Use this for initialization
	void Start ()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

	void OnTap()
	{
		WorldProxy.instance.SendDataToServer("TapGuildApplyRole", myJson);
	}
	
	public void SetData(JsonData json)
	{
		myJson = json;
		labName.text = (string)json["name"];
		// dt is read as an int timestamp and shown to the minute.
		labDt.text = StrInfo.Format("申请时间:{0}", Timer.ToDateTime((int)json["dt"]).ToString("yyyy-MM-dd HH:mm"));
		labCupCnt.text = StrInfo.Format("{0} 徽章", ((int)json["badge"]).ToString());
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
