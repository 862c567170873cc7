namespace lanritor
{
	// The root <svg>: its attributes are the level's settings, its children the top-level elements.
	public class FXSvgDoc : FXSvgGroup
	{
	}
}
