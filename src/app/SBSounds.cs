/*
 * Keeps a static table of sound effects and background music, indexed by the sbSoundTypes values,
 * and plays them through per-play instance IDs. loadSounds must run first: it fills the effect
 * slots, builds one reusable permanent player per effect and loads the first bass loop. loadMusic
 * and unloadMusic add or free the other music slots on demand. Each play call first sweeps players
 * that have stopped out of the shared instance dictionary, then starts a player and returns a new
 * ID. Separate flags mute effects and music, and the last requested track is remembered so it can
 * be resumed.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	public class SBSounds
	{
		public SBSounds ()
		{

		}

		/// <summary>
		/// Must be called before any play call, since playInternal returns -1 for any empty slot.
		/// SOUND_BG_BASS_1 is loaded here and is never freed, because loadMusic and unloadMusic
		/// both skip it.
		/// </summary>
		public static void loadSounds()
		{
			_sounds[(int)sbSoundTypes.SOUND_OIL] =
				new Sound("/Application/res/sounds/pour_oil_32.wav");
			_sounds[(int)sbSoundTypes.SOUND_BUTTON_PRESS] =
				new Sound("/Application/res/sounds/button_press.wav");
			_sounds[(int)sbSoundTypes.SOUND_INDICATOR_ON] =
				new Sound("/Application/res/sounds/indicator_on.wav");
			_sounds[(int)sbSoundTypes.SOUND_MOVING] =
				new Sound("/Application/res/sounds/move.wav");
			_sounds[(int)sbSoundTypes.SOUND_LINKED_ROTATION] =
				new Sound("/Application/res/sounds/link_rotation.wav");
			_sounds[(int)sbSoundTypes.SOUND_GEAR_WHEEL] =
				new Sound("/Application/res/sounds/movement22.wav");
			_sounds[(int)sbSoundTypes.SOUND_WHEEL] =
				new Sound("/Application/res/sounds/wheel.wav");
			_sounds[(int)sbSoundTypes.SOUND_CLOCK_WHEEL] =
				new Sound("/Application/res/sounds/tick_tick.wav");
			_sounds[(int)sbSoundTypes.SOUND_ROTATION] =
				new Sound("/Application/res/sounds/metal_rotation.wav");
			_sounds[(int)sbSoundTypes.SOUND_TAP] =
				new Sound("/Application/res/sounds/confirm.wav");
			_sounds[(int)sbSoundTypes.SOUND_TUBE_ON] =
				new Sound("/Application/res/sounds/on.wav");
			_sounds[(int)sbSoundTypes.SOUND_WIN] =
				new Sound("/Application/res/sounds/win.wav");
			_sounds[(int)sbSoundTypes.SOUND_GRAVITY_ON] =
				new Sound("/Application/res/sounds/gravity_on.wav");
			_sounds[(int)sbSoundTypes.SOUND_GRAVITY_OFF] =
				new Sound("/Application/res/sounds/gravity_off.wav");

			// Every slot from 0 through SOUND_GRAVITY_OFF must hold a Sound by this point, because
			// CreatePlayer is called on each one; the players made here are permanent and are
			// reused rather than disposed.
			for (int i = 0; i <= (int)sbSoundTypes.SOUND_GRAVITY_OFF; i++) {
				_players [i] = new SBSoundPlayer(_sounds [i].CreatePlayer (), true);
			}

			_musics[(int)sbSoundTypes.SOUND_BG_BASS_1] = new Bgm("/Application/res/sounds/loop_bass12.mp3");
		}

		/// <summary>
		/// Pre-incremented before use, so the first instance ID is 1 and -1 can mean "not played".
		/// </summary>
		private static int _playId = 0;

		private static Dictionary<int, SBSoundPlayer> _playSounds = new Dictionary<int, SBSoundPlayer> ();

		private static Sound []_sounds = new Sound[(int)sbSoundTypes.SOUND_TYPES_NUM];
		private static SBSoundPlayer []_players = new SBSoundPlayer[(int)sbSoundTypes.SOUND_TYPES_NUM];
		private static Bgm[] _musics = new Bgm[(int)sbSoundTypes.SOUND_TYPES_NUM];

		/// <summary>
		/// For example, if the permanent player for SOUND_TAP is still playing, a second tap gets a
		/// temporary player, and both stay playable under separate IDs.
		/// </summary>
		public static int playInternal(sbSoundTypes soundId, float gain, bool loop)
		{

			Sound sound = _sounds [(int)soundId];
			if (sound == null) {
				return -1;
			}
			// IDs are collected first and removed afterwards, because removing entries from the
			// dictionary while enumerating its keys would throw.
			_stoppedSounds.Clear ();
			foreach (int id in _playSounds.Keys) {
				if (_playSounds [id].player.Status == SoundStatus.Stopped) {
					_stoppedSounds.Add (id);
				}
			}
			foreach (int id in _stoppedSounds) {
				stopByInstanceID (soundId, id);
			}
			SBSoundPlayer player = _players [(int)soundId];

			// Slots with no permanent player, such as the rain and night loops from loadMusic, and
			// effects whose permanent player is busy get a new non-permanent player that is
			// disposed when stopped.
			if (player == null || player.player.Status == SoundStatus.Playing) {
				player = new SBSoundPlayer(sound.CreatePlayer (), false);
			}

			player.player.Loop = loop;
			player.player.Volume = gain;
			player.player.Play ();

			_playId++;
			_playSounds [_playId] = player;

			return _playId;
		}

		public static int play (sbSoundTypes sound, float gain, bool loop)
		{
			if (__soundOff)
				return -1;
			return playInternal (sound, gain, loop);
		}

		public static int play (sbSoundTypes sound)
		{
			return play (sound, SOUNDS_GAIN, false);
		}
		/// <summary>
		/// Unknown IDs are ignored. Permanent players are only stopped so they can be reused, and
		/// only temporary ones are disposed.
		/// </summary>
		public static void stopByInstanceID(sbSoundTypes sound, int soundInstanceID)
		{
			if (_playSounds.ContainsKey (soundInstanceID)) {
				SBSoundPlayer player = _playSounds [soundInstanceID];
				if (player.player.Status == SoundStatus.Playing) {
					player.player.Stop ();
				}
				if (!player.isPermanent) {
					player.player.Dispose ();
					player.player = null;
				}
				_playSounds.Remove (soundInstanceID);
			}
		}


		public const float BG_MUSIC_GAIN = 1.0f;
		public const float SOUNDS_GAIN = 0.7f;
		public const int GROUP_FX_BG_SOUNDS = 1;
		public const int GROUP_BG_MUSIC = 2;

		private static bool __soundOff;
		private static bool __musicOff;

		/// <summary>
		/// This only blocks new play calls; effects already playing carry on.
		/// </summary>
		public static void setSoundOff(bool soundOff)
		{
			__soundOff = soundOff;
		}

		public static void setMusicOff(bool musicOff)
		{
			// The order matters: stopMusic does nothing once __musicOff is set, and playLastMusic
			// does nothing until it is cleared.
			if (musicOff)
			{
				stopMusic ();
				__musicOff = true;
			}
			else
			{
				__musicOff = false;
				playLastMusic ();
			}
		}

		public static void playMusic(sbSoundTypes soundId, bool loop = true)
		{
			// The track is recorded even while music is off, so turning music back on resumes it.
			// An unloaded slot leaves the current track playing.
			__lastMusicSound = soundId;
			if (__musicOff)
				return;
			Bgm bgm = _musics [(int)soundId];
			if (bgm != null)
			{
				stopMusic ();
				__musicPlayer = bgm.CreatePlayer();
				__musicPlayer.Loop = loop;
				__musicPlayer.Volume = gainForSound (soundId);
				__musicPlayer.Play ();
			}
		}

		public static void stopMusic()
		{
			// While music is off nothing should be playing, because setMusicOff stops the track
			// before setting the flag.
			if (__musicOff)
				return;
			if (__musicPlayer != null)
			{
				__musicPlayer.Stop ();
				__musicPlayer.Dispose ();
				__musicPlayer = null;
			}
		}

		public static bool musicPlayed()
		{
			return __musicPlayer != null;
		}

		public static void playLastMusic()
		{
			if (__musicOff)
				return;
			// SOUND_TYPES_NUM is the "nothing requested yet" marker and is also the initial value
			// of __lastMusicSound.
			if (__lastMusicSound != sbSoundTypes.SOUND_TYPES_NUM)
				playMusic (__lastMusicSound, true);
		}

		/// <summary>
		/// Both "bass12" and any unrecognised name fall back to SOUND_BG_BASS_1.
		/// </summary>
		public static sbSoundTypes soundForName(string name)
		{
			switch (name)
			{
			case "bass1":
				return sbSoundTypes.SOUND_BG_BASS_1;
			case "bass2":
				return sbSoundTypes.SOUND_BG_BASS_2;
			case "bass12":
				return sbSoundTypes.SOUND_BG_BASS_1;
			case "blues1":
				return sbSoundTypes.SOUND_BG_BLUES_1;
			case "piano1":
				return sbSoundTypes.SOUND_BG_PIANO_1;
			case "piano2":
				return sbSoundTypes.SOUND_BG_PIANO_2;
			case "toy":
				return sbSoundTypes.SOUND_BG_TOY_1;
			case "toy2":
				return sbSoundTypes.SOUND_BG_TOY_2;
			case "bandgo":
				return sbSoundTypes.SOUND_BG_BANDGO;
			}
			return sbSoundTypes.SOUND_BG_BASS_1;
		}

		/// <summary>
		/// For example, BANDGO, PIANO_1 and the TOY tracks play at 0.5, PIANO_2 at SOUNDS_GAIN
		/// (0.7), and all others at 1.0.
		/// </summary>
		private static float gainForSound(sbSoundTypes sound)
		{
			switch (sound)
			{
			case sbSoundTypes.SOUND_BG_BANDGO:
				return 0.5f;
			case sbSoundTypes.SOUND_BG_PIANO_1:
			case sbSoundTypes.SOUND_BG_TOY_1:
			case sbSoundTypes.SOUND_BG_TOY_2:
				return 0.5f;
			case sbSoundTypes.SOUND_BG_PIANO_2:
				return SOUNDS_GAIN;

			}
			return BG_MUSIC_GAIN;
		}

		private static BgmPlayer __musicPlayer = null;
		private static sbSoundTypes __lastMusicSound = sbSoundTypes.SOUND_TYPES_NUM;

		/// <summary>
		/// Music tracks become Bgm entries in _musics. The rain and night loops become Sound
		/// entries in _sounds, so they are played with play() as effects. Types in neither switch
		/// load nothing.
		/// </summary>
		public static void loadMusic(sbSoundTypes sound)
		{
			if (sound == sbSoundTypes.SOUND_BG_BASS_1)
				return;
			string fileName = null;
			switch (sound)
			{
			case sbSoundTypes.SOUND_BG_BASS_2:
				fileName = "/Application/res/sounds/loop_bass22.mp3";
				break;
			case sbSoundTypes.SOUND_BG_BLUES_1:
				fileName = "/Application/res/sounds/loop_blues1.mp3";
				break;
			case sbSoundTypes.SOUND_BG_PIANO_1:
				fileName = "/Application/res/sounds/loop_piano2.mp3";
				break;
			case sbSoundTypes.SOUND_BG_PIANO_2:
				fileName = "/Application/res/sounds/loop_piano3.mp3";
				break;
			case sbSoundTypes.SOUND_BG_TOY_1:
				fileName = "/Application/res/sounds/loop_toy1.mp3";
				break;
			case sbSoundTypes.SOUND_BG_TOY_2:
				fileName = "/Application/res/sounds/loop_toy2.mp3";
				break;
			case sbSoundTypes.SOUND_BG_BANDGO:
				fileName = "/Application/res/sounds/loop_bandgo.mp3";
				break;
			case sbSoundTypes.SOUND_BG_STORY:
				fileName = "/Application/res/sounds/story.mp3";
				break;
			}
			if (fileName != null)
				_musics[(int)sound] = new Bgm(fileName);
			fileName = null;
			switch (sound)
			{
			case sbSoundTypes.SOUND_BG_RAIN:
				fileName = "/Application/res/sounds/loop_rain.wav";
				break;
			case sbSoundTypes.SOUND_BG_NIGHT:
				fileName = "/Application/res/sounds/loop_night.wav";
				break;
			}
			if (fileName != null)
				_sounds[(int)sound] = new Sound(fileName);
		}

		/// <summary>
		/// This frees whatever is in both the Bgm slot and the Sound slot for the type, so a later
		/// play of it returns -1 until it is loaded again.
		/// </summary>
		public static void unloadMusic(sbSoundTypes sound)
		{
			if (sound == sbSoundTypes.SOUND_BG_BASS_1)
				return;
			if (_musics[(int)sound] != null)
			{
				_musics [(int)sound].Dispose ();
				_musics [(int)sound] = null;
			}
			if (_sounds[(int)sound] != null)
			{
				_sounds [(int)sound].Dispose ();
				_sounds [(int)sound] = null;
			}
		}

		/// <summary>
		/// This writes the name of every loaded Bgm slot and every live instance ID to the console.
		/// </summary>
		public static void PrintSounds()
		{
			Console.WriteLine ("********** Sounds **********");
			for (int i = 0; i < _musics.Length; i++)
			{
				if (_musics [i] != null) {
					Console.WriteLine (Enum.GetName (typeof(sbSoundTypes), (sbSoundTypes)i));
				}
			}
			foreach(int i in _playSounds.Keys)
			{
				Console.WriteLine ("Player: {0}", i);
			}
		}

		/// <summary>
		/// A shared scratch list that playInternal reuses on each call to hold the stopped IDs.
		/// </summary>
		private static List<int> _stoppedSounds = new List<int>();
	};
} // namespace lanritor
