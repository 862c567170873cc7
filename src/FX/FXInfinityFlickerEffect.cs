namespace lanritor
{
	// Value bouncing between min and max at speed units a second, for ever.
	public class FXInfinityFlickerEffect
	{
		public bool active;

		float _min;
		float _max;
		float _speed;
		float _value;
		float _dir;

		public float init(float min, float max, float speed)
		{
			_min = _value = min;
			_max = max;
			_speed = speed;
			_dir = 1;
			active = true;
			return min;
		}

		public float step(float dt)
		{
			// Starts upward from min; an overshoot clamps and turns back. E.g. 0..1 at speed 2
			// peaks at 0.5 s and is back at 1 s.
			_value += _dir * _speed * dt;
			if (_value >= _max)
			{
				_value = _max;
				_dir = -1;
			}
			else if (_value <= _min)
			{
				_value = _min;
				_dir = 1;
			}
			return _value;
		}
	}
}
