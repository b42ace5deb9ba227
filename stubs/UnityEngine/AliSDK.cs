// Stand-in of the AliPay SDK's Java class plus.poke.alisdk.AliSDKActivity, to which the AndroidJavaObject
// stand-in hands its calls: the SDK is a payment service outside the project and is not rebuilt. A
// payment is not made; the answer goes back, as the SDK sends it, to the object and method the call names.
namespace UnityEngine
{
    internal static class AliSDKActivity
    {
        internal const string ClassName = "plus.poke.alisdk.AliSDKActivity";

        // AliPay(order, object name, method name)
        internal static void Call(string methodName, object[] args)
        {
            if (methodName != "AliPay" || args.Length < 3) return;
            GameObject go = GameObject.Find((string)args[1]);
            if (go != null) go.SendMessage((string)args[2], "支付失败", SendMessageOptions.DontRequireReceiver);
        }
    }
}
