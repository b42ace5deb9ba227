using System;
using System.Diagnostics;
using System.IO;
using GameServerStandIn;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// The program as the README starts it, in this process: the server stand-in on free loopback
	/// ports, the first scene of host/ with a fresh working folder, and the host's commands.
	/// </summary>
	public sealed class TestProgram : IDisposable
	{
		public readonly GameServer Server = new GameServer { Log = TextWriter.Null };
		public readonly Commands Commands;
		readonly string work = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

		public static string Root(string path)
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Game.csproj")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			return Path.Combine(dir, path);
		}

		public TestProgram()
		{
			StandIn.Clear();
			Server.Start(0, 0, Root("data"));
			var settings = new Settings
			{
				baseUrl = "http://127.0.0.1:" + Server.HttpPort,
				workDir = work,
				dataDir = Root("data"),
				resourcesDir = Root("Assets/Resources"),
				frameTime = 0.02,
			};
			FirstScene.Build(settings);
			Commands = new Commands(settings);
		}

		/// <summary>Runs the typed commands; fails on an answer that reports a fault.</summary>
		public void Run(params string[] lines)
		{
			foreach (string line in lines)
			{
				Assert.Equal(string.Empty, Commands.Run(line));
			}
		}

		/// <summary>Runs frames until the client has sent the packet (from index on); returns it.</summary>
		public string WaitForPacket(string proto, int from = 0, double seconds = 15)
		{
			var sw = Stopwatch.StartNew();
			string packet = Server.WaitFor(proto, 0, from);
			while (packet == null && sw.Elapsed.TotalSeconds < seconds)
			{
				Commands.Wait(0.05);
				packet = Server.WaitFor(proto, 0, from);
			}
			Assert.NotNull(packet);
			return packet;
		}

		/// <summary>Runs frames until the screen shows the text; returns the screen.</summary>
		public string WaitFor(string text, double seconds = 15)
		{
			var sw = Stopwatch.StartNew();
			string screen = Commands.Show();
			while (!screen.Contains(text) && sw.Elapsed.TotalSeconds < seconds)
			{
				Commands.Wait(0.05);
				screen = Commands.Show();
			}
			Assert.Contains(text, screen);
			return screen;
		}

		/// <summary>
		/// Registers the account, loads the data, enters the game and goes through the opening talk
		/// to the choice of the role's sex.
		/// </summary>
		public void EnterGame(string acc)
		{
			// The login dialog shows the server's news first; registering before it has come would
			// bring it up again on the way in.
			WaitFor("Dlg/DlgMsg/labelMsg: " + File.ReadAllText(Server.NewsFile));
			WaitFor("Dlg/DlgLogin/btnReg");
			Run("tap Dlg/DlgLogin/btnReg");
			WaitFor("Dlg/DlgReg/btnReg");
			Run("type Dlg/DlgReg/inputName " + acc, "type Dlg/DlgReg/inputPass pass1234",
				"type Dlg/DlgReg/inputPass2 pass1234", "tap Dlg/DlgReg/togAcceptLicense", "tap Dlg/DlgReg/btnReg");
			WaitFor("Dlg/DlgEnterGame/btnEnter");
			Run("tap Dlg/DlgEnterGame/btnEnter");
			for (int i = 0; i < 10; i++)
			{
				WaitFor("Dlg/DlgCreateRoleTalk/btnClose");
				Run("tap Dlg/DlgCreateRoleTalk/btnClose");
			}
			WaitFor("Dlg/DlgCreateRole_SelSex/1");
		}

		/// <summary>EnterGame, then the role is created and its map shown.</summary>
		public void EnterMap(string acc)
		{
			EnterGame(acc);
			Run("tap Dlg/DlgCreateRole_SelSex/1", "tap Dlg/DlgCreateRole_SelSex/btnOK");
			WaitFor("Dlg/DlgCreateRole_SelLook/btnOK");
			Run("type Dlg/DlgCreateRole_SelLook/inputName Hero", "tap Dlg/DlgCreateRole_SelLook/btnOK");
			for (int i = 0; i < 3; i++)
			{
				WaitFor("Dlg/DlgCreateRoleTalk/btnClose");
				Run("tap Dlg/DlgCreateRoleTalk/btnClose");
			}
			WaitFor("map Green Town: role 5,5");
		}

		/// <summary>Opens the main menu from the map and taps its button n.</summary>
		public void MenuButton(int n)
		{
			WaitFor("button UIMap/goContainer/mainBall");
			Run("tap UIMap/goContainer/mainBall");
			WaitFor("Dlg/DlgMainMenu/btn" + n);
			Run("tap Dlg/DlgMainMenu/btn" + n);
		}

		/// <summary>Turns tap-to-move on in the settings, as a player must before tapping the map.</summary>
		public void TurnTapToMoveOn()
		{
			MenuButton(9);
			WaitFor("Dlg/DlgSetting/list/dlgsetting_btn(Clone)#0");
			Run("tap Dlg/DlgSetting/list/dlgsetting_btn(Clone)#0");
			WaitFor("Dlg/DlgSettingSnd/labClickMove: 关");
			Run("tap Dlg/DlgSettingSnd/btnClickMove");
			WaitFor("Dlg/DlgSettingSnd/labClickMove: 开");
			Run("tap Dlg/DlgSettingSnd/btnBack", "tap Dlg/DlgSetting/btnBack", "tap Dlg/DlgMainMenu/btnBack");
		}

		public void Dispose()
		{
			StandIn.Clear();
			Server.Stop();
			try
			{
				Directory.Delete(work, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
