/*
 * Plays the opening story as a 19.5-second timeline of seven SBCutScene steps. Three story images
 * are stacked one screen apart vertically, and the camera scrolls down between them while caption
 * sprites move, flicker and fade and a black overlay fades out at the start and back in at the
 * end. The last step's stop callback opens the first level of chapter 0; a touch or the Cross or
 * Select button does the same earlier when touch is enabled. Story music is loaded in the
 * constructor, played on enter, and stopped and unloaded on exit, unless music was off when the
 * scene was built.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Input;

namespace lanritor
{
    public class SBCutSceneStartGame : SBCutScene
    {
        CCSprite _screen1;
        CCSprite _screen2;
        CCSprite _screen3;

        CCSprite _screen1Text;
        CCSprite _screen2Text;
        CCSprite _screen3Text;
        CCSprite _screen4Text;
        CCSprite _overlay;
        
        /// <summary>
        /// Moves the first caption into place at the start; init sets it up and step returns the
        /// position for each frame.
        /// </summary>
        FXLinearMoveEffect _movement = new FXLinearMoveEffect();
        FXTrigFlickerEffect _flick = new FXTrigFlickerEffect();
        
        /// <summary>
        /// Captured once at construction, so load, play, stop and unload stay paired even if the
        /// setting changes while the scene runs.
        /// </summary>
        bool _musicOff;

        public SBCutSceneStartGame(bool touchEnabled)
            : base(touchEnabled)
        {
            SBUserProgressData data = SBUserProgressData.instance();

            _musicOff = data.MusicOff;

            _screen1 = CCSprite.SpriteWithFile("res/backgrounds/story_1.png");
            AddChild(_screen1);
            _screen1.anchorPoint = new Vector2(0.5f, 0.5f);
            _screen1.position = new Vector2(240, 160);
            _screen1.scale = SETTINGS.spriteScale*1.05f;
            
            _screen3 = CCSprite.SpriteWithFile("res/backgrounds/story_3.jpg");
            AddChild(_screen3);
            // Two screen heights (less one unit each) below the first image, matching the camera's
            // second scroll.
            _screen3.position = new Vector2(_screen1.position.X, _screen1.position.Y - (SETTINGS.coordinateScreenSize.Y-1.0f) * 2);
            _screen3.scale = SETTINGS.spriteScale;

            _screen2 = CCSprite.SpriteWithFile("res/backgrounds/story_2.png");
            AddChild(_screen2);
            // One screen height (less one unit) below the first image, reached by the first camera
            // scroll.
            _screen2.position = new Vector2(_screen1.position.X, _screen1.position.Y - (SETTINGS.coordinateScreenSize.Y - 1.0f));
            _screen2.scale = SETTINGS.spriteScale;

            // Caption and overlay sprites come from a language-specific atlas.
            CCSpriteAtlas atlas = CCSpriteAtlasExtended.create("res/ui/cutscenes"+AppResources.RES.languageSufix+".png");
            AddChild(atlas);

            // Drawn just above the background layer; the captions go one layer higher.
            _overlay = FXSpriteHelper.spriteFromName(AppResources.spriteNameFor("overlay"), atlas, SETTINGS.BG_Z + 1);
            _overlay.position = new Vector2(-50, -10);
            _overlay.anchorPoint = new Vector2(0, 0);
            // Stretched far beyond the screen so it covers the view; setCamera keeps it aligned as
            // the camera moves.
            _overlay.scaleX = 30.0f;
            _overlay.scaleY = 20.0f;
            _overlay.visible = true;
            
            _screen1Text = FXSpriteHelper.spriteFromName(AppResources.spriteNameFor("cutscene_text1"), atlas, SETTINGS.BG_Z + 2);
            _screen2Text = FXSpriteHelper.spriteFromName(AppResources.spriteNameFor("cutscene_text2"), atlas, SETTINGS.BG_Z + 2);
            _screen3Text = FXSpriteHelper.spriteFromName(AppResources.spriteNameFor("cutscene_text3"), atlas, SETTINGS.BG_Z + 2);
            _screen4Text = FXSpriteHelper.spriteFromName(AppResources.spriteNameFor("cutscene_text4"), atlas, SETTINGS.BG_Z + 2);
            // Captions start hidden, and the step callbacks reveal them.
            _screen1Text.visible = _screen2Text.visible = _screen3Text.visible = _screen4Text.visible = false;
            _screen1Text.scale = _screen2Text.scale = _screen3Text.scale = _screen4Text.scale = SETTINGS.spriteScale;

            // Each string matches a public method of this class below, so a method and its string
            // must be renamed together. Durations add up to 3.5+3+4+3+4+1+1 = 19.5 seconds.
            _steps.Add(new SBCutSceneStep(3.5f, new FXDelegate<SBCutSceneStartGame>("scene1Start"), new FXDelegate<SBCutSceneStartGame>("scene1Step"), new FXDelegate<SBCutSceneStartGame>("scene1Stop")));
            _steps.Add(new SBCutSceneStep(3.0f, new FXDelegate<SBCutSceneStartGame>("scrollToScene2Start"), new FXDelegate<SBCutSceneStartGame>("scrollToScene2"), new FXDelegate<SBCutSceneStartGame>("scrollToScene2Stop")));
            _steps.Add(new SBCutSceneStep(4.0f, new FXDelegate<SBCutSceneStartGame>(null), new FXDelegate<SBCutSceneStartGame>("scene2Step"), new FXDelegate<SBCutSceneStartGame>(null)));
            _steps.Add(new SBCutSceneStep(3.0f, new FXDelegate<SBCutSceneStartGame>("scrollToScene3Start"), new FXDelegate<SBCutSceneStartGame>("scrollToScene3"), new FXDelegate<SBCutSceneStartGame>("scrollToScene3Stop")));
            _steps.Add(new SBCutSceneStep(4.0f, new FXDelegate<SBCutSceneStartGame>(null), new FXDelegate<SBCutSceneStartGame>("scene3Step"), new FXDelegate<SBCutSceneStartGame>(null)));
            // Fades the overlay to full opacity over 1 second.
            _steps.Add(new SBCutSceneStep(1f, new FXDelegate<SBCutSceneStartGame>("fadeToBlackStart"), new FXDelegate<SBCutSceneStartGame>("fadeToBlack"), new FXDelegate<SBCutSceneStartGame>("fadeToBlackStop")));
            // The last step fades out the captions, and its stop callback leaves the scene.
            _steps.Add(new SBCutSceneStep(1f, new FXDelegate<SBCutSceneStartGame>(null), new FXDelegate<SBCutSceneStartGame>("hideTextStep"), new FXDelegate<SBCutSceneStartGame>("runNextScene")));
            
            // Music is loaded only when it will also be played and unloaded.
            if (!_musicOff)
                SBSounds.loadMusic(sbSoundTypes.SOUND_BG_STORY);
        }
        
        public override bool OnBackButtonPressed()
        {
            Director.Instance.ReplaceScene(new SBLoadingLevelScene("menu.svg"));
            return true;
        }

        /// <summary>
        /// Skips the rest of the cut scene only when touch was enabled at construction.
        /// </summary>
        protected override void OnTouchEnded(Vector2 pos)
        {
            if (_touchEnabled)
                runNextScene();
        }

        public override void ProcessGamePad(GamePadData data)
        {
			// Gamepad skipping goes through OnTouchEnded, so it follows the same touch-enabled
			// rule.
			if( (data.ButtonsDown & GamePadButtons.Cross) != 0 || (data.ButtonsDown & GamePadButtons.Select) != 0)
			{
				OnTouchEnded(Vector2.Zero);
			}
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Matches the constructor: no music was loaded, so there is nothing to play.
            if (_musicOff)
                return;
            
            SBSounds.playMusic(sbSoundTypes.SOUND_BG_STORY, false);
        }

        public override void OnExit()
        {
            base.OnExit();
            
            // Stop and unload run only when the constructor loaded the music.
            if (_musicOff)
                return;
            
            SBSounds.stopMusic();
            SBSounds.unloadMusic(sbSoundTypes.SOUND_BG_STORY);
        }

        //STEP SELECTORS
        public void scene1Start()
        {
            // Sets the zoom to 1.05 times the sprite scale; the per-frame callback shrinks it back
            // to 1.0 over the step.
            _screen1.scale = SETTINGS.spriteScale*1.05f;
            _screen2Text.visible = _screen1Text.visible = true;
            // Both captions start at the same off-screen point on the left; the second is offset
            // from the first each frame.
            _screen2Text.position = _screen1Text.position = Vector2.Multiply(new Vector2(-300, 250), SETTINGS.scaleX);
            _screen2Text.rotation = _screen1Text.rotation = -10;
            // Slides the first caption from its start point to its place over 0.3.
            _movement.init(_screen1Text.position, Vector2.Multiply(new Vector2(200, 240), SETTINGS.scaleX), 0.3f);
            _flick.init(20, 0.001f, 8, 5.0f);
        }
        /// <summary>
        /// Sets exact end values so frame-time rounding does not leave the image slightly zoomed.
        /// </summary>
        public void scene1Stop()
        {
            // The overlay is hidden here, whatever its opacity.
            _screen1.scale = SETTINGS.spriteScale;
            _overlay.visible = false;
        }

        /// <summary>
        /// Per-frame callback for the 3.5-second first step.
        /// </summary>
        public void scene1Step(SBCutSceneStep step)
        {
            // Rate of 5 percent of the sprite scale per step duration, so over 3.5 s the zoom
            // drops from 1.05 to 1.0.
            _screen1.scale -= _stepDt*(SETTINGS.spriteScale*0.05f/step.duration);
            
            Vector2 text1Pos = _movement.step(_stepDt);
            float dx = _flick.step(_stepDt);
            // Both captions share one flicker offset, so they pulse together.
            _screen1Text.scale = SETTINGS.spriteScale + dx;
            _screen1Text.position = text1Pos;
            _screen2Text.scale = SETTINGS.spriteScale + dx;
            // The second caption trails the first by (-50, -60) scaled.
            _screen2Text.position = Vector2.Add(text1Pos, Vector2.Multiply(new Vector2(-50, -60), SETTINGS.scaleX));
            
            // Fades at 500 per step duration. From full 255 it reaches 0 after about half the
            // step, around 1.75 s.
            float toColor = _overlay.opacity - _stepDt * (500.0f / step.duration);
            // Clamped before the byte cast, since a negative value would wrap.
            if (toColor < 0) toColor = 0;
            _overlay.opacity = (byte)toColor;
        }
        
        public void scrollToScene2Start()
        {
        }

        /// <summary>
        /// Scrolls one screen height per step duration, so after 3 s the camera has moved one
        /// screen down.
        /// </summary>
        public void scrollToScene2(SBCutSceneStep step)
        {
            // Uses the scaled screen height, unlike the unscaled spacing of the images.
            float speed = SETTINGS.coordinateScreenSize.Y * SETTINGS.Scale / step.duration;
            float speedDelta = _stepDt * speed;
            moveCamera(new Vector2(0, -speedDelta));
        }
        /// <summary>
        /// Snaps to exactly one screen down to remove error from summing frame steps.
        /// </summary>
        public void scrollToScene2Stop()
        {
            // Goes through the override, so the overlay follows the camera.
            setCamera(new Vector2(0, -SETTINGS.coordinateScreenSize.Y * SETTINGS.Scale));
        }
		
        /// <summary>
        /// Zooms the second image in by 5 percent of the sprite scale over the 4-second step;
        /// nothing sets it back.
        /// </summary>
        public void scene2Step(SBCutSceneStep step)
        {
            _screen2.scale += _stepDt * (SETTINGS.spriteScale * 0.05f / step.duration);
        }

        public void scrollToScene3Start()
        {
            // Restarts the flicker for the third caption, which is shown when this scroll ends.
            _flick.init(20, 0.001f, 8, 5.0f);
        }

        /// <summary>
        /// Same scroll speed as the first scroll, taking the camera one more screen down.
        /// </summary>
        public void scrollToScene3(SBCutSceneStep step)
        {
            float speed = SETTINGS.coordinateScreenSize.Y * SETTINGS.Scale / step.duration;
            float speedDelta = _stepDt * speed;
            moveCamera(new Vector2(0, -speedDelta));
        }
        /// <summary>
        /// Snaps to exactly two screens down and reveals the third caption.
        /// </summary>
        public void scrollToScene3Stop()
        {
            setCamera(new Vector2(0, -SETTINGS.coordinateScreenSize.Y * 2 * SETTINGS.Scale));

            Vector2 center = new Vector2(0, 0);
            _screen3Text.visible = true;
            // Position is in scaled coordinates relative to the scene, which is already scrolled
            // two screens.
            _screen3Text.position = Vector2.Subtract(Vector2.Multiply(new Vector2(150, -380), SETTINGS.scaleX), center);
            _screen3Text.rotation = -10;
        }

        /// <summary>
        /// Per-frame callback for the 4-second third-image step.
        /// </summary>
        public void scene3Step(SBCutSceneStep step)
        {
            float dx = _flick.step(_stepDt);
            _screen3Text.scale = SETTINGS.spriteScale + dx;
            
            // The fourth caption appears once less than 1.75 s of this 4-second step is left, that
            // is after 2.25 s, and it flickers in step with the third.
            if (step.durationToEnd < 1.75)
            {
                Vector2 center = new Vector2(0, 0);
                _screen4Text.visible = true;
                _screen4Text.position = Vector2.Subtract(Vector2.Multiply(new Vector2(170, -430), SETTINGS.scaleX), center);
                _screen4Text.rotation = -10;
                _screen4Text.scale = SETTINGS.spriteScale + dx;
            }
        }

		
		/// <summary>
		/// Starts the overlay fully transparent so the next step can fade it in.
		/// </summary>
		public void fadeToBlackStart()
		{
			// Resets from the value left by the first step.
			_overlay.opacity = 0;
			_overlay.visible = true;
		}
        /// <summary>
        /// Per-frame callback for the 1-second fade.
        /// </summary>
        public void fadeToBlack(SBCutSceneStep step)
        {
            float opacity = 255.0f;
            // Adds 255 per step duration, so the overlay is opaque after 1 s; updateOpacity clamps
            // any overshoot.
            updateOpacity(_overlay, _stepDt * (opacity / step.duration));

            float dx = _flick.step(_stepDt);
            _screen3Text.scale = SETTINGS.spriteScale + dx;

            _screen4Text.scale = _screen3Text.scale;
        }
		
		/// <summary>
		/// Forces full black in case the last frame fell short, and hides the third image under it.
		/// </summary>
		public void fadeToBlackStop()
		{
			// Sets full opacity exactly.
			_overlay.opacity = 255;
            _screen3.visible = false;
		}

		
		public void hideTextStart()
        {
        }
        /// <summary>
        /// Per-frame callback that fades both captions out over the last 1-second step.
        /// </summary>
        public void hideTextStep(SBCutSceneStep step)
        {
            float opacity = 255.0f;
            // Subtracts 255 per step duration; updateOpacity stops it at 0.
            updateOpacity(_screen3Text, -_stepDt * (opacity / step.duration));
            // Copies the third caption's opacity so both fade together.
            _screen4Text.opacity = _screen3Text.opacity;
        }


        /// <summary>
        /// Called by the final step's stop callback and by touch or gamepad skipping.
        /// </summary>
        public override void runNextScene()
        {
            // Starts the first level of chapter index 0.
            Director.Instance.ReplaceScene(new SBLoadingLevelScene(SBChapter.chapterByIndex(0).levels[0]));
        }

        /// <summary>
        /// Keeps the overlay aligned with the camera so it covers the visible screen after each
        /// snap.
        /// </summary>
        public override void setCamera(Vector2 pos)
        {
            base.setCamera(pos);
            // Offset by (-30, +50) from the camera position.
            _overlay.position = new Vector2(pos.X-30, pos.Y + 50);
        }
    }
}
