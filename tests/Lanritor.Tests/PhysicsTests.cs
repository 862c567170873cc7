/*
 * Oil particles in a Fluid with fixed parameters and an SBChipmunkSpace are stepped together, with
 * the fluid's collision pass handed back to the space through this class. Each test adds shapes,
 * or a ground map written as a PNG, drops a few particles and checks where they end up or what
 * they set off: stopping on lines and ground, wind, recolouring, colour blending, a button, a
 * volume count and teleporting. The constructor wires the resolver, gravity, responders and an
 * empty ground before it starts the fluid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Sce.PlayStation.Core;
using Xunit;

namespace lanritor.Tests
{
	// The fluid and the chipmunk layer joined as SBScene joins them (resolver = space.resolveCollisionsWithFluid).
	public class PhysicsTests : IFluidCollisionResolver
	{
		readonly Fluid _fluid;
		readonly SBChipmunkSpace _chipmunk = new SBChipmunkSpace();
		/// <summary>
		/// Ground map read in every collision pass; it starts empty, and a test may replace it
		/// before running frames.
		/// </summary>
		SBLevelData _level;
		/// <summary>
		/// Counts the calls the test's Button handler receives.
		/// </summary>
		int _buttonPresses;

		public PhysicsTests()
		{
			FGFluidPars pars = new FGFluidPars { thresholdD = 50, useViscocity = true, k = 30, knear = 30, v_limit = 80,
				impossibleV = 100, capacity = 300, viscocityA = 10, viscocityB = 0.1f, h = 15, r = 3, restDensity = 4 };
			_fluid = new Fluid(pars);
			_fluid.grid.zeroPoint = new Vector2(-100, -100);
			// The fluid calls resolveCollisionsWithParticles below, which passes the pass on to
			// the chipmunk space together with the current _level.
			_fluid.collisionsResolver = this;
			_chipmunk.space.gravity = new Vector2(0, -10);
			_chipmunk.initCollisionResponders();
			// Nothing is solid here, so tests that add only shapes have no ground to hit.
			_level = Level("air", (x, y) => false);
			_fluid.start();
		}

		/// <summary>
		/// The particle array, count and factor go unused here: the space is given the fluid
		/// itself.
		/// </summary>
		public void resolveCollisionsWithParticles(Fluid fluid, FGParticle[] particles, int count, float f, float dt)
		{
			_chipmunk.resolveCollisionsWithFluid(fluid, dt, _level);
		}

		/// <summary>
		/// Each frame steps the space first, then copies its gravity, (0, -10) as set above, into
		/// the fluid, so the oil falls with the space; the two steps use different time values.
		/// </summary>
		void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				_chipmunk.step(0.068f);
				_fluid.gravity = _chipmunk.space.gravity;
				_fluid.step(0.15f);
			}
		}

		/// <summary>
		/// The collision type and data are set before the shape is added; AddShape's result is
		/// returned so callers can cast it back to its own shape type.
		/// </summary>
		CPShape Add(CPShape s, sbCollisionTypes type, object data = null)
		{
			s.collision_type = type;
			s.data = data;
			return _chipmunk.space.AddShape(s);
		}

		static CPBody Body(float x, float y)
		{
			return new CPBody { p = new Vector2(x, y) };
		}

		// writes a 480x320 RGBA PNG (ground where solid(x,y), world units) under the program folder
		static SBLevelData Level(string name, Func<float, float, bool> solid)
		{
			// Rows go from the top of the image down, so image row y samples world height H-1-y at
			// the pixel centre: row 0 tests y = 319.5. A pixel is opaque black where solid and
			// fully transparent elsewhere.
			const int W = 480, H = 320;
			var raw = new MemoryStream();
			for (int y = 0; y < H; y++)
			{
				// Each PNG scanline starts with a filter-type byte; 0 means the bytes follow
				// unfiltered.
				raw.WriteByte(0);
				for (int x = 0; x < W; x++)
					raw.Write(new byte[] { 0, 0, 0, (byte)(solid(x + 0.5f, H - 1 - y + 0.5f) ? 255 : 0) }, 0, 4);
			}
			var z = new MemoryStream();
			// leaveOpen is true so z can still be read after disposing the zlib stream flushes it.
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			// Width and height as big-endian 32-bit values, then bit depth 8 and colour type 6
			// (truecolour with alpha), which matches the four bytes per pixel written above.
			Chunk(png, "IHDR", new byte[] { 0, 0, W >> 8, W & 255, 0, 0, H >> 8, H & 255, 8, 6, 0, 0, 0 });
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			// The file goes under the program folder, while SBLevelData is given its path relative
			// to that folder.
			Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "physics_tests"));
			File.WriteAllBytes(Path.Combine(AppContext.BaseDirectory, "physics_tests", name + ".png"), png.ToArray());
			return new SBLevelData("physics_tests/" + name + ".png", new SBWorldSettings { width = 480, height = 320, ground_friction = 1 });
		}

		/// <summary>
		/// A chunk is written as the data length, then the type and data, then a CRC-32 over the
		/// type and data only (reflected polynomial, started at all ones, complemented at the end),
		/// as PNG requires.
		/// </summary>
		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			data.CopyTo(body, 4);
			uint crc = 0xffffffff;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			Be(s, (uint)data.Length); s.Write(body, 0, body.Length); Be(s, ~crc);
		}

		static void Be(Stream s, uint v)
		{
			s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
		}

		void Drop(float x, float y, int n, fgColor color = fgColor.FG_BLACK, float vy = 0)
		{
			for (int i = 0; i < n; i++)
			{
				_fluid.addParticle(new Vector2(x + i * 4, y), new Vector2(0, vy), 0);
				// This takes particlesCount - 1 as the slot the particle just added went into.
				_fluid.particles[_fluid.particlesCount - 1].color = color;
			}
		}

		[Fact]
		public void OilFallingOnALineStopsAndSlidesDownhill()
		{
			// thin line falling to the right, y = 150 - (x-100)/4, hit at full speed
			var line = (CPSegmentShape)Add(new CPSegmentShape(Body(0, 0), new Vector2(100, 150), new Vector2(420, 70), 0.5f), sbCollisionTypes.SB_DEFAULT_COLLISION);
			// Five particles from x 130 to 146, 4 apart, start moving down at 80.
			Drop(130, 300, 5, fgColor.FG_BLACK, -80);
			for (int f = 0; f < 150; f++)
			{
				Run(1);
				for (int i = 0; i < _fluid.particlesCount; i++)
				{
					Vector2 p = _fluid.particles[i].pos;
					// A line from (100,150) to (420,70) falls 80 over 320, hence y = 150 -
					// (x-100)/4; every frame each particle must stay above it or be past its right
					// end.
					Assert.True(p.X > 420 || p.Y > 150 - (p.X - 100) / 4, "oil went through the line");
				}
			}
			Assert.Equal(5, _fluid.particlesCount);
			for (int i = 0; i < 5; i++)
			{
				Vector2 p = _fluid.particles[i].pos;
				// After 150 frames all five must have slid past x 180 and lie within 10 above the
				// line.
				Assert.True(p.X > 180 && p.Y < 150 - (p.X - 100) / 4 + 10, "oil did not stop on and slide along the line: " + p.X + "," + p.Y);
			}
		}

		[Fact]
		public void OilFallingOnGroundStopsAndSlidesDownhill()
		{
			// Solid below y = 120 - 0.2x, so the surface is at 100 under the drop point x = 100.
			_level = Level("slope", (x, y) => y < 120 - x * 0.2f);
			Drop(100, 300, 5, fgColor.FG_BLACK, -80);
			for (int f = 0; f < 150; f++)
			{
				Run(1);
				for (int i = 0; i < _fluid.particlesCount; i++)
					Assert.False(_level.isGround(_fluid.particles[i].pos), "oil went into the ground");
			}
			Assert.Equal(5, _fluid.particlesCount);
			for (int i = 0; i < 5; i++)
			{
				Vector2 p = _fluid.particles[i].pos;
				Assert.True(p.X > 150 && p.Y < 120 - p.X * 0.2f + 15, "oil did not stop on and slide along the ground: " + p.X + "," + p.Y);
			}
		}

		[Fact]
		public void WindCarriesOilAlongAgainstGravity()
		{
			CPBody b = Body(200, 150);
			// The segment's ends are relative to the body at (200,150), so the wind band runs from
			// x 50 to 400 at y 150 with radius 20.
			var w = Add(new CPSegmentShape(b, new Vector2(-150, 0), new Vector2(200, 0), 20), sbCollisionTypes.SB_WIND_COLLISION);
			w.u = 10;
			Drop(60, 150, 1);
			Run(40);
			Vector2 p = _fluid.particles[0].pos;
			// From x 60 the particle must pass x 250 while falling less than 25.
			Assert.True(p.X > 250 && p.Y > 125, "wind did not carry oil: " + p.X + "," + p.Y);

			// a body taken off the scene no longer blows
			b.onScene = false;
			// Clearing the particles makes the next drop particles[0].
			_fluid.deleteAllParticlesNow();
			Drop(60, 150, 1);
			Run(20);
			// With its body off the scene the band no longer pushes, so the particle stays within
			// 10 of where it was dropped.
			Assert.True(_fluid.particles[0].pos.X < 70);
		}

		[Fact]
		public void ColorantRecoloursOilPassingThrough()
		{
			var red = new SBColorant { colorantID = 1, color = fgColor.FG_RED };
			Add(new CPCircleShape(Body(200, 200), 20, Vector2.Zero), sbCollisionTypes.SB_COLORANT_COLLISION, red);
			// Dropped 40 above the circle's centre, the first particle falls into it; the second,
			// at x 300, misses it.
			Drop(200, 240, 1);
			Drop(300, 240, 1);
			Run(30);
			Assert.Equal(fgColor.FG_RED, _fluid.particles[0].color);
			Assert.Equal(fgColor.FG_BLACK, _fluid.particles[1].color);
		}

		[Fact]
		public void NeighbouringOilBlendsTheSameWhicheverComesFirst()
		{
			// black beside red, in both orders, and red beside yellow
			Drop(100, 50, 1); Drop(104, 50, 1, fgColor.FG_RED);
			Drop(200, 50, 1, fgColor.FG_RED); Drop(204, 50, 1);
			Drop(300, 50, 1, fgColor.FG_RED); Drop(304, 50, 1, fgColor.FG_YELLOW);
			Run(1);
			// Each pair sits 4 apart: after one frame the black and red pairs keep their colours
			// in both orders, and red beside yellow both turn orange.
			Assert.Equal(new[] { fgColor.FG_BLACK, fgColor.FG_RED, fgColor.FG_RED, fgColor.FG_BLACK, fgColor.FG_ORANGE, fgColor.FG_ORANGE },
				new[] { 0, 1, 2, 3, 4, 5 }.Select(i => _fluid.particles[i].color));
		}

		[Fact]
		public void StaticForcePathsOfManyParticlesAreBuilt()
		{
			string svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"480\" height=\"320\"><g id=\"forces\">"
				+ "<path d=\"M 20,20 460,20 460,300\" type=\"wind\" stroke-width=\"40\" density=\"100\"/>"
				+ "<path d=\"M 20,60 20,300 400,300\" stroke-width=\"40\" density=\"100\"/></g></svg>";
			FXSvgDoc doc = new FXSvgParser().Parse(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(svg)));
			SBStaticForces forces = new SBStaticForces(doc, _chipmunk);
			// The test passes if building the forces and one step throw nothing.
			forces.step(0.034f);
		}

		class Button : ISBButtonHandler
		{
			public CPShape shape; public Action pressed;
			public void on() { shape.u = 0; pressed(); } // as SBButton.on: threshold off once pressed
		}

		[Fact]
		public void ButtonFiresOncePastItsThreshold()
		{
			// A floor at y 100 under the button circle (radius 10, centre 105), so the dropped oil
			// rests inside it.
			Add(new CPSegmentShape(Body(0, 0), new Vector2(150, 100), new Vector2(250, 100), 2), sbCollisionTypes.SB_DEFAULT_COLLISION);
			var handler = new Button { pressed = () => _buttonPresses++ };
			handler.shape = Add(new CPCircleShape(Body(200, 105), 10, Vector2.Zero), sbCollisionTypes.SB_BUTTON_COLLISION, handler);
			handler.shape.u = 5;
			Drop(200, 106, 1);
			Run(3);
			// Three frames are too few to pass the threshold of 5; after thirty more it has fired
			// exactly once, because on() set the threshold to 0.
			Assert.Equal(0, _buttonPresses);
			Run(30);
			Assert.Equal(1, _buttonPresses);
		}

		[Fact]
		public void PolyVolumeCountsOnlyOilOfItsColourEveryPass()
		{
			var vol = new SBPolyVolume { goalCount = 3 };
			var square = new[] { new Vector2(-50, -50), new Vector2(50, -50), new Vector2(50, 50), new Vector2(-50, 50) };
			// The square spans 150 to 250 on both axes; e marks red as the colour it counts.
			Add(new CPPolyShape(Body(200, 200), square), sbCollisionTypes.SB_VOLUME_COLLISION, vol).e = (byte)fgColor.FG_RED;
			Drop(180, 200, 3, fgColor.FG_RED);
			Drop(180, 220, 2);
			Drop(300, 200, 2, fgColor.FG_RED);
			Run(1);
			// Only the three red particles inside count: the two black ones inside and the two red
			// ones at x 300 are left out.
			Assert.Equal(3, vol.count);
			Assert.True(vol.isFull(_fluid));
			_fluid.deleteAllParticlesNow();
			Run(1);
			// The count drops back to 0 once the oil is gone, so it is taken afresh every pass.
			Assert.Equal(0, vol.count);
			Assert.False(vol.isFull(_fluid));
		}

		[Fact]
		public void TeleporterMovesOilToItsPairAndNotStraightBack()
		{
			var a = new SBTeleporter { teleporterPairID = 7 };
			var b = new SBTeleporter();
			a.shape = (CPCircleShape)Add(new CPCircleShape(Body(100, 200), 15, Vector2.Zero), sbCollisionTypes.SB_TELEPORT_COLLISION, a);
			b.shape = (CPCircleShape)Add(new CPCircleShape(Body(350, 200), 15, Vector2.Zero), sbCollisionTypes.SB_TELEPORT_COLLISION, b);
			var objects = new List<SBSceneObject> { a, b };
			// Only a carries the pair ID; objectsLoaded is given both objects.
			a.objectsLoaded(objects);
			b.objectsLoaded(objects);
			Drop(100, 222, 1);
			Run(6);
			for (int f = 0; f < 20; f++)
			{
				// Six frames after the drop above a's circle the particle has to be at b (x 350 ±
				// 10) and stay there for 20 frames, not go back.
				Assert.InRange(_fluid.particles[0].pos.X, 340, 360);
				Run(1);
			}
			// Below 185 means it has left b's circle (centre 200, radius 15) from the bottom.
			Assert.True(_fluid.particles[0].pos.Y < 185, "oil did not leave the exit downwards");
		}
	}
}
