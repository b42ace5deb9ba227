using UnityEngine;

/// <summary>
/// A name in the thank-you list.
/// </summary>
public class ThankPlayerItem : MonoBehaviour {
	public UILabel labName;
	// Use this for initialization
	void Start () {
	}
	// Update is called once per frame
	void Update () {
	}
	public static void Create( Transform tParent, string playerName){
		GameObject go = Instantiate( Resources.Load( "Dlg/Prefab/ThankPlayerItem")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		// 从380开始
		go.transform.localPosition = new Vector3( 0, 380 - tParent.childCount * 40);
		go.GetComponent<ThankPlayerItem>().labName.text = playerName;
	}
}
