// Stand-in for the PSM SDK (Sce.PlayStation.Core.Audio): files must exist; players play nothing but keep their state. Not Sony's code.
using System;

namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus { Stopped, Playing }

	public class Sound : IDisposable
	{
		public Sound(string path) { AppFiles.Find(path); }

		public SoundPlayer CreatePlayer() { return new SoundPlayer(); }
		public void Dispose() { }
	}

	public class SoundPlayer : IDisposable
	{
		internal SoundPlayer() { Volume = 1f; }

		public SoundStatus Status { get; private set; }
		public bool Loop { get; set; }
		public float Volume { get; set; }

		public void Play() { Status = SoundStatus.Playing; }
		public void Stop() { Status = SoundStatus.Stopped; }
		public void Dispose() { Stop(); }
	}

	public class Bgm : IDisposable
	{
		public Bgm(string path) { AppFiles.Find(path); }

		public BgmPlayer CreatePlayer() { return new BgmPlayer(); }
		public void Dispose() { }
	}

	public enum BgmStatus { Stopped, Playing }

	public class BgmPlayer : IDisposable
	{
		internal BgmPlayer() { Volume = 1f; }

		public BgmStatus Status { get; private set; }
		public bool Loop { get; set; }
		public float Volume { get; set; }

		public void Play() { Status = BgmStatus.Playing; }
		public void Stop() { Status = BgmStatus.Stopped; }
		public void Dispose() { Stop(); }
	}
}
