/*
 * Shows a yes/no dialog for a purchase. Show places the prompt text and stores the callback. OK
 * destroys the dialog and then runs the callback, which still executes because Unity's Destroy is
 * deferred; Cancel only closes.
 */
using UnityEngine;
using DaldeDor;

public class DlgClothShop_Confirm : MonoBehaviour
{
	public UILabel	labPrice;
	public UIButton	btnOK;
	public UIButton	btnCancel;
    public UISprite sprCurrency;

	OnConfirmBuy	callback;

	void Start () {
		btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
		btnOK.onClick.Add(new EventDelegate(OnBtnOK));
	}

    void OnBtnCancel() {
        Destroy(gameObject);
	}
	
	void OnBtnOK() {
        Destroy(gameObject);
		callback();
	}

	void Update() {
	}

    /// <summary>
    /// A negative value hides the currency sprite; otherwise the sprite is named "currency"
    /// followed by the number, so 2 gives "currency2".
    /// </summary>
    public void SetCurrencyIcon(int currencyIcon) {
        if (currencyIcon < 0) {
            sprCurrency.gameObject.SetActive(false);
        }
        else {
            sprCurrency.spriteName = "currency" + currencyIcon;
        }
    }

    public static DlgClothShop_Confirm Show(string tips, OnConfirmBuy callback) {
        GameObject dlgObj = DlgUtil.ShowDlg("Dlg/DlgClothShop_Confirm");
        var dlg = dlgObj.GetComponent<DlgClothShop_Confirm>();
        dlg.callback = callback;
        dlg.labPrice.text = tips;
        return dlg;
    }

    public delegate void OnConfirmBuy();
}
