/*
 * Starts the game: sets the documents folder, makes the graphics context and a 500 by 400
 * director, shows the loading scene, then loops while system events keep coming. Each pass hands
 * touches and the pad to the current scene, taken as a CCScene, before the director updates and
 * renders. Leaving the loop saves the open level's state, if a level scene is showing, and shuts
 * the director down.
 */
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace lanritor
{
	public class AppMain
	{
		public static void Main(string[] args)
		{
			// The path ends in a slash because progress files are named by plain concatenation
			// onto it.
			SETTINGS.DocumentsPath = Path.Combine(Directory.GetCurrentDirectory(), "Documents") + "/";
			Run();
		}

		/// <summary>
		/// runs the game until the input ends or the player leaves it
		/// </summary>
		public static void Run()
		{
			GraphicsContext graphics = new GraphicsContext();
			Director.Initialize(500, 400, graphics);
			SETTINGS.InitSettings(new ImageRect(0, 0, graphics.Screen.Width, graphics.Screen.Height));

			Director.Instance.RunWithScene(new SBLoadingGameScene(), true);

			while (SystemEvents.CheckEvents())
			{
				CCScene scene = Director.Instance.CurrentScene as CCScene;

				foreach (TouchData t in Touch.GetData(0))
				{
					// Touch coordinates are shifted by a half and y is flipped before scaling, so
					// a touch at X = 0, Y = -0.5 lands at 0.5 * TouchScale.X across and 1 *
					// TouchScale.Y up, plus TouchOffset.
					Vector2 pos = new Vector2(
						(t.X + 0.5f) * SETTINGS.TouchScale.X + SETTINGS.TouchOffset.X,
						(0.5f - t.Y) * SETTINGS.TouchScale.Y + SETTINGS.TouchOffset.Y);
					if (t.Status == TouchStatus.Down)
						scene.TouchBegan(pos);
					else if (t.Status == TouchStatus.Move)
						scene.TouchMoved(pos);
					else if (t.Status == TouchStatus.Up)
						scene.TouchEnded(pos);
				}

				// Back goes by one route only: scenes also map the Back bit in ProcessGamePad
				GamePadData pad = GamePad.GetData(0);
				bool back = (pad.ButtonsDown & GamePadButtons.Back) != 0;
				// Back is taken from ButtonsDown, so it counts once per press; clearing both masks
				// keeps ProcessGamePad from handling it a second time.
				pad.Buttons &= ~GamePadButtons.Back;
				pad.ButtonsDown &= ~GamePadButtons.Back;
				scene.ProcessGamePad(pad);
				// A scene that answers false to Back ends the game loop.
				if (back && !scene.OnBackButtonPressed())
					break;

				graphics.SetClearColor(SETTINGS.CLEAR_COLOR);
				Director.Instance.Update();
				Director.Instance.Render();
			}

			(Director.Instance.CurrentScene as SBLevelScene)?.saveUserStateForActivation();
			Director.Terminate();
		}
	}
}
