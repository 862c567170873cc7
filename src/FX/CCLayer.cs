using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace lanritor
{
	// Plain node container (cocos2d's CCLayer); SBScene and the scrolling parts of the menus are layers.
	public class CCLayer : Node
	{
		/// <summary>
		/// A cocos2d-style lowercase alias that reads and writes Position directly.
		/// </summary>
		public Vector2 position
		{
			get { return Position; }
			set { Position = value; }
		}
	}
}
