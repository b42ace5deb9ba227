/*
 * Lets the player pick one of two payment channels for a purchase. Either button sends the
 * purchase id, platform and game version to the server; only the message name differs.
 */
using UnityEngine;
using DaldeDor;
using LitJson;
using ICSharpCode.SharpZipLib.Zip;

public class DlgIapPayMode : MonoBehaviour
{
	public UIButton btnClose;
	public UILabel labName;
	public UILabel labDesc;
	public UIButton btnWePay;
	public UIButton btnAliPay;

	int iapId;

	void Start () {
		btnClose.onClick.Add (new EventDelegate (delegate() {
			Destroy(gameObject);
		}));
		btnWePay.onClick.Add (new EventDelegate (this.OnBtnWePay));
		btnAliPay.onClick.Add (new EventDelegate (this.OnBtnAliPay));
	}

	void OnBtnWePay()
	{
		JsonData jsonData = new JsonData ();
		jsonData ["iap"] = iapId;
		jsonData ["os"] = ResMgr.cs.os;
		jsonData ["ver"] = ResMgr.ver_game;
		WorldProxy.instance.SendDataToServer ("OnWxPay", jsonData);
	}

	void OnBtnAliPay()
	{
		JsonData jsonData = new JsonData ();
		jsonData ["iap"] = iapId;
		jsonData ["os"] = ResMgr.cs.os;
		jsonData ["ver"] = ResMgr.ver_game;
		WorldProxy.instance.SendDataToServer ("OnAliPay", jsonData);
	}

	void Update () {
	}

	public static void Show(IapInfo iapInfo)
	{
		Show (iapInfo.id, iapInfo.GetName (), iapInfo.GetDesc ());
	}

	/// <summary>
	/// Label texts and the purchase id are set on the dialog right after it is created.
	/// </summary>
	public static void Show(int iapId, string iapName, string iapDesc)
	{
		DlgIapPayMode dlg = DlgUtil.ShowDlg ("Dlg/DlgIapPayMode", true).GetComponent<DlgIapPayMode> ();
		dlg.labName.text = iapName;
		dlg.labDesc.text = iapDesc;
		dlg.iapId = iapId;
	}
}
