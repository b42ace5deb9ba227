/*
 * Shows dialogue lines one at a time, and each close tap moves to the next line. After the last
 * line the dialog destroys itself and then calls the callback given to Show, which is how the
 * caller learns the talk has ended. A what of 0 picks the opening script, and any other value
 * picks the closing one.
 */
using UnityEngine;
using DaldeDor;
using System;
using System.Collections.Generic;

public class DlgCreateRoleTalk : MonoBehaviour {

	public UIButton		btnClose;
	public UILabel		labContent;

	DelegateNoParam callback;

	float	lifeTime;

	int curSection;
	List<string>	talkSections = new List<string>();

	// Use this for initialization
	void Start () {
	
		btnClose.onClick.Add( new EventDelegate( OnBtnClose ) );
	}

	void OnBtnClose() {

		// Init sets curSection to 0, so with the three closing lines the third tap ends the talk.
		// The callback must not be null.
		curSection++;
		if( curSection >= talkSections.Count ) {
			Destroy( this.gameObject );

			callback();
		}
		else {
			labContent.text = talkSections[ curSection ];
		}

	}

	void Init( int what, DelegateNoParam callbackFunc ) {

		callback = callbackFunc;

		if( what == 0 ) {	// 开始
			talkSections.Add( StrInfo.GetFormatVal( "你好！\n很高兴见到你！" ) );
			talkSections.Add( StrInfo.GetFormatVal( "欢迎来到精灵世界！" ) );
			talkSections.Add( StrInfo.GetFormatVal( "我叫大木。" ) );
			talkSections.Add( StrInfo.GetFormatVal( "大家都叫我\n\"精灵博士\"。" ) );
			talkSections.Add( StrInfo.GetFormatVal( "这个世界……" ) );
			talkSections.Add( StrInfo.GetFormatVal( "到处都栖息一种\n被称为精灵的生物。" ) );
			talkSections.Add( StrInfo.GetFormatVal( "对一些人来说，精灵是宠物。\n有些人则用它们来进行对战。" ) );
			talkSections.Add( StrInfo.GetFormatVal( "而我……" ) );
			talkSections.Add( StrInfo.GetFormatVal( "则作为一个精灵专家\n对它们进行研究。" ) );
			talkSections.Add( StrInfo.GetFormatVal( "不过，首先，\n告诉我一些关于你的事情吧！" ) );
		}

		else {		// 开始游戏

			talkSections.Add( StrInfo.GetFormatVal( "好…\n一个属于你的精灵传说就要开始了！" ) );
			talkSections.Add( StrInfo.GetFormatVal( "一个与精灵一起，充满\n梦想和冒险的世界在等待着你！" ) );
			talkSections.Add( StrInfo.GetFormatVal( "现在就开始吧！" ) );

		}

		curSection = 0;
		// The first line is shown at once, so the first tap shows the second line.
		labContent.text = talkSections[ curSection ];
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Init fills the script and shows the first line as soon as the dialog is created.
	/// </summary>
	public static void Show( int what, DelegateNoParam callback ) {
		GameObject go = DlgUtil.ShowDlg( "Dlg/DlgCreateRoleTalk" );
		DlgCreateRoleTalk talk = go.GetComponent<DlgCreateRoleTalk>();
		talk.Init( what, callback );
	}
}
