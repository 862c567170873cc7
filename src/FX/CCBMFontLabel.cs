/*
 * Draws text as one sprite per character, taken from a bitmap-font description file and its single
 * page texture. create looks up or parses the font file into a Configuration, which is cached by
 * path in a static dictionary and shared by every label using that font. Setting Value or
 * anchorPoint reruns layout, which throws away all child sprites and rebuilds them with per-glyph
 * offsets, kerning and line spacing. layout then applies colour and opacity, so each new sprite
 * gets the current tint. Position, rotation, scale and visibility are passed straight through to
 * the node.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	// Text label drawn from an AngelCode BMFont (text .fnt) page: one glyph sprite per character.
	public class CCBMFontLabel : Node
	{
		// A parsed .fnt file (cocos2d's CCBMFontConfiguration), shared by every label of that font
		class Configuration
		{
			public Dictionary<int, ccBMFontDef> chars = new Dictionary<int, ccBMFontDef>();
			public Dictionary<int, _KerningHashElement> kernings = new Dictionary<int, _KerningHashElement>();
			public int lineHeight;
			public TextureInfo texture;
		}

		static Dictionary<string, Configuration> _configurations = new Dictionary<string, Configuration>();
		/// <summary>
		/// Captures key=value pairs where the value is either a quoted run that may contain spaces
		/// or a run of non-spaces; the quotes are trimmed when stored, so file="a b.png" yields
		/// file -&gt; a b.png.
		/// </summary>
		static readonly Regex _pair = new Regex("(\\w+)=(\"[^\"]*\"|\\S+)");

		Configuration _config;
		string _text = "";
		Vector2 _anchor = new Vector2(0.5f, 0.5f);
		Vector4 _color = Colors.White;
		byte _opacity = 255;

		public float width;
		public float height;

		public static CCBMFontLabel create(string text, string fntFile)
		{
			CCBMFontLabel label = new CCBMFontLabel();
			label._config = configuration(fntFile);
			label.Value = text;
			return label;
		}

		public static CCBMFontLabel create(string text, string fntFile, int z)
		{
			// z is the order the caller gives to AddChild
			return create(text, fntFile);
		}

		static Configuration configuration(string fntFile)
		{
			Configuration config;
			// Each font file is read and its texture added to the cache only once per process;
			// later labels reuse the same Configuration.
			if (_configurations.TryGetValue(fntFile, out config))
				return config;

			config = new Configuration();
			// The page file is resolved relative to the font file's folder, with backslashes
			// turned into slashes.
			string folder = Path.GetDirectoryName(fntFile).Replace('\\', '/');
			using (StreamReader reader = new StreamReader(SBResource.OpenStream(fntFile)))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string tag = line.TrimStart().Split(' ')[0];
					Dictionary<string, string> v = new Dictionary<string, string>();
					foreach (Match m in _pair.Matches(line))
						v[m.Groups[1].Value] = m.Groups[2].Value.Trim('"');

					if (tag == "common")
						config.lineHeight = num(v["lineHeight"]);
					else if (tag == "page" && num(v["id"]) == 0)
						config.texture = CCTextureCache.Shared.AddImage("/Application/" + folder + "/" + v["file"], false);
					else if (tag == "char")
					{
						ccBMFontDef def = new ccBMFontDef();
						def.charID = (ushort)num(v["id"]);
						def.rect = new CGRect(num(v["x"]), num(v["y"]), num(v["width"]), num(v["height"]));
						def.xOffset = num(v["xoffset"]);
						def.yOffset = num(v["yoffset"]);
						def.xAdvance = num(v["xadvance"]);
						config.chars[def.charID] = def;
					}
					else if (tag == "kerning")
					{
						// Packs the pair as first << 16 | second; for example first 65 and second
						// 86 give 65*65536 + 86 = 4259926.
						int key = (num(v["first"]) << 16) | (num(v["second"]) & 0xffff);
						config.kernings[key] = new _KerningHashElement { key = key, amount = num(v["amount"]) };
					}
				}
			}
			_configurations[fntFile] = config;
			return config;
		}

		static int num(string s)
		{
			return int.Parse(s, CultureInfo.InvariantCulture);
		}

		// Rebuilds the glyph sprites: lines go down from the top, the anchor point of the text block sits at position.
		void layout()
		{
			// Every child is a glyph sprite, so all of them are removed before the rebuild.
			while (Children.Count > 0)
				RemoveChild(Children[0], false);

			string[] lines = _text.Split('\n');
			width = 0;
			// Height is the line count times lineHeight; for example "a\nb" with lineHeight 20
			// gives 40.
			height = _config.lineHeight * lines.Length;
			List<CCSprite> glyphs = new List<CCSprite>();
			List<Vector2> origins = new List<Vector2>();
			for (int l = 0; l < lines.Length; l++)
			{
				float x = 0;
				int prev = -1;
				foreach (char c in lines[l])
				{
					ccBMFontDef def;
					// Characters missing from the font are skipped entirely: they add no advance
					// and do not change prev.
					if (!_config.chars.TryGetValue(c, out def))
						continue;
					_KerningHashElement kerning;
					// prev is -1 for the first glyph of a line, so its key is negative. Stored
					// keys with non-negative ids cannot match it, and the first glyph gets no
					// kerning.
					int kern = _config.kernings.TryGetValue((prev << 16) | c, out kerning) ? kerning.amount : 0;
					prev = c;
					glyphs.Add(glyph(def.rect));
					origins.Add(new Vector2(x + kern + def.xOffset, height - l * _config.lineHeight - def.yOffset - def.rect.height));
					x += def.xAdvance + kern;
				}
				width = Math.Max(width, x);
			}
			// With anchor (0.5, 0.5), width 100 and height 40, the offset is (50, 20), so the text
			// block is centred on the node's position.
			Vector2 offset = new Vector2(_anchor.X * width, _anchor.Y * height);
			for (int i = 0; i < glyphs.Count; i++)
			{
				glyphs[i].Position = origins[i] - offset;
				AddChild(glyphs[i]);
			}
			applyColor();
		}

		// A sprite of the glyph's rect in the page texture, its origin at its bottom-left corner
		CCSprite glyph(CGRect r)
		{
			Vector2 size = _config.texture.TextureSizef;
			CCSprite sprite = new CCSprite() { TextureInfo = _config.texture, atlasW = size.X, atlasH = size.Y };
			sprite.TexCoords = new ImageRect((int)r.x, (int)r.y, (int)r.width, (int)r.height);
			return sprite;
		}

		void applyColor()
		{
			Vector4 c = _color;
			// Opacity scales the colour's alpha; for example alpha 1 at opacity 128 gives about
			// 0.502.
			c.A = _color.A * _opacity / 255.0f;
			foreach (Node child in Children)
				((CCSprite)child).Color = c;
		}

		public void Update()
		{
			layout();
		}

		public string Value
		{
			get { return _text; }
			// Null becomes an empty string, and every assignment rebuilds the sprites, even when
			// the text is unchanged.
			set { _text = value ?? ""; layout(); }
		}

		public Vector2 anchorPoint
		{
			get { return _anchor; }
			set { _anchor = value; layout(); }
		}

		public Vector2 position
		{
			get { return Position; }
			set { Position = value; }
		}

		public float rotation
		{
			get { return -CCMath.RadiansToDegrees(Angle); }
			// Exposed in degrees with the opposite sign to the node's Angle, which is in radians.
			set { Angle = CCMath.DegreesToRadians(-value); }
		}

		public float ScaleXY
		{
			get { return Scale.X; }
			set { Scale = new Vector2(value); }
		}

		public bool visible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		public Vector4 Color
		{
			get { return _color; }
			set { _color = value; applyColor(); }
		}

		public byte Opacity
		{
			get { return _opacity; }
			set { _opacity = value; applyColor(); }
		}
	}
}
