/*
 * A volume whose collision area is a chipmunk circle or polygon shape built from an SVG path and
 * attached to its body, instead of a rectangle. Its fill state is pushed in through updateCount
 * rather than counted here, and isFull just reports the stored flag. actionStart and actionStop
 * clear the count, and step keeps the label anchored to the moving body.
 */
using Sce.PlayStation.Core;
namespace lanritor
{
    public class SBPolyVolume : SBVolume
    {
        public override void initWithPath(FXSvgPath path, SBChipmunkSpace chipmunk)
        {
            count = 0;
            _fluidRect = CGRect.Empty;
            goalCount = (int)path.floatAttributeValue("count", 100);
            _full = false;
            _radius = 0;
            
            pos = path.bb.Center;
            _color = SBColorHelpers.sbColorFromName(path.attributeValue("oil_color"));
            
            _body.p = pos;
            
            CPShape s = SBChipmunkHelpers.CircleOrPolyShapeFromPath(_body, path, _body.p, 10f);
            
            // If no shape comes back, the method returns before the collision type, label offset
            // and label center are set.
            if (s == null)
            {
                return;
            }
            
            s.collision_type = sbCollisionTypes.SB_VOLUME_COLLISION;
            s.data = this;
            // Collision handlers can reach this volume through data and its fluid color through e,
            // cast to a byte.
            s.e = (byte)_color;
            
            chipmunk.space.AddShape(s);
            
            _labelCenterOffset = new Vector2(path.floatAttributeValue("transform-center-x", 0), path.floatAttributeValue("transform-center-y", 0));
            _labelCenter = _body.p + _labelCenterOffset;
        }

        public override void actionStart()
        {
            count = 0;
            _full = false;
        }

        public override void actionStop()
        {
            count = 0;
            _full = false;
        }

        public override void step(float dt, Fluid fluid)
        {
            _labelCenter = _body.p + _labelCenterOffset;
        }

        public void updateCount(int c)
        {
            count = c;
            // Example: with goalCount 100, c = 99 leaves _full false, and c = 100 or more sets it.
            _full = (count >= goalCount);
        }

        public override bool isFull(Fluid fluid)
        {
            return _full;
        }
    }
}
