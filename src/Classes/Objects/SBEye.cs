/*
 * Animates an eye whose ball follows a view point inside a circular socket and which may blink.
 * The eye sprite and the ball sprite are built from a base sprite name plus "_closed" and "_ball"
 * frames. After loading, the eye gets its look target and blink timing from the container's
 * SBEyeManager by its tag and flickTag. It may also register with a custom object to be rotated
 * along with it. Each step runs the blink animation, clamps the target, and eases the ball toward
 * it.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	public class SBEye: SBSceneObject
	{
		/// <summary>
		/// Blink styles selected by the flickType attribute. A negative type matches no case in
		/// flick, so those eyes never blink.
		/// </summary>
		const int SCALE_FLICK_TYPE = 0;
		const int CHANGE_SPRITE_FLICK_TYPE = 1;
		const int HIDE_SPRITE_FLICK_TYPE = 2;
		const int NO_FLICK_TYPE = 3;
		
		CCSprite _eyeSprite;
		
		SBEyeManager _manager;
		
		public int tag;
		public int flickTag;
		float _eyeR;
		Vector2 _eyeCenter;
		string _eyeSpriteName;
		string _eyeClosedSpriteName;
		string _eyeBallSpriteName;
		Vector2 _lookAt;
		
		int _flickType;
		float _dt;
		float _nextFlick;
		bool _flick;
		bool _closed;
		
		/// <summary>
		/// ID of the custom object whose rotation this eye follows.
		/// </summary>
		string _rotateWithID;

		public override void initWithGroup(FXSvgGroup group, SBChipmunkSpace chipmunk)
		{
			objectID = string.Copy(group.nodeID);
			SBObjectDefinition def = new SBObjectDefinition(group);
			
			tag = (int)group.floatAttributeValue("tag", 0);
			flickTag = (int)group.floatAttributeValue("flickTag", 0);
			_flickType = (int)group.floatAttributeValue("flickType", 0);
			
			_eyeSpriteName = string.Copy(def.spriteName);
			_eyeClosedSpriteName = string.Format("{0}_closed", _eyeSpriteName);
			_eyeBallSpriteName = string.Format("{0}_ball", _eyeSpriteName);
			
			_rotateWithID = group.attributeValue("rotate_with");
			
			CCSpriteAtlas atlas = SBShared.Shared().atlasForSprite(_eyeSpriteName);
			
			// A negative flickType creates no eye sprite, only the ball, and the socket center is
			// then the group position.
			if (_flickType >= 0)
			{
				ImageRect frame = SBShared.Map.rectForNamedSprite(_eyeSpriteName);
				
				_eyeSprite = FXSpriteHelper.spriteFromName(_eyeSpriteName, atlas, SETTINGS.NEXT_CUSTOM_OBJECTS_Z);
				_eyeSprite.anchorPoint = Vector2.Add(new Vector2(0.5f, 0.5f), new Vector2(def.rotationOffset.X / (frame.Width * SETTINGS.spriteScale), def.rotationOffset.Y / (frame.Height * SETTINGS.spriteScale)));
				_eyeSprite.position = Vector2.Add(def.position, def.rotationOffset);
				if (group.floatAttributeValue("flipX", 0) > 0)
					_eyeSprite.FlipU = true;
				
				if (def.shapes.Count > 0)
				{
					CPCircleShape c = (CPCircleShape)def.shapes[0];
					_eyeR = c.r;
					_eyeCenter = Vector2.Add(_eyeSprite.position, c.c);
				}
				else
					_eyeR = 20;
				
				ImageRect frameBall = SBShared.Map.rectForNamedSprite(_eyeBallSpriteName);
				// The socket radius is shrunk by half the ball width so the ball stays inside the
				// socket. For example, r=20 with a 10-wide ball at spriteScale 1 leaves 15.
				_eyeR -= frameBall.Width * 0.5f * SETTINGS.spriteScale;
				
				sprite = FXSpriteHelper.spriteFromName(_eyeBallSpriteName, frameBall, atlas, SETTINGS.NEXT_CUSTOM_OBJECTS_Z);
				setPosition(def.position);
			}
			else
			{
				_eyeSprite = null;
				
				if (def.shapes.Count > 0)
				{
					CPCircleShape c = (CPCircleShape)def.shapes[0];
					_eyeR = c.r;
				}
				else
					_eyeR = 20;
				
				ImageRect frameBall = SBShared.Map.rectForNamedSprite(_eyeBallSpriteName);
				_eyeR -= frameBall.Width * 0.5f * SETTINGS.spriteScale;
				
				sprite = FXSpriteHelper.spriteFromName(_eyeBallSpriteName, frameBall, atlas, SETTINGS.NEXT_CUSTOM_OBJECTS_Z);
				setPosition(def.position);
				_eyeCenter = def.position;
			}
			
			// Rotating around the eye's own center moves nothing, so this only applies the initial
			// angle.
			appendAngle(CCMath.DegreesToRadians(group.floatAttributeValue("rotation", 0)), _eyeCenter);
			
			_dt = 0;
			_flick = false;
			_radius = 0;
		}
		
		public override void objectsLoaded(List<SBSceneObject> objects)
		{
			_manager = container.eyeManager;
			// The first blink delay comes from the manager's table for flickTag.
			_nextFlick = _manager.getNextFlickTimeForTag(flickTag);
			
			if (_rotateWithID != null)
			{
				foreach (SBSceneObject o in objects)
				{
					SBCustomObject c = o as SBCustomObject;
					// Registers with the matching custom object, whose step then calls appendAngle
					// on this eye.
					if (c != null && string.Equals(o.objectID, _rotateWithID)) c.addRotateWithObject(this);
				}
			}
		}
		
		public void setPosition(Vector2 position)
		{
			pos = position;
			_body.p = pos;
			sprite.position = pos;
		}
		
		public override void appendAngle(float a, Vector2 rotationPos)
		{
			// Orbits the socket center around rotationPos by a, then moves the ball and eye sprite
			// by the same offset before spinning them.
			Vector2 movement = Vector2.Subtract(FXGeometry.fxRotatePoint(_eyeCenter, rotationPos, a), _eyeCenter);
			appendMovement(movement);
			
			_body.Angle = _body.a + a;
			sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
			if (_eyeSprite != null)
				_eyeSprite.rotation = CCMath.RadiansToDegrees(-_body.a);
		}
		
		public override void appendMovement(Vector2 movement)
		{
			_eyeCenter = Vector2.Add(_eyeCenter, movement);
			pos = Vector2.Add(pos, movement);
			_body.p = pos;
			sprite.position = pos;
			if (_eyeSprite != null)
				_eyeSprite.position = Vector2.Add(_eyeSprite.position, movement);
		}
		
		/// <summary>
		/// Clears the rotation only. Accumulated movement offsets are kept.
		/// </summary>
		public override void resetLinkedMovements()
		{
			_body.Angle = 0;
			if (_eyeSprite != null)
				_eyeSprite.rotation = 0;
		}
	
		public override void step(float dt, Fluid fluid)
		{
			flick(dt);
			_lookAt = _manager.getViewPointForTag(tag);
			
			// Keeps the target within x -20..520 and y 0..320 before easing.
			if (_lookAt.X < -20) _lookAt.X = -20;
			if (_lookAt.X > 520) _lookAt.X = 520;
			if (_lookAt.Y < 0) _lookAt.Y = 0;
			if (_lookAt.Y > 320) _lookAt.Y = 320;
			
			// A priority view point makes the ball follow five times faster (0.5 vs 0.1 per step).
			lookAt(_lookAt, (_manager.hasPriorityViewPoint ?  0.5f : 0.1f));
		}
		
		void flick(float dt)
		{
			_dt += dt;
			switch (_flickType)
			{
				// scaleY eye
			case SCALE_FLICK_TYPE:
				{
					// The squash blink runs in stages. Up to 0.1 s the eye sprite's scaleY closes
					// 80% per step toward half. After 0.1 s it shows the closed frame at full
					// scale. After 0.2 s it shows the open frame from scale 0 with the ball
					// visible again. Growth continues at 80% per step until 0.3 s ends the blink.
					if (_flick) 
					{
						if (_dt > 0.1)
						{
							if (!_closed)
							{
								_closed = true;
								_eyeSprite.scaleY = SETTINGS.spriteScale;
								_eyeSprite.TexCoords = SBShared.Map.rectForNamedSprite(_eyeClosedSpriteName);
							}
							if (_dt > 0.2)
							{
								// A full scale here can only come from the closed-frame stage, so
								// this branch runs once, on entering the reopen stage.
								if (_eyeSprite.scaleY == SETTINGS.spriteScale)
								{
									_eyeSprite.TexCoords = SBShared.Map.rectForNamedSprite(_eyeSpriteName);
									_eyeSprite.scaleY = 0;
									sprite.visible = true;
								}

								if (_dt > 0.3)
								{
									_flick = false;
									_eyeSprite.scaleY = SETTINGS.spriteScale;
								}
								else {
									_eyeSprite.scaleY += (SETTINGS.spriteScale - _eyeSprite.scaleY) * 0.8f;
								}
							}
						}
						else {
							_eyeSprite.scaleY -= (_eyeSprite.scaleY - SETTINGS.spriteScale * 0.5f) * 0.8f;
						}
					}
					
					// Starting a blink hides the ball and draws a fresh delay from the manager.
					if (_dt >= _nextFlick)
					{
						_flick = true;
						_closed = false;
						_dt = 0;
						_nextFlick = _manager.getNextFlickTimeForTag(flickTag);
						sprite.visible = false;
					}
				}
				break;
				
				// looking eye
			case CHANGE_SPRITE_FLICK_TYPE:
				{
					// Shows the closed frame with the ball hidden, then restores both after 0.2 s.
					if (_flick)
					{
						if (_dt > 0.2)
						{
							sprite.visible = true;
							_eyeSprite.TexCoords = SBShared.Map.rectForNamedSprite(_eyeSpriteName);
						}
					}
					if (_dt >= _nextFlick)
					{
						_flick = true;
						_closed = false;
						_dt = 0;
						_nextFlick = _manager.getNextFlickTimeForTag(flickTag);
						sprite.visible = false;
						_eyeSprite.TexCoords = SBShared.Map.rectForNamedSprite(_eyeClosedSpriteName);
					}
				}
				break;
				
				// animC eye
			case HIDE_SPRITE_FLICK_TYPE:
				{
					// Hides the eye and ball sprites, then shows both again after 0.2 s.
					if (_flick)
					{
						if (_dt > 0.2)
						{
							sprite.visible = true;
							_eyeSprite.visible = true;
						}
					}
					if (_dt >= _nextFlick)
					{
						_flick = true;
						_closed = false;
						_dt = 0;
						_nextFlick = _manager.getNextFlickTimeForTag(flickTag);
						sprite.visible = false;
						_eyeSprite.visible = false;
					}
				}
				break;
				
				// no animation, the eye only tracks
			case NO_FLICK_TYPE:
				break;
			}
		}
		
		void lookAt(Vector2 lookAt, float speed)
		{
			// dir is the ball's offset from the socket center. (0,0) is replaced by (1,1) so its
			// angle is defined.
			Vector2 dir = Vector2.Subtract(pos, _eyeCenter);
			Vector2 lookDir = Vector2.Subtract(lookAt, _eyeCenter);
			
			if (dir.X == 0 && dir.Y == 0)
				dir = new Vector2(1, 1);
			float da = (float)CCMath.ccpToAngle(dir);
			
			// The angle moves a fraction speed of the signed gap toward the target direction.
			float dA = CCMath.ccpAngleSigned(dir, lookDir);
			da += dA * speed;
			
			// The radius fraction eases toward the target distance divided by 100, capped at 1.
			// For example, a target 50 away with speed 0.1 from r=0 gives r=0.05.
			float r = dir.Length() / _eyeR;
			float rTarget = lookDir.Length() / 100;
			if (rTarget > 1) rTarget = 1;
			float dR = rTarget - r;
			r += dR * speed;
			if (r > 1) r = 1;
			
			Vector2 nP = Vector2.Multiply(CCMath.ccpForAngle(da), r * _eyeR);
			setPosition(Vector2.Add(_eyeCenter, nP));
		}
	}
}
