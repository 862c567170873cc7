namespace lanritor
{
	// Frame ticker: step gives the new frame index when the frame changes, -1 otherwise.
	public class FXAnimationEffect
	{
		public bool random;
		public int currentFrame;

		int _frames;
		float _frameTime;
		float _time;

		public void init(int frames, float frameTime)
		{
			_frames = frames;
			_frameTime = frameTime;
			_time = 0;
			currentFrame = 0;
		}

		/// <summary>
		/// One frame at most per call, with leftover time carried over; frames must be above zero,
		/// and random may repeat a frame.
		/// </summary>
		public int step(float dt)
		{
			_time += dt;
			if (_time < _frameTime)
				return -1;
			_time -= _frameTime;
			currentFrame = random ? CCMath.rand() % _frames : (currentFrame + 1) % _frames;
			return currentFrame;
		}
	}
}
