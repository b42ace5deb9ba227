/*
 * Drives the running client through pet dialogs by sending server messages and tapping screen
 * paths, then checks the packets the client sends back. Each test builds a TestProgram and enters
 * a map with a fresh account. It pushes a ShowUI or data message through Server.Send, waits for
 * the screen text, taps, and reads the reply with WaitForPacket. The packet count taken just
 * before a tap lets WaitForPacket skip packets that arrived earlier. The Child JSON is one pet
 * record shared by the hatch reply and the egg messages.
 */
using Xunit;

namespace Game.Tests
{
	// Choosing a pet for the server, the team manager, breeding two parents, and an egg from hatching to its pet.
	public class PetsAndEggsTests
	{
		/// <summary>
		/// A pet record that is spliced into egg JSON after a comma; it starts with its own key and
		/// has no braces around it, so the caller supplies the object it sits in. Its pv2 of 31 is
		/// what the egg dialog later shows as labPv2.
		/// </summary>
		const string Child = "\"child\":{\"guid\":\"egg-child\",\"id\":3,\"idex\":0,\"sex\":1,\"sg\":0,\"skin\":0,\"tx\":0,\"v\":0,\"uid\":0,\"pos\":0,\"name\":\"\","
			+ "\"lv\":1,\"xg\":1,\"size\":50,\"hp\":12,\"exp\":0,\"qm\":0,\"pv0\":10,\"up0\":0,\"pv1\":20,\"up1\":0,\"pv2\":31,\"up2\":0,\"pv3\":5,\"up3\":0,"
			+ "\"pv4\":7,\"up4\":0,\"pv5\":9,\"up5\":0,\"cx\":0,\"cxer\":\"Hero\",\"item\":0,\"sk0\":5,\"pp0\":25,\"pm0\":25,\"isk0\":0,\"sk1\":6,\"pp1\":30,"
			+ "\"pm1\":30,\"isk1\":0,\"sk2\":0,\"pp2\":0,\"pm2\":0,\"isk2\":0,\"sk3\":0,\"pp3\":0,\"pm3\":0,\"isk3\":0,\"yc\":0,\"ycrr\":0,\"ct\":0,\"ball\":16001,\"bind\":0,\"bh\":0}";

