using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	/// <summary>
	/// Base scene for the game. The constructor takes camera, scale and screen offset from
	/// SETTINGS, so SETTINGS.InitSettings must already have run. It registers the scene for
	/// per-frame updates and then calls the virtual LoadContent. Each Update is forwarded to the
	/// virtual Visit, and touch input arrives through public TouchBegan, TouchMoved and TouchEnded.
	/// Subclasses override the protected hooks rather than these entry points.
	/// </summary>
	public class CCScene : Scene
	{
		/// <summary>
		/// A far off-screen position, unused by the code here.
		/// </summary>
		private static Vector2 NoMovePos	 = new Vector2(-10000, -10000);
		protected float _moveTouchThreshold;
		private Vector2 _lastMovePos;

		/// <summary>
		/// initialization
		/// </summary>
		public CCScene()
		{
			this.Camera.SetViewFromViewport();
			Scale = SETTINGS.SceneScale;
			Position = SETTINGS.ScreenOffset;
			_moveTouchThreshold = SETTINGS.MoveTouchThreshold;

			// Once this schedule is registered, the scheduler calls Update every frame, and Update
			// drives Visit in subclasses.
			Scheduler.Instance.ScheduleUpdateForTarget(this, 0, false);

			// Called from the base constructor, so an override runs before the derived constructor
			// body. It can rely on field initializers but not on anything that body sets.
			LoadContent();
		}

		public override void OnEnter()
		{
			base.OnEnter();

			// Entering a scene evicts cached textures that are no longer in use, which frees those
			// loaded by the previous scene.
			CCTextureCache.Shared.RemoveUnusedTextures();
		}

		public override void OnExit()
		{
			base.OnExit();
		}

		public override void Update(float dt)
		{
			Visit(dt);
		}

		protected virtual void LoadContent()
		{
		}

		protected virtual void Visit(float dt)
		{
		}

		public void TouchBegan(Vector2 pos)
		{
			_lastMovePos = pos;

			OnTouchBegan(pos);
		}

		/// <summary>
		/// Moves shorter than the threshold, measured from the last reported position, are dropped
		/// without updating that position. As a result, small steps add up: with a threshold of 1,
		/// moves of 0.4 and 0.4 are ignored and the next 0.4 (1.2 in total) is reported.
		/// </summary>
		public void TouchMoved(Vector2 pos)
		{
			if (Vector2.Subtract(pos, _lastMovePos).Length() < _moveTouchThreshold)
				return;

			_lastMovePos = pos;

			OnTouchMoved(pos);
		}

		public void TouchEnded(Vector2 pos)
		{
			// End events are never throttled, so a touch that never moved past the threshold still
			// ends with its true final position.
			OnTouchEnded(pos);
		}

		public virtual void ProcessGamePad(GamePadData data)
		{
		}

		protected virtual void OnTouchBegan(Vector2 pos)
		{
		}

		protected virtual void OnTouchMoved(Vector2 pos)
		{
		}

		protected virtual void OnTouchEnded(Vector2 pos)
		{
		}

		/// <summary>
		/// The base handles nothing and returns false.
		/// </summary>
		public virtual bool OnBackButtonPressed()
		{
			return false;
		}

		protected CCSprite addBackButton(Node parent, float z)
		{
			CCSprite back = createBackSprite(z);
			back.scale = SETTINGS.spriteScale;
			parent.AddChild(back, (int)z);
			return back;
		}

		/// <summary>
		/// The texture name carries the language suffix, so each language needs its own back-button
		/// image. Scale is applied before the position is computed because the x position uses the
		/// scaled width. The sprite's left edge ends up 4 units off the left side, with its centre
		/// at height 30.
		/// </summary>
		protected CCSprite createBackSprite(float z)
		{
			CCSprite back = CCSprite.SpriteWithFile(String.Format("res/back_button{0}.png", AppResources.RES.languageSufix));
			back.anchorPoint = new Vector2(0.5f, 0.5f);
			back.rotation = 2;
			back.scale = SETTINGS.spriteScale;
			back.position = new Vector2(back.width * back.scale * 0.5f - 4, 30);
			return back;
		}
	}
}
