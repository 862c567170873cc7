/*
 * Defines two small value types. One is a float RGBA color. The other is a float rectangle that
 * stores its right (r) and top (t) edges alongside x, y, width and height, so the overlap test
 * needs no additions. Only the two constructors keep r and t consistent with the other four
 * fields; later writes to the public fields do not update them.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	public struct CCColor4F
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public CCColor4F(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct CGRect
	{
		public float x;
		public float y;
		public float width;
		public float height;
		public float r;
		public float t;

		/** Return true if the point is in the rectangle. */
		public bool Contains(Vector2 pos)
		{
			// The point is taken relative to the origin, and edges are inclusive: any x in [0,
			// width] and y in [0, height] is inside.
			float x = pos.X - origin.X;
			float y = pos.Y - origin.Y;
			if (x < 0 || y < 0 || x > width || y > height)
				return false;
			return true;
		}

		/// <summary>
		/// Uses the cached r and t edges, so both rectangles must have been built through a
		/// constructor. Shared edges count as intersecting.
		/// </summary>
		public static bool intersects(ref CGRect a, ref CGRect b)
		{
			return !(a.x > b.r || b.x > a.r || a.y > b.t || b.y > a.t);
		}

		public CGRect(float x, float y, float w, float h)
		{
			this.x = x;
			this.y = y;
			this.width = w;
			this.height = h;

			this.r = x + w;
			this.t = y + h;
		}

		/// <summary>
		/// Builds from the left, bottom, right and top edges. The bool is only there to give this
		/// overload a distinct signature; its value is ignored.
		/// </summary>
		public CGRect(float x, float y, float r, float t, bool asBB)
		{
			this.x = x;
			this.y = y;
			this.r = r;
			this.t = t;

			this.width = r - x;
			this.height = t - y;
		}

		public Vector2 Center { get { return new Vector2(x + width * 0.5f, y + height * 0.5f); } }
		public Vector2 origin { get { return new Vector2(x, y); } }

		public static CGRect Empty = new CGRect(0, 0, 0, 0);

		/// <summary>
		/// Each float is truncated toward zero by the int casts, so (1.9, -1.9, ...) becomes (1,
		/// -1, ...).
		/// </summary>
		public ImageRect Rectangle { get { return new ImageRect((int)x, (int)y, (int)width, (int)height); } }
	}
}
