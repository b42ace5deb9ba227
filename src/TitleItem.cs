/*
 * One title in a list, drawn grey when the player does not have it and white otherwise. On tap it
 * passes its TitleInfo to the callback given to Create.
 */
using UnityEngine;

public class TitleItem : MonoBehaviour {
	public UISprite sprTitle;
	public UILabel labTitle;

	public delegate void TitleTapCallback( DaldeDor.TitleInfo info);
	TitleTapCallback callback;
	DaldeDor.TitleInfo myInfo;
	// Use this for initialization
	void Start () {
		this.gameObject.GetComponent<UIButton>().onClick.Add( new EventDelegate(this.OnBtnTap));
	}
	void SetTitle( DaldeDor.TitleInfo info){
		this.myInfo = info;
		labTitle.text = myInfo.GetName();
		DaldeDor.Title cTitle = DaldeDor.WorldProxy.instance.mainRole.titleMgr.FindById( myInfo.id);
		// 没激活称号的话就显示为灰色
		if( cTitle == null){
			this.sprTitle.color = Color.gray;
		} else {
			this.sprTitle.color = Color.white;
		}
	}
	void OnBtnTap(){
		// 通知上级页面点击了这个称号
		this.callback.Invoke(myInfo); 
	}
	// Update is called once per frame
	void Update () {
	}
	static public TitleItem Create( Transform tParent, DaldeDor.TitleInfo info, TitleTapCallback callback){
		GameObject go = Instantiate( Resources.Load("Dlg/prefab/TitleItem")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		// The new item is already counted as a child, so the first sits at y 320 and each next one
		// 90 lower; the third gets 320 - 180 = 140.
		go.transform.localPosition = new Vector3( 0, 320 - 90 * (tParent.childCount-1), 0);
		TitleItem ti = go.GetComponent<TitleItem>();
		ti.SetTitle( info);
		// OnBtnTap invokes the callback without a null check, so it has to be set here before the
		// item can be tapped.
		ti.callback = callback;
		return ti;
	}
}
