/*
 * Builds the level's static force paths from the SVG node with id "forces". Each path becomes a
 * chipmunk body with a chain of segment shapes tagged as wind or carrier. Unless the path is
 * hidden, it also gets point-sprite particles that flow along it. SBStaticForces owns the shared
 * particle, sprite and shape lists, and each SBStaticForce only keeps index ranges into them, so
 * moving or rotating one force touches just its slice. step advances every particle segment by
 * segment and wraps it around, draw renders the sprites as textured points, and OnExit frees the
 * GPU resources.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using System;
using System.Collections.Generic;


namespace lanritor
{
    public class SBStaticForces
    {
        const int DEFAULT_HUE = 25;
        const int DEFAULT_HUE_RANDOM = 25;
        
        const float DEFAULT_SATURATION = 1f;
        const float DEFAULT_VALUE = 1f;
        
        const float DEFAULT_SIZE = 10;
        const float DEFAULT_SIZE_RANDOM = 5;
        
        /// <summary>
        /// Particles per unit of segment length times stroke width, divided by 10000 in
        /// createParticlesWithPath.
        /// </summary>
        const float DEFAULT_DENSITY = 5;
        
        /// <summary>
        /// The per-segment particle count is clamped to this range before the global MAX_SPRITES
        /// cap.
        /// </summary>
        const int MIN_DENSITY = 1;
        const int MAX_DENSITY = 100;
        
        /// <summary>
        /// Capacity of both the sprite array and the vertex buffer; once it is reached, later paths
        /// get no particles.
        /// </summary>
        const int MAX_SPRITES = 300;
        
        TextureInfo _texture;

        ShaderProgram _shader;

        public void OnExit()
        {
            // The texture name removed here matches the path loaded in the constructor.
            _shader.Dispose();
            _buffer.Dispose();
            CCTextureCache.Shared.RemoveTextureByName("/Application/res/fire32_2.png");
        }

        List<FXSvgPath> _paths = new List<FXSvgPath>(10);
        List<sbStaticPathParticle> _particles = new List<sbStaticPathParticle>(50);
        
        List<CPBody> _bodies = new List<CPBody>(10);
        List<CPShape> _shapes = new List<CPShape>(50);
        
        int _particlesSpritesCount = 0;
        /// <summary>
        /// Sprite i holds the drawn state of particle i. createParticlesWithPath appends one of
        /// each together, and step relies on that shared index.
        /// </summary>
        CCPointSprite[] _particlesSprites = new CCPointSprite[MAX_SPRITES];

        /// <summary>
        /// Three vertex streams, position, RGBA color and point size, matching shader attribute
        /// bindings 0 to 2 and the three SetVertices calls in draw.
        /// </summary>
        VertexBuffer _buffer = new VertexBuffer(MAX_SPRITES, new VertexFormat[] { VertexFormat.Float2, VertexFormat.Float4, VertexFormat.Float });

        public SBStaticForces (FXSvgDoc doc, SBChipmunkSpace chipmunk) 
        {	
            _texture = CCTextureCache.Shared.AddImage ("/Application/res/fire32_2.png", true);

            _shader = new ShaderProgram("/Application/shaders/Particles.cgx");
            _shader.SetUniformBinding(0, "projViewMatrix");
            _shader.SetAttributeBinding(0, "a_Position");
            _shader.SetAttributeBinding(1, "a_Color");
            _shader.SetAttributeBinding(2, "a_Size");
			
			// The counter is static, so it is reset here; otherwise onTop would keep counting from
			// values handed out for an earlier set of forces.
			SBStaticForce.MaxBodyIndex = 0;
			
            FXSvgNode forces = doc.childById("forces");
            // Without a forces node, the texture and shader are still created but no forces are
            // added.
            if (forces == null) return;

            foreach (FXSvgNode node in forces.children)
            {
                FXSvgPath path = node as FXSvgPath;
                if (path != null) addForceFromNode(path, chipmunk);
            }
        }

        public SBStaticForce addForceFromNode(FXSvgPath path, SBChipmunkSpace chipmunk)
        {
            SBStaticForce force = new SBStaticForce();
            // The force shares the owner's lists and later indexes into them with the ranges
            // recorded below.
            force.particles = _particles;
            force.shapes = _shapes;
            
            float width = path.strokeWidth;

            float u = path.floatAttributeValue("u", DEFAULT_SIZE);
            float e = path.floatAttributeValue("e", 0);
            
            int allowCrosses = (int)path.floatAttributeValue("allow_crosses", 0);
            
            // Any type other than wind or carrier, including none, leaves SB_NONE_COLLISION. Such
            // a force gets no shapes, so startShapeIndex equals endShapeIndex.
            sbCollisionTypes t = sbCollisionTypes.SB_NONE_COLLISION;
            string stype = path.attributeValue("type");
            if (stype != null)
            {
                switch (stype)
                {
                    case "wind":
                        t = sbCollisionTypes.SB_WIND_COLLISION;
                        break;
                    case "carrier":
                        t = sbCollisionTypes.SB_CARRIER_WIND_COLLISION;
                        break;
                }
            }            

            CPBody b = new CPBody();
            // The body sits at the path's bounding-box center, and segment endpoints are made
            // relative to it, so moving the body moves the whole chain.
            b.p = path.bb.Center;
            force.setBody(b);
            // The body's data holds the allow_crosses value until onTop replaces it with an
            // ordering index.
            b.data = allowCrosses;
            _bodies.Add(b);
            
            force.startShapeIndex = _shapes.Count;
            
            if (t!= sbCollisionTypes.SB_NONE_COLLISION)
            {
                int count = path.pointsCount;
                CPShape prev = null;
                
                for (int i = 0; i < count - 1; i++)
                {
                    Vector2 p0 = path.points[i] - b.p;
                    Vector2 p1 = path.points[i + 1] - b.p;
                
                    // Segments of length 5 or less are skipped, the same threshold
                    // createParticlesWithPath uses. Each shape's radius is half the stroke width.
                    if (Vector2.Distance(p0, p1) > 5)
                    {	
                        CPShape shape = chipmunk.space.AddShape(new CPSegmentShape(b, p0, p1, width * 0.5f));
                        shape.e = e;
                        shape.u = u;
                        shape.collision_type = t;
                        _shapes.Add(shape);
                        
                        // Builds a forward chain through data. Each shape starts out pointing to
                        // itself, and adding the next shape repoints the previous one to it, so
                        // the last shape refers to itself. rotate rebuilds this chain in the
                        // opposite order when the direction flips.
                        shape.data = shape;
                        if (prev != null) prev.data = shape;
                        prev = shape;
                    }
                }
            }
            
            force.endShapeIndex = _shapes.Count;
            
            // Hidden paths get collision shapes but no particles. Their startIndex and endIndex
            // stay 0, so setPosition and rotate touch no particles.
            if (path.attributeValue("hidden") == null)
            {    
                int from = 0, to = 0;
                createParticlesWithPath(path, out from, out to);

                _paths.Add(path);
                
                force.startIndex = from;
                force.endIndex = to;
             }
            
            return force;
        }

        void createParticlesWithPath(FXSvgPath path, out int from, out int to)
        {
            // Example: the default density 5 becomes 0.0005, so a segment 100 long with stroke
            // width 20 gets 100 * 20 * 0.0005 = 1 particle.
            float density = path.floatAttributeValue("density", DEFAULT_DENSITY) / 10000f;
            
            float width = path.strokeWidth;

            float u = path.floatAttributeValue("u", DEFAULT_SIZE);
            float width_k = path.floatAttributeValue("width_k", 0.5f);

            int hue = (int)path.floatAttributeValue("hue", DEFAULT_HUE);
            int hue_rand = (int)path.floatAttributeValue("hue_rand", DEFAULT_HUE_RANDOM);
            
            float s = path.floatAttributeValue("s", DEFAULT_SATURATION);
            float v = path.floatAttributeValue("v", DEFAULT_VALUE);

            int size = (int)path.floatAttributeValue("size", DEFAULT_SIZE); 
            int size_rand = (int)path.floatAttributeValue("size_rand", DEFAULT_SIZE_RANDOM); 
            
            // With the default u of 10, speed is 40 and speed_rand is 20, giving particle speeds
            // between 20 and 60 along the segment direction.
            int speed = (int)path.floatAttributeValue("speed", u * 4);
            int speed_rand = (int)path.floatAttributeValue("speed_rand", speed * 0.5f); 
            
            int c = path.pointsCount;
            
            // from and to bound the particles appended by this call, as a half-open range into
            // _particles.
            from = _particles.Count;
            
            for (int i = 0; i < c - 1; i++)
            {
                Vector2 p0 = path.points[i];
                
                float dist = path.distances[i];

                if (dist > 5)
                {
                    Vector2 normal = path.directions[i];

                    // The count is clamped to MIN_DENSITY..MAX_DENSITY, then to the free sprite
                    // slots. When all 300 slots are used, the last clamp drops the count to 0 even
                    // after the minimum was applied.
                    int count = (int)(dist * width * density);
                    count = count < MIN_DENSITY ? MIN_DENSITY : count;
                    count = count > MAX_DENSITY ? MAX_DENSITY : count;
                    count = count > MAX_SPRITES - _particlesSpritesCount ? MAX_SPRITES - _particlesSpritesCount : count;

                    for (int j = 0; j < count; j++)
                    {
                        // Each particle starts at a random distance d along the segment and is
                        // pushed sideways by up to width * width_k on either side of the
                        // centerline.
                        float d = CCMath.frand() * dist;

                        Vector2 perp = Vector2.Multiply(CCMath.ccpPerp(normal), width * width_k * CCMath.ccRandomMinus1_1());

                        Vector2 pos = p0 + normal * d;
                        pos = pos + perp;

                        Vector2 vel = Vector2.Multiply(normal, speed + speed_rand * CCMath.ccRandomMinus1_1());

                        // dist - d is the distance left to the segment end, which step counts
                        // down.
                        sbStaticPathParticle particle = new sbStaticPathParticle(path, i, pos, vel, dist - d, u, perp, Vector2.Zero, 1);
                        _particles.Add(particle);

                        _particlesSprites[_particlesSpritesCount].pos = particle.pos;
                        setParticleColorAndSize(ref _particlesSprites[_particlesSpritesCount++], size, size_rand, hue, hue_rand, s, v);
                    }
                }
            }
            
            to = _particles.Count;
        }
        
        /// <summary>
        /// Size varies by half of size_rand either way, and hue by the full hue_rand. The defaults
        /// give sizes from 7.5 to 12.5 and hues from 0 to 50.
        /// </summary>
        static void setParticleColorAndSize(ref CCPointSprite sprite, int size, int size_rand, int hue, int hue_rand, float s, float v)
        {
            sprite.size = size + size_rand * CCMath.ccRandomMinus1_1() * 0.5f;
            sprite.colors = SBColorHelpers.hsvToColor(hue + hue_rand * CCMath.ccRandomMinus1_1(), s, v);
        }
        
        /// <summary>
        /// Forward particles use the segment that starts at point_index, backward ones the segment
        /// that ends at it. The velocity keeps its speed but is turned along that segment, and
        /// distance_to_move is reset to the full segment length.
        /// </summary>
        static Vector2 sbPathParticleNewDirection(sbStaticPathParticle p)
        {
            int c = p.direction > 0? p.point_index : p.point_index - 1;
            
            Vector2 normal = p.path.directions[c] * p.direction;
            
            p.distance_to_move = p.path.distances[c];
            
            p.velocity = CCMath.ccpMult(normal, CCMath.ccpLength(p.velocity));
            
            return normal;
        }
        
        public void step(float dt)
        {
            // Simulated time runs 1.2 times faster than the frame time passed in.
            dt *= 1.2f;

            for (int i = 0; i != _particles.Count; i++)
            {
                sbStaticPathParticle p = _particles[i];
                float width = p.path.strokeWidth;

                Vector2 delta = new Vector2(p.velocity.X * dt, p.velocity.Y * dt);
                
                float l = delta.Length();
                p.distance_to_move -= l;

                if (p.direction > 0)
                {
                    // On the last segment the threshold is -width/2, so a particle runs half the
                    // stroke width past the final point before it wraps. On other segments it
                    // switches as soon as the remaining distance goes negative.
                    float offset = (p.point_index >= p.path.pointsCount - 2)? -width * 0.5f : 0;
                    
                    if (p.distance_to_move < offset)
                    {
                        if (p.point_index < p.path.pointsCount - 2)
                        {
                            p.point_index++;
                            
                            // Shortens this frame's move by the overshoot, so the particle stops
                            // near the vertex instead of past it. The new segment direction
                            // applies from the next frame.
                            delta = delta + Vector2.Multiply(Vector2.Negate(Vector2.Normalize(delta)), Math.Abs(p.distance_to_move));
                            sbPathParticleNewDirection(p);
                        }
                        else
                        {
                            // Wraps to the start. The move is discarded and the particle is placed
                            // at the first point plus its sideways offset. It is then moved up to
                            // 10% of the first segment's length further along, and that distance
                            // is taken off distance_to_move.
                            delta = Vector2.Zero;

                            p.point_index = 0;
                            
                            Vector2 normal = sbPathParticleNewDirection(p);
                            
                            Vector2 pos = p.path.points[p.point_index];
                            l = p.path.distances[p.point_index - 0];
                            
                            float d = 0.1f * CCMath.frand() * l;
                            
                            p.pos = pos + p.normalOffset;
                            p.pos = p.pos + Vector2.Multiply(normal, d);
                            p.distance_to_move -= d;
                        }
                    }
                }
                else
                {
                    // Mirror of the forward case. Here point_index is the far end of the current
                    // segment, so index 1 means the first segment, where the half-width overshoot
                    // applies.
                    float offset = (p.point_index <= 1)? -width * 0.5f : 0;
                    
                    if (p.distance_to_move < offset)
                    {
                        if (p.point_index > 1)
                        {
                            p.point_index--;
                        
                            delta = delta + Vector2.Multiply(Vector2.Negate(Vector2.Normalize(delta)), Math.Abs(p.distance_to_move));
                            sbPathParticleNewDirection(p);
                        }
                        else
                        {
                            delta = Vector2.Zero;

                            // Wraps to the end. The particle is placed at the last point, and its
                            // backward direction comes from the final segment. That segment's
                            // length, distances[pointsCount - 2], also sets the random start
                            // distance.
                            p.point_index = p.path.pointsCount - 1;

                            Vector2 normal = sbPathParticleNewDirection(p);
                            
                            Vector2 pos = p.path.points[p.point_index];
                            l = p.path.distances[p.point_index - 1];
                            
                            float d = 0.1f * CCMath.frand() * l;
                            
                            p.pos = pos + p.normalOffset;
                            p.pos = p.pos + Vector2.Multiply(normal, d);
                            p.distance_to_move -= d;
                        }
                    }
                }

                p.pos.X += delta.X;
                p.pos.Y += delta.Y;

                // The force's offset from setPosition is added only here, so the stored particle
                // position stays in the path's original frame.
                _particlesSprites[i].pos = p.offset + p.pos;
            }
        }
        
        public void draw()
        {
            // Nothing is drawn when no path produced particles.
            if (_particlesSpritesCount <= 0) return;
            
            GraphicsContext g = Director.Instance.GL.Context;

            Matrix4 m = Director.Instance.GL.GetMVP();

            // Each stream reads the same sprite array, using the struct size as stride and a
            // different field offset. Only the first _particlesSpritesCount points are drawn.
            _buffer.SetVertices(0, _particlesSprites, 0, CCPointSprite.Size);
            _buffer.SetVertices(1, _particlesSprites, CCPointSprite.ColorOffset, CCPointSprite.Size);
            _buffer.SetVertices(2, _particlesSprites, CCPointSprite.SizeOffset, CCPointSprite.Size);

            g.SetShaderProgram(_shader);
            _shader.SetUniformValue(0, ref m);

            g.SetTexture(0, _texture.Texture);
            g.SetVertexBuffer(0, _buffer);
            g.DrawArrays(DrawMode.Points, 0, _particlesSpritesCount);
        }
        		
    }

    public class SBStaticForce
    {
        public int direction;
        Vector2 _pos;
        Vector2 _initialPos;
        public CPBody _body;
        public List<sbStaticPathParticle> particles;
        public List<CPShape> shapes;
        public int startShapeIndex;
        public int endShapeIndex;
        public int startIndex;
        public int endIndex;
        
        /// <summary>
        /// Shared by all forces and reset by the SBStaticForces constructor; onTop hands out
        /// increasing values from it.
        /// </summary>
        public static int MaxBodyIndex;
		
        public void setBody(CPBody b)
        {
            _body = b;
            // Remembered so setPosition can express later positions as an offset from the starting
            // one.
            _initialPos = _body.p;
            
            // The body's i field carries the flow direction, 1 or -1, and starts at 1 to match
            // direction.
            _body.i = 1f;
            direction = 1;
        }
        
        public void setPosition(Vector2 pos)
        {
            _pos = pos;

            for (int i = startIndex; i < endIndex; i++)
            {
                sbStaticPathParticle p = particles[i];
                // Every particle of this force gets the same offset, which step applies when it
                // writes sprite positions.
                p.offset = _pos - _initialPos;
            }
			
            _body.p = _pos;
        }
        
        public void rotate(float da)
        {
            // Only the sign of da sets the direction, and zero counts as forward. The body angle
            // still changes by da on every call, even without a flip.
            int d = da < 0? -1 : 1;
            if (d != direction)
            {
                direction = d;
                _body.i = direction;
                
                // Re-links the shape chain so each segment's data points to the next one in the
                // new flow direction, and the end segment points to itself.
                if (endShapeIndex > startShapeIndex)
                {
                    if (direction > 0)
                    {
                        for (int i = startShapeIndex; i < endShapeIndex - 1; i++)
                        {
                            CPShape c = shapes[i];
                            CPShape n = shapes[i + 1];
                            
                            c.data = n;
                        }
                        
                        CPShape l = shapes[endShapeIndex - 1];
                        l.data = l;
                    }
                    else
                    {
                        for (int i = endShapeIndex - 1; i > startShapeIndex; i--)
                        {
                            CPShape c = shapes[i];
                            CPShape n = shapes[i - 1];
                            
                            c.data = n;
                        }
                        
                        CPShape l = shapes[startShapeIndex];
                        l.data = l;
                    }
                }

                for (int i = startIndex; i < endIndex; i++)
                {
                    sbStaticPathParticle p = particles[i];
                    
                    p.direction = direction;

                    // Moves point_index to the other end of the current segment and turns the
                    // remaining distance into the distance already travelled. Example: a forward
                    // particle on segment 2 of length 50 with 20 left ends up with point_index 3
                    // and 30 left going backward. Reversing again uses choose 2 and restores
                    // point_index 2.
                    int choose = direction < 0 ? p.point_index : p.point_index - 1;
                    p.point_index = direction < 0 ? p.point_index + 1 : p.point_index - 1;

                    // reverse velocity
                    p.velocity = -p.velocity;
                    p.distance_to_move = p.path.distances[choose] - p.distance_to_move;
                }
            }
            
            _body.Angle = _body.a + da;
        }

        public void onTop(float z)
        {
            // Each call gives this body a value above every earlier one, replacing the
            // allow_crosses value stored at creation.
            _body.data = ++MaxBodyIndex;
        }
    }
}
