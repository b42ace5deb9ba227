/*
 * Password reset dialog that checks the account, the new password typed twice and a phone number,
 * then hands them to a callback set by Show. OK reports code 0 with the values and Cancel reports
 * code 1 with nulls; both close the dialog first. A separate forget-account button, rate-limited
 * by timestamp, posts device details and a signature to a server page. It then either shows the
 * returned message or opens the returned URL.
 */
using System.Collections;
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgPasswordReset : MonoBehaviour
{
  ResetPasswordCallback callback;

  public UIButton btnOK;
  public UIButton btnCancel;
  public UIInput account;
  public UIInput newPassword;
  public UIInput newPassword2;
  public UIInput phoneNumber;

  public UIButton btnForgetAcc;

  /// <summary>
  /// Timestamp of the last accepted forget-account tap, compared against Timer.TimestampNow.
  /// </summary>
  private int lastTapFogetAcc;

  /// <summary>
  /// Set by Show and put in front of the too-short message.
  /// </summary>
  private string codeName = string.Empty;

  private void Start()
  {
    this.btnCancel.onClick.Add(new EventDelegate(this.OnCancel));
    this.btnOK.onClick.Add(new EventDelegate(this.OnBtnMod));

    this.btnForgetAcc.onClick.Add(new EventDelegate(this.OnBtnForgetAcc));
  }

  private void OnBtnForgetAcc()
  {
    // A tap counts only when more than 1 has passed on Timer.TimestampNow since the last accepted
    // tap; ignored taps do not reset the timestamp.
    if ((Timer.TimestampNow() - this.lastTapFogetAcc) > 1)
    {
      StartCoroutine(this.ForgetAcc());
      this.lastTapFogetAcc = Timer.TimestampNow();
    }
  }

  private IEnumerator ForgetAcc()
  {
    WWWForm form = new WWWForm();
    form.AddField("ver", ResMgr.ver_game);
    form.AddField("dev", SystemInfo.deviceUniqueIdentifier);
    form.AddField("os", SystemInfo.operatingSystem);
    form.AddField("devm", SystemInfo.deviceModel);
    // The UTC time is sent as "dt" and is also part of the signature, so both use the same string.
    string dt = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
    form.AddField("dt", dt);
    // The signature is the MD5 of a fixed prefix, the time, the game version, the device id and
    // the page name, in that order.
    form.AddField("sign", Cryption.getMd5Hash("SIGN_SALT_PLACEHOLDER" + dt + ResMgr.ver_game + SystemInfo.deviceUniqueIdentifier + "forget_acc.php"));
    string url = GameStart.baseUrl + "/forget_acc.php";
    WWW w = new WWW(url, form);
    if (Application.isEditor)
    {
      Debug.Log(url);
    }
    // On a network error the coroutine stops without telling the user; the error is logged only in
    // the editor.
    yield return w;
    if (!string.IsNullOrEmpty(w.error))
    {
      if (Application.isEditor)
      {
        Debug.Log(w.error);
      }
      yield break;
    }
    try
    {
      // Bad JSON, a missing key or a wrong value type lands in the catch below and shows the
      // exception text for 10 seconds.
      JsonData jd = JsonMapper.ToObject(w.text);
      string resp = (string)jd["res"];
      if (resp == "ShowMsg")
      {
        // The message stays up for 3 unless the reply gives "sec"; a reply with any other "res"
        // value does nothing.
        int t = 3;
        if (jd.Keys.Contains("sec"))
        {
          t = (int)jd["sec"];
        }
        DlgMsg.Show((string)jd["msg"], t, null);
      }
      else if (resp == "OpenUrl")
      {
        GameStart.cs.OpenWebSite((string)jd["url"]);
      }
    }
    catch (System.Exception ex)
    {
      DlgMsg.Show(ex.Message, 10.0f, null);
    }
  }

  private void Update()
  {

  }

  private void OnBtnMod()
  {
    // Account and passwords are trimmed and stripped of emoji before checking; the phone number is
    // checked and passed as typed.
    string pn = this.account.value.Trim();
    string pw = this.newPassword.value.Trim();

    pn = StrInfo.FilterEmoji(pn);
    pw = StrInfo.FilterEmoji(pw);

    // The password needs at least 4 characters after filtering; "abc" is refused.
    if (pw.Length <= 3)
    {
      DlgMsg.Show(StrInfo.GetFormatVal(this.codeName + "太短！至少4个字符。"), 10, null);
      return;
    }
    string pw2 = this.newPassword2.value.Trim();
    if (pw != pw2)
    {
      DlgMsg.Show(StrInfo.GetFormatVal("两次输入的不一致！"), 10, null);
      return;
    }
    if (string.IsNullOrEmpty(this.phoneNumber.value))
    {
      DlgMsg.Show(StrInfo.GetFormatVal("必须提供注册是预留的手机号"), 3, null);
      return;
    }
    // The dialog is destroyed before the callback runs, with code 0.
    Destroy(this.gameObject);
    callback(0, pn, pw, phoneNumber.value);
  }

  public static void Show(string codeName, ResetPasswordCallback callback)
  {
    GameObject go = DlgUtil.ShowDlg("Dlg/DlgPasswordReset", true);
    DlgPasswordReset cs = go.GetComponent<DlgPasswordReset>();
    cs.codeName = codeName;
    cs.callback = callback;
  }

  private void OnCancel()
  {
    Destroy(this.gameObject);
    if (this.callback != null)
    {
      this.callback(1, null, null, null);
    }
  }

  /// <summary>
  /// resp is 0 for confirm, 1 for cancel; on cancel the other arguments are null.
  /// </summary>
  public delegate void ResetPasswordCallback(int resp, string acc, string newPassword, string pn);
}
