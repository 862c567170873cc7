using System.Xml.Linq;
using Sce.PlayStation.Core;

namespace lanritor
{
	// <rect>: rect = bounding box of the transformed corners in game space (bottom-left origin).
	public class FXSvgRect : FXSvgNode
	{
		public CGRect rect;

		internal override void load(XElement e, float[] m, FXSvgParser parser)
		{
			float x = floatAttributeValue("x", 0), y = floatAttributeValue("y", 0);
			float w = floatAttributeValue("width", 0), h = floatAttributeValue("height", 0);
			// All four corners are mapped because m can rotate or flip the rect, which moves which
			// corner ends up lowest.
			rect = FXSvgParser.bounds(new Vector2[] { parser.map(m, x, y), parser.map(m, x + w, y), parser.map(m, x, y + h), parser.map(m, x + w, y + h) });
		}
	}
}
