using System;
using System.IO;
using System.Text;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace lanritor.Tests
{
	// Level objects, through an SBScene built from a small level after the loading scene's setup.
	public class LevelObjectTests : IDisposable
	{
		readonly string _oldDocs = SETTINGS.DocumentsPath;
		readonly string _docs = Path.Combine(Path.GetTempPath(), "lanritor-objects-" + Guid.NewGuid().ToString("N")) + "/";

		/// <summary>
		/// Each test boots the program afresh into its own documents folder.
		/// </summary>
		public LevelObjectTests()
		{
			Boot(_docs);
		}

		public void Dispose()
		{
			SETTINGS.DocumentsPath = _oldDocs;
			if (Directory.Exists(_docs))
				Directory.Delete(_docs, true);
		}

		// the program's start up to the main menu (AppMain.Run): settings, Director, the loading scene
		internal static void Boot(string documents)
		{
			SETTINGS.DocumentsPath = documents;
			GraphicsContext graphics = new GraphicsContext();
			Director.Initialize(500, 400, graphics);
			SETTINGS.InitSettings(new ImageRect(0, 0, graphics.Screen.Width, graphics.Screen.Height));
			Director.Instance.RunWithScene(new SBLoadingGameScene(), true);
			// Allows up to 100 frames for the loading scene to hand over to the menu. The bound
			// ends a boot that never gets there.
			for (int i = 0; i < 100 && !(Director.Instance.CurrentScene is SBLevelScene); i++)
				Director.Instance.Update();
		}

		class Level : SBScene
		{
			// named as level 1 (its background and ground map)
			public Level(string objects) : base(Doc(objects), "1.svg") { }

			static FXSvgDoc Doc(string objects)
			{
				// These parser settings are static, so they are set before each parse; the result
				// then does not rest on an earlier caller.
				FXSvgParser.pathMinAngle = 5.0f;
				FXSvgParser.pathCurvePoints = 10.0f;
				string svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" "
					+ "xmlns:sodipodi=\"http://sodipodi.sourceforge.net/DTD/sodipodi-0.dtd\" width=\"480\" height=\"320\">"
					+ "<g id=\"objects\">" + objects + "</g></svg>";
				return new FXSvgParser().Parse(new MemoryStream(Encoding.UTF8.GetBytes(svg)));
			}

			public SBSceneObject Object(string id)
			{
				// Gives null when no object has that id.
				return _objects.objects.Find(o => o.objectID == id);
			}

			// frames as the Director runs them; the objects' clock moves SETTINGS.TIME_STEP (0.034 s) a frame
			public void Run(int frames)
			{
				for (int i = 0; i < frames; i++)
					visit(1f / 60f);
			}
		}

		[Fact]
		public void TubeWithDelayEmitsOnceTheDelayHasPassed()
		{
			Level level = new Level("<image xlink:href=\"tube.png\" x=\"228\" y=\"26\" width=\"24\" height=\"48\" delay=\"1\"/>");
			Fluid fluid = SBShared.Shared().fluid;
			level.startScene();
			// 25 frames × 0.034 s = 0.85 s, short of the 1 s delay. Another 10 frames make 35 ×
			// 0.034 = 1.19 s.
			level.Run(25);
			Assert.Equal(0, (int)fluid.particlesCount);
			level.Run(10);
			Assert.True(fluid.particlesCount > 0);
		}

		[Fact]
		public void SecondLinkedEyeFollowsTheCustomObject()
		{
			// the lift rises ~100 in 30 frames; its first link is a gear (turned), its second an eye (carried)
			Level level = new Level(
				"<g id=\"gear\"><image xlink:href=\"gear.png\" x=\"25\" y=\"125\" width=\"50\" height=\"50\"/></g>"
				+ "<g id=\"lift\" link_movement_to=\"gear\" link_movement_to2=\"eye2\"><image xlink:href=\"platform.png\" x=\"350\" y=\"204\" width=\"100\" height=\"12\"/>"
				+ "<path d=\"M 400,210 400,90\" type=\"movement\" speed=\"100\"/></g>"
				+ "<g type=\"eye\" id=\"eye2\"><image xlink:href=\"eye.png\" x=\"380\" y=\"160\" width=\"40\" height=\"40\"/>"
				+ "<path sodipodi:type=\"arc\" sodipodi:cx=\"400\" sodipodi:cy=\"180\" sodipodi:rx=\"18\" sodipodi:ry=\"18\" d=\"M 418,180 A 18,18 0 1 1 382,180 A 18,18 0 1 1 418,180 z\"/></g>");
			SBSceneObject eye = level.Object("eye2");
			float y = eye.pos.Y;
			level.Run(30);
			// 30 frames × 0.034 s × speed 100 ≈ 102 units up, less than the 120-unit path. The
			// bound of 60 leaves room.
			Assert.True(eye.pos.Y - y > 60, "eye moved " + (eye.pos.Y - y));
		}
	}
}
