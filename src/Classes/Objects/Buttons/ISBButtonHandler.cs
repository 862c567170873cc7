/*
 * Maps the text names of button work, effect, response, activation and color settings to integer
 * codes, and declares the interface a button handler implements. Each category pairs a struct of
 * int constants with a static dictionary keyed by the constant's name, so a setting given as text
 * becomes its code by lookup. Response and activation codes share the same values 0 to 2. Color
 * codes reuse the fgColor byte values, so a button color code equals the integer of the fluid
 * color with the same name.
 */
using Sce.PlayStation.Core;
using System.Collections.Generic;

namespace lanritor
{
	internal static class sbButtonData {
		public struct buttonWorkType {
			public const int LIGHT_UP = 0;
			public const int STEADY = 1;
			public const int WASHOUT = 2;
			public const int GROW = 3;
		}
    
		public static Dictionary<string, int> buttonWorkTypes = new Dictionary<string, int>() {
			{"LIGHT_UP", buttonWorkType.LIGHT_UP},
			{"STEADY", buttonWorkType.STEADY},
			{"WASHOUT", buttonWorkType.WASHOUT}
		};
	
		public struct buttonEffectType {
			public const int NOTHING = 0;
			public const int INVERT_GRAVITY = 1;
			public const int GRAVITY_CHANGE = 2;
		}
    
		public static Dictionary<string, int> buttonEffectTypes = new Dictionary<string, int>() {
			{"NOTHING", buttonEffectType.NOTHING},
			{"INVERT_GRAVITY", buttonEffectType.INVERT_GRAVITY},
			{"GRAVITY_CHANGE", buttonEffectType.GRAVITY_CHANGE}
		};
		
		public struct buttonResponseType {
			public const int INSTANT = 0;
			public const int NFRAMES = 1;
			public const int NSECONDS = 2;
		}
    
		public static Dictionary<string, int> buttonResponseTypes = new Dictionary<string, int>() {
			{"INSTANT", buttonResponseType.INSTANT},
			{"NFRAMES", buttonResponseType.NFRAMES},
			{"NSECONDS", buttonResponseType.NSECONDS}
		};

		public struct buttonActivationType {
			public const int INSTANT = 0;
			public const int NFRAMES = 1;
			public const int NSECONDS = 2;
		}
    
		public static Dictionary<string, int> buttonActivationTypes = new Dictionary<string, int>() {
			{"INSTANT", buttonActivationType.INSTANT},
			{"NFRAMES", buttonActivationType.NFRAMES},
			{"NSECONDS", buttonActivationType.NSECONDS}
		};
	
		public struct buttonColorType {

			/// <summary>
			/// Each code is the fgColor value cast to int. For example, RED is 1, GREEN is 6 and
			/// NONE is 7, following the order of fgColor.
			/// </summary>
			public const int RED = (int)fgColor.FG_RED;
			public const int GREEN = (int)fgColor.FG_GREEN;
			public const int YELLOW = (int)fgColor.FG_YELLOW;
			public const int BLUE = (int)fgColor.FG_BLUE;
			public const int PURPLE = (int)fgColor.FG_PURPLE;
			public const int ORANGE = (int)fgColor.FG_ORANGE;
			public const int NONE = (int)fgColor.FG_NONE;
		}
	
		/// <summary>
		/// Black has no entry, so no button color maps to fgColor.FG_BLACK (0).
		/// </summary>
		public static Dictionary<string, int> buttonColors = new Dictionary<string, int>() {
			{"RED", buttonColorType.RED},
			{"GREEN", buttonColorType.GREEN},
			{"YELLOW", buttonColorType.YELLOW},
			{"BLUE", buttonColorType.BLUE},
			{"PURPLE", buttonColorType.PURPLE},
			{"ORANGE", buttonColorType.ORANGE},
			{"NONE", buttonColorType.NONE},
		};	
	}
	
    /// <summary>
    /// A button calls on() when it fires. This is the single member of the interface.
    /// </summary>
    public interface ISBButtonHandler {
		void on();
    }
}
