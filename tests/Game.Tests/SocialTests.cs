/*
 * Walks social dialogs opened from the map: bounty offers and their search, mail with an
 * attachment, the friend list with its role card and students, and the guild list and guild
 * creation. Each test enters a map with a new account and answers the client's request packets
 * with server messages. It checks the packets sent after a tap from the count taken just before
 * it. Now supplies the current Unix time, so expire and ts values sit at or after the clock.
 */
using System;
using Xunit;

namespace Game.Tests
{
	// The social jobs from the map: the bounty board, mail, friends with their role cards, the guild.
	public class SocialTests
	{
		/// <summary>
		/// Seconds since the Unix epoch in UTC, used so offers expire a day after the run and mail
		/// and card times are current.
		/// </summary>
		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		[Fact]
		public void TheBountyBoardSearchesAndSetsABountyInTheChosenCurrency()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("bounty1");
				// The shared tail of each offer closes the object, with expire a day from now so
				// both offers are still open.
				string offer = ",\"pt\":990001,\"price\":500,\"expire\":" + (Now() + 86400) + ",\"provider\":0,\"ts2\":0,\"ts3\":0,\"data\":\"\"}";
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgOffer\",\"res\":[],\"offers\":[{\"guid\":\"of-1\",\"uid\":20001,\"target\":223002,\"name\":\"Red Berry\"" + offer
					+ ",{\"guid\":\"of-2\",\"uid\":20002,\"target\":2,\"name\":\"Basic Ball\"" + offer + "]}");
				program.WaitFor("Dlg/DlgOffer/list/of-2/labName: Basic Ball");
				program.Run("tap Dlg/DlgOffer/btnSearch");
				program.WaitFor("Dlg/dlgmarketsearchitem/btnOK");
				program.Run("type Dlg/dlgmarketsearchitem/inputName Berry", "tap Dlg/dlgmarketsearchitem/btnOK");
				// Searching for Berry matches only Red Berry of the two offers, hence a count of
				// 1.
				program.WaitFor("Dlg/DlgOffer/goSearch/labTotal: 搜到符合条件的 1 个悬赏");

