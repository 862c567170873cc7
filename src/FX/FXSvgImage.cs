using System.IO;
using System.Xml.Linq;
using Sce.PlayStation.Core;

namespace lanritor
{
	// <image>: path = href's file name without folder and extension; rect = box around the transformed
	// centre (bottom-left origin, untransformed size); pos = transformed top-left corner; rotation clockwise.
	public class FXSvgImage : FXSvgNode
	{
		public string path = "";
		public CGRect rect;
		public Vector2 pos;
		public float rotation;
		public FXSvgColor color;       // SBTube and SBObjectDefinition copy these; no level gives a fill or
		public FXSvgColor strokeColor; // a stroke, and nothing draws with them, so they stay unset

		internal override void load(XElement e, float[] m, FXSvgParser parser)
		{
			// x and y are the SVG top-left corner; the centre is mapped on its own.
			float x = floatAttributeValue("x", 0), y = floatAttributeValue("y", 0);
			float w = floatAttributeValue("width", 0), h = floatAttributeValue("height", 0);
			// "images/rock.png" gives "rock".
			path = Path.GetFileNameWithoutExtension(attributeValue("href"));
			pos = parser.map(m, x, y);
			Vector2 c = parser.map(m, x + w * 0.5f, y + h * 0.5f);
			// The box keeps the unrotated size, so for a rotated image it is not the drawn
			// outline.
			rect = new CGRect(c.X - w * 0.5f, c.Y - h * 0.5f, w, h);
			rotation = FXSvgParser.rotation(m);
		}
	}
}
