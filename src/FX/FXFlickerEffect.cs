using System;

namespace lanritor
{
	// Value moving from -> to at |speed| units a second; count passes, each turning back (2 = there and back).
	public class FXFlickerEffect
	{
		public bool active;
		public float to;

		float _value;
		float _speed;
		float _start;
		float _end;
		int _passes;

		public float init(float from, float to, float speed, int count)
		{
			_start = _value = from;
			this.to = _end = to;
			_speed = Math.Abs(speed);
			_passes = count;
			active = true;
			return from;
		}

		public float step(float dt)
		{
			if (!active)
				return _value;
			// Direction of the current leg; from == to gives 0, so the pass ends at once. E.g. 0
			// to 1 at speed 2, count 2: reaches 1 at 0.5 s, back to 0 at 1 s.
			float dir = Math.Sign(_end - _start);
			_value += dir * _speed * dt;
			if ((_end - _value) * dir <= 0)
			{
				_value = _end;
				if (--_passes <= 0)
					active = false;
				else
				{
					_end = _start;
					_start = _value;
				}
			}
			return _value;
		}
	}
}
