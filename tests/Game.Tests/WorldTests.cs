using Xunit;

namespace Game.Tests
{
	// The world jobs from the start: the server's dialogs, wild pets, reporting a role and the move
	// pad, the world map and a second map, planting, fishing, GM commands.
	public class WorldTests
	{
		static TestProgram Start(string acc)
		{
			var program = new TestProgram();
			program.EnterMap(acc);
			return program;
		}

		[Fact]
		public void ServerDialogsWildPetsReportAndMovePad()
		{
			using (var program = Start("world7"))
			{
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgOptions\",\"title\":\"Pick a starter\",\"opts\":[\"Leafkit\",\"Emberpup\"]}");
				program.WaitFor("Dlg/DlgOptions/listOpts/1/labOpt: Emberpup");
				int count = program.Server.Received.Count;
				// The options are one choice: ticking one unticks the other.
				program.Run("tap Dlg/DlgOptions/listOpts/1", "tap Dlg/DlgOptions/listOpts/0");
				program.WaitFor("toggle Dlg/DlgOptions/listOpts/1 [ ]");
				program.Run("tap Dlg/DlgOptions/btnOK");
				Assert.Contains("\"sel\":0", program.WaitForPacket("DlgOptionsResp", count));

				program.Run("tap UIMap/goContainer/goRightTop/btnMonsterInMap");
				program.WaitForPacket("OnBtnMonsterInMap");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgMonsterInMap\"}");
				program.WaitFor("label  Dlg/DlgMonsterInMap/listMonster/wildpetinmapmeettype(Clone): 遇敌方式/条件: 草地");
				program.Run("tap Dlg/DlgMonsterInMap/btnBack");

				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgReportOtherRole\",\"param\":\"{\\\"s\\\":20001,\\\"t\\\":0,\\\"n\\\":\\\"Ash\\\"}\"}");
				program.WaitFor("Dlg/DlgReportOtherRole/labTitle: 举报[Ash]");
				count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgReportOtherRole/togs1", "tap Dlg/DlgReportOtherRole/togs3", "type Dlg/DlgReportOtherRole/inputOtherReason spam",
					"tap Dlg/DlgReportOtherRole/btnCommit");
				string report = program.WaitForPacket("ReportOther", count);
				Assert.Contains("\"s\":20001", report);
				Assert.Contains("\"reasons\":[1,3],\"other\":\"spam\"", report);
				Assert.DoesNotContain("DlgReportOtherRole", Host.Commands.Show());

				// Holding the pad's down arrow walks down from 5,5 (the role's view may still be gliding in).
				program.Run("hold UIMap/goContainer/PanelMoveCtrl/container/2down 1");
				for (int i = 0; i < 100 && Host.Commands.Show().Contains("role 5,5\n"); i++)
				{
					program.Commands.Wait(0.05);
				}
				Assert.Matches("role 5,([6-9]|1[0-9])\n", Host.Commands.Show());
			}
		}

		// The server moves the role to map m: the map's data; once it is loaded, the server stand-in
		// enters the role on that map at its center x,y. The map's NPCs are a JSON list.
		static string MoveToMap(TestProgram program, int m, string name, int x, int y, string npc = "")
		{
			int count = program.Server.Received.Count;
			program.Server.Send("{\"proto\":\"MapSaveData\",\"map\":{\"mid\":" + m + ",\"iid\":1,\"nos\":1,\"prop\":{},\"npc\":[" + npc + "],\"area\":[],\"obj\":[]},"
				+ "\"center\":{\"x\":" + x + ",\"y\":" + y + "}}");
			program.WaitForPacket("MapLoaded", count);
			return program.WaitFor("map " + name + ": role " + x + "," + y + "\n");
		}

		[Fact]
		public void WorldMapFliesToTheSecondMapAndBack()
		{
			using (var program = Start("world8"))
			{
				program.Run("tap UIMap/goContainer/mainBall", "tap Dlg/DlgMainMenu/btn6");
				program.WaitFor("Dlg/DlgWorld/btnMyPos");
				// The screen's centre is in Green Town's area, which touches Stonebrook's.
				program.Run("tap Dlg/DlgWorld/dragObj 360 640");
				program.WaitFor("Dlg/DlgWorldMapIntro/labIntro: A quiet town among green fields");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgWorldMapIntro/Green Town", "tap Dlg/DlgWorldMapIntro/Stonebrook", "tap Dlg/DlgWorldMapIntro/btnFly");
				Assert.Contains("\"map\":2", program.WaitForPacket("WorldMapFly", count));

				MoveToMap(program, 2, "Stonebrook", 4, 6);
				// The role is on map 2: setting the fly point names it.
				program.Server.Send("{\"proto\":\"Prop\",\"prop\":\"FlyPos\",\"val\":\"{\\\"m\\\":1,\\\"i\\\":1,\\\"x\\\":6,\\\"y\\\":6,\\\"h\\\":3}\"}");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgTeleport\",\"param\":\"FlyPos\"}");
				program.WaitFor("Dlg/DlgTeleport/btnSet");
				program.Run("tap Dlg/DlgTeleport/btnSet");
				program.WaitFor("修改为当前位置【Stonebrook】");
				program.Run("tap Dlg/DlgConfirm/btnCancel", "tap Dlg/DlgTeleport/btnClose");
				string guide = "{\"id\":{\"s\":1,\"t\":1,\"n\":\"Guide Mira\"},\"pos\":{\"m\":1,\"i\":1,\"x\":8,\"y\":5,\"h\":3},"
					+ "\"move\":{\"x\":8,\"y\":5,\"a\":0,\"sp\":100,\"rd\":0,\"fc\":2},\"prop\":{\"npc\":\"1001\",\"opt\":\"1\"}}";
				Assert.Contains("npc Guide Mira at 8,5", MoveToMap(program, 1, "Green Town", 5, 5, guide));
			}
		}

		[Fact]
		public void PlantsTheChosenBerryOnAnEmptyPlot()
		{
			using (var program = Start("world25"))
			{
				int me = program.Server.FindAccount("world25").Serial;
				program.Server.Send("{\"proto\":\"MapPlant\",\"data\":[{\"m\":1,\"x\":5,\"y\":8,\"p\":0,\"t\":0,\"w\":0},{\"m\":1,\"x\":6,\"y\":8,\"p\":223001,\"t\":1700000000,\"w\":0}]}");
				program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + me + ",\"id\":223001,\"dt\":0,\"cnt\":1}}");
				program.TurnTapToMoveOn();
				program.Run("tapcell 5 7");
				program.WaitFor("role 5,7\n");
				// Facing the empty plot with two berries: the choice of berry.
				program.WaitFor("UIMap/goContainer/goNpcOperation/skill_9902");
				program.Run("tap UIMap/goContainer/goNpcOperation/skill_9902");
				string screen = program.WaitFor("Blue Berry");
				string blue = screen.Substring(0, screen.IndexOf("Blue Berry"));
				blue = blue.Substring(blue.LastIndexOf("NpcTalkOpt(Clone)"));
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgPlant/listView/" + blue.Substring(0, blue.IndexOf('/')) + "/btnOpt");
				Assert.Contains("\"what\":223001", program.WaitForPacket("PlantAt", count));

				// Planted, it grows: facing it again offers a look (9907) instead of planting.
				program.Server.Send("{\"proto\":\"PlantData\",\"m\":1,\"x\":5,\"y\":8,\"p\":223001,\"t\":" + (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600) + ",\"w\":0}");
				program.Run("tapcell 5 6");
				program.WaitFor("role 5,6\n");
				program.Commands.Wait(0.6);
				program.Run("tapcell 5 7");
				program.WaitFor("role 5,7\n");
				program.WaitFor("UIMap/goContainer/goNpcOperation/skill_9907");
			}
		}

		[Fact]
		public void FishesInTheWaterWithTheChosenRod()
		{
			using (var program = Start("world26"))
			{
				int me = program.Server.FindAccount("world26").Serial;
				program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + me + ",\"id\":231003,\"dt\":0,\"cnt\":1}}");
				program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + me + ",\"id\":231004,\"dt\":0,\"cnt\":1}}");
				program.TurnTapToMoveOn();
				// Cells 2,9 to 3,10 are water: standing in it offers fishing.
				program.Run("tapcell 3 9");
				program.WaitFor("role 3,9\n");
				program.WaitFor("UIMap/goContainer/goNpcOperation/skill_9910");
				program.Run("tap UIMap/goContainer/goNpcOperation/skill_9910");
				program.WaitFor("Dlg/DlgSelectFishTool/231004fish");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgSelectFishTool/231004fish");
				Assert.Contains("\"tool\":231004", program.WaitForPacket("Fish", count));

				program.Server.Send("{\"proto\":\"Fishing\",\"s\":" + me + ",\"t\":0,\"n\":\"Hero\",\"tool\":231004}");
				program.WaitFor("[Dlg/DlgFishing]");
				program.Server.Send("{\"proto\":\"Fishing\",\"s\":" + me + ",\"t\":0,\"n\":\"Hero\",\"tool\":0}");
				for (int i = 0; i < 40 && Host.Commands.Show().Contains("[Dlg/DlgFishing]"); i++)
				{
					program.Commands.Wait(0.05);
				}
				Assert.DoesNotContain("[Dlg/DlgFishing]", Host.Commands.Show());
			}
		}

		[Fact]
		public void GmCommandGoesToTheServer()
		{
			using (var program = Start("world33"))
			{
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgGmCmd\"}");
				program.WaitFor("Dlg/DlgGmCmd/inputCmd");
				int count = program.Server.Received.Count;
				// Fewer than two characters are not sent and the console stays.
				program.Run("type Dlg/DlgGmCmd/inputCmd a");
				program.Run("type Dlg/DlgGmCmd/inputCmd additem 4 2");
				Assert.Contains("\"cmd\":\"additem 4 2\"", program.WaitForPacket("GmCmd", count));
			}
		}
	}
}
