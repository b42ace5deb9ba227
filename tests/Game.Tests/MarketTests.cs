/*
 * Gives the role its currencies through Open, then opens one market dialog and feeds it the
 * server's listing messages. Each test counts the received packets just before the final confirm,
 * so WaitForPacket checks only the packet that the confirm sends. The buy and bid paths go from
 * listing, to detail, to confirm dialog, to packet. The last test checks that the refusals happen
 * in the client before any confirm opens.
 */
using Xunit;

namespace Game.Tests
{
	// The markets the server opens: the pet auction, the item market and point trading.
	public class MarketTests
	{
		/// <summary>
		/// Sets 990001 to 5000 and 990002 to 1000 before opening the dialog, so the labD label has
		/// its count, 1,000, when the test first looks. 990001 is the currency the point trading
		/// pays with.
		/// </summary>
		static void Open(TestProgram program, string acc, string showUI)
		{
			program.EnterMap(acc);
			program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":0,\"id\":990001,\"dt\":0,\"cnt\":5000}}");
			program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":0,\"id\":990002,\"dt\":0,\"cnt\":1000}}");
			program.Server.Send("{\"proto\":\"Prop\",\"prop\":\"MarketSell\",\"val\":\"1\"}");
			program.Server.Send(showUI);
		}

		[Fact]
		public void APetFoundBySearchIsBidOn()
		{
			using (var program = new TestProgram())
			{
				Open(program, "auction1", "{\"proto\":\"ShowUI\",\"ui\":\"DlgMarket\",\"t\":1}");
				program.WaitFor("label  Dlg/DlgMarket/labD: 1,000");
				program.Run("tap Dlg/DlgMarket/btnBuy");
				// The pet is JSON placed as a string inside the auction's data field, so its
				// quotes are escaped once more than the auction's own.
				string pet = "{\\\"guid\\\":\\\"p-b\\\",\\\"id\\\":2,\\\"idex\\\":0,\\\"sex\\\":1,\\\"sg\\\":0,\\\"skin\\\":0,\\\"tx\\\":0,\\\"v\\\":0,\\\"uid\\\":20002,"
					+ "\\\"pos\\\":0,\\\"name\\\":\\\"\\\",\\\"lv\\\":10,\\\"xg\\\":2,\\\"size\\\":50,\\\"hp\\\":30,\\\"exp\\\":0,\\\"qm\\\":0,\\\"cx\\\":0,\\\"cxer\\\":\\\"Ash\\\","
					+ "\\\"item\\\":0,\\\"yc\\\":0,\\\"ycrr\\\":0,\\\"ct\\\":0,\\\"ball\\\":16001,\\\"bind\\\":0,\\\"bh\\\":0,\\\"pv0\\\":10,\\\"up0\\\":0,\\\"pv1\\\":10,\\\"up1\\\":0,"
					+ "\\\"pv2\\\":10,\\\"up2\\\":0,\\\"pv3\\\":10,\\\"up3\\\":0,\\\"pv4\\\":10,\\\"up4\\\":0,\\\"pv5\\\":10,\\\"up5\\\":0,\\\"sk0\\\":1,\\\"pp0\\\":20,\\\"pm0\\\":20,"
					+ "\\\"isk0\\\":0,\\\"sk1\\\":0,\\\"pp1\\\":0,\\\"pm1\\\":0,\\\"isk1\\\":0,\\\"sk2\\\":0,\\\"pp2\\\":0,\\\"pm2\\\":0,\\\"isk2\\\":0,\\\"sk3\\\":0,\\\"pp3\\\":0,"
					+ "\\\"pm3\\\":0,\\\"isk3\\\":0}";
				string auc = "{\"guid\":\"auc-2\",\"uid\":20002,\"uname\":\"Ash\",\"pt\":990002,\"price0\":800,\"price\":800,"
					+ "\"dt\":1897000000,\"step\":100,\"t\":0,\"data\":\"" + pet + "\",\"buyer\":0,\"bname\":\"\",\"tax\":20,\"sts\":0,\"bts\":0}";
				program.Server.Send("{\"proto\":\"AucPetMgr\",\"data\":[" + auc + "]}");
				// Six pv values of 10 add up to the 60 shown beside Lv.10.
				program.WaitFor("goBuy/listItem/auc-2/labCnt: Lv.10 个体值60");

				program.Run("tap Dlg/DlgMarket/goBuy/btnSearch");
				// The search options dialog is fully built once its last field, inputPvMin5, shows
				// its default of 0.
				program.WaitFor("input  Dlg/dlgmarketsearchopt/inputPvMin5 = \"0\"");
				// Searching by part of the name, Ember, still finds Emberpup.
				program.Run("type Dlg/dlgmarketsearchopt/inputName Ember", "tap Dlg/dlgmarketsearchopt/btnOK");
				program.WaitFor("goSearch/listItem/auc-2/labName: Emberpup");
				program.Run("tap Dlg/DlgMarket/goSearch/listItem/auc-2/btnTap");
				// The bid field starts at the current price of 800.
				program.WaitFor("input  Dlg/DlgMarketBid/goMyPrice/inputMyPrice = \"800\"");
				program.Run("type Dlg/DlgMarketBid/goMyPrice/inputMyPrice 900");
				// The periodic refresh (here with one bid counted) keeps the typed amount.
				program.Server.Send("{\"proto\":\"RefreshBid\",\"bid\":" + auc.Replace("\"t\":0", "\"t\":1") + "}");
				program.WaitFor("labBidTimes: 1");
				program.Run("tap Dlg/DlgMarketBid/btnOK");
				// The confirm quotes 900, so the typed amount outlived the refresh.
				program.WaitFor("确定要以900Diamonds / 竞标Emberpup吗？");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgConfirm/btnOK");
				Assert.Contains("\"myprice\":900", program.WaitForPacket("AuctionBid", count));
			}
		}

		[Fact]
		public void AnItemShownByTheSearchOptionsIsBought()
		{
			using (var program = new TestProgram())
			{
				Open(program, "itemmarket1", "{\"proto\":\"ShowUI\",\"ui\":\"DlgItemMarket\"}");
				program.WaitFor("label  Dlg/DlgItemMarket/labD: 1,000");
				// There are two listings: item 2 for 990001 at 50, and item 223002 for 990002 at
				// 30.
				program.Server.Send("{\"proto\":\"ItemMarket\",\"data\":[{\"uid\":20001,\"id\":2,\"dt\":0,\"cnt\":10,\"pt\":990001,\"price\":50},"
					+ "{\"uid\":20002,\"id\":223002,\"dt\":0,\"cnt\":5,\"pt\":990002,\"price\":30}]}");
				program.Run("tap Dlg/DlgItemMarket/btnBuy");
				program.WaitFor("goSearch/labTotal: 搜到符合条件的商品共2件");

				// btnAllNot clears every filter, leaving 0 results; btnAll then brings both
				// listings back.
				program.Run("tap Dlg/DlgItemMarket/goSearch/btnSearchOpt", "tap Dlg/DlgItemMarketSearchOpt/btnAllNot", "tap Dlg/DlgItemMarketSearchOpt/btnClose");
				program.WaitFor("goSearch/labTotal: 搜到符合条件的商品共0件");
				program.Run("tap Dlg/DlgItemMarket/goSearch/btnSearchOpt", "tap Dlg/DlgItemMarketSearchOpt/btnAll", "tap Dlg/DlgItemMarketSearchOpt/btnClose");
				program.WaitFor("itemmarketitem(Clone)#1/labName: Red Berry");
				program.Run("tap Dlg/DlgItemMarket/goSearch/listItem/itemmarketitem(Clone)#1/btnTap");
				// Entry #1 is the 223002 listing, shown at its price of 30.
				program.WaitFor("Dlg/DlgItemMarket_ToBuy/labPrice: 30");
				program.Run("type Dlg/DlgItemMarket_ToBuy/inputCnt 3", "tap Dlg/DlgItemMarket_ToBuy/btnOK");
				program.WaitFor("确定要以Diamonds单价30购买3个Red Berry吗?");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgConfirm/btnOK");
				// The packet names the listed item and the typed count of 3.
				Assert.Contains("\"id\":223002,\"cnt\":3", program.WaitForPacket("ItemMarketBuy", count));
			}
		}

		[Fact]
		public void PointsAreBoughtAtTheQuoteAndASoldBillIsPaid()
		{
			using (var program = new TestProgram())
			{
				Open(program, "points1", "{\"proto\":\"ShowUI\",\"ui\":\"DlgStockMarket\"}");
				program.WaitFor("label  Dlg/DlgStockMarket/labD: 1,000");
				program.Run("tap Dlg/DlgStockMarket/btnBuy");
				program.Server.Send("{\"proto\":\"SyncItemSell\",\"data\":{\"uid\":0,\"id\":990002,\"dt\":0,\"cnt\":5000,\"pt\":990001,\"price\":12}}");
				// The quote is the price pushed by SyncItemSell.
				program.WaitFor("goHangqing/labPrice: 12");
				program.Run("type Dlg/DlgStockMarket/goContainerBuy/inputBuy 200", "tap Dlg/DlgStockMarket/goContainerBuy/btnCommit");
				// 200 points at 12 each cost 2,400, shown as a debit.
				program.WaitFor("dlg/dlgstockmarket_confirmbuy/labGold: -2400");
				int count = program.Server.Received.Count;
				program.Run("tap dlg/dlgstockmarket_confirmbuy/btnOK");
				Assert.Contains("\"price\":12,\"cnt\":200", program.WaitForPacket("StockBuy", count));

				program.Run("tap Dlg/DlgStockMarket/btnBack", "tap Dlg/DlgStockMarket/btnSell", "tap Dlg/DlgStockMarket/goContainerSell/btnMyBill");
				program.Server.Send("{\"proto\":\"MyDSell\",\"data\":[{\"uid\":0,\"id\":990002,\"dt\":0,\"cnt\":100,\"pt\":990001,\"price\":11,"
					+ "\"guid\":\"0123456789abcdef0123456789abcd02\",\"ct\":300,\"sold\":200}]}");
				// The bill says that 200 of its points have sold.
				program.WaitFor("stockmarketmybillitem(Clone)/labSold: 200");
				program.Run("tap Dlg/DlgStockMarket/goMyBill/listBill/stockmarketmybillitem(Clone)");
				// The payment due is the 200 sold times the price of 11, which is 2,200.
				program.WaitFor("Dlg/DlgStockMyItem/goTotalP/labTotalP: 2,200");
				count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgStockMyItem/btnGet");
				// The packet identifies the bill by its guid.
				Assert.Contains("0123456789abcdef0123456789abcd02", program.WaitForPacket("StockGetPayment", count));
			}
		}

		[Fact]
		public void PointsAreNotBoughtOffHundredsOrBeyondThePocketMoney()
		{
			using (var program = new TestProgram())
			{
				Open(program, "points2", "{\"proto\":\"ShowUI\",\"ui\":\"DlgStockMarket\"}");
				program.WaitFor("label  Dlg/DlgStockMarket/labD: 1,000");
				program.Run("tap Dlg/DlgStockMarket/btnBuy");
				program.Server.Send("{\"proto\":\"SyncItemSell\",\"data\":{\"uid\":0,\"id\":990002,\"dt\":0,\"cnt\":5000,\"pt\":990001,\"price\":12}}");
				program.WaitFor("goHangqing/labPrice: 12");
				program.Run("type Dlg/DlgStockMarket/goContainerBuy/inputBuy 150", "tap Dlg/DlgStockMarket/goContainerBuy/btnCommit");
				// 150 is not a whole multiple of 100, so it is refused at once.
				program.WaitFor("labelMsg: 购买数量必须是100的整数倍");
				program.Run("type Dlg/DlgStockMarket/goContainerBuy/inputBuy 500", "tap Dlg/DlgStockMarket/goContainerBuy/btnCommit");
				// 500 × 12 = 6,000, which is more than the 5,000 of the paying currency 990001.
				// The earlier 200 × 12 = 2,400 fitted within it.
				string screen = program.WaitFor("labelMsg: 零花钱不足！");
				// The confirm dialog never opened.
				Assert.DoesNotContain("dlgstockmarket_confirmbuy", screen);
			}
		}
	}
}
