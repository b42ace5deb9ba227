/*
 * Plays sound se124 four times, 0.2 s apart, and then destroys its own object. Play opens the
 * "Dlg/Play4Times104" dialog through DlgUtil and starts the coroutine on it, so the sequence lasts
 * about 0.6 s.
 */
using UnityEngine;
using System.Collections;

public class Play4Times104 : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void StartPlay()
	{
		StartCoroutine (Play104 ());
	}

	IEnumerator Play104()
	{
		ResMgr.PlaySnd ("se124");
		yield return new WaitForSeconds (0.2f);
		ResMgr.PlaySnd ("se124");
		yield return new WaitForSeconds (0.2f);
		ResMgr.PlaySnd ("se124");
		yield return new WaitForSeconds (0.2f);
		ResMgr.PlaySnd ("se124");

		// Destroying the object also closes the dialog that Play opened.
		Destroy (gameObject);
	}

	public static void Play() {
		GameObject go = DlgUtil.ShowDlg ("Dlg/Play4Times104", true);
		go.GetComponent<Play4Times104> ().StartPlay ();
	}
}
