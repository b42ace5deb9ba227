/*
 * One entry in the list of toplists, with a title and an optional background texture downloaded
 * through ResMgr.
 */
using UnityEngine;

public class Toplists_item : MonoBehaviour {
	public UILabel labTitle;
	public UITexture texBg;
	public string myToplist = string.Empty;
	// Use this for initialization
	void Start () {
	}
	// Update is called once per frame
	void Update () {
	}
	public void SetData( string toplistName, string title, string bgFile){
		myToplist = toplistName;
		labTitle.text = title;
		// An empty or null file name keeps the prefab's texture.
		if( !string.IsNullOrEmpty(bgFile)){
			this.StartCoroutine( ResMgr.cs.SetDownloadTexture( this.texBg, bgFile));
		}
	}
	public static Toplists_item Create( Transform tParent, string toplistName, string title, string bgFile){
		GameObject go = Instantiate( Resources.Load( "dlg/prefab/toplists_item"), tParent) as GameObject;
		go.transform.localScale = Vector3.one;
		// Items stack 214 units apart. Because the new item is already counted as a child, the
		// first lands at -214.
		go.transform.localPosition = new Vector3( 0,  0 + tParent.childCount * -214);
		Toplists_item item = go.GetComponent<Toplists_item>();
		item.SetData( toplistName, title, bgFile);
		return item;
	}
}
