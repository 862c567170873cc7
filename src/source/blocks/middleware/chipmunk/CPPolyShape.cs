/*
 * Polygon collision shape. The constructor works out the winding from the signed area, and cacheBB
 * turns the body-local vertices into world vertices and bounds for a pose. nearest measures from
 * those world vertices, so cacheBB must run for the current pose before it.
 */
using Sce.PlayStation.Core;

namespace lanritor
{
	// closed polygon (either winding, may be concave); verts are body-local
	public class CPPolyShape : CPShape
	{
		Vector2[] verts;
		Vector2[] tVerts;
		bool clockwise;

		public CPPolyShape(CPBody body, Vector2[] verts) : base(body)
		{
			this.verts = verts;
			tVerts = new Vector2[verts.Length];
			float area = 0f;
			for (int k = 0, j = verts.Length - 1; k < verts.Length; j = k++)
				area += verts[j].X * verts[k].Y - verts[k].X * verts[j].Y;
			// The shoelace sum is twice the signed area. For (0,0),(1,0),(1,1),(0,1) it is 2, so
			// those vertices wind counter-clockwise.
			clockwise = area < 0f;
		}

		public override CPShape Copy(CPBody body)
		{
			return new CPPolyShape(body, verts);
		}

		public override void cacheBB(Vector2 p, Vector2 rot)
		{
			float l = float.MaxValue, b = float.MaxValue, r = float.MinValue, t = float.MinValue;
			for (int k = 0; k < verts.Length; k++)
			{
				Vector2 v = p + CCMath.cpvRotate(verts[k], rot);
				tVerts[k] = v;
				l = System.Math.Min(l, v.X); r = System.Math.Max(r, v.X);
				b = System.Math.Min(b, v.Y); t = System.Math.Max(t, v.Y);
			}
			bb = new CGRect(l, b, r, t, true);
		}

		public override float nearest(Vector2 q, out Vector2 c, out Vector2 n)
		{
			bool inside = false;
			float best = float.MaxValue;
			c = q;
			Vector2 edgeN = new Vector2(0f, 1f);
			for (int k = 0, j = tVerts.Length - 1; k < tVerts.Length; j = k++)
			{
				Vector2 a = tVerts[j], b = tVerts[k];
				// Even-odd ray cast toward +X: each edge crossing q's horizontal flips inside. A
				// flat edge fails the first test, so it never divides by zero.
				if ((a.Y > q.Y) != (b.Y > q.Y) && q.X < a.X + (q.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y))
					inside = !inside;
				Vector2 s = closestOnSegment(q, a, b);
				float d = (q - s).LengthSquared();
				if (d < best)
				{
					best = d;
					c = s;
					edgeN = new Vector2(b.Y - a.Y, a.X - b.X);
				}
			}
			float dist = (float)System.Math.Sqrt(best);
			// On the surface the normal comes from the nearest edge as (dy, -dx), negated for
			// clockwise polygons.
			if (dist > 0.0001f)
				n = (inside ? c - q : q - c) * (1f / dist);
			else
				n = edgeN.LengthSquared() > 0f ? Vector2.Normalize(clockwise ? -edgeN : edgeN) : new Vector2(0f, 1f);
			return inside ? -dist : dist;
		}
	}
}
