/*
 * Provides static math helpers in the cocos2d style for the game's 2D code: angle conversion,
 * rounding, Vector2 operations (angles, perpendiculars, complex-style rotation, midpoint) and
 * integer ImageRect tests. It also has a process-wide random source. All methods are static and
 * keep no state except the shared Random instance. Rectangles are treated as starting at (X, Y)
 * and extending by Width and Height, with edges counted as inside.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

namespace lanritor
{
	public class CCMath
	{
		public static float M_PI = 3.1415926535897932385f;
		public static float M_2PI = 2 * M_PI;
		public static float M_PI_2 = M_PI / 2;
		public static float M_PI_4 = M_PI / 4;

		/// <summary>
		/// Seeded from the whole seconds of the current time of day, so two runs started in the
		/// same second produce the same sequence. It is shared by rand, frand and ccRandomMinus1_1.
		/// </summary>
		private static Random __rand = new Random((int)DateTime.Now.TimeOfDay.TotalSeconds);
		
		public static float DegreesToRadians(float degrees)
		{
			return degrees * (M_PI / 180.0f);
		}

		public static float RadiansToDegrees(float rad)
		{
			return rad / (M_PI / 180.0f);
		}

		/// <summary>
		/// Rounds half away from zero by shifting 0.5 toward the sign and then truncating: 2.5
		/// gives 3, -2.5 gives -3, and 0 gives (int)-0.5 which is 0.
		/// </summary>
		public static int round(float d)
		{
			return (int)((d > 0.0f) ? (d + 0.5f) : (d - 0.5f));
		}


		public static double ccpToAngle(Vector2 v)
		{
			return Math.Atan2(v.Y, v.X);
		}
		
		/// <summary>
		/// Returns the signed angle in radians from a to b, in (-pi, pi]. It is
		/// counterclockwise-positive because atan2 takes the 2D cross product as y and the dot
		/// product as x. For a=(1,0) and b=(0,1), cross is 1 and dot is 0, giving pi/2. Both inputs
		/// are normalized first, so a zero-length vector yields whatever Vector2.Normalize
		/// produces.
		/// </summary>
		public static float ccpAngleSigned(Vector2 a, Vector2 b)
		{
			Vector2 a2 = Vector2.Normalize(a);
			Vector2 b2 = Vector2.Normalize(b);

			float angle = (float)Math.Atan2(a2.X * b2.Y - a2.Y * b2.X, Vector2.Dot(a2, b2));

			// Any result whose magnitude is below float.Epsilon, including negative zero, is
			// returned as a plain 0.
			if (Math.Abs(angle) < float.Epsilon)
				 return (0.0f);

			return angle;
		}

		public static Vector2 ccpForAngle(float a)
		{
			return new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
		}

		/// <summary>
		/// Rotates 90 degrees counterclockwise: (1,0) becomes (0,1). ccpRPerp below is the
		/// clockwise counterpart: (1,0) becomes (0,-1).
		/// </summary>
		public static Vector2 ccpPerp(Vector2 v)
		{
			return new Vector2(-v.Y, v.X);
		}

		public static Vector2 ccpRPerp(Vector2 v)
		{
			return new Vector2(v.Y, -v.X);
		}

		/// <summary>
		/// Next(Int32.MaxValue) lies in [0, MaxValue), so the ratio lies in [0,1) and the result in
		/// [-1,1).
		/// </summary>
		public static float ccRandomMinus1_1()
		{
			return (float)((__rand.Next(Int32.MaxValue) / (float)Int32.MaxValue) * 2 - 1);
		}

		public static int rand()
		{
			return __rand.Next(Int32.MaxValue);
		}

		/// <summary>
		/// Multiplies the vectors as complex numbers. v1 is rotated by the angle of v2 and scaled
		/// by v2's length: (1,0) with (0,1) gives (0,1).
		/// </summary>
		public static Vector2 cpvRotate(Vector2 v1, Vector2 v2)
		{
			return new Vector2(v1.X * v2.X - v1.Y * v2.Y, v1.X * v2.Y + v1.Y * v2.X);
		}

		public static Vector2 ccpMidpoint(Vector2 v1, Vector2 v2)
		{
			return new Vector2((v1.X + v2.X) / 2.0f, (v1.Y + v2.Y) / 2.0f);
		}

		/// <summary>
		/// Uniform in [0,1), since rand never returns Int32.MaxValue.
		/// </summary>
		public static float frand()
		{
			return (float)(rand() / (float)Int32.MaxValue);
		}

		public static Vector2 ccpMult(Vector2 v, float s)
		{
			return Vector2.Multiply(v, s);
		}

		public static float ccpLength(Vector2 v)
		{
			return v.Length();
		}

		public static Vector2 ccpNormalize(Vector2 v)
		{
			return Vector2.Normalize(v);
		}

		public static float cpvcross(Vector2 v1, Vector2 v2)
		{
			return v1.X * v2.Y - v1.Y * v2.X;
		}



		/// <summary>
		/// Inclusive on all four edges: with X=0 and Width=10, both x=0 and x=10 count as inside.
		/// </summary>
		public static bool pointInRect(ImageRect rect, Vector2 pos)
		{
			if (pos.X < rect.X) return false;
			if (pos.X > (rect.X + rect.Width)) return false;
			if (pos.Y < rect.Y) return false;
			if (pos.Y > (rect.Y + rect.Height)) return false;
			return true;
		}

		public static Vector2 rectCenter(ImageRect rect)
		{
			return new Vector2(rect.X + rect.Width * 0.5f, rect.Y + rect.Height * 0.5f);
		}

		/// <summary>
		/// Tests whether the rectangles are separated on either axis. The comparisons are strict,
		/// so rectangles that only share an edge or a corner still count as intersecting.
		/// </summary>
		public static bool IsRectIntersects(ImageRect r1, ImageRect r2)
		{
			int _r1Right = r1.X + r1.Width;
			int _r2Right = r2.X + r2.Width;

			int _r1Bottom = r1.Y + r1.Height;
			int _r2Bottom = r2.Y + r2.Height;

			return !((r1.X > _r2Right) || (_r1Right < r2.X) || (r1.Y > _r2Bottom) || (_r1Bottom < r2.Y));
		}

		/// <summary>
		/// Overlap rectangle. Sorting the four edge coordinates on each axis leaves the overlap
		/// between the second and third values. For r1=(0,0,10,10) and r2=(5,5,10,10), xs sorts to
		/// 0,5,10,15, giving X=5 and Width=5. Edge-touching rectangles give zero width or height,
		/// and disjoint ones give (0,0,0,0).
		/// </summary>
		public static ImageRect RectIntersection(ImageRect r1, ImageRect r2)
		{
			if (!CCMath.IsRectIntersects(r1, r2))
			{
				return new ImageRect(0, 0, 0, 0);
			}

			int _r1Right = r1.X + r1.Width;
			int _r2Right = r2.X + r2.Width;

			int _r1Bottom = r1.Y + r1.Height;
			int _r2Bottom = r2.Y + r2.Height;

			int[] xs = new int[4] { r1.X, _r1Right, r2.X, _r2Right };
			int[] ys = new int[4] { r1.Y, _r1Bottom, r2.Y, _r2Bottom };
			Array.Sort(xs); Array.Sort(ys);

			return new ImageRect(xs[1], ys[1], xs[2] - xs[1], ys[2] - ys[1]);
		}

		/// <summary>
		/// Smallest rectangle covering both inputs. For (0,0,10,10) and (20,5,5,5), it spans from 0
		/// to 25 horizontally and from 0 to 10 vertically.
		/// </summary>
		public static ImageRect RectUnion(ImageRect r1, ImageRect r2)
		{
			int left = Math.Min(r1.X, r2.X);
			int top = Math.Min(r1.Y, r2.Y);
			int right = Math.Max(r1.X + r1.Width, r2.X + r2.Width);
			int bottom = Math.Max(r1.Y + r1.Height, r2.Y + r2.Height);

			return new ImageRect(left, top, right - left, bottom - top);
		}		
	}
}
