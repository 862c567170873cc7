using System.Linq;
using System.Text;
using System.Xml.Linq;
using Sce.PlayStation.Core;

namespace lanritor
{
	// <text>: Text = its text with the tspans' (Inkscape line tspans separated by a space);
	// pos = baseline-left anchor (the text's x,y or its first tspan's), transformed; rotation clockwise.
	public class FXSvgText : FXSvgNode
	{
		public string Text = "";
		public Vector2 pos;
		public float rotation;

		internal override void load(XElement e, float[] m, FXSvgParser parser)
		{
			XElement first = null;
			StringBuilder sb = new StringBuilder();
			foreach (XNode n in e.Nodes())
			{
				XText t = n as XText;
				XElement span = n as XElement;
				if (t != null) sb.Append(t.Value);
				if (span == null || span.Name.LocalName != "tspan") continue;
				if (first == null) first = span;
				else if (sb.Length > 0 && span.Attributes().Any(a => a.Name.LocalName == "role" && a.Value == "line")) sb.Append(' ');
				sb.Append(span.Value);
			}
			Text = sb.ToString();
			string x = attributeValue("x") ?? (first == null ? null : (string)first.Attribute("x"));
			string y = attributeValue("y") ?? (first == null ? null : (string)first.Attribute("y"));
			pos = parser.map(m, FXSvgParser.number(x, 0), FXSvgParser.number(y, 0));
			rotation = FXSvgParser.rotation(m);
		}
	}
}
