/*
 * Starts an Alipay payment through an Android Java activity and passes the result string back to a
 * delegate the caller supplies. Start caches the Java activity and this object's name. AliPay
 * stores the delegate and calls into Java. AliPayCallback receives the result string.
 */
using UnityEngine;
using LitJson;
using DaldeDor;
using System.Runtime.InteropServices;

public class AliPayComponent : MonoBehaviour
{
	private AndroidJavaClass javaClass;
	private AndroidJavaObject javaActivity;
	public static AliPayComponent cs;
	AliPayResultCallback aliPayCallBack;

	[DllImport("__Internal")]
	private static extern void alipay_iospay(string str);

	public delegate void AliPayResultCallback(string result);
	
	string aliSDKCallObjName = "WorldHost";
	string javaClassStr  = "plus.poke.alisdk.AliSDKActivity";
	string javaActiveStr = "currentActivity";
	void Start ()
	{
		// The static cs points at the instance that started most recently.
		cs = this;
		aliSDKCallObjName = this.gameObject.name;
		
		javaClass = new AndroidJavaClass(javaClassStr);
		javaActivity = javaClass.GetStatic<AndroidJavaObject>(javaActiveStr);
	}
	public void AliPay(string OrderInfo, AliPayResultCallback callback = null)
	{
        // This replaces any earlier delegate, so only the latest payment's callback is invoked.
        aliPayCallBack = callback;
		object[] obj = new object[3]{OrderInfo, aliSDKCallObjName,"AliPayCallback"};
		javaActivity.Call("AliPay",obj);
	}
	public void AliPayCallback(string result)
	{
		// Only an exact match with the success text counts as success. Any other string is logged
		// as a failure, and the raw string is forwarded either way.
		if (result == "支付成功"){
			Debug.Log("支付宝支付成功");
		}else{
			Debug.Log("支付宝支付失败");
		}
        if( aliPayCallBack != null )
        {
            aliPayCallBack(result);
        }
	}
}
