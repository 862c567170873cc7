/*
 * Loading scene that spreads start-up work over update frames, counted by _loadingStep. It shows a
 * splash on a white background first. At step 10 it parses object definitions and builds the
 * shared fluid simulation and renderer. At step 20 it swaps the splash for the logo on black. At
 * step 30 it loads sounds and replaces itself with either the saved level or the menu. Everything
 * it creates is stored on the SBShared singleton for later scenes.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	class SBLoadingGameScene : CCScene
	{
		private int _loadingStep;
		private CCSprite _splash;
		
		/// <summary>
		/// Called from the CCScene constructor, so the splash is in place before the first frame.
		/// </summary>
		protected override void LoadContent()
		{
			_splash = CCSprite.create("res/splash.png");
			_splash.Position = new Vector2(240, 160);
			_splash.Scale = SETTINGS.SpriteScale;
			AddChild(_splash);
			
			SETTINGS.CLEAR_COLOR = Colors.White;
			
			_loadingStep = 0;

			base.LoadContent();
		}
		
		protected override void Visit(float dt)
		{
			// Steps 0 to 9 do no loading, so the splash has frames to be drawn before the
			// expensive parsing blocks the loop.
			if (_loadingStep == 10)
			{
				LoadPhysics();
			}
			
			if (_loadingStep == 20)
			{
				_splash.Visible = false;
				
				CCSprite logo = CCSprite.create("res/logo.png");
				logo.Position = _splash.Position;
				logo.Scale = SETTINGS.SpriteScale;
				AddChild(logo);
				
				SETTINGS.CLEAR_COLOR = Colors.Black;
			}
						
			if (_loadingStep == 30)
			{
				LoadSound();
				LoadingComplete();
			}
			
			// Incremented after the checks, so each stage runs exactly once, on the frame whose
			// counter equals its step value.
			_loadingStep++;

			base.Visit(dt);
		}
		
		private void LoadSound()
		{
			SBSounds.loadSounds();
			SBSounds.setSoundOff(SBUserProgressData.instance().SoundOff);
			SBSounds.setMusicOff(SBUserProgressData.instance().MusicOff);
		}
		
		/// <summary>
		/// Creates the shared singleton first, and the definitions are stored on it before the
		/// chapters are set up and the fluid is created.
		/// </summary>
		private void LoadPhysics()
		{
			SBShared.Shared();

			// These static parser settings are set before Parse, which is the only point in this
			// file that reads the SVG.
			FXSvgParser.pathMinAngle = 0.1f;
			FXSvgParser.pathCurvePoints = 10f;
			FXSvgDoc objectsDocument = new FXSvgParser().Parse("levels/objects_definitions.svg");
			SBShared.Shared().definitions = new SBObjectsDefinitions(objectsDocument);
			
			SBChapter.EnsureChapters();
			
			CreateFluid();
		}
		
		private void CreateFluid()
		{
			FGFluidPars pars = new FGFluidPars();
			pars.thresholdD = 50;
			pars.useViscocity = true;
			pars.k = 30;
			pars.knear = 30;
			pars.v_limit = 80;
			pars.impossibleV = 100;
			pars.capacity = 300;
			pars.viscocityA = 10;
			pars.viscocityB = 0.1f;
			pars.h = 15;
			pars.r = 3;
			pars.restDensity = 4;
			
			Fluid fluid = new Fluid(pars);
			fluid.grid.zeroPoint = new Vector2(-100, -100);
			
			FluidRenderer renderer = new FluidRenderer(fluid);
			renderer.particleSize = 7;
			renderer.renderLinks = true;
			// Uses two points per link when the screen is at least 1024 pixels wide and one point
			// otherwise.
			renderer.pointsPerLink = Director.Instance.GL.Context.Screen.Width >= 1024 ? 2 : 1;
			
			renderer.setParticlesColor(fgColor.FG_BLACK);
			
			SBShared.Shared().fluid = fluid;
			SBShared.Shared().fluidRenderer = renderer;
		}
		
		private void LoadingComplete()
		{
			SBUserProgressData up = SBUserProgressData.instance();
			SBShared.Shared().antigravityMode = up.AntigravityMode;
			
			// A saved state from the previous exit that names a level resumes that level through
			// its loading scene. Otherwise the game opens the menu level.
			if (up.UserStateBeforeExit != null && up.UserStateBeforeExit.levelName != null)
			{
				Director.Instance.ReplaceScene (new SBLoadingLevelScene (up.UserStateBeforeExit.levelName));
			} else {
				Director.Instance.ReplaceScene(new SBLevelScene("menu.svg"));
			}
		}
	}
}
