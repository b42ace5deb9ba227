using System;
using System.IO;
using LitJson;

namespace Host
{
	/// <summary>
	/// What Unity's player settings and the build would fix: the account server's URL (it replaces
	/// GameStart's placeholder), the working folder that becomes persistentDataPath, the frame time.
	/// Read from host/settings.json; "--url", "--work", "--data", "--resources" and "--frame" on the
	/// command line override it.
	/// </summary>
	public class Settings
	{
		public string baseUrl = "http://127.0.0.1:8080";
		public string workDir = "work";
		public string dataDir = "data";
		public string resourcesDir = "Assets/Resources";
		public double frameTime = 0.033;

		public static Settings Load(string file, string[] args)
		{
			Settings s = File.Exists(file) ? JsonMapper.ToObject<Settings>(File.ReadAllText(file)) : new Settings();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--url": s.baseUrl = args[i + 1]; break;
					case "--work": s.workDir = args[i + 1]; break;
					case "--data": s.dataDir = args[i + 1]; break;
					case "--resources": s.resourcesDir = args[i + 1]; break;
					case "--frame": s.frameTime = Convert.ToDouble(args[i + 1]); break;
					default: throw new ArgumentException("unknown option " + args[i]);
				}
			}
			return s;
		}
	}
}
