/*
 * Draws an atlas's child sprites with its own vertex buffer and a shared shader, so each sprite
 * carries its own vertex color. EnsureVertexBuffer reallocates the CPU arrays and GPU buffer
 * whenever the child count changes. DrawHierarchy then writes four vertices and six indices for
 * each visible sprite, uploads them and issues one draw call. Sprites here get top-down V
 * coordinates from CCSprite.SpriteWithAtlas, and the draw step flips V for each quad to match.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;


namespace lanritor
{
    public class CCSpriteAtlasExtended : CCSpriteAtlas
    {
        VertexBuffer _vertexBuffer;
        CCSpriteVertex[] _vertices;
        ushort[] _indices;

		/// <summary>
		/// One program for every instance, built by the first constructor. Attribute bindings 0, 1
		/// and 2 line up with the VertexFormat order and the stream numbers used in SetVertices.
		/// </summary>
		static ShaderProgram __sharedShader=null;

		public new static CCSpriteAtlasExtended create(string fileName)
		{
			return create (fileName, 0);
		}
    
		public new static CCSpriteAtlasExtended create(string fileName, int z)
		{
			fileName = "/Application/" + fileName;
			
			// Get the texture
			TextureInfo texture_info = CCTextureCache.Shared.AddImage (fileName, true);

            return new CCSpriteAtlasExtended(texture_info) { FileName = fileName };
        }
        /// <summary>
        /// Child count the buffers were last sized for; starts at 0.
        /// </summary>
        int _spritesCount=0;
    	public CCSpriteAtlasExtended(TextureInfo texture_info)
            : base(texture_info)
        {
			if( __sharedShader == null)
			{
				__sharedShader = new ShaderProgram("/Application/shaders/VertexTextureColor.cgx");
				__sharedShader.SetUniformBinding(0, "projViewMatrix");
				__sharedShader.SetAttributeBinding(0, "a_Position");
				__sharedShader.SetAttributeBinding(1, "a_TexCoord");
				__sharedShader.SetAttributeBinding(2, "a_Color");
			}
        }

		public void EnsureVertexBuffer()
		{
			int size=Children.Count;

			if(size == _spritesCount)
				return;

			_spritesCount=size;

			// Four corners and two triangles per child: 10 children give 40 vertices and 60
			// indices. All children are counted, visible or not.
			int vSize=size*4;
			int iSize=size*6;

			if (_vertexBuffer != null) _vertexBuffer.Dispose();
			_vertexBuffer = new VertexBuffer(
		        vSize, 
				iSize, 
				new VertexFormat[] { VertexFormat.Float2,VertexFormat.Float2,VertexFormat.Float4});
	        _vertices = new CCSpriteVertex[vSize];
			_indices = new ushort[iSize];
		}

		public override void DrawHierarchy()
        {
            if (!Visible) 	
				return;
			
			EnsureVertexBuffer ();
			
			PushTransform ();

			//
			// Setup State
			//
			var gl = Director.Instance.GL;
			gl.SetBlendMode (BlendMode);
			// Taken after PushTransform, so the matrix includes the atlas's own transform; each
			// sprite's transform is applied on the CPU below.
			Matrix4 mvp=gl.GetMVP();
			GraphicsContext gc=gl.Context;

			var _vertices = this._vertices;
			var _indices = this._indices;

			// Counts only visible sprites, so their data is packed from slot 0 with no gaps.
			int spriteIndex=-1;
			//
			// Fill Buffers needed for all sprites
			//

			foreach (CCSprite sp in Children)
			{
				if (!sp.Visible)
					continue;
				
				spriteIndex++;

				Matrix3 transf=sp.GetTransform();
				
				// quad corners
				TRS quad=sp.Quad;
				TRS uv=sp.UV;
				Vector2 w = quad.X;
				Vector2 h = quad.Y;
				
				// uv corners (tex coords)
				Vector2 uvw = uv.X;
				Vector2 uvh = uv.Y;

				// Transform the vertices of the quad by the current model matrix
				Vector4 p0 = new Vector4 (transform_point (ref transf, quad.T),     uv.T);
				Vector4 p1 = new Vector4 (transform_point (ref transf, quad.T+w),   uv.T + uvw);
				Vector4 p2 = new Vector4 (transform_point (ref transf, quad.T+h),   uv.T + uvh);
				Vector4 p3 = new Vector4 (transform_point (ref transf, quad.T+w+h), uv.T + uvw + uvh);


				// Always swaps V between bottom and top corners to turn the atlas's top-down V
				// into the orientation the quad expects.
				Common.Swap<float> (ref p0.W, ref p2.W);
				Common.Swap<float> (ref p1.W, ref p3.W);
				if (sp.FlipU)
				{
					Common.Swap<float> (ref p0.Z, ref p1.Z);
					Common.Swap<float> (ref p2.Z, ref p3.Z);
				}
				// FlipV swaps back, cancelling the default swap above.
				if (sp.FlipV)
				{
					Common.Swap<float> (ref p0.W, ref p2.W);
					Common.Swap<float> (ref p1.W, ref p3.W);
				}
				var F_BL=0;
				var F_BR=1;
				var F_TL=2;
				var F_TR=3;

				var indP=spriteIndex * 4;
				var indI=spriteIndex * 6;

				// 2 * float     (Position.XY)
				_vertices[indP + F_BL].pos = p0.Xy;
				_vertices[indP + F_BR].pos = p1.Xy;
				_vertices[indP + F_TL].pos = p2.Xy;
				_vertices[indP + F_TR].pos = p3.Xy;				
				// 2 * float (UV)
				_vertices[indP + F_BL].uv = p0.Zw;
				_vertices[indP + F_BR].uv = p1.Zw;
				_vertices[indP + F_TL].uv = p2.Zw;
				_vertices[indP + F_TR].uv = p3.Zw;
				// 4 * float  (Color rgba)
				Vector4 color;
				// Each sprite's own Color is copied to its four vertices, so tints apply per
				// sprite.
				_vertices[indP + F_BL].colors = color = sp.Color;
				_vertices [indP + F_BR].colors = color;
				_vertices[indP + F_TL].colors = color;
				_vertices[indP + F_TR].colors = color;

				// Two triangles per quad: (BL, BR, TL) and (TR, TL, BR). Indices are ushort, so
				// vertex numbers must stay within 65535.
				_indices [indI+0] = (ushort)(indP);
				_indices [indI+1] = (ushort)(indP+1);
				_indices [indI+2] = (ushort)(indP+2);

				_indices [indI+3] = (ushort)(indP+3);
				_indices [indI+4] = (ushort)(indP+2);
                _indices [indI+5] = (ushort)(indP+1);
			}

			_vertexBuffer.SetVertices(0, _vertices, 
				CCSpriteVertex.PosOffset, CCSpriteVertex.Size);
			_vertexBuffer.SetVertices(1, _vertices, 
				CCSpriteVertex.UVOffset, CCSpriteVertex.Size);
			_vertexBuffer.SetVertices(2, _vertices, 
				CCSpriteVertex.ColorOffset, CCSpriteVertex.Size);
			
			_vertexBuffer.SetIndices (_indices);
			gc.SetShaderProgram (__sharedShader);
			__sharedShader.SetUniformValue (0, ref mvp);
			gc.SetTexture (0, TextureInfo.Texture);
			gc.SetVertexBuffer (0, _vertexBuffer);

			// Draws only the visible sprites: 3 visible give 18 indices, none gives 0. Slots after
			// the last visible sprite are ignored.
			gc.DrawArrays (DrawMode.Triangles, 0, (spriteIndex+1) * 6);
			
			PopTransform ();
        }

		Vector2 transform_point(ref Matrix3 mat, Vector2 pos)
		{
			// Applies the 2D affine matrix: X=(2,0), Y=(0,2), Z=(10,5) maps (1,1) to (12,7).
			return mat.X.Xy * pos.X + mat.Y.Xy * pos.Y + mat.Z.Xy;
		}
    }

}
