/*
 * Drives a scripted level object that spins, slides and can be linked to other objects.
 * initWithGroup reads its settings from the SVG group, and objectsLoaded resolves link IDs into
 * object references. step then advances rotation (goal angle, angle limits with a
 * reverse-after-delay) and movement (path or constant speed). Every move goes through setPosition,
 * which clamps to bounds and passes each displacement to linked objects. Looping sounds are
 * tracked by instance handles, where 0 means none playing; the play helpers start a loop only when
 * the handle is 0, and the stop helpers always zero it.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using System.Globalization;

namespace lanritor
{
	public class SBCustomObject: SBSceneObject
	{
		/// <summary>
		/// Sentinel for "no goal angle pending". It is far outside any real radian angle, so step
		/// and onResume compare against it instead of using a flag.
		/// </summary>
		private const float NIL_GOAL_ANGLE = 100000;
		
		/// <summary>
		/// Objects rotated each step by the same angle delta as this body, around this body's
		/// position. They are filled from link_rotation_to and from SBEye.objectsLoaded via
		/// addRotateWithObject.
		/// </summary>
		private List<SBSceneObject> _rotateWithObjects = new List<SBSceneObject>();
		private float _rotationSpeed;
		private Vector2 _movementSpeed;
		private Vector2 _initialPos;
		private float _minY, _minX, _maxY, _maxX;
		private float _minA, _maxA;
		private float _initialAngle;
		private byte _initialOpacity;
		private bool _statefull;
		private float _goalRotationSpeed;
        private float _goalAngle;
		
		/// <summary>
		/// _delay is how long rotation pauses at an angle limit before reversing. _dt accumulates
		/// the time spent paused.
		/// </summary>
		private float _delay;
		private float _dt;
		
		/// <summary>
		/// Rotation speed saved when a limit is hit, so it can be negated on resume.
		/// </summary>
		private float _rotationSpeedBeforeDelay;
		/// <summary>
		/// Degrees of rotation given to a non-eye, non-button movement link per unit of distance
		/// moved.
		/// </summary>
		private float _linkedMovementK;
		
		private FXSvgPathMovement _movement;
		
		private string _linkMovementTo;
		private string _linkRotationTo;
		private string _linkMovementTo2;
		private SBSceneObject _linkMovementToObj;
		private SBSceneObject _linkMovementToObj2;
		
		/// <summary>
		/// Instance handles returned by SBSounds.play. A value of 0 means that loop is not playing.
		/// </summary>
		private int _moveSound;
		private int _linkedMoveSound;
		private int _rotationSound;
		private int _rotateToAngleSound;
		
		private sbSoundTypes _moveSoundType;
		private sbSoundTypes _linkedMoveSoundType;
		private sbSoundTypes _rotationSoundType;
		private sbSoundTypes _rotateToAngleSoundType;
		
		private FXFlickerEffect _disapearEffect = new FXFlickerEffect();

		/// <summary>
		/// An image child's path selects a shared definition for the body shapes. Otherwise the
		/// group's own definition is used.
		/// </summary>
		public override void initWithGroup(FXSvgGroup group, SBChipmunkSpace chipmunk, SBLevelData levelData)
		{
			type = sbSceneObjectType.SB_SCENE_CUSTOM;
			objectID = string.Copy(group.nodeID);
			SBObjectDefinition imageDef = null;
			foreach (FXSvgNode node in group.children)
			{
				FXSvgImage image = node as FXSvgImage;
				if (image != null)
					imageDef = SBShared.Shared().definitions.forName(image.path);
			}
			
			SBObjectDefinition def = new SBObjectDefinition(group);
			if (imageDef == null)
				imageDef = def;
			
			createBodyAndShapes(imageDef, chipmunk);
			
			// A positive-sized active rect flags the body and registers the rect with the level as
			// a permanent active collision area.
			CGRect act = def.activeShapeRect;
			
			if (act.width > 0 && act.height > 0)
			{
				_body.userFlag = 2;
				
				levelData.AddPermanentActiveCollision(act);
			}

			CCSpriteAtlas atlas = SBShared.Shared().atlasForSprite(def.spriteName);
			ImageRect frame = SBShared.Map.rectForNamedSprite(def.spriteName);
			
			sprite = FXSpriteHelper.spriteFromName(def.spriteName, atlas, SETTINGS.NEXT_CUSTOM_OBJECTS_Z);
			float w = frame.Width * SETTINGS.spriteScale;
			float h = frame.Height * SETTINGS.spriteScale;
			// Shifts the anchor by rotationOffset so the sprite pivots around that point. For
			// example, w=100 and offset X=10 gives anchor X (50+10)/100 = 0.6.
			sprite.anchorPoint = new Vector2((w*0.5f + imageDef.rotationOffset.X) / w, (h*0.5f + imageDef.rotationOffset.Y)/ h);
			// opacity_v is a 0..1 fraction scaled to a byte. For example, 0.5 gives 127. The value
			// is kept for restoring in actionStop.
			sprite.opacity = _initialOpacity = (byte)(255 * group.floatAttributeValue("opacity_v", 1));

			_initialPos = Vector2.Add(def.position, imageDef.rotationOffset);
			// The bounds must be assigned before the setPosition call below, because setPosition
			// clamps against them. The angle limits default to int.MinValue/MaxValue degrees,
			// which leaves rotation effectively unlimited.
			_minY = group.floatAttributeValue("minY", -100);
			_minX = group.floatAttributeValue("minX", -100);
			_maxY = group.floatAttributeValue("maxY", 1000);
			_maxX = group.floatAttributeValue("maxX", 1000);
			_minA = CCMath.DegreesToRadians(group.floatAttributeValue("minA", int.MinValue));
			_maxA = CCMath.DegreesToRadians(group.floatAttributeValue("maxA", int.MaxValue));
			_delay = group.floatAttributeValue("delay", 0);

			// The links are still null here because objectsLoaded has not run yet, so this initial
			// placement moves no linked object.
			setPosition(_initialPos);
			_rotationSpeed = CCMath.DegreesToRadians(group.floatAttributeValue("rotationSpeed", 0));
			_initialAngle = CCMath.DegreesToRadians(group.floatAttributeValue("rotation", 0));
			setAngle(_initialAngle);
			_goalAngle = NIL_GOAL_ANGLE;
			// Goal-mode speed is stored unsigned. rotateAction applies the sign from the requested
			// direction.
			_goalRotationSpeed = Math.Abs(CCMath.DegreesToRadians(group.floatAttributeValue("goalRotationSpeed", 30)));
			_statefull = group.floatAttributeValue("statefull", 0) > 0;
			
			if (def.movement != null)
			{
				_movement = new FXSvgPathMovement(def.movement);
			}
			
			_radius = 0;
			_dt = 0;
			
			_linkMovementTo = group.attributeValue("link_movement_to");
			_linkMovementTo2 = group.attributeValue("link_movement_to2");
			_linkRotationTo = group.attributeValue("link_rotation_to");
			
			_linkedMovementK = group.floatAttributeValue("link_movement_to_k", 1);
            _moveSoundType = sbSoundTypes.SOUND_MOVING;
            _linkedMoveSoundType = sbSoundTypes.SOUND_LINKED_ROTATION;
            _rotationSoundType = sbSoundTypes.SOUND_WHEEL;
            _rotateToAngleSoundType = sbSoundTypes.SOUND_ROTATION;
			
			if (group.hasAttribute("wheel_sound", "clock"))
			{
				_rotationSoundType = sbSoundTypes.SOUND_CLOCK_WHEEL;
			}
            else if (group.hasAttribute("wheel_sound", "gear"))
            {
                _rotationSoundType = sbSoundTypes.SOUND_GEAR_WHEEL;
            }
		}
		
		public void addRotateWithObject(SBSceneObject obj)
		{
			_rotateWithObjects.Add(obj);
		}
		
		public override void objectsLoaded(List<SBSceneObject> objects)
		{
			// IDs are matched against every loaded object. A rotation link is added to
			// _rotateWithObjects rather than stored as a field.
			if (_linkMovementTo != null || _linkRotationTo != null || _linkMovementTo2 != null)
			{
				foreach (SBSceneObject o in objects)
				{
					if (string.Equals(o.objectID, _linkMovementTo))
						_linkMovementToObj = o;
                    if (string.Equals(o.objectID, _linkMovementTo2))
                        _linkMovementToObj2 = o;
					if (string.Equals(o.objectID, _linkRotationTo))
						addRotateWithObject(o);
				}
			}
		}
		
		/// <summary>
		/// External move requests are ignored. Position changes come from this object's own
		/// initWithGroup, step and actionStop.
		/// </summary>
		public override void moveTo(Vector2 p, bool force)
		{
			return;
		}
		
		/// <summary>
		/// Only statefull objects reset. Rotation speed goes to 0 rather than back to its initial
		/// value, linked objects are told to reset, and all loops stop.
		/// </summary>
		public override void actionStop()
		{
			if (_statefull)
			{
				setPosition(_initialPos);
				setAngle(_initialAngle);
                _goalAngle = NIL_GOAL_ANGLE;
				_rotationSpeed = 0;
				_movementSpeed = Vector2.Zero;
				sprite.opacity = _initialOpacity;
				_disapearEffect.active = false;
				_body.onScene = true;
				if (_linkMovementToObj != null)
					_linkMovementToObj.resetLinkedMovements();
                if (_linkMovementToObj2 != null)
                    _linkMovementToObj2.resetLinkedMovements();
				foreach (SBSceneObject o in _rotateWithObjects)
					o.resetLinkedMovements();
				
				stopMoveSound();
				stopRotationSound();
				stopRotateToAngleSound();
			}
		}
		
		public override void onEnter()
		{
			if (_rotationSpeed != 0)
				playRotationSound();
		}
		
		public override void onPause()
		{
			stopMoveSound();
			stopRotationSound();
			stopRotateToAngleSound();
		}
		
		/// <summary>
		/// Picks which loop to restart: the rotate-to-angle sound while a goal is pending,
		/// otherwise the plain wheel sound.
		/// </summary>
		public override void onResume()
		{
			if (_rotationSpeed != 0)
			{
				if (_goalAngle != NIL_GOAL_ANGLE)
					playRotateToAngleSound();
				else
					playRotationSound();
			}
			if (_movementSpeed.Length() > 0)
				playMoveSound();
		}
		
		public override void onExit()
		{
			stopMoveSound();
			stopRotationSound();
			stopRotateToAngleSound();
		}
		
		public override void step(float dt, Fluid fluid)
		{
            // The angle delta is pushed to the rotate-with objects first, using this body's
            // position as the pivot.
            float baseRotation = dt * _rotationSpeed;
			if (baseRotation != 0)
			{
				foreach (SBSceneObject o in _rotateWithObjects)
				{
					o.appendAngle(baseRotation, _body.p);
				}
			}
			
			float rotation = _body.a + baseRotation;
			
			if (_goalAngle != NIL_GOAL_ANGLE)
			{
				// Within 0.05 rad the angle snaps to the goal and the goal rotation ends.
				if (Math.Abs(rotation - _goalAngle) < 0.05)
				{
					rotation = _goalAngle;
                    _goalAngle = NIL_GOAL_ANGLE;
					_rotationSpeed = 0;
					stopRotateToAngleSound();
				}
			}
			
			// On crossing a limit, the speed is saved and zeroed. While waiting, the angle stays
			// at its overshoot value. After _delay it is clamped to the limit and spin resumes
			// reversed. For example, at 1 rad/s with maxA π/2 and delay 0.5, the object pauses 0.5
			// s, then turns at -1 rad/s from π/2.
			if (rotation < _minA || rotation > _maxA)
			{
				if (_rotationSpeed != 0)
				{
					_rotationSpeedBeforeDelay = _rotationSpeed;
					_rotationSpeed = 0;
					stopRotationSound();
				}
				_dt += dt;
				if (_dt >= _delay)
				{
					_rotationSpeed = -_rotationSpeedBeforeDelay;
					rotation = rotation < _minA ? _minA : _maxA;
					_dt = 0;
					playRotationSound();
				}
			}
			
			setAngle(rotation);
			
			if (_movement != null)
			{
				// Only the path's per-step displacement is applied, so the path is relative to the
				// object's current position.
				Vector2 prev = _movement.pos;
				_movement.Update(dt);
				Vector2 diff = Vector2.Subtract(_movement.pos, prev);
				setPosition(Vector2.Add(pos, diff));
			}
			else
				setPosition(Vector2.Add(pos, Vector2.Multiply(_movementSpeed, dt)));

			if (_disapearEffect.active)
				sprite.opacity = (byte)_disapearEffect.step(dt);
		}
		
		private void setPosition(Vector2 p)
		{
			// Each axis is clamped separately, and any clamp stops the move loop.
			if (p.Y < _minY)
			{
				p.Y = _minY;
				stopMoveSound();
			}
			if (p.X < _minX)
			{
				p.X = _minX;
				stopMoveSound();
			}
			if (p.Y > _maxY)
			{
				p.Y = _maxY;
				stopMoveSound();
			}
			if (p.X > _maxX)
			{
				p.X = _maxX;
				stopMoveSound();
			}

            //pass movement of custom object to linked box and wheel
			Vector2 movement = Vector2.Subtract(p, pos);
            float l = movement.Length();
			// Displacements of 0.1 or less are not passed on to linked objects.
			if (l > 0.1)
			{
                if(_linkMovementToObj != null){
                    SBEye e = _linkMovementToObj as SBEye;
                    SBButton b = _linkMovementToObj as SBButton;
                    if (e != null || b != null)
                    {
                        _linkMovementToObj.appendMovement(movement);
                    }
                    else
                    {
                        // Non-eye, non-button links are rotated by the distance travelled in
                        // degrees, scaled by K. Leftward motion gives a positive angle. For
                        // example, moving 3 units right with K=2 rotates the link by -6°.
                        float angle = l * (movement.X < 0 ? 1 : -1);
                        angle *= _linkedMovementK;
                        _linkMovementToObj.appendAngle(CCMath.DegreesToRadians(angle), Vector2.Zero);
                    }
                }
                // The second link only forwards movement to eyes; other types are left unchanged.
                if (_linkMovementToObj2 != null)
                {
					SBEye e = _linkMovementToObj2 as SBEye;

					if (e != null)
                    	_linkMovementToObj2.appendMovement(Vector2.Subtract(p, pos));
                }
			}
			
			pos = p;
			_body.p = pos;
			sprite.position = pos;
		}
		
		private void setAngle(float a)
		{
			_body.Angle = a;
			// The sprite's rotation is the body angle negated and converted to degrees.
			sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
		}
		
		/// <summary>
		/// rotationPos is ignored, so this object only spins in place.
		/// </summary>
		public override void appendAngle(float a, Vector2 rotationPos)
		{
			_body.Angle = _body.a + a;
			sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
		}
		
		/// <summary>
		/// The argument is in degrees, parsed with the invariant culture. A new request while a
		/// goal is pending adds to that goal, so "90" twice from 0 gives π. The speed sign follows
		/// the latest request.
		/// </summary>
		public void rotateAction(string arg)
		{
			float angle = CCMath.DegreesToRadians( float.Parse(arg, CultureInfo.InvariantCulture));
			if (_goalAngle != NIL_GOAL_ANGLE)
			{
				_goalAngle += angle;
			}
			else
			{
				_goalAngle = _body.a + angle;
			}
			_rotationSpeed = (angle > 0 ? _goalRotationSpeed : -_goalRotationSpeed);
            playRotateToAngleSound();
		}
		
		public void setRotationSpeed(string arg)
		{
			_rotationSpeed = CCMath.DegreesToRadians( float.Parse(arg, CultureInfo.InvariantCulture));
			if (_rotationSpeed != 0)
				playRotationSound();
			else
				stopRotationSound();
		}
		
		/// <summary>
		/// Expects "x,y" in the invariant culture. A string without a comma makes spl[1] throw.
		/// </summary>
		public void setMovementSpeed(string arg)
		{
			string[] spl = arg.Split(new char[]{','});
			_movementSpeed = new Vector2 (float.Parse(spl[0], CultureInfo.InvariantCulture), float.Parse(spl[1], CultureInfo.InvariantCulture));
			if (_movementSpeed.Length() > 0)
				playMoveSound();
			else
				stopMoveSound();
		}
		
		public void setMovementVelocity(string arg)
		{
			return;
		}
		
		private void playMoveSound()
		{
			// When linked to a non-eye object, the linked-rotation loop plays instead of the plain
			// moving sound.
			if (_linkMovementToObj != null && (_linkMovementToObj as SBEye) == null )
			{
				if (_linkedMoveSound == 0)
					_linkedMoveSound = SBSounds.play(_linkedMoveSoundType, SBSounds.SOUNDS_GAIN, true);
			}
			else
			{
			if (_moveSound == 0)
					_moveSound = SBSounds.play(_moveSoundType, SBSounds.SOUNDS_GAIN, true);
			}
		}
		
        private void playRotateToAngleSound()
		{
            if (_rotateToAngleSound == 0)
                _rotateToAngleSound = SBSounds.play(_rotateToAngleSoundType, SBSounds.SOUNDS_GAIN, true);
		}

        private void playRotationSound()
		{
            if (_rotationSound == 0)
			{
				_rotationSound = SBSounds.play(_rotationSoundType, SBSounds.SOUNDS_GAIN, true);
			}
		}
		
		private void stopMoveSound()
		{
			if (_linkedMoveSound > 0)
				SBSounds.stopByInstanceID(_linkedMoveSoundType, _linkedMoveSound);
            if (_moveSound > 0)
                SBSounds.stopByInstanceID(_moveSoundType, _moveSound);
			_linkedMoveSound = 0;
            _moveSound = 0;
		}
		
		private void stopRotateToAngleSound()
		{
            if (_rotateToAngleSound > 0)
                SBSounds.stopByInstanceID(_rotateToAngleSoundType, _rotateToAngleSound);
            _rotateToAngleSound = 0;
		}
		private void stopRotationSound()
		{
			if (_rotationSound > 0)
				SBSounds.stopByInstanceID(_rotationSoundType, _rotationSound);
			_rotationSound = 0;
		}
		
		/// <summary>
		/// Starts a flicker fade of opacity from 255 to 0, and takes the body off the scene until
		/// actionStop restores it.
		/// </summary>
		public void disappear()
		{
			sprite.opacity = (byte)_disapearEffect.init(255, 0, 500, 1);
			_body.onScene = false;
		}
	}
}
