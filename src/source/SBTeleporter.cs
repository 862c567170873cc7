/*
 * Teleporters come in pairs of the same runtime type. After loading, each finds another object of
 * its exact type, links to it and shares its pair ID, so a red teleporter pairs with red and a
 * green with green. teleportParticle moves a fluid particle from this teleporter's circle to the
 * matching spot on its partner. step cycles a seven-frame animation sprite that starts on a random
 * frame.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using System;
using System.Collections.Generic;

namespace lanritor
{
    public class SBTeleporter : SBSceneObject
    {
        public byte teleporterPairID;

        SBTeleporter _pair;

        FXAnimationEffect _anim = new FXAnimationEffect();

        public CPCircleShape shape;

        CCSprite _animSprite;

        public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
        {
            teleporterPairID = SETTINGS.nextTeleportID();
            _pair = null;

            _initialZ = SETTINGS.CUSTOM_OBJECTS_Z;

            objectID = String.Copy(img.nodeID);

            _animSprite = FXSpriteHelper.spriteFromName("teleporter_1", SBShared.Shared().atlas, SETTINGS.NEXT_CUSTOM_OBJECTS_Z);
            sprite = FXSpriteHelper.spriteFromName(def.spriteName, SBShared.Shared().atlas, SETTINGS.NEXT_CUSTOM_OBJECTS_Z);

            _anim.init(7, 0.1f);
            _anim.random = false;
            _anim.currentFrame = CCMath.rand() % 7;

            shape = (CPCircleShape)def.addShapesToBodyAndReturnOfType(sbCollisionTypes.SB_TELEPORT_COLLISION, _body, chipmunk.space);
            shape.data = this;
            _radius = 0;
        }

        public override void objectsLoaded(List<SBSceneObject> objects)
        {
            foreach (SBSceneObject o in objects)
            {
                // If several objects match, the last one in the list is kept. The partner's pair
                // ID is overwritten with this one's.
                if (String.Equals(o.GetType().Name, this.GetType().Name) && o != this)
                {
                    _pair = (SBTeleporter)o;
                    _pair.teleporterPairID = teleporterPairID;
                }
            }
        }

        public void teleportParticle(ref FGParticle p, float contactDist)
        {
            if (_pair == null) return;

            CPCircleShape s = _pair.shape;

            float v = Vector2.Distance(p.pos, p.prevPos);

            // Keeps the particle's offset from the circle center. A particle at (105,200), with
            // this center at (100,200) and the partner's at (400,50), lands at (405,50).
            Vector2 t = p.pos - shape.tc;
            Vector2 sp = s.tc + t;
            
            p.pos = sp;
            // The previous position is set one step back along the velocity, keeping the
            // particle's last step length v, and the accumulated force is cleared.
            p.prevPos = sp - Vector2.Normalize(p.velocity) * v;
            p.prePrevPos = p.prevPos;

            p.force = Vector2.Zero;
        }

        /// <summary>
        /// Left empty so the teleporter ignores rotation.
        /// </summary>
        public override void rotate(float da)
        {
        }

        public override void moveTo(Vector2 p, bool force)
        {
            base.moveTo(p, force);
            _animSprite.position = p;
        }

        public override void step(float dt, Fluid fluid)
        {
            int f = _anim.step(dt);
            if (f >= 0)
            {
                // Frames 0..6 from the effect map to sprites teleporter_1 through teleporter_7.
                string framename = String.Format("teleporter_{0}", f + 1);
                _animSprite.TexCoords = SBShared.Map.rectForNamedSprite(framename);
            }

            base.step(dt, fluid);
        }
    }

    public class SBTeleporterRed : SBTeleporter
    {
    }

    public class SBTeleporterGreen : SBTeleporter
    {
    }
}
