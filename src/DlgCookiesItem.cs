/*
 * Builds one cookie entry for a list: the item prefab is created under a parent, and a packed key
 * drives both a pet icon and a frame sprite picked by the cookie's colour. The static SetCookie
 * does the shared drawing, so other code with its own widgets can reuse it. The instance overload
 * also keeps the cookie info, which a tap later uses to show a tip naming the pet.
 */
using UnityEngine;

public class DlgCookiesItem : MonoBehaviour {
	
	public UISprite sprTieZhi;
	public UISprite sprFrame;
	public UILabel	labCnt;
	public UILabel	labName;

	DaldeDor.CookieInfo	myInfo;

	static string[] color2Frame = new string[] { "whit", "yellow", "purple", "rainbow" }; 

	void Start() {
		GetComponent<UIButton>().onClick.Add( new EventDelegate( OnTap ) );

	}

	/// <summary>
	/// The key packs two values. id = key / 100 and idex = key % 100, so 2503 gives id 25 and idex
	/// 3. A count of zero or less clears the label instead of showing "x0".
	/// </summary>
	public static void SetCookie( int key, int cnt, UISprite sprTieZhi, UISprite sprFrame, UILabel labCnt ) {

		int id = key / 100;
		int idex = key % 100;

		if( cnt > 0 ) {
			labCnt.text = "x" + cnt;
		}
		else {
			labCnt.text = string.Empty;
		}

		if( Application.isEditor )
			Debug.Log( "id=" + id + ",idex=" + idex );
		sprTieZhi.GetComponent<PetBigIcon>().SetPet( id, idex );

		DaldeDor.CookieInfo info = DaldeDor.CookieInfo.GetInfo( id, idex );
		// info.color indexes color2Frame, so it must be 0 to 3.
		sprFrame.spriteName = color2Frame[ info.color ] + "_frame";

	}

	void OnTap() {
		DlgTips.Show( myInfo.GetName(), DaldeDor.StrInfo.Format( "可用来给{0}喂食，清除其努力值", DaldeDor.PetInfo.GetPetName( myInfo.id ) ) );
	}

	public void SetCookie( int key, int cnt ) {
		SetCookie( key, cnt, sprTieZhi, sprFrame, labCnt );

		// myInfo is set only here, so OnTap needs this overload to have run first.
		myInfo = DaldeDor.CookieInfo.GetInfoByKey( key );

		labName.text = DaldeDor.PetInfo.GetPetName( key );

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static GameObject Create( Transform tParent, int id, int cnt ) {
		GameObject go = Instantiate( Resources.Load( "Dlg/Prefab/CookieItem" ) ) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;

		DlgCookiesItem item = go.GetComponent<DlgCookiesItem>();
		item.SetCookie( id, cnt );

		return go;
	}

}
