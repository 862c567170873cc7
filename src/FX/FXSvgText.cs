using System.Xml.Linq;
using Sce.PlayStation.Core;

namespace lanritor
{
	// <text>: Text = its text; pos = baseline-left anchor (the text's x,y), transformed; rotation clockwise.
	public class FXSvgText : FXSvgNode
	{
		public string Text = "";
		public Vector2 pos;
		public float rotation;

		internal override void load(XElement e, float[] m, FXSvgParser parser)
		{
			// XElement.Value joins the text of all descendants, including tspans, with no
			// separator.
			Text = e.Value;
			pos = parser.map(m, floatAttributeValue("x", 0), floatAttributeValue("y", 0));
			rotation = FXSvgParser.rotation(m);
		}
	}
}
