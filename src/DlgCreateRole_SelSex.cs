/*
 * Asks the player to pick a sex with toggles. The OK button appears only after a choice, and OK
 * passes the chosen index to the callback set by Show and then destroys the dialog.
 */
using UnityEngine;
using DaldeDor;
using System;

public class DlgCreateRole_SelSex : MonoBehaviour {

	public UIToggle[]	togSex;
	public UILabel		labTitle;
	public UIButton		btnOK;

	public UITexture[]		texParts;

	DelegateIntParam callback;

	int selSex = -1;

	// Use this for initialization
	void Start () {

		labTitle.text = StrInfo.GetFormatVal( "现在告诉我，\n你是男孩？还是女孩？" );

		for( int i=0; i<togSex.Length; i++ ) {
			// Each toggle's name holds its index, which OnSexChange reads back as the sex value.
			togSex[ i ].name = i.ToString();
			togSex[ i ].onChange.Add( new EventDelegate( OnSexChange ) );
		}

		btnOK.onClick.Add( new EventDelegate( OnBtnOK ) );
		btnOK.gameObject.SetActive( false );
	}

	void OnSexChange() {
		// onChange also fires for a toggle turning off, so only the toggle turning on is handled.
		if( UIToggle.current.value ) {
			selSex = System.Convert.ToInt32( UIToggle.current.name );

			btnOK.gameObject.SetActive( true );

			for( int i=0; i<texParts.Length; i++ ) {
				// texParts come in groups of five, so i / 5 is 0 for 0 to 4 and 1 for 5 to 9. The
				// group that matches selSex is shown white and the other gray.
				texParts[ i ].color = selSex == i / 5 ? Color.white : Color.gray;
			}
		}

	}

	void OnBtnOK() {
		callback( selSex );
		Destroy( this.gameObject );
	}

	// Update is called once per frame
	void Update () {
	
	}

	public static void Show( DelegateIntParam callback ) {
		GameObject go = DlgUtil.ShowDlg( "Dlg/DlgCreateRole_SelSex" );
		DlgCreateRole_SelSex sel = go.GetComponent<DlgCreateRole_SelSex>();
		sel.callback = callback;
	}

}
