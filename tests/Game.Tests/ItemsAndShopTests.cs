using Xunit;

namespace Game.Tests
{
	// The bag's count of an item follows the server's ItemData down to nothing.
	public class ItemsAndShopTests
	{
		[Fact]
		public void TheLastBerryUsedUpLeavesACountOfNone()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("berryuser1");
				program.WaitFor("button UIMap/goContainer/mainBall");
				program.Run("tap UIMap/goContainer/mainBall");
				program.WaitFor("Dlg/DlgMainMenu/btn2");
				program.Run("tap Dlg/DlgMainMenu/btn2");
				program.WaitFor("Dlg/DlgItems/column3");
				program.Run("tap Dlg/DlgItems/column3");
				program.WaitFor("labItemName: Red Berry");
				program.WaitFor("labHaveCnt: 1");
				int me = program.Server.FindAccount("berryuser1").Serial;
				program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + me + ",\"id\":4,\"dt\":0,\"cnt\":0}}");
				Assert.DoesNotContain("Red Berry", program.WaitFor("labHaveCnt: 0"));
			}
		}
	}
}
