/*
 * Pulses a sprite in a heartbeat pattern by easing its scale up toward 1.1× and then down toward
 * 0.9× of spriteScale. Each cycle is followed by a 0.5 s pause. The body and sprite are placed
 * once at the group position.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	public class SBHeart: SBSceneObject
	{
		float _dt;
		float _velocity;
		float _delay;

		public override void initWithGroup(FXSvgGroup group, SBChipmunkSpace chipmunk)
		{
			SBObjectDefinition def = new SBObjectDefinition(group);
			CCSpriteAtlas atlas = SBShared.Shared().atlasForSprite(def.spriteName);
			
			sprite = FXSpriteHelper.spriteFromName(def.spriteName, atlas, SETTINGS.NEXT_CUSTOM_OBJECTS_Z);
			setPosition(def.position);
			// _delay starts at 0, so a negative "dt" attribute postpones the first pulse by its
			// magnitude.
			_dt = group.floatAttributeValue("dt", 0);
            _velocity = 0.4f;
		}
		
		public void setPosition(Vector2 position)
		{
			pos = position;
			_body.p = pos;
			sprite.position = pos;
		}
	
		public override void step(float dt, Fluid fluid)
		{
			_dt += dt;
			if (_dt > _delay)
			{
				if (_velocity > 0)
				{
					// Growing moves the scale 40% of the way toward 1.1× per step and turns around
					// above 1.05×. From 1.0×, this gives 1.04×, then 1.064×, which flips the
					// direction.
					sprite.scale += (SETTINGS.spriteScale*1.1f - sprite.scale) * _velocity;
					if (sprite.scale > SETTINGS.spriteScale*1.05f)
					{
						_velocity = -0.2f;
						
					}
				}
				else
				{
                    // With a negative velocity, this moves the scale 20% toward 0.9×. Below 0.95×
                    // the heart resets to growing, after a 0.5 s delay.
                    sprite.scale += (sprite.scale - SETTINGS.spriteScale*0.9f) * _velocity;
					if (sprite.scale < SETTINGS.spriteScale*0.95f)
					{
						_velocity = 0.4f;
						_delay = 0.5f;
						_dt = 0;
					}
				}
			}
		}
	}
}
