// Stand-in for the PSM SDK (Sce.PlayStation.Core.Audio): files must exist; players play nothing but keep their state
// (a sound that does not loop stops once its length has passed on the Director's clock). Not Sony's code.
using System;
using System.IO;
using System.Text;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus { Stopped, Playing }

	public class Sound
	{
		private readonly double _length;

		// the length in seconds from the WAV header: data bytes / bytes per second
		public Sound(string path)
		{
			byte[] b = File.ReadAllBytes(AppFiles.Find(path));
			for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
				if (Encoding.ASCII.GetString(b, i, 4) == "data")
					_length = (double)BitConverter.ToInt32(b, i + 4) / BitConverter.ToInt32(b, 28);
		}

		public SoundPlayer CreatePlayer() { return new SoundPlayer(_length); }
		public void Dispose() { }
	}

	public class SoundPlayer
	{
		private readonly double _length;
		private double _end;
		private bool _playing;

		internal SoundPlayer(double length) { _length = length; Volume = 1f; }

		public SoundStatus Status
		{
			get { return _playing && (Loop || Director.Clock < _end) ? SoundStatus.Playing : SoundStatus.Stopped; }
		}
		public bool Loop { get; set; }
		public float Volume { get; set; }

		public void Play() { _playing = true; _end = Director.Clock + _length; }
		public void Stop() { _playing = false; }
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
