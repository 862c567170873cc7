/*
 * Builds sprites and labels from named atlas regions and from SVG image and text nodes, and adds
 * border sprites at the sides of the view. Each sprite path looks up a pixel rectangle by name in
 * SBShared.Map, creates a CCSprite on the given atlas, applies SETTINGS.spriteScale and adds it to
 * the atlas at the given z. Rotated SVG nodes are moved from a corner position to a centred pivot
 * by stepping half the width and half the height along two directions taken from the node's
 * rotation. The border helpers only act when SETTINGS.ScreenOffset.X is positive.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
    public class FXSpriteHelper
    {
        public static CCSprite spriteFromName(string spriteName, CCSpriteAtlas atlas)
        {
            return spriteFromName(spriteName, atlas, 0, 0);
        }
        public static CCSprite spriteFromName(string spriteName, CCSpriteAtlas atlas, int z)
        {
            return spriteFromName(spriteName, atlas, z, 0);
        }
        public static CCSprite spriteFromName(string spriteName, CCSpriteAtlas atlas, int z, int texturePadding)
        {
            // Padding shrinks the region evenly on all sides: rect (10,20,50,40) with padding 2
            // becomes (12,22,46,36).
            ImageRect frame = SBShared.Map.rectForNamedSprite(spriteName);
            frame.X += texturePadding;
            frame.Y += texturePadding;
            frame.Width -= texturePadding*2;
            frame.Height -= texturePadding*2;
            CCSprite sprite = CCSprite.SpriteWithAtlas(atlas, frame);
            sprite.scale = SETTINGS.spriteScale;
            atlas.AddChild(sprite, z);

            return sprite;
        }
        /// <summary>
        /// No padding here; rect only gives the target area, and the sprite is centred in it.
        /// </summary>
        public static CCSprite spriteFromName(string spriteName, ImageRect rect, CCSpriteAtlas atlas, int z)
        {
            CCSprite sprite = CCSprite.SpriteWithAtlas(atlas, SBShared.Map.rectForNamedSprite(spriteName));
            sprite.anchorPoint = new Vector2(0.5f, 0.5f);
            sprite.scale = SETTINGS.spriteScale;
            // The centre of rect: (100,50) with size 40x20 gives (120,60).
            sprite.position = new Vector2(rect.X + rect.Width * 0.5f, rect.Y + rect.Height * 0.5f);
            atlas.AddChild(sprite, z);

            return sprite;
        }
        public static CCSprite spriteFromTransformedImageNode(FXSvgImage img, CCSpriteAtlas atlas)
        {
            return spriteFromTransformedImageNode(img, atlas, 0);
        }
        public static CCSprite spriteFromTransformedImageNode(FXSvgImage img, CCSpriteAtlas atlas, int z)
        {
            // The image node's path is used as the sprite's region name; this also applies the
            // scale and adds the sprite to the atlas.
            CCSprite sprite = spriteFromName(img.path, atlas, z);

            Vector2 unitX = CCMath.ccpForAngle(-img.rotation);
            // The second direction is the angle of the first minus CCMath.M_PI_2, so pos is offset
            // by half the width along one and half the height along the other.
            Vector2 unitY = CCMath.ccpForAngle(-img.rotation - CCMath.M_PI_2);

            Vector2 pos = Vector2.Add(img.pos, Vector2.Multiply(unitX, img.rect.width * 0.5f));
            pos = Vector2.Add(pos, Vector2.Multiply(unitY, img.rect.height * 0.5f));

            sprite.anchorPoint = new Vector2(0.5f, 0.5f);
            sprite.position = pos;
            // The rotation setter negates, so Angle ends up as -img.rotation, the same angle unitX
            // was built from.
            sprite.rotation = CCMath.RadiansToDegrees(img.rotation);
            sprite.scale = SETTINGS.spriteScale;

            return sprite;
        }
        public static CCBMFontLabel labelFromNode(FXSvgText txt, string font, Node parent, int z)
        {
            // Builds the hint key from the text: "Press X!" becomes "Press_X_", then "Press_X"
            // after the trim, so the key is "Hint_Press_X".
            string stringID = "Hint_" + System.Text.RegularExpressions.Regex.Replace(txt.Text, "(\\W)+", "_").Trim(new char[]{'_'});
            // getHintTextById returns an unknown ID unchanged, so the ?? "" only applies if a
            // stored value is null.
            string str = AppResources.RES.getHintTextById(stringID) ?? "";
            CCBMFontLabel label = CCBMFontLabel.create(str, font);
            parent.AddChild(label, z);

            Vector2 unitX = CCMath.ccpForAngle(-txt.rotation);
            Vector2 unitY = CCMath.ccpForAngle(-txt.rotation - CCMath.M_PI_2);

            // The label's width and height are measured before ScaleXY is set, so they are
            // multiplied by spriteScale here. Unlike the image version, the height step is
            // subtracted along unitY.
            Vector2 pos = Vector2.Add(txt.pos, Vector2.Multiply(unitX, label.width * 0.5f * SETTINGS.spriteScale));
            pos = Vector2.Subtract(pos, Vector2.Multiply(unitY, label.height * 0.5f * SETTINGS.spriteScale));

            label.anchorPoint = new Vector2(0.5f, 0.5f);
            label.position = pos;
            label.rotation = CCMath.RadiansToDegrees(txt.rotation);
            label.ScaleXY = SETTINGS.spriteScale;

            return label;
        }
        public static void addScreenBorders(string borderName, string boxName, CCSpriteAtlas atlas, int z)
        {
            if (SETTINGS.ScreenOffset.X > 0)
            {
                // Three sprites per side: two black boxes and a border.
                CCSprite box_Left_1 = FXSpriteHelper.spriteFromName(boxName, atlas, z);
                CCSprite box_Left_2 = FXSpriteHelper.spriteFromName(boxName, atlas, z);
                CCSprite border_Left = FXSpriteHelper.spriteFromName(borderName, atlas, z);

                CCSprite box_Right_1 = FXSpriteHelper.spriteFromName(boxName, atlas, z);
                CCSprite box_Right_2 = FXSpriteHelper.spriteFromName(boxName, atlas, z);
                CCSprite border_Right = FXSpriteHelper.spriteFromName(borderName, atlas, z);



                // Anchored on its right edge, so the box extends left from x -0.5. The scaleY
                // multiplier applies on top of the spriteScale that spriteFromName already set.
                box_Left_1.anchorPoint = new Vector2(1, 0.5f);
                box_Left_1.position = new Vector2(-0.5f, 160);
                box_Left_1.scaleY *= 27;
                box_Left_2.anchorPoint = new Vector2(1, 0.5f);
                // The second box starts half of the first box's scaled width further out. Its
                // scaleX grows with the offset: ScreenOffset.X = 40 doubles it.
                box_Left_2.position = new Vector2(-box_Left_1.width * SETTINGS.spriteScale * (0.5f), 160);
                box_Left_2.scaleY *= 27;
                box_Left_2.scaleX *= SETTINGS.ScreenOffset.X/20;

                // Turned 90 degrees with the anchor at its bottom centre, so its base sits at x
                // -1.
                border_Left.rotation = 90;
                border_Left.anchorPoint = new Vector2(0.5f, 0);
                border_Left.position = new Vector2(-1f, 160);
                
         
                // The right side mirrors the left, anchored on the left edge from x 481 outward.
                box_Right_1.anchorPoint = new Vector2(0, 0.5f);
                box_Right_1.position = new Vector2(481, 160);
                box_Right_1.scaleY *= 27;
                box_Right_2.anchorPoint = new Vector2(0, 0.5f);
                box_Right_2.position = new Vector2(481 + box_Right_1.width * SETTINGS.spriteScale * (0.5f), 160);
                box_Right_2.scaleY *= 27;
                box_Right_2.scaleX *= SETTINGS.ScreenOffset.X/20;

                border_Right.rotation = -90;
                border_Right.anchorPoint = new Vector2(0.5f, 0);
                border_Right.position = new Vector2(481, 160);
            }
        }
        public static void addScreenBordersFromResFiles(Scene parent, int z)
        {
            if (SETTINGS.ScreenOffset.X > 0)
            {
                // Standalone textures rather than atlas regions. Each sprite keeps its FileName,
                // so leaving the scene asks the cache to remove that texture. The boxes keep scale
                // 1, while the borders get spriteScale.
                CCSprite box_Left_1 = CCSprite.create("res/black_box.png");
                CCSprite box_Left_2 = CCSprite.create("res/black_box.png");
                CCSprite border_Left = CCSprite.create("res/oil_border.png");
                border_Left.scale = SETTINGS.spriteScale;

                CCSprite box_Right_1 = CCSprite.create("res/black_box.png");
                CCSprite box_Right_2 = CCSprite.create("res/black_box.png");
                CCSprite border_Right = CCSprite.create("res/oil_border.png");
                border_Right.scale = SETTINGS.spriteScale;

                parent.AddChild(box_Left_1, z);
                parent.AddChild(box_Left_2, z);
                parent.AddChild(border_Left, z);

                parent.AddChild(box_Right_1, z);
                parent.AddChild(box_Right_2, z);
                parent.AddChild(border_Right, z);


                // Same layout as addScreenBorders, with positions a pixel further out.
                box_Left_1.anchorPoint = new Vector2(1, 0.5f);
                box_Left_1.position = new Vector2(-1, 160);
                box_Left_1.scaleY *= 27;
                box_Left_2.anchorPoint = new Vector2(1, 0.5f);
                box_Left_2.position = new Vector2(-box_Left_1.width * SETTINGS.spriteScale * (0.5f), 160);
                box_Left_2.scaleY *= 27;
                box_Left_2.scaleX *= SETTINGS.ScreenOffset.X/20;

                border_Left.rotation = 90;
                border_Left.anchorPoint = new Vector2(0.5f, 0);
                border_Left.position = new Vector2(-2f, 160);
                
                box_Right_1.anchorPoint = new Vector2(0, 0.5f);
                box_Right_1.position = new Vector2(481, 160);
                box_Right_1.scaleY *= 27;
                box_Right_2.anchorPoint = new Vector2(0, 0.5f);
                box_Right_2.position = new Vector2(481 + box_Right_1.width * SETTINGS.spriteScale * (0.5f), 160);
                box_Right_2.scaleY *= 27;
                box_Right_2.scaleX *= SETTINGS.ScreenOffset.X/20;

                border_Right.rotation = -90;
                border_Right.anchorPoint = new Vector2(0.5f, 0);
                border_Right.position = new Vector2(482, 160);
            }
        }
    }
}
