/*
 * Finds every pair of fluid particles closer than _distance without testing all pairs, by sorting
 * particles in polar coordinates around zeroPoint. updateParticles reads positions from the linked
 * Fluid and gives each particle a ring number and an angle. It sorts packed keys, then scans
 * forward from each particle, jumping by binary search when angles run past the window and
 * stopping ten rings further out. Each close pair is written once to allPairs, with its unit
 * direction and distance ratio, and into both particles' neighbour lists, which Fluid and
 * FluidRenderer later read.
 */
using Sce.PlayStation.Core;
using System;
using System.Collections.Generic;
using lanritor;

namespace lanritor {
    public class RadialSpatialGrid {

        /// <summary>
        /// Size of the ring histogram; a ring number w must stay below RCOUNT-1 because the scan
        /// reads _rCount[w+1].
        /// </summary>
        const int RCOUNT = 1000;

        float _distance;
        int _capacity;
        public RadialParticleData[] _radialParticles;
        int[] _radialDataIndexes;

        int[] _rCount = new int[RCOUNT];

        public Fluid fluid;

        public Vector2 zeroPoint;

        public FGPairSet allPairs;

        public FGNeighbours[] particlesNeighbors;

        public RadialSpatialGrid(int capacity, float distance) {
            _capacity = capacity;
            _distance = distance;
            zeroPoint = new Vector2(-10.0F,-10.0F);
            _radialParticles = new RadialParticleData[_capacity];
            _radialDataIndexes = new int[capacity];
            // Fixed room for 10000 pairs; each neighbour list holds up to capacity-1 entries.
            allPairs.pairs = new FGPair[10000];

            particlesNeighbors = new FGNeighbours[_capacity];
            for (int i=0;i<_capacity;i++) {
                particlesNeighbors[i].neighbours = new short[_capacity-1];
            }
        }

        public void updateParticles() {
            var position = zeroPoint;
            // Ring width is a tenth of _distance, so ten rings span one interaction distance.
            int maxWidth = 10;
            float wStep = _distance/maxWidth;

            allPairs.count = 0;
            for (short i=0;i<RCOUNT;i++) _rCount[i] = 0;
            short num = fluid.particlesCount;
            float lengthX = 0, lengthY = 0;
            for (short i=0;i<num;i++) {
                particlesNeighbors[i].count = 0;
                lengthX = fluid.particles[i].pos.X - position.X;
                lengthY = fluid.particles[i].pos.Y - position.Y;
                float l = (float)Math.Sqrt(lengthX*lengthX + lengthY*lengthY);
                short w = (short)Math.Floor(l/wStep);
                float ang = (float)Math.Atan2(lengthY, lengthX) + CCMath.M_2PI;

                _radialParticles[i].index = i;
                _radialParticles[i].pos = fluid.particles[i].pos;
                _radialParticles[i].r = l;
                _radialParticles[i].w = w;
                _radialParticles[i].angle = ang;
                _rCount[_radialParticles[i].w]++;
                // Packs ring, whole degrees and index into one int, so one sort orders by ring,
                // then angle, then index; the low 10 bits hold the index, so indexes round-trip
                // only up to 1023. Example: ring 14, 200 degrees, index 5 gives
                // (14<<20)+(200<<10)+5.
                _radialDataIndexes[i] = (w<<20) + ((int)CCMath.RadiansToDegrees(ang)<<10) + i;
            }

            System.Array.Sort(_radialDataIndexes, 0, num);
            int indexMask = 0x3ff;
            // Strips ring and angle, leaving particle indexes in sorted order.
            for (short i=0;i<num;i++) _radialDataIndexes[i] = _radialDataIndexes[i]&indexMask;

            // Prefix sum: _rCount[w] becomes the number of particles in rings 0..w, which is the
            // first sorted position past ring w.
            for (int i=0;i<RCOUNT-1;i++) _rCount[i+1]+= _rCount[i];

            for (int i=0;i<num;i++) {
                short i1, i2;
                float dx, dy;

                int j = _radialDataIndexes[i];

                // Half-width of the angular window that a circle of radius _distance covers at
                // distance r; when r is below _distance the argument exceeds 1, Asin yields NaN,
                // and the angle test below never fires.
                float delta = (float)Math.Asin(_distance/_radialParticles[j].r);
                float minAngle = _radialParticles[j].angle - delta; 
                float maxAngle = _radialParticles[j].angle + delta;

                for (int k=i+1; k<num; k++) {
                    var l=_radialDataIndexes[k];
                    if (_radialParticles[l].angle>maxAngle) {
                        // Moves k to the binary-search result inside the sorted range bounded by
                        // the prefix sums of l's ring; the -1 cancels the loop's k++.
                        k = findNextPossibleNeighbourIndex(_rCount[_radialParticles[l].w], _rCount[_radialParticles[l].w+1]-1, minAngle) -1;
                        continue;
                    }
                    // Keys are sorted by ring, so once l is more than ten rings (one _distance)
                    // further out, no later k can be close.
                    if ((_radialParticles[l].w - _radialParticles[j].w) > maxWidth) {
                        break;
                    }

                    dx = _radialParticles[l].pos.X - _radialParticles[j].pos.X;
                    dy = _radialParticles[l].pos.Y - _radialParticles[j].pos.Y;

                    float r = (float)Math.Sqrt(dx * dx + dy * dy);
                    // r > 0 leaves out coincident particles, whose direction would divide by zero.
                    if (r > 0 && r < _distance) {
                        i1 = _radialParticles[j].index;
                        i2 = _radialParticles[l].index;

                        // rN points from particle j to particle l, and q lies in (0,1);
                        // Fluid.applyViscosity reads both.
                        allPairs.pairs[allPairs.count].cachedValues.rN.X = dx/r;
                        allPairs.pairs[allPairs.count].cachedValues.rN.Y = dy/r;
                        allPairs.pairs[allPairs.count].cachedValues.q = r/_distance;
                        allPairs.pairs[allPairs.count].i1 = i1;
                        allPairs.pairs[allPairs.count++].i2 = i2;

                        particlesNeighbors[i1].neighbours[particlesNeighbors[i1].count++]=i2;
                        particlesNeighbors[i2].neighbours[particlesNeighbors[i2].count++]=i1;
                    }

                }
            }
        }

        /// <summary>
        /// Binary search over sorted positions startIdx..endIdx for where stored angles reach
        /// minAngle; it stops when the range narrows to two entries and returns startIdx.
        /// </summary>
        int findNextPossibleNeighbourIndex(int startIdx, int endIdx, float minAngle) {
            if (endIdx<=startIdx+1)
                return startIdx;
            int midIndex = (startIdx+endIdx)/2;
            if (_radialParticles[_radialDataIndexes[midIndex]].angle < minAngle)
                return findNextPossibleNeighbourIndex(midIndex, endIdx, minAngle);
            return findNextPossibleNeighbourIndex(startIdx, midIndex, minAngle);
        }
    }
}
