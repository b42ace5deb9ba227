/*
 * Drives the client through a scripted server to check the catch contest dialogs, a fight record
 * dialog and the base log list. The server pushes ShowUI and data packets with Send. Run taps or
 * types on named UI paths. WaitFor blocks until the given text appears on screen. Before each tap
 * whose outgoing packet is checked, the test stores Server.Received.Count and passes it to
 * WaitForPacket along with the packet name.
 */
using Xunit;

namespace Game.Tests
{
	// Catch contests (main menu btn10), their detail with its rule and award tips, and creation; a fight record and the base logs.
	public class ActivityTests
	{
		/// <summary>
		/// Builds one contest JSON object by plain concatenation, so guid and name are inserted
		/// unescaped and must not hold quotes or backslashes. pt is written as a bare number, and
		/// every other field is fixed, for example award 3000.
		/// </summary>
		static string Contest(string guid, string name, int pt)
		{
			return "{\"uid\":20001,\"guid\":\"" + guid + "\",\"dt\":1700000000,\"aname\":\"" + name + "\",\"name\":\"Ash\",\"pet\":100,\"rt\":0,\"dur\":7200,\"pt\":" + pt
				+ ",\"at\":0,\"award\":3000,\"code\":0,\"ex\":\"{}\"}";
		}

		[Fact]
		public void ContestsOpenAndAreCreatedRecordsAndBaseLogsShow()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("contest1");
				int me = program.Server.FindAccount("contest1").Serial;
				program.MenuButton(10);
				program.WaitForPacket("OnBtnAuthor");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgCustomActivity\",\"title\":\"Catch contests\",\"cnt\":\"{0} contests\",\"data\":["
					+ Contest("ca-1", "Leafkit hunt", 1) + "]}");
				program.WaitFor("customactivityitem(Clone)/labName: Leafkit hunt");
				// Sent only after the item's name has rendered, so the list row exists. It carries
				// dt_award 0, and the next wait expects labRT to show the red-coded text.
				program.Server.Send("{\"proto\":\"CustomActivityData\",\"data\":{\"uid\":" + me + ",\"guid\":\"ca-1\",\"dt\":1700000000,\"dt_award\":0,\"score\":12}}");
				program.WaitFor("customactivityitem(Clone)/labRT: [ff0000]未领奖");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgCustomActivity/list/customactivityitem(Clone)");
				Assert.Contains("ca-1", program.WaitForPacket("ViewCustomActivityDetail", count));

				// The detail dialog gets its own contest, ca-3 with pt 0, separate from the listed
				// ca-1.
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgCustomActivityInfo\",\"info\":" + Contest("ca-3", "Open hunt", 0) + "}");
				program.WaitFor("Dlg/DlgCustomActivityInfo/labPet: Leafkit");
				program.Run("tap Dlg/DlgCustomActivityInfo/btnRule");
				program.WaitFor("labelMsg: The pet caught with the highest total of individual values wins.");
				program.Run("tap Dlg/DlgCustomActivityInfo/btnMode");
				program.WaitFor("labelMsg: The winner takes the whole award.");
				program.Run("tap Dlg/DlgCustomActivityInfo/btnCancel");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgCustomActivityCreate\"}");
				program.WaitFor("Dlg/DlgCustomActivityCreate/labPet: Leafkit");
				count = program.Server.Received.Count;
				// The commands run in order, so the award is typed before Create is tapped and the
				// sent packet must carry it.
				program.Run("type Dlg/DlgCustomActivityCreate/inputAward 3000", "tap Dlg/DlgCustomActivityCreate/btnCreate");
				Assert.Contains("\"award\":3000", program.WaitForPacket("CustomActivityCreate", count));

				// The record id r1 becomes the item name under itemParent that the following
				// checks look up.
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgFightRecord\",\"fr\":" + PvpTests.Record("r1", me, 0) + "}");
				string screen = program.WaitFor("itemParent/r1/enemyPet0/labEnemyPetsLv0: lv.5");
				Assert.Contains("r1/labName1: Ash", screen);
				program.Run("tap Dlg/DlgFightRecord/btnClose");
				// The log entry sends the name Misty, yet the row is expected to show the fixed
				// text 匿名 instead.
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgSecretBase_FightRecord\",\"title\":\"Base logs\",\"cnt\":\"1 log\",\"logType\":0,\"data\":["
					+ "{\"uid\":20002,\"id\":" + me + ",\"dt\":1797100000,\"name\":\"Misty\",\"tname\":\"Hero\",\"res\":1,\"delta\":8,\"fr\":\"fr-2\",\"dt1\":0}]}");
				program.WaitFor("secretbase_fightrecord(Clone)/labName: 匿名");
				count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgSecretBase_FightRecord/list/secretbase_fightrecord(Clone)");
				Assert.Contains("fr-2", program.WaitForPacket("SecretBaseViewLog", count));
			}
		}
	}
}
