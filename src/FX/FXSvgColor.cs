/*
 * Numbers the SVG path commands from SVG_NONE (0) up to SVG_ARC_ABS (8), and defines a color with
 * float red, green, blue and alpha channels.
 */
using Sce.PlayStation.Core;

using Sce.PlayStation.HighLevel.GameEngine2D;

using Sce.PlayStation.Core.Graphics;

namespace lanritor
{
	public enum SvgCommands
	{
		SVG_NONE = 0,
		SVG_MOVETO_ABS,
		SVG_MOVETO_REL,
		SVG_LINETO_ABS,
		SVG_LINETO_REL,
		SVG_CURVETO_ABS,
		SVG_CURVETO_REL,
		SVG_ARC_REL,
		SVG_ARC_ABS,
	}

	public struct FXSvgColor
	{
		public float r; // red
		public float g; // green
		public float b; // blue
		public float a; // alpha
	}
}
