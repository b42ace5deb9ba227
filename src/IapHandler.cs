/*
 * Routes payment events to platform payment components. Start subscribes to three events; an Ali
 * prepay order string goes to AliPayComponent, WeChat prepay fields go to WeChatComponent, and
 * StartIap opens the pay-mode dialog. Completion callbacks only log their results.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class IapHandler : MonitorBase {
		public static IapHandler cs = null;

		// Use this for initialization
		void Start () {
				// The static handle stays null until Start runs.
				IapHandler.cs = this;

				MonitorEvent("WxPrepay");
				MonitorEvent("AliPrepay");
				MonitorEvent("StartIap");
		}

		void OnAliPrepay(WorldEvent onEvent) {
				string order = onEvent.GetJsonStr("order");
				Debug.Log ("AliPayOrder:" + order);
			  AliPayComponent.cs.AliPay (order, OnAliPayEnd);
		}

		void OnAliPayEnd(string res) {
				Debug.Log ("OnAliPayEnd " + res);
		}

		void OnWxPrepay(WorldEvent oneEvent) {
				JsonData jsonData = oneEvent.json;
				Debug.Log ("OnWxPrepay " + jsonData.ToJson());
				// The six fields are cast to string, so each must arrive as a JSON string.
				WeChatComponent.cs.WeChatPay((string)jsonData["appid"], (string)jsonData["partnerid"], (string)jsonData["prepayid"],
				                             (string)jsonData["noncestr"], (string)jsonData["timestamp"], (string)jsonData["sign"], OnWxPayEnd);
		}

		void OnWxPayEnd(int state) {
				Debug.Log ("OnWxPayEnd " + state);
		}

		// Update is called once per frame
		void Update () {
		
		}

		// 启动支付方式选择框
		void OnStartIap(WorldEvent oneEvent) {
				IapInfo iapInfo = IapInfo.GetInfo(oneEvent.GetJsonInt("iap"));
				// With no stored IapInfo for this id, the dialog is built from the name and
				// description carried in the event.
				if (iapInfo == null) {
						DlgIapPayMode.Show(oneEvent.GetJsonInt("iap"), oneEvent.GetJsonStr("iapName"), oneEvent.GetJsonStr("iapDesc"));
				} else {
						DlgIapPayMode.Show(iapInfo);
				}
		}
}
