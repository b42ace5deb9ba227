/*
 * Lets the player pick hair style, hair colour, body and clothes for the chosen sex, and enter a
 * name. Start filters the ClothInfo and ColorInfo tables into four candidate lists. Four pairs of
 * left and right buttons step an index through each list and wrap at the ends. After every change
 * RefreshParts writes the chosen ids into visual and loads a preview sprite for each part. OK
 * checks the name and passes it to the callback; back passes null. Show must set visual and
 * callback before Start runs, because Start reads visual.sex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DaldeDor;

public class DlgCreateRole_SelLook : MonoBehaviour {

	public delegate void SelLookCallback( string name );

	public UILabel	labTitle;
	public UIInput	inputName;
	public UILabel[]	labPartName;
	public UIButton[]	btnLeft;
	public UIButton[]	btnRight;
	public UIButton		btnOK;
	public UIButton		btnBack;
	public SpriteRenderer[]		sprPart;
	
	/// <summary>
	/// All four indices start at 0, so the first entry of each list is the default. Each list must
	/// be non-empty or RefreshParts fails on its first index.
	/// </summary>
	int	curHairIdx;
	int	curHairColorIdx;
	int curBodyIdx;
	int curClothIdx;

	/// <summary>
	/// visual.sex indexes this array: 0 matches ClothInfo rows whose sex is "女", and 1 matches "男".
	/// </summary>
	string[]	sexName = new string[] { "女", "男" };
	RoleVisualData	visual;
	SelLookCallback callback;

	List<ClothInfo>	hairType = new List<ClothInfo>();
	List<ColorInfo>	hairColor = new List<ColorInfo>();
	List<ClothInfo>	body = new List<ClothInfo>();
	List<ClothInfo>	cloth = new List<ClothInfo>();
	
	// Use this for initialization
	void Start () {

		btnBack.onClick.Add( new EventDelegate( OnBtnBack ) );
		btnOK.onClick.Add( new EventDelegate( OnBtnOK ) );

		labTitle.text = StrInfo.GetFormatVal( "那么，\n你的名字和穿着打扮是？" );

		foreach( ClothInfo one in InfoMgr<ClothInfo>.table.Values ) {
			if( one.sex == sexName[ visual.sex ] && one.init > 0 ) {
				// Only rows for this sex with init > 0 are kept. Part 4 goes to hair, 1 to body
				// and 2 to clothes.
				if( one.part == 4 ) {
					hairType.Add( one );
				}
				else if( one.part == 1 ) {
					body.Add( one );
				}
				else if( one.part == 2 ) {
					cloth.Add( one );
				}
			}
		}

		foreach( ColorInfo one in InfoMgr<ColorInfo>.table.Values ) {
			if( one.hair_init > 0 ) {
				hairColor.Add( one );
			}
		}

		StartCoroutine( RefreshParts() );

		for( int i=0; i<btnLeft.Length; i++ ) {

			// The button's name is set to its index, so the shared handlers can read
			// UIButton.current.name to know which list to step: 0 hair, 1 hair colour, 2 body, 3
			// clothes.
			btnLeft[ i ].name = i.ToString();
			btnLeft[ i ].onClick.Add( new EventDelegate( OnBtnLeft ) );

			btnRight[ i ].name = i.ToString();
			btnRight[ i ].onClick.Add( new EventDelegate( OnBtnRight ) );

		}

		// In the editor the name field is prefilled with the role serial.
		if( Application.isEditor ) {
			inputName.value = WorldProxy.instance.mainRoleSerial.ToString();
		}
	}

	void OnBtnBack() {
		Destroy( this.gameObject );
		callback( null );
	}

	void OnBtnLeft() {
		int idx = System.Convert.ToInt32( UIButton.current.name );
		if( idx == 0 ) {
			curHairIdx--;
			// Wraps backwards: with 3 hair styles, pressing left at 0 moves to 2.
			if( curHairIdx < 0 ) {
				curHairIdx = hairType.Count - 1;
			}
		}
		else if( idx == 1 ) {
			curHairColorIdx--;
			if( curHairColorIdx < 0 ) {
				curHairColorIdx = hairColor.Count - 1;
			}
		}
		else if( idx == 2 ) {
			curBodyIdx--;
			if( curBodyIdx < 0 ) {
				curBodyIdx = body.Count - 1;
			}
		}
		else if( idx == 3 ) {
			curClothIdx--;
			if( curClothIdx < 0 ) {
				curClothIdx = cloth.Count - 1;
			}
		}

		StartCoroutine( RefreshParts() );
	}

	void OnBtnRight() {
		int idx = System.Convert.ToInt32( UIButton.current.name );
		if( idx == 0 ) {
			curHairIdx++;
			// Wraps forwards: with 3 hair styles, pressing right at 2 moves to 0.
			if( curHairIdx >= hairType.Count ) {
				curHairIdx = 0;
			}
		}
		else if( idx == 1 ) {
			curHairColorIdx++;
			if( curHairColorIdx >= hairColor.Count ) {
				curHairColorIdx = 0;
			}
		}
		else if( idx == 2 ) {
			curBodyIdx++;
			if( curBodyIdx >= body.Count ) {
				curBodyIdx = 0;
			}
		}
		else if( idx == 3 ) {
			curClothIdx++;
			if( curClothIdx >= cloth.Count ) {
				curClothIdx = 0;
			}
		}

		StartCoroutine( RefreshParts() );
	}

	/// <summary>
	/// The ids are written into visual before any sprite loads, so the choice is recorded even
	/// while loading yields. Sprites load one after another: body, then clothes, then hair. The
	/// hair sprite is then tinted by the colour's r, g and b divided by 255 to get the 0 to 1
	/// range.
	/// </summary>
	IEnumerator RefreshParts() {
		labPartName[ 0 ].text = hairType[ curHairIdx ].GetName();
		labPartName[ 1 ].text = hairColor[ curHairColorIdx ].GetName();
		labPartName[ 2 ].text = body[ curBodyIdx ].GetName();
		labPartName[ 3 ].text = cloth[ curClothIdx ].GetName();

		visual.body = body[ curBodyIdx ].id;
		visual.cloth = cloth[ curClothIdx ].id;
		visual.hair = hairType[ curHairIdx ].id;
		visual.hair_color = hairColor[ curHairColorIdx ].id;

		yield return StartCoroutine( SetPartSprite( sprPart[ 0 ], body[ curBodyIdx ].res ) );
		yield return StartCoroutine( SetPartSprite( sprPart[ 1 ], cloth[ curClothIdx ].res ) );
		yield return StartCoroutine( SetPartSprite( sprPart[ 2 ], hairType[ curHairIdx ].res ) );
		sprPart[ 2 ].color = new Color( hairColor[ curHairColorIdx ].r / 255.0f, hairColor[ curHairColorIdx ].g / 255.0f, hairColor[ curHairColorIdx ].b / 255.0f );

	}

	/// <summary>
	/// The bundle name is "role_texture/" + res + "_walk1", and it is prepared first if ResMgr says
	/// it needs it. The sprite is cleared before the check, so a missing bundle leaves the part
	/// empty. Only a bundle with 16 sprites is used, and then frame 9 is shown.
	/// </summary>
	IEnumerator SetPartSprite( SpriteRenderer part, string res ) {
		string abName = "role_texture/" + res + "_walk1";
		
		if( ResMgr.cs.AssetBundleNeedPrepare( abName ) ) {
			yield return StartCoroutine( ResMgr.cs.PrepareAssetBundle( abName ) );
		}
		
		AssetBundle ab = ResMgr.cs.LoadAssetBundle( abName );
		part.sprite = null;
		if( ab != null ) {
			Sprite[] roleSprs = ab.LoadAllAssets<Sprite>();
			if( roleSprs == null || roleSprs.Length == 0 || roleSprs.Length != 16 ) {
				Debug.Log( "Invalid res. " + res );
				part.sprite = null;
			}
			else {
				part.sprite = roleSprs[ 9 ];
			}
		}
	}

	/// <summary>
	/// The name is trimmed and emoji are stripped. If stripping changed it, the cleaned text is put
	/// back and the player must press OK again. After that the name needs at least 2 characters and
	/// none of the listed symbols.
	/// </summary>
	void OnBtnOK() {
		string name = inputName.value.Trim();
		string newName = StrInfo.FilterEmoji( name );
		if( newName != name ) {
			inputName.value = newName;
			DlgMsg.Show( "不支持Emoji", 5, null );
			return;
		}

		if( newName.Length < 2 ) {
			DlgMsg.Show( "名字太短", 5, null );
			return;
		}
		// check symbols
		string[] cantShow = new string[] { "~", "`", "!", "@", "#", "$", "%", "^", "&", "*", "(", ")", "-", "_", "+", "=", "|", "\\", ":", ";", "\"", "'", ",", "<", ">", ".", "?", "/" };
		foreach( string one in cantShow ) {
			if( newName.Contains( one ) ) {
				DlgMsg.Show( "名字中不能包含符号！", 5, null );
				return;
			}
		}

		// This calls the callback before destroying itself, while back destroys first and then
		// calls.
		callback( newName );
		Object.Destroy( this.gameObject );
	}


	void Update () {
	
	}

	public static void Show( RoleVisualData visual, SelLookCallback callback ) {
		GameObject go = DlgUtil.ShowDlg( "Dlg/DlgCreateRole_SelLook" );
		DlgCreateRole_SelLook dlg = go.GetComponent<DlgCreateRole_SelLook>();
		dlg.visual = visual;
		dlg.callback = callback;
	}
}
