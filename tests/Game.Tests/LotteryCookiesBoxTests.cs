/*
 * Pushes each server message and waits for the dialog it opens, then taps through it. All the
 * steps run in one session, so the cookies sent before the box award are still held when the
 * cookies dialog lists them.
 */
using Xunit;

namespace Game.Tests
{
	// The server's lottery (ShowUI DlgLottery, "max,sel,type"): the chosen numbers go out as
	// LotteryBuy. A box award (BoxAward) reveals its cookies one tap at a time, then lists them;
	// the cookies dialog (ShowUI DlgCookies) lists the role's cookies.
	public class LotteryCookiesBoxTests
	{
		[Fact]
		public void BuysATicketOpensABoxAndListsTheCookies()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("lucky1");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgLottery\",\"param\":\"12,3,1\"}");
				// Param 12,3,1 gives twelve numbered items, #0 to #11, so #11 shows 12.
				program.WaitFor("DlgLottery_item(Clone)#11/labNum: [f00000]12");
				// Items #10, #0 and #4 are the numbers 11, 1 and 5; the confirm lists them in
				// ascending order.
				program.Run("tap Dlg/DlgLottery/DlgLottery_item(Clone)#10", "tap Dlg/DlgLottery/DlgLottery_item(Clone)#0",
					"tap Dlg/DlgLottery/DlgLottery_item(Clone)#4", "tap Dlg/DlgLottery/btnOne");
				program.WaitFor("彩票号码是：1,5,11");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgConfirm/btnOK");
				Assert.Contains("\"code\":\"1,5,11\",\"cnt\":1", program.WaitForPacket("LotteryBuy", count));
				program.Run("tap Dlg/DlgLottery/btnBack");

				int me = program.Server.FindAccount("lucky1").Serial;
				program.Server.Send("{\"proto\":\"RoleCookie\",\"data\":{\"uid\":" + me + ",\"id\":100,\"dt\":2}}");
				program.Server.Send("{\"proto\":\"RoleCookie\",\"data\":{\"uid\":" + me + ",\"id\":300,\"dt\":1}}");
				// tz reads as id and count pairs: 100 once and 300 twice, so the red tip counts 2
				// and the second listed cookie shows x2.
				program.Server.Send("{\"proto\":\"BoxAward\",\"box\":1,\"bp\":10,\"tz\":[100,1,300,2]}");
				program.WaitFor("goRedTip/labCntInRedTip: 2");
				program.Run("tap Dlg/DlgBoxAward/btnBg");
				program.WaitFor("sprTieZhi/labTieZhiName: Leafkit");
				program.Run("tap Dlg/DlgBoxAward/btnBg", "tap Dlg/DlgBoxAward/btnBg");
				program.WaitFor("listItem/TieZhiInBox(Clone)#1/labCnt: x2");
				program.Run("tap Dlg/DlgBoxAward/btnBg");

				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgCookies\"}");
				string screen = program.WaitFor("CookieItem(Clone)#1/labName: Drizzlefin");
				// The count label shows 2 cookies held.
				Assert.Contains("Dlg/DlgCookies/labCnt: 2/", screen);
				Assert.DoesNotContain("DlgBoxAward", screen);
			}
		}
	}
}
