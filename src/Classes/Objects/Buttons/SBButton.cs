/*
 * Models a push button built from an SVG image node. initWithImage creates the sprite and a
 * button-collision shape whose data points back at the object. objectsLoaded then resolves up to
 * two linked objects by ID, and on() shows the pressed sprite, plays a sound and fires both click
 * delegates with those links. actionStart resets the shape's u and e counters, and actionStop
 * restores the unpressed look, position and angle.
 */
using System;
using System.Collections.Generic;
using Polenter.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;

namespace lanritor
{
    public class SBButton : SBSceneObject, ISBButtonHandler
    {
        protected CPShape _shape;
		protected string _spriteName;
		protected string _spritePressedName;
        /// <summary>
        /// Threshold read from the image's "count" attribute, default 10. It is written into
        /// _shape.u at init and again in actionStart.
        /// </summary>
        protected int _toPressCount;
        protected int _steps;
        protected bool _pressed;
		
		protected string _linkedObjID;
		protected string _linkedObjID2;
		protected SBCustomObject _linkedObj;
		protected SBCustomObject _linkedObj2;
		
		protected FXDelegate<SBCustomObject> _onClick;
		protected FXDelegate<SBCustomObject> _onClick2;
		
		protected Vector2 _initialPos;
		protected float _initialAngle;
		
        public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
		{
			objectID = string.Copy(img.nodeID);
			_spriteName = string.Copy(img.path);
			_spritePressedName = img.path + "_pressed";
			_initialZ = 0;

			CCSpriteAtlas atlas = SBShared.Shared().atlasForSprite(_spriteName);
			sprite = FXSpriteHelper.spriteFromTransformedImageNode(img, atlas, SETTINGS.NEXT_CUSTOM_OBJECTS_Z);

			_initialPos = sprite.position;
			_initialAngle = CCMath.DegreesToRadians(sprite.rotation);
			
            _toPressCount = (int)img.floatAttributeValue("count", 10);

            _shape = def.addShapesToBodyAndReturnOfType(sbCollisionTypes.SB_BUTTON_COLLISION, _body, chipmunk.space, Vector2.Zero);
            _shape.data = this;
            _shape.u = _toPressCount;
			_shape.e = 0;

            _pressed = false;
			
			// The sprite rotation is in degrees and the body angle is in radians with the opposite
			// sign. A sprite rotated 90 gives _initialAngle π/2 and a body angle of −π/2, and
			// appendAngle and actionStop convert back the same way.
			_body.Angle = -_initialAngle;
			setPosition(_initialPos);
			
			_onClick = new FXDelegate<SBCustomObject>(img.selectorValue("on_click"),img.selectorArgumentValue("on_click"));
			_onClick2 = new FXDelegate<SBCustomObject>(img.selectorValue("on_click2"),img.selectorArgumentValue("on_click2"));
			
			_linkedObjID = img.attributeValue("link_to");
			_linkedObjID2 = img.attributeValue("link_to2");
			_radius = 0f;

			SBAchievements.AchievementsData.buttonOnLevel = true;
		}

        public override void rotate(float da)
        {}
		
        public override void appendAngle(float da, Vector2 rotationPos)
		{
			Vector2 newPos = FXGeometry.fxRotatePoint(_body.p, rotationPos, da);
			setPosition(newPos);
			_body.Angle = _body.a + da;
			sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
		}
		
		public override void objectsLoaded(List<SBSceneObject> objects)
		{
			foreach(SBSceneObject o in objects)
			{
				SBCustomObject co = o as SBCustomObject;
				if(co != null)
				{
					// Both links are checked against every custom object, so if several share an
					// ID, the last one in the list wins. An ID with no match leaves the link null.
					if(string.Equals(co.objectID,_linkedObjID))
						_linkedObj = co;					
					if(string.Equals(co.objectID,_linkedObjID2))
						_linkedObj2 = co;
					
				}
			}
		}
		
		public override void actionStart()
		{
			_steps = 0;
            _shape.u = _toPressCount;
			_shape.e = 0;
		}
		
		public override void actionStop()
		{
			_pressed = false;
			sprite.TexCoords = SBShared.Map.rectForNamedSprite(_spriteName);
			setPosition(_initialPos);
			_body.Angle = -_initialAngle;
			sprite.rotation = CCMath.RadiansToDegrees(_initialAngle);
		}
		
        public override void step(float dt, Fluid fluid)
		{
            if (!_pressed)
            {
				_steps ++;
				// While unpressed, _shape.e is zeroed every 30th step, for example on steps 30, 60
				// and 90 after actionStart.
				if(_steps%30 == 0)
				{
					_shape.e = 0f;
				}
			}
		}
		
		public virtual void on()
		{
			_pressed = true;
			_shape.u = 0;
			SBAchievements.AchievementsData.buttonPressed = true;
			sprite.TexCoords = SBShared.Map.rectForNamedSprite(_spritePressedName);
            SBSounds.play(sbSoundTypes.SOUND_BUTTON_PRESS);
			_onClick.invoke(_linkedObj);
			_onClick2.invoke(_linkedObj2);
		}
		
		public virtual void off()
		{}

        /// <summary>
        /// Empty, so addToSceneAt and removeFromScene, which move the object through moveTo, leave
        /// the button where it is.
        /// </summary>
        public override void moveTo(Vector2 p, bool force)
		{
			//do nothing
		}
		
		/// <summary>
		/// Moves the body and sprite together without moveTo's clamping or touch offset. pos and
		/// prevPos are left unchanged.
		/// </summary>
		protected void setPosition(Vector2 p)
		{
			_body.p = p;
			sprite.position = p;
		}
		
		public override void appendMovement(Vector2 movement)
		{
			setPosition(Vector2.Add(_body.p ,movement));
		}
    }
}
