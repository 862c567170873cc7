/*
 * Draws and drives the selection ring shown around the object being edited. attachTo binds a
 * target, places the ring at its position and starts a short scale pulse, while detach notifies
 * the target and hides the ring. Touches in the band between moveRadius and _outerR start ring
 * rotation, and each sampled angle change is applied both to the ring sprite and to the target.
 * step spins the ring continuously at the target's rotation speed, and update must be called after
 * the target moves so the ring follows it.
 */
using System;
using LANRITORLib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace lanritor
{
    public class SBSceneObjectEditor
    {
        ISBSceneObjectEditorTarget _target;
        
        CCSprite _circle;
        ImageRect _circleRect;
        
        FXFlickerEffect _effect = new FXFlickerEffect();
        
        /// <summary>
        /// Inner radius of the touch band; SBSceneObjects also uses it to keep a touch near the
        /// centre on the selected object. Example: a 200-pixel-wide circle image at scale 1 gives
        /// r1 = 100, so moveRadius = 75 and _outerR = 115.
        /// </summary>
        public float moveRadius;
        float _outerR;
        
        bool _rotatingCircle;
        float _angle;
        public float _rotationSpeed;
        float _startRotatingAngle;
        
        public SBSceneObjectEditor()
        {
            _circle = FXSpriteHelper.spriteFromName("editor_circle", SBShared.Shared().atlas, SETTINGS.BLACK_LINES_Z+1);
            _circleRect = SBShared.Map.rectForNamedSprite("editor_circle");
            float r1 = _circleRect.Width * SETTINGS.spriteScale * 0.5f;
            
            moveRadius = r1-25.0f;
            _outerR = r1+15.0f;
            
            this.Visible = false;
        }
        
        public void attachTo(ISBSceneObjectEditorTarget target)
        {
            _angle = 0.0f;
            _circle.rotation = 0.0f;
            
            _target = target;
            
            this.Position = _target.pos;
            this.Visible = true;
            
            _effect.init (1.0f, 1.1f, 2.0f, 2);
            
            _rotationSpeed = target.rotationSpeed;
            _target.onEditStart();
            
            // Non-rotateable targets get a ring image without the rotation variant, and
            // onRotateMoved ignores drags for them.
            _circle.TexCoords = SBShared.Map.rectForNamedSprite(_target.rotateable ? "editor_circle" : "editor_without_rotation");
        }
        
        public void detach()
        {
            if (_target != null)
                 _target.onEditEnd();
            
            _target = null;
            this.Visible = false;
        }
        
        public void step(float dt)
        {
            if (_effect.active) {
                // Scale pulse started in attachTo; the effect value is multiplied by spriteScale,
                // so it is relative to the normal size.
                _circle.scale = _effect.step(dt)*SETTINGS.spriteScale;
            }
            
            // Continuous spin: at 1 rad/s and dt of 1/60 s the ring turns about 0.95 degrees per
            // frame.
            _circle.rotation -= CCMath.RadiansToDegrees(_rotationSpeed*dt);
        }
        
        public void update()
        {
            // Reads _target, so it may only be called while a target is attached.
            this.Position = _target.pos;
        }
        
        public void onTop(int z)
        {
            SBShared.Shared().atlas.RemoveChild(_circle, false);
            SBShared.Shared().atlas.AddChild(_circle, z);
        }
        
        public void rotate(float da)
        {
            _circle.rotation -= CCMath.RadiansToDegrees(da);
        }
        
        public bool touchesBegan(Vector2 pos)
        {
            float radius = Vector2.Distance(pos, _circle.position);
            // Only the band between the two radii starts rotation; a touch inside moveRadius or
            // outside _outerR is left to the caller.
            if (radius < _outerR && radius > this.moveRadius)
            {
                _rotatingCircle = true;
                onRotateStart(pos);
                return true;
            }
            else
                return false;
        }
        
        public bool touchesMoved(Vector2 pos)
        {
            if (_rotatingCircle)
            {
                onRotateMoved(pos);
                return true;
            }
            else
                return false;
        }
        
        public void touchesEnded(Vector2 pos)
        {
            _rotatingCircle = false;
        }
        
        void onRotateStart(Vector2 pos)
        {
            _startRotatingAngle = (float)CCMath.ccpToAngle(Vector2.Subtract(pos, _circle.position));
        }
        
        void onRotateMoved(Vector2 pos)
        {
            if (!_target.rotateable)
                return;
            
            float newAngle = (float)CCMath.ccpToAngle(Vector2.Subtract(pos, _circle.position));
            
            float da = newAngle - _startRotatingAngle;
            
            // Small moves return without updating the reference angle, so they add up: three
            // samples 0.004 rad apart give 0.012 on the third, which is then applied in one step.
            if (Math.Abs(da) < 0.01)
               return;
            
            // A sign change between samples only moves the reference and applies no rotation, so
            // the step in which the touch crosses the line where the angle changes sign is
            // dropped.
            if (newAngle*_startRotatingAngle < 0.0f)
            {
                _startRotatingAngle = newAngle;
            }
            else
            {
                _startRotatingAngle = newAngle;
                _angle += da;
                rotate (da);
                _target.rotate (da);
                
                // Re-read because rotating the target can change its speed, which step uses for
                // the spin.
                _rotationSpeed = _target.rotationSpeed;
            }
        }
        
        public Vector2 Position
        {
            set { _circle.position = value; }
        }
        
        public bool Visible
        {
            get { return _circle.visible;  }
            set { _circle.visible = value; }
        }
        
        public void draw()
        {
            // Outlines of the inner and outer touch radii, drawn with the physics debug helper.
            SBChipmunkHelpers.drawCircle(_circle.position, moveRadius);
            SBChipmunkHelpers.drawCircle(_circle.position, _outerR);
        }
    }
}
