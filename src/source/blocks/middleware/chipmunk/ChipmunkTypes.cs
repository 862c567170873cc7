/*
 * Names the physics shape kinds, with a count member, and bundles the bounding box, fluid, radius,
 * time step and ground-collision flag passed to a space-hash query.
 */
using Sce.PlayStation.Core;
using lanritor;


namespace lanritor
{
	public enum	cpShapeType { 
					CP_CIRCLE_SHAPE,
					CP_SEGMENT_SHAPE,
					CP_POLY_SHAPE,
					CP_NUM_SHAPES
				};	

	public struct SBSpaceHashQueryAttributes
	{
		public CGRect bb;
		public Fluid fluid;
		public float r;
		public float dt;
		public bool noGroundCollisionsForCurrentParticle;
	}
}
