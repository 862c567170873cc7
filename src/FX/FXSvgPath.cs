using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Sce.PlayStation.Core;

namespace lanritor
{
	// <path>: d (M with its line-tos, A on a circle, z, absolute) flattened into a polyline in game space. Arcs give
	// FXSvgParser.pathCurvePoints points each; points turning less than pathMinAngle degrees and zero-length
	// steps are dropped (first and last kept). A z appends the subpath's start point and makes the path closed.
	// Circles are Inkscape arcs (sodipodi:type="arc"): center/radius from sodipodi:cx, cy, rx.
	public class FXSvgPath : FXSvgNode
	{
		static readonly Regex TokenRx = new Regex("[A-Za-z]|" + FXSvgParser.Number);

		public Vector2[] points = new Vector2[0];
		public int pointsCount;
		public float[] distances = new float[0];   // distances[i] = |points[i+1] - points[i]|
		public Vector2[] directions = new Vector2[0]; // unit vectors points[i] -> points[i+1]
		public CGRect bb;
		public float strokeWidth;
		public bool closed;
		public bool isCircle;
		public Vector2 center;
		public float radius;

		public bool notEnoughPoints
		{
			get { return pointsCount < 2; }
		}

		internal override void load(XElement e, float[] m, FXSvgParser parser)
		{
			strokeWidth = floatAttributeValue("stroke-width", 1);
			isCircle = attributeValue("sodipodi:type") == "arc";
			if (isCircle)
			{
				center = parser.map(m, floatAttributeValue("sodipodi:cx", 0), floatAttributeValue("sodipodi:cy", 0));
				radius = floatAttributeValue("sodipodi:rx", 0);
			}

			List<Vector2> pts = new List<Vector2>();
			foreach (Vector2 p in flatten(attributeValue("d"), (int)FXSvgParser.pathCurvePoints))
			{
				Vector2 q = parser.map(m, p.X, p.Y);
				// Steps of 1e-4 or less are dropped here, after mapping, so no two neighbouring
				// points in pts coincide.
				if (pts.Count == 0 || (q - pts[pts.Count - 1]).Length() > 1e-4f) pts.Add(q);
			}
			// A pathMinAngle of 10, for example, gives minCos ≈ 0.985, so turns under 10 degrees
			// are dropped.
			simplify(pts, (float)Math.Cos(FXSvgParser.pathMinAngle * Math.PI / 180));

			points = pts.ToArray();
			pointsCount = points.Length;
			distances = new float[Math.Max(0, pointsCount - 1)];
			directions = new Vector2[distances.Length];
			for (int i = 0; i < distances.Length; i++)
			{
				Vector2 d = points[i + 1] - points[i];
				distances[i] = d.Length();
				directions[i] = d * (1 / distances[i]);
			}

			bb = FXSvgParser.bounds(points);
		}

		// Drops each inner point whose turn (from the last kept point) is below the angle whose cosine is minCos.
		static void simplify(List<Vector2> pts, float minCos)
		{
			if (pts.Count < 3) return;
			List<Vector2> kept = new List<Vector2> { pts[0] };
			for (int i = 1; i < pts.Count - 1; i++)
			{
				Vector2 a = pts[i] - kept[kept.Count - 1], b = pts[i + 1] - pts[i];
				// Cosine of the turn at pts[i]. A straight run gives 1 and is dropped. Measuring
				// from the last kept point lets gentle turns add up until they pass the limit.
				if ((a.X * b.X + a.Y * b.Y) / (a.Length() * b.Length()) < minCos) kept.Add(pts[i]);
			}
			kept.Add(pts[pts.Count - 1]);
			pts.Clear();
			pts.AddRange(kept);
		}

		// The path data as a polyline in SVG user space.
		List<Vector2> flatten(string d, int n)
		{
			List<Vector2> pts = new List<Vector2>();
			MatchCollection tokens = TokenRx.Matches(d);
			int i = 0;
			char cmd = 'M';
			float cx = 0, cy = 0, sx = 0, sy = 0;
			Func<float> next = () => float.Parse(tokens[i++].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			while (i < tokens.Count)
			{
				// A number with no letter before it repeats the previous command.
				if (char.IsLetter(tokens[i].Value[0])) cmd = tokens[i++].Value[0];
				switch (cmd)
				{
				case 'z':
					closed = true;
					cx = sx; cy = sy;
					break;
				case 'M':
					cx = sx = next(); cy = sy = next();
					cmd = 'L'; // further pairs are line-tos
					break;
				case 'L':
					cx = next(); cy = next();
					break;
				case 'A':
					float r = next(); next(); next(); // ry = rx and the x-axis rotation: the levels' arcs are circles
					float large = next(), sweep = next(), ax = next(), ay = next();
					arc(pts, cx, cy, r, large, sweep, ax, ay, n);
					cx = ax; cy = ay;
					break;
				}
				pts.Add(new Vector2(cx, cy));
			}
			return pts;
		}

		// SVG arc on a circle of radius r (endpoint form, SVG 1.1 F.6.5, large and sweep 0 or 1) from (x1,y1)
		// to (x2,y2): the n-1 inner points.
		static void arc(List<Vector2> pts, float x1, float y1, float r, float large, float sweep, float x2, float y2, int n)
		{
			double dx = (x2 - x1) / 2.0, dy = (y2 - y1) / 2.0;
			// h is the offset from the chord midpoint to the center, in half-chords: sqrt(r²/half²
			// − 1), or 0 when r can't span the chord. Its sign comes from large vs sweep. Example:
			// r = 5 with half-chord (3,4) gives h = 0, a half circle.
			double h = Math.Sqrt(Math.Max(0, r * r / (dx * dx + dy * dy) - 1)) * (2 * Math.Abs(large - sweep) - 1);
			double ccx = x1 + dx - h * dy, ccy = y1 + dy + h * dx;
			double t1 = Math.Atan2(y1 - ccy, x1 - ccx);
			// C# % keeps the dividend's sign, so the difference is folded into [0, 2π), then
			// shifted into (−2π, 0] when sweep is 0.
			double dt = ((Math.Atan2(y2 - ccy, x2 - ccx) - t1) % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI) - 2 * Math.PI * (1 - sweep);
			for (int k = 1; k < n; k++)
			{
				// k runs from 1 to n−1 because the start point is already in pts and flatten adds
				// the end point.
				double t = t1 + dt * k / n;
				pts.Add(new Vector2((float)(ccx + r * Math.Cos(t)), (float)(ccy + r * Math.Sin(t))));
			}
		}
	}
}
