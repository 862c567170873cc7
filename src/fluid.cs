/*
 * Simulates a particle fluid through step, which runs a fixed order. It applies queued deletions,
 * rebuilds neighbour pairs through the RadialSpatialGrid, and applies pairwise viscosity, which
 * also blends colors. It then adds gravity and forces with a speed cap, moves particles by their
 * velocity, and relaxes them by double density relaxation. Finally it halves overlong moves, hands
 * positions to the collision resolver, and derives velocities from how far each particle moved.
 * Particles fill the first particlesCount slots of a fixed array; removals are queued and applied
 * by deleteParticles, which step calls first, by swapping in the last particle.
 */
using System;
using System.Xml.Serialization;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using lanritor;

namespace lanritor {
    public class Fluid {
        /// <summary>
        /// Tags at or above this value are stored as tag 0 by addParticle.
        /// </summary>
        const int FLUID_MAX_TAGS = 3;

        public RadialSpatialGrid grid;

        public int capacity;
        public Vector2 gravity;
        public IFluidCollisionResolver collisionsResolver;

        public FGParticle[] particles;
        public short particlesCount;
        /// <summary>
        /// Live count per tag; deleteParticle lowers it when a deletion is queued, before the
        /// particle is actually removed.
        /// </summary>
        public int[] particlesWithTagCount = new int[FLUID_MAX_TAGS]; // max tag

        public fgColorTime[] colorantTimes;
        public fgTeleportTime[] teleportTimes;

        public int currentStep;

        /// <summary>
        /// Indexes waiting for removal, filled during a step and emptied by deleteParticles.
        /// </summary>
        short[] particlesToDelete;
        int _toDeleteCount;

        /// <summary>
        /// Interaction radius: the grid's pair distance and the divisor that gives q in
        /// ddrParticleDensity.
        /// </summary>
        public float h;
        float _va, _vb;
        float _k, _knear, _restDensity;

        /// <summary>
        /// Set by deleteAllParticles and consumed by the next deleteParticles.
        /// </summary>
        bool _deleteAll;
        Vector2 _force = Vector2.Zero;
        /// <summary>
        /// Viscosity impulses larger than this are skipped rather than applied.
        /// </summary>
        float _maxDisp = 100.0F;

        public fgColor defaultColor = fgColor.FG_BLACK;
        public float r;
        /// <summary>
        /// Speed cap, and the speed above which a particle is queued for deletion.
        /// </summary>
        float _v_limit;
        float _impossibleV;

        /// <summary>
        /// initWithCapacity runs first, so the arrays and grid exist before parameters are copied.
        /// </summary>
        public Fluid(FGFluidPars pars) {
            initWithCapacity(pars.capacity, pars.h);

            _maxDisp = pars.thresholdD;
            _va = pars.viscocityA;
            _vb = pars.viscocityB;
            _k = pars.k;
            _knear = pars.knear;
            _restDensity = pars.restDensity;
            r = pars.r;
            _v_limit = pars.v_limit;
            _impossibleV = pars.impossibleV;
        }

        void initWithCapacity(int capacityV, float hV) {
            h = hV;
            capacity = capacityV;
            particles = new FGParticle[capacity];
            // The counter is a short, as is particlesCount, so capacity must fit in a short.
            for (short i=0;i<capacity;i++) particles[i].index = i;
            particlesToDelete = new short[capacity];
            _toDeleteCount = 0;
            colorantTimes = new fgColorTime[capacity];
            teleportTimes = new fgTeleportTime[capacity];

            grid = new RadialSpatialGrid(capacity, h);
            // The grid reads positions through this back link, so it must be set before the first
            // step.
            grid.fluid = this;
        }

        /// <summary>
        /// Appends at slot particlesCount and returns false when full; setting both previous
        /// positions to pos means the first derived velocity comes only from this step's motion.
        /// </summary>
        public bool addParticle(Vector2 pos, float mass, float restDensity, int tag) {
            if (particlesCount >= capacity) {
                return false;
            }
            if (tag >= FLUID_MAX_TAGS) tag = 0; // set default
            particles[particlesCount].pos = pos;
            particles[particlesCount].prePrevPos = pos;
            particles[particlesCount].prevPos = pos;
            particles[particlesCount].velocity = Vector2.Zero;
            particles[particlesCount].tag = tag;
            particles[particlesCount].color = defaultColor;
            particles[particlesCount].index = particlesCount;
            particlesCount++;
            particlesWithTagCount[tag]++;

            return true;
        }

        public bool addParticle(Vector2 pos, Vector2 velocity, int tag) {
            // On success the new particle is in the last slot, so its velocity is overwritten
            // there.
            bool added = addParticle(pos, 1.0F, 1.0F, tag);
            if (added) {
                particles[particlesCount-1].velocity = velocity;
                return true;
            }

            return false;
        }

        public void deleteParticle(short index) {
            particlesWithTagCount[particles[index].tag]--;
            // Removal is deferred so indexes used by loops in the current step stay valid.
            particlesToDelete[_toDeleteCount++] = index;
        }