		[Fact]
		public void TheChosenPetGoesBackToTheServer()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("chooser1");
				program.Server.Send("{\"proto\":\"ChoosePet\",\"t\":\"Pick a pet\",\"cb\":\"heal\"}");
				// Waiting for row p#2 makes sure the bag list has at least three rows before row
				// p#1 is tapped.
				program.WaitFor("goPetsParent/p#2/btnChangePet");
				int count = program.Server.Received.Count;
				// Row p#1 is tapped and the reply must name pet-2, and the cb value given in the
				// ChoosePet message must come back unchanged.
				program.Run("tap Dlg/DlgPetsInBag/goPetsParent/p#1/btnChangePet");
				string packet = program.WaitForPacket("ChoosePet", count);
				Assert.Contains("\"pet\":\"pet-2\"", packet);
				Assert.Contains("\"cb\":\"heal\"", packet);
			}
		}

		// The team manager: team 2 of the server's five is empty; a pet that leaves team 1 empties its slot.
		[Fact]
		public void TheTeamManagerSwitchesTeamsAndEmptiesTheSlotOfAPetThatLeaves()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("coach1");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgTeamMgr\",\"tid\":1,\"param\":\"\"}");
				// Lv.5 in slot #2 shows team 1 is loaded with a third pet before paging to the
				// next team.
				program.WaitFor("Dlg/DlgTeamMgr/petsInTeam/peticoninteammgr(Clone)#2/container/labLv: Lv.5");
				program.Run("tap Dlg/DlgTeamMgr/btnTeamNext");
				// Team 2 has no pets, so once labTeamId shows team 2 not even slot #0 has a
				// container.
				Assert.DoesNotContain("petsInTeam/peticoninteammgr(Clone)#0/container", program.WaitFor("Dlg/DlgTeamMgr/labTeamId: 队伍2"));
				program.Run("tap Dlg/DlgTeamMgr/btnTeamPrev");
				program.WaitFor("Dlg/DlgTeamMgr/petsInTeam/peticoninteammgr(Clone)#2/container/labLv: Lv.5");
				int count = program.Server.Received.Count;
				// btnAdd sends SetTeam with only pet-2 and pet-3 left in the team, and slot #2
				// must lose its container.
				program.Run("tap Dlg/DlgTeamMgr/btnAdd");
				Assert.Contains("\"pets\":[\"pet-2\",\"pet-3\"]", program.WaitForPacket("SetTeam", count));
				// The screen is read once without waiting, so slot #2 must already be empty by the
				// time the SetTeam packet is seen.
				Assert.DoesNotContain("petsInTeam/peticoninteammgr(Clone)#2/container", Host.Commands.Show());
			}
		}

		/// <summary>
		/// The father is picked from row p#0 and the mother from row p#1. CheckHatch puts pet-2 in
		/// p0 and pet-1 in p1, while Hatch puts pet-1 in p0, so the two packets order the parents
		/// differently.
		/// </summary>
		[Fact]
		public void BreedingAsksForTheMotherFirstAndHatchesWithTheFatherFirst()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("breeder1");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgHatch\",\"param\":\"1\"}");
				program.WaitFor("Dlg/DlgHatch/btnFather");
				program.Run("tap Dlg/DlgHatch/btnFather");
				program.WaitFor("goPetsParent/p#0/btnChangePet");
				// Picks the father and then opens the mother's list in one Run call.
				program.Run("tap Dlg/DlgPetsInBag/goPetsParent/p#0/btnChangePet", "tap Dlg/DlgHatch/btnMother");
				program.WaitFor("goPetsParent/p#1/btnChangePet");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgPetsInBag/goPetsParent/p#1/btnChangePet");
				string check = program.WaitForPacket("CheckHatch", count);
				Assert.Contains("\"p0\":\"pet-2\"", check);
				Assert.Contains("\"p1\":\"pet-1\"", check);

				// The reply's pvMin and pvMax drive the stat labels: pv0 from 0 to 31 shows as a
				// range, while pv5, with both bounds 31, shows as a single colored value.
				program.Server.Send("{\"proto\":\"CheckHatch\",\"p0\":\"pet-2\",\"p1\":\"pet-1\",\"res\":\"OK\",\"egg\":{\"uid\":0,\"guid\":\"egg-2\",\"dt\":0,\"pos\":1,"
					+ Child + ",\"skills\":[5,6],\"idPool\":[3],\"xgPool\":[1],\"txPool\":[0],\"sexPool\":[0,1],\"idex\":0,\"sg\":0,"
					+ "\"pvMin\":[0,0,0,0,0,31],\"pvMax\":[31,0,0,0,0,31]}}");
				string screen = program.WaitFor("Dlg/DlgHatch/labName: Drizzlefin");
				Assert.Contains("Dlg/DlgHatch/labPv0: 0-31", screen);
				Assert.Contains("Dlg/DlgHatch/labPv5: [00ffff]31", screen);
				// goMother shows the pet that was chosen as mother.
				Assert.Contains("Dlg/DlgHatch/goMother/labName: Emberpup", screen);

				program.Run("tap Dlg/DlgHatch/btnHatch");
				program.WaitFor("Dlg/DlgConfirm/btnOK");
				// Recounting here skips the CheckHatch packet that was already received.
				count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgConfirm/btnOK");
				string hatch = program.WaitForPacket("Hatch", count);
				// pos 1 is the egg's pos from the CheckHatch reply.
				Assert.Contains("\"p0\":\"pet-1\",\"p1\":\"pet-2\",\"pos\":1", hatch);
			}
		}

		/// <summary>
		/// The same egg is sent twice with different dt values. The large dt leaves it hatching
		/// with a speed-up button and no btnGetPet; the small dt makes btnGetPet appear.
		/// </summary>
		[Fact]
		public void AnEggHatchesAndItsPetIsTakenOut()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("hatcher1");
				// The egg's uid is set from the account's Serial. The string ends inside the data
				// object, so each send closes it with a dt value and two braces.
				string egg = "{\"proto\":\"PetEgg\",\"data\":{\"uid\":" + program.Server.FindAccount("hatcher1").Serial + ",\"guid\":\"egg-1\",\"pos\":100," + Child;
				program.Server.Send(egg + ",\"dt\":1897000000}}");
				// param 100 matches the egg's pos.
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgEgg\",\"param\":\"100\"}");
				string screen = program.WaitFor("Dlg/DlgEgg/labTime: 剩余孵化时间");
				Assert.Contains("Dlg/DlgEgg/labPv2: 31", screen);
				Assert.Contains("button Dlg/DlgEgg/btnSpeedUp", screen);
				Assert.DoesNotContain("Dlg/DlgEgg/btnGetPet", screen);

				program.Server.Send(egg + ",\"dt\":1000}}");
				program.WaitFor("button Dlg/DlgEgg/btnGetPet");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgEgg/btnGetPet");
				// GetPetInEgg carries the egg's pos, 100, as it was sent in the data.
				Assert.Contains("\"pos\":100", program.WaitForPacket("GetPetInEgg", count));
			}
		}
	}
}
