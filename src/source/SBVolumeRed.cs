/*
 * Volume preset that passes FG_RED to the shared image initializer, so only red particles count
 * toward its goal.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
    public class SBVolumeRed : SBVolume
    {
        public override void initWithImage(FXSvgImage img, SBChipmunkSpace chipmunk)
        {
            initWithImage(img, chipmunk, fgColor.FG_RED);
        }
    }
}
