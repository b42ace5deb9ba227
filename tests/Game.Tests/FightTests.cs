/*
 * Builds FightStart and pet JSON by hand, plays server messages into the fight panel and checks
 * both the screen and the packets the client sends back. Pet, Fighter and Person make the pieces
 * of FightStart; StartWildFight joins them and waits for the fight buttons. Each test takes
 * Server.Received.Count before a tap so the wait for the answer only looks at packets sent after
 * it. WaitGone polls until a dialog has left the screen.
 */
using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// Fights the server starts: a wild round to its end, the report and a level up, forgetting a skill,
	// the fighter state, swapping pets, items on a pet; and the list of NPCs to challenge.
	public class FightTests
	{
		/// <summary>
		/// Each id in sk fills the next skill slot; for example, sk = (1, 2) gives sk0 = 1 and sk1
		/// = 2 with pp and pm 20, while sk2 and sk3 stay 0 with pp 0. Level is 5 and hp 19 for
		/// every pet built here.
		/// </summary>
		static string Pet(string guid, int id, int uid, params int[] sk)
		{
			string json = "{\"guid\":\"" + guid + "\",\"id\":" + id + ",\"idex\":0,\"sex\":0,\"sg\":0,\"skin\":0,\"tx\":0,\"v\":0,\"uid\":" + uid
				+ ",\"pos\":0,\"name\":\"\",\"lv\":5,\"xg\":1,\"size\":50,\"hp\":19,\"exp\":0,\"qm\":0,\"pv0\":0,\"pv1\":0,\"pv2\":0,\"pv3\":0,\"pv4\":0,\"pv5\":0,"
				+ "\"up0\":0,\"up1\":0,\"up2\":0,\"up3\":0,\"up4\":0,\"up5\":0,\"cx\":0,\"cxer\":\"\",\"item\":0,";
			for (int i = 0; i < 4; i++)
			{
				// Only filled slots get points; empty slots get 0 so the client can treat them as
				// empty.
				int pp = i < sk.Length ? 20 : 0;
				json += "\"sk" + i + "\":" + (i < sk.Length ? sk[i] : 0) + ",\"pp" + i + "\":" + pp + ",\"pm" + i + "\":" + pp + ",";
			}
			return json + "\"yc\":0,\"ct\":0,\"ball\":0,\"bind\":0}";
		}

		// A side of the fight; its first pet is out.
		static string Fighter(int uid, int pos, int state, int ownerType, params string[] pets)
		{
			// Pulls the guid out of the first pet's JSON: Pet's output starts with {"guid":",
			// which is nine characters, so the guid begins at index 9 and ends at the next quote;
			// "pet-1" comes out of Pet("pet-1", ...). pets must hold at least one string built by
			// Pet.
			string first = pets[0].Substring(9, pets[0].IndexOf('"', 9) - 9);
			return "{\"team\":[" + string.Join(",", pets) + "],\"state\":" + state + ",\"pos\":" + pos + ",\"pet\":\"" + first
				+ "\",\"owner_type\":" + ownerType + ",\"owner\":" + uid
				+ ",\"temp\":{\"stat\":[0,0,0,0,0,0,0],\"spec\":0,\"attr\":\"\",\"attrex\":\"\",\"maxHp\":0}}";
		}

		/// <summary>
		/// Position and movement are fixed at cell 5,5; only the id and tp change between callers.
		/// </summary>
		static string Person(int serial, int type, string name, int tp)
		{
			return "{\"id\":{\"s\":" + serial + ",\"t\":" + type + ",\"n\":\"" + name + "\"},\"pos\":{\"m\":1,\"i\":1,\"x\":5,\"y\":5,\"h\":3},"
				+ "\"move\":{\"x\":5,\"y\":5,\"a\":0,\"sp\":100,\"rd\":0,\"fc\":2},\"tp\":" + tp + "}";
		}

		// To the map; the role's serial.
		static int Enter(TestProgram program, string acc)
		{
			program.EnterMap(acc);
			// The serial is read after EnterMap, so the account exists on the test server by then.
			return program.Server.FindAccount(acc).Serial;
		}

		// A wild fight of my team against Drizzlefin, with the fight's buffs; waits for its buttons.
		static void StartWildFight(TestProgram program, int me, string buff, params string[] myPets)
		{
			// My side is person type 0 at pos 0 with state 1 and owner_type 1; the wild side sits
			// at pos 1, owned by 0, with a pet of id 3 that knows skills 5 and 6. buff goes into
			// the array as raw JSON, so "" means no buffs.
			program.Server.Send("{\"proto\":\"FightStart\",\"fid\":\"fight-1\",\"type\":0,\"field\":{\"f\":1,\"p\":0,\"w\":0},\"propMgr\":{},\"round\":0,"
				+ "\"state\":\"等待出场\",\"persons\":[" + Person(me, 0, "Hero", 1) + "," + Person(0, 1, "Wild", 0) + "],"
				+ "\"fighters\":[" + Fighter(me, 0, 1, 1, myPets) + "," + Fighter(0, 1, 0, 0, Pet("wild-1", 3, 0, 5, 6)) + "],\"buff\":[" + buff + "]}");
			// Waiting for btnFight lets callers tap straight away after this returns.
			program.WaitFor("button Dlg/PanelFight/btnFight");
		}

		/// <summary>
		/// Polls the screen up to 200 times at 0.05 each, about ten seconds, then asserts the text
		/// is gone and hands back the last screen.
		/// </summary>
		static string WaitGone(TestProgram program, string text)
		{
			string screen = Host.Commands.Show();
			for (int i = 0; i < 200 && screen.Contains(text); i++)
			{
				program.Commands.Wait(0.05);
				screen = Host.Commands.Show();
			}
			Assert.DoesNotContain(text, screen);
			return screen;
		}

		[Fact]
		public void AWildFightPlaysARoundAndEnds()
		{
			using (var program = new TestProgram())
			{
				int me = Enter(program, "fighter1");
				StartWildFight(program, me, "", Pet("pet-1", 1, me, 1, 2));
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/PanelFight/btnFight");
				// The count taken before the tap makes the wait ignore earlier OnBtnFight packets.
				Assert.NotNull(program.Server.WaitFor("OnBtnFight", 5000, count));

				// A resp of 0 answers the fight button and brings up the skill list.
				program.Server.Send("{\"proto\":\"BtnFightResp\",\"resp\":0,\"msg\":\"\"}");
				string screen = program.WaitFor("SkillInPetDetail(Clone)#1/goContainer/labSkillName: Stare");
				// The empty slots hide their info and labels.
				Assert.DoesNotContain("SkillInPetDetail(Clone)#2/", screen);
				// Finds the screen line for slot #0 and keeps its last space-separated word, the
				// path of a control inside that slot.
				string skill = screen.Split('\n').First(l => l.Contains("SkillInPetDetail(Clone)#0")).Trim().Split(' ').Last();
				// Cutting the path just after "#0" taps the slot itself rather than a child inside
				// it.
				program.Run("tap " + skill.Substring(0, skill.IndexOf("#0") + 2));
				// Slot #0 holds the first id passed to Pet, which is 1.
				Assert.Contains("\"sk\":1", program.Server.WaitFor("OnSelSkill", 5000, count));

				count = program.Server.Received.Count;
				program.Server.Send("{\"proto\":\"FightRoundBegin\",\"num\":1}");
				program.Server.Send("{\"proto\":\"FightNodes\",\"fight\":\"fight-1\",\"nodes\":[[{\"nt\":\"ShowActionDesc\",\"ms\":0,\"w\":0,\"d\":1000,"
					+ "\"j\":{\"msg\":\"Leafkit used Bump!\"}},{\"nt\":\"DeltaHp\",\"ms\":1000,\"w\":1,\"d\":1000,\"j\":{\"CurHp\":11}},"
					+ "{\"nt\":\"DeltaHp\",\"ms\":2000,\"w\":0,\"d\":1000,\"j\":{\"CurHp\":14}}]]}");
				// The last DeltaHp node, on w 0, sets CurHp to 14, and that value appears on
				// fighterState0.
				program.WaitFor("fighterState0/labHp: 14");
				// The client acknowledges the played nodes with FightNodesPlayed.
				program.WaitForPacket("FightNodesPlayed", count);

				program.Server.Send("{\"proto\":\"FightEnd\",\"fight\":\"fight-1\",\"winner\":0}");
				screen = WaitGone(program, "Dlg/PanelFight");
				// Once the fight panel closes, the map HUD is back on screen.
				Assert.Contains("[map HUD]", screen);
			}
		}

		// The level up shows six stats and closes; the choice of the skill to forget wraps round its five
		// slots (the fifth is the new skill) and sends the one chosen; the report lists the round.
		[Fact]
		public void AfterALevelUpForgettingASkillCyclesTheSlotsAndSendsTheOneChosen()
		{
			using (var program = new TestProgram())
			{
				int me = Enter(program, "forgetter1");
				// Four skills fill every slot, so learning skill 5 asks which one to forget.
				string pet = Pet("pet-1", 1, me, 1, 2, 3, 4);
				StartWildFight(program, me, "", pet);
				program.Server.Send("{\"proto\":\"FightRoundBegin\",\"num\":1}");
				program.Server.Send("{\"proto\":\"FightNodes\",\"fight\":\"fight-1\",\"nodes\":[[{\"nt\":\"ShowActionDesc\",\"ms\":0,\"w\":0,\"d\":500,"
					+ "\"j\":{\"msg\":\"Leafkit used Stare!\"}},{\"nt\":\"PetLevelUp\",\"ms\":500,\"w\":0,\"d\":500,\"j\":{\"pet\":\"pet-1\",\"lv\":6}},"
					+ "{\"nt\":\"PetLearnSkill\",\"ms\":1000,\"w\":0,\"d\":99999,\"j\":{\"pet\":" + pet + ",\"sk\":5,\"lv\":6}}]]}");
				// labDelta5 is the sixth stat row of the level-up dialog.
				program.WaitFor("DlgFighterLevelUp/labDelta5: +1");
				program.WaitFor("Dlg/Fight/DlgFight_ForgetOrNot/btnForget");
				program.Run("tap Dlg/Fight/DlgFight_ForgetOrNot/btnForget");
				// Slot #4 shows the skill being learned, id 5.
				program.WaitFor("Dlg/DlgSelSkillToForget/PetSkills(Clone)/skillContainer/SkillInPetDetail(Clone)#4/goContainer/labSkillName: Splash Jet");
				program.Run("tap Dlg/DlgSelSkillToForget/PetSkills(Clone)/skillContainer/SkillInPetDetail(Clone)#0");
				program.WaitFor("Dlg/DlgConfirmForgetSkill/labName: Bump");
				// btnLeft from slot #0 wraps round to slot #4, the new skill, whose button gives
				// up learning.
				program.Run("tap Dlg/DlgConfirmForgetSkill/btnLeft");
				Assert.Contains("labBtn0: 放弃学习招式", program.WaitFor("Dlg/DlgConfirmForgetSkill/labName: Splash Jet"));
				// Two steps right from #4 go to #0 and then to #1, which holds Stare.
				program.Run("tap Dlg/DlgConfirmForgetSkill/btnRight", "tap Dlg/DlgConfirmForgetSkill/btnRight");
				Assert.Contains("labBtn0: 忘记此招式", program.WaitFor("Dlg/DlgConfirmForgetSkill/labName: Stare"));
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgConfirmForgetSkill/btn0");
				string sent = program.WaitForPacket("PetLearnSkillInFight", count);
				Assert.Contains("\"sk\":5", sent);
				// del is 2, the id Pet put in slot #1; sk is the new skill's id, 5.
				Assert.Contains("\"del\":2", sent);

				WaitGone(program, "DlgFighterLevelUp");
				program.Run("tap Dlg/PanelFight/btnReport");
				// Report line #3 is the indented learn message; line #1 must also be there.
				Assert.Contains("fightreportline(Clone)#1: ", program.WaitFor("fightreportline(Clone)#3:     Leafkit学会了Splash Jet"));
			}
		}

		[Fact]
		public void TheFighterStateListsABuffThatOpensItsDetail()
		{
			using (var program = new TestProgram())
			{
				int me = Enter(program, "watcher1");
				// The buff is id 20 with cs "3" at pos 1, the wild side.
				StartWildFight(program, me, "{\"id\":20,\"cs\":\"3\",\"pos\":1,\"prop\":{}}", Pet("pet-1", 1, me, 1, 2));
				// Tapping under fighterRoot1 opens the state of the wild side's fighter, where the
				// buff is.
				program.Run("tap Dlg/PanelFight/fighterRoot1/btnPetUnder");
				// cs "3" shows as the buff's label.
				Assert.Contains("DlgFighterState/labBuff0/Label: 3", program.WaitFor("DlgFighterState/labBuff0: Soaked"));
				// The buff entry is named by its id, 20.
				program.Run("tap Dlg/PanelFight/Dlg/Fight/DlgFighterState/labBuff0/20");
				program.WaitFor("DlgFighterBuffDetail/labBuffIntro: Drenched");
			}
		}

		// The list opens the picked pet; the one on the field cannot be swapped in; the toggles switch pets,
		// and a pet with two moves hides the moves of one with four (in both panels).
		[Fact]
		public void SwappingSendsThePetChosenInThePicker()
		{
			using (var program = new TestProgram())
			{
				int me = Enter(program, "swapper1");
				// pet-1 is out, because Fighter puts the first pet on the field.
				StartWildFight(program, me, "", Pet("pet-1", 1, me, 1, 2, 3, 4), Pet("pet-2", 2, me, 3, 4), Pet("pet-3", 3, me, 5, 6));
				program.Run("tap Dlg/PanelFight/btnPet");
				// A resp of 0 opens the picker.
				program.Server.Send("{\"proto\":\"BtnChangePetResp\",\"resp\":0,\"msg\":\"\"}");
				// Drizzlefin is pet id 3, the third pet in the list.
				program.WaitFor("goPetsParent/p#2/labName: Drizzlefin");
				program.Run("tap Dlg/Fight/DlgFight_SelPet/goPetsParent/p#1");
				// Emberpup, pet-2, is on the bench, so the change button shows.
				Assert.Contains("button Dlg/Fight/DlgFight_SelPet2/btnChangePet", program.WaitFor("panelNormal/labName: Emberpup"));
				program.Run("tap Dlg/Fight/DlgFight_SelPet2/0");
				// Toggle 0 is pet-1, the pet on the field: its four moves show and the change
				// button goes away.
				Assert.DoesNotContain("btnChangePet", program.WaitFor("panelNormal/skills3/container/labName: Spark Spit"));
				program.Run("tap Dlg/Fight/DlgFight_SelPet2/2");
				// pet-3 has two moves, so the third and fourth rows stay hidden.
				Assert.DoesNotContain("panelNormal/skills2", program.WaitFor("panelNormal/skills1/container/labName: Dash"));
				program.Run("tap Dlg/Fight/DlgFight_SelPet2/btnDetail", "tap Dlg/Fight/DlgFight_SelPet2/0");
				program.WaitFor("panelDetail/skills3/goContainer/labSkillName: Spark Spit");
				program.Run("tap Dlg/Fight/DlgFight_SelPet2/2");
				Assert.DoesNotContain("panelDetail/skills2", program.WaitFor("panelDetail/skills1/goContainer/labSkillName: Dash"));
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/Fight/DlgFight_SelPet2/btnChangePet");
				// The action sends the pet toggled last, pet-3, and not the one first picked in
				// the list.
				Assert.Contains("\"a\":1,\"p\":\"\",\"t\":0,\"j\":{\"pet\":\"pet-3\"}", program.WaitForPacket("FightAction", count));
			}
		}

		// The target list starts on the pet out: another pet's card takes a tap to pick it and one to use
		// the item; a PP item then asks for the move.
		[Fact]
		public void AnItemOnAPetTakesTwoTapsOnItsCardAndAPpItemAsksForTheMove()
		{
			using (var program = new TestProgram())
			{
				int me = Enter(program, "healer1");
				// Two of item 140001 go into the bag before the fight so the bag can list it.
				program.Server.Send("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + me + ",\"id\":140001,\"dt\":0,\"cnt\":2}}");
				StartWildFight(program, me, "", Pet("pet-1", 1, me, 1, 2), Pet("pet-2", 2, me, 3, 4));
				program.Run("tap Dlg/PanelFight/btnBag");
				// A resp of 0 opens the item dialog.
				program.Server.Send("{\"proto\":\"BtnItemResp\",\"resp\":0,\"msg\":\"\"}");
				program.WaitFor("Dlg/Fight/DlgFight_SelItem/column0");
				program.Run("tap Dlg/PanelFight/Dlg/Fight/DlgFight_SelItem/column0");
				string screen = program.WaitFor("labItemName: PP Drink");
				// Takes the third space-separated word of the PP Drink line, the path of its name
				// label.
				string row = screen.Split('\n').First(l => l.EndsWith("/labItemName: PP Drink")).Trim().Split(' ')[2];
				// Cutting off the label name leaves the row path, and btnItem is added to that
				// row.
				program.Run("tap " + row.Substring(0, row.LastIndexOf('/')) + "/btnItem");
				program.WaitFor("DlgFight_UseItem/labTitle: HP/PP回复");
				program.Run("tap Dlg/PanelFight/Dlg/Fight/DlgFight_UseItem/btnUse");
				// Card #1 is the second pet, pet-2, since the list starts on the pet that is out.
				string card = "Dlg/PanelFight/Dlg/Fight/DlgFight_SelItemTarget/containerPets/PetAsItemTarget(Clone)#1";
				program.WaitFor(card + "/btnPet");
				program.Run("tap " + card + "/btnPet");
				program.WaitFor(card + "/labName: Emberpup");
				// The first tap only picks the card; no move picker opens yet.
				Assert.DoesNotContain("DlgFight_SelItemTargetSk", Host.Commands.Show());
				program.Run("tap " + card + "/btnPet");
				// Slot #1 of pet-2 holds its second skill, id 4.
				string skill = "Dlg/PanelFight/Dlg/Fight/DlgFight_SelItemTargetSk/PetSkills(Clone)/skillContainer/SkillInPetDetail(Clone)#1";
				program.WaitFor(skill + "/goContainer/labSkillName: Spark Spit");
				int count = program.Server.Received.Count;
				// As with the card, one tap picks the skill and the next one uses it.
				program.Run("tap " + skill, "tap " + skill);
				// The action carries the item id, the pet's guid and skill id 4.
				Assert.Contains("\"a\":2,\"p\":\"\",\"t\":0,\"j\":{\"item\":140001,\"pet\":\"pet-2\",\"sk\":4}", program.WaitForPacket("FightAction", count));
			}
		}

		[Fact]
		public void TheChallengeListShowsARegionsNpcsAndChallengesOne()
		{
			using (var program = new TestProgram())
			{
				int me = Enter(program, "challenger1");
				// mode 1 with one record for NPC 1001 and t 1.
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgChallengeNpc\",\"mode\":1,\"data\":[{\"uid\":" + me + ",\"id\":1001,\"dt\":0,\"t\":1}]}");
				program.WaitFor("Dlg/DlgChallengeNpc/listRegion/region10000/Label: Meadow");
				program.Run("tap Dlg/DlgChallengeNpc/listRegion/region10000");
				string item = "Dlg/DlgChallengeNpc/listItem/dlgchallengenpcitem(Clone)";
				// The green colour tag marks the NPC as ready to be challenged.
				Assert.Contains(item + "/labTime: [007f00]可挑战", program.WaitFor(item + "/labName: Guide Mira"));
				program.Run("tap " + item);
				program.WaitFor("labMsg: 要直接挑战【Guide Mira】吗？");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgConfirm/btnOK");
				// The confirmed challenge sends the NPC id from the record.
				Assert.Contains("\"npc\":1001", program.WaitForPacket("ChallengeNpc", count));
			}
		}
	}
}
