/*
 * Holds a polygon edge axis as a normal and a distance, and declares the resolver that handles
 * fluid collisions for a particle array with its count, a float f and time step dt.
 */
using Sce.PlayStation.Core;

namespace lanritor
{
	// occures on map(from collision detection)
    public struct CPPolyShapeAxis
    {
		public Vector2 n;
		public float d;
    }
	
	// collisions
    public interface IFluidCollisionResolver
    {
        void resolveCollisionsWithParticles(Fluid fluid, FGParticle[] particles, int particlesCount, float f, float dt);
    }
}
