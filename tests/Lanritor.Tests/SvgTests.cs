/*
 * Parses SVG level documents built from inline strings and checks the node tree, attribute access
 * and geometry. The parser tunes its path sampling through two static fields, so the parse helper
 * sets them before each parse. Expected coordinates are flipped to y-up against the document
 * height: a point at SVG y lands at height minus y.
 */
using System;
using System.IO;
using System.Text;
using Sce.PlayStation.Core;
using Xunit;

namespace lanritor.Tests
{
	public class SvgTests
	{
		/// <summary>
		/// Declares the prefixes so that xlink:href, sodipodi:* and inkscape:* attributes parse.
		/// </summary>
		const string NS = "xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' " +
			"xmlns:sodipodi='http://sodipodi.sourceforge.net/DTD/sodipodi-0.dtd' xmlns:inkscape='http://www.inkscape.org/namespaces/inkscape'";

		static FXSvgDoc parse(string svg, float minAngle, float curvePoints)
		{
			// These settings are static and outlive this call, so each parse sets both first.
			FXSvgParser.pathMinAngle = minAngle;
			FXSvgParser.pathCurvePoints = curvePoints;
			return new FXSvgParser().Parse(new MemoryStream(Encoding.UTF8.GetBytes(svg)));
		}

		static void near(float x, float y, Vector2 p)
		{
			// Both axes must be within 0.01, and the message shows both points on failure.
			Assert.True(Math.Abs(p.X - x) < 0.01f && Math.Abs(p.Y - y) < 0.01f, $"expected ({x},{y}), got ({p.X},{p.Y})");
		}

		[Fact]
		public void ParsesTreeAttributesAndFlippedGeometry()
		{
			FXSvgDoc doc = parse("<svg " + NS + " width='480' height='320' gravity='7.5'>" +
				"<g id='objects'>" +
				"<image id='tube1' xlink:href='img/tube.png' x='40' y='60' width='20' height='40' inkscape:transform-center-x='3'" +
				" on_click='showHintWithDelay:hint2,1.5' completePos='12,34'/>" +
				"<path sodipodi:type='arc' type='teleport' sodipodi:cx='100' sodipodi:cy='100' sodipodi:rx='10' sodipodi:ry='10'" +
				" d='M 110,100 A 10,10 0 1 1 90,100 A 10,10 0 1 1 110,100 z'/></g>" +
				"<rect x='0' y='300' width='50' height='20'/>" +
				"<text x='5' y='50' transform='rotate(90,0,0)'>tap button now</text></svg>",
				0.1f, 10f);

			// A present attribute wins over the default, and the absent friction falls back to the
			// default 1.
			Assert.Equal(7.5f, doc.floatAttributeValue("gravity", 10));
			Assert.Equal(1.0f, doc.floatAttributeValue("friction", 1));
			Assert.Equal(3, doc.children.Count);
			Assert.IsType<FXSvgGroup>(doc.children[0]);
			Assert.IsType<FXSvgRect>(doc.children[1]);
			Assert.IsType<FXSvgText>(doc.children[2]);

			FXSvgNode objects = doc.childById("objects");
			Assert.Same(doc.children[0], objects);
			Assert.Null(doc.childById("nothing"));

			FXSvgImage img = (FXSvgImage)objects.children[0];
			Assert.Equal("tube", img.path);
			Assert.Equal("tube1", img.nodeID);
			// Read by the local name, without its inkscape: prefix.
			Assert.Equal(3f, img.floatAttributeValue("transform-center-x", 0));
			// The two-argument form also requires the attribute's value to match.
			Assert.True(img.hasAttribute("on_click") && !img.hasAttribute("on_click", "x"));
			// The value 'showHintWithDelay:hint2,1.5' splits at the colon into selector and
			// argument.
			Assert.Equal("showHintWithDelay", img.selectorValue("on_click"));
			Assert.Equal("hint2,1.5", img.selectorArgumentValue("on_click"));
			Assert.Null(img.selectorValue("on_show"));
			near(12, 34, img.pointValue("completePos"));
			near(0, 0, img.pointValue("absent"));
			// SVG (40,60) in a 320 high document flips to (40,260). Subtracting the 40 height
			// gives the 220 of the rect origin.
			near(40, 260, img.pos);                    // top-left corner, y-up
			near(40, 220, img.rect.origin);            // bottom-left corner
			Assert.Equal(20f, img.rect.width);
			Assert.Equal(40f, img.rect.height);
			Assert.Equal(0f, img.rotation);

			FXSvgPath circle = (FXSvgPath)objects.children[1];
			// A node without an id gives an empty string, not null.
			Assert.Equal("", circle.nodeID);
			Assert.True(circle.hasAttribute("type", "teleport"));
			Assert.Equal("arc", circle.attributeValue("sodipodi:type"));
			Assert.True(circle.isCircle && circle.closed);
			// Arc centre (100,100) flips to (100,320-100=220).
			near(100, 220, circle.center);
			Assert.Equal(10f, circle.radius);
			// A closed circle repeats its first point as its last.
			near(circle.points[0].X, circle.points[0].Y, circle.points[circle.pointsCount - 1]);
			Assert.True(circle.pointsCount > 12);
			// Every sampled point must lie at the radius 10, within 0.01.
			foreach (Vector2 p in circle.points) Assert.InRange((p - circle.center).Length(), 9.99f, 10.01f);

			FXSvgRect rect = (FXSvgRect)doc.children[1];
			// Rect y=300 with height 20 gives an origin y of 320-300-20=0.
			near(0, 0, rect.rect.origin);
			Assert.Equal(50f, rect.rect.width);

			FXSvgText text = (FXSvgText)doc.children[2];
			Assert.Equal("tap button now", text.Text);
			// Rotating (5,50) by 90 degrees about the origin gives (-50,5). Flipping then gives
			// (-50,320-5=315).
			near(-50, 315, text.pos);
			Assert.Equal((float)Math.PI / 2, text.rotation, 4);
		}

		[Fact]
		public void SimplifiesAndClosesPaths()
		{
			FXSvgDoc doc = parse("<svg " + NS + " width='200' height='100'>" +
				"<path id='poly' d='M 10,10 20,10 30,10 30,30 10,30 z'/>" +
				"<path id='track' type='movement' speed='10' d='M 0,0 20,0'/></svg>", 5f, 8f);

			FXSvgPath poly = (FXSvgPath)doc.childById("poly");
			Assert.True(poly.closed);
			Assert.Equal(5, poly.pointsCount);         // the collinear (20,10) is dropped, the start appended
			// In a 100 high document, (10,10) flips to (10,90). The remaining points are (30,90),
			// (30,70), (10,70) and the closing (10,90).
			near(10, 90, poly.points[0]);
			near(30, 90, poly.points[1]);
			near(10, 90, poly.points[4]);
			Assert.Equal(new float[] { 20, 20, 20, 20 }, poly.distances);
			// The segment from (30,90) down to (30,70) has direction (0,-1).
			near(0, -1, poly.directions[1]);
			near(10, 70, poly.bb.origin);
			Assert.Equal(20f, poly.bb.width);

			FXSvgPathMovement move = new FXSvgPathMovement((FXSvgPath)doc.childById("track"));
			// The open track runs from (0,100) to (20,100) at speed 10 units per second.
			near(0, 100, move.pos);
			move.Update(1);
			near(10, 100, move.pos);
			// The mover reverses at the path end instead of wrapping to the start.
			move.Update(1.5f);                         // 25 along a 20 long open path: back at 15
			near(15, 100, move.pos);
		}
	}
}
