/*
 * Loads one atlas texture through the cache and draws all of its child sprites in one
 * SpriteRenderer batch. create prefixes /Application/ and keeps the full path in FileName, which
 * OnExit hands back to the cache for removal. DrawHierarchy pushes the atlas transform, then feeds
 * each visible child's quad, UV, flip flags and transform into a single BeginSprites/EndSprites
 * pair.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	public class CCSpriteAtlas : SpriteList
	{
		public string FileName { get; set; }
		public static CCSpriteAtlas create(string fileName)
		{
			return create (fileName, 0.0f);
		}

		public static CCSpriteAtlas create(string fileName, float z)
		{
			fileName = "/Application/" + fileName;
			
			// Get the texture
			TextureInfo texture_info = CCTextureCache.Shared.AddImage (fileName, true);

            return new CCSpriteAtlas(texture_info) { FileName = fileName };
		}

        public CCSpriteAtlas(TextureInfo texture_info)
            : base(texture_info)
        {
        }

        public override void OnExit() {
            base.OnExit();
            CCTextureCache.Shared.RemoveTextureByName(FileName);
        }

        public override void DrawHierarchy()
        {
            if (!Visible) 	
				return;

			PushTransform ();
			
			Director.Instance.GL.SetBlendMode (BlendMode);
			// Only the atlas's own Color goes to the shader; per-child colors are not passed to
			// the renderer.
			Shader.SetColor (ref Color);
			
			SpriteRenderer sr = Director.Instance.SpriteRenderer;
			// Children.Count is given as the batch size, including invisible children that are
			// skipped below.
			sr.BeginSprites (TextureInfo, Shader, Children.Count);
			// The foreach casts every child to CCSprite, so a child of any other type throws
			// InvalidCastException.
			foreach (CCSprite child in Children)
			{
				if (!child.Visible)
					continue;
				
				Matrix3 transform = child.GetTransform ();
				sr.FlipU = child.FlipU;
				sr.FlipV = child.FlipV;
				sr.AddSprite (ref child.Quad, ref child.UV, ref transform);
			}
			sr.EndSprites ();

			PopTransform ();

        }
		
    }
}
