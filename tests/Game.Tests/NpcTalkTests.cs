/*
 * Walks the role next to the NPC by tapping a cell, opens the talk, plays two lines from the
 * server and answers with the second option. The option's clone name is read from the screen, so
 * the tap hits the row that shows "Bye".
 */
using Xunit;

namespace Game.Tests
{
	// Facing the NPC brings up the talk button; the server's ShowNpcTalk opens Dlgtalk, whose
	// option goes back to the server as NpcTalkDone.
	public class NpcTalkTests
	{
		[Fact]
		public void TalksToTheGuideAndAnswersWithAnOption()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("talker1");
				// Cell taps move the role only after this is turned on.
				program.TurnTapToMoveOn();
				program.Run("tapcell 7 5");
				// The newline keeps 7,5 from matching a longer number.
				program.WaitFor("role 7,5\n");
				program.WaitFor("UIMap/goContainer/goNpcOperation/skill_9904");
				program.Run("tap UIMap/goContainer/goNpcOperation/skill_9904");
				Assert.NotNull(program.Server.WaitFor("TalkToNpc"));

				program.Server.Send("{\"proto\":\"ShowNpcTalk\",\"data\":{\"t\":101,\"npc\":1,\"a\":\"\",\"as\":0,"
					+ "\"o\":[{\"id\":1,\"lab\":\"The town?\",\"icon\":\"\",\"ex\":\"\"},{\"id\":2,\"lab\":\"Bye\",\"icon\":\"\",\"ex\":\"\"}],"
					+ "\"s\":[{\"s\":1001,\"t\":0,\"c\":\"Hello, {RoleName}!\"},{\"s\":1001,\"t\":0,\"c\":\"Any questions?\"}],\"cb\":\"guide\"}}");
				program.WaitFor("Hello, Hero!");
				// The tap moves on to the second line, and the options appear with it.
				program.Run("tap Dlg/Dlgtalk/btnContent");
				string screen = program.WaitFor("Bye");
				int count = program.Server.Received.Count;
				string bye = screen.Substring(0, screen.IndexOf("Bye"));
				// The last option clone before "Bye" is the row that holds it.
				bye = bye.Substring(bye.LastIndexOf("NpcTalkOpt(Clone)"));
				program.Run("tap Dlg/Dlgtalk/goOptList/listBig/" + bye.Substring(0, bye.IndexOf('/')) + "/btnOpt");
				// "Bye" carries id 2 in the options sent, and "s":2 is expected back.
				Assert.Contains("\"s\":2", program.Server.WaitFor("NpcTalkDone", 5000, count));
			}
		}
	}
}
