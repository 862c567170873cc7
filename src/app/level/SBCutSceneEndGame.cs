/*
 * Plays the end-game cutscene as four timed steps. Screen one slowly shrinks while a covering
 * overlay fades out. The camera then scrolls down to screen two, which slowly grows, and finally
 * the overlay fades to black before the chapters scene replaces this one. A touch (only when
 * enabled), Cross, Select or the back button skips straight to the chapters scene.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using lanritor;

namespace lanritor
{
	public class SBCutSceneEndGame : SBCutScene
	{
		private CCSprite _screen1;	// first screen with logo
		private CCSprite _screen2;	// second screen game name		
		CCSprite _overlay;
		
		public SBCutSceneEndGame(bool touchEnabled): base(touchEnabled)
		{
			_touchEnabled = touchEnabled;
			
			_screen1 = CCSprite.SpriteWithFile("res/backgrounds/endgame_1.jpg");
			AddChild(_screen1);
			_screen1.position = new Vector2(240, 160);
			_screen1.scale = SETTINGS.spriteScale*1.05f;
			
			_screen2 = CCSprite.SpriteWithFile("res/backgrounds/endgame_2.jpg");
			AddChild(_screen2);
			// Placed one screen height, less one unit, below screen one, so the two images overlap
			// by a single unit and the scroll step brings screen two into view.
			_screen2.position = new Vector2(240, _screen1.position.Y - (SETTINGS.coordinateScreenSize.Y-1));
			_screen2.scale = SETTINGS.spriteScale;
			
			CCSpriteAtlas spriteAtlas = CCSpriteAtlasExtended.create("res/ui/cutscenes.png");
			AddChild(spriteAtlas);
			
			_overlay = FXSpriteHelper.spriteFromName("overlay", spriteAtlas, SETTINGS.BG_Z+1);
			// Anchored at its bottom-left corner and stretched 30 by 20 from (-50,-50), so it
			// reaches past every screen edge. setCamera moves it along with the view.
			_overlay.position = new Vector2(-50, -50);
			_overlay.anchorPoint = new Vector2(0, 0);
			_overlay.scaleX = 30;
			_overlay.scaleY = 20;
			_overlay.visible = true;			
 
			// Each step has a duration in seconds and names its start, per-frame and stop methods.
			// The steps are added in playback order.
			_steps.Add(new SBCutSceneStep(4.0f, new FXDelegate<SBCutSceneEndGame>("scene1Start"), new FXDelegate<SBCutSceneEndGame>("scene1Step"), new FXDelegate<SBCutSceneEndGame>("scene1Stop")));
			_steps.Add(new SBCutSceneStep(4.0f, new FXDelegate<SBCutSceneEndGame>("scrollToScene2Start"), new FXDelegate<SBCutSceneEndGame>("scrollToScene2"), new FXDelegate<SBCutSceneEndGame>("scrollToScene2Stop")));
			_steps.Add(new SBCutSceneStep(4.0f, new FXDelegate<SBCutSceneEndGame>(null), new FXDelegate<SBCutSceneEndGame>("scene2Step"), new FXDelegate<SBCutSceneEndGame>(null)));
			// The fade's stop phase is runNextScene, so the chapters scene follows as soon as the
			// two-second fade ends.
			_steps.Add(new SBCutSceneStep(2.0f, new FXDelegate<SBCutSceneEndGame>("fadeToBlackStart"), new FXDelegate<SBCutSceneEndGame>("fadeToBlack"),  new FXDelegate<SBCutSceneEndGame>("runNextScene")));
		}

		/// <summary>
		/// Returning true reports the back button as handled once the scene has been switched.
		/// </summary>
		public override bool OnBackButtonPressed() {
			runNextScene();
			return true;
		}
	
#region Frames
		// Scene 1
		public void scene1Start()
		{
			// Starts five percent above normal size so the step can shrink it back.
			_screen1.scale = SETTINGS.spriteScale*1.05f;
		}

		public void scene1Stop()
		{
			// Snaps to the exact normal scale, whatever rounding the per-frame steps left behind.
			_screen1.scale = SETTINGS.spriteScale;
			_overlay.visible = false;
		}

		public void scene1Step(SBCutSceneStep step)
		{
			// The total shrink over the step is spriteScale*0.05. With a duration of 4 s, each
			// second removes a quarter of that amount, going from 1.05 to 1.0 times spriteScale.
			_screen1.scale -= (_stepDt*(SETTINGS.spriteScale*0.05f)/step.duration);
			
			// Opacity drops by 500/duration per second, which is 125 per second for 4 s. A fully
			// opaque overlay therefore fades in about half the step.
			updateOpacity(_overlay, -_stepDt*(500/step.duration));
		}
		
		// Scene 2
		public void scrollToScene2Start()
		{
		}
		
		public void scrollToScene2(SBCutSceneStep step)
		{
			// Speed is one scaled screen height per step duration, so after 4 s the camera has
			// moved exactly one screen down.
			float speed = SETTINGS.coordinateScreenSize.Y*SETTINGS.Scale/step.duration;
			
			float d =  _stepDt*speed;
			
			moveCamera(new Vector2(0, -d));
		}

		public void scrollToScene2Stop()
		{
			// Pins the camera at exactly one screen down, removing any drift from summing frame
			// deltas.
			setCamera(new Vector2(0, -SETTINGS.coordinateScreenSize.Y*SETTINGS.Scale));
		}

		public void scene2Step(SBCutSceneStep step)
		{
			// Grows screen two by five percent of spriteScale over the whole step.
			_screen2.scale += (_stepDt*0.05f*SETTINGS.spriteScale/step.duration);
		}
		
		// Fade to black
		
		public void fadeToBlackStart()
		{
			// Starts fully transparent. fadeToBlack then adds 255/duration per second, reaching
			// 255 after the two-second step.
			_overlay.opacity = 0;
			_overlay.visible = true;			
		}
		
		public void fadeToBlack(SBCutSceneStep step)
		{
			updateOpacity(_overlay, _stepDt*(255/step.duration));
		}
		
		public void fadeToBlackStop()
		{
			_overlay.opacity = 255;
			_screen2.visible = false;
		}
#endregion
	
#region InputHandlers

		protected override void OnTouchEnded (Vector2 pos)
		{
			// The touchEnabled flag from the constructor decides whether a touch skips the scene.
			if (_touchEnabled)
				runNextScene();
		}

		public override void ProcessGamePad(GamePadData data)
		{
			if ((data.ButtonsDown & GamePadButtons.Cross) != 0 || (data.ButtonsDown & GamePadButtons.Select) != 0)
			{
				// The buttons go through the touch handler, so they are also ignored when touch is
				// disabled.
				OnTouchEnded(Vector2.Zero);
			}
		}
		
#endregion

		public override void runNextScene()
		{
			// avoid last frame flashing
			_screen2.visible = false;
			
			// Opens the chapters scene on the last chapter, at index ChaptersCount - 1.
			Director.Instance.ReplaceScene(new SBChaptersScene(SBChapter.ChaptersCount - 1, true, true));
		}
		
		public override void setCamera(Vector2 pos)
		{
			base.setCamera(pos);
			// Keeps the overlay offset from the camera position so it still covers the view after
			// the scroll.
			_overlay.position = new Vector2(pos.X - 90, pos.Y - 50);
		}
	}
}
