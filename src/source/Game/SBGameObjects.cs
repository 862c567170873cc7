/*
 * Drives two sprite particle effects and one scene's music. SBLinearForce keeps a pool of point
 * sprites streaming from point a toward point b inside a band of half-width r, and recycles each
 * point near a once it passes b. Update moves and turns the whole band when its ends change, and
 * step advances it each frame. SBNature reads a "nature" node from an SVG document, picks
 * parameters for snow, rain, stars or bubbles, and runs a fixed-size sprite pool whose live
 * particles sit at the front of the array, with retired ones swapped behind pCount for reuse.
 * SBMusic loads a track on init, plays it on onEnter and stops and unloads it on onExit.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace lanritor
{
	public class SBLinearForce
	{
		private const int HUE        = 200;
		private const int HUE_RANDOM = 10;
		private const int SIZE        = 7;
		private const int SIZE_RANDOM = 3;

		public bool active;
		public Vector2 a;			//expo from
		public Vector2 b;			//expo to
		public Vector2 abN;			//expo direction
		public float r;
		public float distance;
		public float speed;			//for update. for adding speed to point velocity, used distancePassed
		/// <summary>
		/// Fixed at construction; the pool never grows or shrinks.
		/// </summary>
		public int pointsCount;
		public CCPointSprite [] pointSprites;
		/// <summary>
		/// For each point, how far it still has to travel along abN before reaching b; step
		/// recycles the point once this drops below zero.
		/// </summary>
		public float [] distancesToMove;
		public float z; //write/read

		/// <summary>
		/// Each point starts at a random distance along a→b and is pushed sideways along the
		/// perpendicular of abN by r times a random factor, so the band starts already filled.
		/// </summary>
		public SBLinearForce(Vector2 a, Vector2 b, float r, float speed, double density)
		{
			this.a = a;
			this.b = b;
			this.r = r;
			this.speed = speed;
			this.active = true;
			this.abN       = Vector2.Normalize(Vector2.Subtract(b, a));
			this.distance  = Vector2.Distance(a, b);
			// E.g. r 8, distance 300 and density 1/300 give 8 points; an r or density of zero
			// gives an empty pool.
			this.pointsCount        =	(int)(r * distance * density);
			this.pointSprites   = new CCPointSprite[this.pointsCount];
			this.distancesToMove = new float[this.pointsCount];
			
			for(int i = 0; i < this.pointsCount; ++i)
			{
				float distancePassed  = CCMath.frand() * this.distance;
				Vector2 posOnExpo  = Vector2.Add(a, Vector2.Multiply(this.abN, distancePassed));
				
				posOnExpo = Vector2.Add(posOnExpo, Vector2.Multiply(CCMath.ccpPerp(this.abN),r * CCMath.ccRandomMinus1_1()));
				// Remaining travel is measured along the axis only; the sideways offset does not
				// count.
				this.distancesToMove[i]      = this.distance - distancePassed;

				this.pointSprites[i].pos 	 = posOnExpo;

				setColorAndSize(ref pointSprites[i]);
			}
		}

		/// <summary>
		/// Moves the band to new ends aV, bV. Each point is first shifted by the change in a, then
		/// turned about aV by the change in direction angle, so points keep their place relative to
		/// the axis. The loop reads the old a and abN, so the fields are overwritten only
		/// afterwards. distance, r and the pool size keep their constructor values.
		/// </summary>
		public void Update(Vector2 aV, Vector2 bV, float speedV)
		{
			//calculate transformation
			Vector2 vectorNew = Vector2.Normalize (Vector2.Subtract (bV, aV));
			Vector2 dP = Vector2.Subtract (aV, this.a);
			
			float angleDelta  = (float) (CCMath.ccpToAngle(vectorNew) - CCMath.ccpToAngle(this.abN));
			
			for (int i = 0; i < this.pointsCount; ++i) {
				this.pointSprites [i].pos = Vector2.Add (this.pointSprites [i].pos, dP);
				this.pointSprites [i].pos = FXGeometry.fxRotatePoint (this.pointSprites [i].pos, aV, angleDelta);
			}
			
			this.a = aV;
			this.b = bV;
			this.abN = vectorNew;
			this.speed = speedV;
		}
		
		public void step (float dt)
		{
			for (int i = 0; i < this.pointsCount; ++i) {
				// Each point gets an extra (i % 5) * HUE_RANDOM of speed, which gives five speed
				// lanes; e.g. speed 10 and i = 7 give (10 + 2*10) * dt = 30*dt.
				float distanceDelta = (this.speed + i % 5 * HUE_RANDOM) * dt;
				Vector2 shift = Vector2.Multiply (this.abN, distanceDelta);
				this.distancesToMove [i] = this.distancesToMove [i] - distanceDelta;
				// Once past b, the point is respawned within 0.1 * frand() * distance of a, with a
				// new sideways offset, size and color. shift is zeroed so the point is not moved
				// again this frame.
				if (this.distancesToMove [i] < 0) { //Реюз удаленной точки
					shift = Vector2.Zero;
					
					float distancePassed = 0.1f * CCMath.frand() * this.distance;
					this.pointSprites [i].pos = Vector2.Add (this.a, Vector2.Multiply (this.abN, distancePassed));
					this.pointSprites [i].pos = Vector2.Add (this.pointSprites [i].pos, Vector2.Multiply (CCMath.ccpPerp (this.abN), this.r * CCMath.ccRandomMinus1_1 ()));
					this.distancesToMove [i] = this.distance - distancePassed;
					setColorAndSize (ref this.pointSprites [i]);
				}
				
				this.pointSprites [i].pos.X += shift.X;
				this.pointSprites [i].pos.Y += shift.Y;
			}
		}
		
		/// <summary>
		/// Size is SIZE plus SIZE_RANDOM times a random factor, then divided by twice
		/// SETTINGS.spriteScale. Hue is HUE plus HUE_RANDOM times a random factor.
		/// </summary>
		private static void setColorAndSize(ref CCPointSprite sprite)
		{
			sprite.size = SIZE + SIZE_RANDOM * CCMath.ccRandomMinus1_1();
			sprite.size *= (1.0f / SETTINGS.spriteScale / 2.0f);
			sprite.colors = SBColorHelpers.hsvToColor (HUE + HUE_RANDOM * CCMath.ccRandomMinus1_1(), 1, 0);
		}
	}

	/// <summary>
	/// initWithMusicName must run before the object enters a scene: onEnter plays the sound it
	/// resolved, and onExit stops playback and unloads that same sound.
	/// </summary>
	public class SBMusic : SBSceneObject
	{
		private sbSoundTypes _sound;
		private int _soundID;

		public void initWithMusicName(string name, FXSvgImage img, SBChipmunkSpace chipmunk)
		{
			_sound = SBSounds.soundForName(name);
			_radius = 0;
			SBSounds.loadMusic(_sound);
		}

		public override void onEnter()
		{
			SBSounds.playMusic(_sound, true);
		}

		public override void onExit()
		{
			SBSounds.stopMusic();
			SBSounds.unloadMusic(_sound);
		}
	}

	public class SBNature
	{
		/// <summary>
		/// Chooses the per-particle update. The constructor sets STARS only for "stars"; every
		/// other type stays SNOW.
		/// </summary>
		internal enum SBNatureStepType
		{
			SNOW,
			STARS
		}
		
		/// <summary>
		/// Pool of pCapacity particles; indices below pCount are live, and those from pCount up are
		/// retired and kept for reuse.
		/// </summary>
		private sbNatureParticle [] particles;	
		private int pCount;
		private int pCapacity;
		/// <summary>
		/// How many retired particles step may respawn per call.
		/// </summary>
		private int particlesPerStep;
		/// <summary>
		/// Leaving rect retires a particle; fromRect is the spawn area for respawned particles.
		/// </summary>
		private CGRect rect, fromRect;
		private Vector4 color;
		private Vector2 dir, dirRand;
		private Vector2 anchorPoint,anchorPointRand;
		private float velocity, velocityRand;
		private float colinearVariation;
		private float normalVariationK;
		private float rotationVelocity;
		private float size, sizeRand;
		/// <summary>
		/// Stays false when the document has no "nature" node, which makes step return at once.
		/// </summary>
		private bool valid;
		
		SBNatureStepType type;
		/// <summary>
		/// Shared clock for sway and pulse, started at 10 * frand().
		/// </summary>
		float time;
		
		/// <summary>
		/// Sets defaults, which snow uses as they are, then overrides them by the "type" attribute.
		/// An unrecognized type leaves pCapacity 0, so the pool is empty. Rain and bubbles keep
		/// type SNOW and use snowStep. The antigravity flag affects only snow: it reverses the
		/// velocity and moves the spawn strip to just below y 0.
		/// </summary>
		public SBNature (FXSvgDoc doc, SBWorldSettings world)
		{
			FXSvgNode svgParticles = doc.childById("nature");
			if(svgParticles != null)
			{
				valid = true;
				string sType = svgParticles.attributeValue("type");
				bool antigravity = (svgParticles.floatAttributeValue("antigravity", 0.0f) > 0.0f);
				pCapacity = pCount = 0;
				particlesPerStep = 2;
				dir = new Vector2(0, -1);
				dirRand = new Vector2(0, 0);
				anchorPoint = new Vector2(0.5f, 0.5f);
				anchorPointRand = new Vector2(0.5f, 0.5f);
				rect = new CGRect(0, 0, world.width, world.height);
				fromRect = new CGRect(0, world.height, world.width, 10);
				colinearVariation = 3;
				normalVariationK = 0.02f;
				size = 7;
				sizeRand = 3;
				rotationVelocity = 180;
				type = SBNatureStepType.SNOW;
				color = Colors.White;
		
				string [] particlesNames = new string[5];
				int particlesNamesCount = 1; 
				particlesNames[0] = "snow";
				switch(sType)
				{
				case "snow": // default
					pCapacity = 20;
					velocity = 75;
					velocityRand = 25;
					if(antigravity)
					{
						velocity = -velocity;
						fromRect = new CGRect(0, -10, world.width, 10);
					}
					break;
				case "rain": 
					particlesPerStep = 2;
					dir = new Vector2(0, -1);
					dirRand = new Vector2(0.05f, 0);
					anchorPoint = new Vector2(0.5f, 0.5f);
					anchorPointRand = new Vector2(0, 0);
					pCapacity = 40;
					velocity = 1000;
					velocityRand = 200;
					normalVariationK = 0;
					rotationVelocity = 0;
					size = 5;
					sizeRand = 2;
					particlesNames[0] = "drop";
					break;
				case "stars":
					anchorPoint = new Vector2(0.5f, 0.5f);
					anchorPointRand = new Vector2(0, 0);
					pCapacity = 20;
					particlesPerStep = 10;
					size = 40;
					sizeRand = 15;
					rect = new CGRect(0, 0, world.width, world.height);
					fromRect = new CGRect(0, 0, world.width, world.height);
					type = SBNatureStepType.STARS;
					velocity = 20;
					velocityRand = 10;
					particlesNames[0] = "star";
					colinearVariation = 3;
					normalVariationK = 0.1f;
					dir = new Vector2(0, 0);
					dirRand = new Vector2(1, 1);
					rotationVelocity = 0;
					break;
				case "bubbles":
					pCapacity = 20;
					velocity = 155;
					velocityRand = 35;
					fromRect = new CGRect(0, -1, world.width, 1);
					dir = new Vector2(0, 1);
					dirRand = new Vector2(0.5f, 0);

					break;
				}
				
				particles = new sbNatureParticle[pCapacity];
				
				time = 10 * CCMath.frand();
				// Every slot is filled at once and spawned over the whole rect rather than
				// fromRect, so the effect starts with the area already covered.
				for (int i = 0; i < pCapacity; ++i) 
				{
					sbNatureParticle p = particles[pCount++];
					// With particlesNamesCount 1, the index is always 0.
					string spriteName = particlesNames[CCMath.rand() % particlesNamesCount];
					p.sprite = FXSpriteHelper.spriteFromName (spriteName, SBShared.Shared().atlas, SETTINGS.NATURE_Z);
					p.sprite.visible = false;
					particleInit(ref p, this.rect);
					particles[pCount - 1] = p;
				}
			}
		}
		
		/// <summary>
		/// Randomizes one particle from the shared parameters. Velocity is velocity plus
		/// velocityRand times a random factor (snow: 75 and 25). Sideways sway amplitude is
		/// proportional to that velocity and normalVariationK. Direction is dir plus dirRand times
		/// one random factor, normalized.
		/// </summary>
		private void particleInit(ref sbNatureParticle p, CGRect fromRect)
		{
			var sprite = p.sprite;
			p.velocity = velocity + CCMath.ccRandomMinus1_1() * velocityRand;
			p.normalVariation = p.velocity * normalVariationK * CCMath.frand();
			p.colinearVariation = colinearVariation * CCMath.frand();
			// For stars, dir is (0,0) and dirRand is (1,1), so both components get the same factor
			// and the direction always lies on the diagonal; e.g. a factor of 0.5 gives (0.707,
			// 0.707).
			p.dir = Vector2.Normalize(Vector2.Add(dir, Vector2.Multiply(dirRand, CCMath.ccRandomMinus1_1())));
			sprite.rotation = 90 - CCMath.RadiansToDegrees((float)CCMath.ccpToAngle(p.dir));
			p.rotationVelocity = CCMath.ccRandomMinus1_1() * rotationVelocity;
			
			sprite.anchorPoint = Vector2.Add(anchorPoint, Vector2.Multiply(anchorPointRand, CCMath.ccRandomMinus1_1()));
			sprite.position = Vector2.Add(fromRect.origin, new Vector2(fromRect.width * CCMath.frand(), fromRect.height * CCMath.frand()));
			
			float width = sprite.width;
			// Scale makes the drawn width about size plus sizeRand times the random factor; e.g. a
			// 20-wide sprite with size 7 and sizeRand 3 gets 0.35 plus 0.15 times that factor.
			sprite.scale = (size / width) + (CCMath.ccRandomMinus1_1() * sizeRand / width);
			p.scale = sprite.scale;
			
			p.step = 0;
			// Lifetime of about 150 steps, spread by 50 times a random factor; only starsStep
			// reads it.
			p.endStep = (int) (150 + CCMath.ccRandomMinus1_1()*50); 
			sprite.Color = color;
			sprite.visible = true;
			sprite.opacity = 255;
		}
		
		/// <summary>
		/// First respawns up to particlesPerStep retired particles from fromRect, then advances
		/// every live one. A particle that leaves rect, or whose scale or opacity is at or below
		/// zero, is retired by swapping it with the last live entry and decrementing pCount. i is
		/// stepped back so the swapped-in particle is checked in this same pass.
		/// </summary>
		public void step(float dtV)
		{
			if(!valid)return;
			time += dtV;
			if (pCount < pCapacity) 
			{
				for(int i = 0; i < particlesPerStep; ++i )
				{
					if (pCount < pCapacity) 
					{
						sbNatureParticle p = particles[pCount++];
						particleInit(ref p, this.fromRect);
						particles[pCount - 1] = p;
					}
				}
			}
			for(int i = 0; i < pCount; ++i )
			{
				sbNatureParticle p = particles[i];
				switch (type) {
				case SBNatureStepType.SNOW:
					snowStep(ref p, dtV);
					break;
				case SBNatureStepType.STARS:
					starsStep(ref p, dtV);
					break;
				}
				particles[i] = p;
				if(!(CCMath.pointInRect(rect.Rectangle, p.sprite.position)) || p.sprite.scale <= 0 || p.sprite.opacity <= 0)
				{
					p.sprite.visible = false;
					
					particles[i] = particles[--pCount];
					// The retired particle is parked just after the live range, so its sprite is
					// reused on respawn.
					particles[pCount] = p;
					--i;
				}
			}
		}
		
		/// <summary>
		/// Moves along p.dir at p.velocity and adds a sideways offset of normalVariation *
		/// sin(colinearVariation * time). Because time is shared, particles differ only in sway
		/// amplitude and frequency.
		/// </summary>
		void snowStep(ref sbNatureParticle p, float dtV)
		{
			var step = Vector2.Add(p.sprite.position, Vector2.Multiply(p.dir, p.velocity * dtV));
			step = Vector2.Add(step, Vector2.Multiply(CCMath.ccpPerp(p.dir), p.normalVariation * (float)Math.Sin(p.colinearVariation * time)));
			p.sprite.position = step;
			p.sprite.rotation += p.rotationVelocity * dtV;
		}
		
		void starsStep(ref sbNatureParticle p, float dtV)
		{
			// Grows from 0.01 toward full scale over the first 30 steps; e.g. step 15 gives 0.01 +
			// 0.5 * scale.
			if (p.step < 30) {
				p.sprite.scale = 0.01f + p.scale * (p.step / 30.0f);
			} else if (p.step > p.endStep) {
				p.sprite.scale -= 2.0f * dtV;
				p.sprite.floatOpacity -= 300.0f * dtV;
			} else {
				// Otherwise, steps 71 to 98 of each hundred get jitter of 0.05 times a random
				// factor, and the rest pulse by 0.1 * sin(10 * time).
				if (p.step % 100 > 70 && p.step % 100 < 99) {
					p.sprite.scale = p.scale + CCMath.ccRandomMinus1_1() * 0.05f;
				} else
					p.sprite.scale = p.scale + (float)Math.Sin(10.0f * time) * 0.1f;
			}
			
			var step = Vector2.Add(p.sprite.position, Vector2.Multiply(p.dir, p.velocity * dtV));
			step = Vector2.Add(step, Vector2.Multiply(CCMath.ccpPerp(p.dir), p.normalVariation * (float)Math.Sin(p.colinearVariation * time)));
			// Adds a small circular drift of radius 0.5 driven by the shared time.
			step = Vector2.Add(step, new Vector2((float) Math.Sin(time) * 0.5f, (float) Math.Cos(time) * 0.5f));
			p.sprite.position = step;
			p.sprite.rotation += p.rotationVelocity * dtV;
			
			// The modulus is redrawn each call as (int)(30 + 40 * frand()). Step 0 is divisible by
			// any modulus, so a new direction is picked on the first step.
			if(p.step % (int)(30 + CCMath.frand() * 40) == 0) {
				p.dir = Vector2.Normalize(Vector2.Add(dir, Vector2.Multiply(dirRand, CCMath.ccRandomMinus1_1())));
			}
			
			++p.step;
		}
		
		public void draw()
		{

		}
	}

}
