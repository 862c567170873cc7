/*
 * Wind element of type SB_SCENE_CIRCLE_WIND_1, created by reflection from its SVG name and set up
 * entirely from its object definition.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Polenter.Serialization;

namespace lanritor
{
    public class SBCircleWind1 : SBWindElement
    {
        public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
        {
            // Only def and chipmunk are passed on; the image is ignored.
            this.initWithDef(def, chipmunk, sbSceneObjectType.SB_SCENE_CIRCLE_WIND_1);
        }
        
        public SBCircleWind1()
        {
        }
    }
}
