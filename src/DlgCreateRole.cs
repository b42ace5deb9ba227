/*
 * Runs role creation as a chain of callbacks: an opening talk, then sex choice, then look and name
 * choice, then an InitRole request to the server. The InitRoleRes reply either plays the closing
 * talk and reports InitRoleOK, or shows the server's error and reopens look choice with the same
 * visual data.
 */
using DaldeDor;
using UnityEngine;
using LitJson;

public class DlgCreateRole : MonitorBase {

	public static DlgCreateRole cs = null;

	RoleVisualData	visual = new RoleVisualData();

	// Use this for initialization
	void Start () {
		// cs holds the live instance, and OnDestroy clears it only if it still points here.
		cs = this;

		MonitorEvent( "InitRoleRes" );

		DlgCreateRoleTalk.Show( 0, OnTalk1Done );

		ResMgr.cs.PlayMusic( "bgm601" );

		GameObject goLogo = GameObject.Find( "logo" );
		goLogo.SetActive( false );
	}

	public override void OnDestroy() {
		if( cs == this ) {
			cs = null;
		}
		base.OnDestroy();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static void Show() {
		DlgUtil.ShowDlg( "Dlg/DlgCreateRole", true );
	}

	void OnTalk1Done() {
		DlgCreateRole_SelSex.Show( OnSexSel );
	}

	void OnSexSel( int sex ) {
		visual.sex = sex;

		DlgCreateRole_SelLook.Show( visual, OnLookSet );
	}

	void OnLookSet( string name ) {
		// SelLook passes null when its back button is pressed, so the flow returns to sex choice.
		if( name == null ) {
			DlgCreateRole_SelSex.Show( OnSexSel );
		}
		else {

			visual.bubble = 3080000;
			visual.tag = 3070000;

			JsonData js = new JsonData();
			js[ "name" ] = name;
			js[ "visual" ] = visual.ToJsonData();
			WorldProxy.instance.SendDataToServer( "InitRole", js );
		}
	}

	void OnInitRoleRes( WorldEvent oneEvent ) {

		int res = oneEvent.GetJsonInt( "res" );
		if( res == 0 ) {
			DlgCreateRoleTalk.Show( 1, OnInitOK );
		}
		else {
			DlgMsg.Show( oneEvent.GetJsonStr( "error" ), 5, null );
			DlgCreateRole_SelLook.Show( visual, OnLookSet );
		}
		
	}

	void OnInitOK() {
		WorldProxy.instance.SendDataToServer( "InitRoleOK", "n", 0 );

		// The destroy is delayed by 0.6 seconds after the final message is sent.
		Object.Destroy( this.gameObject, 0.6f );
	}
}
