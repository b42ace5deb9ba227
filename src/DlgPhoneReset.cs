/*
 * Collects an account, which is prefilled and locked, a new value, and a phone number. OnBtnMod
 * trims each input and filters out emoji, requires the new value to be exactly 11 characters and
 * the phone field to be non-empty, then closes and calls the callback with 0. Cancel closes and
 * calls it with 1 and null strings.
 */
using UnityEngine;
using DaldeDor;

public class DlgPhoneReset : MonoBehaviour {

    public delegate void ResetPasswordCallback(int resp, string acc, string newPassword, string pn);
    ResetPasswordCallback callback;

    public UIButton btnOK;

    public UIButton btnCancel;

    public UIInput account;

    public UIInput newPassword;

    public UIInput phoneNumber;

    /// <summary>
    /// Label text that Show supplies, placed in front of the length error message.
    /// </summary>
    string codeName = string.Empty;

    // Use this for initialization
    void Start () {
        btnCancel.onClick.Add(new EventDelegate(this.OnCancel));
        btnOK.onClick.Add(new EventDelegate(this.OnBtnMod));

        account.value = UserBaseInfo.instance.account;
        account.enabled = false;
    }

    

    // Update is called once per frame
    void Update () {
	
	}

    
    void OnBtnMod()
    {
        string acc = account.value.Trim();
        string newpass = newPassword.value.Trim();

        acc = StrInfo.FilterEmoji(acc);
        newpass = StrInfo.FilterEmoji(newpass);

        // Checked after trimming and emoji filtering. For example, 10 characters are rejected with
        // a message and the dialog stays open.
        if (newpass.Length != 11)
        {
            DlgMsg.Show(StrInfo.GetFormatVal(codeName + "必须是11位的"), 10);
            return;
        }

        if (string.IsNullOrEmpty(phoneNumber.value))
        {
            DlgMsg.Show(StrInfo.GetFormatVal("必须提供注册是预留的手机号"), 3);

            return;
        }



        GameObject.Destroy(gameObject);
        // The phone number is passed as typed, without trimming or filtering.
        callback(0, acc, newpass, phoneNumber.value);
    }

    public static void Show(string codeName, ResetPasswordCallback callback)
    {
        GameObject obj = DlgUtil.ShowDlg("Dlg/DlgPhoneReset", true);

        DlgPhoneReset script = obj.GetComponent<DlgPhoneReset>();
        script.codeName = codeName;
        script.callback = callback;
    }

    void OnCancel()
    {
        GameObject.Destroy(gameObject);
        if (callback != null)
        {
            callback(1, null, null, null);
        }
    }
}
