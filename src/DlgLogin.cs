/*
 * Runs the login dialog. Start wires the buttons, prefills the saved credentials and starts two
 * server requests, one for the notice text and one for news. Each request posts device and version
 * fields together with a UTC timestamp and a sign value hashed from a fixed prefix, some of the
 * fields and the script name, so each script gets its own signature. Login, quick login and
 * register destroy the dialog and hand off to GameStart or DlgReg. The TextureLogo object is
 * hidden while the dialog exists and shown again in OnDestroy.
 */
using System.Collections;
using DaldeDor;
using UnityEngine;

public class DlgLogin : MonoBehaviour
{
    public UIButton btnLogin;
    public UIButton btnReg;
    public UIInput inputName;
    public UIInput inputPass;
    public UILabel labAcc;
    public UILabel labPwd;
    public UIButton btnSelPt;
    public UIButton btnQuickLogin;
    public UIButton btnWxLogin;
    public UIButton btnForgetPassword;
    public UIButton btnNews;
    public UILabel labNotice;

    /// <summary>
    /// Found by name in Start. When no such object exists it stays null, and both hiding and
    /// restoring are skipped.
    /// </summary>
    private GameObject goLogo;
    private void Start()
    {
        goLogo = GameObject.Find("TextureLogo");
        if (goLogo != null)
            goLogo.SetActive(false);
        inputName.onSubmit.Add(new EventDelegate(OnInputName));
        inputPass.onSubmit.Add(new EventDelegate(OnBtnLogin));
        // The click sound is turned off only for the login and register buttons.
        btnLogin.playSndOnClick = false;
        btnLogin.onClick.Add(new EventDelegate(OnBtnLogin));
        btnReg.playSndOnClick = false;
        btnReg.onClick.Add(new EventDelegate(OnBtnReg));
        btnSelPt.onClick.Add(new EventDelegate(OnBtnSelPt));
        btnQuickLogin.onClick.Add(new EventDelegate(OnBtnQuickLogin));
        btnWxLogin.onClick.Add(new EventDelegate(OnBtnWxLogin));
        btnForgetPassword.onClick.Add(new EventDelegate(OnBtnForgetPassword));
        btnNews.onClick.Add(new EventDelegate(OnBtnNews));
        // Both input fields are filled only when a saved account exists.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("acc")))
        {
            inputName.value = PlayerPrefs.GetString("acc");
            inputPass.value = PlayerPrefs.GetString("pwd");
        }
        ResMgr.cs.PlayMusicLoop();
        DlgBusy.Hide();
        labNotice.text = string.Empty;
        StartCoroutine(LoadDlgLoginTitle());
        StartCoroutine(LoadNews());
    }

    private void OnBtnNews()
    {
        StartCoroutine(LoadNews());
    }

    private void OnBtnForgetPassword()
    {
        // Password reset goes through DlgPasswordReset, with GameStart.cs.ResetPassword as the
        // callback.
        DlgPasswordReset.Show("密码", GameStart.cs.ResetPassword);
    }

    private IEnumerator ForgetPassword()
    {
        WWWForm form = new WWWForm();
        form.AddField("ver", ResMgr.ver_game);
        form.AddField("dev", SystemInfo.deviceUniqueIdentifier);
        form.AddField("os", SystemInfo.operatingSystem);
        form.AddField("devm", SystemInfo.deviceModel);

        // The same timestamp string is posted as dt and also hashed into sign, so the two always
        // match.
        var dt = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        form.AddField("dt", dt);
        // The signed text here includes the game version, where the title and news requests
        // include the platform field.
        form.AddField("sign", Cryption.getMd5Hash("YOUR_SIGN_SALT" + dt + ResMgr.ver_game + SystemInfo.deviceUniqueIdentifier + "forget_password.php"));
        
        var url = GameStart.baseUrl + "/forget_password.php";
        var w = new WWW(url, form);
        if (Application.isEditor)
            Debug.Log(url);
        yield return w;

        if (!string.IsNullOrEmpty(w.error))
        {
            if (Application.isEditor)
                Debug.Log(w.error);
        }
        else
        {
            DlgMsg.Show(w.text, 10.0f, null);
        }
    }

    void OnDestroy()
    {
        if (goLogo != null)
            goLogo.SetActive(true);
    }

    private IEnumerator LoadDlgLoginTitle()
    {
        WWWForm form = new WWWForm();
        form.AddField("ver", ResMgr.ver_game);
        form.AddField("dev", SystemInfo.deviceUniqueIdentifier);
        form.AddField("os", ResMgr.cs.os);
        form.AddField("devm", SystemInfo.deviceModel);
        form.AddField("pt", GameStart.pt);

        var dt = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        form.AddField("dt", dt);
        form.AddField("sign", Cryption.getMd5Hash("YOUR_SIGN_SALT" + dt + GameStart.pt + SystemInfo.deviceUniqueIdentifier + "load_dlglogin_title.php"));
        
        var url = GameStart.baseUrl + "/load_dlglogin_title.php";
        var w = new WWW(url, form);
        if (Application.isEditor)
            Debug.Log(url);
        yield return w;

        // On failure, GameStart switches to another base URL, waits one frame and starts a fresh
        // copy of this coroutine, so the request repeats until one succeeds.
        if (!string.IsNullOrEmpty(w.error))
        {
            if (Application.isEditor)
                Debug.Log(w.error);
            GameStart.ChangeBaseUrl();
            yield return null;
            StartCoroutine(LoadDlgLoginTitle());
        }
        else
        {
            if (Application.isEditor)
                Debug.Log(w.text);
            try
            {
                labNotice.text = w.text;
            }
            catch (System.Exception e)
            {
                if (Application.isEditor)
                    Debug.Log(e.Message);
            }
        }
    }

