/*
 * Prepares the working folder and the Application paths, then creates the scene's root objects one
 * at a time, each with its script added through StandIn. Build must run before any frame. On a
 * first run it copies the data folder into the work folder, and it sets paths, version and base
 * URL before the first script is added. Scripted makes a new named object with one script. Part
 * moves an existing object under the HUD container and adds its script there.
 */
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The first scene that Unity would load, built from the project's own scripts in the order that
	/// their Start methods need (WorldHost makes WorldProxy.instance, which GameStart.Start uses).
	/// Serialized fields are filled as for prefabs.
	/// </summary>
	public static class FirstScene
	{
		public static void Build(Settings settings)
		{
			string work = Path.GetFullPath(settings.workDir);
			// ver_data.txt marks a work folder that is already filled. When it is present nothing
			// is copied, so later changes in dataDir never reach that folder.
			if (!File.Exists(Path.Combine(work, "ver_data.txt")))
			{
				CopyFolder(settings.dataDir, work);
			}
			Application.persistentDataPath = work;
			Application.dataPath = work;
			Application.version = ResMgr.ver_game;
			StandIn.resourcesFolder = settings.resourcesDir;
			GameStart.baseUrl = settings.baseUrl;

			Scripted("WorldHost", typeof(WorldHost));
			GameObject res = StandIn.NewObject("ResMgr");
			res.AddComponent<AudioSource>();
			StandIn.AddScripted(res, typeof(ResMgr));
			Scripted("DlgUtil", typeof(DlgUtil));
			Scripted("GameStart", typeof(GameStart));
			Scripted("MapMonitor", typeof(MapMonitor));

			// The returned component is cast to UIMap so that its objects (goContainer, mainBall
			// and the rest) can be moved under the container and given their own scripts.
			UIMap hud = (UIMap)Scripted("UIMap", typeof(UIMap));
			Transform container = hud.goContainer.transform;
			Part(hud.mainBall, container, typeof(UIMainBall));
			Part(hud.notice, container, typeof(UINotice));
			Part(hud.goRightTop, container, typeof(MainUIRightTop));
			Part(hud.goNpcOperation, container, typeof(UIMapInteractive));
			Part(StandIn.NewObject("UIMapDark"), container, typeof(UIMapDark));
			hud.goMoveCtrl.name = "PanelMoveCtrl";
			Part(hud.goMoveCtrl, container, typeof(UIMoveCtrl));

			Scripted("RoleCardMgr", typeof(RoleCardMgr));
			Scripted("KeyInputMgr", typeof(KeyInputMgr));
			Scripted("IapHandler", typeof(IapHandler));
			Scripted("AliPayComponent", typeof(AliPayComponent));
			Scripted("WeChatComponent", typeof(WeChatComponent));
			StandIn.NewObject("TextureLogo");
			StandIn.NewObject("logo");
			StandIn.NewObject("Camera_Default").AddComponent<Camera>();
			StandIn.NewObject("fightSeParent");
		}

		static Component Scripted(string name, Type script)
		{
			return StandIn.AddScripted(StandIn.NewObject(name), script);
		}

		static void Part(GameObject go, Transform parent, Type script)
		{
			go.transform.parent = parent;
			StandIn.AddScripted(go, script);
		}

		/// <summary>
		/// Copies recursively, creating folders as needed and overwriting files that have the same
		/// name.
		/// </summary>
		static void CopyFolder(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
			{
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
			}
			foreach (string dir in Directory.GetDirectories(from))
			{
				CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
			}
		}
	}
}
