/*
 * Form for creating a custom activity. Each selector button opens DlgSelect with a list of
 * options, and its callback writes the choice into the one CustomActivityInfo. RefreshLabels then
 * redraws every field from that info. InitDlg either loads an existing info from JSON or fills in
 * defaults. Create checks the prize total and sends the info to the server. The static name arrays
 * are indexed by ruleType, publicType and awardType, so those fields must stay within the array
 * lengths.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgCustomActivityCreate : MonoBehaviour {

	public static string[] ruleTypeName = new string[] {
		"个体值总和最大",
		"个体值总和最小",
	};

	public static string[] modeName = new string[] {
		"公开",
		"私密",
	};

	public static string[] awardType = new string[] {
		"冠军独得",
		"奖励前3名",
		"奖励前5名",
		"奖励前10名",
	};

	public UILabel	labPet;
	public UIButton	btnSelPet;
	public UILabel	labRule;
	public UIButton	btnSelRule;
	public UILabel	labDt;
	public UIButton	btnSelDt;
	public UILabel	labDuration;
	public UIButton btnSelDuration;
	public UILabel	labMode;
	public UIButton	btnSelMode;
	public UILabel	labCode;

	public UILabel	labAwardMode;
	public UIButton	btnSelAward;
	public UIInput	inputAward;

	public UIButton	btnCreate;
	public UIButton	btnCancel;

	public UIButton	btnInfo;

	/// <summary>
	/// OnBtnSelDt builds its option list from dtInit, and OnDtSel adds the chosen index in hours to
	/// the same dtInit.
	/// </summary>
	System.DateTime dtInit;

	CustomActivityInfo	info = new CustomActivityInfo();

	// Use this for initialization
	void Start () {

		btnCancel.onClick.Add( new EventDelegate(  ()=> {
			Destroy( this.gameObject );
		} ) );

		btnCreate.onClick.Add( new EventDelegate( OnBtnCreate ) );

		btnSelPet.onClick.Add( new EventDelegate( OnBtnSelPet ) );
		btnSelRule.onClick.Add( new EventDelegate( OnBtnSelRule ) );
		btnSelDt.onClick.Add( new EventDelegate( OnBtnSelDt ) );
		btnSelDuration.onClick.Add( new EventDelegate( OnBtnSelDur ) );
		btnSelMode.onClick.Add( new EventDelegate( OnBtnSelMode ) );
		btnSelAward.onClick.Add( new EventDelegate( OnBtnSelAward ) );
		inputAward.onChange.Add( new EventDelegate( OnInputAward ) );

		btnInfo.onClick.Add( new EventDelegate( OnBtnInfo ) );

		RefreshLabels();
	}

	void OnBtnInfo() {

		WorldProxy.instance.SendDataToServer( "ViewCustomActivityCreateRule", "ActType", "PVECatch" );
	}

	/// <summary>
	/// Text that does not parse as an int leaves awardTotal unchanged.
	/// </summary>
	void OnInputAward() {
		int awd = 0;
		if( int.TryParse( inputAward.value, out awd ) ) {
			info.awardTotal = awd;
			Debug.Log( "award=" + info.awardTotal );
		}
	}

	void RefreshLabels() {

		labPet.text = string.Empty;
		if( info.petID > 0 ) {
			labPet.text = PetInfo.GetInfo( info.petID ).GetName();
		}

		labRule.text = ruleTypeName[ info.ruleType ];
		labMode.text = modeName[ info.publicType ];

		labAwardMode.text = awardType[ info.awardType ];
		inputAward.value = info.awardTotal.ToString();

		labDt.text = info.GetStartTime();
		// duration is in seconds, so 43200 / 3600 shows 12.
		labDuration.text = StrInfo.Format( "{0}小时", info.duration / 3600 );

		// The code row is shown only in private mode, publicType 1.
		labCode.transform.parent.gameObject.SetActive( info.publicType == 1 );
		labCode.text = info.code.ToString();
	}

	void OnBtnCreate() {

		// The total must be a positive multiple of 1000: 1000 and 3000 pass, while 500 and 1500
		// fail.
		if( info.awardTotal < 1000 || info.awardTotal % 1000 != 0 ) {
			DlgMsg.Show( "总奖金必须是1000的整数倍", 3, null );
			return;
		}

		WorldProxy.instance.SendDataToServer( "CustomActivityCreate", info.ToJsonData() );
		
		Destroy( this.gameObject );
	}

	void OnBtnSelPet() {
		// Options follow caPetList order, so the chosen index maps straight back to a pet in
		// OnPetSel.
		string[] opts = new string[ PetInfo.caPetList.Count ];
		for( int i=0; i<PetInfo.caPetList.Count; i++ ) {
			opts[ i ] = PetInfo.GetPetName( PetInfo.caPetList[ i ] );
		}

		DlgSelect.Show( "请选择捕捉目标", opts, OnPetSel );
	}

	void OnPetSel( int sel ) {
		info.petID = PetInfo.caPetList[ sel ];
		RefreshLabels();
	}

	void OnBtnSelDt() {
		// Subtracting the current minute and adding an hour gives the next whole hour, so 14:37
		// becomes 15:00. The 48 options then cover the next 48 hours.
		dtInit = System.DateTime.Now.AddMinutes( -System.DateTime.Now.Minute ).AddHours( 1 );
		
		string[] dts = new string[ 48 ];
		for( int i=0; i<dts.Length; i++ ) {
			System.DateTime dt = dtInit.AddHours( i );
			dts[ i ] = dt.ToString( "yyyy-MM-dd HH:mm" );
		}

		DlgSelect.Show( "请选择开始时间", dts, OnDtSel );
	}

	void OnDtSel( int sel ) {
		// Formatting to minutes and parsing back with Timer.Timestamp drops any leftover seconds.
		info.dt = Timer.Timestamp( dtInit.AddHours( sel ).ToString( "yyyy-MM-dd HH:mm" ) );
		RefreshLabels();
	}

	void OnBtnSelRule() {
		DlgSelect.Show( "请选择比赛规则", ruleTypeName, OnSelRule );
	}

	void OnSelRule( int sel ) {
		info.ruleType = sel;
		RefreshLabels();
	}

	/// <summary>
	/// Public mode offers 12 and 24 hours, and other modes also offer a third option of 1 hour.
	/// </summary>
	void OnBtnSelDur() {
		string[] dur = null;
		if( info.publicType == 0 ) {
			dur = new string[ 2 ];
			dur[ 0 ] = "12小时";
			dur[ 1 ] = "24小时";
		}
		else {
			dur = new string[ 3 ];
			dur[ 0 ] = "12小时";
			dur[ 1 ] = "24小时";
			dur[ 2 ] = "1小时";
		}
		
		DlgSelect.Show( "请选择比赛时长", dur, OnSelDur );
	}

	/// <summary>
	/// Choice 2 sets one hour only when publicType is 1; otherwise duration stays as it was.
	/// </summary>
	void OnSelDur( int sel ) {
		if( sel == 0 ) {
			info.duration = 12 * 3600;
		}
		else if( sel == 1 ) {
			info.duration = 24 * 3600;
		}
		else if( info.publicType == 1 ) {
			// private
			info.duration = 3600;
		}
		RefreshLabels();
	}

	void OnBtnSelMode() {
		DlgSelect.Show( "请选择比赛模式", modeName, OnModeSel );
	}

	/// <summary>
	/// Switching to public raises any duration under 12 hours to 12, so a 1-hour private activity
	/// becomes 43200 seconds. For modes 1 and 2, a tip is shown only when the lookup returns
	/// something other than its own key.
	/// </summary>
	void OnModeSel( int sel ) {
		info.publicType = sel;
		if( info.publicType == 0 ) {
			// public
			if( info.duration < 12 * 3600 ) {
				info.duration = 12 * 3600;
			}
		}
		else if( info.publicType == 1 ) {
			string tips1 = StrInfo.GetVal( "CustomActivityPrivateTips" );

			if( tips1 != "CustomActivityPrivateTips" ) {
				DlgMsg.Show( tips1, 20, null );
			}
		}
		else if( info.publicType == 2 ) {
			string tips1 = StrInfo.GetVal( "CustomActivityGuildTips" );
			
			if( tips1 != "CustomActivityGuildTips" ) {
				DlgMsg.Show( tips1, 20, null );
			}
		}
		
		RefreshLabels();
	}

	void OnBtnSelAward() {
		DlgSelect.Show( "请选择奖励模式", awardType, OnAwardModeSel );
	}

	void OnAwardModeSel( int sel ) {
		info.awardType = sel;
		RefreshLabels();
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// When json is null or has no "info", defaults are used: prize 1000, award mode 1, start at
	/// the next whole hour, 12 hours, public, a random pet, rule 0, the main role as owner, and a
	/// code from MyRandom.Rand(100000, 999999).
	/// </summary>
	void InitDlg( LitJson.JsonData json ) {

		if( json != null && json.Keys.Contains( "info" ) ) {
			info.FromJsonData( json[ "info" ] );
		}
		else {
			// create a new one
			info.guid = string.Empty;
			info.actName = string.Empty;
			info.awardTotal = 1000;
			info.awardType = 1;
			info.dt = Timer.Timestamp( System.DateTime.Now.AddMinutes( -System.DateTime.Now.Minute ).AddHours( 1 ).ToString( "yyyy-MM-dd HH:mm" ) );
			info.duration = 43200;
			info.publicType = 0;
			info.petID = PetInfo.caPetList[ MyRandom.Rand( PetInfo.caPetList.Count ) ];
			info.ruleType= 0;

			info.uid = WorldProxy.instance.mainRole.id.serial;
			info.name = WorldProxy.instance.mainRole.id.name;
			info.code = MyRandom.Rand( 100000,999999 );
		}

	}
}