    private IEnumerator LoadNews()
    {
        WWWForm form = new WWWForm();
        form.AddField("ver", ResMgr.ver_game);
        form.AddField("dev", SystemInfo.deviceUniqueIdentifier);
        form.AddField("os", ResMgr.cs.os);
        form.AddField("devm", SystemInfo.deviceModel);
        form.AddField("pt", GameStart.pt);

        var dt = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        form.AddField("dt", dt);
        form.AddField("sign", Cryption.getMd5Hash("YOUR_SIGN_SALT" + dt + GameStart.pt + SystemInfo.deviceUniqueIdentifier + "load_news.php"));
        
        var url = GameStart.baseUrl + "/load_news.php";
        var w = new WWW(url, form);
        if (Application.isEditor)
            Debug.Log(url);
        yield return w;

        // A failed news request is retried once on the same URL. A successful retry shows the text
        // for 20 seconds, while a first-try success shows it for 10 seconds and only if it is not
        // empty.
        if (!string.IsNullOrEmpty(w.error))
        {
            if (Application.isEditor)
                Debug.Log(w.error);
            w = new WWW(url, form);
            if (Application.isEditor)
                Debug.Log(url);
            yield return w;
            if (string.IsNullOrEmpty(w.error))
            {
                GameStart.news = w.text;
                DlgMsg.Show(w.text, 20.0f, null);
                if (Application.isEditor)
                    Debug.LogWarning(w.text);
            }
            else
            {
                if (Application.isEditor)
                    Debug.LogError("LoadNews fail.");
                if (Application.isEditor)
                    Debug.LogError(w.error);
            }
        }
        else
        {
            if (Application.isEditor)
                Debug.Log("news=" + w.text);
            GameStart.news = w.text;
            if (!string.IsNullOrEmpty(GameStart.news))
                DlgMsg.Show(w.text, 10.0f, null);
        }
    }

    private void OnBtnSelPt()
    {
        // Platform selection opens only in the editor, or when the account field equals the fixed
        // name compared in lower case.
        if (Application.isEditor || inputName.value.ToLower() == "wantalpha")
        {
            DlgSelectPlatform.Show();
        }
    }

    private IEnumerator WantSelPlatform()
    {
        WWWForm form = new WWWForm();
        form.AddField("acc", inputName.value);
        // The password is hashed together with the lower-cased account, and that hash also goes
        // into the sign.
        var pwdStr = Cryption.getMd5Hash(inputName.value.ToLower() + inputPass.value);
        form.AddField("pwd", pwdStr);
        form.AddField("ver", ResMgr.ver_game);
        form.AddField("dev", SystemInfo.deviceUniqueIdentifier);
        form.AddField("os", SystemInfo.operatingSystem);
        form.AddField("devm", SystemInfo.deviceModel);
        form.AddField("sign", Cryption.getMd5Hash("YOUR_SIGN_SALT" + inputName.value + pwdStr + SystemInfo.deviceUniqueIdentifier + "want_sel_platform.php"));

        // Makes up to three attempts and stops at the first reply without an error. The platform
        // dialog opens only when the reply text equals the literal compared below.
        for (int i = 0; i < 3; ++i)
        {
            var url = GameStart.baseUrl + "/want_sel_platform.php";
            var w = new WWW(url, form);
            if (Application.isEditor)
                Debug.Log(url);
            yield return w;
            if (!string.IsNullOrEmpty(w.error))
            {
                if (Application.isEditor)
                    Debug.Log(w.error);
            }
            else
            {
                if (Application.isEditor)
                    Debug.Log(w.text);
                try
                {
                    if (w.text == "PokePlus")
                    {
                        DlgSelectPlatform.Show();
                    }
                }
                catch (System.Exception e)
                {
                    if (Application.isEditor)
                        Debug.Log(e.Message);
                }
                break;
            }
        }
        // Runs after the loop whether or not any attempt succeeded.
        WorldProxy.ResetAuction();
    }

    private void OnInputName()
    {
    }

    private void OnBtnWxLogin()
    {
        WeChatComponent.cs.WeChatLogin("state", OnWxLoginReturn);
    }

    private void OnWxLoginReturn(WeChatUserData userData)
    {
        Debug.Log("userData.openid =" + userData.openid);
    }

    private void OnBtnQuickLogin()
    {
        // The account is the device id without hyphens, in lower case, so "AB12-CD34-EF56" becomes
        // "ab12cd34ef56". The password is the first six characters of that string plus a fixed
        // suffix.
        string idStr = SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).ToLower();
        inputName.value = idStr;
        inputPass.value = idStr.Substring(0, 6) + "0527";
        DoLogin();
    }

    private void OnBtnLogin()
    {
        DoLogin();
    }
    
    private void DoLogin()
    {
        // Both values are trimmed and must be at least four characters long: "abc" is rejected
        // with a five-second message, while "abcd" passes.
        var acc = inputName.value.Trim();
        if (acc.Length <= 3)
        {
            DlgMsg.Show(StrInfo.GetFormatVal("账号错误！"), 5.0f, null);
            return;
        }
        var pwd = inputPass.value.Trim();
        if (pwd.Length <= 3)
        {
            DlgMsg.Show(StrInfo.GetFormatVal("密码错误！"), 5.0f, null);
            return;
        }
        // The dialog is destroyed before the hand-off, and GameStart.cs.Login receives the trimmed
        // values rather than the raw inputs.
        Destroy(gameObject);
        GameStart.cs.Login(acc, pwd);
    }

    private void OnBtnReg()
    {
        Destroy(gameObject);
        DlgReg.Show();
    }

    private void Update()
    {
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgLogin");
    }
}
