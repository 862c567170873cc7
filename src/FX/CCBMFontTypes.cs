/*
 * Plain data for a bitmap font: edge padding, a character limit, a kerning entry keyed by an int,
 * and a per-glyph definition with its source rectangle, drawing offsets and advance.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;


namespace lanritor
{
	public struct ccBMFontPadding {
	    public int left;
	    public int top;
	    public int right;
	    public int bottom;
	};
	
	public struct ccBMFontSettings {
		public const int MaxChars = 2048;
	};
	
	public struct _KerningHashElement
	{
	    public int key;
	    public int amount;
	};
	
	public struct ccBMFontDef {
	    public ushort charID;
	    public CGRect rect;
	    public int xOffset;
	    public int yOffset;
	    /// <summary>
	    /// The horizontal distance the pen moves after this glyph is drawn.
	    /// </summary>
	    public int xAdvance;
	};
}
