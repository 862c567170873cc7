// Stand-in for the PSM SDK (Sce.PlayStation.HighLevel.GameEngine2D.Base): textures, sprite geometry; drawing does
// nothing. Not Sony's code.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	public struct Matrix3
	{
		public Vector3 X;
		public Vector3 Y;
		public Vector3 Z;

		internal Matrix3(Vector3 x, Vector3 y, Vector3 z) { X = x; Y = y; Z = z; }
	}

	public struct Bounds2
	{
		internal Vector2 Min, Max;

		public Bounds2(Vector2 min, Vector2 max) { Min = min; Max = max; }
	}

	// A quad: origin T, size S (never rotated by the game).
	public struct TRS
	{
		public Vector2 T;
		public Vector2 S;

		internal static TRS Quad0_1 { get { return new TRS(new Bounds2(Vector2.Zero, new Vector2(1f))); } }

		public TRS(Bounds2 bounds) { T = bounds.Min; S = bounds.Max - bounds.Min; }

		public Vector2 X { get { return new Vector2(S.X, 0); } }
		public Vector2 Y { get { return new Vector2(0, S.Y); } }

		public void Centering(Vector2 normalized_pos)
		{
			T = -new Vector2(S.X * normalized_pos.X, S.Y * normalized_pos.Y);
		}
	}

	public static class Colors
	{
		public static readonly Vector4 White = new Vector4(1f, 1f, 1f, 1f);
		public static readonly Vector4 Black = new Vector4(0f, 0f, 0f, 1f);
		public static readonly Vector4 Grey20 = new Vector4(0.2f, 0.2f, 0.2f, 1f);
	}

	public static class Common
	{
		public static void Swap<T>(ref T a, ref T b)
		{
			T t = a;
			a = b;
			b = t;
		}
	}

	public class TextureInfo
	{
		public Texture2D Texture { get; private set; }
		public Vector2 TextureSizef { get { return new Vector2(Texture.Width, Texture.Height); } }

		public TextureInfo(Texture2D texture) { Texture = texture; }

		public void Dispose() { }
	}

	public struct BlendMode
	{
	}

	public class SpriteRenderer
	{
		public class DefaultShader
		{
			internal DefaultShader() { }

			public void SetColor(ref Vector4 value) { }
		}

		public bool FlipU { get; set; }
		public bool FlipV { get; set; }

		/// <summary>
		/// Draws nothing here, unlike the SDK, where it adds the quad to the current sprite batch.
		/// </summary>
		public void AddSprite(ref TRS quad, ref TRS uv) { }
		public void AddSprite(ref TRS quad, ref TRS uv, ref Matrix3 modelview) { }
		public void BeginSprites(TextureInfo texture_info, DefaultShader shader, int num_sprites) { }
		public void EndSprites() { }
	}

	public class GraphicsContextAlpha
	{
		public GraphicsContext Context { get; private set; }

		internal GraphicsContextAlpha(GraphicsContext context) { Context = context; }

		/// <summary>
		/// Returns an all-zero matrix, unlike the SDK's current model-view-projection.
		/// </summary>
		public Matrix4 GetMVP() { return new Matrix4(); }
		public void SetBlendMode(BlendMode mode) { }
	}
}
