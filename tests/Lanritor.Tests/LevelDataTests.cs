using System;
using System.Collections.Generic;
using System.IO;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace lanritor.Tests
{
	// Every level file, in both modes, opens as the program opens it and runs with its oil started.
	public class LevelDataTests : IDisposable
	{
		readonly string _oldDocs = SETTINGS.DocumentsPath;
		/// <summary>
		/// Saved so that Dispose can restore static state the other tests share.
		/// </summary>
		readonly bool _oldMode = SBShared.Shared().antigravityMode;
		readonly string _docs = Path.Combine(Path.GetTempPath(), "lanritor-levels-" + Guid.NewGuid().ToString("N")) + "/";

		public void Dispose()
		{
			SBShared.Shared().antigravityMode = _oldMode;
			SETTINGS.DocumentsPath = _oldDocs;
			if (Directory.Exists(_docs))
				Directory.Delete(_docs, true);
		}

		[Fact]
		public void EveryLevelOpensAndRunsItsOilInBothModes()
		{
			// Boot brings the Director and SETTINGS up as the program does, and the level scenes
			// are built on that.
			LevelObjectTests.Boot(_docs);
			// Failures are gathered rather than asserted one by one, so a single run lists every
			// broken level in both modes.
			List<string> failures = new List<string>();
			foreach (bool antigravity in new[] { false, true })
			{
				SBShared.Shared().antigravityMode = antigravity;
				// 0 stands for the menu, 1 to 60 for the level files.
				for (int n = 0; n <= 60; n++)
				{
					string name = n == 0 ? "menu.svg" : n + ".svg";
					try
					{
						SBLevelScene scene = new SBLevelScene(name);
						Director.Instance.ReplaceScene(scene);
						Director.Instance.Update();
						if (n > 0)  // the menu runs its oil from the start (Cross there plays)
							scene.ProcessGamePad(new GamePadData { ButtonsDown = GamePadButtons.Cross });
						// 30 frames for the oil to appear before it is counted.
						for (int i = 0; i < 30; i++)
							Director.Instance.Update();
						if (SBShared.Shared().fluid.particlesCount == 0)
							failures.Add((antigravity ? "ag/" : "") + name + ": no oil");
					}
					catch (Exception e)
					{
						// The ag/ prefix marks a failure in the antigravity mode.
						failures.Add((antigravity ? "ag/" : "") + name + ": " + e);
						Director.Initialize(500, 400, new GraphicsContext());  // a scene that failed half-built stays scheduled
					}
				}
			}
			Assert.True(failures.Count == 0, string.Join("\n", failures));
		}
	}
}
