/*
 * Shared scene types: collision categories, touch-tracking state, placeable object kinds, nature
 * particle animation data, sound identifiers, scene modes, hint-container controls and pause-menu
 * items. Several enums end with a count member equal to the number of entries before it, for
 * example SB_COLLISIONS_NUM is 11 and SOUND_TYPES_NUM is 25. Adding an entry before that member
 * raises the count and shifts every later value.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Audio;
using SimpleJson.Reflection;
using SimpleJson;

namespace lanritor
{
    public interface ISpaceHashQueryFunc {
        /// <summary>
        /// Receives each candidate pair from a space-hash query, along with the caller's data
        /// object.
        /// </summary>
        void possibleCollision(object c1, CPShape c2, object data);
    }

    public enum sbCollisionTypes { 
		SB_DEFAULT_COLLISION, SB_WIND_COLLISION, SB_MAGNET_COLLISION,
		SB_CARRIER_WIND_COLLISION, SB_COLORANT_COLLISION, SB_PULL_COLLISION, SB_BUTTON_COLLISION,
		SB_VOLUME_COLLISION, SB_NO_GROUND_COLLISION, SB_TELEPORT_COLLISION, SB_NONE_COLLISION,
		SB_COLLISIONS_NUM
	};

	public struct sbLevelCompleteStat {
		public string levelName;
		public int stars;
		public int score;
		public float time;
		public int unusedElements;
	}
    
	public enum sbTouchType { SB_SCENE_TOUCH, SB_MENU_ITEM_TOUCH, SB_SCENE_OBJECT_TOUCH};
    /// <summary>
    /// Records where a touch began, what it began on, and whether it selected an object or moved
    /// the scene.
    /// </summary>
    public struct sbSceneTouches
    {
		public sbTouchType startTouch;
		public Vector2 startTouchPos;
		public bool hasSelectedObject;
		public bool sceneMove;
	}
    
	public enum sbSceneObjectType{
		/// <summary>
		/// Explicitly zero, so SB_SCENE_OBJECTS_NUM equals 8, the number of kinds before it.
		/// </summary>
		SB_SCENE_LINE = 0,
		SB_SCENE_CROSS, 
		SB_SCENE_FAN, 
		SB_SCENE_MAGNET,
		SB_SCENE_CIRCLE_WIND_0,
		SB_SCENE_CIRCLE_WIND_1,
		SB_GRAVITY_BUTTON,
		SB_SCENE_CUSTOM,
		SB_SCENE_OBJECTS_NUM
	};
    
	public struct sbNatureParticle {
		public float velocity;
		public Vector2 dir;
		public float rotationVelocity;
		public float normalVariation;
		public float colinearVariation;
		public CCSprite sprite;
		public int step;
		/// <summary>
		/// Together with step, marks how far the particle is through its lifetime.
		/// </summary>
		public int endStep;
		public float scale;
	};
	
    public enum sbSoundTypes { 
		SOUND_BUTTON_PRESS, SOUND_INDICATOR_ON,
		SOUND_TAP, SOUND_WIN, SOUND_TUBE_ON, SOUND_MOVING, SOUND_ROTATION, SOUND_LINKED_ROTATION,
		SOUND_WHEEL, SOUND_CLOCK_WHEEL, SOUND_GEAR_WHEEL, SOUND_OIL, SOUND_GRAVITY_ON, SOUND_GRAVITY_OFF,
		SOUND_BG_RAIN, SOUND_BG_NIGHT, SOUND_BG_BASS_1, SOUND_BG_BASS_2, SOUND_BG_PIANO_1, SOUND_BG_PIANO_2, SOUND_BG_TOY_1, 
		SOUND_BG_TOY_2, SOUND_BG_BANDGO, SOUND_BG_BLUES_1, SOUND_BG_STORY, SOUND_TYPES_NUM };
    
	public enum sbSceneMode {SB_SCENE_EDIT_MODE, SB_SCENE_RUN_MODE, SB_SCENE_COMPLETE_MODE, SB_SCENE_MENU_MODE};

    public interface ISBHintsContainer
    {
		void disableAllExceptHintButton();
		void disableAllExceptElements();
		void enableAll();
		void enableAllExceptMenuButton();
		void setInputDelay(float delay);
    }
    
    public enum sbSceneMainMenuItem{
		SB_SCENE_MAIN_MENU_RESUME, 
		SB_SCENE_MAIN_MENU_RESTART, 
		SB_SCENE_MAIN_MENU_EXIT, 
		SB_SCENE_MAIN_MENU_MUSIC_ON_OFF, 
		SB_SCENE_MAIN_MENU_SOUND_ON_OFF, 
		SB_SCENE_MAIN_MENU_NUM
	}
}
