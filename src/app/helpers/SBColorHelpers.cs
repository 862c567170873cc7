/*
 * Maps between game color values and render colors. A 7×7 lookup table gives the result of mixing
 * two fgColor values, another table gives each value's RGBA byte color, a string switch parses
 * color names, and hsvToColor converts HSV to a floating-point RGBA vector. Both tables are
 * indexed by the enum's integer value.
 */
using System;
using Sce.PlayStation.Core;

namespace lanritor
{
    public class SBColorHelpers
    {
        
		/// <summary>
		/// Rows and columns follow the order of the first row. Mixing with the first entry returns
		/// the other color. Two different colors from the next three entries give one of the last
		/// three, for example RED with YELLOW gives ORANGE. Every other pair, including a color
		/// with itself, gives FG_NONE. The table is symmetric, so argument order does not matter.
		/// </summary>
		static fgColor[,] __blendingTable = {
		{fgColor.FG_NONE,	fgColor.FG_RED,		fgColor.FG_YELLOW,	fgColor.FG_BLUE,	fgColor.FG_ORANGE,	fgColor.FG_PURPLE,	fgColor.FG_GREEN},
        {fgColor.FG_RED,	fgColor.FG_NONE,	fgColor.FG_ORANGE,	fgColor.FG_PURPLE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE},
		{fgColor.FG_YELLOW,	fgColor.FG_ORANGE,	fgColor.FG_NONE,	fgColor.FG_GREEN,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE},
		{fgColor.FG_BLUE,	fgColor.FG_PURPLE,	fgColor.FG_GREEN,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE},	
		{fgColor.FG_ORANGE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE},
		{fgColor.FG_PURPLE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE},
		{fgColor.FG_GREEN,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE,	fgColor.FG_NONE},
        };

        /// <summary>
        /// Opaque colors in the same index order as the blending table, starting with black at
        /// index 0.
        /// </summary>
        static UByte4[] __renderColors = new [] {
            new UByte4( 0,   0,   0,    255 ),
            new UByte4( 255, 0,   0,    255 ),
            new UByte4( 255, 255, 0,    255 ),
            new UByte4( 0,   0,   255,  255 ),
            new UByte4( 255, 160, 0,    255 ),
            new UByte4( 153, 0,   153,  255 ),
            new UByte4( 0,   255, 0,    255 ),
        };			
				
		public static fgColor sbColorBlending(fgColor c1, fgColor c2)
        {
            // An enum value outside 0..6 throws IndexOutOfRangeException.
            return __blendingTable[(int)c1,(int)c2];
        }


        /// <summary>
        /// Matching is exact and case-sensitive. Any other string, including null or "Red", falls
        /// to the default.
        /// </summary>
        public static fgColor sbColorFromName(string colorName)
        {
			switch (colorName) {
                case "orange": return fgColor.FG_ORANGE;
                case "red": return fgColor.FG_RED;
                case "yellow": return fgColor.FG_YELLOW;
                case "blue": return fgColor.FG_BLUE;
                case "green": return fgColor.FG_GREEN;
                case "purple": return fgColor.FG_PURPLE;
                // The fallback is FG_BLACK, not FG_NONE.
                default: return fgColor.FG_BLACK;
            }
        }

        /// <summary>
        /// Expects s and v in 0..1 and h in degrees. Worked example: h=90, s=1, v=1 gives hh=1.5,
        /// sector i=1 and f=0.5. Then p=0 and q=t=0.5, so the result is (0.5, 1, 0, 1).
        /// </summary>
        public static Vector4 hsvToColor(float h, float s, float v)
        {
            // Alpha starts at 1 and is never changed, so every result is opaque.
            Vector4 renderColor = new Vector4(0, 0, 0, 1);
			
            double r;
			double g;
			double b;

            // Hue is rounded to a whole degree before it is split into 60-degree sectors.
            double hh = Math.Round(h) / 60.0;
            // Gives sectors 0..5 for non-negative hue, so 360 wraps to sector 0. A negative hue
            // gives a negative remainder, which hits the default case.
            double i = Math.Floor(hh) % 6;
            // Fractional position inside the sector, in 0..1.
            double f = hh - Math.Floor(hh);

            // p is the minimum channel. q falls and t rises across the sector; each case picks
            // which channel takes which value.
            double p = (v * (1.0f - s));
            double q = (v * (1.0f - (f * s)));
            double t = (v * (1.0f - (1.0f - f) * s));

            switch ((int)i) {
                case 0:
					r = v; g = t; b = p;
                    break;
                case 1:
					r = q; g = v; b = p;
                    break;
                case 2:
					r = p; g = v; b = t;
                    break;
                case 3:
					r = p; g = q; b = v;
                    break;
                case 4:
					r = t; g = p; b = v;
                    break;
                case 5:
					r = v; g = p; b = q;
                    break;
                // Reached only for a negative sector index and returns black.
                default:
					r = g = b = 0;
                    break;
            }

            renderColor.R = (float)r;
            renderColor.G = (float)g;
            renderColor.B = (float)b;
			
            return renderColor;
        }

        /// <summary>
        /// Same indexing as the blending table; out-of-range values throw.
        /// </summary>
        public static UByte4 fgColorToColor(fgColor c)
        {
            return __renderColors[(int)c];
        }
    }
}
