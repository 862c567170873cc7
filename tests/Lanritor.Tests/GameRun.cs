using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace lanritor.Tests
{
	// Runs the program as its start does (AppMain.Run) on an input script, with the documents folder of the test's own.
	static class GameRun
	{
		public static string NewDocuments()
		{
			// The trailing slash matters, because callers join subfolders to it by concatenation
			// (documents + "other/").
			return Path.Combine(Path.GetTempPath(), "lanritor-run-" + Guid.NewGuid().ToString("N")) + "/";
		}

		// the printed lines; rest: the input the program left unread
		public static List<string> Run(string documents, string script, out string rest)
		{
			// DocumentsPath and Console are static, so two runs at once would mix their input and
			// output.
			SETTINGS.DocumentsPath = documents;
			TextReader oldIn = Console.In;
			TextWriter oldOut = Console.Out;
			StringReader input = new StringReader(script);
			StringWriter output = new StringWriter();
			Console.SetIn(input);
			Console.SetOut(output);
			try
			{
				AppMain.Run();
			}
			finally
			{
				// These are restored in finally, so a run that throws still hands the next test
				// the console it had before.
				Console.SetIn(oldIn);
				Console.SetOut(oldOut);
			}
			// Read after the run, this holds the lines the program never consumed.
			rest = input.ReadToEnd();
			// Trim also drops a trailing "\r", and blank lines are left out.
			return output.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
		}

		public static List<string> Run(string documents, string script)
		{
			return Run(documents, script, out _);
		}

		public static List<string> Scenes(List<string> output)
		{
			return output.Where(l => l.StartsWith("scene: ")).Select(l => l.Substring(7)).ToList();
		}

		public static List<string> Loads(List<string> output)
		{
			return output.Where(l => l.StartsWith("load level ")).Select(l => l.Substring(11)).ToList();
		}

		// the progress as the next start reads it (the instance reloads when the folder changes)
		public static SBUserProgressData Restart(string documents)
		{
			// This folder lies inside the test's own, so the test's delete removes it too.
			SETTINGS.DocumentsPath = documents + "other/";
			// Loaded only so that the next call sees a folder change and reads the saved files
			// anew.
			SBUserProgressData.instance();
			SETTINGS.DocumentsPath = documents;
			return SBUserProgressData.instance();
		}

		// a saved progress: levels first..last completed with the given stars, optionally a level open at the last exit
		public static SBUserProgressData Progress(string documents, int first, int last, int stars, string openLevel = null)
		{
			SBUserProgressData data = Restart(documents);
			for (int n = first; n <= last; n++)
				data.LevelCompleteWithStat(new sbLevelCompleteStat { levelName = n + ".svg", stars = stars, score = 20000, time = 30 }, n - 1);
			// null means the next start shows the menu instead of a level.
			data.UserStateBeforeExit = openLevel == null ? null : new SBUserStateBeforeExit { levelName = openLevel };
			data.Save();
			return data;
		}

		// game point (480x320, y up) as a screen point of the input
		static string At(float x, float y)
		{
			// Scaled by 1.7, shifted 72 across, with y flipped against 544. For example, (240,
			// 160) gives 480 272, and (0, 320) gives 72 0.
			return string.Format(CultureInfo.InvariantCulture, "{0} {1}", 72 + x * 1.7f, 544 - y * 1.7f);
		}

		public static string Tap(float x, float y)
		{
			return "down " + At(x, y) + "\nup " + At(x, y) + "\nwait 20\n";
		}

		// finger down at the first point, moved through the others in steps, up at the last
		public static string Drag(params float[] p)
		{
			string s = "down " + At(p[0], p[1]) + "\n";
			// p holds x,y pairs, at least one. Each segment takes ten steps, so Drag(22, 22, 100,
			// 100, 360, 20) gives 20 moves.
			for (int i = 2; i < p.Length; i += 2)
				for (int k = 1; k <= 10; k++)
					s += "move " + At(p[i - 2] + (p[i] - p[i - 2]) * k / 10, p[i - 1] + (p[i + 1] - p[i - 1]) * k / 10) + "\n";
			return s + "up " + At(p[p.Length - 2], p[p.Length - 1]) + "\nwait 20\n";
		}
	}
}
