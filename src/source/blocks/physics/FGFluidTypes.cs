/*
 * Plain data for the particle fluid simulation. It holds tuning parameters and particles with a
 * velocity, force and the current and two previous positions. Neighbour lists and particle pairs
 * refer to particles by short index, with cached per-pair values. Colors are stored as bytes, and
 * step-numbered records log teleports and coloring.
 */
using Sce.PlayStation.Core;

namespace lanritor
{
    public struct FGFluidPars
    {
		public float thresholdD;
		public bool useViscocity;
		public float k;
		public float knear;
		public int v_limit;
		public int impossibleV;
		public int capacity;
		public float viscocityA;
		public float viscocityB;
		public int h;
		public int r;
		public float restDensity;
    }

    public struct FGPair
    {
        /// <summary>
        /// Short indices, so a pair can only refer to particle indices up to 32767.
        /// </summary>
        public short i1, i2;
        public FGCachedValues cachedValues;
    }
	
    public struct FGPairSet
    {
		public int count;
		public FGPair[] pairs;
    }

    public struct FGNeighbours
    {
        public short[] neighbours;
        public int count;
    }

    public struct FGCachedValues
    {
		public Vector2 rN;
		public float q;
		public float Q;
    }
	
    public struct FGParticle
    {
		public Vector2 velocity;
		public Vector2 pos;
		public short index;
		public Vector2 prevPos;
		public Vector2 prePrevPos;
		public int tag;
		public fgColor color;
		public Vector2 force;
		public FGCachedValues cachedValues;
    }

    /// <summary>
    /// Byte values run from FG_BLACK (0) to FG_NONE (7). sbButtonData casts these values to int for
    /// its color codes.
    /// </summary>
    public enum fgColor : byte {FG_BLACK=0, FG_RED, FG_YELLOW, FG_BLUE, FG_ORANGE, FG_PURPLE, FG_GREEN, FG_NONE};
    public struct fgTeleportTime {
		public int stepNumber;
		public byte teleportID;
    }
	
    public struct fgColorTime {
		public int stepNumber;
		public uint colorantID;
    }
	
    public struct RadialParticleData {
		public short index;
		public short w;
		public float r;
		public float angle;
		public Vector2 pos;
    }
}
