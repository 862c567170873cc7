/*
 * A capsule shape around a segment, its endpoints kept in body-local terms and moved to world ends
 * ta, tb when the pose is cached. The nearest-point query measures from the closest point on that
 * world segment, so its results follow the last cacheBB call.
 */
using Sce.PlayStation.Core;

namespace lanritor
{
	// capsule a-b of radius r
	public class CPSegmentShape : CPShape
	{
		Vector2 a, b;     // body-local
		public float r;
		public Vector2 ta, tb;

		public CPSegmentShape(CPBody body, Vector2 a, Vector2 b, float r) : base(body)
		{
			this.a = a;
			this.b = b;
			this.r = r;
		}

		public override CPShape Copy(CPBody body)
		{
			return new CPSegmentShape(body, a, b, r);
		}

		public override void cacheBB(Vector2 p, Vector2 rot)
		{
			ta = p + CCMath.cpvRotate(a, rot);
			tb = p + CCMath.cpvRotate(b, rot);
			// The box spans both world ends, grown by r on every side.
			bb = new CGRect(System.Math.Min(ta.X, tb.X) - r, System.Math.Min(ta.Y, tb.Y) - r,
			                System.Math.Max(ta.X, tb.X) + r, System.Math.Max(ta.Y, tb.Y) + r, true);
		}

		public override float nearest(Vector2 q, out Vector2 c, out Vector2 n)
		{
			Vector2 s = closestOnSegment(q, ta, tb);
			float d = Vector2.Distance(q, s);
			Vector2 ab = tb - ta;
			// On the segment itself the normal is the left-hand perpendicular of ta to tb, or
			// straight up when the segment has zero length.
			if (d > 0.0001f)
				n = (q - s) * (1f / d);
			else
				n = ab.LengthSquared() > 0f ? Vector2.Normalize(new Vector2(-ab.Y, ab.X)) : new Vector2(0f, 1f);
			c = s + n * r;
			// A point 3 away from the segment of a capsule with r = 1 gives 2, that is, outside.
			return d - r;
		}
	}
}
