/*
 * Advances and renders a set of linear particle forces with one shared texture, shader and vertex
 * buffer. addForce creates each force and the buffer, step advances only active forces, and draw
 * uploads each active force's point sprites into the shared buffer and draws them as points.
 * OnExit releases the shader, the buffer and the cached texture.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace lanritor
{

    public class SBLinearForces {

        public void OnExit() {
            _shader.Dispose();
            if (_buffer != null) _buffer.Dispose();
            CCTextureCache.Shared.RemoveTextureByName("/Application/res/fire32_2.png");
        }
	
        private List<SBLinearForce> _forces = new List<SBLinearForce>(5);
        private VertexBuffer _buffer = null;
        private Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo _texture;
        private ShaderProgram _shader;
        
        public SBLinearForces() {
            _texture = CCTextureCache.Shared.AddImage("/Application/res/fire32_2.png", true);
            
            _shader = new ShaderProgram( "/Application/shaders/Particles.cgx" );
            // Binding indices match the vertex formats given in addForce: 0 position (Float2), 1
            // colour (Float4), 2 size (Float).
            _shader.SetUniformBinding (0, "projViewMatrix");
            _shader.SetAttributeBinding( 0, "a_Position");
            _shader.SetAttributeBinding( 1, "a_Color");
            _shader.SetAttributeBinding( 2, "a_Size");
        }
        
        public SBLinearForce addForce(Vector2 a, Vector2 b, float r, float speed, double density) {
            var force = new SBLinearForce (a, b, r,  speed, density);
            _forces.Add (force);
            // The buffer is created once, with the first force's pointsCount, and reused by every
            // later force.
            if (_buffer == null) _buffer = new VertexBuffer (force.pointsCount, 
                    new VertexFormat[]{VertexFormat.Float2, VertexFormat.Float4, VertexFormat.Float});
            return force;
        }
        
        public void updateForce(SBLinearForce force, Vector2 a, Vector2 b, float speed) {
            force.Update (a, b, speed);
        }
        
        public void step(float dt) {
            foreach (var force in _forces) {
                if (!force.active) continue;
                force.step (dt);
            }
        }
        
        public void draw() {
            // Returns early when no force was added, which is also when _buffer is still null.
            if (_forces.Count <= 0) return;
            var gl = Director.Instance.GL;
            var context = gl.Context;
            var mvp = gl.GetMVP();
            context.SetShaderProgram(_shader);
            _shader.SetUniformValue(0, ref mvp);
            context.SetTexture(0, _texture.Texture);

            foreach (var force in _forces) {
                if (!force.active) continue;
                // pointSprites is interleaved; each stream reads it at its field offset with a
                // CCPointSprite.Size stride, refilling the shared buffer before each force's draw
                // call.
                _buffer.SetVertices (0, force.pointSprites, 0, CCPointSprite.Size);
                _buffer.SetVertices (1, force.pointSprites, CCPointSprite.ColorOffset, CCPointSprite.Size);
                _buffer.SetVertices (2, force.pointSprites, CCPointSprite.SizeOffset, CCPointSprite.Size);
                context.SetVertexBuffer(0, _buffer);
                context.DrawArrays (DrawMode.Points, 0, force.pointsCount);
            }
        }
    }
}
