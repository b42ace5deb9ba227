/*
 * Displays one sticker in a box: pet icon, coloured frame and count. The static SetTieZhi does the
 * work on any given widgets, while the instance overload and Create pass it this component's own.
 */
using UnityEngine;

public class TieZhiInBox : MonoBehaviour {
	public UISprite sprTieZhi;
	public UISprite sprFrame;
	public UILabel labCnt;
	static string[] color2Frame = new string[]{ "whit", "yellow", "purple", "rainbow"};

	// Use this for initialization
	void Start () {
	}
	public static void SetTieZhi( int key, int cnt, UISprite sprTieZhi, UISprite sprFrame, UILabel labCnt){
		// key packs the species id and gender, so 1203 is species 12, gender 3.
		int spbId = key / 100;
		int gender = key % 100;
		sprTieZhi.GetComponent<PetBigIcon>().SetPet( spbId, gender);
		DaldeDor.CookieInfo cInfo = DaldeDor.CookieInfo.GetInfo( spbId, gender);
		// The colour from CookieInfo indexes color2Frame, so it must be 0 to 3.
		sprFrame.spriteName = color2Frame[cInfo.color] + "_frame";
		if( cnt > 0){
			labCnt.text = "x" + cnt.ToString();
		} else {
			labCnt.text = string.Empty;
		}
	}

	// 初始化，设置贴纸的类型ID和框框中的贴纸数量，
	// 当贴纸数量小于等于0的时候，不显示贴纸数量。
	public void SetTieZhi( int key, int cnt){
		SetTieZhi( key, cnt, sprTieZhi, sprFrame, labCnt);
	}

	// Update is called once per frame
	void Update () {
	}

	public static TieZhiInBox Create( Transform tParent, int id, int cnt){
		GameObject go = Instantiate( Resources.Load( "Dlg/Prefab/TieZhiInBox")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		TieZhiInBox tzInBox = go.GetComponent<TieZhiInBox>();
		tzInBox.SetTieZhi( id, cnt);

		return tzInBox;
	}
}
