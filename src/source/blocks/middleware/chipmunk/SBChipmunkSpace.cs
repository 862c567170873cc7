using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace lanritor
{
	// Joins the kinematic shapes and the level's ground map to the particle fluid.
	// Solid (default) shapes and the ground push oil out; every typed shape is a zone with its own rule.
	public class SBChipmunkSpace
	{
		delegate void Responder(int i, CPShape s, float sd, ref SBSpaceHashQueryAttributes a);

		const float FRICTION = 0.05f;     // tangential damping per contact step, times u (or ground_friction)
		const float WIND_SPEED = 10f;     // wind/carrier target speed per unit of u (as the fan draws it)
		const float WIND_MAX = 60f;       // below the fluid's v_limit 80
		const float WIND_DRAG = 5f;       // how fast oil takes on the wind's speed (1/s)
		const float CARRIER_BLEND = 0.5f; // share of the carrier's speed taken at once, per step
		const float ATTRACT = 20f;        // magnet/pull force per unit of u (gravity is 10)
		const float ATTRACT_MAX = 60f;

		public CPSpace space = new CPSpace();

		Responder[] _responders;
		List<CPShape> _zones = new List<CPShape>();
		List<CPShape> _solids = new List<CPShape>();
		Dictionary<CPShape, int> _volumeCounts = new Dictionary<CPShape, int>();
		CPSegmentShape _wind;
		int _windPriority;
		float _windDist;

		static readonly Vector2[] DIRS = {
			new Vector2(1f, 0f), new Vector2(0.7071f, 0.7071f), new Vector2(0f, 1f), new Vector2(-0.7071f, 0.7071f),
			new Vector2(-1f, 0f), new Vector2(-0.7071f, -0.7071f), new Vector2(0f, -1f), new Vector2(0.7071f, -0.7071f) };

		public void initCollisionResponders()
		{
			_responders = new Responder[(int)sbCollisionTypes.SB_COLLISIONS_NUM];
			_responders[(int)sbCollisionTypes.SB_WIND_COLLISION] = windResponder;
			_responders[(int)sbCollisionTypes.SB_CARRIER_WIND_COLLISION] = windResponder;
			_responders[(int)sbCollisionTypes.SB_MAGNET_COLLISION] = (int i, CPShape s, float sd, ref SBSpaceHashQueryAttributes a) =>
				attract(ref a.fluid.particles[i], s.body.p, s.u);
			_responders[(int)sbCollisionTypes.SB_PULL_COLLISION] = (int i, CPShape s, float sd, ref SBSpaceHashQueryAttributes a) =>
				attract(ref a.fluid.particles[i], s.bb.Center, s.u);
			_responders[(int)sbCollisionTypes.SB_COLORANT_COLLISION] = colorantResponder;
			_responders[(int)sbCollisionTypes.SB_BUTTON_COLLISION] = (int i, CPShape s, float sd, ref SBSpaceHashQueryAttributes a) =>
			{
				s.e += 1f;
				if (s.u > 0f && s.e >= s.u)
					((ISBButtonHandler)s.data).on();
			};
			_responders[(int)sbCollisionTypes.SB_VOLUME_COLLISION] = (int i, CPShape s, float sd, ref SBSpaceHashQueryAttributes a) =>
			{
				if (sd < 0f && a.fluid.particles[i].color == (fgColor)(byte)s.e)
					_volumeCounts[s]++;
			};
			_responders[(int)sbCollisionTypes.SB_NO_GROUND_COLLISION] = (int i, CPShape s, float sd, ref SBSpaceHashQueryAttributes a) =>
				a.noGroundCollisionsForCurrentParticle = true;
			_responders[(int)sbCollisionTypes.SB_TELEPORT_COLLISION] = teleportResponder;
		}

		// bodies are kinematic: only bring every on-scene shape to its body's pose
		public void step(float dt)
		{
			foreach (CPShape s in space.shapes)
				if (s.body.onScene)
					s.cacheBB(s.body.p, s.body.rot);
		}

		// the resolver tests every on-scene shape at its current pose: the start only brings the poses up to date
		public void cacheActiveShapesBBs(SBLevelData levelData)
		{
			step(0f);
		}

		public void resolveCollisionsWithFluid(Fluid fluid, float dt, SBLevelData levelData)
		{
			_zones.Clear();
			_solids.Clear();
			_volumeCounts.Clear();
			foreach (CPShape s in space.shapes)
			{
				if (!s.body.onScene || s.collision_type == sbCollisionTypes.SB_NONE_COLLISION) continue;
				if (s.collision_type == sbCollisionTypes.SB_DEFAULT_COLLISION)
					_solids.Add(s);
				else
					_zones.Add(s);
				if (s.collision_type == sbCollisionTypes.SB_VOLUME_COLLISION)
					_volumeCounts[s] = 0;
			}

			SBSpaceHashQueryAttributes attrs = new SBSpaceHashQueryAttributes();
			attrs.fluid = fluid;
			float r = fluid.r;
			for (int i = 0; i < fluid.particlesCount; i++)
			{
				attrs.noGroundCollisionsForCurrentParticle = false;
				attrs.bb = sweepBB(ref fluid.particles[i], r);
				_wind = null;
				foreach (CPShape s in _zones)
				{
					if (!CGRect.intersects(ref attrs.bb, ref s.bb)) continue;
					Vector2 c, n;
					float sd = s.nearest(fluid.particles[i].pos, out c, out n);
					if (sd < r)
						_responders[(int)s.collision_type](i, s, sd, ref attrs);
				}
				if (_wind != null)
					applyWind(ref fluid.particles[i], dt);

				attrs.bb = sweepBB(ref fluid.particles[i], r);
				foreach (CPShape s in _solids)
					if (CGRect.intersects(ref attrs.bb, ref s.bb))
						collideSolid(ref fluid.particles[i], s, r, dt);

				if (!attrs.noGroundCollisionsForCurrentParticle)
					collideGround(ref fluid.particles[i], levelData, r, dt);
			}

			foreach (KeyValuePair<CPShape, int> kv in _volumeCounts)
				((SBPolyVolume)kv.Key.data).updateCount(kv.Value);
		}

		static CGRect sweepBB(ref FGParticle p, float r)
		{
			return new CGRect(Math.Min(p.pos.X, p.prevPos.X) - r, Math.Min(p.pos.Y, p.prevPos.Y) - r,
			                  Math.Max(p.pos.X, p.prevPos.X) + r, Math.Max(p.pos.Y, p.prevPos.Y) + r, true);
		}

		// after a push along n: drop the inward normal speed (times e) and damp the tangential speed by fr
		static void respond(ref FGParticle p, Vector2 n, float fr, float e, float dt)
		{
			Vector2 v = (p.pos - p.prevPos) * (1f / dt);
			float vn = Vector2.Dot(v, n);
			Vector2 vt = v - n * vn;
			if (vn < 0f) vn = -vn * e;
			v = vt * (1f - fr) + n * vn;
			p.prevPos = p.pos - v * dt;
		}

		static float clamp01(float x)
		{
			return x < 0f ? 0f : (x > 1f ? 1f : x);
		}

		// swept test along prevPos -> pos, so fast oil cannot pass through thin lines
		static void collideSolid(ref FGParticle p, CPShape s, float r, float dt)
		{
			Vector2 from = p.prevPos, delta = p.pos - p.prevPos;
			int steps = Math.Min(16, 1 + (int)(delta.Length() / (r * 0.5f)));
			Vector2 c = Vector2.Zero, n = Vector2.Zero;
			bool hit = false;
			for (int k = 0; k <= steps && !hit; k++)
				hit = s.nearest(from + delta * ((float)k / steps), out c, out n) < r;
			if (!hit) return;
			float pen = r - Vector2.Dot(p.pos - c, n);
			if (pen <= 0f) return;
			p.pos += n * pen;
			respond(ref p, n, clamp01(s.u) * FRICTION, clamp01(s.e), dt);
		}

		// the particle (radius r) touches ground if its centre or one of four rim points is ground
		static bool groundHit(SBLevelData ld, Vector2 q, float r)
		{
			return ld.isGround(q) || ld.isGround(new Vector2(q.X, q.Y - r)) || ld.isGround(new Vector2(q.X, q.Y + r))
				|| ld.isGround(new Vector2(q.X - r, q.Y)) || ld.isGround(new Vector2(q.X + r, q.Y));
		}

		static void collideGround(ref FGParticle p, SBLevelData ld, float r, float dt)
		{
			Vector2 from = p.prevPos;
			if (groundHit(ld, from, r))
			{
				from = p.prePrevPos;
				if (groundHit(ld, from, r) && !findFree(ld, p.pos, r, out from))
					return;
			}
			Vector2 delta = p.pos - from;
			float len = delta.Length();
			if (len <= r * 0.5f && !groundHit(ld, p.pos, r)) return;

			int steps = Math.Min(32, 1 + (int)len);
			Vector2 free = from, q = from;
			bool hit = false;
			for (int k = 1; k <= steps && !hit; k++)
			{
				q = from + delta * ((float)k / steps);
				hit = groundHit(ld, q, r);
				if (!hit) free = q;
			}
			if (!hit) return;

			// normal: away from the centroid of the ground in a disk around the contact
			Vector2 n = Vector2.Zero;
			int R = (int)(2f * r);
			for (int dx = -R; dx <= R; dx++)
				for (int dy = -R; dy <= R; dy++)
					if (dx * dx + dy * dy <= R * R && ld.isGround(new Vector2(q.X + dx, q.Y + dy)))
						n -= new Vector2(dx, dy);
			if (n.LengthSquared() < 0.01f) n = free - q;
			n = n.LengthSquared() > 0f ? Vector2.Normalize(n) : new Vector2(0f, 1f);

			// slide: project onto the contact plane, lifted a little where the pixels step up
			Vector2 target = p.pos + n * Math.Max(0f, Vector2.Dot(free - p.pos, n));
			for (int k = 0; k < 4 && groundHit(ld, target, r); k++)
				target += n * 0.5f;
			p.pos = groundHit(ld, target, r) ? free : target;
			respond(ref p, n, clamp01(ld.friction * FRICTION), 0f, dt);
		}

		static bool findFree(SBLevelData ld, Vector2 pos, float r, out Vector2 free)
		{
			for (int k = 1; k <= 5; k++)
				foreach (Vector2 d in DIRS)
				{
					free = pos + d * (k * r);
					if (!groundHit(ld, free, r)) return true;
				}
			free = pos;
			return false;
		}

		// one wind per particle: the highest body priority (body.data), then the nearest segment
		void windResponder(int i, CPShape s, float sd, ref SBSpaceHashQueryAttributes a)
		{
			CPSegmentShape w = s as CPSegmentShape;
			if (w == null) return;
			int prio = s.body.data is int ? (int)s.body.data : 0;
			if (_wind == null || prio > _windPriority || (prio == _windPriority && sd < _windDist))
			{
				_wind = w;
				_windPriority = prio;
				_windDist = sd;
			}
		}

		void applyWind(ref FGParticle p, float dt)
		{
			CPSegmentShape w = _wind;
			float sign = w.body.i < 0f ? -1f : 1f;
			Vector2 ab = w.tb - w.ta;
			Vector2 dir = Vector2.Normalize(ab) * sign;
			float t = Vector2.Dot(p.pos - w.ta, ab) / ab.LengthSquared();
			float progress = sign > 0f ? t : 1f - t;
			CPSegmentShape next = w.data as CPSegmentShape;
			if (next != null && next != w && progress > 0.7f)
			{
				// steer towards the next segment downstream
				float k = Math.Min(1f, (progress - 0.7f) / 0.3f);
				Vector2 blend = dir * (1f - k) + Vector2.Normalize(next.tb - next.ta) * (sign * k);
				if (blend.LengthSquared() > 0.0001f) dir = Vector2.Normalize(blend);
			}
			Vector2 wv = dir * Math.Min(w.u * WIND_SPEED, WIND_MAX);
			Vector2 v = (p.pos - p.prevPos) * (1f / dt);
			if (w.collision_type == sbCollisionTypes.SB_CARRIER_WIND_COLLISION)
			{
				v += (wv - v) * CARRIER_BLEND;
				p.pos = p.prevPos + v * dt;
				p.pos += (CPShape.closestOnSegment(p.pos, w.ta, w.tb) - p.pos) * 0.1f;
				p.force -= space.gravity;
			}
			else
				p.force += (wv - v) * WIND_DRAG;
		}

		static void attract(ref FGParticle p, Vector2 target, float u)
		{
			Vector2 d = target - p.pos;
			float l = d.Length();
			if (l > 0.001f)
				p.force += d * (Math.Min(u * ATTRACT, ATTRACT_MAX) / l);
		}

		void colorantResponder(int i, CPShape s, float sd, ref SBSpaceHashQueryAttributes a)
		{
			SBColorant colorant = (SBColorant)s.data;
			Fluid f = a.fluid;
			ref fgColorTime t = ref f.colorantTimes[i];
			bool entering = enters(ref t.stepNumber, t.colorantID == colorant.colorantID, f.currentStep);
			t.colorantID = colorant.colorantID;
			if (!entering) return;
			fgColor c = SBColorHelpers.sbColorBlending(f.particles[i].color, colorant.color);
			if (c != fgColor.FG_NONE)
				f.particles[i].color = c;
		}

		// oil goes to the pair's circle; the same pair does not take it back while it stays in touch
		void teleportResponder(int i, CPShape s, float sd, ref SBSpaceHashQueryAttributes a)
		{
			SBTeleporter tp = (SBTeleporter)s.data;
			Fluid f = a.fluid;
			ref fgTeleportTime t = ref f.teleportTimes[i];
			if (!enters(ref t.stepNumber, t.teleportID == tp.teleporterPairID, f.currentStep)) return;
			t.teleportID = tp.teleporterPairID;
			if (f.particles[i].velocity.LengthSquared() < 0.000001f)
				f.particles[i].velocity = space.gravity;
			tp.teleportParticle(ref f.particles[i], sd);
		}

		// colorant and teleport: true unless the particle touched a zone of the same id in the last step; marks this step
		static bool enters(ref int stepNumber, bool sameId, int currentStep)
		{
			bool stays = sameId && stepNumber >= currentStep - 1;
			stepNumber = currentStep;
			return !stays;
		}
	}
}
