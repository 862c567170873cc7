// Stand-in for the PSM SDK (Sce.PlayStation.Core.Imaging); PNG decoding is StbImageSharp's. Not Sony's code.
using System.IO;
using Sce.PlayStation.Core;
using StbImageSharp;

namespace Sce.PlayStation.Core.Imaging
{
	public struct ImageRect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public ImageRect(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
	}

	public struct ImageSize
	{
		public int Width;
		public int Height;

		internal ImageSize(int width, int height) { Width = width; Height = height; }
	}

	public class Image
	{
		private byte[] _file;
		private byte[] _pixels;

		public ImageSize Size { get; private set; }

		public Image(string path)
		{
			_file = File.ReadAllBytes(AppFiles.Find(path));
			ImageInfo info = ImageInfo.FromStream(new MemoryStream(_file)).Value;
			Size = new ImageSize(info.Width, info.Height);
		}

		public void Decode()
		{
			_pixels = ImageResult.FromMemory(_file, ColorComponents.RedGreenBlueAlpha).Data;
		}

		public byte[] ToBuffer()
		{
			return _pixels;
		}

		public void Dispose()
		{
			_file = null;
			_pixels = null;
		}
	}
}
