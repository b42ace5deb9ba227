/*
 * Plays a donate flow through the server's messages up to AliPay and reads the client's console
 * output to see the pay result. Console.Out is swapped for a StringWriter while the test runs and
 * put back in finally, even when an assertion fails.
 */
using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	// The server's donate list and pay-mode dialog: AliPay answers not paid and the client grants nothing;
	// the older list's rows take taps.
	public class PaymentTests
	{
		[Fact]
		public void AliPayIsNotPaidAndGrantsNothing()
		{
			// Keeps the real console writer so finally can restore it.
			TextWriter console = Console.Out;
			var log = new StringWriter();
			try
			{
				using (var program = new TestProgram())
				{
					program.EnterMap("donor1");
					// Redirecting only after entering the map keeps earlier output out of the log.
					Console.SetOut(log);
					program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgDonate\",\"table\":\"{\\\"pool\\\":[{\\\"id\\\":1,\\\"name\\\":[\\\"60 coupons\\\"],\\\"desc\\\":[\\\"Small pack\\\"],"
						+ "\\\"d\\\":60,\\\"d2\\\":0,\\\"d3\\\":0,\\\"rmb\\\":6,\\\"idx\\\":1,\\\"v\\\":[1,1,1]}]}\"}");
					program.WaitFor("DonateItem(Clone)/btn");
					int count = program.Server.Received.Count;
					program.Run("tap Dlg/DlgDonate/list/DonateItem(Clone)/btn");
					program.WaitForPacket("OnTapIap", count);
					program.Server.Send("{\"proto\":\"StartIap\",\"iap\":1}");
					program.WaitFor("button Dlg/DlgIapPayMode/btnAliPay");
					program.Run("tap Dlg/DlgIapPayMode/btnAliPay");
					program.WaitForPacket("OnAliPay", count);
					count = program.Server.Received.Count;
					program.Server.Send("{\"proto\":\"AliPrepay\",\"order\":\"order-1\"}");
					// The AliPay result reaches only the console, so this polls the log up to 100
					// times at 0.05 each.
					for (int i = 0; i < 100 && !log.ToString().Contains("OnAliPayEnd"); i++)
					{
						program.Commands.Wait(0.05);
					}
					Assert.Contains("OnAliPayEnd 支付失败", log.ToString());
					program.Commands.Wait(0.5);
					// Every packet sent after AliPrepay is checked for any name containing "Pay".
					for (int i = count; i < program.Server.Received.Count; i++)
					{
						Assert.DoesNotContain("Pay", program.Server.Received[i]);
					}

					program.Run("tap Dlg/DlgIapPayMode/btnClose", "tap Dlg/DlgDonate/btnBack");
					program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgIap\"}");
					program.WaitFor("DlgIap_item(Clone)/labRmb: 60 coupons");
					program.Run("tap Dlg/DlgIap/listIap/DlgIap_item(Clone)");
					// A tapped row in the older list is only written to the log.
					Assert.Contains("Tap 60 coupons", log.ToString());
				}
			}
			finally
			{
				// Runs on every exit so later tests write to the real console.
				Console.SetOut(console);
			}
		}
	}
}
