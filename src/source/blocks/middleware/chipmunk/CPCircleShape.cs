/*
 * A circle collision shape whose centre is kept in body-local terms and turned into a world centre
 * and bounding box each time its pose is cached; distance queries use that cached centre.
 */
using Sce.PlayStation.Core;

namespace lanritor
{
	public class CPCircleShape : CPShape
	{
		public Vector2 c;   // body-local centre
		public float r;
		public Vector2 tc;  // world centre

		public CPCircleShape(CPBody body, float radius, Vector2 offset) : base(body)
		{
			r = radius;
			c = offset;
		}

		public override CPShape Copy(CPBody body)
		{
			return new CPCircleShape(body, r, c);
		}

		public override void cacheBB(Vector2 p, Vector2 rot)
		{
			tc = p + CCMath.cpvRotate(c, rot);
			bb = new CGRect(tc.X - r, tc.Y - r, tc.X + r, tc.Y + r, true);
		}

		public override float nearest(Vector2 q, out Vector2 cp, out Vector2 n)
		{
			float d = Vector2.Distance(q, tc);
			// A query at the centre itself gets normal (0, 1): with r = 2 it returns -2 and a
			// contact point 2 above the centre.
			n = d > 0.0001f ? (q - tc) * (1f / d) : new Vector2(0f, 1f);
			cp = tc + n * r;
			return d - r;
		}
	}
}
