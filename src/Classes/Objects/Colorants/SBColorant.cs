/*
 * Scene object that carries a colour. It builds a sprite at the custom-object Z and adds a
 * colorant-collision shape pointing back at itself. It turns or orbits the body and sprite
 * together, and subclasses fill in color.
 */
using Polenter.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;

namespace lanritor
{
    public class SBColorant : SBSceneObject
    {
		public uint colorantID;
		
		public fgColor color;
		
		public override void initWithImage(FXSvgImage img, SBObjectDefinition def, SBChipmunkSpace chipmunk)
		{
			_initialZ = SETTINGS.NEXT_CUSTOM_OBJECTS_Z;
			objectID = string.Copy(img.nodeID);
			createSprite(img, def);
			CPShape shape = def.addShapesToBodyAndReturnOfType(sbCollisionTypes.SB_COLORANT_COLLISION,_body,chipmunk.space);
			shape.data = this;
			// Only colorants with a positive "active" attribute get a 30-unit hit circle; all
			// others get radius 0.
			_radius = ((img.floatAttributeValue("active", 0) > 0) ? 30 : 0);
		}

        public override void rotate(float da)
        {
			_body.Angle = _body.a + da;
			sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
		}

        public override void appendAngle(float a, Vector2 rotationPos)
        {
			Vector2 newPos = FXGeometry.fxRotatePoint(_body.p, rotationPos, a);
			setPosition(newPos);
			_body.Angle = _body.a + a;
			sprite.rotation = CCMath.RadiansToDegrees(-_body.a);
		}
		
		/// <summary>
		/// Leaves pos untouched, unlike moveTo.
		/// </summary>
		private void setPosition(Vector2 p)
		{
			sprite.position = p;
			_body.p = p;
		}
    }
}
