/*
 * Menu button built from an SVG group. It looks up its sprite, places it 30 units right of the
 * group's position, and on tap plays a sound and invokes the group's "selector" delegate on the
 * container's observer. Hits are tested against a rectangle fixed at setup, and hiding the sprite
 * disables it.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;

namespace lanritor
{
    public class SBControlButton : SBSceneObject
    {
		public string name;
		private FXDelegate<SBSceneForMenu> _selector;

		public override void initWithGroup(FXSvgGroup group, SBChipmunkSpace chipmunk)
		{
		    tapable = true;
            SBObjectDefinition def = new SBObjectDefinition(group);

            name = AppResources.spriteNameFor(def.spriteName);

			CCSpriteAtlas atlas = SBShared.Shared().atlasForSprite(name);
			sprite = FXSpriteHelper.spriteFromName(name, atlas,SETTINGS.NEXT_CUSTOM_OBJECTS_Z);
			moveTo(Vector2.Add(def.position, new Vector2(30,0)), false);
			
			_selector = new FXDelegate<SBSceneForMenu>(group.attributeValue("selector"),group.attributeValue("selector_arg"));
			_radius = 0f;

			// The rect is the scaled sprite centred on its position. For example, a 100×40 sprite
			// at scale 1 centred at (240,160) gives X 190, Y 140.
			_rect.Width = (int)(sprite.width * sprite.scale);
			_rect.Height = (int)(sprite.height * sprite.scale);
			_rect.X = (int)(sprite.position.X - _rect.Width * 0.5f);
			_rect.Y = (int)(sprite.position.Y - _rect.Height * 0.5f);
		}

		private ImageRect _rect;
		public ImageRect DebugRect
		{
			get
			{
				return _rect;
			}
		}

		public override bool objectContainsPoint (Vector2 p)
		{
			if(!sprite.visible) return false;
			return CCMath.pointInRect(_rect, p);
		}
		
		public override void onStartTouch(Vector2 position)
		{
			// Enlarged by 10% while touched; onStopTouch and onTap restore the base scale.
			sprite.scale = 1.1f * SETTINGS.spriteScale;
		}
		
		public override void onStopTouch(Vector2 position)
		{
			sprite.scale = SETTINGS.spriteScale;
		}
		
		public override void onTap(Vector2 p, bool withDrag)
		{
			SBSounds.play(sbSoundTypes.SOUND_TAP);
			onStopTouch(Vector2.Zero);
			_selector.invoke(container.observer);
		}
		
		public bool enable
		{
			get{ return sprite.visible;}
			set{ sprite.visible = value;}
		}
    }
}
