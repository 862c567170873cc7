/*
 * init turns a number of periods into a time span. step advances time and returns the damped sine,
 * then returns 0 and clears active once that span has passed.
 */
using System;

namespace lanritor
{
	// Decaying wobble around 0: amplitude * sin(frequency * t) * e^(-damping * t), for a number of periods.
	public class FXTrigFlickerEffect
	{
		public bool active;

		float _frequency;
		float _amplitude;
		float _duration;
		float _damping;
		float _time;

		public void init(float frequency, float amplitude, float periods, float damping)
		{
			_frequency = frequency;
			_amplitude = amplitude;
			// For example, frequency 2π rad/s with 3 periods gives a duration of 3 seconds.
			_duration = periods * 2 * (float)Math.PI / frequency;
			_damping = damping;
			_time = 0;
			active = true;
		}

		public float step(float dt)
		{
			if (!active)
				return 0;
			_time += dt;
			if (_time >= _duration)
			{
				active = false;
				return 0;
			}
			return _amplitude * (float)(Math.Sin(_frequency * _time) * Math.Exp(-_damping * _time));
		}
	}
}
