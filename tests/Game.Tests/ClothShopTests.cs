using Xunit;

namespace Game.Tests
{
	// The server opens the clothes shop (ShowUI DlgClothShop, param 0): a jacket tapped twice is
	// bought through BuyCloth; the changing room (param 1) shows no coins; the portrait shop
	// (DlgLihuiShop) lists the portrait parts for sale.
	public class ClothShopTests
	{
		[Fact]
		public void BuysAJacketThenOpensTheChangingRoomAndThePortraitShop()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("dresser1");
				int me = program.Server.FindAccount("dresser1").Serial;
				program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + me + ",\"id\":990002,\"dt\":0,\"cnt\":600}}");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgClothShop\",\"param\":\"0\"}");
				program.WaitFor("goCoin/labCoin: 600");
				program.Run("tap Dlg/DlgClothShop/2");
				program.WaitFor("DlgClothShop_Item(Clone)#1/labName: Sailor Coat");
				program.Run("tap Dlg/DlgClothShop/listView/DlgClothShop_Item(Clone)#0", "tap Dlg/DlgClothShop/listView/DlgClothShop_Item(Clone)#0");
				program.WaitFor("labPrice: 500，确定要购买吗？");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgClothShop_Confirm/btnOK");
				Assert.Contains("\"buy\":3020003", program.WaitForPacket("BuyCloth", count));
				program.Run("tap Dlg/DlgClothShop/btnBack");

				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgClothShop\",\"param\":\"1\"}");
				Assert.DoesNotContain("labCoin", program.WaitFor("button Dlg/DlgClothShop/btnChange"));
				program.Run("tap Dlg/DlgClothShop/btnBack");

				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgLihuiShop\",\"param\":\"0\"}");
				program.WaitFor("toggle Dlg/DlgLihuiShop/9");
				program.Run("tap Dlg/DlgLihuiShop/2");
				program.WaitFor("DlgLihuiShop_Item(Clone)#1/labName: Red Hoodie");
			}
		}
	}
}
