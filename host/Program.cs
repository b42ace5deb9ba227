using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Host
{
	/// <summary>
	/// The start: builds the first scene, runs frames at the frame time and, between frames, runs the
	/// commands typed on standard input (see Commands).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Settings settings = Settings.Load("host/settings.json", args);
			FirstScene.Build(settings);
			Commands commands = new Commands(settings);

			var lines = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					lines.Add(line);
				}
				lines.Add("quit");
			});
			reader.IsBackground = true;
			reader.Start();

			Console.WriteLine("ready: type show, tap <path> [x y], hold <path> <seconds>, type <path> <text>, key <KeyCode>, wait <seconds>, quit");
			while (!commands.quit)
			{
				string line;
				if (lines.TryTake(out line, TimeSpan.FromSeconds(settings.frameTime)))
				{
					Console.Write(commands.Run(line));
				}
				else
				{
					commands.Frame();
				}
			}
			return 0;
		}
	}
}
