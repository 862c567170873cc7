/*
 * Implements a scene button that, when triggered through on(), inverts the observer's gravity,
 * plays a sound, fades its own sprite and spins every on-scene gravity button between angle 0 and
 * π. _lastToAngle remembers where the last spin ended and decides the next direction, so all
 * buttons flip together and stay in step. actionStart and actionStop reset the per-run state, and
 * actionStop also zeroes gravity and turns buttons back to the orientation that matches
 * antigravityMode. step advances the two flicker effects and drives the body angle and sprite
 * opacity from them.
 */
using LANRITORLib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Polenter.Serialization;

namespace lanritor
{
    public class SBGravityButton : SBSceneObject, ISBButtonHandler
    {
        private FXFlickerEffect _rotateEffect = new FXFlickerEffect();
        private FXFlickerEffect _fadeEffect = new FXFlickerEffect();
        
        private int _steps;
        private int _toPressCount;
        private bool _pressed;
        
        /// <summary>
        /// Collision shape of type SB_BUTTON_COLLISION; it points back to this button through data,
        /// and its u and e values are reset on each run and changed in on() and step().
        /// </summary>
        private CPShape _shape;
        
        /// <summary>
        /// Target angle of the last spin; any positive value means the button ended flipped, so the
        /// next on() spins from π back to 0.
        /// </summary>
        private float _lastToAngle;

        public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
        {
            type = sbSceneObjectType.SB_GRAVITY_BUTTON;
            _initialZ = 0;
            createSprite(img, def);
            
            _toPressCount = 10;
            
            _shape = def.addShapesToBodyAndReturnOfType (sbCollisionTypes.SB_BUTTON_COLLISION, _body, chipmunk.space);
            _shape.u = _toPressCount;
            _shape.e = 0.0f;
            _shape.data = this;
            
            _radius = img.rect.width * 0.5f;
            _steps = 0;
        }
        
        /// <summary>
        /// Left empty and paired with rotateable returning false, so neither editor rotation nor
        /// the SVG rotation attribute affects this button.
        /// </summary>
        public override void rotate(float da)
        {
        }
        
        void setAngle(float a)
        {
            _body.Angle = a;
            // Sprite rotation is in degrees and turns the opposite way to the body, hence the sign
            // flip when converting _body.a.
            sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
        }

        public override void addToSceneAt(Vector2 position)
        {
            sprite.opacity = 255.0f;
            resetRotateEffect();

            base.addToSceneAt(position);
        }
        
        public override void actionStart()
        {
            _steps = 0;
            _pressed = false;
            
            _shape.u = _toPressCount;
            _shape.e = 0.0f;

            resetRotateEffect();
        }
        
        public override void actionStop()
        {
            container.observer.changeGravity(Vector2.Zero);
            
            // Restores full opacity if the run stopped mid-fade.
            if (sprite.opacity != 255.0f)
                _fadeEffect.init(sprite.opacity, 255.0f, 255.0f, 1);

            // Brings the button to the rest orientation for the current mode: 0 normally, π in
            // antigravity mode. It spins only when on scene and not already there; otherwise
            // resetRotateEffect snaps it.
            if (SBShared.Shared().antigravityMode)
            {
                if (onScene && _lastToAngle == 0.0f)
                {
                    startRotateEffect(0.0f, CCMath.M_PI);
                }
                else
                    resetRotateEffect();
            }
            else
            {
                if (onScene && _lastToAngle > 0)
                {
                    startRotateEffect(CCMath.M_PI, 0.0f);
                }
                else
                    resetRotateEffect();
            }
        }
        
        public override void step(float dt, Fluid fluid)
        {
            if (!_pressed)
            {
                _steps++;
                // While not pressed, e is set back to 0 on steps 30, 60, 90 and so on.
                if (_steps % 30 == 0)
                    _shape.e = 0.0f;
            }
            
            if (_rotateEffect.active)
            {
                float a = _rotateEffect.step(dt);
                setAngle(a);
            }
            
            if (_fadeEffect.active)
                sprite.opacity = (byte)_fadeEffect.step(dt);
        }
        
        public void on()
        {
            _shape.u = 0.0f;
            _pressed = true;
            
            container.observer.invertGravity();
            
            sbSoundTypes sound = sbSoundTypes.SOUND_GRAVITY_ON;
            
            float fromAngle = 0.0f;
            float toAngle = CCMath.M_PI;
            
            // Direction follows the last spin: after 0 to π the next press goes π to 0 and plays
            // the off sound instead.
            if (_lastToAngle > 0.0f) {
                fromAngle = CCMath.M_PI;
                toAngle = 0.0f;
                sound = sbSoundTypes.SOUND_GRAVITY_OFF;
            }
            
            _fadeEffect.init(255.0f, 100.0f, 255.0f, 1);
            
            SBSounds.play(sound);
            
            // Rotates every on-scene gravity button, this one included, so they all share one
            // orientation and one _lastToAngle.
            foreach (SBSceneObject obj in container.objects)
            {
                if (obj.onScene)
                    if (obj as SBGravityButton != null)
                        ((SBGravityButton)obj).startRotateEffect(fromAngle, toAngle);
            }
        }
        
        void startRotateEffect(float from, float to)
        {
            _rotateEffect.init(from, to, CCMath.M_PI*5.0f, 1);
            // Recorded when the spin starts, so a press during a spin already uses the new
            // direction.
            _lastToAngle = to;
        }
        
        void resetRotateEffect()
        {
            if (SBShared.Shared().antigravityMode) {
                // Any positive value works here, because callers only test _lastToAngle for being
                // above zero or equal to zero.
                _lastToAngle = 180.0f;
                setAngle(CCMath.M_PI);
            }
            else {
                _lastToAngle = 0.0f;
                setAngle(0.0f);
            }
            
            // Stops a spin in progress so step does not overwrite the angle just set.
            _rotateEffect.active = false;
        }
        
        public override bool rotateable { get { return false; } }
    }
}
