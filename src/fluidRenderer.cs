/*
 * Draws the fluid's particles as textured point sprites, choosing a single-color shader or a
 * per-vertex color shader by numberOfColors. Each path first fills a CPU array with points,
 * counted in _toDrawCount. It then uploads that array to a vertex buffer and draws that many
 * points with the current GL model-view-projection matrix. Only particles whose grid neighbour
 * list is non-empty are drawn, and those lists are trimmed during density relaxation. When
 * renderLinks is set, extra points are spaced along each neighbour pair.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using lanritor;

namespace lanritor {

public class FluidRenderer {
    /// <summary>
    /// Caps the points drawn per frame; the link count is cut so that particles plus link points
    /// fit.
    /// </summary>
    const int MAX_POINTS_TO_RENDER = 12000;

    /// <summary>
    /// Number of points placed between the two ends of each link, with the ends themselves
    /// excluded.
    /// </summary>
    public int pointsPerLink = 1;
    public bool renderLinks;
    public bool avoidLongLinks = false;

    public float particleSize;
    /// <summary>
    /// A value above 1 selects the blended-color path; exactly 2 selects averaging instead of the
    /// darker mix.
    /// </summary>
    public int numberOfColors;

    Fluid _fluid;
    TextureInfo _texture;
    ShaderProgram _shader;
    Vector2[] _onlyPositions;
    VertexBuffer _onlyPositionsBuffer;
    ShaderProgram _colorShader;
    CCPosColorSprite[] _points;
    VertexBuffer _pointsBuffer;
    /// <summary>
    /// Per-particle colors indexed by particle slot; the two-color blend writes averages back into
    /// it while links are processed.
    /// </summary>
    UByte4[] _realColors;
    int _toDrawCount = 0;

    public FluidRenderer(Fluid fluid)
    {
        _fluid = fluid;
        
        _texture = CCTextureCache.Shared.AddImage("/Application/res/fire.png", true);

        _shader = new ShaderProgram("/Application/shaders/Fluid.cgx");
        // These binding slots match the indexes later passed to SetUniformValue: 0 for the matrix,
        // 1 for point size, 2 for color.
        _shader.SetUniformBinding(0, "projViewMatrix");
        _shader.SetUniformBinding(1, "u_size");
        _shader.SetUniformBinding(2, "u_color");
        _shader.SetAttributeBinding(0, "a_Position");
        _onlyPositions = new Vector2[MAX_POINTS_TO_RENDER];

        _onlyPositionsBuffer = new VertexBuffer(MAX_POINTS_TO_RENDER, VertexFormat.Float2);

        _colorShader = new ShaderProgram("/Application/shaders/ColorFluid.cgx");
        _colorShader.SetUniformBinding(0, "projViewMatrix");
        _colorShader.SetUniformBinding(1, "u_size");
        _colorShader.SetAttributeBinding(0, "a_Position");
        _colorShader.SetAttributeBinding(1, "a_Color");
        _points = new CCPosColorSprite[MAX_POINTS_TO_RENDER];
        // Interleaved position and normalized byte color per vertex, matching the two attributes
        // of the color shader.
        _pointsBuffer = new VertexBuffer(MAX_POINTS_TO_RENDER, VertexFormat.Float2, VertexFormat.UByte4N);
        _realColors = new UByte4[fluid.capacity];
    }

    public void configureRendererForLevel()
    {
    }

    public void setParticlesColor(fgColor c) {
        _fluid.defaultColor = c;
        // Every slot up to capacity is recolored, not only live ones, and new particles take the
        // default.
        for (int i=0;i<_fluid.capacity;i++)
            _fluid.particles[i].color = c;
    }

    public void draw() {
        if (_fluid.particlesCount == 0)
            return;

        if (numberOfColors>1)
            drawWithBlending();
        else 
            drawWithOneColor();
    }

    void drawWithOneColor() {
        updateOnlyPositions();

        var color = Colors.Black;

        var c = Director.Instance.GL.Context;
        Matrix4 mat = Director.Instance.GL.GetMVP();
        // The whole array is uploaded, but only the first _toDrawCount points are drawn.
        _onlyPositionsBuffer.SetVertices(_onlyPositions);
        c.SetShaderProgram(_shader);
        _shader.SetUniformValue(0, ref mat);
        _shader.SetUniformValue(1, particleSize*SETTINGS.Scale);
        _shader.SetUniformValue(2, ref color);
        c.SetTexture(0, _texture.Texture);
        c.SetVertexBuffer(0, _onlyPositionsBuffer);
        c.DrawArrays(DrawMode.Points, 0, _toDrawCount);
    }

    void updateOnlyPositions() {
        int count = _fluid.particlesCount;

        _toDrawCount = 0;

        for (int i=0;i< count;i++) {
            if (_fluid.grid.particlesNeighbors[i].count>0) { // draw points only with links
                _onlyPositions[_toDrawCount++] = _fluid.particles[i].pos;
            }
        }

        if (renderLinks) {
            // Example: a pointsPerLink of 3 gives a step of 0.25 and places points at 25%, 50% and
            // 75% along the link.
            float percentStep = 1.0F/(pointsPerLink+1);
            // Room is reserved for every live particle, drawn or not: 1000 particles with a
            // pointsPerLink of 2 allow 5500 links.
            int maxLinks = (MAX_POINTS_TO_RENDER - count)/pointsPerLink;
            int linksCount = _fluid.grid.allPairs.count;
            if (maxLinks < linksCount)
                linksCount = maxLinks;

            for (int i = 0; i < linksCount; i++) {
                var p = _fluid.particles[_fluid.grid.allPairs.pairs[i].i1].pos;
                var p2 = _fluid.particles[_fluid.grid.allPairs.pairs[i].i2].pos;
                float percent = percentStep;
                
                var len = new Vector2(p2.X-p.X, p2.Y-p.Y);
                
                for (int j = 0; j < pointsPerLink; j++) {
                    _onlyPositions[_toDrawCount].X = p.X + len.X * percent;
                    _onlyPositions[_toDrawCount++].Y = p.Y + len.Y * percent;
                    percent += percentStep;
                }
            }
        }
    }

    /// <summary>
    /// Static scratch colors, shared by all renderers.
    /// </summary>
    static UByte4 __blendedColor;
    static UByte4 __blendedColor2;

    void drawWithBlending() {
        updatePositionsAndColors ();
        var c = Director.Instance.GL.Context;
        Matrix4 mat = Director.Instance.GL.GetMVP();

        // Both streams read the same interleaved array with stride CCPosColorSprite.Size, taking
        // positions at offset 0 and colors at ColorOffset.
        _pointsBuffer.SetVertices(0, _points, 0, CCPosColorSprite.Size);
        _pointsBuffer.SetVertices(1, _points, CCPosColorSprite.ColorOffset, CCPosColorSprite.Size);
        c.SetShaderProgram(_colorShader);
        _colorShader.SetUniformValue(0, ref mat);
        _colorShader.SetUniformValue(1, particleSize*SETTINGS.Scale);
        c.SetTexture(0, _texture.Texture);
        c.SetVertexBuffer(0, _pointsBuffer);

        c.DrawArrays(DrawMode.Points, 0, _toDrawCount);
    }

    void updatePositionsAndColors() {
        int count = _fluid.particlesCount;

        _toDrawCount = 0;

        for(int i =0;i<count;i++) {
            // Converted for every live particle, so link colors can use endpoints that are not
            // drawn.
            _realColors[i] = SBColorHelpers.fgColorToColor(_fluid.particles[i].color);

            if (_fluid.grid.particlesNeighbors[i].count>0) { // draw points only with links
                _points[_toDrawCount].pos = _fluid.particles[i].pos;
                _points[_toDrawCount++].colors = _realColors[i];
            }
        }

        if (renderLinks) {
            float percentStep = 1.0F/(pointsPerLink+1);
            int maxLinks = (MAX_POINTS_TO_RENDER - count)/pointsPerLink;
            var linksCount = _fluid.grid.allPairs.count;
            if (maxLinks < linksCount)
                linksCount = maxLinks;

            for (int i = 0; i < linksCount; i++) {
                var i1 = _fluid.grid.allPairs.pairs[i].i1;
                var i2 = _fluid.grid.allPairs.pairs[i].i2;
                var p = _fluid.particles[i1].pos;
                var p2 = _fluid.particles[i2].pos;
                UByte4 color1 = _realColors[i1];
                UByte4 color2 = _realColors[i2];

                if (numberOfColors==2) {
                    // Two-color mode averages the endpoint channels and stores the average back on
                    // both particles, so later links touching them start from already-blended
                    // colors; particle points were written above and keep their own color.
                    __blendedColor.X = (byte)((color1.X + color2.X)/2);
                    __blendedColor.Y = (byte)((color1.Y + color2.Y)/2);
                    __blendedColor.Z = (byte)((color1.Z + color2.Z)/2);
                    __blendedColor.W = 255;
                
                    _realColors[i1] = _realColors[i2] = __blendedColor;

                    // The X channel of the link points then leans 70/30 toward the first particle:
                    // 200 and 100 average to 150 but give 170 here. Alpha halves when the two
                    // colors differ.
                    __blendedColor.X = (byte)(0.7F*color1.X + 0.3F*color2.X);
                    __blendedColor.W = (color1.Equals(color2))?color1.W:(byte)(color1.W/2.0F);
                    __blendedColor2 = __blendedColor;
                } else {
                    __blendedColor.W = 255;
                
                    float inverse1X, inverse2X, inverse1Y, inverse2Y, inverse1Z, inverse2Z;

                    inverse1X = 255 - color1.X;
                    inverse2X = 255 - color2.X;
                    inverse1Y = 255 - color1.Y;
                    inverse2Y = 255 - color2.Y;
                    inverse1Z = 255 - color1.Z;
                    inverse2Z = 255 - color2.Z;

                    // Other counts mix each channel as 255 minus the root mean square of the
                    // inverted values, which darkens the result: 255 with 0 gives 255 -
                    // sqrt(255*255/2), about 74.
                    __blendedColor.X = (byte)(255 - System.Math.Sqrt((inverse1X*inverse1X+inverse2X*inverse2X)*0.5F));
                    __blendedColor.Y = (byte)(255 - System.Math.Sqrt((inverse1Y*inverse1Y+inverse2Y*inverse2Y)*0.5F));
                    __blendedColor.Z = (byte)(255 - System.Math.Sqrt((inverse1Z*inverse1Z+inverse2Z*inverse2Z)*0.5F));
                    __blendedColor2 = __blendedColor;
                }

                float percent = percentStep;
                var len = new Vector2(p2.X-p.X, p2.Y-p.Y);

                for (int j = 0; j < pointsPerLink; j++) {
                    _points[_toDrawCount].pos.X = p.X + len.X * percent;
                    _points[_toDrawCount].pos.Y = p.Y + len.Y * percent;
                    // Both scratch colors hold the same value at this point, so every point on the
                    // link gets that color.
                    _points[_toDrawCount++].colors = j==0?__blendedColor:__blendedColor2;
                    percent += percentStep;
                }
            }
        }
    }
};

}
