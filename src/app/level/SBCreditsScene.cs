using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

namespace lanritor
{
    public class SBCreditsScene : CCScene
    {
        const int BACK_BUTTON = 10000;

        FXMenu _screenMenu;
        
        public SBCreditsScene()
        {
            CCSprite _bg = CCSprite.SpriteWithFile("res/backgrounds/credits_bg.png");
            AddChild(_bg);
			_bg.anchorPoint = Vector2.Zero;
			_bg.position = Vector2.Zero;
			_bg.scale = SETTINGS.spriteScale;
            _bg.scaleX *= 1.01f;

            CCSprite _credits = CCSprite.SpriteWithFile("res/credits"+AppResources.RES.languageSufix+".png");
            AddChild(_credits);
			_credits.position = new Vector2(240, 205);
			_credits.scale = SETTINGS.spriteScale;

            CCSprite _backBtnSprite = addBackButton(this, 0);            
            _screenMenu = new FXMenu();
            _screenMenu.AddItemWithSprite(BACK_BUTTON, _backBtnSprite, 10);

            FXSpriteHelper.addScreenBordersFromResFiles(this, int.MaxValue);
        }

        protected override void OnTouchBegan(Vector2 pos)
        {
            _screenMenu.TouchesBegan(pos);
		}

        protected override void OnTouchEnded(Vector2 pos)
		{
            _screenMenu.TouchesEnded(pos);
			if (_screenMenu.selectedItem == null)
				return;

			switch (_screenMenu.selectedItem.itemID)
			{
				case BACK_BUTTON: OnBackButtonPressed(); break;
			}
		}


        public override bool OnBackButtonPressed()
        {
            Director.Instance.ReplaceScene(new SBLoadingLevelScene("menu.svg"));
            return true;
        }

        public override void ProcessGamePad(GamePadData data)
        {
			if((data.ButtonsDown & GamePadButtons.Circle) != 0 || (data.ButtonsDown & GamePadButtons.Back) != 0 || (data.ButtonsDown & GamePadButtons.Cross) != 0)
			{
				OnBackButtonPressed();
			}
        }
    }
}
