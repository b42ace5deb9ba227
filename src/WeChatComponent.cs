// The WeChat SDK side (sign-in and payment) is a stand-in here: the SDK is a service outside the
// project and is not rebuilt. A sign-in gives no account (empty openid); a payment answers not paid.
using UnityEngine;

public class WeChatUserData
{
	public string openid = string.Empty;
}

public class WeChatComponent : MonoBehaviour
{
	public static WeChatComponent cs;

	public delegate void WeChatLoginCallback(WeChatUserData userData);
	// state as the WeChat SDK gives it: 0 paid, -1 failed, -2 cancelled (IapHandler only logs it).
	public delegate void WeChatPayCallback(int state);

	void Start ()
	{
		cs = this;
	}
	public void WeChatLogin(string state, WeChatLoginCallback callback = null)
	{
		// SDK stand-in: nobody signs in. DlgLogin reads userData.openid, so the answer is not null.
		if( callback != null )
		{
			callback(new WeChatUserData());
		}
	}
	public void WeChatPay(string appid, string partnerid, string prepayid, string noncestr, string timestamp, string sign, WeChatPayCallback callback = null)
	{
		// SDK stand-in: the payment is not made.
		if( callback != null )
		{
			callback(-1);
		}
	}
}
