using System.Collections.Generic;

namespace lanritor
{
	// the open level at exit, with the pieces the player had placed
	public class SBUserStateBeforeExit
	{
		public string levelName;
		public int usedHints;
		public List<SBSceneObjectState> elements = new List<SBSceneObjectState>();

		public void addElement(SBSceneObjectState element)
		{
			elements.Add(element);
		}
	}
}
