/*
 * Small 2D helpers: rotating a point about a centre with the standard rotation matrix, and testing
 * whether a point lies inside a circle.
 */
using System;
using Sce.PlayStation.Core;

namespace lanritor
{
	public static class FXGeometry
	{
		// Rotates p about center by angle radians, counter-clockwise (y-up)
		public static Vector2 fxRotatePoint(Vector2 p, Vector2 center, float angle)
		{
			float s = (float)Math.Sin(angle);
			float c = (float)Math.Cos(angle);
			float dx = p.X - center.X;
			float dy = p.Y - center.Y;
			return new Vector2(center.X + dx * c - dy * s, center.Y + dx * s + dy * c);
		}

		public static bool PointInCircle(Vector2 p, Vector2 center, float radius)
		{
			// Strict comparison: a point exactly on the rim counts as outside.
			return Vector2.Distance(p, center) < radius;
		}
	}
}
