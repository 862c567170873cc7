/*
 * A rectangular goal area that counts fluid particles of its own color inside its image rectangle.
 * It reports full once that count reaches goalCount, which defaults to 100. Subclasses pick the
 * color, and the label center is the rectangle center shifted by the transform-center attributes.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;


namespace lanritor
{
    public class SBVolume : SBSceneObject
    {
        public int goalCount;
        public int count;
        
        protected CGRect _fluidRect;
        protected fgColor _color;
        protected bool _full;

        protected Vector2 _labelCenter;
        protected Vector2 _labelCenterOffset;
        
        public void initWithImage(FXSvgImage img, SBChipmunkSpace chipmunk, fgColor color)
        {
            count = 0;
            _fluidRect = img.rect;
            _color = color;
            goalCount = (int)img.floatAttributeValue("count", 100);
            _full = false;
            _radius = 0;
            
            _labelCenter = _fluidRect.Center + 
                            new Vector2(img.floatAttributeValue("transform-center-x", 0), 
                                        img.floatAttributeValue("transform-center-y", 0));
        }

        public override void actionStop()
        {
            count = 0;
        }
      
        public virtual bool isFull(Fluid fluid)
        {
            // Recounts from scratch on every call by scanning all particles, and leaves the result
            // in count for display.
            int particlesCount = fluid.particlesCount;
            count = 0;
            
            for (int i = 0; i < particlesCount; i++)
                if (_fluidRect.Contains(fluid.particles[i].pos) && fluid.particles[i].color == _color)
                    count++;
            
            return count >= goalCount;
        }
        
        public Vector2 labelCenter
        {
            get { return _labelCenter; }
        }
    }
}
