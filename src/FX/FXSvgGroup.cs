namespace lanritor
{
	// <g> (Inkscape layers included): its children are the nested elements.
	public class FXSvgGroup : FXSvgNode
	{
	}
}
