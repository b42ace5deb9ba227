/*
 * Takes one fresh client from login to walking on the map. A login with no account is refused,
 * then EnterMap registers an account and enters the game. The server must have received InitRole
 * and MapLoaded before the test turns tap-to-move on and taps cells.
 */
using Xunit;

namespace Game.Tests
{
	public class StartToMapTests
	{
		[Fact]
		public void RegistersCreatesTheRoleAndWalksAroundABlockOnTheMap()
		{
			using (var program = new TestProgram())
			{
				// The login screen's notice comes from the account server.
				program.WaitFor("Dlg/DlgLogin/labNotice: local stand-in server");
				program.Run("tap Dlg/DlgLogin/btnLogin");
				program.WaitFor("Dlg/DlgMsg/labelMsg: 账号错误！");

				program.EnterMap("walker1");
				Assert.NotNull(program.Server.WaitFor("InitRole"));
				Assert.NotNull(program.Server.WaitFor("MapLoaded"));
				string screen = program.WaitFor("[map HUD]");
				Assert.Contains("labMapName: [F5E836FF]Green Town", screen);

				program.TurnTapToMoveOn();
				program.Run("tapcell 11 9");
				program.WaitFor("role 11,9\n");
				// Cells 12,8 to 12,10 are blocked: the way to 13,9 goes round them.
				program.Commands.Wait(0.6);
				program.Run("tapcell 13 9");
				screen = program.WaitFor("walking");
				// The screen caught mid-walk must not list the blocked cell 12,9.
				Assert.DoesNotContain("12,9", screen);
				program.WaitFor("role 13,9\n");
			}
		}
	}
}
