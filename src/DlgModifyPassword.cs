/*
 * Dialog for changing a password-like code. The codeName given to Show builds the localized labels
 * and messages. OK validates the input and passes result 0 with the old value, new value and phone
 * number to the callback; Cancel passes 1 with nulls.
 */
using UnityEngine;
using System;
using DaldeDor;

public class DlgModifyPassword : MonoBehaviour
{
    public UIButton btnMod;
    public UIButton btnCancel;
    public UIInput oldPassword;
    public UIInput newPassword;
    public UIInput newPassword2;

    public UILabel labTitle;
    public UILabel labOldPwd;
    public UILabel labNewPwd;
    public UILabel labNewPwd2;
    public UIInput phoneNumber;

    public delegate void ModifyPasswordCallback(int resp, string oldPassword, string newPassword, string pn);
    private ModifyPasswordCallback callback;

    string codeName = string.Empty;

    void Start()
    {
        btnCancel.onClick.Add(new EventDelegate(OnCancel));
        btnMod.onClick.Add(new EventDelegate(OnBtnMod));
        labTitle.text = StrInfo.GetVal("修改" + codeName);
        labOldPwd.text = StrInfo.GetVal("原" + codeName);
        labNewPwd.text = StrInfo.GetVal("新" + codeName);
        labNewPwd2.text = StrInfo.GetVal("重复" + codeName);
        // When codeName equals the localized 安全码 string, the old-value field is hidden.
        if (codeName == StrInfo.GetVal("安全码"))
        {
            oldPassword.gameObject.SetActive(false);
        }
    }

    void OnBtnMod()
    {
        string oldPwd = oldPassword.value.Trim();
        string newPwd = newPassword.value.Trim();
        oldPwd = StrInfo.FilterEmoji(oldPwd);
        newPwd = StrInfo.FilterEmoji(newPwd);
        // Checked after trimming and emoji filtering, so at least 4 characters must remain. For
        // example, "abc" is rejected.
        if(newPwd.Length <= 3)
        {
            DlgMsg.Show(StrInfo.GetFormatVal(codeName + "太短！至少4个字符。"), 10f);
            return;
        }
        if (newPwd != newPassword2.value.Trim())
        {
            DlgMsg.Show(StrInfo.GetFormatVal("两次输入的不一致！"), 10f);
            return;
        }
        if (string.IsNullOrEmpty(phoneNumber.value))
        {
            DlgMsg.Show(StrInfo.GetFormatVal("必须提供注册时预留的手机号"), 3f);
            return;
        }
        // Unity destroys the object at the end of the frame, so the field values can still be read
        // when the callback runs right after.
        Destroy(gameObject);
        callback(0, oldPwd, newPwd, phoneNumber.value);
    }

    void OnCancel()
    {
        Destroy(gameObject);
        if (callback != null)
        {
            callback(1, null, null, null);
        }
    }

    void Update()
    {
    }

    public static void Show(string codeName, ModifyPasswordCallback callback)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgModifyPassword", true);
        DlgModifyPassword dmp = go.GetComponent<DlgModifyPassword>();
        dmp.codeName = codeName;
        dmp.callback = callback;
    }
}
