/*
 * Taps the WeChat login button and sends a prepay message from the server, capturing console
 * output to check the logged sign-in and payment result.
 */
using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	public class WeChatTests
	{
		// The SDK stand-in: a sign-in gives no account, a payment is not made (state -1).
		[Fact]
		public void LoginButtonGetsNoAccountAndPaymentIsNotPaid()
		{
			// The console writer is saved so the finally block restores it even if an assertion
			// throws.
			TextWriter console = Console.Out;
			var log = new StringWriter();
			try
			{
				using (var program = new TestProgram())
				{
					Console.SetOut(log);
					program.WaitFor("Dlg/DlgLogin/btnWxLogin");
					program.Run("tap Dlg/DlgLogin/btnWxLogin");
					Assert.Contains("userData.openid =" + Environment.NewLine, log.ToString());

					program.EnterGame("payer1");
					program.Server.Send("{\"proto\":\"WxPrepay\",\"appid\":\"a\",\"partnerid\":\"p\",\"prepayid\":\"1\",\"noncestr\":\"n\",\"timestamp\":\"0\",\"sign\":\"s\"}");
					// Polls up to 100 times with 0.05 waits, about 5 seconds, before asserting.
					for (int i = 0; i < 100 && !log.ToString().Contains("OnWxPayEnd"); i++)
					{
						program.Commands.Wait(0.05);
					}
					Assert.Contains("OnWxPayEnd -1", log.ToString());
				}
			}
			finally
			{
				Console.SetOut(console);
			}
		}
	}
}
