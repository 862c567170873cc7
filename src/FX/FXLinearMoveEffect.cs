using System;
using Sce.PlayStation.Core;

namespace lanritor
{
	// Ease-out move: each 1/60 s the point covers the fraction k of what is left; it snaps to the end when close.
	public class FXLinearMoveEffect
	{
		public bool active;

		Vector2 _from;
		Vector2 _to;
		Vector2 _current;
		float _k;

		public void init(Vector2 from, Vector2 to, float k)
		{
			_from = _current = from;
			_to = to;
			_k = k;
			active = true;
		}

		public Vector2 step(float dt)
		{
			if (!active)
				return _current;
			// Same result at any frame rate: k = 0.2 at dt = 1/30 gives f = 1 - 0.8² = 0.36, as
			// two 1/60 steps would.
			float f = 1 - (float)Math.Pow(1 - _k, dt * 60);
			_current = _current + (_to - _current) * f;
			if (Vector2.Distance(_current, _to) < 0.5f)
			{
				_current = _to;
				active = false;
			}
			return _current;
		}

		// Percent of the way covered
		public float progress
		{
			get
			{
				float length = Vector2.Distance(_from, _to);
				// A zero-length move counts as done.
				return length > 0 ? Vector2.Distance(_from, _current) / length * 100 : 100;
			}
		}
	}
}
