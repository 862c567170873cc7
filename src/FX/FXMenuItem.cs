using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

namespace lanritor
{
	// One touch target of an FXMenu: a fixed rect, or the sprite's current bounds grown by a padding.
	public class FXMenuItem
	{
		public int itemID;
		public bool enabled = true;
		public CCSprite sprite;
		public bool tapSound = true;
		public float scaleK = 1.1f;

		internal ImageRect rect;
		internal bool fromSprite;
		internal int padX;
		internal int padY;

		Vector2 _scale;
		bool _highlighted;

		internal bool contains(Vector2 p)
		{
			if (!fromSprite)
				return CCMath.pointInRect(rect, p);

			// Uses the pre-press scale while grown, so a press doesn't widen the hit area. Width
			// 40, scale 1, anchor 0.5, x 100, padX 5: hits from 75 to 125.
			Vector2 scale = _highlighted ? _scale : sprite.Scale;
			float w = sprite.width * scale.X;
			float h = sprite.height * scale.Y;
			float x = sprite.position.X - sprite.anchorPoint.X * w - padX;
			float y = sprite.position.Y - sprite.anchorPoint.Y * h - padY;
			return p.X >= x && p.X <= x + w + 2 * padX && p.Y >= y && p.Y <= y + h + 2 * padY;
		}

		// Press feedback: the sprite grows by scaleK while the finger is on it
		internal void highlight(bool on)
		{
			// Repeating the same state does nothing, so the scale is never grown twice.
			if (sprite == null || on == _highlighted)
				return;
			if (on)
			{
				_scale = sprite.Scale;
				sprite.Scale = _scale * scaleK;
			}
			else
				sprite.Scale = _scale;
			_highlighted = on;
		}
	}
}
