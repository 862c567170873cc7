/*
 * SBColorant whose color is set to yellow after the base setup has built its sprite and shape.
 */
using Polenter.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;

namespace lanritor
{
    public class SBColorantYellow : SBColorant
    {
		public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
		{
			base.initWithImage(img, def, chipmunk);
			color = fgColor.FG_YELLOW;
		}
    }
}