				// mode 0 with an itemPool of two ids; the dialog opens with currency 990002
				// selected.
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgOfferSet\",\"mode\":0,\"itemPool\":[223002,1]}");
				program.WaitFor("toggle Dlg/DlgOfferSet/990002 [x]");
				// Switching to 990001 before choosing the item is what the CreateOffer packet
				// later checks.
				program.Run("tap Dlg/DlgOfferSet/990001", "tap Dlg/DlgOfferSet/btnSel");
				program.WaitFor("Dlg/DlgSelect/btnOK");
				// Row #0 of the select list is the first id of itemPool, which the dialog then
				// names Red Berry.
				program.Run("tap Dlg/DlgSelect/listView/dlgselect_item(Clone)#0/btn", "tap Dlg/DlgSelect/btnOK");
				program.WaitFor("Dlg/DlgOfferSet/labName: Red Berry");
				int count = program.Server.Received.Count;
				program.Run("type Dlg/DlgOfferSet/inputPrice 200", "tap Dlg/DlgOfferSet/btnOK");
				Assert.Contains("\"pt\":990001", program.WaitForPacket("CreateOffer", count));
			}
		}

		[Fact]
		public void AMailsAttachmentIsTaken()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("postbox1");
				// The attachment is itself JSON inside a string, so its quotes are escaped; it
				// holds one item with cnt 3, which shows as x3.
				string mail = "{\"uid\":10001,\"guid\":\"m1\",\"dt\":" + Now() + ",\"title\":\"Gift\",\"content\":\"Three potions\","
					+ "\"attachment\":\"{\\\"items\\\":[{\\\"uid\\\":10001,\\\"id\\\":1,\\\"dt\\\":0,\\\"cnt\\\":3}],\\\"pets\\\":[]}\",\"state\":0}";
				// A single Mail message makes the mail button appear on the map before the mail
				// list is loaded.
				program.Server.Send("{\"proto\":\"Mail\",\"data\":" + mail + "}");
				program.WaitFor("button UIMap/goContainer/goRightTop/panelMail/btnMail");
				program.Run("tap UIMap/goContainer/goRightTop/panelMail/btnMail");
				program.WaitForPacket("TapMail");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgMail\"}");
				// The dialog asks with LoadMail, and MailMgr is sent only after that request.
				program.WaitForPacket("LoadMail");
				program.Server.Send("{\"proto\":\"MailMgr\",\"data\":[" + mail + "]}");
				program.WaitFor("Dlg/DlgMail/listMail/mailinlist(Clone)/labTitle: Gift");
				program.Run("tap Dlg/DlgMail/listMail/mailinlist(Clone)");
				program.WaitFor("dlg/DlgMailContent/labItem0: x3");
				int count = program.Server.Received.Count;
				program.Run("tap dlg/DlgMailContent/btnGet");
				Assert.Contains("\"guid\":\"m1\"", program.WaitForPacket("GetMailAttachment", count));
				// The mail count drops to 0 once the attachment has been taken.
				program.WaitFor("Dlg/DlgMail/labMailCnt: 0");
			}
		}

		[Fact]
		public void AFriendsRowOpensTheRoleCardAndStudentsAreListed()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("friend1");
				program.MenuButton(5);
				// 0/200 shows the list is empty before any friends arrive.
				program.WaitFor("Dlg/DlgFriend/labCnt: 0/200");
				// The role card for 20001 is sent before the friend list, so the row for 20001 has
				// a name to show.
				program.Server.Send("{\"proto\":\"RoleCard\",\"roleid\":20001,\"data\":{\"id\":{\"s\":20001,\"t\":0,\"n\":\"Ash\"},\"sex\":0,\"ch\":1,\"last\":0,"
					+ "\"lihui\":[0,0,0,0,0,0,0,0,0],\"pvp\":[],\"title\":0,\"ts\":" + Now() + ",\"badge\":2,\"gid\":\"g-1\",\"gname\":\"Leaf Club\",\"gicon\":100,\"gframe\":0}}");
				program.Server.Send("{\"proto\":\"FriendMgr\",\"data\":[{\"uid\":10001,\"id\":20001,\"dt\":0}]}");
				program.WaitFor("Dlg/DlgFriend/list/FriendItem20001/labName: Ash");
				// A friend the server adds shows on the open page.
				program.Server.Send("{\"proto\":\"Friend\",\"data\":{\"uid\":10001,\"id\":20003,\"dt\":0}}");
				// 2/200 counts 20001 and the newly added 20003.
				Assert.Contains("button Dlg/DlgFriend/list/FriendItem20003", program.WaitFor("Dlg/DlgFriend/labCnt: 2/200"));
				program.Run("tap Dlg/DlgFriend/list/FriendItem20001");
				program.WaitFor("prefabpopupmenuitem(Clone)#0/labMenu: 查看信息");
				program.Run("tap Dlg/PopupMenu/sprBg/prefabpopupmenuitem(Clone)#0/btnMenu");
				// The card shows only the buttons its json names: none here; the embedded preview has no back button.
				string card = program.WaitFor("Dlg/DlgRoleCard/labGuild: Leaf Club");
				// No element whose name contains _btn is on the screen.
				Assert.DoesNotContain("_btn", card);
				Assert.DoesNotContain("clothPreview/btnBack", card);
				// Three closes return to the map before the students dialog opens from a ShowUI
				// message.
				program.Run("tap Dlg/DlgRoleCard/btnClose", "tap Dlg/DlgFriend/btnBack", "tap Dlg/DlgMainMenu/btnBack");

				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgStudents\"}");
				program.WaitForPacket("StudentMgr");
				program.Server.Send("{\"proto\":\"StudentMgr\",\"data\":[{\"uid\":10001,\"id\":20001,\"dt\":0}]}");
				// The students row uses the friend row layout and shows badge 2 from the role
				// card.
				program.WaitFor("Dlg/DlgStudents/list/FriendItem20001/labBadge: 徽章:2");
			}
		}

		/// <summary>
		/// Tab 0 of the guild dialog asks for the guild list, and tapping a listed guild asks for
		/// its info by gid. Tab 1 creates a guild with the icon picked in the icon dialog.
		/// </summary>
		[Fact]
		public void TheGuildListAsksForAGuildAndANewGuildTakesTheChosenIcon()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("guild1");
				program.WaitFor("button UIMap/goContainer/goRightTop/btnGuild");
				program.Run("tap UIMap/goContainer/goRightTop/btnGuild");
				program.WaitForPacket("TapBtnGuild");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgGuildCreate\"}");
				program.WaitFor("toggle Dlg/DlgGuildCreate/0_guildTab");
				// Tab 0 asks for the guild list with LoadGuilds.
				program.Run("tap Dlg/DlgGuildCreate/0_guildTab");
				program.WaitForPacket("LoadGuilds");
				program.Server.Send("{\"proto\":\"Guilds\",\"data\":[{\"gid\":\"g-1\",\"name\":\"Leaf Club\",\"intro\":\"Plants\",\"lv\":1,\"tp\":0,"
					+ "\"icon\":100,\"icon_frame\":11,\"score\":120,\"tech\":0,\"badge\":0,\"dt\":0,\"mb\":2}]}");
				program.WaitFor("Dlg/DlgGuildCreate/listGuild/dlgguildlist_item(Clone)/labName: Leaf Club");
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgGuildCreate/listGuild/dlgguildlist_item(Clone)");
				// Tapping a row sends TapBtnGuildInfo with the guild's gid.
				Assert.Contains("g-1", program.WaitForPacket("TapBtnGuildInfo", count));

				// Tab 1 is the create page, and the icon dialog is opened from it.
				program.Run("tap Dlg/DlgGuildCreate/1_guildTab", "tap Dlg/DlgGuildCreate/btnSetIcon");
				program.WaitFor("toggle Dlg/DlgGuildIcon/1");
				// Icon group 1 lists icon 500.
				program.Run("tap Dlg/DlgGuildIcon/1");
				program.WaitFor("toggle Dlg/DlgGuildIcon/listView/500");
				program.Run("tap Dlg/DlgGuildIcon/listView/500", "tap Dlg/DlgGuildIcon/btnClose");
				count = program.Server.Received.Count;
				program.Run("type Dlg/DlgGuildCreate/guildName Sun", "tap Dlg/DlgGuildCreate/btnCreate");
				// CreateGuild carries the icon chosen in the icon dialog, not the 100 of the
				// listed guild.
				Assert.Contains("\"icon\":500", program.WaitForPacket("CreateGuild", count));
			}
		}
	}
}
