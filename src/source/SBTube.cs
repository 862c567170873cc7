/*
 * A tappable tube that, once the scene is started, pours fluid particles of one tag from an
 * emitter placed 20 units behind its sprite, against the flow. After an optional start delay, each
 * step tops the tagged particle count up toward a fraction of the fluid's capacity. It plays a
 * looping oil sound only while emission is continuous, and it pulses the sprite. Moving and
 * rotating keep the emitter's position and velocity aligned with the body.
 */
using Sce.PlayStation.Core;
using System;

namespace lanritor
{
    public class SBTube : SBSceneObject
    {
        FGFluidEmitter _emitter;
        float _threshold;
        int _tag;

        float _dt;

        int _sound;
        bool _playSounds;
        float _emittedDt;

        float _startDelay;

        string _spriteName, _spritePressedName;
        bool _playStartOilSound;

        public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
        {
            base.initWithImage(img, def, chipmunk, SETTINGS.TUBE_Z);
            
            float speed = img.floatAttributeValue("speed", 0.0001f);
            Vector2 v = new Vector2(0, -1);
            // The initial flow is (0,-1), so the emitter starts at the sprite position offset by
            // (0,20), opposite the flow.
            Vector2 t = sprite.position + v * -20;
			
            _tag = (int)img.floatAttributeValue("tag", 0);
			_threshold = img.floatAttributeValue("threshold", 1);
            _startDelay = img.floatAttributeValue("delay", 0);
            _sound = -1;
            
            _emitter = new FGFluidEmitter(t, v * speed);
            _emitter.color = img.color;
            _emitter.emitVelocity = img.floatAttributeValue("emitVelocity2", 100);
            _emitter.normalVariation = img.floatAttributeValue("normalVariation", 0.001f);
            _emitter.tag = _tag;
            
            _playSounds = img.floatAttributeValue("play_oil_sound", 1) > 0;
            _playStartOilSound = img.floatAttributeValue("play_start_oil_sound", 1) > 0;
            
            // Tubes with a nonzero tag never play the oil or start sounds.
            if (_tag != 0) {_playSounds = false; _playStartOilSound = false;}
			
            tapable = true;
            _emittedDt = 0;
            
            objectID = String.Copy(img.nodeID);

            _spriteName = String.Copy(img.path);
            _spritePressedName = _spriteName + "_pressed";
			
            _radius = img.rect.height * 0.6f;
        }

        public override void onStartTouch(Vector2 position)
        {
            if (!_emitter.started) sprite.scale = 1.1f * SETTINGS.spriteScale;
        }

        public override void onStopTouch(Vector2 position)
        {
            sprite.scale = SETTINGS.spriteScale;
            sprite.TexCoords = SBShared.Map.rectForNamedSprite(_spriteName);
        }

        public override void onTap(Vector2 p, bool withDrag)
        {
            container.observer.startScene();
        }

        public override void step(float dt, Fluid fluid)
        {
            // _dt first counts the start delay. actionStart resets it, so the delay repeats on
            // each start, and once the delay has passed the same value drives the pulse.
            if (_dt < _startDelay) { _dt += dt; return; }
            
            // Example: threshold 0.5 with capacity 1000 gives t = 500. With 480 tagged particles
            // the emitter is handed 20, and with 500 or more nothing is emitted this step.
            int t = (int)Math.Round(_threshold * fluid.capacity);
            
            int c = fluid.particlesWithTagCount[_tag];
            
            bool em = false;
            
            if (c <= t)
            {
                _emitter.fluid = fluid;
                
                var count = _emitter.step(dt, t - c);
                container.observer.particlesEmitted(count);
                
                if (count > 0)
                {
                    em = true;
                    _emittedDt += dt;
                }
                else _emittedDt = 0;
            }
            
            // The loop sound starts only after more than 0.25 s of uninterrupted emission, and it
            // stops on any step without emission.
            if (em && _emittedDt > 0.25) startOilSound(); else stopOilSound();
            
            if (_emitter.started)
            {
                _dt += dt;
                // Pulses the scale by 5% either way at 20 radians per second of _dt.
                sprite.scale = (float)(1.0 + Math.Sin(20 * _dt) * 0.05f) * SETTINGS.spriteScale;
            }
        }
        
        public override void actionStart()
        {
            if (_playStartOilSound) SBSounds.play(sbSoundTypes.SOUND_TUBE_ON);
            startOilSound();

            _dt = 0;
            _emittedDt = 0;
            // Both timers are cleared, so the delay and the sound threshold count from zero on
            // each start.
            _emitter.start();
            sprite.scale = SETTINGS.spriteScale;
            sprite.TexCoords = SBShared.Map.rectForNamedSprite(_spritePressedName);
        }
        
        public override void actionStop()
        {
            _emitter.stop();
            stopOilSound();
            sprite.TexCoords = SBShared.Map.rectForNamedSprite(_spriteName);
            sprite.scale = SETTINGS.spriteScale;
        }

        public override void onExit() 
        {
            stopOilSound();
        }

        public override void onPause() 
        {
            stopOilSound();
        }


        public override void moveTo(Vector2 p, bool force)
        {
            base.moveTo(p, force);
            _emitter.pos = sprite.position + CCMath.ccpNormalize(_emitter.velocity) * -20;
        }

        public override void rotate(float da)
        {
            // Sprite rotation is in degrees, with the opposite sign to the body angle. The emitter
            // velocity keeps its speed and points at the body angle minus pi/2, which gives (0,-1)
            // at angle 0.
            _body.Angle = _body.a + da;
            sprite.rotation = CCMath.RadiansToDegrees(-_body.a);

            _emitter.velocity = CCMath.ccpMult(CCMath.ccpForAngle(_body.a - CCMath.M_PI_2), _emitter.velocity.Length());
            _emitter.pos = sprite.position + CCMath.ccpNormalize(_emitter.velocity) * -20;
        }

        void startOilSound()
        {
            if (!_playSounds) return;
            // Only one looping instance is kept, and the stored instance ID is -1 when none is
            // playing.
            if (_sound < 0) _sound = SBSounds.play(sbSoundTypes.SOUND_OIL, SBSounds.SOUNDS_GAIN, true);
        }
        
        void stopOilSound()
        {
            if (!_playSounds) return;
            if (_sound >= 0)
            {
                SBSounds.stopByInstanceID(sbSoundTypes.SOUND_OIL, _sound);
                _sound = -1;
            }
        }
        
        public override void appendAngle(float a, Vector2 rotationPos)
        {
            // Orbits the body position around rotationPos by a, then turns the tube by the same
            // angle.
            Vector2 p = FXGeometry.fxRotatePoint(_body.p, rotationPos, a);
            moveTo(p, true);
            rotate(a);
        }
    }
}
