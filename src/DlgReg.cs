/*
 * Registration form that checks the account, password, confirmation and optional invite code, then
 * closes and hands them to GameStart.cs.Register. The last submitted values are kept in static
 * fields, so a new instance of the form starts filled with them. Start hides the TextureLogo
 * object while the form is open and OnDestroy shows it again. Cancel closes the form and opens the
 * login dialog.
 */
using System;
using UnityEngine;
using DaldeDor;

public class DlgReg : MonoBehaviour
{
    public UIButton btnReg;
    public UIButton btnCancel;
    public UIInput inputName;
    public UIInput inputPass;
    public UIInput inputPass2;
    public UIInput inputActiveCode;
    public UIInput inputPhoneNumber;
    public UIButton btnPhoneInfo;
    public UIButton btnActiveCodeInfo;
    public UIToggle togAcceptLicense;
    public UIButton btnLicense;

    /// <summary>
    /// Static so the values outlive the destroyed dialog; they are written only once every check in
    /// OnBtnReg has passed.
    /// </summary>
    static String lastAcc = String.Empty;
    static String lastPwd = String.Empty;
    static String lastPhone = String.Empty;
    static String lastCode = String.Empty;

    GameObject goLogo;

    // Use this for initialization
    void Start()
    {
        btnCancel.onClick.Add(new EventDelegate(OnBtnLogin));
        btnReg.onClick.Add(new EventDelegate(OnBtnReg));
        btnPhoneInfo.onClick.Add(new EventDelegate(OnBtnPhoneInfo));
        btnActiveCodeInfo.onClick.Add(new EventDelegate(OnBtnActiveCodeInfo));
        btnLicense.onClick.Add(new EventDelegate(OnBtnLicense));
        togAcceptLicense.onChange.Add(new EventDelegate(OnTogAccept));

        //标志图标只有加载登录界面时才显示
        goLogo = GameObject.Find("TextureLogo");
        // The logo object may be absent from the scene, so both hiding it here and restoring it in
        // OnDestroy check for null.
        if (goLogo != null)
            goLogo.SetActive(false);

        inputName.value = lastAcc;
        inputPass.value = lastPwd;
        inputPass2.value = lastPwd;
        inputPhoneNumber.value = lastPhone;
        inputActiveCode.value = lastCode;
    }

    void OnBtnLicense()
    {
        DlgLicense.Show(OnLicenseAccept);
    }

    void OnLicenseAccept(int accept)
    {
        // Any positive value ticks the acceptance toggle; zero or a negative value clears it.
        togAcceptLicense.value = accept > 0;
    }


    void OnTogAccept()
    {
    }

    void OnDestroy()
    {
        if (goLogo != null)
            goLogo.SetActive(true);
    }


    void OnBtnPhoneInfo()
    {
        // 手机号码信息
        DlgMsg.Show(StrInfo.GetFormatVal("PhoneDesc"), 3f);
    }

    void OnBtnActiveCodeInfo()
    {
        // 邀请码信息
        DlgMsg.Show(StrInfo.GetFormatVal("邀请码说明"), 5f);
    }

    void OnBtnLogin()
    {
        Destroy(gameObject);
        DlgLogin.Show();
    }

    void OnBtnReg()
    {

        if (togAcceptLicense.value == false)
        {
            // Registration is blocked until the acceptance toggle is on, whether it was set by
            // hand or by OnLicenseAccept.
            DlgMsg.Show("请仔细阅读并同意用户协议", 3);
            return;
        }

        String acc = inputName.value.Trim();
		// Emoji are stripped after trimming, so the length checks below count the filtered text.
		acc = StrInfo.FilterEmoji(acc);
        String pwd = inputPass.value.Trim();
		pwd = StrInfo.FilterEmoji(pwd);

        // Lengths of 3 or less are rejected: "abc" fails, "abcd" passes.
        if (acc.Length <= 3)
        {
            DlgMsg.Show(StrInfo.GetFormatVal("账号太短！至少4个字符。"), 10);
            return;
        }



        if (pwd.Length <= 3)
        {
            DlgMsg.Show(StrInfo.GetFormatVal("密码太短！至少4个字符。"), 10);
            return;
        }

        // The confirmation is only trimmed, not emoji-filtered, so it is compared against the
        // filtered password.
        if (pwd != inputPass2.value.Trim())
        {
            DlgMsg.Show(StrInfo.GetFormatVal("两次输入的密码不一致！"), 10);
            return;
        }

        // The code is optional and upper-cased before the check; an empty code skips validation
        // but still goes through ActiveCode2Int below.
        String code = inputActiveCode.value.Trim().ToUpper();
        if (code.Length > 0 && Cryption.ValidActiveCode(code) == false)
        {
            DlgMsg.Show(StrInfo.GetFormatVal("邀请码错误！"), 10);
            return;
        }

        lastAcc = acc;
        lastPwd = pwd;
        // The phone number is stored and sent untrimmed, unlike the other fields.
        lastPhone = inputPhoneNumber.value;
        lastCode = code;

        // The form is destroyed before Register is called; the static fields carry the values into
        // the next instance.
        Destroy(gameObject);
        GameStart.cs.Register(acc, pwd, Cryption.ActiveCode2Int(code).ToString(), inputPhoneNumber.value);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgReg");
    }
}
