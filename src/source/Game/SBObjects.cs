/*
 * Scene object types for the physics playfield, each overriding how it rotates, moves or steps.
 * Rotation keeps the Chipmunk body and the sprite together by setting sprite rotation to the
 * negated body angle in degrees. SBFan mirrors its wind segment into a shared SBLinearForce that
 * is drawn as moving particles. SBMagnet carries a flickering animated field sprite that follows
 * its rotation and position, and SBWindElement forwards moves and turns to a shared static force
 * built from its definition's stored path.
 */
using System;
using Sce.PlayStation.Core;

namespace lanritor
{
	public class SBRotatingObject : SBSceneObject
	{
		public int   rotationDirection;    //readwrite
		protected float _rotationSpeed ;

		/// <summary>
		/// Advances the body angle by dt * rotationDirection * _rotationSpeed on every step; e.g.
		/// SBCross turns by −π/4 rad per unit of dt.
		/// </summary>
		public override void step(float dt, Fluid fluid)
		{
			_body.Angle = _body.a + dt * rotationDirection * _rotationSpeed;
			sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
			_body.userFlag = 1;
		}
		
		public override void rotate(float da)
		{
			// A manual turn sets the spin direction opposite to da: a positive da sets −1, and
			// zero or negative sets 1.
			rotationDirection = da > 0 ? -1 : 1;
			_body.Angle = _body.a + da;
			sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
		}
		
		public override float rotationSpeed
		{
			get
			{
				// Signed speed: direction times magnitude.
				return rotationDirection * _rotationSpeed;
			}
		}
	}

	public class SBLine : SBSceneObject
	{
		
		public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
		{
			base.initWithImage(img, def, chipmunk);
			type = sbSceneObjectType.SB_SCENE_LINE;
			_radius = img.rect.width*0.5f;
		}
		
		public override void rotate(float da)
		{
			_body.Angle = _body.a + da;
			sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
		}
	}

	public class SBCross : SBRotatingObject
	{
		public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
		{
			base.initWithImage(img, def, chipmunk);
			type = sbSceneObjectType.SB_SCENE_CROSS;
			_rotationSpeed = -CCMath.M_PI_4;
			rotationDirection = 1;
			_radius =  img.rect.width*0.5f;
		}
	}

	public class SBFan : SBSceneObject
	{
		FXAnimationEffect _anim = new FXAnimationEffect();

		CPSegmentShape _windShape;
		SBLinearForce _drawingForce;
		float _speed;
		
		public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
		{
			createSprite(img, def);
			// The wind-typed shape must be a segment: its ends ta and tb and its radius r define
			// the air stream.
			_windShape   = (CPSegmentShape) def.addShapesToBodyAndReturnOfType(sbCollisionTypes.SB_WIND_COLLISION, _body, chipmunk.space);
			// Stream speed is ten times the segment's friction; e.g. u 1 gives 10.
			_speed = this._windShape.u * 10;
			// The drawn stream extends 0.85 r past both ends of the segment, is 0.8 r wide, and
			// uses density 1/300.
			Vector2 shift = Vector2.Multiply (Vector2.Normalize(Vector2.Subtract(_windShape.tb, _windShape.ta)), _windShape.r * 0.85f);
			_drawingForce = SBShared.Shared().linearForces.addForce(Vector2.Subtract(_windShape.ta, shift), Vector2.Add(_windShape.tb, shift),
			                                                          _windShape.r * 0.8f, _speed, (1.0 / 300.0));
			type = sbSceneObjectType.SB_SCENE_FAN;
			_radius = img.rect.height*0.5f;
			_anim.init(7,0.035714287f);
			// Every fan starts turned by 45°, and going through rotate also places the drawn
			// stream.
			rotate(CCMath.DegreesToRadians(45));
		}
		
		public override void step(float dt, Fluid fluid)
		{
			// Keeps the particle stream on the same layer as the fan sprite.
			_drawingForce.z = sprite.z;
			int animFrame = _anim.step(dt);
			if (animFrame >= 0)
			{
				// Frame 0 uses "fan" and the others "fan_N"; a negative frame leaves the texture
				// unchanged.
				string spriteName = animFrame > 0 ? string.Format("fan_{0}", animFrame) : "fan";
				sprite.TexCoords = SBShared.Map.rectForNamedSprite (spriteName);
			}
			base.step(dt, fluid);
		}
		
		public override void addToSceneAt(Vector2 position)
		{
			base.addToSceneAt(position);
			_drawingForce.active = true;
			// Refreshes the segment's world ends from the body after base placement and before the
			// stream is rebuilt.
			_windShape.cacheBB(_body.p, _body.rot);
			this.updateLinearForce ();
		}

		public override void removeFromScene()
		{
			base.removeFromScene ();
			_drawingForce.active = false;
		}
		
		public override void moveTo(Vector2 p, bool force)
		{
			base.moveTo(p, force);
			updateLinearForce();
		}
		
		public override void rotate(float da)
		{
			_body.Angle = _body.a + da;
			sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
			updateLinearForce();
		}
		
