/*
 * Builds a static credits screen with a background, a language-specific credits image, a back
 * button and screen borders. Touches go to an FXMenu, and pressing the back item, or Circle, Back
 * or Cross on a gamepad, replaces this scene with the loading scene for "menu.svg".
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

namespace lanritor
{
    public class SBCreditsScene : CCScene
    {
        /// <summary>
        /// Menu item ID checked in OnTouchEnded; it must match the ID used when the back button is
        /// registered.
        /// </summary>
        const int BACK_BUTTON = 10000;

        FXMenu _screenMenu;
        
        /// <summary>
        /// Children are added in this order: background, credits image, back button, then borders.
        /// </summary>
        public SBCreditsScene()
        {
            CCSprite bg = CCSprite.SpriteWithFile("res/backgrounds/credits_bg.png");
            AddChild(bg);
			bg.anchorPoint = Vector2.Zero;
			bg.position = Vector2.Zero;
			bg.scale = SETTINGS.spriteScale;
            // Stretches the background horizontally by an extra 1 percent after scaling.
            bg.scaleX *= 1.01f;

            // The image file name includes the current language suffix, so each language needs its
            // own file.
            CCSprite credits = CCSprite.SpriteWithFile("res/credits"+AppResources.RES.languageSufix+".png");
            AddChild(credits);
			credits.position = new Vector2(240, 205);
			credits.scale = SETTINGS.spriteScale;

            CCSprite backButton = addBackButton(this, 0);            
            _screenMenu = new FXMenu();
            // Registers the back sprite under BACK_BUTTON so the touch handler can recognise it.
            _screenMenu.AddItemWithSprite(BACK_BUTTON, backButton, 10);

            // Borders are added last with int.MaxValue as the ordering argument.
            FXSpriteHelper.addScreenBordersFromResFiles(this, int.MaxValue);
        }

        protected override void OnTouchBegan(Vector2 pos)
        {
            // Touch-begin only goes to the menu; the action happens on touch end.
            _screenMenu.TouchesBegan(pos);
		}

        protected override void OnTouchEnded(Vector2 pos)
		{
            _screenMenu.TouchesEnded(pos);
			// A release that does not land on a menu item leaves selectedItem null and does
			// nothing.
			if (_screenMenu.selectedItem == null)
				return;

			switch (_screenMenu.selectedItem.itemID)
			{
				case BACK_BUTTON: OnBackButtonPressed(); break;
			}
		}


        public override bool OnBackButtonPressed()
        {
            // Returns true after the scene change; the touch and gamepad handlers ignore that
            // value.
            Director.Instance.ReplaceScene(new SBLoadingLevelScene("menu.svg"));
            return true;
        }

        public override void ProcessGamePad(GamePadData data)
        {
			// Any of the three buttons leads back to the menu.
			if((data.ButtonsDown & GamePadButtons.Circle) != 0 || (data.ButtonsDown & GamePadButtons.Back) != 0 || (data.ButtonsDown & GamePadButtons.Cross) != 0)
			{
				OnBackButtonPressed();
			}
        }
    }
}
