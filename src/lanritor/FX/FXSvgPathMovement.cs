using System;
using Sce.PlayStation.Core;

namespace lanritor
{
	// Moves pos along a movement path (<path type="movement">) at its `speed` attribute (game units per
	// second, default 30): back and forth on an open path, round and round on a closed one.
	public class FXSvgPathMovement
	{
		const float DEFAULT_SPEED = 30;

		public Vector2 pos;
		FXSvgPath _path;
		float _speed;
		float _length;
		float _travelled;

		public FXSvgPathMovement(FXSvgPath path)
		{
			_path = path;
			_speed = path.floatAttributeValue("speed", DEFAULT_SPEED);
			foreach (float d in path.distances) _length += d;
			pos = path.pointsCount > 0 ? path.points[0] : Vector2.Zero;
		}

		public void Update(float dt)
		{
			if (_length <= 0) return;
			float period = _path.closed ? _length : 2 * _length;
			_travelled = ((_travelled + _speed * dt) % period + period) % period;
			float s = _travelled <= _length ? _travelled : period - _travelled;

			for (int i = 0; i < _path.distances.Length; i++)
			{
				if (s <= _path.distances[i] || i == _path.distances.Length - 1)
				{
					pos = _path.points[i] + _path.directions[i] * Math.Min(s, _path.distances[i]);
					return;
				}
				s -= _path.distances[i];
			}
		}
	}
}
