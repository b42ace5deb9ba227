/*
 * A popup that lists text lines from JSON and closes on OK or when its timer runs out.
 */
using UnityEngine;
using DaldeDor;
using LitJson;
using System;
using System.Linq;

public class DlgItemGroup : MonoBehaviour
{
	public UILabel labTitle;
	public UIButton btnOK;
	public UIScrollView list;
	/// <summary>
	/// Counted down in unscaled seconds; 9999 unless InitDlg gets a duration.
	/// </summary>
	float lifeTime = 9999f;

	void Start()
	{
		btnOK.onClick.Add(new EventDelegate(this.OnBtnOK));
	}

	void OnBtnOK() {
		Destroy(this.gameObject);
	}

	void Update()
	{
		lifeTime -= Time.unscaledDeltaTime;
		if (lifeTime <= 0) {
			OnBtnOK();
		}
	}

	void InitDlg (JsonData json)
	{
		labTitle.text = (string)json["title"];
		GameObject item = Resources.Load("dlg/prefab/itemboxcontent") as GameObject;
		for (int i = 0; i < json["items"].Count; ++i) {
			GameObject itemObj = GameObject.Instantiate(item, list.transform);
			// childCount already includes the new row, so rows sit at -60, -120 and so on when the
			// list starts empty.
			itemObj.transform.localPosition = new Vector3(0, -list.transform.childCount * 60);
			itemObj.GetComponentInChildren<UILabel>().text = (string)json["items"][i];
		}
		list.ResetPosition();
		if (json.Keys.Contains("duration"))
			lifeTime = (int)json["duration"];
	}
}
