/*
 * Acts as a hold-down switch rather than a one-shot button. While it is pressed, step turns it off
 * whenever _shape.e is below _toPressCount, then zeroes e at the end of every step. on() and off()
 * fire paired turn-on and turn-off delegates with the linked objects. Linking, actionStart,
 * actionStop and movement are inherited from SBButton.
 */
using Polenter.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;

namespace lanritor
{
    public class SBIndicator : SBButton
    {
		private float _timeFromLastSound;
		
		private FXDelegate<SBCustomObject> _onTurnOn;
		private FXDelegate<SBCustomObject> _onTurnOn2;
		private FXDelegate<SBCustomObject> _onTurnOff;
		private FXDelegate<SBCustomObject> _onTurnOff2;
		
        public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
        {
			objectID = string.Copy(img.nodeID);
			_spriteName = string.Copy(img.path);
			_spritePressedName = img.path + "_pressed";
			
			
			sprite = FXSpriteHelper.spriteFromTransformedImageNode(img, SBShared.Shared().atlas, SETTINGS.NEXT_CUSTOM_OBJECTS_Z);
			_initialPos = sprite.position;
			_initialAngle = CCMath.DegreesToRadians(sprite.rotation);
			
			// The default threshold here is 5 rather than the base class's 10.
			_toPressCount = (int)img.floatAttributeValue("count",5);
			
            _shape = def.addShapesToBodyAndReturnOfType(sbCollisionTypes.SB_BUTTON_COLLISION, _body, chipmunk.space, Vector2.Zero);
			_shape.data = this;
			_shape.u = _toPressCount;
			_shape.e = 0;
			
			_pressed = false;
			
			_body.Angle = -_initialAngle;
			setPosition(_initialPos);
			
			_onTurnOn = new FXDelegate<SBCustomObject>(img.selectorValue("on_turn_on"),img.selectorArgumentValue("on_turn_on"));
			_onTurnOff = new FXDelegate<SBCustomObject>(img.selectorValue("on_turn_off"),img.selectorArgumentValue("on_turn_off"));

			_onTurnOn2 = new FXDelegate<SBCustomObject>(img.selectorValue("on_turn_on2"),img.selectorArgumentValue("on_turn_on2"));
			_onTurnOff2 = new FXDelegate<SBCustomObject>(img.selectorValue("on_turn_off2"),img.selectorArgumentValue("on_turn_off2"));
			
			_linkedObjID = img.attributeValue("link_to");
			_linkedObjID2 = img.attributeValue("link_to2");
			_radius = 0f;
			_timeFromLastSound = 0f;

			SBAchievements.AchievementsData.buttonOnLevel = true;
        }
		
        public override void step(float dt, Fluid fluid)
		{
			// With a count of 5, a pressed indicator whose e reached only 3 since the last step
			// turns off here.
			if(_pressed && _shape.e < _toPressCount) off();
			_timeFromLastSound += dt;
			_shape.e = 0;
		}
		
		public override void on()
		{
			if(!_pressed)
			{
				_pressed = true;
				SBAchievements.AchievementsData.buttonPressed = true;
				sprite.TexCoords = SBShared.Map.rectForNamedSprite(_spritePressedName);
				// _timeFromLastSound resets only when the sound plays. Turning on again within 1.0
				// of accumulated dt since the last played sound is therefore silent, and so is an
				// on() before 1.0 of dt has accumulated since init.
				if(_timeFromLastSound > DOUBLE_TAP_INTERVAL)
				{
					SBSounds.play(sbSoundTypes.SOUND_INDICATOR_ON);
					_timeFromLastSound = 0;
				}
				_onTurnOn.invoke(_linkedObj);
				_onTurnOn2.invoke(_linkedObj2);
			}
		}
		
		public override void off()
		{
			// Guarded by _pressed, so the delegates fire once per transition. actionStop clears
			// _pressed directly and therefore doesn't fire the turn-off delegates.
			if(_pressed)
			{
				sprite.TexCoords = SBShared.Map.rectForNamedSprite(_spriteName);
				_pressed = false;
				_onTurnOff.invoke(_linkedObj);
				_onTurnOff2.invoke(_linkedObj2);
			}
		}		

        public override void moveTo(Vector2 p, bool force)
        {}

        public override void rotate(float da)
        {}
    }
}
