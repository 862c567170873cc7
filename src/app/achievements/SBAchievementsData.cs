using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Polenter.Serialization;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
 
 namespace lanritor
{

    /// <summary>
    /// Achievement identifier strings. The trailing comments state the goal of each one.
    /// </summary>
    public struct sbAchievementsTypes {
		public const string WOODEN_COG = "WOODEN_COG"; // Solve 5 levels
		public const string STONE_COG = "STONE_COG"; // Solve 15 levels
		public const string IRON_COG = "IRON_COG";  // Solve 25 levels
		public const string GOLDEN_COG = "GOLDEN_COG"; // Solve 50 levels
		public const string PLATINUM_COG = "PLATINUM_COG"; // Complete the game
		public const string FREE_RANGE_BRAIN = "FREE_RANGE_BRAIN"; // Open up all levels
		public const string ORGANIC_BRAIN = "ORGANIC_BRAIN"; // Solve 5 levels using one star
		public const string OWN_FLOW_SEEKER = "OWN_FLOW_SEEKER"; // Find your own flow
		public const string KEEN_FEEDER = "KEEN_FEEDER"; //  Feed 1000 Flows
		public const string FEED_GENIUS = "FEED_GENUIS"; // Feed 5000 Flows
		public const string BUTTONS_CHEATER = "BUTTONS_CHEATER"; // Use all gravity buttons
		public const string FEEDING_HAND = "FEEDING_HAND"; // Use all fans on one level
		public const string OIL_PAINTER = "OIL_PAINTER"; // Color 200 oil drops
		public const string OIL_SPILLER = "OIL_SPILLER"; // Spill 50 oil drops
		public const string OIL_SPILL_GOD = "OIL_SPILL_GOD"; // Spill 200 oil drops
		public const string THOUGHTFUL_FEEDER = "THOUGHTFUL_FEEDER"; //  Spend 200 minutes on level
		public const string KEEP_TRYING = "KEEP_TRYING"; // Retry one level 20 times
		public const string FAN_UNLOCK = "FAN_UNLOCK"; // Unlock fan
		public const string MAGNET_UNLOCK = "MAGNET_UNLOCK"; // Unlock magnet
		public const string GRAVITY_UNLOCK = "GRAVITY_UNLOCK"; // Unlock gravity control
    };


	/// <summary>
	/// A struct, so assigning or passing it copies every counter, and changing the copy leaves the
	/// original as it was.
	/// </summary>
	public struct sbAchievementsData {
		public int usedGravityButtons;
		public int usedFans;
		public int usedMagnets;
		public int oilSpilled;
		public int oilColored;
		public int oilFeeded;
		public int completedLevelsWithoutHints;
		public int ownFlowsFound;
		public int levelRetryCount;
		public int thinkingMinutes;
		public bool buttonOnLevel;
		public bool buttonPressed;
	}
}
