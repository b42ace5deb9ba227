/*
 * Shows a single button, hidden at start, that asks MainRoleCtrl.cs to cast skill 148. Other code
 * toggles it through the static instance's EnableBtnDark.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class UIMapDark : MonitorBase
{
	private void Start()
	{
		UIMapDark.cs = this;
		this.btnDark.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnDark)));
		this.EnableBtnDark(false);
	}

	public void EnableBtnDark(bool bEnable)
	{
		this.btnDark.gameObject.SetActive(bEnable);
	}

	private void OnBtnDark()
	{
		MainRoleCtrl.cs.WantCastSkill(148);
	}

	public UIButton btnDark;
	public static UIMapDark cs = null;
}