        public void deleteParticles() {
            if (_deleteAll)
                deleteAllParticlesNow();

            int count = _toDeleteCount;
            if (count>0) {
                // Sorted ascending and walked from the highest index down, so the particle swapped
                // in from the end is never one still queued. Example: with five particles and
                // queue {1,4}, slot 4 copies itself and the count drops to 4; then slot 1 receives
                // particle 3 and the count drops to 3.
                System.Array.Sort(particlesToDelete, 0, _toDeleteCount);
                for (int i=count-1;i>=0;i--) {
                    short index = particlesToDelete[i];
                    particles[index] = particles[--particlesCount];
                    particles[index].index = index;
                }
                _toDeleteCount = 0;
            }
        }

        public void deleteAllParticles() {
            _deleteAll = true;
        }

        /// <summary>
        /// Only counters are reset; slot contents stay and are overwritten by later adds.
        /// </summary>
        public void deleteAllParticlesNow() {
            _toDeleteCount = 0;
            _deleteAll = false;
            particlesCount = 0;
            for (int i = 0; i < FLUID_MAX_TAGS; i++)
                particlesWithTagCount[i] = 0;
        }

        internal void start() {
            currentStep = 0;

            for (int i=0;i<capacity;i++) {
                colorantTimes[i].colorantID = 0;
                colorantTimes[i].stepNumber = 0;
                teleportTimes[i].teleportID = 0;
                teleportTimes[i].stepNumber = 0;
            }
        }

        internal void step(float dt) {
            currentStep++;

            // Deletions go first so the grid is built over the compacted array.
            deleteParticles();

            grid.updateParticles();

            applyViscosity(dt);

            applyExternalForces(dt);

            moveParticlesToPredictedPositions(dt);
            
            ddr(dt);

            Vector2 velocity;
            for (int i=0;i<particlesCount;i++) {
                velocity.X = particles[i].pos.X - particles[i].prevPos.X;
                velocity.Y = particles[i].pos.Y - particles[i].prevPos.Y;
                float s = velocity.Length();

                // A move longer than 20 units in this step is halved: a move of (30,40), length
                // 50, becomes (15,20).
                if (s>20.0) {
                    particles[i].pos.X = particles[i].prevPos.X + velocity.X*0.5F;
                    particles[i].pos.Y = particles[i].prevPos.Y + velocity.Y*0.5F;
                }
            }

            // Collisions run after the clamp so the resolver sees final positions;
            // calcNextVelocities comes last so velocities include every correction.
            resolveCollisionsWithObjects(dt);

            calcNextVelocities(dt);
        }

        void applyExternalForces(float dt) {
            for (int i=0;i<particlesCount;i++) {
                particles[i].velocity.X += (gravity.X + _force.X + particles[i].force.X)*dt;
                particles[i].velocity.Y += (gravity.Y + _force.Y + particles[i].force.Y)*dt;
                // Each particle's force is used once and then cleared.
                particles[i].force.X = 0.0F;
                particles[i].force.Y = 0.0F;
            }

            // Limits are squared so the test can compare against LengthSquared without a square
            // root.
            float impossibleV = _impossibleV*_impossibleV;
            float vlimit = _v_limit*_v_limit;

            for (short i=0;i<particlesCount;i++) {
                float k = particles[i].velocity.LengthSquared();
                if (k>impossibleV) {
                    // Deletion is only queued; the particle is still clamped below and still moves
                    // in this step.
                    deleteParticle(i);
                }
                if (k>vlimit) {
                    float l = particles[i].velocity.Length();
                    // Rescales the velocity to length _v_limit: with a limit of 100, (300,400)
                    // becomes (60,80).
                    particles[i].velocity.X = particles[i].velocity.X/l*_v_limit;
                    particles[i].velocity.Y = particles[i].velocity.Y/l*_v_limit;
                }
            }
        }

        void applyViscosity(float dt) {
            float coef = 0.5F*dt; // to only count one of the pair instead of both
            short i1, i2;
            Vector2 impulse;

            int count = grid.allPairs.count;
            for (int p=0;p<count;p++) {
                i1 = grid.allPairs.pairs[p].i1;
                i2 = grid.allPairs.pairs[p].i2;

                // Two colored particles in contact take a blended color when the blend is below
                // FG_NONE; if either particle is black, no blend happens.
                if (particles[i1].color != fgColor.FG_BLACK && particles[i2].color != fgColor.FG_BLACK) {
                    var c = SBColorHelpers.sbColorBlending(particles[i1].color, particles[i2].color);
                    if (c < fgColor.FG_NONE) {
                        particles[i1].color = particles[i2].color = c;
                    }
                }

                float q = grid.allPairs.pairs[p].cachedValues.q;
                // u is the relative velocity along rN, the direction from i1 to i2; a positive u
                // means the two are approaching.
                float u = (particles[i1].velocity.X - particles[i2].velocity.X)*grid.allPairs.pairs[p].cachedValues.rN.X + 
                          (particles[i1].velocity.Y - particles[i2].velocity.Y)*grid.allPairs.pairs[p].cachedValues.rN.Y;

                if (u>0.0F) {
                    // Linear plus quadratic viscosity, fading to zero at q = 1. Example: dt 0.1, q
                    // 0.5, _va 1, _vb 0 and u 2 give I = 0.05*0.5*2 = 0.05.
                    float I = coef*(1.0F-q)*(_va*u + _vb*u*u);
                    if (I > _maxDisp) {
                        continue;
                    }
                    impulse.X = grid.allPairs.pairs[p].cachedValues.rN.X*I;
                    impulse.Y = grid.allPairs.pairs[p].cachedValues.rN.Y*I;

                    // Equal and opposite changes slow the approach and keep the pair's total
                    // momentum.
                    particles[i1].velocity.X -= impulse.X;
                    particles[i1].velocity.Y -= impulse.Y;
                    particles[i2].velocity.X += impulse.X;
                    particles[i2].velocity.Y += impulse.Y;
                }
            }
        }

