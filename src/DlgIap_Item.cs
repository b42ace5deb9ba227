/*
 * One tile in the purchase list: it shows a purchase's name, amount and icon, and passes taps back
 * to the owning DlgIap.
 */
using UnityEngine;
using DaldeDor;

public class DlgIap_Item : MonoBehaviour {
	public UILabel labRmb;
	public UILabel labD;
	public UISprite sprIcon;

	IapInfo myInfo;
	DlgIap dlgParent;

	void Start () {
		gameObject.GetComponent<UIButton> ().onClick.Add (new EventDelegate (this.OnTap));
	}

	void OnTap() {
		dlgParent.OnTapItem (myInfo);
	}

	void Update () {
	}

	public void SetIapItem(DlgIap dlg, IapInfo info)
	{
		dlgParent = dlg;
		myInfo = info;
		labRmb.text = info.GetName ();
		labD.text = info.d.ToString () + StrInfo.GetVal ("点券");
		// The icon sprite name is made from a fixed prefix plus the purchase id.
		sprIcon.spriteName = "sponsor_money" + info.id.ToString ();
		sprIcon.MakePixelPerfect ();
	}
}
