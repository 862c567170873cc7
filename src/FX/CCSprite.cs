/*
 * Wraps a textured quad node built from one of two sources: a standalone image loaded through
 * CCTextureCache, or a sub-rectangle of a shared atlas texture. Both factories set the quad size,
 * centre the sprite on a middle pivot, and store its pixel size in width and height. The lowercase
 * properties map a second set of conventions onto the node's fields, such as 0–255 opacity and
 * negated degrees for rotation. Atlas sprites keep the atlas size so TexCoords can later point
 * them at another region using the same UV rules.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	public class CCSprite : SpriteUV
	{
		/// <summary>
		/// Only create sets this, and it holds the full prefixed path. OnExit uses it to release
		/// the cached texture, so atlas sprites, which leave it null, never release the shared
		/// atlas texture.
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// Pixel size measured once by CalcSizeInPixels when the sprite is made; later scale
		/// changes do not update it.
		/// </summary>
		public float width;
		public float height;

		public static CCSprite SpriteWithFile(string fileName)
		{
			return CCSprite.create (fileName);
		}
		
		public static CCSprite create(string fileName)
		{
			// Paths are made absolute under /Application/, so callers pass e.g.
			// "res/black_box.png".
			fileName = "/Application/" + fileName;
			
			// Get the texture
			TextureInfo texture_info = CCTextureCache.Shared.AddImage (fileName, true);
			
			// Create the mesh
			CCSprite mesh = new CCSprite () { TextureInfo = texture_info };
			mesh.FileName = fileName;
			
			// Compute the texture coordinates
			mesh.Quad.S = texture_info.TextureSizef;
	
			// Center sprite
			mesh.CenterSprite ();
			mesh.Pivot = new Vector2 (0.5f, 0.5f);
			
			Vector2 size = mesh.CalcSizeInPixels();
			mesh.width = size.X;
			mesh.height = size.Y;
			return mesh;
		}
		
		/// <summary>
		/// Set only for CCSpriteAtlasExtended atlases, so TexCoords reuses the same V convention
		/// the sprite was built with.
		/// </summary>
		private bool _inExtendedAtlas = false;

		/// <summary>
		/// Atlas texture size in pixels, used as the UV divisor by TexCoords. These stay zero on
		/// sprites from create, so TexCoords needs a sprite made by SpriteWithAtlas.
		/// </summary>
		public float atlasW;
		public float atlasH;
		public static CCSprite SpriteWithAtlas(CCSpriteAtlas atlas, ImageRect rect)
		{
			CCSprite mesh = new CCSprite () { TextureInfo = atlas.TextureInfo};
			
			// Compute the texture bounds
			float w = atlas.TextureInfo.TextureSizef.X;
			float h = atlas.TextureInfo.TextureSizef.Y;
			bool isExtended = atlas as CCSpriteAtlasExtended != null;
			Bounds2 b;
			if(!isExtended)
			{
				// V is flipped from top-down pixel rows to bottom-up UV: with a 256x256 atlas and
				// a rect at (32,0) sized 64x64, min is (0.125, 0.75) and max is (0.375, 1).
				b = new Bounds2(
					new Vector2 (rect.X / w, 1 - (rect.Y + rect.Height) / h),
					new Vector2 ((rect.X + rect.Width) / w, 1 - rect.Y / h));
			}
			else
			{
				// Extended atlases keep top-down V (the same rect gives (0.125,0) to
				// (0.375,0.25)); CCSpriteAtlasExtended.DrawHierarchy swaps V between top and
				// bottom corners when it draws.
				b = new Bounds2(
					new Vector2 (rect.X / w, rect.Y / h),
					new Vector2 ((rect.X + rect.Width) / w, (rect.Y + rect.Height) / h));
				mesh._inExtendedAtlas = true;
			}
			
			// Set position and texture
			mesh.Quad.S = new Vector2 (rect.Width, rect.Height);
			mesh.UV = new TRS (b);

			mesh.atlasW=w;
			mesh.atlasH=h;

			mesh.Pivot = new Vector2(0.5f, 0.5f);
			mesh.CenterSprite ();
			mesh.Color = Colors.White;

			Vector2 size = mesh.CalcSizeInPixels();
			mesh.width = size.X;
			mesh.height = size.Y;
			return mesh;
		}

		/// <summary>
		/// Adds only the quad and UV, with no matrix; the next method also passes the node's
		/// GetTransform so the renderer applies it per sprite.
		/// </summary>
		public void override_internal_draw ()
		{
			SpriteRenderer sr = Director.Instance.SpriteRenderer;
			sr.FlipU = FlipU;
			sr.FlipV = FlipV;
			sr.AddSprite (ref Quad, ref UV);
		}

		public void override_internal_draw_cpu_transform ()
		{
			SpriteRenderer sr = Director.Instance.SpriteRenderer;
			sr.FlipU = FlipU;
			sr.FlipV = FlipV;
			Matrix3 transform = GetTransform ();
			sr.AddSprite (ref Quad, ref UV, ref transform);
		}

        /// <summary>
        /// Releases this sprite's texture from the cache when it leaves the scene; skipped for
        /// atlas sprites, which have no FileName.
        /// </summary>
        public override void OnExit() {
            base.OnExit();
            if (!string.IsNullOrEmpty(FileName))
                CCTextureCache.Shared.RemoveTextureByName(FileName);
        }



		//
		// BRIDGED PROPERTIES
		//

		public float opacity{
			// Converts between the 0–255 scale and the 0–1 alpha: setting 127.5 stores A = 0.5.
			get { return Color.A*255; }
			set { Color.A = value/255.0f; }
		}
		
		public float floatOpacity{
			get { return Color.A; }
			set { Color.A = value; }
		}
		
		public float scale{
			get { return Scale.X; }
			set { Scale = new Vector2(value); }
		}
		
		public float scaleX{
			get { return Scale.X; }
			set { Scale = new Vector2(value, Scale.Y); }
		}
		
		public float scaleY{
			get { return Scale.Y; }
			set { Scale = new Vector2(Scale.X, value); }
		}

		public int z{
			get { return this.Order; }
		}
		
		/// <summary>
		/// The setter also recentres Quad on the new pivot, so the geometry shifts around Position.
		/// </summary>
		public Vector2 anchorPoint{
			get { return Pivot; }
			set { Pivot = value; Quad.Centering(value);}
		}

		public Vector2 position{
			get { return Position;  }
			set { Position = value; }
		}
		
		public float rotation{
			// Degrees with the sign reversed: setting rotation to 90 stores Angle = -π/2 radians,
			// and reading it back gives 90.
			get { return -CCMath.RadiansToDegrees(Angle); }
			set { Angle = CCMath.DegreesToRadians(-value); }
		}

		public bool visible{
			get { return this.Visible; }
			set { this.Visible = value; }
		}

        public Vector2 positionInString=new Vector2(0f, 0f);

		/// <summary>
		/// Write-only, and uses the same UV formulas as SpriteWithAtlas, chosen by _inExtendedAtlas
		/// and divided by atlasW/atlasH.
		/// </summary>
		public ImageRect TexCoords{
			set{
				Bounds2 b;

				if(!_inExtendedAtlas)
				{
					b = new Bounds2(
						new Vector2 (value.X / atlasW, 1 - (value.Y + value.Height) / atlasH),
						new Vector2 ((value.X + value.Width) / atlasW, 1 - value.Y / atlasH));
				}
				else
				{
					b = new Bounds2(
						new Vector2 (value.X / atlasW, value.Y / atlasH),
						new Vector2 ((value.X + value.Width) / atlasW, (value.Y + value.Height) / atlasH));
				}
				
				Quad.S = new Vector2 (value.Width, value.Height);
				UV = new TRS (b);

				// Quad.S was just replaced, so the quad is recentred on the current pivot.
				Quad.Centering(Pivot);
			}
		}
	}
}
