/*
 * Holds references to an option row's title, value and description labels and its left and right
 * buttons, assigned in the editor.
 */
using UnityEngine;

public class DlgSetting_Opt : MonoBehaviour {

	public UILabel labTitle;
	public UILabel labOpt;
	public UIButton btnLeft;
	public UIButton btnRight;
	public UILabel labDesc;

	void Start () {
	
	}
	

	void Update () {
	
	}


	public void SetOpt(int optId) {

	}
}
