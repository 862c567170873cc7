using Sce.PlayStation.Core;

namespace lanritor
{
	public abstract class CPShape
	{
		public CPBody body;
		public sbCollisionTypes collision_type;
		public float e;          // elasticity (solid) / button counter / volume colour
		public float u = 1f;     // friction (solid) / button threshold / wind strength
		public object data;
		public CGRect bb;        // world bounds at the last cacheBB

		protected CPShape(CPBody body)
		{
			this.body = body;
		}

		public abstract CPShape Copy(CPBody body);

		// world geometry at pose (p, rot)
		public abstract void cacheBB(Vector2 p, Vector2 rot);

		// signed distance from q to the surface (negative inside); c = nearest surface point, n = outward normal
		public abstract float nearest(Vector2 q, out Vector2 c, out Vector2 n);

		internal static Vector2 closestOnSegment(Vector2 q, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float l = Vector2.Dot(ab, ab);
			float t = l > 0f ? Vector2.Dot(q - a, ab) / l : 0f;
			if (t < 0f) t = 0f;
			if (t > 1f) t = 1f;
			return a + ab * t;
		}
	}
}