		/// <summary>
		/// Recomputes the stream from the current body pose; it runs after every move, turn and
		/// scene entry.
		/// </summary>
		public void updateLinearForce()
		{
			_windShape.cacheBB(_body.p, _body.rot);
			Vector2 shift = Vector2.Multiply (Vector2.Normalize(Vector2.Subtract(_windShape.tb, _windShape.ta)), _windShape.r * 0.85f);
			SBShared.Shared().linearForces.updateForce(_drawingForce, Vector2.Subtract(_windShape.ta, shift), Vector2.Add(_windShape.tb, shift), _speed);
		}
	}

	public class SBMagnet : SBSceneObject
	{
		CCSprite _fieldSprite;
		Vector2 _fieldSpriteOffset;
		FXInfinityFlickerEffect _flick = new FXInfinityFlickerEffect();
		FXAnimationEffect _anim = new FXAnimationEffect();
		
		public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
		{
			createSprite(img, def);
			type = sbSceneObjectType.SB_SCENE_MAGNET;
			_radius = img.rect.height*0.5f;
			def.addShapesToBody(_body, chipmunk.space);
			
			_fieldSprite = FXSpriteHelper.spriteFromName ("magnet_field3_0", SBShared.Shared().atlas, this.sprite.z);
			_fieldSprite.anchorPoint = new Vector2(0.5f, 1);
			_flick.init(150, 200, 100);
			_fieldSprite.visible = true;
			_anim.init(4 ,0.1f);
		}
		
		
		public override void rotate(float da)
		{
			_body.Angle = _body.a + da;
			sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
			// The field sprite is turned about the magnet by the same angle and its new offset is
			// recorded, so moveTo keeps it in place.
			_fieldSprite.position = FXGeometry.fxRotatePoint(_fieldSprite.position, this.pos, da);
			_fieldSprite.rotation = sprite.rotation;
			_fieldSpriteOffset = Vector2.Subtract(_fieldSprite.position, sprite.position);
		}
		
		public override void step(float dt, Fluid fluid)
		{
			if(_fieldSprite.visible) _fieldSprite.opacity = (byte)_flick.step(dt);
			int animFrame = _anim.step(dt);
			if (animFrame >= 0)
			{
				string spriteName = string.Format ("magnet_field3_{0}", animFrame);
				_fieldSprite.TexCoords = SBShared.Map.rectForNamedSprite (spriteName);
			}
		}
		
		public override void onTop()
		{
			base.onTop();
			// Re-adding the field sprite at the magnet's z keeps it layered with the magnet.
			SBShared.Shared().atlas.RemoveChild(this._fieldSprite, false); SBShared.Shared().atlas.AddChild(this._fieldSprite, sprite.z);
		}
		
		public override void moveTo(Vector2 p, bool force)
		{
			base.moveTo(p, force);
			_fieldSprite.position = Vector2.Add(this.pos, _fieldSpriteOffset);
		}
		
		public override void removeFromScene()
		{
			base.removeFromScene ();
			// Resets the field to its unrotated offset of (7, −30) from the magnet for the next
			// placement.
			_fieldSpriteOffset = new Vector2(7, -30);
			_fieldSprite.rotation = 0;
		}
	}

	public class SBWindElement : SBSceneObject
	{
		SBStaticForce _force;
		
		/// <summary>
		/// The sprite is empty; the effect is the static force built from def.path (the store=1
		/// path), turned by π at creation. The radius is half that path's width plus 10.
		/// </summary>
		public void initWithDef(SBObjectDefinition def, SBChipmunkSpace chipmunk, sbSceneObjectType t)
		{
			sprite   = new CCSprite();
			type = t;
			_force = SBShared.Shared().forces.addForceFromNode(def.path, chipmunk);
			_force.rotate(CCMath.M_PI);

			_radius  = def.path.bb.width*0.5f + 10.0f;
		}

		public override void moveTo(Vector2 p, bool force)
		{
			base.moveTo(p, force);
			this._force.setPosition(this.pos);
		}

		public override void rotate(float da)
		{
			base.rotate (da);
			this._force.rotate(da);
		}
		
		public override void onTop()
		{
			_force.onTop(sprite.z);
		}

		public override void addToSceneAt(Vector2 pos, bool force)
		{
			base.addToSceneAt(pos, force);
			// Marks the force's body as in play; removeFromScene clears the mark.
			_force._body.onScene = true; 
		}

		public override void removeFromScene()
		{
			base.removeFromScene();
			this._force._body.onScene = false; 
		}

		/// <summary>
		/// Reports the force's direction instead of the body angle.
		/// </summary>
		public override float rotation()
		{
			return _force.direction;	
		}

		public override float rotationSpeed
		{
			get
			{
				return _force.direction * CCMath.M_PI_4;
			}
		}
	}

	public class SBCircleWind0 : SBWindElement
	{
		public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
		{
			// The image is ignored, and everything comes from the definition.
			initWithDef(def, chipmunk, sbSceneObjectType.SB_SCENE_CIRCLE_WIND_0);
		}
	}
}
