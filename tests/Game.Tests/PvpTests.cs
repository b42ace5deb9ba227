/*
 * Exercises the arena dialogs and toplists by sending server messages built with small JSON
 * helpers and tapping through the pages. Pet builds a level 5 pet, Record wraps two of them in a
 * one-round fight record, and Activity builds a list row whose open window is computed from the
 * current clock. The hub test runs as one long path: each sub-dialog is closed before the next
 * button is tapped. Packet counts are taken just before the tap whose reply is checked.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// The arena hub (main menu btn7) with its pages, activities, quests, records, replays, rules, toplist, team and shop; the
	// toplists of the map's button.
	public class PvpTests
	{
		/// <summary>
		/// Builds one pet object for a fight team; uid and cxer tie it to the side that owns it,
		/// and pos sets its slot.
		/// </summary>
		static string Pet(string guid, int id, int uid, int pos, string owner)
		{
			return "{\"guid\":\"" + guid + "\",\"id\":" + id + ",\"idex\":0,\"sex\":0,\"sg\":0,\"skin\":0,\"tx\":0,\"v\":0,\"uid\":" + uid + ",\"pos\":" + pos
				+ ",\"name\":\"\",\"lv\":5,\"xg\":1,\"size\":50,\"hp\":19,\"exp\":0,\"qm\":0,\"pv0\":0,\"up0\":0,\"pv1\":0,\"up1\":0,\"pv2\":0,\"up2\":0,\"pv3\":0,\"up3\":0,"
				+ "\"pv4\":0,\"up4\":0,\"pv5\":0,\"up5\":0,\"cx\":0,\"cxer\":\"" + owner + "\",\"item\":0,\"sk0\":1,\"pp0\":20,\"pm0\":20,\"isk0\":0,\"sk1\":2,\"pp1\":20,"
				+ "\"pm1\":20,\"isk1\":0,\"sk2\":0,\"pp2\":0,\"pm2\":0,\"isk2\":0,\"sk3\":0,\"pp3\":0,\"pm3\":0,\"isk3\":0,\"yc\":0,\"ycrr\":0,\"ct\":0,\"ball\":16001,\"bind\":0,\"bh\":0}";
		}

		// A fight record of the role against Ash (20001), one pet a side, 3 - 1 kills.
		internal static string Record(string guid, int me, int win)
		{
			// me fills both side0's s and the first pet's uid, so the record belongs to the role;
			// win is passed through as given, and k0 3 against k1 1 is what shows as 3 - 1.
			return "{\"guid\":\"" + guid + "\",\"arena\":1,\"mode\":0,\"t\":1797170000,\"pt\":3,\"c0\":1000,\"c1\":1010,\"win\":" + win
				+ ",\"d0\":12,\"d1\":-12,\"k0\":3,\"k1\":1,\"side0\":{\"s\":" + me + ",\"t\":0,\"n\":\"Hero\"},\"side1\":{\"s\":20001,\"t\":0,\"n\":\"Ash\"},"
				+ "\"data\":[{\"fighters\":[{\"team\":[" + Pet("pet-1", 1, me, 0, "Hero") + "]},{\"team\":[" + Pet("e-1", 2, 20001, 1, "Ash") + "]}]}]}";
		}

		// An activity of the list: its info as a JSON row, open from yesterday to tomorrow.
		static string Activity(int id, string name, int cost)
		{
			// tsBegin and tsEnd are now minus and plus 86400 seconds, so the row is open at any
			// run time; boxs gets thirteen 1 entries and awards twelve repeated string pairs.
			long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return "{\"id\":" + id + ",\"name\":[\"" + name + "\"],\"desc\":[\"Win 12\"],\"intro\":[\"" + name + " intro\"],\"res\":[\"\",\"\"],"
				+ "\"tsBegin\":" + (now - 86400) + ",\"tsEnd\":" + (now + 86400) + ",\"cost\":" + cost + ",\"boxs\":[" + string.Join(",", Enumerable.Repeat("1", 13))
				+ "],\"awards\":[" + string.Join(",", Enumerable.Repeat("\"990001\",\"10\"", 12)) + "]}";
		}

		[Fact]
		public void ArenaHubShowsItsPagesQuestsRecordsToplistTeamAndShop()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("arena1");
				int me = program.Server.FindAccount("arena1").Serial;
				// Quest progress is loaded before the hub opens, so the quest page can show it
				// later.
				program.Server.Send("{\"proto\":\"PvpQuestMgr\",\"data\":[{\"uid\":" + me + ",\"id\":2,\"dt\":1},{\"uid\":" + me + ",\"id\":42,\"dt\":4}]}");
				program.MenuButton(7);
				// Menu button 7 only sends OnBtnPvp; the hub opens when the ShowUI reply arrives.
				program.WaitForPacket("OnBtnPvp");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgPvp\",\"param\":\"2\"}");
				program.WaitFor("Dlg/DlgPvp/pages2/labName: Hero");
				// The hub turns to the page that param names 0.2 seconds after it opens.
				program.Run("wait 0.3");
				// Tapping tab 1 and then tab 2 checks that each tab brings up its own page's
				// button.
				program.Run("tap Dlg/DlgPvp/1");
				program.WaitFor("button Dlg/DlgPvp/pages1/btnInfo");
				program.Run("tap Dlg/DlgPvp/2");
				program.WaitFor("button Dlg/DlgPvp/pages2/btnTask");

				// The activities: a free one under way (one loss) and a paid one not joined, which opens its info.
				program.Server.Send("{\"proto\":\"ActivityDataMgr\",\"data\":[{\"uid\":" + me + ",\"id\":1,\"dt\":1797100000,\"win\":2,\"lose\":1,\"reset\":0,\"award\":0,\"final\":0}]}");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgPvp/0");
				// Tab 0 asks for the activity list, and the reply is sent only after that request
				// is seen.
				program.WaitForPacket("PvpActivityList", count);
				// The pool travels as a JSON string inside the info field, so every quote in the
				// two rows is escaped before it is embedded.
				program.Server.Send("{\"proto\":\"PvpActivityList\",\"info\":\"{\\\"pool\\\":[" + (Activity(1, "Spring Cup", 0) + "," + Activity(2, "Winter Cup", 100)).Replace("\"", "\\\"") + "]}\"}");
				Assert.Contains("prefabpvpactivity(Clone)#0/labWinTimes: 2", program.WaitFor("prefabpvpactivity(Clone)#1/goTitle/labTitle: Winter Cup"));
				// Row #1 is Winter Cup, which costs 100 and has no progress row; tapping it opens
				// its info dialog.
				program.Run("tap Dlg/DlgPvp/pages0/list/prefabpvpactivity(Clone)#1");
				program.WaitFor("dlg/dlgpvp_activityInfo/labIntro: Winter Cup intro");
				// The box frame is tapped, the info dialog is closed, and page 2 is shown again
				// for its replay buttons.
				program.Run("tap dlg/dlgpvp_activityInfo/sprBoxFrame", "tap dlg/dlgpvp_activityInfo/btnBgClose", "tap Dlg/DlgPvp/2");

				// The replays of arena 1, then arena 2; the rules.
				program.WaitFor("button Dlg/DlgPvp/pages2/btnVideo");
				// Each PvpLoadRecord is matched only from its own count, so the arena 2 request is
				// not mistaken for the arena 1 one.
				count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgPvp/pages2/btnVideo");
				Assert.Contains("\"arena\":1", program.WaitForPacket("PvpLoadRecord", count));
				// The trailing newline makes the wait match the whole title, so a longer title
				// would not pass.
				program.WaitFor("Dlg/DlgPvp_TV/labTitle: Rookie Arena\n");
				count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgPvp_TV/btnRight");
				Assert.Contains("\"arena\":2", program.WaitForPacket("PvpLoadRecord", count));
				program.WaitFor("Dlg/DlgPvp_TV/labTitle: Bronze Arena\n");
				// Left of arena 1 is arena 5.
				program.Run("tap Dlg/DlgPvp_TV/btnLeft", "tap Dlg/DlgPvp_TV/btnLeft");
				program.WaitFor("Dlg/DlgPvp_TV/labTitle: Diamond Arena\n");
				program.Run("tap Dlg/DlgPvp_TV/btnClose", "tap Dlg/DlgPvp/pages2/btnRule");
				program.WaitFor("dlg/dlgintro/labIntro: Win arena fights to earn cups.");
				program.Run("tap dlg/dlgintro/btnClose");

				program.Run("tap Dlg/DlgPvp/pages2/btnTask");
				// The quest text and box progress are read from the PvpQuestMgr data sent at the
				// start.
				string screen = program.WaitFor("PvpQuest_Item(Clone)#0/labQuestContent: Win 3 arena fights.");
				Assert.Contains("labSuperBoxProg: 4/20", screen);
				Assert.Contains("PvpQuest_DailyGift(Clone)/questScore0: +5", screen);
				program.Run("tap Dlg/DlgPvp_Quest/btnBack", "tap Dlg/DlgPvp/pages2/btnMyVideo");
				program.Server.Send("{\"proto\":\"MyRecordList\",\"data\":[" + Record("r1", me, 0) + "]}");
				// The record's kills, k0 3 and k1 1, show as 3 - 1.
				program.WaitFor("MyFightRecordItem(Clone)/labStarVs: 3 - 1");
				program.Run("tap Dlg/DlgPvp_Record/btnClose", "tap Dlg/DlgPvp/pages2/btnToplist");
				// A toplist reply with one row; only the row's name and the tab label are checked.
				program.Server.Send("{\"proto\":\"toplist\",\"cur\":1,\"data\":{\"season\":20261213,\"list\":[{\"uid\":20001,\"rank\":1,\"cup\":1500,\"name\":\"Ash\",\"gname\":\"Red\",\"lrank\":2}]}}");
				// tabName0 carries color markup in front of its text.
				Assert.Contains("Dlg/DlgPvp_toplist/tabName0: [2F596CFF]玩家", program.WaitFor("pvptoplistitem(Clone)/labName: Ash"));
				program.Run("tap Dlg/DlgPvp_toplist/list/pvptoplistitem(Clone)", "tap Dlg/DlgPvp_toplist/btnClose");

				// The team dialog opens straight from a ShowUI message, and btnSetCurTeam must
				// send team 3.
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgPvp_Team\"}");
				program.WaitFor("button Dlg/DlgPvp_Team/btnSetCurTeam");
				count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgPvp_Team/btnSetCurTeam");
				Assert.Contains("\"team\":3", program.WaitForPacket("PvpSetTeam", count));
				program.Run("tap Dlg/DlgPvp_Team/btnBack");

				// The shop items arrive before the dialog opens; row #1 is si 2, which the
				// PvpShopBuy packet sends as item 2.
				program.Server.Send("{\"proto\":\"ShowPvpShop\",\"tRefresh\":0,\"items\":[{\"si\":1,\"sc\":2,\"tp\":1,\"pc\":100},{\"si\":2,\"sc\":1,\"tp\":1,\"pc\":50}]}");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgPvp_Shop\"}");
				program.WaitFor("dlgpvpshop_item(Clone)#1/labName: Basic Ball");
				program.Run("tap Dlg/DlgPvp_Shop/sprBg/dlgpvpshop_item(Clone)#1");
				program.WaitFor("button Dlg/DlgConfirm/btnOK");
				count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgConfirm/btnOK");
				Assert.Contains("\"item\":2", program.WaitForPacket("PvpShopBuy", count));
			}
		}

		/// <summary>
		/// Opens the map's toplists button, picks the second list, and taps the role's own row,
		/// which after a confirm asks to set the honor 5 from the ShowUI message.
		/// </summary>
		[Fact]
		public void ToplistsOpenAListAndMyRankOffersItsHonor()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("ranked1");
				int me = program.Server.FindAccount("ranked1").Serial;
				program.WaitFor("button UIMap/goContainer/goRightTop/btnToplists");
				program.Run("tap UIMap/goContainer/goRightTop/btnToplists");
				// Without a count, WaitForPacket matches from the first received packet.
				program.WaitForPacket("LoadToplists");
				program.Server.Send("{\"proto\":\"Toplists\",\"lists\":[{\"tname\":\"Pvp1\",\"title\":\"Arena ranking\",\"bg\":\"\"},{\"tname\":\"Level\",\"title\":\"Level ranking\",\"bg\":\"\"}]}");
				program.WaitFor("toplists_item(Clone)#1/labTitle: Level ranking");
				program.Run("tap Dlg/dlgtoplists/listView/toplists_item(Clone)#1");
				// Row #1 is the Level list, so its tname is in the ShowToplist request.
				Assert.Contains("Level", program.WaitForPacket("ShowToplist"));
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgToplist\",\"tname\":\"Level\",\"bg\":\"\",\"honor\":5,\"listId\":2,\"name\":\"Level ranking\",\"list\":["
					+ "{\"uid\":" + me + ",\"id\":1,\"dt\":1797174000,\"score\":50,\"name\":\"Hero\",\"val\":\"Lv 50\"},"
					+ "{\"uid\":20001,\"id\":2,\"dt\":1797173000,\"score\":40,\"name\":\"Ash\",\"val\":\"Lv 40\"}]}");
				program.WaitFor("scoretoplistitem(Clone)#1/labScore: Lv 40");
				// Row #0 carries the role's uid; tapping it brings up a confirm, and OK sends
				// WantSetHonor.
				program.Run("tap Dlg/DlgToplist/list/scoretoplistitem(Clone)#0");
				program.WaitFor("button Dlg/DlgConfirm/btnOK");
				program.Run("tap Dlg/DlgConfirm/btnOK");
				Assert.Contains("\"honor\":5", program.WaitForPacket("WantSetHonor"));
			}
		}
	}
}
