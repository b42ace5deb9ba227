/*
 * One tappable NPC talk option. SetOpt fills the label and icon and returns the label's natural
 * width, which the caller can use to choose a common width for SetWidth. A tap hands the option to
 * the stored handler.
 */
using UnityEngine;
using DaldeDor;

public delegate void DelegateOnTalkOptTap(TalkOption opt);

public class NpcTalkOpt : MonoBehaviour {

	public UILabel labOpt;
	public UIButton	btnOpt;
	public UISprite icon;

	DelegateOnTalkOptTap	onTapOption;

	TalkOption	myOpt = null;

	// 返回值：使用的谈话框宽度
	public int SetOpt( TalkOption opt, DelegateOnTalkOptTap onTapOpt)
	{
		myOpt = opt;
		labOpt.text = opt.label;
		labOpt.AssumeNaturalSize();
		icon.spriteName = opt.icon;
		onTapOption = onTapOpt;
		return labOpt.width;
	}

	public void SetWidth( int wid )
	{
		// Adds 60 of padding, capped at 360, so 200 gives 260 and 320 gives 360. The label is kept
		// 40 narrower than the sprite.
		int realWidth = Mathf.Min(wid+60,360);
		GetComponent<UISprite>().width = realWidth;
		labOpt.width = realWidth-40;
	}

	void Start()
	{
		btnOpt.onClick.Add(new EventDelegate(OnTap));
	}

	void OnTap()
	{
		if (onTapOption != null )
			onTapOption( myOpt );

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