        void moveParticlesToPredictedPositions(float dt) {
            for (int i=0;i<particlesCount;i++) {
                // History shifts before the move, so prevPos holds the start-of-step position used
                // later to derive velocity.
                particles[i].prePrevPos = particles[i].prevPos;
                particles[i].prevPos = particles[i].pos;
                particles[i].pos.X += particles[i].velocity.X*dt;
                particles[i].pos.Y += particles[i].velocity.Y*dt;
            }
        }

        void ddr(float dt) { // double density relaxation
            // Relaxation moves positions directly, so its impulse scales with 0.5*dt*dt.
            float dtK = 0.5F*dt*dt;
            for (int i=0;i<particlesCount;i++) {
                // Particles are relaxed in index order on live positions, so each sees the moves
                // made by earlier ones; the refs make changes land in the arrays.
                ddrParticle(ref particles[i], ref grid.particlesNeighbors[i], dtK);
            }
        }

        void ddrParticle(ref FGParticle p1, ref FGNeighbours n1, float dtK) {
            float density = 0;
            float near_density = 0;

            // Recomputes each neighbour's distance from current positions. A neighbour now outside
            // the radius is dropped from the grid's list by swapping in the last entry and
            // retrying the same slot. FluidRenderer checks these trimmed counts to decide which
            // particles to draw.
            for (int i=0;i<n1.count;i++) {
                if (!ddrParticleDensity(ref p1, ref particles[n1.neighbours[i]], ref density, ref near_density)) {
                    n1.count--;
                    n1.neighbours[i] = n1.neighbours[n1.count];
                    i--;
                }
            }
            // Pressure grows with density above rest; near_density is never negative, so near
            // pressure takes the sign of _knear.
            var p = _k*(density - _restDensity);
            var pn = _knear*near_density;

            float dxSum = 0.0F, dySum = 0.0F;

            for (int i=0;i<n1.count;i++) {
                short j = n1.neighbours[i];
                // Values were cached on the neighbour by the loop above; this range test repeats
                // that loop's check.
                if (particles[j].cachedValues.q<=0.0F || particles[j].cachedValues.q>=1.0F) {
                    continue;
                }

                float D = particles[j].cachedValues.Q;
                float I = dtK*(p*D + pn*D*D);
                float dx = particles[j].cachedValues.rN.X*I;
                float dy = particles[j].cachedValues.rN.Y*I;
                particles[j].pos.X += dx;
                particles[j].pos.Y += dy;
                dxSum -= dx;
                dySum -= dy;
            }
            p1.pos.X += dxSum;
            p1.pos.Y += dySum;
        }

        /// <summary>
        /// Writes q, Q and rN into the neighbour's cachedValues and adds Q² and Q³ to the sums. It
        /// returns false for q outside (0,1), which includes coincident particles with r = 0, whose
        /// direction would divide by zero.
        /// </summary>
        bool ddrParticleDensity(ref FGParticle p1, ref FGParticle p2, ref float density, ref float near_density) {
            float rx = p2.pos.X - p1.pos.X;
            float ry = p2.pos.Y - p1.pos.Y;
            float r = (float)System.Math.Sqrt(rx * rx + ry * ry);
            float q = r / h;
            p2.cachedValues.q = q;

            if (q > 0.0F && q < 1.0F) {
                float Q = 1.0F - q;
                p2.cachedValues.Q = Q;

                p2.cachedValues.rN.X = rx / r;
                p2.cachedValues.rN.Y = ry / r;

                density += Q * Q;
                near_density += Q * Q * Q;

                return true;
            }
            return false;
        }

        void resolveCollisionsWithObjects(float dt) {
            // collisionsResolver must be assigned before step is called; r is passed through
            // unchanged.
            collisionsResolver.resolveCollisionsWithParticles(this, particles, particlesCount, r, dt);
        }

        void calcNextVelocities(float dt) {
            // Velocity is displacement over the step: a particle that moved (2,0) with dt 0.5 gets
            // velocity (4,0).
            float ooh = 1.0F/dt;
            for (int p=0;p<particlesCount;p++) {
                particles[p].velocity.X = (particles[p].pos.X - particles[p].prevPos.X)*ooh;
                particles[p].velocity.Y = (particles[p].pos.Y - particles[p].prevPos.Y)*ooh;
            }
        }
    };

}
