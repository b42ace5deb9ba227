/*
 * Opens the main menu dialog when this object's button is tapped.
 */
using UnityEngine;

public class UIMainBall : MonoBehaviour {
	// Use this for initialization
	void OnBtnMainBall(){
		DlgMainMenu.Show();
	}
	void Start () {
		GetComponent<UIButton>().onClick.Add( new EventDelegate(this.OnBtnMainBall));
	}

}
