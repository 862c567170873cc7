/*
 * Main menu scene. The constructor adds a credits tab to its own tab menu and adjusts the control
 * buttons. Touches go first to that tab menu and otherwise to the scene objects. play() routes to
 * the start cutscene or SBChaptersScene depending on progress, and gamepad Cross and Square map to
 * play and credits.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace lanritor
{
    public class SBSceneForMenu : SBScene
    {
		const int CREDITS_TAB = 10000;
		
		FXMenu _tabsMenu;
		
        public SBSceneForMenu(FXSvgDoc doc, string level) : base(doc, level)
        {
			_tabsMenu = new FXMenu();

			// The tab sprite name carries the language suffix. The tab is anchored at its top-left
			// corner and tilted 5 degrees.
			CCSprite tab = FXSpriteHelper.spriteFromName(string.Format("credits_tab{0}",AppResources.RES.languageSufix), SBShared.Shared().atlas, SETTINGS.NEXT_CUSTOM_OBJECTS_Z);
			tab.anchorPoint = new Vector2(0f, 1f);
			tab.position = new Vector2(-1f, 315f);
			tab.rotation = -5f;
			tab.scale *= 0.9f;
			_tabsMenu.AddItemWithSprite(CREDITS_TAB, tab, 10);
			
			_boundary.countLostOilTowardsAchievements = false;
			_blackLineMovement.init(new Vector2(0f, 200f), new Vector2(0f, 0f), 0.2f);
			foreach(SBSceneObject so in _objects.objects)
			{
				// Outside trial mode, buttons whose names start with "crystal" are hidden, and
				// buttons starting with "start" are shifted 10 units left without clamping.
				if(!SBShared.IsTrial && so as SBControlButton != null)
				{
					if(((SBControlButton)so).name.StartsWith("crystal"))
					{
						((SBControlButton)so).enable = false;
					}
					if(((SBControlButton)so).name.StartsWith("start"))
					{
						so.moveTo(Vector2.Add(so.pos,new Vector2(-10f,0f)),true);
					}
				}
			}
        }
		
		public override void onEnter()
		{
			base.onEnter();
			// Starts the looping menu music only when none is playing, so music that is already
			// running continues.
			if(!SBSounds.musicPlayed()) SBSounds.playMusic(sbSoundTypes.SOUND_BG_BASS_1,true);
		}

        protected override void loadBg (FXSvgDoc doc)
        {
            _bgSprite = CCSprite.SpriteWithFile("res/backgrounds/menu.png");
            _bgSprite.position = new Vector2(240f,160f);
            _bgSprite.Scale = SETTINGS.SpriteScale;
            base.AddChild(_bgSprite,SETTINGS.BG_Z);
            _levelData = new SBLevelData("res/data/menu.png",_world_settings);
            FXSpriteHelper.addScreenBorders("oil_border", "black_line", SBShared.Shared().atlas, SETTINGS.BLACK_BORDER_Z);
        }

        public override void retry()
        {
            base.retry();
            startScene();
        }

        public void play() 
        {
			SBUserProgressData ud = SBUserProgressData.instance();
			string level = SBChapter.chapterByIndex(0).levels[0];
			bool firstLevelCompleted = ud.CompletedLevel(level);
			// For example, if the first level of chapter 0 is not completed and
			// SKIP_START_CUTSCENE is not set, the music stops and the start cutscene loads.
			// Otherwise SBChaptersScene opens for chapter 0.
			if(SETTINGS.SKIP_START_CUTSCENE) firstLevelCompleted = true;
			if(!firstLevelCompleted)
			{
				SBSounds.stopMusic();
				Director.Instance.ReplaceScene(SBLoadingCutScene.loadStartGameScene(false));
			}
            else
				Director.Instance.ReplaceScene(new SBChaptersScene(0,false));
		}
		
		protected override void ccRunModeTouchesBegan(Vector2 p)
		{
			_touches.startTouchPos = p;
			_touches.startTouch = sbTouchType.SB_SCENE_TOUCH;
			// The tab menu has priority. A touch taken by neither the tab menu nor the objects
			// stays a plain scene touch.
			if(_tabsMenu.TouchesBegan(p)) _touches.startTouch = sbTouchType.SB_MENU_ITEM_TOUCH;
			else if(_objects.touchesBegan(p)) _touches.startTouch = sbTouchType.SB_SCENE_OBJECT_TOUCH;
		}
		
		protected override void ccRunModeTouchesMoved(Vector2 p)
		{
			_tabsMenu.TouchesMoved(p);
			_objects.touchesMoved(p,new ImageRect(0,0,0,0));
		}
		
		protected override void ccRunModeTouchesEnded(Vector2 p)
		{
			// Tab actions fire only for touches that began on the tab menu. Likewise, touch ends
			// reach the objects only for touches that began on one.
			if(_touches.startTouch == sbTouchType.SB_MENU_ITEM_TOUCH && _tabsMenu.TouchesEnded(p))
			{
				if(_tabsMenu.selectedItem != null)
				{
					int tabID = _tabsMenu.selectedItem.itemID;
					switch(tabID)
					{
					case CREDITS_TAB: credits(); break;
					}
				}
			}
			if(_touches.startTouch == sbTouchType.SB_SCENE_OBJECT_TOUCH)
				_objects.touchesEnded(p);
		}
		
		static void credits()
		{
			Director.Instance.ReplaceScene(new SBCreditsScene());
		}
		
		public static void crystal()
		{
			
		}
		
		public override void saveUserStateForActivation()
		{}
		
		public override bool OnBackButtonPressed ()
		{
			return false;
		}
		
		public override void ProcessGamePad(GamePadData data)
		{
			// Both buttons are checked independently, so pressing both in one frame calls play and
			// then credits, each replacing the scene.
			if((data.ButtonsDown & GamePadButtons.Cross) != 0) 
			{
				play();
			}
			if((data.ButtonsDown & GamePadButtons.Square) != 0)
			{
				credits();
			}
		}
    }
}
