// Stand-in for the PSM SDK (Sce.PlayStation.Core.Graphics): a 960x544 screen; GPU calls do nothing. Not Sony's code.
using System;
using Sce.PlayStation.Core;
using StbImageSharp;

namespace Sce.PlayStation.Core.Graphics
{
	public struct Color
	{
	}

	public enum VertexFormat { Float, Float2, Float4, UByte4N }

	public enum DrawMode { Points, Triangles }

	public class FrameBuffer
	{
		public int Width { get; private set; }
		public int Height { get; private set; }

		internal FrameBuffer(int width, int height) { Width = width; Height = height; }
	}

	public class GraphicsContext
	{
		internal const int ScreenWidth = 960, ScreenHeight = 544;

		public FrameBuffer Screen { get; private set; }

		public GraphicsContext() { Screen = new FrameBuffer(ScreenWidth, ScreenHeight); }

		public void SetClearColor(Vector4 color) { }
		public void SetShaderProgram(ShaderProgram program) { }
		public void SetTexture(int index, Texture2D texture) { }
		public void SetVertexBuffer(int index, VertexBuffer buffer) { }
		public void DrawArrays(DrawMode mode, int first, int count) { }
	}

	public class Texture2D
	{
		internal int Width { get; private set; }
		internal int Height { get; private set; }

		public Texture2D(string path, bool mipmap)
		{
			// Only the image size is read; unlike the SDK's Texture2D, no pixels are loaded onto
			// the GPU.
			using (var stream = System.IO.File.OpenRead(AppFiles.Find(path)))
			{
				ImageInfo info = ImageInfo.FromStream(stream).Value;
				Width = info.Width;
				Height = info.Height;
			}
		}
	}

	public class ShaderProgram
	{
		public ShaderProgram(string path) { AppFiles.Find(path); }

		public void SetUniformBinding(int index, string name) { }
		public void SetAttributeBinding(int index, string name) { }
		public void SetUniformValue(int index, ref Matrix4 value) { }
		public void SetUniformValue(int index, ref Vector4 value) { }
		public void SetUniformValue(int index, float value) { }
		public void Dispose() { }
	}

	public class VertexBuffer
	{
		public VertexBuffer(int vertexCount, params VertexFormat[] formats) { }
		public VertexBuffer(int vertexCount, int indexCount, params VertexFormat[] formats) { }

		public void SetVertices(Array vertices) { }
		public void SetVertices(int stream, Array vertices, int offset, int stride) { }
		public void SetIndices(ushort[] indices) { }
		public void Dispose() { }
	}
}
