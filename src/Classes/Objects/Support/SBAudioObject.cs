/*
 * Sound-only scene object. The initWithImage overloads all funnel into one protected version that
 * stores sound and gain, sets no hit radius and marks the object on scene. moveTo is empty, so
 * addToSceneAt doesn't move it.
 */
using Polenter.Serialization;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;

namespace lanritor
{
    public class SBAudioObject : SBSceneObject
    {
		protected sbSoundTypes _sound;
		protected int _soundId;
		protected bool _soundOff;
		protected float _gain;

		protected virtual void initWithImage(FXSvgImage img, SBChipmunkSpace chipmunk, sbSoundTypes sound, float gain)
		{
			_sound = sound;
			_gain = gain;
			_radius = 0f;
			onScene = true;
		}
		
		public override void initWithImage(FXSvgImage img, SBChipmunkSpace chipmunk)
		{
			// Defaults to SOUND_TYPES_NUM at gain 0.7; the three-argument overload uses gain 1.0.
			initWithImage(img, chipmunk, sbSoundTypes.SOUND_TYPES_NUM, 0.7f);
		}

		public virtual void initWithImage(FXSvgImage img, SBChipmunkSpace chipmunk, sbSoundTypes sound)
		{
			initWithImage(img, chipmunk, sound, 1.0f);
		}

		public override void moveTo(Vector2 p, bool force)
		{
			//do nothing
		}
		
		public override void onSoundOff(bool soundOff)
		{
			_soundOff = soundOff;
		}
    }
}
