/*
 * Two helpers drive a Fluid from outside. FGFluidBoundary queues deletion of each particle outside
 * its rectangle and can report that loss to the achievements check. FGFluidEmitter adds particles
 * at a set rate from a position that may drift, carrying fractional particles between steps. Both
 * act only through Fluid's public add and delete calls, so removals take effect when the Fluid
 * next runs deleteParticles.
 */
using System;
using System.Xml.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using ImageRect = Sce.PlayStation.Core.Imaging.ImageRect;

using lanritor;

namespace lanritor {
    public class FGFluidBoundary {
        public bool countLostOilTowardsAchievements;

        Fluid fluid;
        ImageRect rect;

        public FGFluidBoundary (Fluid fluid, ImageRect rect) {
            this.fluid = fluid;
            this.rect = rect;
            countLostOilTowardsAchievements = false;
        }

        public void step () {

            // Deletions are only queued, so indexes and the count stay valid through the loop.
            var count = fluid.particlesCount;
            int countDeletedParticles = 0;
            for (short i=0;i<count;i++) {
                var p = fluid.particles [i];
                if (!CCMath.pointInRect (rect, p.pos)) {
                    fluid.deleteParticle (i);
                    if(countLostOilTowardsAchievements)
                        countDeletedParticles++;
                }
            }

            // Deletions are counted only when countLostOilTowardsAchievements is set.
            if(countDeletedParticles>0)
                SBAchievements.checkSpillAchievements (countDeletedParticles);
        }
    }

    public class FGFluidEmitter {
        public FXSvgColor color;
        public float emitVelocity; // particles per second;
        public float normalVariation;
        public int tag;

        public Fluid fluid;
        public Vector2 pos;
        public Vector2 velocity;
        public bool started;

        public float tangentVariation;
        public Vector2 movingVelocity;
        float emitRemainder; // part of a particle left over from the previous steps

        public FGFluidEmitter(Vector2 pos, Vector2 velocity) {
            this.pos = pos;
            this.velocity = velocity;
            emitVelocity = 10.0F;
            normalVariation = 0.0F;
            started = false;
            movingVelocity = Vector2.Zero;
            tangentVariation = 0.0F;
        }

        public int step(float dt, int max) {
            // A stopped emitter, or one without a fluid, adds nothing and keeps its remainder.
            if (!started || fluid == null)
                return 0;

            pos.X += movingVelocity.X*dt;
            pos.Y += movingVelocity.Y*dt;

            // Whole particles for this step plus the carried fraction: at 10 per second and a dt
            // of 0.016, the first six steps emit none and the seventh emits one, leaving 0.12.
            int count = (int)(emitVelocity*dt + emitRemainder);
            emitRemainder += emitVelocity*dt - count;
            // The cap is applied after the remainder update, so particles cut by max are not
            // carried over.
            if (count > max)
                count = max;
            int addedCount = 0;
            var normalized = Vector2.Normalize(velocity);
            var perp = CCMath.ccpPerp(normalized);

            for (int i=0;i<count;i++) {
                var p = pos;
                // Particles in a burst are spaced along the emit direction by tangentVariation
                // each, then pushed sideways by a random factor from CCMath.ccRandomMinus1_1 times
                // normalVariation.
                p = p + normalized*(tangentVariation*i);
                p = p + perp*CCMath.ccRandomMinus1_1()*normalVariation;

                // addParticle fails when the fluid is full, so the returned count can be below
                // count.
                if(fluid.addParticle(p, velocity, tag))
                    addedCount++;
            }

            return addedCount;
        }

        public void start() { started = true; }
        public void stop() { started = false; }
    };
}
