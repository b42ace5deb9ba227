using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// The server starts a wild fight; the player picks a skill; a round plays and the fight ends.
	public class FightTests
	{
		static string Fighter(string guid, int id, int uid, int pos, int state, int ownerType, int sk0, int sk1)
		{
			return "{\"team\":[{\"guid\":\"" + guid + "\",\"id\":" + id + ",\"idex\":0,\"sex\":0,\"sg\":0,\"skin\":0,\"tx\":0,\"v\":0,\"uid\":" + uid
				+ ",\"pos\":0,\"name\":\"\",\"lv\":5,\"xg\":1,\"size\":50,\"hp\":19,\"exp\":0,\"qm\":0,\"pv0\":0,\"pv1\":0,\"pv2\":0,\"pv3\":0,\"pv4\":0,\"pv5\":0,"
				+ "\"up0\":0,\"up1\":0,\"up2\":0,\"up3\":0,\"up4\":0,\"up5\":0,\"cx\":0,\"cxer\":\"\",\"item\":0,\"sk0\":" + sk0 + ",\"pp0\":20,\"pm0\":20,\"sk1\":" + sk1
				+ ",\"pp1\":20,\"pm1\":20,\"sk2\":0,\"pp2\":0,\"pm2\":0,\"sk3\":0,\"pp3\":0,\"pm3\":0,\"yc\":0,\"ct\":0,\"ball\":0,\"bind\":0}],"
				+ "\"state\":" + state + ",\"pos\":" + pos + ",\"pet\":\"" + guid + "\",\"owner_type\":" + ownerType + ",\"owner\":" + uid
				+ ",\"temp\":{\"stat\":[0,0,0,0,0,0,0],\"spec\":0,\"attr\":\"\",\"attrex\":\"\",\"maxHp\":0}}";
		}

		static string Person(int serial, int type, string name, int tp)
		{
			return "{\"id\":{\"s\":" + serial + ",\"t\":" + type + ",\"n\":\"" + name + "\"},\"pos\":{\"m\":1,\"i\":1,\"x\":5,\"y\":5,\"h\":3},"
				+ "\"move\":{\"x\":5,\"y\":5,\"a\":0,\"sp\":100,\"rd\":0,\"fc\":2},\"tp\":" + tp + "}";
		}

		[Fact]
		public void AWildFightPlaysARoundAndEnds()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("fighter1");
				int me = program.Server.FindAccount("fighter1").Serial;
				program.Server.Send("{\"proto\":\"FightStart\",\"fid\":\"fight-1\",\"type\":0,\"field\":{\"f\":1,\"p\":0,\"w\":0},\"propMgr\":{},\"round\":0,"
					+ "\"state\":\"等待出场\",\"persons\":[" + Person(me, 0, "Hero", 1) + "," + Person(0, 1, "Wild", 0) + "],"
					+ "\"fighters\":[" + Fighter("pet-1", 1, me, 0, 1, 1, 1, 2) + "," + Fighter("wild-1", 3, 0, 1, 0, 0, 5, 6) + "],\"buff\":[]}");
				program.WaitFor("button Dlg/PanelFight/btnFight");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/PanelFight/btnFight");
				Assert.NotNull(program.Server.WaitFor("OnBtnFight", 5000, count));

				program.Server.Send("{\"proto\":\"BtnFightResp\",\"resp\":0,\"msg\":\"\"}");
				string screen = program.WaitFor("SkillInPetDetail(Clone)#0");
				string skill = screen.Split('\n').First(l => l.Contains("SkillInPetDetail(Clone)#0")).Trim().Split(' ').Last();
				program.Run("tap " + skill.Substring(0, skill.IndexOf("#0") + 2));
				Assert.Contains("\"sk\":1", program.Server.WaitFor("OnSelSkill", 5000, count));

				count = program.Server.Received.Count;
				program.Server.Send("{\"proto\":\"FightRoundBegin\",\"num\":1}");
				program.Server.Send("{\"proto\":\"FightNodes\",\"fight\":\"fight-1\",\"nodes\":[[{\"nt\":\"ShowActionDesc\",\"ms\":0,\"w\":0,\"d\":1000,"
					+ "\"j\":{\"msg\":\"Leafkit used Bump!\"}},{\"nt\":\"DeltaHp\",\"ms\":1000,\"w\":1,\"d\":1000,\"j\":{\"CurHp\":11}},"
					+ "{\"nt\":\"DeltaHp\",\"ms\":2000,\"w\":0,\"d\":1000,\"j\":{\"CurHp\":14}}]]}");
				program.WaitFor("fighterState0/labHp: 14");
				program.WaitForPacket("FightNodesPlayed", count);

				program.Server.Send("{\"proto\":\"FightEnd\",\"fight\":\"fight-1\",\"winner\":0}");
				for (int i = 0; i < 100 && screen.Contains("Dlg/PanelFight"); i++)
				{
					program.Commands.Wait(0.05);
					screen = Host.Commands.Show();
				}
				Assert.DoesNotContain("Dlg/PanelFight", screen);
				Assert.Contains("[map HUD]", screen);
			}
		}
	}
}
