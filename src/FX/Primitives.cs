/*
 * Describes interleaved vertex layouts for sprite and particle rendering. Each struct carries its
 * fields plus static byte sizes and offsets that describe one vertex as packed float or byte data.
 * Sizes follow the platform types: Vector2 is two floats (8 bytes), Vector4 is four floats (16
 * bytes) and UByte4 is four bytes. Offsets are the running sum of the sizes of the preceding
 * fields.
 */
using Sce.PlayStation.Core;

namespace lanritor
{
	public struct CCPointSprite
	{
		public Vector2 	pos;		
		public Vector4   colors;	
		public float	size;         

		/// <summary>
		/// Any change to a field's type must update its size here. Size and the offsets are
		/// computed from these values once, during static initialization.
		/// </summary>
		public static int PosSize = 8; //sizeof(pos);
		public static int ColorSize = 16; //sizeof(colors);
		public static int SizeSize = 4; //sizeof(size);
		/// <summary>
		/// 8 + 16 + 4 = 28 bytes per point sprite, with size at offset 24.
		/// </summary>
		public static int Size = PosSize + ColorSize + SizeSize; //sizeof(CCPointSprite);

		public static int PosOffset = 0; //offsetof(CCPointSprite, pos);
		public static int ColorOffset = PosSize; //offsetof(CCPointSprite, colors);
		public static int SizeOffset = PosSize + ColorSize; //offsetof(CCPointSprite, size);
	}

	public struct CCPosColorSprite
	{
		public Vector2 	pos;		
		public UByte4   colors;	

		public static int PosSize = 8; //sizeof(pos);
		public static int ColorSize = 4; //sizeof(colors);
		/// <summary>
		/// 8 + 4 = 12 bytes, with the color bytes at offset 8.
		/// </summary>
		public static int Size = PosSize + ColorSize; //sizeof(CCPosColorSprite);

		public static int PosOffset = 0; //offsetof(CCPosColorSprite, pos);
		public static int ColorOffset = PosSize; //offsetof(CCPosColorSprite, colors);
	}

	public struct CCSpriteVertex
	{
		public Vector2 pos;
		public Vector2 uv;
		public Vector4 colors;

		public static int PosSize = 8; //sizeof(pos);
		public static int UVSize = PosSize; //sizeof(uv);
		public static int ColorSize = 16; //sizeof(colors);
		/// <summary>
		/// 8 + 8 + 16 = 32 bytes: position at 0, uv at 8, color at 16.
		/// </summary>
		public static int Size = PosSize + UVSize + ColorSize; //sizeof(CCSpriteVertex);

		public static int PosOffset = 0; //offsetof(CCSpriteVertex, pos);
		public static int UVOffset = PosSize; //offsetof(CCSpriteVertex, uv);
		public static int ColorOffset = PosSize + UVSize; //offsetof(CCSpriteVertex, colors);
	}
}
