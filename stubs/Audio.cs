// Stand-in for the PSM SDK (Sce.PlayStation.Core.Audio): files must exist; players play nothing but keep their state. Not Sony's code.

namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus { Stopped, Playing }

	public class Sound
	{
		public Sound(string path) { AppFiles.Find(path); }

		public SoundPlayer CreatePlayer() { return new SoundPlayer(); }
		public void Dispose() { }
	}

	public class SoundPlayer
	{
		internal SoundPlayer() { Volume = 1f; }

		public SoundStatus Status { get; private set; }
		public bool Loop { get; set; }
		public float Volume { get; set; }

		public void Play() { Status = SoundStatus.Playing; }
		public void Stop() { Status = SoundStatus.Stopped; }
		public void Dispose() { Stop(); }
	}

	public class Bgm
	{
		public Bgm(string path) { AppFiles.Find(path); }

		public BgmPlayer CreatePlayer() { return new BgmPlayer(); }
		public void Dispose() { }
	}

	public class BgmPlayer
	{
		internal BgmPlayer() { Volume = 1f; }

		public bool Loop { get; set; }
		public float Volume { get; set; }

		public void Play() { }
		public void Stop() { }
		public void Dispose() { }
	}
}
