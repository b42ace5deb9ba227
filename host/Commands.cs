using System;
using System.Diagnostics;
using System.Text;
using DaldeDor;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The typed commands of the start, run between frames:
	/// show | tap &lt;path&gt; [x y] | hold &lt;path&gt; &lt;seconds&gt; | type &lt;path&gt; &lt;text&gt; | key &lt;KeyCode&gt; | wait &lt;seconds&gt; | quit.
	/// A path is an object's name (dialogs are named "Dlg/DlgX") followed by '/' and child names.
	/// </summary>
	public class Commands
	{
		readonly Settings settings;
		public bool quit;

		public Commands(Settings settings)
		{
			this.settings = settings;
		}

		public void Frame()
		{
			StandIn.RunFrame((float)settings.frameTime);
			quit |= StandIn.quitRequested;
		}

		/// <summary>Runs frames for the given seconds of real time, so that replies can arrive.</summary>
		public void Wait(double seconds)
		{
			var sw = Stopwatch.StartNew();
			do
			{
				Frame();
				System.Threading.Thread.Sleep(TimeSpan.FromSeconds(settings.frameTime));
			}
			while (sw.Elapsed.TotalSeconds < seconds && !quit);
		}

		public string Run(string line)
		{
			string[] parts = line.Trim().Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
			try
			{
				switch (parts[0])
				{
					case "": return string.Empty;
					case "show": return Show();
					case "tap": return Tap(arg);
					case "hold": return Hold(arg);
					case "tapcell": return TapCell(arg);
					case "type": return TypeText(arg);
					case "key":
						StandIn.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
						Frame();
						Frame();
						return string.Empty;
					case "wait":
						Wait(Convert.ToDouble(arg));
						return string.Empty;
					case "quit":
						quit = true;
						return string.Empty;
					default:
						return "unknown command: " + parts[0] + "\n";
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Exception: " + e);
				return "error: " + e.Message + "\n";
			}
		}

		// Two frames run before each tap or typed text, so that a dialog opened by the last frame has started.
		string Tap(string arg)
		{
			Frame();
			Frame();
			GameObject go = FindPathIn(arg, out string rest);
			string[] a = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (go == null)
			{
				return "no object " + arg + "\n";
			}
			Vector2? pos = null;
			if (a.Length >= 2)
			{
				pos = new Vector2(Convert.ToSingle(a[0]), Convert.ToSingle(a[1]));
			}
			bool done = NGUIStandIn.Tap(go, pos);
			Frame();
			return done ? string.Empty : "not tappable: " + arg + "\n";
		}

		/// <summary>Presses the object at path, runs frames for the seconds, then releases it.</summary>
		string Hold(string arg)
		{
			Frame();
			Frame();
			GameObject go = FindPathIn(arg, out string rest);
			if (!NGUIStandIn.Press(go, true))
			{
				return "not tappable: " + arg + "\n";
			}
			Wait(rest.Length > 0 ? Convert.ToDouble(rest) : 1);
			NGUIStandIn.Press(go, false);
			Frame();
			return string.Empty;
		}

		/// <summary>
		/// A tap on the map at the screen point of cell x,y: the inverse of MainRoleCtrl.TouchPos2Grid
		/// (32 pixels a cell, the map root under the role's view moved and scaled).
		/// </summary>
		string TapCell(string arg)
		{
			string[] a = arg.Split(' ');
			Frame();
			Frame();
			if (MainRoleCtrl.cs == null || UIMap.cs == null)
			{
				return "no map\n";
			}
			Transform root = MainRoleCtrl.cs.transform.parent.parent;
			float x = (Convert.ToInt32(a[0]) * 32 + 16) * root.localScale.x + Screen.width / 2 + root.localPosition.x;
			float y = root.localPosition.y + Screen.height / 2 - (Convert.ToInt32(a[1]) * 32 + 16) * root.localScale.y;
			bool done = NGUIStandIn.Tap(UIMap.cs.goContainer, new Vector2(x, y));
			Frame();
			return done ? string.Empty : "not tappable: the map\n";
		}

		string TypeText(string arg)
		{
			Frame();
			Frame();
			GameObject go = FindPathIn(arg, out string text);
			if (go == null)
			{
				return "no object " + arg + "\n";
			}
			NGUIStandIn.Type(go, text);
			Frame();
			return string.Empty;
		}

		/// <summary>
		/// The object named by the longest part of arg before a space (a path may hold spaces) that
		/// FindPath finds; rest: what follows it, less the space.
		/// </summary>
		static GameObject FindPathIn(string arg, out string rest)
		{
			for (int cut = arg.Length; cut > 0; cut = arg.LastIndexOf(' ', cut - 1))
			{
				GameObject go = FindPath(arg.Substring(0, cut));
				if (go != null)
				{
					rest = cut < arg.Length ? arg.Substring(cut + 1) : string.Empty;
					return go;
				}
			}
			rest = string.Empty;
			return null;
		}

		/// <summary>
		/// The longest leading part that names an active object, then child names (a child's name may
		/// hold '/', as dialogs' names do); "name#k" is the k-th of the children with that name, as
		/// show prints them.
		/// </summary>
		public static GameObject FindPath(string path)
		{
			for (int cut = path.Length; cut > 0; cut = path.LastIndexOf('/', cut - 1))
			{
				GameObject go = GameObject.Find(path.Substring(0, cut));
				if (go != null)
				{
					Transform t = Child(go.transform, cut < path.Length ? path.Substring(cut + 1).Split('/') : new string[0], 0);
					return t == null ? null : t.gameObject;
				}
			}
			return null;
		}

		static Transform Child(Transform t, string[] parts, int from)
		{
			if (from == parts.Length)
			{
				return t;
			}
			for (int upto = parts.Length; upto > from; --upto)
			{
				string name = string.Join("/", parts, from, upto - from);
				int hash = name.LastIndexOf('#'), k;
				if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out k))
				{
					k = 0;
					hash = name.Length;
				}
				name = name.Substring(0, hash);
				for (int i = 0; i < t.childCount; ++i)
				{
					if (t.GetChild(i).name == name && k-- == 0)
					{
						Transform found = Child(t.GetChild(i), parts, upto);
						if (found != null)
						{
							return found;
						}
						break;
					}
				}
			}
			return null;
		}

		/// <summary>Each open dialog with its labels, inputs, buttons and toggles; then the map.</summary>
		public static string Show()
		{
			var sb = new StringBuilder();
			foreach (GameObject root in StandIn.Roots)
			{
				if (root.name == "DlgUtil")
				{
					for (int i = 0; i < root.transform.childCount; ++i)
					{
						GameObject dlg = root.transform.GetChild(i).gameObject;
						if (dlg.activeInHierarchy && dlg.GetComponent<UILabel>() == null)
						{
							sb.Append("[").Append(dlg.name).Append("]\n");
							Widgets(dlg.transform, dlg.name, sb);
						}
					}
				}
			}
			WorldProxy world = WorldProxy.instance;
			if (UIMap.cs != null && UIMap.cs.goContainer.activeInHierarchy)
			{
				sb.Append("[map HUD]\n");
				Widgets(UIMap.cs.transform, UIMap.cs.name, sb);
			}
			if (world != null && world.curMap != null && world.mainRole != null)
			{
				sb.Append("map ").Append(world.curMap.GetName()).Append(": role ")
					.Append(world.mainRole.pos.grid.x).Append(",").Append(world.mainRole.pos.grid.y);
				foreach (GridPos g in world.mainRole.tapMovePath)
				{
					sb.Append(g == world.mainRole.tapMovePath[0] ? " walking " : " > ").Append(g.x).Append(",").Append(g.y);
				}
				sb.Append("\n");
				foreach (NpcProxy npc in world.curMap.npcMgr.entities.Values)
				{
					sb.Append("npc ").Append(npc.id.name).Append(" at ").Append(npc.pos.grid.x).Append(",").Append(npc.pos.grid.y).Append("\n");
				}
			}
			return sb.ToString();
		}

		static void Widgets(Transform t, string path, StringBuilder sb)
		{
			for (int i = 0; i < t.childCount; ++i)
			{
				Transform c = t.GetChild(i);
				if (!c.gameObject.activeInHierarchy)
				{
					continue;
				}
				string p = path + "/" + c.name;
				int same = 0, before = 0;
				for (int j = 0; j < t.childCount; ++j)
				{
					if (t.GetChild(j).name == c.name)
					{
						same++;
						before += j < i ? 1 : 0;
					}
				}
				if (same > 1)
				{
					p += "#" + before;
				}
				UIInput input = c.GetComponent<UIInput>();
				UIToggle toggle = c.GetComponent<UIToggle>();
				UIButton button = c.GetComponent<UIButton>();
				UILabel label = c.GetComponent<UILabel>();
				if (input != null)
				{
					sb.Append("  input  ").Append(p).Append(" = \"").Append(input.value).Append("\"\n");
				}
				else if (toggle != null)
				{
					sb.Append("  toggle ").Append(p).Append(toggle.value ? " [x]\n" : " [ ]\n");
				}
				else if (button != null)
				{
					sb.Append("  button ").Append(p).Append(button.enabled ? "\n" : " (disabled)\n");
				}
				else if (label != null && !string.IsNullOrEmpty(label.text))
				{
					sb.Append("  label  ").Append(p).Append(": ").Append(label.text.Replace("\n", " / ")).Append("\n");
				}
				Widgets(c, p, sb);
			}
		}
	}
}
