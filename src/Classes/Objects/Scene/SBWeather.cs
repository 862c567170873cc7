/*
 * Looping ambient sounds. SBWeather loads and plays its sound when the scene is entered, and stops
 * and unloads it on exit. The subclasses only choose the sound and pass gain 0.35.
 */
using Polenter.Serialization;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;

namespace lanritor
{
	public class SBWeather : SBAudioObject
	{
		public override void onEnter()
		{
			SBSounds.loadMusic(_sound);
			// The instance id is kept so that onExit stops just this playback.
			_soundId = SBSounds.play(_sound,_gain,true);
		}
		
		public override void onExit()
		{
			SBSounds.stopByInstanceID(_sound,_soundId);
			SBSounds.unloadMusic(_sound);
		}

		public override void onSoundOff (bool soundOff)
		{
			// Turning sound off or on reuses the exit and enter paths, so the music is unloaded
			// and reloaded rather than muted.
			if(soundOff) onExit();
			else onEnter();
		}
	}
	
    public class SBWeatherRain : SBWeather
    {
		public override void initWithImage(FXSvgImage img, SBChipmunkSpace chipmunk)
		{
			initWithImage(img, chipmunk, sbSoundTypes.SOUND_BG_RAIN, 0.35f);
		}
    }
	
	public class SBWeatherNight : SBWeather
	{
		public override void initWithImage(FXSvgImage img, SBChipmunkSpace chipmunk)
		{
			initWithImage(img, chipmunk, sbSoundTypes.SOUND_BG_NIGHT, 0.35f);
		}
	}

	public class SBWeatherWind : SBWeather
	{
		public override void initWithImage(FXSvgImage img, SBChipmunkSpace chipmunk)
		{
			initWithImage(img, chipmunk, sbSoundTypes.SOUND_BG_NIGHT, 0.35f);
		}
	}

}
