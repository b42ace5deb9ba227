/*
 * Checks the bag count against ItemData from the server, then buys from an NPC shop opened by
 * ShowShop, where the count dialog is bounded by the money held. OpenShop sets the money first and
 * then opens the shop, so the shop shows that amount.
 */
using Xunit;

namespace Game.Tests
{
	// The bag's count of an item follows the server's ItemData down to nothing. The server's
	// ShowShop opens the NPC shop; a row tapped twice asks how many, and the confirmed count goes
	// to the server as Buy. The count stops before the money runs out.
	public class ItemsAndShopTests
	{
		[Fact]
		public void TheLastBerryUsedUpLeavesACountOfNone()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("berryuser1");
				// MenuButton(2) opens the item bag.
				program.MenuButton(2);
				program.WaitFor("Dlg/DlgItems/column3");
				program.Run("tap Dlg/DlgItems/column3");
				program.WaitFor("labItemName: Red Berry");
				program.WaitFor("labHaveCnt: 1");
				int me = program.Server.FindAccount("berryuser1").Serial;
				// A count of 0 for the berry's id empties it.
				program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + me + ",\"id\":223002,\"dt\":0,\"cnt\":0}}");
				Assert.DoesNotContain("Red Berry", program.WaitFor("labHaveCnt: 0"));
			}
		}

		/// <summary>
		/// Money is item 990001; row si 1 costs 100 and row si 2, Basic Ball, costs 50, both paid
		/// in that item.
		/// </summary>
		static void OpenShop(TestProgram program, string acc, int money)
		{
			program.EnterMap(acc);
			int me = program.Server.FindAccount(acc).Serial;
			program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + me + ",\"id\":990001,\"dt\":0,\"cnt\":" + money + "}}");
			program.Server.Send("{\"proto\":\"ShowShop\",\"shop\":{\"currency\":990001,\"items\":["
				+ "{\"si\":1,\"sc\":0,\"pi\":990001,\"pc\":100},{\"si\":2,\"sc\":0,\"pi\":990001,\"pc\":50}]}}");
			program.WaitFor("DlgShop_Item(Clone)#1/labName: Basic Ball");
			// Waiting for labCurP makes sure the money has reached the shop before any tap.
			program.WaitFor("labCurP: " + money);
		}

		[Fact]
		public void BuysTheChosenCountOfARow()
		{
			using (var program = new TestProgram())
			{
				OpenShop(program, "shopper1", 250);
				// The first tap picks the row and the second opens the count dialog.
				program.Run("tap Dlg/DlgShop/listItems/DlgShop_Item(Clone)#1", "tap Dlg/DlgShop/listItems/DlgShop_Item(Clone)#1");
				program.WaitFor("labelTitle: How many Basic Ball to buy?");
				program.Run("tap Dlg/DlgHowManyToDo/btnAdd");
				// One add makes the count 2, and 2 × 50 = 100.
				program.WaitFor("labTotalPrice: 100");
				program.Run("tap Dlg/DlgHowManyToDo/btnOK");
				program.WaitFor("labMsg: 确定购买Basic Ballx2吗?");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgConfirm/btnOK");
				// item is the row's si, 2, and cnt the confirmed count.
				Assert.Contains("\"item\":2,\"cnt\":2", program.WaitForPacket("Buy", count));
			}
		}

		[Fact]
		public void TooLittleMoneyStopsTheCount()
		{
			using (var program = new TestProgram())
			{
				OpenShop(program, "shopper2", 50);
				program.Run("tap Dlg/DlgShop/listItems/DlgShop_Item(Clone)#1", "tap Dlg/DlgShop/listItems/DlgShop_Item(Clone)#1");
				program.WaitFor("labelTitle: How many Basic Ball to buy?");
				program.Run("tap Dlg/DlgHowManyToDo/btnAdd");
				// With 50 only one ball is affordable, so the add is refused and the count stays
				// x1.
				string screen = program.WaitFor("labDesc: Pocket Money不足");
				Assert.Contains("labCnt: x1", screen);
				// With 120 two cost 100 and three would cost 150.
				int me = program.Server.FindAccount("shopper2").Serial;
				program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + me + ",\"id\":990001,\"dt\":0,\"cnt\":120}}");
				program.WaitFor("labCurP: 120");
				program.Run("tap Dlg/DlgHowManyToDo/btnAdd");
				program.WaitFor("labCnt: x2");
				program.Run("tap Dlg/DlgHowManyToDo/btnAdd");
				// The second add would need 150, more than 120, so the count stays x2.
				Assert.Contains("labCnt: x2", Host.Commands.Show());
			}
		}
	}
}
