/*
 * Loads a level from an SVG file and hands the parsed document to an inner SBScene, or to
 * SBSceneForMenu when the level is "menu.svg". The shared antigravity flag picks the folder.
 * SBLevelScene then forwards visiting, drawing, touches, enter and exit, the back button and the
 * gamepad to that inner scene. SBLoadingLevelScene shows a centred loading label for a few frames
 * before it builds SBLevelScene.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using System.Xml.Serialization;
using Polenter.Serialization;
using Polenter.Serialization.Advanced.Serializing;
using Polenter.Serialization.Advanced;

namespace lanritor
{
	public class SBLevelScene: CCScene
    {
        SBScene _scene;
        public SBLevelScene(string level) : base()
		{
            Console.WriteLine("load level {0}", level);
            // The name is lowercased before the path is built and before the menu check, so
            // "Menu.SVG" loads levels/menu.svg and gets the menu scene.
            level = level.ToLower();
            string path;
            if(! SBShared.Shared().antigravityMode)
                path = string.Format("levels/{0}", level);
            else
                path = string.Format("levels/ag/{0}", level);

            // These parser settings are static, so they must be set before Parse; they also stay
            // in force for later parses.
            FXSvgParser.pathMinAngle = 5.0f;
            FXSvgParser.pathCurvePoints = 10.0f;

            FXSvgDoc doc = new FXSvgParser().Parse(path);

            if (string.Equals(level, "menu.svg"))
            {
                _scene = new SBSceneForMenu(doc, level);
            }
            else
            {
                _scene = new SBScene(doc, level);
            }
            // The inner scene is the only child, and the overrides below call it directly.
            this.AddChild(_scene);
            _moveTouchThreshold = 1.0f;
		}

		protected override void Visit(float dt)
		{
            // This does not call base.Visit, so the inner scene's visit is the only one that runs.
            _scene.visit(dt);
        }

        public override void DrawHierarchy()
        {
            if(Visible)
            {
				// The push and pop keep this node's transform applied only while the inner scene
				// draws.
				PushTransform();
                _scene.Draw();
			    PopTransform();
            }
        }

        protected override void OnTouchBegan(Vector2 pos)
        {
            _scene.ccTouchesBegan(pos);
        }
        protected override void OnTouchMoved(Vector2 pos)
        {
            _scene.ccTouchesMoved(pos);
        }
        protected override void OnTouchEnded(Vector2 pos)
        {
            _scene.ccTouchesEnded(pos);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            _scene.onEnter();
        }

        public override void OnExit()
        {
            base.OnExit();
            _scene.onExit();
        }

        public void saveUserStateForActivation()
        {
            _scene.saveUserStateForActivation();
        }

        public override bool OnBackButtonPressed()
        {
            return _scene.OnBackButtonPressed();
        }

        public override void ProcessGamePad(GamePadData data)
        {
            _scene.ProcessGamePad(data);
        }
	}
    
    public class SBLoadingLevelScene: CCScene
    {
        string _levelName;
        int _visitCount = 0;
        public SBLoadingLevelScene(string levelName) : base()
		{
            _levelName = levelName;
            var label = CCBMFontLabel.create(AppResources.RES.Loading, "res/fonts/earth_white_55.fnt");
            this.AddChild(label);
            label.position = new Vector2(SETTINGS.coordinateScreenSize.X * 0.5f, SETTINGS.coordinateScreenSize.Y * 0.5f);
            label.ScaleXY = SETTINGS.spriteScale;
        }
        
		protected override void Visit(float dt)
		{
            // The check runs before the increment, so counts 0 to 10 pass; the replacement first
            // happens on the twelfth visit, when the count is 11, after the label has been drawn.
            if (_visitCount > 10)
                Director.Instance.ReplaceScene(new SBLevelScene(_levelName));
            _visitCount++;
            base.Visit(dt);
        }
        public override bool OnBackButtonPressed()
        {
            // Every press returns true while loading and is not passed to any level scene.
            return true;
        }
    }
}
