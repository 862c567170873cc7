using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Sce.PlayStation.Core;

namespace lanritor
{
	// Reads an (Inkscape-like) SVG into FXSvg* nodes in the game's y-up space: y_game = docHeight - y_svg.
	public class FXSvgParser
	{
		public static float pathMinAngle = 5.0f;     // degrees: a path point turning less than this is dropped
		public static float pathCurvePoints = 10.0f; // points per curve or arc segment

		internal const string Number = @"[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?";
		static readonly Regex NumberRx = new Regex(Number);
		static readonly Regex TransformRx = new Regex(@"rotate\s*\(([^)]*)\)");

		float _flipY = 320;

		public FXSvgDoc Parse(string path)
		{
			using (Stream stream = SBResource.OpenStream(path))
			{
				return Parse(stream);
			}
		}

		public FXSvgDoc Parse(Stream stream)
		{
			XElement root = XDocument.Load(stream).Root;

			// The height must be a plain number, or number() throws; 320 when absent.
			_flipY = number((string)root.Attribute("height"), 320);

			// Null when the root is not <svg>.
			return build(root, new float[] { 1, 0, 0, 1, 0, 0 }) as FXSvgDoc;
		}

		FXSvgNode build(XElement e, float[] parent)
		{
			FXSvgNode node;
			switch (e.Name.LocalName)
			{
			case "svg": node = new FXSvgDoc(); break;
			case "image": node = new FXSvgImage(); break;
			case "path": node = new FXSvgPath(); break;
			case "rect": node = new FXSvgRect(); break;
			case "text": node = new FXSvgText(); break;
			// Unknown elements become groups, so their children are still read.
			default: node = new FXSvgGroup(); break; // <g>: the levels hold no other element
			}
			node.setAttributes(e);
			// Attributes come first, since the transform is read from them; load then gets the
			// finished matrix.
			float[] m = multiply(parent, transform(node.attributeValue("transform")));
			node.load(e, m, this);

			if (node is FXSvgGroup)
			{
				foreach (XElement child in e.Elements())
				{
					node.children.Add(build(child, m));
				}
			}
			return node;
		}

		// SVG user point through the matrix, then flipped into game space.
		internal Vector2 map(float[] m, float x, float y)
		{
			// With height 320 and no transform, (10, 20) maps to (10, 300).
			return new Vector2(m[0] * x + m[2] * y + m[4], _flipY - (m[1] * x + m[3] * y + m[5]));
		}

		// Clockwise rotation (radians) of the matrix.
		internal static float rotation(float[] m)
		{
			// atan2(b, a); rotate(90) gives b = 1, a = 0, hence π/2.
			return (float)Math.Atan2(m[1], m[0]);
		}

		internal static List<float> numbers(string s)
		{
			List<float> list = new List<float>();
			if (s == null) return list;
			foreach (Match match in NumberRx.Matches(s))
				list.Add(float.Parse(match.Value, NumberStyles.Float, CultureInfo.InvariantCulture));
			return list;
		}

		// The number s (the levels write plain numbers); def when the attribute is absent.
		internal static float number(string s, float def)
		{
			return s == null ? def : float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		// Bounding box of the points (bottom-left origin); the points must not be empty.
		internal static CGRect bounds(IList<Vector2> points)
		{
			// Empty input throws; (0, 0) and (4, 3) give x 0, y 0, width 4, height 3.
			float l = points[0].X, r = l, b = points[0].Y, t = b;
			foreach (Vector2 p in points)
			{
				l = Math.Min(l, p.X); r = Math.Max(r, p.X);
				b = Math.Min(b, p.Y); t = Math.Max(t, p.Y);
			}
			return new CGRect(l, b, r - l, t - b);
		}

		// m1 * m2 (m2 applied first); matrices are (a,b,c,d,e,f) as in SVG.
		static float[] multiply(float[] m1, float[] m2)
		{
			return new float[] {
				m1[0] * m2[0] + m1[2] * m2[1], m1[1] * m2[0] + m1[3] * m2[1],
				m1[0] * m2[2] + m1[2] * m2[3], m1[1] * m2[2] + m1[3] * m2[3],
				m1[0] * m2[4] + m1[2] * m2[5] + m1[4], m1[1] * m2[4] + m1[3] * m2[5] + m1[5] };
		}

		// rotate(degrees, cx, cy), as the levels have it.
		static float[] transform(string s)
		{
			float[] m = { 1, 0, 0, 1, 0, 0 };
			if (s == null) return m;
			// Only rotate() counts, and it needs all three numbers; several compose left to right.
			foreach (Match t in TransformRx.Matches(s))
			{
				List<float> v = numbers(t.Groups[1].Value);
				double a = v[0] * Math.PI / 180;
				float cos = (float)Math.Cos(a), sin = (float)Math.Sin(a), cx = v[1], cy = v[2];
				// Rotation about (cx, cy): rotate(90, 10, 0) gives e = 10, f = -10, which keeps
				// (10, 0) in place.
				m = multiply(m, new float[] { cos, sin, -sin, cos, cx - cos * cx + sin * cy, cy - sin * cx - cos * cy });
			}
			return m;
		}
	}
}
