// Stand-in for the PSM SDK (Sce.PlayStation.Core): the math types the game calls. Not Sony's code.
using System;
using System.IO;

namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float x, float y) { X = x; Y = y; }
		public Vector2(float v) { X = v; Y = v; }

		public static Vector2 Zero { get { return new Vector2(0, 0); } }

		public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
		public float LengthSquared() { return X * X + Y * Y; }

		public static Vector2 Add(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 Subtract(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 Multiply(Vector2 a, float k) { return new Vector2(a.X * k, a.Y * k); }
		public static Vector2 Negate(Vector2 a) { return new Vector2(-a.X, -a.Y); }
		public static Vector2 Normalize(Vector2 a) { return a * (1f / a.Length()); }
		public static float Distance(Vector2 a, Vector2 b) { return (a - b).Length(); }
		public static float Dot(Vector2 a, Vector2 b) { return a.X * b.X + a.Y * b.Y; }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return Add(a, b); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return Subtract(a, b); }
		public static Vector2 operator -(Vector2 a) { return Negate(a); }
		public static Vector2 operator *(Vector2 a, float k) { return Multiply(a, k); }
	}

	public struct Vector3
	{
		internal float X, Y, Z;

		internal Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

		public Vector2 Xy { get { return new Vector2(X, Y); } }
	}

	public struct Vector4
	{
		internal float X;
		internal float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
		public Vector4(Vector2 xy, Vector2 zw) { X = xy.X; Y = xy.Y; Z = zw.X; W = zw.Y; }

		public float R { get { return X; } set { X = value; } }
		public float G { get { return Y; } set { Y = value; } }
		public float B { get { return Z; } set { Z = value; } }
		public float A { get { return W; } set { W = value; } }
		public Vector2 Xy { get { return new Vector2(X, Y); } }
		public Vector2 Zw { get { return new Vector2(Z, W); } }
	}

	/// <summary>
	/// Declares no members, unlike the PSM SDK's Matrix4, which holds sixteen float elements and
	/// matrix math.
	/// </summary>
	public struct Matrix4
	{
	}

	public struct UByte4
	{
		public byte X;
		public byte Y;
		public byte Z;
		public byte W;

		public UByte4(byte x, byte y, byte z, byte w) { X = x; Y = y; Z = z; W = w; }
	}

	/// <summary>
	/// Empty here, unlike the PSM SDK's Rectangle, which has X, Y, Width and Height.
	/// </summary>
	public struct Rectangle
	{
	}

	// "/Application/x" and plain relative paths name files in the program's folder, as on PSM.
	internal static class AppFiles
	{
		internal static string Find(string path)
		{
			string full = path.StartsWith("/Application/") ? path.Substring("/Application/".Length) : path;
			full = Path.Combine(AppContext.BaseDirectory, full);
			if (!File.Exists(full))
				throw new FileNotFoundException("file not found: " + path, path);
			return full;
		}
	}
}
