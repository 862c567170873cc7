using System;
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
			float x = FXSvgParser.number(attributeValue("x"), 0), y = FXSvgParser.number(attributeValue("y"), 0);
			float w = FXSvgParser.number(attributeValue("width"), 0), h = FXSvgParser.number(attributeValue("height"), 0);
			Vector2[] c = { parser.map(m, x, y), parser.map(m, x + w, y), parser.map(m, x, y + h), parser.map(m, x + w, y + h) };
			float l = c[0].X, r = c[0].X, b = c[0].Y, t = c[0].Y;
			foreach (Vector2 p in c)
			{
				l = Math.Min(l, p.X); r = Math.Max(r, p.X);
				b = Math.Min(b, p.Y); t = Math.Max(t, p.Y);
			}
			rect = new CGRect(l, b, r - l, t - b);
		}
	}
}
