/*
 * Holds process-wide static configuration. It covers feature flags, drawing depth constants,
 * simulation time steps and screen-mapping values. The mapping values are computed once by
 * InitSettings from the device screen, and scenes read them from their constructors onward. Game
 * coordinates form a fixed 480x320 space scaled to the device height and centred horizontally. Two
 * z counters and a teleport id counter hand out increasing values through getters that change
 * state.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	public class SETTINGS
	{
		public static Vector2 coordinateScreenSize;
		public static Vector2 deviceScreenSize;
		public static Vector2 bgImageSize;
		
		public static Vector4 CLEAR_COLOR = Colors.Black;
		public static string DocumentsPath = "/Documents/";

		public static bool UNLOCK_ALL_LEVELS = false;
		public static bool LOCK_LAST_CHAPTERS = false;
		public static int AG_MODE_UNLOCK_STARS = 175;
		public static bool SKIP_START_CUTSCENE = false;
		public static bool UNLOCK_AG_MODE = false;
		
		public static bool DISABLE_HINTS_IAP = false;
		
		public static float MoveTouchThreshold = 1f;

		public static int BG_Z = 0;
		public static int FLUID_Z = 1;
		public static int INVENTORY_MENU_Z = 2;
		public static int TUBE_Z = 3;
		
		public static int CUSTOM_OBJECTS_Z_MIN = 4;
		public static int CUSTOM_OBJECTS_Z_STEP = 1;
		public static int CUSTOM_OBJECTS_Z = CUSTOM_OBJECTS_Z_MIN;
		/// <summary>
		/// Every read advances the counter before returning it, so the first read after start-up
		/// returns 5. Assigning to the property resets the counter directly.
		/// </summary>
		public static int NEXT_CUSTOM_OBJECTS_Z {
			get {
				CUSTOM_OBJECTS_Z = CUSTOM_OBJECTS_Z + CUSTOM_OBJECTS_Z_STEP;
				return CUSTOM_OBJECTS_Z;
			}
	        set { CUSTOM_OBJECTS_Z = value; }
		}
		
		public static int BLACK_BORDER_Z = 100;
		public static int GOAL_Z = 101;
		/// <summary>
		/// Shares the same depth as GOAL_Z.
		/// </summary>
		public static int HINTS_Z = 101;
		
		public static int INVENTORY_Z_INITIAL = 102;
		public static int INVENTORY_Z = SETTINGS.INVENTORY_Z_INITIAL;
		public static int INVENTORY_Z_STEP = 1;
		/// <summary>
		/// Works like NEXT_CUSTOM_OBJECTS_Z: the first read returns 103, and the setter resets the
		/// counter.
		/// </summary>
		public static int NEXT_INVENTORY_Z {
			get
			{
				INVENTORY_Z = INVENTORY_Z + INVENTORY_Z_STEP;
				return INVENTORY_Z;
			}
			set { INVENTORY_Z = value; }
		}
		
		public static int NATURE_Z = 5200;
		public static int BLACK_LINES_Z = 5201;
		public static int LEVEL_MENU_ITEMS_BG_Z = 5202;
		public static int LEVEL_MENU_ITEMS_Z = 5203;
		
		public static int TOP_Z = 10000;
		
		public static float FLUID_TIME_STEP = 0.15f;
		public static float TIME_STEP = 0.034f;

		public static float deviceSizeToCoordinateSizeScaleK;

		public static float Scale;
		public static float spriteScale;
		public static Vector2 SpriteScale;
		public static Vector2 SceneScale;

		public static float inventoryIconWidth;
		
		public static Vector2 ScreenOffset;
		
		public static float scaleX = 1f;

		public static ImageRect fluidBoundary;
		
		public static Vector2 TouchScale;
		public static Vector2 TouchOffset;
		
		private static byte CURRENT_TELEPORT_ID = 0;
		/// <summary>
		/// Returns 1 through 254 in turn. On the call after 254, the counter reaches 255 and is set
		/// to 0, so that call returns 0, and the sequence continues with 1.
		/// </summary>
		public static byte nextTeleportID()
		{
			CURRENT_TELEPORT_ID ++;
			if (CURRENT_TELEPORT_ID == 255) CURRENT_TELEPORT_ID = 0;
			return CURRENT_TELEPORT_ID;
		}
		
		public static Vector2 BACK_BUTTON_POS = new Vector2(20, 23);

		/// <summary>
		/// Must run before any CCScene is constructed. For example, a 960x544 screen gives Scale
		/// 1.7, a scaled width of 816 and ScreenOffset.X = (960 - 816) / 2 = 72. spriteScale is 320
		/// / 683, about 0.4685, which makes the 683-pixel-tall background fill the 320-unit height.
		/// </summary>
		public static void InitSettings(ImageRect screen)
		{
			SETTINGS.coordinateScreenSize = new Vector2(480, 320);
			SETTINGS.deviceScreenSize = new Vector2(screen.Width, screen.Height);
			SETTINGS.bgImageSize = new Vector2(1024, 683);
			
			SETTINGS.inventoryIconWidth = 35;
			SETTINGS.fluidBoundary = new ImageRect(-20, -20, 545, 375);
			
			SETTINGS.Scale = SETTINGS.deviceScreenSize.Y / SETTINGS.coordinateScreenSize.Y;
			SETTINGS.ScreenOffset = new Vector2(
				(SETTINGS.deviceScreenSize.X - SETTINGS.coordinateScreenSize.X * SETTINGS.Scale) * 0.5f,
				0);
			
			SETTINGS.spriteScale = SETTINGS.coordinateScreenSize.Y / SETTINGS.bgImageSize.Y;
			SETTINGS.SpriteScale = new Vector2(SETTINGS.spriteScale, SETTINGS.spriteScale);
			
			SETTINGS.SceneScale = new Vector2(SETTINGS.Scale, SETTINGS.Scale);
			
			float k = 1f / SETTINGS.Scale;
			// Expresses the full device width in game units, including the side bars. With the
			// numbers above, k is 1/1.7, TouchScale.X = 480 + 144/1.7, about 564.7, and
			// TouchOffset.X is about -42.4. ScreenOffset.Y is always 0 here, so TouchScale.Y stays
			// 320 and TouchOffset.Y stays 0.
			SETTINGS.TouchScale.X = SETTINGS.coordinateScreenSize.X + SETTINGS.ScreenOffset.X * 2 * k;
			SETTINGS.TouchScale.Y = SETTINGS.coordinateScreenSize.Y + SETTINGS.ScreenOffset.Y * 2 * SETTINGS.spriteScale;
			
			SETTINGS.TouchOffset.X = -SETTINGS.ScreenOffset.X * k;
			SETTINGS.TouchOffset.Y = -SETTINGS.ScreenOffset.Y * SETTINGS.spriteScale;
		}
	}
}
