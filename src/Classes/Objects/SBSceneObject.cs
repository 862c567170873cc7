/*
 * Base class for the scene objects. It owns a sprite and a CPBody, keeps pos and the body position
 * in step through moveTo, and offers virtual hooks for setup, touch, editing, simulation steps and
 * scene lifecycle that subclasses override. Initialisation picks a Z, creates the sprite from an
 * object definition, then builds the body and shapes. Selection stores a touch offset that later
 * moveTo calls add to each target.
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
    public class SBSceneObject : ISBSceneObjectEditorTarget
    {
		public sbSceneObjectType type = sbSceneObjectType.SB_SCENE_OBJECTS_NUM;
		public string objectID;
		public SBSceneObjects container;
		
		public bool selected;
		public bool onScene;
		public bool editable;
		public bool tapable;
		
		protected bool _selectedWhenTouchStarted;
		public Vector2 pos;
		public Vector2 prevPos;
		public float _radius;
		protected Vector2 _touchOffset;
		/// <summary>
		/// Created up front so that subclasses which never call createBodyAndShapes still have a
		/// body. createBodyAndShapes replaces it.
		/// </summary>
		protected CPBody _body = new CPBody();
		protected int _initialZ = SETTINGS.INVENTORY_Z_INITIAL;
		
		public CCSprite sprite;

		public int lastSeletedStamp = 0;

		protected DateTime _lastTapTime;
		
		protected const float DOUBLE_TAP_INTERVAL = 1.0f;
		
        public virtual void initWithImage(FXSvgImage img, SBChipmunkSpace chipmunk)
        {

        }
		
		public virtual void initWithImage(FXSvgImage img,SBObjectDefinition def, SBChipmunkSpace chipmunk)
		{
			createSprite(img,def);
			createBodyAndShapes(def,chipmunk);
		}
		
		public virtual void initWithImage(FXSvgImage img,SBObjectDefinition def, SBChipmunkSpace chipmunk, int z)
		{
			// Must be set before createSprite, which reads _initialZ.
			_initialZ = z;
			createSprite(img,def);
			createBodyAndShapes(def,chipmunk);
		}
		
		public virtual void initWithGroup(FXSvgGroup group, SBChipmunkSpace chipmunk)
		{
			
		}
		
		public virtual void initWithGroup(FXSvgGroup group, SBChipmunkSpace chipmunk,SBLevelData data)
		{
			
		}
		
        public virtual void initWithPath(FXSvgPath path, SBChipmunkSpace chipmunk)
        {

        }

        public virtual void objectsLoaded(List<SBSceneObject> objects)
        {

        }

		protected void createSprite(FXSvgImage img,SBObjectDefinition def)
		{
			sprite = FXSpriteHelper.spriteFromName(def.spriteName, SBShared.Shared().atlas, _initialZ);
			// Only the sprite is placed at the image's rect centre. pos and the body keep their
			// values until moveTo.
			sprite.position = img.rect.Center;
		}
		
		protected void createBodyAndShapes(SBObjectDefinition def, SBChipmunkSpace space)
		{
			_body = new CPBody();
			def.addShapesToBody(_body,space.space);
		}
		
		public virtual void addToSceneAt(Vector2 position)
		{
			addToSceneAt(position, false);
		}

        public virtual void addToSceneAt(Vector2 position, bool force)
		{
			onScene = true;
			_body.onScene = true;
			moveTo(position, force);
		}

        public virtual void removeFromScene()
		{
			onScene = false;
			_body.onScene = false;
			// force skips clamping so the object lands far off-screen, although the touch offset
			// is still added.
			moveTo(new Vector2(10000f, 10000f), true);
			if (_body != null)
				_body.Angle = 0f;
			if (sprite != null)
				sprite.rotation = 0f;
		}
		
        public virtual void onSelect(Vector2 touchPos)
		{
			// Offset from the touch to the object. pos (100,50) touched at (90,40) gives (10,10),
			// so moveTo((200,200)) puts the object at (210,210).
			_touchOffset = Vector2.Subtract(pos,touchPos);
		}

        public virtual void onStartTouch(Vector2 position)
		{
			_selectedWhenTouchStarted = (container.selectedObject == this);
		}

        public virtual void onStopTouch(Vector2 position)
		{
			
		}

        public virtual void rotate(float da)
        {
			
		}

		public virtual float rotation()
		{
			return _body.a;
		}

		public virtual bool rotateable
		{
			get
			{
				return true;
			}
		}
				
		public void onEditStart()
		{
			
		}
		
		public void onEditEnd()
		{
			
		}

		public virtual float rotationSpeed
		{
			get
			{
				return 0f;
			}
		}
		
		public virtual bool objectContainsPoint(Vector2 p)
		{
			// Circle hit-test around pos. Objects that set _radius to 0 give this circle no area.
			return FXGeometry.PointInCircle(p,pos,_radius);
		}
		
        public virtual void onTap(Vector2 p, bool withDrag)
		{
		}
		
		public void onDoubleTap(Vector2 p)
		{
			// Removes the container's selected object, not necessarily this one, and only while
			// this object is on scene and editable.
			if(onScene && editable)
				container.removeSelectedFromScene();
		}
		
        public virtual void runTimeTap(Vector2 p)
		{
			
		}
		
		public virtual void onTop()
		{
			
		}
				
        public virtual void moveTo(Vector2 p, bool force)
		{
			Vector2 actualPos = Vector2.Add(p,_touchOffset);
			if(!force)
			{
				// Unforced moves are clamped to 0..coordinateScreenSize on each axis; for example,
				// an X of −5 becomes 0.
				if(actualPos.X < 0) actualPos.X = 0;
				if(actualPos.Y < 0) actualPos.Y = 0;
				if(actualPos.X > SETTINGS.coordinateScreenSize.X) actualPos.X = SETTINGS.coordinateScreenSize.X;
				if(actualPos.Y > SETTINGS.coordinateScreenSize.Y) actualPos.Y = SETTINGS.coordinateScreenSize.Y;
			}
			prevPos = pos;
			pos = actualPos;
			_body.p = pos;
			if (sprite != null)
				sprite.position = pos;
		}

		/// <summary>
		/// Explicit interface member, so the editor interface reads the same pos field.
		/// </summary>
		Vector2 ISBSceneObjectEditorTarget.pos
		{ 
			get
			{
				return pos;
			}
		}
					
        /// <summary>
        /// This and the hooks below default to nothing; subclasses such as SBButton and SBWeather
        /// override the ones they need.
        /// </summary>
        public virtual void step(float dt, Fluid fluid)
		{
		}
		
        public virtual void actionStart()
		{
			
		}
		
        public virtual void actionStop()
		{
			
		}
		
        public virtual void debugDraw()
		{
			
		}
				
		public virtual void appendAngle(float a, Vector2 rotationPos)
		{
		}

		public virtual void appendMovement(Vector2 movement)
		{
		}
		
		public virtual void resetLinkedMovements()
		{
		}

		public virtual void onExit()
		{
		}
		
		public virtual void onEnter()
		{
		}
		
		public virtual void onPause()
		{}

		public virtual void onResume()
		{}
		
		public virtual void onSoundOff(bool soundOff)
		{}
    }
}
