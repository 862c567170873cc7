using Sce.PlayStation.Core;

namespace lanritor
{
	public static class SBChipmunkHelpers
	{
		// circle for a circle path, polygon for a closed path, null for an open polyline
		public static CPShape CircleOrPolyShapeFromPath(CPBody body, FXSvgPath path, Vector2 offset, float mass)
		{
			CPShape s = null;
			if (path.isCircle)
				s = new CPCircleShape(body, path.radius, path.center - offset);
			else if (path.closed)
			{
				int n = path.pointsCount;
				if (n > 1 && Vector2.Distance(path.points[0], path.points[n - 1]) < 0.001f)
					n--;
				if (n < 3)
					return null;
				Vector2[] verts = new Vector2[n];
				for (int k = 0; k < n; k++)
					verts[k] = path.points[k] - offset;
				s = new CPPolyShape(body, verts);
			}
			if (s != null)
			{
				s.u = path.floatAttributeValue("u", 1f);
				s.e = path.floatAttributeValue("e", 0f);
			}
			return s;
		}

		// debug outline only: nothing is drawn
		public static void drawCircle(Vector2 center, float radius)
		{
		}
	}
}
