/*
 * Drives the client through its account screens by tapping and typing named widgets, then checks
 * what the screen shows or which packets reach the server. Each test opens its own TestProgram in
 * a using block, so every test starts from a fresh server and client. Each test calls EnterMap at
 * some point to register an account and reach the map. OpenSetting reaches a settings row through
 * main-menu button 9. Server.Send pushes server messages, such as a news list or the robot-check
 * talk, that the client then shows.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// The account jobs: login and news, the phone reset, channels and servers, settings, the anti-bot check.
	public class AccountTests
	{
		/// <summary>
		/// Waits for the row before tapping, because the list rows are clones that appear only once
		/// the dialog is built. The row is the clone index: below, 0 leads to the sound settings
		/// with logout, 2 to the channels and 5 to the phone reset.
		/// </summary>
		static void OpenSetting(TestProgram program, int row)
		{
			program.MenuButton(9);
			program.WaitFor("Dlg/DlgSetting/list/dlgsetting_btn(Clone)#" + row);
			program.Run("tap Dlg/DlgSetting/list/dlgsetting_btn(Clone)#" + row);
		}

		[Fact]
		public void ShowsTheNewsAndRefusesAWrongPassword()
		{
			using (var program = new TestProgram())
			{
				// The news shows as soon as the client starts, before any login.
				program.WaitFor("Dlg/DlgMsg/labelMsg: News of the stand-in server");
				program.Run("tap Dlg/DlgMsg/btnOK", "wait 0.1");
				// Checking that OK closed the message makes the next wait see the dialog reopened
				// by btnNews, not the first one left on screen.
				Assert.DoesNotContain("DlgMsg", program.Commands.Run("show"));
				program.Run("tap Dlg/DlgLogin/btnNews");
				program.WaitFor("Dlg/DlgMsg/labelMsg: News of the stand-in server");

				// EnterGame begins by waiting for this same news message, which btnNews has left
				// showing.
				program.EnterMap("newsreader1");
				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgActivityNews\",\"news\":[{\"name\":\"Spring party\",\"time\":\"03-01\",\"tips\":\"Come to Green Town\"},{\"name\":\"New pets\",\"time\":\"03-05\",\"tips\":\"Two new pets\"}]}");
				// List children are indexed from 0, so list/1 is the second entry, the one dated
				// 03-05; tapping it shows that entry's tips.
				program.WaitFor("Dlg/DlgActivityNews/list/1/labTime: 03-05");
				program.Run("tap Dlg/DlgActivityNews/list/1");
				program.WaitFor("Dlg/DlgTips/labDesc: Two new pets");

				// Main-menu button 8 asks for confirmation and then returns to the login dialog,
				// which keeps the account name.
				program.Run("tap Dlg/DlgActivityNews/btnOK", "tap UIMap/goContainer/mainBall", "tap Dlg/DlgMainMenu/btn8");
				program.WaitFor("Dlg/DlgConfirm/btnOK");
				program.Run("tap Dlg/DlgConfirm/btnOK");
				program.WaitFor("Dlg/DlgLogin/inputName = \"newsreader1\"");
				program.Run("type Dlg/DlgLogin/inputPass wrongpass");
				// The trailing newline ends the match at the message, so a longer text would not
				// pass.
				program.WaitFor("Dlg/DlgMsg/labelMsg: 密码错误\n");
				// After the refusal the enter-game dialog must not be on screen.
				Assert.DoesNotContain("DlgEnterGame", program.Commands.Run("show"));
			}
		}

		[Fact]
		public void ResetsThePhoneNumber()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("phoneowner1");
				OpenSetting(program, 5);
				program.WaitFor("Dlg/DlgPhoneReset/btnOK");
				// Seven digits are typed first, which the dialog rejects with the message awaited
				// next.
				program.Run("type Dlg/DlgPhoneReset/newPassword 1390000", "tap Dlg/DlgPhoneReset/btnOK");
				program.WaitFor("labelMsg: 手机号必须是11位的");
				// The number typed into newPassword, not the one in phoneNumber, is the one the
				// server stores, as the assertion below checks.
				program.Run("type Dlg/DlgPhoneReset/newPassword 13900000000", "type Dlg/DlgPhoneReset/phoneNumber 13800000000",
					"tap Dlg/DlgPhoneReset/btnOK");
				program.WaitFor("labelMsg: 手机号已修改");
				Assert.Equal("13900000000", program.Server.FindAccount("phoneowner1").Phone);
			}
		}

		// Two channels, on the stand-in's two ports: the client reads the channel off the port's last two digits.
		[Fact]
		public void SwitchesToTheOtherChannelAndPicksAServerAndAPlatform()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("switcher1");
				OpenSetting(program, 2);
				string screen = program.WaitFor("DlgChannel_Item(Clone)#1/labItem: 频道");
				// For example, a TCP port ending in 12 makes here "12". The other channel is the
				// digits after the channel word on item #1.
				string here = (program.Server.TcpPort % 100).ToString(), other = Regex.Match(screen, @"#1/labItem: 频道(\d+)").Groups[1].Value;
				Assert.Contains("Dlg/DlgChannel/labTitle: 当前频道 " + here, screen);
				// Item #0 is the current channel, so tapping it only shows a tip.
				program.Run("tap Dlg/DlgChannel/listChannel/DlgChannel_Item(Clone)#0");
				program.WaitFor("Dlg/DlgTips/labDesc: 当前就在频道" + here);
				program.Run("tap Dlg/DlgChannel/listChannel/DlgChannel_Item(Clone)#1");
				program.WaitFor("Dlg/DlgConfirm/labMsg: 确定要切换到频道" + other + "吗？");
				// Counting the packets first makes WaitForPacket skip the MapLoaded sent when the
				// map was first entered.
				int count = program.Server.Received.Count;
				program.Run("tap Dlg/DlgConfirm/btnOK");
				program.WaitForPacket("MapLoaded", count);
				OpenSetting(program, 2);
				program.WaitFor("Dlg/DlgChannel/labTitle: 当前频道 " + other);

				program.Server.Send("{\"proto\":\"ShowUI\",\"ui\":\"DlgServerList\"}");
				program.WaitFor("Dlg/DlgServerList/listChannel/ChannelItem(Clone)#1/labText: stand-in server 2");
				program.Run("tap Dlg/DlgServerList/listChannel/ChannelItem(Clone)#1");
				// Picking the second server brings up the enter-game dialog.
				program.WaitFor("Dlg/DlgEnterGame/btnEnter");

				// Backing out of the channel dialog returns to the settings list, whose row 0
				// holds the logout button.
				program.Run("tap Dlg/DlgChannel/btnBack", "tap Dlg/DlgSetting/list/dlgsetting_btn(Clone)#0");
				program.WaitFor("Dlg/DlgSettingSnd/btnLogout");
				program.Run("tap Dlg/DlgSettingSnd/btnLogout", "tap Dlg/DlgConfirm/btnOK");
				program.WaitFor("Dlg/DlgLogin/btnSelPt");
				program.Run("type Dlg/DlgLogin/inputName wantalpha", "tap Dlg/DlgLogin/btnSelPt");
				program.WaitFor("Dlg/DlgSelectPlatform/pfo");
				program.Run("tap Dlg/DlgSelectPlatform/alpha");
				// Picking the alpha platform sets the static GameStart.baseUrl, which the
				// assertion reads directly.
				Assert.Equal("https://alpha.gameserver.example", GameStart.baseUrl);
			}
		}

		[Fact]
		public void ChangesThePasswordAndLogsOut()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("settler1");
				OpenSetting(program, 0);
				program.WaitFor("Dlg/DlgSettingSnd/btnPassword");
				program.Run("tap Dlg/DlgSettingSnd/btnPassword");
				program.WaitFor("Dlg/DlgModifyPassword/btnMod");
				program.Run("type Dlg/DlgModifyPassword/oldPassword pass1234", "type Dlg/DlgModifyPassword/newPassword pass5678",
					"type Dlg/DlgModifyPassword/newPassword2 pass5678", "type Dlg/DlgModifyPassword/phoneNumber 13800000000",
					"tap Dlg/DlgModifyPassword/btnMod");
				// Searching from index 0 is enough because no other ModifyPassword packet is sent
				// in this session.
				Assert.Contains("\"new\":\"pass5678\"", program.WaitForPacket("ModifyPassword"));
				program.Run("tap Dlg/DlgSettingSnd/btnLogout", "tap Dlg/DlgConfirm/btnOK");
				program.WaitFor("Dlg/DlgLogin/btnLogin");
			}
		}

		// The robot check is a talk with the id RobotCheckTalkId; its deadline is the prop tsRobot plus RobotCheckSeconds.
		[Fact]
		public void AnswersTheRobotCheckWithTheChosenOption()
		{
			using (var program = new TestProgram())
			{
				program.EnterMap("human1");
				// With tsRobot set to the current time, the deadline lies RobotCheckSeconds ahead,
				// so the check is still open while the test answers.
				program.Server.Send("{\"proto\":\"Prop\",\"prop\":\"tsRobot\",\"val\":\"" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "\"}");
				program.Server.Send("{\"proto\":\"ShowNpcTalk\",\"data\":{\"t\":1234567,\"npc\":0,\"a\":\"\",\"as\":0,\"o\":[{\"id\":11,\"lab\":\"Cat\",\"icon\":\"\",\"ex\":\"a\"},{\"id\":12,\"lab\":\"Dog\",\"icon\":\"\",\"ex\":\"b\"},{\"id\":13,\"lab\":\"Bird\",\"icon\":\"\",\"ex\":\"c\"},{\"id\":14,\"lab\":\"Fish\",\"icon\":\"\",\"ex\":\"d\"}],\"s\":[{\"s\":0,\"t\":0,\"c\":\"Which one barks?\"}],\"cb\":\"robot\"}}");
				// Options are indexed from 0, so Fish showing on opt3 means all four options are
				// drawn.
				program.WaitFor("Dlg/DlgTuringTest2/opt3: Fish");
				// opt1 is the second option, Dog. The packet must carry that option's id 12 as s
				// and its ex value b as op.
				program.Run("tap Dlg/DlgTuringTest2/opt1/1", "tap Dlg/DlgTuringTest2/btnOK");
				program.WaitFor("Dlg/DlgConfirm/labMsg: 你选择的答案是 Dog");
				program.Run("tap Dlg/DlgConfirm/btnOK");
				string done = program.WaitForPacket("NpcTalkDone");
				Assert.Contains("\"s\":12", done);
				Assert.Contains("\"op\":\"b\"", done);
			}
		}
	}
}
