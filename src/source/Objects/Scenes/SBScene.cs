/*
 * Runs one playable level as a drawing layer. It reads the level from an SVG document, steps the
 * physics and fluid simulation each frame, draws the result and routes touch and gamepad input by
 * the current scene mode. The constructor builds its parts in a fixed order and then calls retry,
 * which leaves the scene in edit mode. The player places objects in edit mode, startScene and
 * stopScene switch to run mode and back, levelComplete switches to complete mode, and the pause
 * menu switches to menu mode and later restores the previous mode. The fluid, fluid renderer,
 * forces and atlas are shared with other code through the SBShared singleton. Scene changes such
 * as exit, restart and next level are stored in _onExitSelector and run once the closing black-bar
 * animation in visit ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Polenter.Serialization;

namespace lanritor
{
    /// <summary>
    /// Implements the inventory-count observer (objectCountOnSceneChanged), the hints container and
    /// the fluid collision resolver, which passes particle collisions on to the Chipmunk space.
    /// </summary>
    public class SBScene : CCLayer, ISBSceneObjectsObserver, ISBHintsContainer, IFluidCollisionResolver
    {
        /// <summary>
        /// Signature of the one-shot callback that visit runs when the black-bar animation
        /// finishes.
        /// </summary>
        public delegate void OnExitHandler();
        
        private const int MAX_STARS_COUNT = 3;
        
        /// <summary>
        /// Item IDs for FXMenu. The inventory menu also uses object-type indices as item IDs, so
        /// MENU and HINT must stay outside the range 0..SB_SCENE_OBJECTS_NUM-1.
        /// </summary>
        protected const int MENU            = 1006;
        protected const int HINT            = 1007;
        /// <summary>
        /// RETRY and CONTINUE are the two items of _completeMenu on the level-complete screen.
        /// </summary>
        protected const int RETRY           = 2000;
        protected const int CONTINUE        = 2001;
        protected const int BUY_HINTS       = 2003;
        protected const int NOT_BUY_HINTS   = 2004;
        private const int DIALOG_YES        = 2005;
        private const int DIALOG_NO         = 2006;
        private const int EXIT_DIALOG_YES   = 2007;
        private const int EXIT_DIALOG_NO    = 2008;
        
        /// <summary>
        /// Rate given to _blackLineMovement when the bars slide in for the menu or the result
        /// screen and when they slide back out.
        /// </summary>
        private const float BLACK_LINES_MOVEMENT_K = 0.2f;

        protected string _levelName = null;
        /// <summary>
        /// Both stay -1 until SBChapter.FindLevel fills them in the constructor.
        /// </summary>
        protected int _chapterIndex = -1;
        protected int _levelIndex = -1;
        /// <summary>
        /// Cooldown in seconds between hints. 0 means the chapter has no limit, and hints are then
        /// unlimited.
        /// </summary>
        protected int _hintsLimitKInSecs = 0;
        
		protected SBWorldSettings _world_settings;
        protected SBChipmunkSpace _chipmunk = null;
        protected Vector2 _gravity;
        protected Fluid _fluid = null;
        protected FluidRenderer _fluidRenderer = null;
        protected FGFluidBoundary _boundary = null;

        private FXMenu _menu = null;
        protected SBSceneObjects _objects = null;
        private SBStaticForces _forces = null;
        private SBLinearForces _linearForces = null;
		private SBNature _nature = null;
        private SBHints _hints = null;
        
        protected CCSprite _bgSprite = null;
        
        private ImageRect _removeZone;

        /// <summary>
        /// _mode drives update, drawing and gamepad input. _touchMode is copied from it when a
        /// touch begins, so the moved and ended events of the same gesture reach the same handler
        /// even if _mode changes during the gesture.
        /// </summary>
        private sbSceneMode _mode = sbSceneMode.SB_SCENE_EDIT_MODE;
        private sbSceneMode _touchMode = sbSceneMode.SB_SCENE_EDIT_MODE;
        /// <summary>
        /// visit steps the fluid only while this is true. startScene sets it and stopScene clears
        /// it.
        /// </summary>
        private bool _fluidStep = false;
        /// <summary>
        /// While true, visit skips the simulation and the level logic. It is set by pauseScene and
        /// cleared by resumeScene.
        /// </summary>
        private bool _pause = false;
        /// <summary>
        /// Blocks startScene while a hint or tutorial lock is active (see the disableAll… methods).
        /// </summary>
        private bool _disableActionStart = false;
        /// <summary>
        /// Seconds after the start of a run during which run-mode touches and all gamepad input are
        /// ignored. It comes from the level attribute or from setInputDelay.
        /// </summary>
        private float _delayInputOnStartOil;
        
        /// <summary>
        /// Number of entries filled in _scoreLabels, one per volume in _objects.volumes order. The
        /// array has room for three.
        /// </summary>
        private int _scoreLabelsCount = 0;
        /// <summary>
        /// Last totalCurrentCount written into the goal labels, so visit only rewrites them when
        /// the count changes.
        /// </summary>
        private int _displayedVolume = 0;
        /// <summary>
        /// _labels and _sprites are indexed by object type and stay null for types that got no
        /// inventory icon.
        /// </summary>
        private CCBMFontLabel[] _labels = new CCBMFontLabel[(int)sbSceneObjectType.SB_SCENE_OBJECTS_NUM];
        private CCSprite[] _sprites = new CCSprite[(int)sbSceneObjectType.SB_SCENE_OBJECTS_NUM];
        private CCSprite[] _stars = new CCSprite[MAX_STARS_COUNT];
        private CCBMFontLabel[] _scoreLabels = new CCBMFontLabel[3];
        
        protected sbSceneTouches _touches;
        /// <summary>
        /// Object-type indices that have an inventory icon, in menu order.
        /// _currentSelectedInventoryItemIndex indexes this list, not the types.
        /// </summary>
        private List<int> _inventoryItems = new List<int>();
        private CCBMFontLabel _current_highscore = null;

        protected bool _completed = false;
        protected bool _gameLevel = false;
        protected bool _unlimitedHints = false;
        protected bool _hintsPurchased = false;
        /// <summary>
        /// Makes sure afterLevelScoreShown runs only once per completion. retry clears it.
        /// </summary>
        private bool _userDataUpdateCallAfterLevelComplete = false;
        protected bool _drawObjectsOnTop = false;

        /// <summary>
        /// Hint cooldown countdown in seconds. 0 means no countdown is running.
        /// </summary>
        private float _nextHintTime = 0.0f;

        protected SBLevelData _levelData = null;
        
        private DateTime _startTime;
        private DateTime _startThinkingTime;

        /// <summary>
        /// Result of the run, filled by calcStatistic and passed to the user progress data.
        /// </summary>
        private sbLevelCompleteStat _stat;
        
        private FXInfinityFlickerEffect _flickerEffect = new FXInfinityFlickerEffect();
        protected FXLinearMoveEffect _blackLineMovement = new FXLinearMoveEffect();
        
        /// <summary>
        /// Stick angles from the previous gamepad frame, in radians. 0 also means the stick was
        /// idle last frame.
        /// </summary>
        private float _prevAnalogRightAngle = 0.0f;
        private float _prevAnalogLeftAngle = 0.0f;
        
        /// <summary>
        /// Best time and best score loaded from saved stats. Int32.MaxValue stands for no recorded
        /// time, so the first finish always counts as a best time.
        /// </summary>
        private float _minTime = 0.0f;
        private int _maxScore = 0;
        /// <summary>
        /// Counts unpaused visit calls. It is reset by startScene and stopScene and turned into
        /// seconds by calcStatistic.
        /// </summary>
        private int _framesToCompleteLevel;
        
        /// <summary>
        /// Mode to return to when hideMainMenu closes the pause menu.
        /// </summary>
        private sbSceneMode _lastMode;
        private FXMenu _mainMenu = null;
        private FXMenu _completeMenu = null;
        
        private CCSprite _topBlack = null;
        private CCSprite _bottomBlack = null;
        private CCSprite _solutionTime = null;
        private CCSprite _unusedElements = null;
        private CCSprite _score = null;
        private CCSprite _retry = null;
        private CCSprite _continue = null;
        private CCSprite _plus2 = null;
        private CCSprite _plus3 = null;
        
        private CCBMFontLabel _bestTime = null;
        private CCBMFontLabel _highscore = null;
        private CCBMFontLabel _timeTitle = null;
        private CCBMFontLabel _unusedElementsTitle = null;
        private CCBMFontLabel _scoreTitle = null;
        private CCBMFontLabel _levelNameLabel = null;
        private CCBMFontLabel _retryLabel = null;
        private CCBMFontLabel _continueLabel = null;
        private CCBMFontLabel _timeVal = null;
        private CCBMFontLabel _unusedElementsVal = null;
        private CCBMFontLabel _scoreVal = null;
        
        private CCSprite[] _menuSprites = new CCSprite[(int)sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_NUM];
        private CCBMFontLabel[] _menuLabels = new CCBMFontLabel[(int)sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_NUM]; 
        
        /// <summary>
        /// Set by the exit, restart and continue actions. It runs once and is cleared when the bar
        /// animation stops.
        /// </summary>
        private OnExitHandler _onExitSelector = null;
        
        /// <summary>
        /// _dt drives the goal-label wobble and wraps to 0 after 15 seconds. _fluid_dt is reset at
        /// every start.
        /// </summary>
        private float _dt = 0.0f;
        private float _fluid_dt = 0.0f;
        
        private bool _justCompletedChapter;
        private bool _userDataUpdatedAfterLevelComplete;

        private bool _tutorialLevel = false;
        private int _currentSelectedMenuItem = 0;
        /// <summary>
        /// Index into _inventoryItems of the gamepad-highlighted icon, or -1 when none is
        /// highlighted.
        /// </summary>
        private int _currentSelectedInventoryItemIndex = -1;
        
        private CCBMFontLabel _hintsCount = null;
        /// <summary>
        /// Object that was selected when the run started, so the gamepad can select it again after
        /// the run stops.
        /// </summary>
        private SBSceneObject _selectedObjectBeforeStart = null;
        /// <summary>
        /// Scale of the highlighted main-menu item before the 1.05 enlargement, restored by
        /// unselectCurrentMainMenuItem.
        /// </summary>
        private float _currentSelectedMenuItemInitialScale;
        
        public SBScene(FXSvgDoc doc, string levelName)
        {
            _levelName = levelName;
            // Fills _chapterIndex and _levelIndex from the level file name.
            SBChapter.FindLevel(levelName, out _chapterIndex, out _levelIndex);
            // Only chapters with index above 0 get a cooldown. Chapter 0 gets 0, which makes hints
            // unlimited.
            _hintsLimitKInSecs = _chapterIndex > 0 ? SBChapter.chapterByIndex(_chapterIndex).HintsLimitKInSecs : 0;
            
            int gameLvl;
            // Names that are an integer once ".svg" is removed count as game levels, for example
            // "12.svg" gives 12. Only game levels get the inventory menu, and their runs stop when
            // the player taps the scene or an object.
            _gameLevel = Int32.TryParse(levelName.Replace(".svg",""), out gameLvl);
            
            _pause = false;
            _mode = sbSceneMode.SB_SCENE_EDIT_MODE;
            
            var userState = SBUserProgressData.instance();
            _hintsPurchased = userState.UnimitedHints;
            // Hints are unlimited when there is no cooldown, when unlimited hints were bought, or
            // when the SETTINGS flag turns the purchase off.
            _unlimitedHints = (_hintsLimitKInSecs == 0 || _hintsPurchased) || SETTINGS.DISABLE_HINTS_IAP;
            
            SBLevelStatistic levelStat = userState.LevelStatistic(_levelName);
            if (levelStat != null)
            {
                // Normal and antigravity play keep separate best values.
                if (!SBShared.Shared().antigravityMode)
                {
                    _minTime = levelStat.Time;
                    _maxScore = levelStat.Score;
                }
                else
                {
                    // A stored antigravity time of 0 means no record yet, so it becomes
                    // Int32.MaxValue like a missing stat.
                    _minTime = levelStat.TimeAntigravity > 0 ? levelStat.TimeAntigravity : Int32.MaxValue;
                    _maxScore = levelStat.ScoreAntigravity;
                }
            }
            else
            {
                _maxScore = 0;
                _minTime = Int32.MaxValue;
            }
            
            // Per-level achievement counters restart at zero for each level load.
            SBAchievements.loadAchievementsData(userState);
            SBAchievements.AchievementsData.levelRetryCount = 0;
            SBAchievements.AchievementsData.thinkingMinutes = 0;
            SBAchievements.AchievementsData.buttonOnLevel = false;
            SBAchievements.AchievementsData.buttonPressed = false;
            
            //preload level images
            CCSpriteAtlas atlas = CCSpriteAtlasExtended.create("res/ui/level_common.png");
            // The shared atlas is registered before anything else is built, because the later
            // sprite helpers create their sprites in SBShared.Shared().atlas.
            AddChild(atlas);
            SBShared.Shared().atlas = atlas;
            SBShared.Shared().rootNode = this;
            
            // Order matters here. The bar sprites must exist before retry calls hideBlackLines.
            // _fluid must be fetched before loadLevel hands it to FGFluidBoundary. _objects and
            // _hints must exist before the renderer and the inventory menu read them. _menu must
            // exist before retry calls enableAll.
            initCompleteLevelScene();
            initWater(doc);
            loadLevel(doc);
            initFluidRenderer();
            createInventoryMenu(doc, userState);
            createMainMenu(userState);
            
            // Puts the scene into edit mode, deletes any particles, enables the menu items and
            // hides the result screen.
            retry();
            
            _stat.levelName = _levelName;
            _onExitSelector = null;
            
            // Hints are told the level loaded with 0 hints used, and then the hint button shows
            // the current count.
            _hints.OnLevelLoaded(0);
            updateHintsButton(false);
             // Base time for the thinking-minutes achievement, which visit checks while in edit
             // mode.
             _startThinkingTime = DateTime.Now;
             
             // Replaces the short bar hide started by retry with a slower reveal from a taller bar
             // height.
             hideBlackLinesOnStartLevel();
        }
        
        private void loadLevel(FXSvgDoc doc)
        {
            _world_settings = new SBWorldSettings();
            // Missing attributes fall back to friction 1, gravity 10 and a 480 x 320 world.
            _world_settings.ground_friction = doc.floatAttributeValue("friction", 1.0f);
            _world_settings.gravity_value = doc.floatAttributeValue("gravity", 10.0f);
            _world_settings.width = doc.floatAttributeValue("w", 480.0f); 
            _world_settings.height = doc.floatAttributeValue("h", 320.0f);
            
            // Flag attributes are read as numbers, and any value above 0 turns them on.
            _tutorialLevel = doc.floatAttributeValue("tutorial", 0.0f) > 0;
            _drawObjectsOnTop = doc.floatAttributeValue("draw_objects_on_top", 0.0f) > 0;
            _delayInputOnStartOil = doc.floatAttributeValue("delay_input_on_start_oil", 0.0f);

            if (SBShared.Shared().antigravityMode)
                _levelNameLabel = CCBMFontLabel.create(String.Format("{2} {0}-{1}", _chapterIndex + 1, _levelIndex + 1, AppResources.RES.Menu_AntigravityLevel), "res/fonts/earth_white_55.fnt");
            else
                _levelNameLabel = CCBMFontLabel.create(String.Format("{2} {0}-{1}", _chapterIndex + 1, _levelIndex + 1, AppResources.RES.Menu_Level), "res/fonts/earth_white_55.fnt");
            // Placed centered at 91% of screen height. It stays hidden until the menu or the
            // result screen shows it.
            _levelNameLabel.position = new Vector2(SETTINGS.coordinateScreenSize.X * 0.5f, SETTINGS.coordinateScreenSize.Y * 0.91f);
            _levelNameLabel.visible = false;
            _levelNameLabel.ScaleXY = SETTINGS.spriteScale;
            
            AddChild(_levelNameLabel);

            // Gravity points down (negative Y) and points up in antigravity mode. With the default
            // 10 it becomes (0, -10) or (0, 10).
            _gravity = new Vector2(0.0f, (SBShared.Shared().antigravityMode) ? _world_settings.gravity_value : -_world_settings.gravity_value);

		    _chipmunk = new SBChipmunkSpace();
		    _chipmunk.space.gravity = _gravity;
		    _chipmunk.initCollisionResponders();
		    
		    // loadBg creates _levelData, which SBSceneObjects receives further down. It must
		    // therefore run before that constructor.
		    loadBg(doc);
		    
		    _forces = new SBStaticForces(doc, _chipmunk);
		    
		    // Forces are published through SBShared so other level code can reach them.
		    SBShared.Shared().forces = _forces;
		    
		    _linearForces = new SBLinearForces();
		    SBShared.Shared().linearForces = _linearForces;
		    
		    _hints = new SBHints(doc, this, this);
		    
            _nature = new SBNature(doc, _world_settings);
            
            // Particles are bounded by a rectangle larger than the world. With a 480 x 320 world
            // the normal box spans x -20..500 and y -20..335. The antigravity box spans y
            // -50..400, leaving more room above the world.
            if (SBShared.Shared().antigravityMode)
                _boundary = new FGFluidBoundary(_fluid, new ImageRect(-20, -50, (int)_world_settings.width+40, (int)_world_settings.height+130));
            else
                _boundary = new FGFluidBoundary(_fluid, new ImageRect(-20, -20, (int)_world_settings.width+40, (int)_world_settings.height+55));
            // Oil that leaves the boundary counts towards the lost-oil achievements.
            _boundary.countLostOilTowardsAchievements = true;
            
            _objects = new SBSceneObjects(doc, _chipmunk, _levelData);
            
            // Inventory count changes from _objects now arrive in objectCountOnSceneChanged.
            _objects.observer = this;
        }
        
        /// <summary>
        /// Virtual, so subclasses can load a different background and level data.
        /// </summary>
        protected virtual void loadBg(FXSvgDoc doc)
        {
            // For a game level "12.svg" the suffix becomes "level12", so the files are
            // res/data/level12.png and res/backgrounds/level12.png. Non-numeric names use the bare
            // name.
            String levelSuffix = _levelName.Replace(".svg", "");
            if (_gameLevel == true)
                levelSuffix = String.Format("level{0}", levelSuffix);
            
            String levelFile = String.Format("res/data/{0}.png", levelSuffix);
            String backgroundFile = String.Format("res/backgrounds/{0}.png", levelSuffix);
            
            _bgSprite = CCSprite.SpriteWithFile(backgroundFile);
            AddChild(_bgSprite, SETTINGS.BG_Z);
            // The center of the 480 x 320 coordinate space.
            _bgSprite.position = new Vector2(240.0f, 160.0f);
            _bgSprite.scale = SETTINGS.spriteScale;

            // Level data built from the data image. It is later used for Chipmunk bounding-box
            // caching and for fluid collisions.
            _levelData = new SBLevelData(levelFile, _world_settings);
            
            FXSpriteHelper.addScreenBorders("oil_border", "black_line", SBShared.Shared().atlas, SETTINGS.BLACK_BORDER_Z);
        }
        
        private void createInventoryMenu(FXSvgDoc doc, SBUserProgressData userProgress)
        {
            // The menu object is created even for non-game levels, so later calls on _menu don't
            // see null. Those levels get no items, no labels and no hint button, and their saved
            // exit state is neither restored nor cleared.
            _menu = new FXMenu();
            
            if (!_gameLevel)
                return;
            
            _scoreLabelsCount = 0;
            
            // One goal label per volume, starting at its goal count. visit later shows the
            // remaining amount.
            foreach (SBVolume volume in _objects.volumes)
            {
                CCBMFontLabel label = CCBMFontLabel.create(volume.goalCount.ToString(), "res/fonts/tw_outline_24_2.fnt");
                AddChild(label, SETTINGS.GOAL_Z);
                label.position = volume.labelCenter;
                _scoreLabels[_scoreLabelsCount++] = label;
                label.ScaleXY = SETTINGS.spriteScale;
            }
            
            // Icons run left to right from the bottom-left corner by default. "top" starts at the
            // top-right and runs leftward, and "right" starts at the bottom-right and runs
            // leftward. Each step is the icon width plus 5.
            float itemWidth = SETTINGS.inventoryIconWidth;
            float dx = 5.0f;  
            float dy = 5.0f;
            float step = itemWidth + 5.0f;
            String menu = doc.attributeValue("menu");
            if (menu != null && menu == "top")
            {
               dx = SETTINGS.coordinateScreenSize.X - itemWidth - dx; 
               step = -step;
               dy = SETTINGS.coordinateScreenSize.Y - itemWidth - dy;
            }
            else if (menu != null && menu == "right")
            {
               dx = SETTINGS.coordinateScreenSize.X - itemWidth - dx; 
               step = -step;
            }
            
            int itemsOnInventoryMenu = 0;            
            int borderSize = 5;
            for (int i=0; i<(int)sbSceneObjectType.SB_SCENE_OBJECTS_NUM; i++)
            {
                _labels[i] = null;
                _sprites[i] = null;
                
                // Only types with a count above 0 at load get an icon. When a count later drops to
                // 0 the icon is only dimmed.
                int count = _objects.objectsCount[i];
                if (count > 0)
                {
                    _inventoryItems.Add(i);
                    
                    itemsOnInventoryMenu++;
                    
                    CCSprite sprite = FXSpriteHelper.spriteFromName(_objects.objectsIcons[i], SBShared.Shared().atlas, SETTINGS.INVENTORY_MENU_Z);
                    sprite.position = new CGRect(dx, dy, itemWidth, itemWidth).Center;
                    CCBMFontLabel label = CCBMFontLabel.create(count.ToString(), "res/fonts/tw_outline_24_2.fnt");
                    AddChild(label, (SETTINGS.INVENTORY_MENU_Z+1));
                    
                    // In antigravity mode the gravity-button icon is turned upside down.
                    if (i == (int)sbSceneObjectType.SB_GRAVITY_BUTTON && SBShared.Shared().antigravityMode)
                        sprite.rotation = 180.0f;
                    
                    // The count label sits 27 right and 8 up from the icon cell's corner.
                    label.position = new Vector2(dx+27.0f, dy+8.0f);
                    label.ScaleXY = 0.83f * SETTINGS.spriteScale;
                    
                    _labels[i] = label;
                    _sprites[i] = sprite;
                    // The item ID is the object type, so a tap or drag on an icon maps straight
                    // back to the type to place.
                    _menu.AddItemWithSprite(i, sprite, borderSize).tapSound = false;
                    
                    // dx moves by the signed step, so the row grows in the direction chosen above.
                    dx += step;
                }
            }
        
            // The remove zone covers the inventory row and is passed to _objects.touchesMoved. For
            // example, 4 icons with a step of 45 give a width of 180. Its height is one icon plus
            // 5, and 5 more for the "top" layout.
            _removeZone.Width = (int)Math.Abs(step) * itemsOnInventoryMenu;
            _removeZone.Height = (int)itemWidth + borderSize;
            menu = doc.attributeValue("menu");
            if (menu != null && menu == "top")
            {
                _removeZone.X = (int)(SETTINGS.coordinateScreenSize.X - Math.Abs(step) * itemsOnInventoryMenu);
                _removeZone.Y = (int)dy - borderSize;
                _removeZone.Height += borderSize;
            }
            else if (menu != null && menu == "right")
            {
                _removeZone.X = (int)(SETTINGS.coordinateScreenSize.X - Math.Abs(step) * itemsOnInventoryMenu);
                _removeZone.Y = (int)dy - borderSize;
            }
            else
            {
                _removeZone.X = 0;
                _removeZone.Y = (int)dy - borderSize;
            }

            // The menu button sits 5 units from the left edge and 5 units below the top edge, with
            // its size scaled by spriteScale.
            int menu_x = 5;
            
            ImageRect menu_button_rect = SBShared.Map.rectForNamedSprite("level_menu");
            menu_button_rect.Width = (int)(menu_button_rect.Width * SETTINGS.spriteScale);
            menu_button_rect.Height = (int)(menu_button_rect.Height * SETTINGS.spriteScale);
            menu_button_rect.X = menu_x;
            menu_button_rect.Y = (int)(SETTINGS.coordinateScreenSize.Y - menu_button_rect.Height - menu_x);


            ImageRect hint_button_rect = SBShared.Map.rectForNamedSprite("hint_button");
            hint_button_rect.Width = (int)(hint_button_rect.Width * SETTINGS.spriteScale);
            hint_button_rect.Height = (int)(hint_button_rect.Height * SETTINGS.spriteScale);
            // The hint button is placed to the right of the menu button, offset by the hint
            // sprite's own width plus 10, on the same row.
            hint_button_rect.X = menu_button_rect.X + hint_button_rect.Width + 10;
            hint_button_rect.Y = menu_button_rect.Y;
            
            //Menu
            CCSprite menuSprite = FXSpriteHelper.spriteFromName("level_menu", SBShared.Shared().atlas, SETTINGS.INVENTORY_MENU_Z);
            menuSprite.position = CCMath.rectCenter(menu_button_rect);
            // The sprite is centered first and the touch rectangle is enlarged afterwards, so the
            // hit area grows without moving the sprite. It grows 15 units to the left, 5 down, 10
            // taller and 20 wider.
            menu_button_rect.X = menu_button_rect.X - menu_x * 3;
            menu_button_rect.Y = menu_button_rect.Y - menu_x;
            menu_button_rect.Height += menu_x * 2;
            menu_button_rect.Width += menu_x * 4;
            _menu.AddItem(MENU, menu_button_rect, menuSprite);
            
            if (_hints.totalAvailable() > 0)
            {
                CCSprite hintSprite = FXSpriteHelper.spriteFromName("hint_button", SBShared.Shared().atlas, SETTINGS.INVENTORY_MENU_Z);
                hintSprite.position = CCMath.rectCenter(hint_button_rect);
                // The hint hit area grows 5 left and 5 down, 10 taller and 15 wider around the
                // sprite that is already centered.
                hint_button_rect.X = hint_button_rect.X - borderSize;
                hint_button_rect.Y = hint_button_rect.Y - borderSize;
                hint_button_rect.Height += borderSize * 2;
                hint_button_rect.Width += borderSize * 3;
                _menu.AddItem(HINT, hint_button_rect, hintSprite);
                
                // Hint count label, anchored at its left middle, 8 units right and up from the
                // hint icon's center.
                _hintsCount = CCBMFontLabel.create(_hints.totalAvailable().ToString(), "res/fonts/tw_outline_24_2.fnt");
                AddChild(_hintsCount, (SETTINGS.INVENTORY_MENU_Z+1));

                _hintsCount.anchorPoint = new Vector2(0.0f, 0.5f);
                _hintsCount.position = Vector2.Add(hintSprite.position, new Vector2(8.0f, 8.0f));
                _hintsCount.ScaleXY = 0.83f * SETTINGS.spriteScale;
            }

            // load scene state from previous backrgound
            try
            {
                // Restores the object layout stored by saveUserStateForActivation, but only when
                // it was saved for this same level. Any exception is swallowed, leaving the
                // freshly loaded layout.
                if (userProgress.UserStateBeforeExit != null && userProgress.UserStateBeforeExit.levelName == _levelName)
                {
                    _objects.onLevelLoaded(userProgress.UserStateBeforeExit);
                }
            }
            catch (Exception)
            {
            }
            // The saved state is cleared and persisted whether or not it was applied, so it is
            // restored at most once.
            userProgress.UserStateBeforeExit = null;
            userProgress.Save();
        }
        
        private void initWater(FXSvgDoc doc)
        {
            // The fluid is a shared instance reused across scenes. Its particles are therefore all
            // deleted here, and its collision callback is pointed at this scene.
            _fluid = SBShared.Shared().fluid;
            _fluid.grid.zeroPoint = new Vector2(-100.0f, -100.0f);
            _fluid.gravity = _gravity;
            _fluid.collisionsResolver = this;
            _fluid.deleteAllParticlesNow();
        }
        
        /// <summary>
        /// One particle color by default, two for colored oil and three for multiple oil colors.
        /// The last check wins when both are set.
        /// </summary>
        private void initFluidRenderer()
        {
            _fluidRenderer = SBShared.Shared().fluidRenderer;
            _fluidRenderer.setParticlesColor(fgColor.FG_BLACK);
            _fluidRenderer.numberOfColors = 1;
            
            if (_objects.coloredOil)
                _fluidRenderer.numberOfColors = 2;
                
            if (_objects.multipleOilColors)
                _fluidRenderer.numberOfColors = 3;
                
            _fluidRenderer.configureRendererForLevel();
        }

        public void startScene()
        {
            // Start is blocked while disableAllExceptHintButton or disableAllExceptElements are in
            // effect.
            if (_disableActionStart)
                return;

            _selectedObjectBeforeStart = null;
            if (_objects.selectedObject != null)
                _selectedObjectBeforeStart = _objects.selectedObject;

            // Caches the bounding boxes of active shapes against the level data before the
            // simulation starts moving.
            _chipmunk.cacheActiveShapesBBs(_levelData);
            
            _mode = sbSceneMode.SB_SCENE_RUN_MODE;
            _fluidStep = true;
            
            _fluid_dt = 0.0f;
            _fluid.start();
            
            _objects.actionStart();
            _hints.actionStart();
            
            // Dims the inventory icons that are not empty to 50 while running. Empty icons stay at
            // 30.
            setInventoryItemsOpacity(50);
            _startTime = DateTime.Now;
            
            SBAchievements.AchievementsData.buttonPressed = false;

            // Every start counts as one retry for the retry achievements.
            SBAchievements.AchievementsData.levelRetryCount++;
            SBAchievements.checkRetryLevelAchievements();
            _framesToCompleteLevel = 0; //also used for stat
        }
        
        private void stopScene()
        {
            // Returns to edit mode. Deleting all particles ends the run's oil, and one fluid step
            // runs right away because visit won't step the fluid once _fluidStep is false.
            _mode = sbSceneMode.SB_SCENE_EDIT_MODE;
            _fluidStep = false;
            
            _objects.actionStop();
            _hints.actionStop();
            
            _fluid.deleteAllParticlesNow();
            _fluid.step(SETTINGS.FLUID_TIME_STEP);
            
            // Non-empty icons go back to full opacity. Icons that are empty at 30 are left as they
            // are.
            setInventoryItemsOpacity(255);
            
            _framesToCompleteLevel = 0;//also used for stat
        }
        
        private void pauseScene()
        {
            _pause = true;
            // Objects get pause and resume notifications so they can stop and restart their own
            // activity.
            _objects.onPause();
        }
        
        private void resumeScene()
        {
            _pause = false;
            _objects.onResume();
        }
        
        /// <summary>
        /// Observer callback for inventory counts. The type must have an inventory icon, because
        /// _labels and _sprites are null for other types. A count of 0 dims the icon to 30, which
        /// the opacity thresholds elsewhere read as empty.
        /// </summary>
        public void objectCountOnSceneChanged(SBSceneObject obj, int count, bool added)
        {
            int type = (int)obj.type;
            CCBMFontLabel label = _labels[type];
            CCSprite sprite = _sprites[type];
            if (count > 0)
            {
                sprite.opacity = 255.0f;
                label.visible = true;
                label.Value = count.ToString();
                _menu.GetItem(type).enabled = true;
            }
            else
            {
                sprite.opacity = 30.0f;
                label.visible = false;
                _menu.GetItem(type).enabled = false;
            }
        }

        private void setInventoryItemsOpacity(byte opacityValue)
        {
            for (int i = 0; i < (int)sbSceneObjectType.SB_SCENE_OBJECTS_NUM; i++)
            {
                CCSprite sprite = _sprites[i];
                // The opacity test above 30 skips empty icons, so running and stopping never make
                // an empty item look available.
                if (sprite != null && sprite.opacity > 30.0f)
                {
                    _labels[i].Opacity = opacityValue;
                    sprite.opacity = opacityValue;
                }
            }
        }
        
        public void particlesEmitted(int count)
        {
        }
        
        private void initCompleteLevelScene()
        {
            // Two bars anchored at their outer edges just outside the 320-high screen (top edge at
            // 341, bottom edge at -21) and stretched 27 times horizontally from x = -40. visit
            // animates their vertical scale.
            _topBlack = FXSpriteHelper.spriteFromName("black_line", SBShared.Shared().atlas, SETTINGS.BLACK_LINES_Z);
            _topBlack.anchorPoint = new Vector2(0.0f, 1.0f);
            _topBlack.position = new Vector2(-40.0f, 341.0f);
            _topBlack.Scale = new Vector2(27.0f, 1.0f);
            _topBlack.Color = Colors.Black;
            
            _bottomBlack = FXSpriteHelper.spriteFromName("black_line", SBShared.Shared().atlas, SETTINGS.BLACK_LINES_Z);
            _bottomBlack.anchorPoint = new Vector2(0.0f, 0.0f);
            _bottomBlack.position = new Vector2(-40.0f, -21.0f);
            _bottomBlack.Scale = new Vector2(27.0f, 1.0f);
            _bottomBlack.Color = Colors.Black;
            

            _solutionTime = FXSpriteHelper.spriteFromName("result_bg", SBShared.Shared().atlas, SETTINGS.LEVEL_MENU_ITEMS_BG_Z);
            _score = FXSpriteHelper.spriteFromName("result_bg", SBShared.Shared().atlas, SETTINGS.LEVEL_MENU_ITEMS_BG_Z);
            _unusedElements = FXSpriteHelper.spriteFromName("result_bg", SBShared.Shared().atlas, SETTINGS.LEVEL_MENU_ITEMS_BG_Z);
            _retry = FXSpriteHelper.spriteFromName("menu_item", SBShared.Shared().atlas, SETTINGS.LEVEL_MENU_ITEMS_BG_Z);
            _continue = FXSpriteHelper.spriteFromName("menu_item", SBShared.Shared().atlas, SETTINGS.LEVEL_MENU_ITEMS_BG_Z);
            _plus2 = FXSpriteHelper.spriteFromName("plus2", SBShared.Shared().atlas, SETTINGS.LEVEL_MENU_ITEMS_Z);
            _plus3 = FXSpriteHelper.spriteFromName("plus3", SBShared.Shared().atlas, SETTINGS.LEVEL_MENU_ITEMS_Z);

            // Every star starts as the empty texture. levelComplete switches textures to match the
            // earned count.
            for (int i = 0; i < MAX_STARS_COUNT; ++i)
                _stars[i] = FXSpriteHelper.spriteFromName("star_no", SBShared.Shared().atlas, SETTINGS.LEVEL_MENU_ITEMS_Z);

            _timeTitle = CCBMFontLabel.create(AppResources.RES.Menu_SolutionTime, "res/fonts/earth_white_55.fnt", SETTINGS.LEVEL_MENU_ITEMS_Z);
            _scoreTitle = CCBMFontLabel.create(AppResources.RES.Menu_Score, "res/fonts/earth_white_55.fnt", SETTINGS.LEVEL_MENU_ITEMS_Z);
            _unusedElementsTitle = CCBMFontLabel.create(AppResources.RES.Menu_UnusedElements, "res/fonts/earth_white_55.fnt", SETTINGS.LEVEL_MENU_ITEMS_Z);
            _timeVal = CCBMFontLabel.create("", "res/fonts/earth_white_55.fnt", SETTINGS.LEVEL_MENU_ITEMS_Z);
            _scoreVal = CCBMFontLabel.create("", "res/fonts/earth_white_55.fnt", SETTINGS.LEVEL_MENU_ITEMS_Z);
            _unusedElementsVal = CCBMFontLabel.create("", "res/fonts/earth_white_55.fnt", SETTINGS.LEVEL_MENU_ITEMS_Z);
            _highscore = CCBMFontLabel.create(AppResources.RES.Menu_HightscoreAward, "res/fonts/earth_white_35.fnt", SETTINGS.LEVEL_MENU_ITEMS_Z);
            _bestTime = CCBMFontLabel.create(AppResources.RES.Menu_Besttime, "res/fonts/earth_white_35.fnt", SETTINGS.LEVEL_MENU_ITEMS_Z);
            _highscore.Color = _bestTime.Color = new Vector4(1.0f, 0.83f, 0.83f, 1.0f);
            _highscore.ScaleXY = _bestTime.ScaleXY = 0.8f * SETTINGS.spriteScale;

            _unusedElementsVal.ScaleXY = _scoreVal.ScaleXY = _timeVal.ScaleXY = _unusedElementsTitle.ScaleXY = _scoreTitle.ScaleXY = _timeTitle.ScaleXY = 0.75f * SETTINGS.spriteScale;
            _retryLabel = CCBMFontLabel.create(AppResources.RES.Menu_Retry, "res/fonts/earth_white_35.fnt", SETTINGS.LEVEL_MENU_ITEMS_Z);
            _continueLabel = CCBMFontLabel.create(AppResources.RES.Menu_Continue, "res/fonts/earth_white_35.fnt", SETTINGS.LEVEL_MENU_ITEMS_Z);
            _continueLabel.ScaleXY = _retryLabel.ScaleXY = SETTINGS.spriteScale;
            
            _retry.Color = _continue.Color = Colors.Grey20;

            // Values are anchored at their left and titles at their right, both at xOffset. Each
            // title therefore ends at xOffset and its value starts 15 units further right.
            _timeVal.anchorPoint = _scoreVal.anchorPoint = _unusedElementsVal.anchorPoint = Vector2.Zero;
            _timeTitle.anchorPoint = _scoreTitle.anchorPoint = _unusedElementsTitle.anchorPoint = new Vector2(1,0);
            _solutionTime.anchorPoint = _score.anchorPoint = _unusedElements.anchorPoint = Vector2.Zero;

            AddChild(_timeVal);
            AddChild(_scoreVal);
            AddChild(_unusedElementsVal);
            AddChild(_timeTitle);
            AddChild(_scoreTitle);
            AddChild(_unusedElementsTitle);
            AddChild(_retryLabel);
            AddChild(_continueLabel);
            AddChild(_highscore);
            AddChild(_bestTime);

            const float xOffset = 285.0f;
            const float valuesOffset = 15.0f;
            const float nameOffset = 4.0f; 
            _unusedElements.position = new Vector2(xOffset, 198.0f);
            _unusedElementsTitle.position = new Vector2(xOffset, _unusedElements.position.Y + nameOffset);
            _unusedElementsVal.position = new Vector2(xOffset + valuesOffset, _unusedElements.position.Y + nameOffset);

            _solutionTime.position = new Vector2(xOffset, 135.5f);
            _timeTitle.position = new Vector2(xOffset, _solutionTime.position.Y + nameOffset);
            _timeVal.position = new Vector2(xOffset + valuesOffset, _solutionTime.position.Y + nameOffset);
            _bestTime.anchorPoint = new Vector2(1,0);
            _bestTime.position = new Vector2(465.0f, 150.0f);
            _bestTime.rotation = -5.0f;

            _score.position = new Vector2(xOffset, 74.0f);
            _scoreTitle.position = new Vector2(xOffset, _score.position.Y + nameOffset);
            _scoreVal.position = new Vector2(xOffset + valuesOffset, _score.position.Y + nameOffset-2);

            const float numbersX_offset = 20.0f;
            // Each result background is moved left by its scaled title width plus 20, so it starts
            // before the title. For a title 200 wide at scale 0.75 the panel starts at 285 − 150 −
            // 20 = 115.
            _unusedElements.position = new Vector2(xOffset - _unusedElementsTitle.width * _unusedElementsTitle.ScaleXY - numbersX_offset, _unusedElements.position.Y);
            _solutionTime.position = new Vector2(xOffset - _timeTitle.width * _timeTitle.ScaleXY - numbersX_offset, _solutionTime.position.Y);
            _score.position = new Vector2(xOffset - _scoreTitle.width * _scoreTitle.ScaleXY - numbersX_offset, _score.position.Y);

            _highscore.rotation = -3.0f;
            _highscore.anchorPoint = new Vector2(1,0);
            _highscore.position = new Vector2(465.0f, 85.0f);
            
            _retry.position =  new Vector2(94.0f, 30.0f);
            _retryLabel.position = new Vector2(94.0f, 30.0f);
            _continue.position =  new Vector2(394.0f, 30.0f);
            _continueLabel.position = new Vector2(394.0f, 30.0f);
            
            // Button labels are raised 2 units inside their button sprites.
            _retryLabel.position = new Vector2(_retryLabel.position.X, _retryLabel.position.Y+2);
            _continueLabel.position = new Vector2(_continueLabel.position.X, _continueLabel.position.Y+2);
            
            _retryLabel.Update();
            _highscore.Update();
            _bestTime.Update();
            _continueLabel.Update();

            // The complete menu holds only Retry and Continue, with 10 units of touch padding
            // each.
            _completeMenu = new FXMenu();
            _completeMenu.AddItemWithSprite(RETRY, _retry, 10).scaleK = 1.0f;
            _completeMenu.AddItemWithSprite(CONTINUE, _continue, 10);
        }
        
        private void calcStatistic()
        {
            // Solution time in seconds is the run's frame count multiplied by the fixed TIME_STEP.
            _stat.time = _framesToCompleteLevel * SETTINGS.TIME_STEP;
            
            _stat.unusedElements = 0;
            _stat.score = 0;
            _stat.stars = 0;

            // Unused elements are the inventory items still left over, summed across all types.
            for (int i = 0; i < (int)sbSceneObjectType.SB_SCENE_OBJECTS_NUM; i++)
            {
                int count = _objects.objectsCount[i];
                if ( count > 0 )
                {
                    _stat.unusedElements += count;
                }
            }

            // A level with fewer than 3 inventory objects always gives 3 stars. Otherwise the star
            // count is the number of unused elements, with 0 raised to 1. The cap at 3 comes only
            // after the score, so the score can use more than 3 stars.
            _stat.stars = _objects.inventoryObjectsCount < MAX_STARS_COUNT ? MAX_STARS_COUNT : _stat.unusedElements;
            if (_stat.stars == 0)
            {
                _stat.stars = 1;
            }

            const int StarPrice = 10000;
            const int RemainingTimeModifier = 213;
            // Worked example with 4 stars and a time of 20 s: remaining = 10000 − 20·213 = 5740,
            // so score = 10000 + 40000 + 5740 = 55740. Any time of about 47 s or more makes the
            // remainder zero or negative, and it is then skipped.
            int remainingTime = (int)(StarPrice - _stat.time * RemainingTimeModifier);
            _stat.score = StarPrice;
            _stat.score += _stat.stars * StarPrice;
            if (remainingTime > 0)
            {
                _stat.score += remainingTime;
            }

            if (_stat.stars > MAX_STARS_COUNT)
                _stat.stars = MAX_STARS_COUNT;
        }
        
        public void levelComplete()
        {
            // The mode check makes repeated calls do nothing until retry leaves complete mode.
            if (_mode != sbSceneMode.SB_SCENE_COMPLETE_MODE)
            {
                _mode = sbSceneMode.SB_SCENE_COMPLETE_MODE;
                _completed = true;

                SBSounds.play(sbSoundTypes.SOUND_WIN, 2.0f, false);

                calcStatistic();
                
                // For example, 75.4 s becomes min 1 and sec 15, shown as "1:15".
                int min = (int)_stat.time / 60;
                int sec = (int)_stat.time % 60;
                _timeVal.Value = String.Format("{0}:{1:00}", min, sec);
                _unusedElementsVal.Value = String.Format("+{0}", _stat.unusedElements);
                // A new record shows the score alone. Otherwise the score is shown next to the
                // saved best as "score / best".
                if (_stat.score > _maxScore)
                    _scoreVal.Value = String.Format("{0}", _stat.score);
                else
                    _scoreVal.Value = String.Format("{0} / {1}", _stat.score, _maxScore);

                for (int i = 0; i < MAX_STARS_COUNT; ++i)
                {
                    // Star i is filled when the earned count reaches i+1. For example, 2 stars
                    // give filled, filled, empty.
                    _stars[i].TexCoords = SBShared.Map.rectForNamedSprite((_stat.stars >= i+1) ? "star_yes" : "star_no");
                }

                // show full screen black lines animation
                showBlackLines();
            }
        }
           
        private void completeLevelStep(float dt)
        {
            // wait for end of animation
            if (_blackLineMovement.active == true)
                return;            
            
            // Each block below is guarded by the visibility of its panel, so it runs once. On the
            // first frame after the bars finish, all four blocks show their items together.
            if (!_unusedElements.visible)
            {
                _levelNameLabel.visible = true;
                _unusedElements.visible = true;

                for (int i = 0; i < MAX_STARS_COUNT; ++i)
                {
                    _stars[i].position = Vector2.Add(new Vector2(370.0f, 222.0f), new Vector2(i * 33.0f, 0.0f));
                    _stars[i].visible = true;
                }

                // The +2 and +3 badges mark the stars that were not earned.
                if (_stat.stars < 2)
                {
                    _plus2.visible = true;
                    _plus2.position = new Vector2(415.0f, 234.0f);
                }

                if (_stat.stars < MAX_STARS_COUNT)
                {
                    _plus3.visible = true;
                    _plus3.position = new Vector2(448.0f, 234.0f);
                }
                
                _unusedElementsTitle.visible=_unusedElementsVal.visible=true;
            }
            
            if (!_solutionTime.visible)
            {
                _solutionTime.visible = true;
                _timeTitle.visible=_timeVal.visible=true;

                // A new best time updates _minTime in memory, so a retry in the same scene
                // compares against it.
                if (_stat.time < _minTime)
                {
                    _bestTime.visible = true;
                    _minTime = _stat.time;
                }
                else
                    _bestTime.visible = false;
            }
            
            if (!_score.visible)
            {
                _score.visible = true;
                _scoreTitle.visible=_scoreVal.visible=true;
                // A new high score updates _maxScore, so the pause menu and a later result screen
                // show the new value.
                if (_stat.score > _maxScore)
                {
                    _highscore.visible = true;
                    _maxScore = _stat.score;
                }
                else
                    _highscore.visible = false;
            }
            
            if (!_retry.visible)
            {
                // The first pass makes the buttons visible and starts the flicker. From the next
                // frame on the else branch saves progress once and keeps pulsing the Continue
                // button.
                _continue.scale = _continueLabel.ScaleXY = _flickerEffect.init(1.0f, 1.05f, 0.15f) * SETTINGS.spriteScale;
                _retry.visible = _continue.visible = _retryLabel.visible = _continueLabel.visible = true;
            }
            else
            {
                if (!_userDataUpdateCallAfterLevelComplete)
                {
                    afterLevelScoreShown();
                    _userDataUpdateCallAfterLevelComplete = true;
                }

                _continue.scale = _continueLabel.ScaleXY = _flickerEffect.step(dt) * SETTINGS.spriteScale;
            }
        }

        private void afterLevelScoreShown()
        {
            SBUserProgressData userProgress = SBUserProgressData.instance();

            if (!SBShared.Shared().antigravityMode)
            {
                // Progress is keyed by a global level number, chapter × LevelsInChapter + level.
                // For example, with 20 levels per chapter, chapter index 1 and level index 3 give
                // 23.
                userProgress.LevelCompleteWithStat(_stat, _chapterIndex * SBChapter.LevelsInChapter + _levelIndex);
                
                if (_hints.usedHintsCount == 0)
                    SBAchievements.AchievementsData.completedLevelsWithoutHints++;
                
                if (_hints.notHintsSolution(_objects))
                    SBAchievements.AchievementsData.ownFlowsFound++;
                
                SBAchievements.checkHintsAchievements();
                SBAchievements.checkStarsAchievements(userProgress);
                SBAchievements.checkUnusedElementsAchievements(_stat.unusedElements);
                SBAchievements.checkOilWizardAchievements();
            }
            else
            {
                // Antigravity completions go to their own record and skip every achievement check
                // above.
                userProgress.AntigravityLevelCompleteWithStat(_stat, _chapterIndex * SBChapter.LevelsInChapter + _levelIndex);
            }
            
            userProgress.Save();
            
            SBLeaderboard.postLeaderboardResult(userProgress.TotalScore());
            // Opens the result-screen input. Touch and gamepad Circle on the complete screen are
            // ignored until this is set.
            _userDataUpdatedAfterLevelComplete = true;
        }
        
        public virtual void visit(float dt)
        {
            _dt += dt;

            // This flag is always true, so the fixed-step updates run on every unpaused call.
            // Objects step by TIME_STEP and Chipmunk by twice that, however long the frame really
            // took.
            bool mustBeHardcoded = true;
            
            if (_pause == false)
            {
                if (mustBeHardcoded)
                {
                    _framesToCompleteLevel++;
                    _objects.step (SETTINGS.TIME_STEP, _fluid);
                    _chipmunk.step (SETTINGS.TIME_STEP * 2.0f);
                    _boundary.step ();
                }

                // Forces, linear forces and hints advance by the real frame time dt.
                _linearForces.step(dt);
                _forces.step(dt);
                _hints.step(dt, _objects);
                
                // The goal labels wobble during the first 5 s of each 15 s cycle, with an
                // amplitude that shrinks as timeLeft falls. At _dt = 1, timeLeft = 4, giving up to
                // 5 units of bob, 10 degrees of tilt and ±0.2 of scale. Below 0.1 s it snaps to 0
                // so the labels come to rest.
                if (_dt < 5.0f)
                {
                    float timeLeft = 5.0f - _dt;
                    if (timeLeft < 0.1) timeLeft = 0.0f;
                    for (int i = 0; i < _scoreLabelsCount; i++)
                    {
                        SBVolume volume = (SBVolume)_objects.volumes[i];
                        CCBMFontLabel label = _scoreLabels[i];
                        label.position = Vector2.Add(volume.labelCenter, new Vector2(0.0f, (float)Math.Sin(10.0 * _dt) * 1.25f * timeLeft));
                        label.rotation = (float)Math.Sin(5.0 * _dt) * 2.5f * timeLeft;
                        label.ScaleXY = (float)(1.0 + Math.Sin(10.0 * _dt) * 0.05f * timeLeft) * SETTINGS.spriteScale;
                    }
                }
                
                if (_dt > 15.0f)
                {
                    _dt = 0.0f;
                }
                
                // Labels show how much is still needed, goal minus current. For example, a goal of
                // 100 with 40 collected shows "60", and a reached goal shows an empty string.
                if (_displayedVolume != _objects.totalCurrentCount)
                {
                    for (int i = 0; i < _scoreLabelsCount; i++)
                    {
                        SBVolume volume = (SBVolume)_objects.volumes[i];
                        CCBMFontLabel label = _scoreLabels[i];
                        int vol = volume.goalCount-volume.count;
                        label.Value = vol > 0 ? vol.ToString() : "";
                    }
                    _displayedVolume = _objects.totalCurrentCount;
                }

                // The fluid's gravity is refreshed every step. changeGravity and invertGravity
                // only set the Chipmunk space and reach the fluid through this line.
                if (_fluidStep && mustBeHardcoded)
                {
                    _fluid.gravity = _gravity;
                    _fluid.step (SETTINGS.FLUID_TIME_STEP);
                }
                
                if (_mode == sbSceneMode.SB_SCENE_COMPLETE_MODE)
                    completeLevelStep(dt);

                // Whole minutes since the scene was built, checked only in edit mode. The
                // achievement check runs once each time a new minute is passed.
                if (_mode == sbSceneMode.SB_SCENE_EDIT_MODE)
                {
                    TimeSpan thinkingTime = DateTime.Now - _startThinkingTime;
                    int minutes = (int)thinkingTime.TotalMinutes;
                    if (minutes > SBAchievements.AchievementsData.thinkingMinutes)
                    {
                        SBAchievements.AchievementsData.thinkingMinutes = minutes;
                        SBAchievements.checkThinkingTimeAchievements();
                    }
                }
            }
            else
            {
                // While paused only this step runs. The hint countdown, bar animation and nature
                // below still run.
                mainMenuStep(dt);
            }
            
            // The hint cooldown keeps counting even while paused. For example, 75.6 s left gives
            // sec 75 and shows "1:15". At 0 the label goes back to the available hint count.
            if (_hints.totalAvailable() > 0 && _nextHintTime > 0.0f)
            {
                _nextHintTime -= dt;
                int sec = (int)_nextHintTime;
                int min = sec/60;
                int rel_sec = sec%60;

                _hintsCount.Value = String.Format("{0}:{1}", min, rel_sec.ToString("00"));
                _hintsCount.visible = true;
                
                if (sec <= 0)
                {
                    _nextHintTime = 0.0f;
                    _hintsCount.Value = _hints.availableNow().ToString();
                }
            }
            
            // The bar height m.Y maps to vertical scale m.Y/20 × spriteScale, so 80 gives 4× and 0
            // hides the bars. On the frame the animation ends, the pending exit callback runs once
            // and is cleared.
            if (_blackLineMovement.active)
            {
                Vector2 m = _blackLineMovement.step(dt);
                
                _topBlack.scaleY = m.Y/20 * SETTINGS.spriteScale;
                _bottomBlack.scaleY = m.Y/20 * SETTINGS.spriteScale;
                
                if (!_blackLineMovement.active)
                {
                    if (_onExitSelector != null)
                    {
                        _onExitSelector();
                        _onExitSelector = null;
                    }
                }
            }
            
            _nature.step(dt);
        }
        
        /// <summary>
        /// Engine exit hook. It also lets both force systems release their state. It is separate
        /// from the lowercase onExit, which handles objects and achievements.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit ();
            _linearForces.OnExit();
            _forces.OnExit();
        }
        
        /// <summary>
        /// Draws in layers: the background first, then the forces behind the fluid while running,
        /// then the fluid and the sprite atlases. In edit mode the forces are drawn on top of
        /// everything.
        /// </summary>
        public override void Draw()
        {
            const int LabelObjectsNum = 8;
            bool editMode = (_mode == sbSceneMode.SB_SCENE_EDIT_MODE);
            
            _bgSprite.DrawHierarchy();

            if (!editMode)
            {
                _linearForces.draw();
                _forces.draw();
            }
            
            _fluidRenderer.draw();
            
            // With draw_objects_on_top set, during a run the shared UI atlas is drawn before the
            // object atlases so objects cover it. In all other cases the UI atlas is drawn last.
            if (_drawObjectsOnTop && _mode == sbSceneMode.SB_SCENE_RUN_MODE)
            {
                SBShared.Shared().atlas.DrawHierarchy();
                foreach (CCSpriteAtlas atlas in SBShared.Shared().objectAtlasesArray)
                    atlas.DrawHierarchy();
                _hints.draw();
            }
            else
            {
                foreach (CCSpriteAtlas atlas in SBShared.Shared().objectAtlasesArray)
                    atlas.DrawHierarchy();
                _hints.draw();
                SBShared.Shared().atlas.DrawHierarchy();
            }
            
            if (editMode)
            {
                _linearForces.draw();
                _forces.draw();
            }
            
            if (_mode == sbSceneMode.SB_SCENE_EDIT_MODE || _mode == sbSceneMode.SB_SCENE_RUN_MODE)
            {
                // Inventory counts, goal labels and the hint count are held back while the bars
                // animate, until the animation passes 50 progress.
                if (!_blackLineMovement.active || _blackLineMovement.progress > 50.0f)
                {
                    // Only the label slots with an index below LabelObjectsNum are drawn here.
                    for (int i = 0; i < LabelObjectsNum; ++i)
                    {
                        if (_labels[i] != null)
                        {
                            _labels[i].DrawHierarchy();
                        }
                    }
                
                    for (int i = 0; i < _scoreLabelsCount; i++)
                        _scoreLabels[i].DrawHierarchy();
                        
                    if (_hintsCount != null)
                        _hintsCount.DrawHierarchy();
                }
            }
            
            if (_mode == sbSceneMode.SB_SCENE_COMPLETE_MODE)
            {
                drawCompleteLevelScene();
            }
            
            // In menu mode the level title, the saved high score and every main-menu label are
            // drawn.
            if (_mode == sbSceneMode.SB_SCENE_MENU_MODE)
            {
                _levelNameLabel.DrawHierarchy();
                _current_highscore.DrawHierarchy();
                for (int i = 0; i < _menuLabels.Length; ++i)
                    _menuLabels[i].DrawHierarchy();
            }
        }
        
        private void drawCompleteLevelScene()
        {
            _timeTitle.DrawHierarchy();
            _scoreTitle.DrawHierarchy();
            _unusedElementsTitle.DrawHierarchy();
            
            _timeVal.DrawHierarchy();
            _scoreVal.DrawHierarchy();
            _unusedElementsVal.DrawHierarchy();

            _levelNameLabel.DrawHierarchy();
            
            _retryLabel.DrawHierarchy();
            _continueLabel.DrawHierarchy();
            
            _bestTime.DrawHierarchy();
            _highscore.DrawHierarchy();
        }
        
        public virtual void ProcessGamePad (GamePadData data)
        {
            // During the first _delayInputOnStartOil seconds of a run, all gamepad input is
            // dropped.
            if (_mode == sbSceneMode.SB_SCENE_RUN_MODE)
            {
                double secondsAfterStart = (DateTime.Now - _startTime).TotalSeconds;
                if (_delayInputOnStartOil > 0.0f && secondsAfterStart < _delayInputOnStartOil)
                    return;
            }
            
            bool unselectInventoryItemRequired = true;
            
            if (_mode == sbSceneMode.SB_SCENE_EDIT_MODE)
            {
                // Once back in edit mode, the object selected before the run is selected again if
                // it is still on the scene.
                if (_objects.selectedObject == null && _selectedObjectBeforeStart != null && _selectedObjectBeforeStart.onScene)
                {
                    _objects.selectGivenObject(_selectedObjectBeforeStart);
                    _selectedObjectBeforeStart = null;
                }
                
                // object moving
                if (_objects.selectedObject != null)
                {
                    float speed = 3.0f; // 150/sec
                    Vector2 target = _objects.selectedObject.pos;
                    
                    if ((data.Buttons & GamePadButtons.Left) != 0)
                    {
                        target.X -= speed;
                    }
                    if ((data.Buttons & GamePadButtons.Right) != 0)
                    {
                        target.X += speed;
                    }    
                    if ((data.Buttons & GamePadButtons.Up) != 0)
                    {
                        target.Y += speed;
                    }
                    if ((data.Buttons & GamePadButtons.Down) != 0)
                    {
                        target.Y -= speed;
                    }
                    
                    // Moving is done as a drag: onSelect at the current position, then
                    // touchesMoved to the target, so the object code applies its usual drag rules
                    // and the remove zone.
                    if (Vector2.Distance(target, _objects.selectedObject.pos) != 0.0f)
                    {
                        _objects.selectedObject.onSelect(_objects.selectedObject.pos);
                        _objects.touchesMoved(target, _removeZone);
                    }
                    
                    // object rotation
                    float newRotationSpeed = 0.0f;
                    
                    // Rotation speed is the change in stick angle between frames. Going from 0.5
                    // rad to 0.4 rad gives 0.1. An angle of exactly 0 also serves as the idle
                    // marker, so that reading never starts a rotation.
                    if (data.AnalogLeftY != 0.0f || data.AnalogLeftX != 0.0f)
                    {
                        float analogAngle = (float)Math.Atan2(data.AnalogLeftY, data.AnalogLeftX);
                        if (analogAngle != 0.0f && _prevAnalogLeftAngle != 0.0f)
                        {
                            newRotationSpeed = _prevAnalogLeftAngle - analogAngle;
                        }
                        _prevAnalogLeftAngle = analogAngle;
                    }
                    else
                        _prevAnalogLeftAngle = 0.0f;
                    
                    // The right stick is read after the left one, so when both move, the right
                    // stick's value is used.
                    if (data.AnalogRightY != 0.0f || data.AnalogRightX != 0.0f)
                    {
                        float analogAngle = (float)Math.Atan2(data.AnalogRightY, data.AnalogRightX);
                        if (analogAngle != 0.0f && _prevAnalogRightAngle != 0.0f)
                        {
                            newRotationSpeed = _prevAnalogRightAngle - analogAngle;
                        }
                        _prevAnalogRightAngle = analogAngle;
                    }
                    else
                        _prevAnalogRightAngle = 0.0f;
                    
                    // Changes of 0.001 rad or less are ignored. Larger changes rotate both the
                    // object and the editor overlay, and the editor's speed is synced from the
                    // object.
                    if (Math.Abs(newRotationSpeed) > 0.001f)
                    {
                        _objects.selectedObject.rotate(newRotationSpeed);
                        _objects._editor.rotate(newRotationSpeed);
                        _objects._editor._rotationSpeed = _objects.selectedObject.rotationSpeed;
                    }
                }
                
                // Square reselects the object from before the run if it is still there. Otherwise
                // it moves the selection to the next inventory object on the scene.
                if ((data.ButtonsDown & GamePadButtons.Square) != 0)
                {
                    if (_selectedObjectBeforeStart != null && _selectedObjectBeforeStart.onScene)
                    {
                        _objects.selectGivenObject(_selectedObjectBeforeStart);
                        _selectedObjectBeforeStart = null;
                    }
                    else
                        _objects.selectNextInventoryObject();
                }
                if ((data.ButtonsDown & GamePadButtons.Triangle) != 0)
                {
                    if (_objects.selectedObject != null)
                        _objects.removeSelectedFromScene();
                }
                // L or R moves the icon highlight, and the flag keeps the final step from clearing
                // it again.
                if ((data.ButtonsDown & GamePadButtons.L) != 0 || (data.ButtonsDown & GamePadButtons.R) != 0)
                {
                    selectNextInventoryIcon();
                    unselectInventoryItemRequired = false;
                }
            }
            
            if (_mode == sbSceneMode.SB_SCENE_MENU_MODE)
            {
                int di = 0;
                if ((data.ButtonsDown & GamePadButtons.Up) != 0 || (data.ButtonsDown & GamePadButtons.Left) != 0)
                    di = -1;
                if ((data.ButtonsDown & GamePadButtons.Down) != 0 || (data.ButtonsDown & GamePadButtons.Right) != 0)
                    di = 1;
                if (di != 0)
                    selectNextMainMenuItem(di);
            }
            
            // Circle or Back opens the pause menu while editing or running and resumes from it. On
            // the result screen it retries, but only after progress has been saved.
            if ((data.ButtonsDown & GamePadButtons.Circle) != 0 || (data.ButtonsDown & GamePadButtons.Back) != 0)
            {
                if (_mode == sbSceneMode.SB_SCENE_EDIT_MODE || _mode == sbSceneMode.SB_SCENE_RUN_MODE)
                    showMainMenu();
                else if (_mode == sbSceneMode.SB_SCENE_MENU_MODE)
                    onResumeMenuClicked();
                else if (_mode == sbSceneMode.SB_SCENE_COMPLETE_MODE && _userDataUpdatedAfterLevelComplete)
                    onRetryMenuClicked();
            }
            
            if ((data.ButtonsDown & GamePadButtons.Cross) != 0 || (data.ButtonsDown & GamePadButtons.Select) != 0)
            {
                if (_mode == sbSceneMode.SB_SCENE_EDIT_MODE)
                {
                    // With an icon highlighted, Cross places that type 50 units from its icon
                    // toward the vertical middle of the screen. An icon below y = 160 places
                    // upward, otherwise downward.
                    if (_currentSelectedInventoryItemIndex != -1)
                    {
                        int index = _inventoryItems[_currentSelectedInventoryItemIndex];
                        Vector2 pos = _sprites[index].position;
                        pos.Y = (pos.Y < 160.0f) ? pos.Y + 50f : pos.Y - 50f; 
                        _objects.addObjectToScene((sbSceneObjectType)index, pos);
                        unselectCurrentInventoryIcon();
                    }
                    else
                        startScene();
                }
                else if (_mode == sbSceneMode.SB_SCENE_RUN_MODE)
                    stopScene();
                else if (_mode == sbSceneMode.SB_SCENE_MENU_MODE)
                {
                    SBSounds.play(sbSoundTypes.SOUND_TAP);
                    // An index from -1 or outside the menu range resumes instead of activating an
                    // item.
                    if (_currentSelectedMenuItem >= 0 && _currentSelectedMenuItem < (int)sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_NUM)
                    {
                        unselectCurrentMainMenuItem();
                        onMainMenuItemClicked((sbSceneMainMenuItem)_currentSelectedMenuItem);
                    }
                    else
                        onResumeMenuClicked();
                }
                else if (_mode == sbSceneMode.SB_SCENE_COMPLETE_MODE)
                {
                    SBSounds.play(sbSoundTypes.SOUND_TAP);
                    onContinueMenuClicked();
                }
            }
            
            // Any other new button press clears the inventory highlight.
            if (unselectInventoryItemRequired && data.ButtonsDown != 0)
            {
                unselectCurrentInventoryIcon();
            }
        }
        
        public void ccTouchesBegan(Vector2 p)
        {
            // The mode is latched here. Complete mode handles only the touch begin, so its moved
            // and ended events are dropped.
            _touchMode = _mode;
            switch (_touchMode)
            {
                case sbSceneMode.SB_SCENE_EDIT_MODE:
                    ccEditModeTouchesBegan(p);
                break;
                case sbSceneMode.SB_SCENE_RUN_MODE:
                    ccRunModeTouchesBegan(p);
                break;
                case sbSceneMode.SB_SCENE_MENU_MODE:
                    ccMenuModeTouchesBegan(p);
                break;
                case sbSceneMode.SB_SCENE_COMPLETE_MODE:
                    ccCompleteModeTouchesBegan(p);
                break;
            }
        }
        
        public void ccTouchesMoved(Vector2 p)
        {
            switch (_touchMode)
            {
                case sbSceneMode.SB_SCENE_EDIT_MODE:
                    ccEditModeTouchesMoved(p);
                break;
                case sbSceneMode.SB_SCENE_RUN_MODE:
                    ccRunModeTouchesMoved(p);
                break;
                case sbSceneMode.SB_SCENE_MENU_MODE:
                    ccMenuModeTouchesMoved(p);
                break;
            }
        }
        
        public void ccTouchesEnded(Vector2 p)
        {
            switch (_touchMode)
            {
                case sbSceneMode.SB_SCENE_EDIT_MODE:
                    ccEditModeTouchesEnded(p);
                break;
                case sbSceneMode.SB_SCENE_RUN_MODE:
                    ccRunModeTouchesEnded(p);
                break;
                case sbSceneMode.SB_SCENE_MENU_MODE:
                    ccMenuModeTouchesEnded(p);
                break;
            }
        }
        
        private void ccCompleteModeTouchesBegan(Vector2 p)
        {
            // Result-screen taps are ignored until afterLevelScoreShown has saved progress.
            if (!_userDataUpdatedAfterLevelComplete)
                return;
            
            if (_completeMenu.TouchesBegan(p) && _completeMenu.selectedItem != null)
            {
                SBSounds.play(sbSoundTypes.SOUND_TAP);
                switch (_completeMenu.selectedItem.itemID)
                {
                    case RETRY:    onRetryMenuClicked(); break;
                    case CONTINUE: onContinueMenuClicked(); break;
                }
            }
        }
        
        private void onRetryMenuClicked()
        {
            _hints.onLevelRetry();
            retry();
        }
        
        private void onContinueMenuClicked()
        {
            // Starts the closing bar animation. nextLevel runs from visit once the animation ends.
            closeScreen(true);
            _onExitSelector = nextLevel;            
        }
        
        private void ccEditModeTouchesBegan(Vector2 p)
        {
            _touches.startTouch = sbTouchType.SB_SCENE_TOUCH;
            _touches.startTouchPos = p;
            _touches.hasSelectedObject = (_objects.selectedObject != null);
            _touches.sceneMove = false;
            
            // A touch on an object takes precedence. Otherwise the touch goes to the inventory
            // menu and every object is deselected.
            if (_objects.touchesBegan(p))
            {
                _touches.startTouch = sbTouchType.SB_SCENE_OBJECT_TOUCH;
            }
            else
            {
                _menu.TouchesBegan(p);
                _touches.startTouch = sbTouchType.SB_MENU_ITEM_TOUCH;
                _objects.unselectAll();
            }
            
            // The eye manager follows the finger during an edit gesture and is reset to
            // Vector2.Zero when it ends.
            _objects.eyeManager.setPriorityViewPoint(p);
        }
        
        private void ccEditModeTouchesMoved(Vector2 p)
        {            
            switch (_touches.startTouch)
            {
                case sbTouchType.SB_SCENE_OBJECT_TOUCH:
                    _objects.touchesMoved(p, _removeZone);
                break;
                case sbTouchType.SB_MENU_ITEM_TOUCH:
                    // When the menu reports the drag has left the icon while an item is still
                    // selected, that type is created under the finger and the menu is deselected.
                    // Later moves of the same gesture then take the else branch and drag through
                    // _objects.
                    if (!_menu.TouchesMoved(p) && _menu.selectedItem != null) //end drag
                    {
                        _objects.addObjectToScene((sbSceneObjectType)_menu.selectedItem.itemID, p);
                        _menu.UnselectItems();
                    }
                    else
                        _objects.touchesMoved(p, _removeZone);
                break;
                
                case sbTouchType.SB_SCENE_TOUCH:
                    _touches.sceneMove = true;
                break;
            }
            
            _objects.eyeManager.setPriorityViewPoint(p);
        }
        
        private void ccEditModeTouchesEnded(Vector2 p)
        {
            switch (_touches.startTouch)
            {
                case sbTouchType.SB_SCENE_OBJECT_TOUCH:
                    _objects.touchesEnded(p);
                break;
                case sbTouchType.SB_MENU_ITEM_TOUCH:
                    if (_menu.TouchesEnded(p) && _menu.selectedItem != null)
                    {
                        switch (_menu.selectedItem.itemID)
                        {
                            case MENU:
                                showMainMenu();
                            break;
                            case HINT:
                                userWantsHint();
                            break;
                            default:
                                // A tap on an icon places the new object 50 units from the touch
                                // toward the vertical middle of the screen. MENU and HINT are
                                // handled as buttons instead.
                                float y = (p.Y < 160.0f) ? p.Y + 50f : p.Y - 50f;
                                _objects.addObjectToScene((sbSceneObjectType)_menu.selectedItem.itemID, new Vector2(p.X, y));
                            break;
                        }
                        _menu.UnselectItems();
                    }
                break;
                case sbTouchType.SB_SCENE_TOUCH:
                break;
            }
            
            _objects.eyeManager.setPriorityViewPoint(Vector2.Zero);
        }

        virtual protected void ccRunModeTouchesBegan(Vector2 p)
        {            
            // Run-mode touches are dropped during the start delay, the same delay that applies to
            // the gamepad.
            double secondsAfterStart = (DateTime.Now - _startTime).TotalSeconds;
            if (_delayInputOnStartOil > 0.0f && secondsAfterStart < _delayInputOnStartOil)
                return;
                
            _touches.startTouchPos = p;
            _touches.startTouch = sbTouchType.SB_SCENE_TOUCH;
            
            bool menuTouch = _menu.TouchesBegan(p);
            
            if (menuTouch)
            {
                _touches.startTouch = sbTouchType.SB_MENU_ITEM_TOUCH;
                
                // Touching an inventory icon other than MENU stops the run and replays the touch.
                // Because stopScene switched back to edit mode, the replay re-latches _touchMode
                // and is handled as an edit touch.
                if (_menu.selectedItem != null && _menu.selectedItem.itemID != MENU)        
                {
                    stopScene();
                    ccTouchesBegan(p);
                }
            }
            else
            {
                if (_objects.touchesBegan(p))
                {
                    // Non-game levels allow dragging objects during a run. In game levels a touch
                    // on an object stops the run.
                    if (!_gameLevel)
                    {
                        _touches.startTouch = sbTouchType.SB_SCENE_OBJECT_TOUCH;
                    }
                    else
                    {
                        stopScene();
                        
                        // After stopping, a tube touch is treated as a plain scene touch. Any
                        // other object's touch is replayed as an edit-mode touch so the object can
                        // be dragged right away.
                        SBTube tube = _objects.startTouchObject as SBTube;
                        if ( tube != null )
                        {
                            _objects.unselectAll();
                            _touches.startTouch = sbTouchType.SB_SCENE_TOUCH;
                        }
                        else
                        {
                            _objects.unselectAll();
                            ccTouchesBegan(p);
                        }
                    }
                }
            }
        }
        
        virtual protected void ccRunModeTouchesMoved(Vector2 p)
        {
            double secondsAfterStart = (DateTime.Now - _startTime).TotalSeconds;
            if (_delayInputOnStartOil > 0.0f && secondsAfterStart < _delayInputOnStartOil)
                return;
                
            if (!_gameLevel)
            {
                ccEditModeTouchesMoved(p);
            }
        }
        
        virtual protected void ccRunModeTouchesEnded(Vector2 p)
        {
            double secondsAfterStart = (DateTime.Now - _startTime).TotalSeconds;
            if (_delayInputOnStartOil > 0.0f && secondsAfterStart < _delayInputOnStartOil)
                return;
                
            if (_touches.startTouch == sbTouchType.SB_MENU_ITEM_TOUCH && _menu.TouchesEnded(p) && _menu.selectedItem != null && _menu.selectedItem.itemID == MENU)
                showMainMenu();
            // In game levels, lifting a finger after a plain scene touch stops the run.
            if (_touches.startTouch == sbTouchType.SB_SCENE_TOUCH && _gameLevel)
                stopScene();
            if (_touches.startTouch == sbTouchType.SB_SCENE_OBJECT_TOUCH && !_gameLevel)
                _objects.touchesEnded(p);
        }
        
        private void ccMenuModeTouchesBegan (Vector2 p)
        {
            _mainMenu.TouchesBegan(p);
        }
                
        private void ccMenuModeTouchesMoved(Vector2 p)
        {
            _mainMenu.TouchesMoved(p);
        }
        
        private void ccMenuModeTouchesEnded(Vector2 p)
        {
            // A main-menu touch acts only when it ends on a selected item.
            if (_mainMenu.TouchesEnded(p) && _mainMenu.selectedItem != null)
            {
                onMainMenuItemClicked((sbSceneMainMenuItem)_mainMenu.selectedItem.itemID);
            }
        }
        
        private void onMainMenuItemClicked(sbSceneMainMenuItem item)
        {
            SBUserProgressData userProgress;
            
            switch (item)
            {
                case sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_RESUME:
                    onResumeMenuClicked();
                break;
                // Exit and Restart first close the screen with the bar animation. The scene change
                // runs from _onExitSelector when the animation ends.
                case sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_EXIT:
                    closeScreen(true);
                    _onExitSelector = goToMenu;
                break;
                case sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_RESTART:
                    closeScreen(true);
                    _onExitSelector = restart; 
                break;
                case sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_SOUND_ON_OFF:
                {
                    userProgress = SBUserProgressData.instance();
           
                    // The item toggles the stored setting. The label then names the opposite
                    // choice, so with sound now off it shows the Sound On text. The tap sound is
                    // played after unmuting because this item has its own tap sound turned off.
                    bool newVal = !userProgress.SoundOff;
                    userProgress.SoundOff = newVal;
                    userProgress.Save();
                    SBSounds.setSoundOff(newVal);
                    
                    // Index 4 is the sound item's label and 3 is the music item's, matching the
                    // slots set in createMainMenu.
                    _menuLabels[4].Value = newVal ? AppResources.RES.Menu_SoundOn : AppResources.RES.Menu_SoundOff;

                    hideMainMenu();
                    hideBlackLines();
                    
                    _objects.onSoundOff(newVal);
                    if (!newVal) SBSounds.play(sbSoundTypes.SOUND_TAP);
                }
                break;
                case sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_MUSIC_ON_OFF:
                {
                    userProgress = SBUserProgressData.instance();
           
                    bool newVal = !userProgress.MusicOff;
                    userProgress.MusicOff = newVal;
                    userProgress.Save();
                    SBSounds.setMusicOff(newVal);
                    
                    _menuLabels[3].Value = newVal ? AppResources.RES.Menu_MusicOn : AppResources.RES.Menu_MusicOff;

                    hideMainMenu();
                    hideBlackLines();
                }
                break;
            }   
        }
        
        private void onResumeMenuClicked()
        {
            hideMainMenu();
            hideBlackLines();
        }
        
        public virtual void onEnter()
        {
            _objects.onEnter();
            
            // Reaching these specific level files posts their unlock achievements.
            switch (_levelName)
            {
                case "43.svg":
                    SBAchievements.postAchievement("FAN_UNLOCK");
                break;
                case "4.svg":
                    SBAchievements.postAchievement("MAGNET_UNLOCK");
                break;
                case "69.svg":
                    SBAchievements.postAchievement("GRAVITY_UNLOCK");
                break;
            }
        }
        
        public virtual void onExit()
        {
            _objects.onExit();

            // Saves the per-level achievement counters and releases the object atlases built for
            // this level.
            SBAchievements.saveAchievementsData();
            SBShared.Shared().clearObjectAtlases();
        }

        public void goToMenu()
        {
            Director.Instance.ReplaceScene(new SBLevelSelectionScene(_chapterIndex, _levelName, false));
        }

        private void createMainMenu(SBUserProgressData userProgress)
        {
            _mainMenu = new FXMenu();
            
            // The literal slot in _menuSprites must equal the item's enum value, because
            // createMainMenuItem stores labels by that value and selectNextMainMenuItem indexes
            // both arrays with the same number.
            _menuSprites[0] = createMainMenuItem(_mainMenu, sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_RESUME, null, AppResources.RES.Menu_Resume, new Vector2(240.0f, 205.0f), "res/fonts/earth_white_35.fnt");
            _menuSprites[1] = createMainMenuItem(_mainMenu, sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_RESTART, null, AppResources.RES.Menu_Restart, new Vector2(240.0f, 158.0f), "res/fonts/earth_white_35.fnt");
            _menuSprites[2] = createMainMenuItem(_mainMenu, sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_EXIT, null, AppResources.RES.Menu_Menu, new Vector2(240.0f, 111.0f), "res/fonts/earth_white_35.fnt");
            bool soundOff = userProgress.SoundOff;
            bool musicOff = userProgress.MusicOff;
            // Sound and music are smaller bottom-row buttons at 0.8 scale with their own padding.
            // Their label text is the opposite of the current state.
            _menuSprites[4] = createMainMenuItem(_mainMenu, sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_SOUND_ON_OFF, null, soundOff ? AppResources.RES.Menu_SoundOn : AppResources.RES.Menu_SoundOff, new Vector2(185.0f, 30.0f), "res/fonts/earth_white_35.fnt", 0.8f, -5, 10);
            _mainMenu.GetItem(4).tapSound = false;
            _menuSprites[3] = createMainMenuItem(_mainMenu, sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_MUSIC_ON_OFF, null, musicOff ? AppResources.RES.Menu_MusicOn : AppResources.RES.Menu_MusicOff, new Vector2(70.0f, 30.0f), "res/fonts/earth_white_35.fnt", 0.8f, -5, 10);
            _menuSprites[3].Color = Colors.Grey20;
            _menuSprites[4].Color = Colors.Grey20;
            
            // All main-menu items start hidden until showMainMenu.
            for (int i = 0; i < _menuSprites.Length; ++i)
            {
                _menuSprites[i].visible = false;
                _menuLabels[i].visible = false;
            }
            
            // Saved best score, right-anchored at the bottom right of the pause menu.
            _current_highscore = CCBMFontLabel.create(String.Format("{1}: {0}", _maxScore, AppResources.RES.Menu_Hightscore), "res/fonts/earth_white_35.fnt");
            AddChild(_current_highscore);
            _current_highscore.anchorPoint = new Vector2(1.0f, 0.5f);
            _current_highscore.position = new Vector2(470.0f, 32.0f);
            _current_highscore.visible = false;
            _current_highscore.ScaleXY = SETTINGS.spriteScale;
        }
        
        private CCSprite createMainMenuItem(FXMenu menu, sbSceneMainMenuItem itemID, String spriteName, String text, Vector2 pos, String font)
        {
            // Defaults are full scale with 10 by 6 units of touch padding.
            return createMainMenuItem(menu, itemID, spriteName, text, pos, font, 1.0f, 10, 6);
        }

        private CCSprite createMainMenuItem(FXMenu menu, sbSceneMainMenuItem itemID, String spriteName, String text, Vector2 pos, String font, float scaleV, int paddingX, int paddingY)
        {
            CCSprite sprite;
            CCBMFontLabel label = null;
            
            // A named sprite gets no text label and its label slot is set to null. Otherwise the
            // generic menu_item background carries a text label one layer above it.
            if (spriteName != null)
            {
                sprite = FXSpriteHelper.spriteFromName(spriteName, SBShared.Shared().atlas, SETTINGS.LEVEL_MENU_ITEMS_Z);
                _menuLabels[(int)itemID] = null;
            }
            else
            {
                sprite = FXSpriteHelper.spriteFromName("menu_item", SBShared.Shared().atlas, SETTINGS.LEVEL_MENU_ITEMS_Z);
                label = CCBMFontLabel.create(text, font, SETTINGS.LEVEL_MENU_ITEMS_Z+1);
                AddChild(label);
                _menuLabels[(int)itemID] = label;
            }

            sprite.Color = Colors.Black;
            sprite.scale = scaleV * SETTINGS.spriteScale;
            if (label != null)
            {
                label.position = sprite.position = pos;
                // The label sits 2 units above the sprite center, the same adjustment used for the
                // result buttons.
                label.position = new Vector2(label.position.X, label.position.Y+2);
                label.ScaleXY = scaleV * SETTINGS.spriteScale;
            }
            
            menu.AddItemWithSprite((int)itemID, sprite, paddingX, paddingY);
            return sprite;
        }
    
        private void showMainMenu()
        {
            // Pauses the simulation and remembers the mode so hideMainMenu can go back to editing
            // or running.
            pauseScene();
            _lastMode = _mode;
            _mode = sbSceneMode.SB_SCENE_MENU_MODE;
            _levelNameLabel.visible = true;
            showBlackLines();
            
            for (int i = 0; i < (int)sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_NUM; ++i)
            {
                _menuSprites[i].visible = true;
                _menuLabels[i].visible = true;
            }
            
            // The high-score line appears only once a score above 0 exists.
            if (_maxScore > 0)
            {
                _current_highscore.Value = String.Format("{1}: {0}", _maxScore, AppResources.RES.Menu_Hightscore);
                _current_highscore.visible = true;            
            }
            // Restores the scale of the item highlighted last time before the index is reset to
            // -1. No item is highlighted when the menu opens.
            unselectCurrentMainMenuItem();
            _currentSelectedMenuItem = -1;
            unselectCurrentMainMenuItem();
        }

        private void mainMenuStep(float dt)
        {
        }

        private void hideMainMenu()
        {
            resumeScene();
            _levelNameLabel.visible = false;
            // Restores the mode from before the menu. closeScreen depends on this running before
            // it forces menu mode.
            _mode = _lastMode;
            
            for (int i = 0; i < (int)sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_NUM; ++i)
            {
                _menuSprites[i].visible = false;
                _menuLabels[i].visible = false;
            }
            _current_highscore.visible = false;
        }

        public void nextLevel()
        {
            // A null next name means this was the chapter's last level.
            String nextLevelName = SBChapter.chapterByIndex(_chapterIndex).GetNextLevelName(_levelName);
            if (nextLevelName != null)
            {
                // In the trial, continuing past chapter index 0, level index 8 does nothing and
                // the scene stays.
                if (SBShared.IsTrial && _chapterIndex == 0 && _levelIndex == 8)
                {
                    return;
                }
                
                Director.Instance.ReplaceScene(new SBLoadingLevelScene(nextLevelName));
            }
            else
            {
                // After the last chapter the end-game cut scene loads. Otherwise the next
                // chapter's scene opens.
                if (_chapterIndex == SBChapter.ChaptersCount - 1)
                {
                    Director.Instance.ReplaceScene(SBLoadingCutScene.loadEndGameScene(true));
                }
                else
                {
                    Director.Instance.ReplaceScene(new SBChaptersScene(_chapterIndex + 1, true, _justCompletedChapter));
                }
            }
        }

        virtual public void retry()
        {
            // Virtual reset to a clean edit state. The two flags are cleared so the next
            // completion saves again and its result-screen input is gated again.
            stopScene();
            
            _userDataUpdatedAfterLevelComplete = false;
            _userDataUpdateCallAfterLevelComplete = false;
            
            _completed = false;
            _flickerEffect.active = false;
            enableAll();
            updateHintsButton(false);
            
            _levelNameLabel.visible = false;
            hideCompleteLevelSceneElements();
            hideBlackLines();
        }

        private void hideCompleteLevelSceneElements()
        {
            _timeVal.visible=_timeTitle.visible=false;
            _solutionTime.visible=false;
            _scoreVal.visible=_scoreTitle.visible=false;
            _score.visible=false;
            _unusedElementsVal.visible=_unusedElementsTitle.visible=false;
            _unusedElements.visible=false;
            _retry.visible = _continue.visible = false;
            _retryLabel.visible = _continueLabel.visible = false;
            _highscore.visible = _bestTime.visible = false;
            _bestTime.visible = _highscore.visible = false;
            _plus2.visible = _plus3.visible = false;
            for (int i = 0; i < MAX_STARS_COUNT; ++i)
                _stars[i].visible = false;
        }
    
        public void restart()
        {
            // Rebuilds the whole level through the loading scene, unlike retry, which keeps this
            // instance.
            Director.Instance.ReplaceScene(new SBLoadingLevelScene(_levelName));
        }
        
        private void showBlackLines()
        {
            // Bars start at base scale and grow from height 0 to 80, which visit turns into 0× to
            // 4× spriteScale.
            _topBlack.scaleY = SETTINGS.spriteScale;
            _bottomBlack.scaleY = SETTINGS.spriteScale;
            _blackLineMovement.init(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 80.0f), BLACK_LINES_MOVEMENT_K);
        }
        
        private void hideBlackLines()
        {
            _blackLineMovement.init(new Vector2(0.0f, 80.0f), new Vector2(0.0f, 0.0f), BLACK_LINES_MOVEMENT_K);
        }
        
        private void hideBlackLinesOnStartLevel()
        {
            // At level start the bars begin at height 200 (10× scale) and shrink at the slower
            // rate 0.1. Setting their scale here covers the very first frame.
            Vector2 m = new Vector2(0.0f, 200.0f);
            _blackLineMovement.init(m, new Vector2(0.0f, 0.0f), 0.1f);
            _topBlack.scaleY = m.Y/20 * SETTINGS.spriteScale;
            _bottomBlack.scaleY = m.Y/20 * SETTINGS.spriteScale;
        }
        
        private void closeScreen(bool fromBlackLines)
        {
            // hideMainMenu resumes the scene and pauseScene stops it again. Forcing menu mode then
            // sends input to the menu handlers while the bars close.
            hideMainMenu ();
            pauseScene();
            _mode = sbSceneMode.SB_SCENE_MENU_MODE;
            
            hideCompleteLevelSceneElements();
            
            // The bars grow from 80 to 180 (9× scale) at rate 0.4. When they finish, visit runs
            // the callback the caller stores right after this method.
            _blackLineMovement.init(new Vector2(0.0f, 80.0f), new Vector2(0.0f, 180.0f), 0.4f);
        }
    
        private void userWantsHint()
        {
            // While a cooldown is running, a hint tap does nothing.
            if (_hints.totalAvailable() > 0 && _nextHintTime > 0.0f)
            {

            }
            else
            {
                _hints.showNextHint();
                updateHintsButton(true);
            }
        }
        
        private void updateHintsButton(bool requestedByUser)
        {
            if (_hints.totalAvailable() > 0)
            {
                int hintsLeft = _hints.availableNow();
                int usedHintsInSession = _hints.usedHintsCount;
                
                // The cooldown starts only on a user request, with hints left, at least one used
                // and hints not unlimited. For example, a 120 s limit shows "2:00" and counts down
                // in visit.
                if (requestedByUser && hintsLeft > 0 && usedHintsInSession > 0 && !_unlimitedHints)
                {
                    _nextHintTime = _hintsLimitKInSecs;
                }

                if (hintsLeft > 0)
                {
                    _hintsCount.Value = hintsLeft.ToString();
                }
                else
                {
                    // With no hints left, the button is disabled, dimmed to 50 and its count
                    // hidden.
                    _menu.GetItem(HINT).enabled = false;
                    _menu.GetItem(HINT).sprite.opacity = 50.0f;
                    _hintsCount.visible = false;
                }
            }
        }
        
        /// <summary>
        /// Lock used for guided steps: only the hint button works, starting the run is blocked, and
        /// the emitter and object removal are turned off.
        /// </summary>
        public void disableAllExceptHintButton()
        {
            _menu.DisableAllItems();
            _menu.GetItem(HINT).enabled = true;
            _menu.GetItem(HINT).sprite.opacity = 255.0f;
            
            _disableActionStart = true;
            _objects.enableEmitterAndObjectsRemoving = false;
        }

        /// <summary>
        /// The opposite lock: inventory items stay usable while the hint and menu buttons are
        /// disabled and dimmed, and starting and removing are still blocked.
        /// </summary>
        public void disableAllExceptElements()
        {
            _disableActionStart = true;
            _objects.enableEmitterAndObjectsRemoving = false;

            _menu.EnableAllItems();
            
            _menu.GetItem(HINT).enabled = false;
            _menu.GetItem(MENU).enabled = false;
            
            _menu.GetItem(HINT).sprite.opacity = 50.0f;
            _menu.GetItem(MENU).sprite.opacity = 50.0f;
        }

        public void enableAll()
        {
            _disableActionStart = false;
            _objects.enableEmitterAndObjectsRemoving = true;

            _menu.EnableAllItems();
            // The count-based state is applied again after enabling everything, so empty inventory
            // types stay dimmed and disabled.
            updateElementsMenuItems();
        }
        
        private void updateElementsMenuItems()
        {
            for (int i=0; i < (int)sbSceneObjectType.SB_SCENE_OBJECTS_NUM; ++i)
            {
                FXMenuItem item = _menu.GetItem(i);
                // Types with no inventory icon have no menu item and are skipped. MENU and HINT
                // fall outside this index range.
                if (item == null)
                    continue;
                
                int count = _objects.objectsCount[i];
                var sprite = item.sprite;
                var label = _labels[i];
                if (count > 0)
                {
                    sprite.opacity = 255.0f;
                    label.visible = true;
                    _menu.GetItem(i).enabled = true;
                }
                else
                {
                    sprite.opacity = 30.0f;
                    label.visible = false;
                    _menu.GetItem(i).enabled = false;
                }
            }
        }

        public void enableAllExceptMenuButton()
        {
            enableAll();
            _menu.GetItem(MENU).enabled = false;
            _menu.GetItem(MENU).sprite.opacity = 50.0f;
        }
        
        public void setInputDelay(float delay)
        {
            _delayInputOnStartOil = delay;
        }

        public void changeGravity(Vector2 n)
        {
            // A near-zero vector restores the level's default vertical gravity. Any other vector
            // is scaled by the gravity value, so a unit direction gives full strength and a length
            // of 2 doubles it.
            if (n.Length() < 0.0001)
                _gravity = new Vector2(0.0f, SBShared.Shared().antigravityMode ? _world_settings.gravity_value : -_world_settings.gravity_value);
            else
                _gravity = Vector2.Multiply(n, _world_settings.gravity_value);
            // Only the Chipmunk space is set here. The fluid takes the new _gravity on its next
            // step in visit.
            _chipmunk.space.gravity = _gravity;
        }
        
        public void invertGravity()
        {
            _gravity = Vector2.Negate(_gravity);
            _chipmunk.space.gravity = _gravity;
        }
        
        public void resolveCollisionsWithParticles(Fluid fluid, FGParticle[] particles, int particlesCount, float f, float dt) 
        {
            // The particle arrays passed in are not used. Chipmunk resolves collisions against the
            // whole fluid using the level data.
            _chipmunk.resolveCollisionsWithFluid(fluid, dt, _levelData);
        }
        
        public virtual void saveUserStateForActivation()
        {
            SBUserProgressData userProgress = SBUserProgressData.instance();
            SBUserStateBeforeExit state = new SBUserStateBeforeExit();
            // Tutorial levels save an empty state carrying only the name and hint count, so no
            // object layout is restored for them.
            if (!_tutorialLevel)
                state = _objects.getState();
            state.levelName = _levelName;
            state.usedHints = _hints.usedHintsCount;
            userProgress.UserStateBeforeExit = state;
            userProgress.Save();
        }
        
        /// <summary>
        /// Always reports the back press as handled. On the result screen it retries right away,
        /// even before progress is saved.
        /// </summary>
        public virtual bool OnBackButtonPressed()
        {
            switch (_mode)
            {
                case sbSceneMode.SB_SCENE_MENU_MODE:
                    hideMainMenu();
                    hideBlackLines();
                    break;
                    
                case sbSceneMode.SB_SCENE_COMPLETE_MODE:
                    _hints.onLevelRetry();
                    retry();
                    break;
                    
                default:
                    showMainMenu();
                    break;
            }
            
            return true;
        }
        
        private void selectNextMainMenuItem(int di)
        {
            // Wraps past the end to 0 and below 0 to 4. From -1, moving up gives -2 and then 4,
            // and moving down gives 0.
            int ni = _currentSelectedMenuItem + di;
            if (ni >= (int)sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_NUM)
                ni = 0;
            if (ni < 0)
                ni = 4;
            if (ni != _currentSelectedMenuItem)
            {
                unselectCurrentMainMenuItem();
                _currentSelectedMenuItem = ni;
                // Records the current scale before enlarging by 1.05, so
                // unselectCurrentMainMenuItem can undo it.
                _currentSelectedMenuItemInitialScale = _menuSprites[ni].scale;
                _menuSprites[ni].scale *= 1.05f; 
                
                if (_menuLabels[ni] != null)
                    _menuLabels[ni].ScaleXY *= 1.05f;
            }
        }
        
        private void unselectCurrentMainMenuItem()
        {
            if (_currentSelectedMenuItem > -1 && _currentSelectedMenuItem < (int)sbSceneMainMenuItem.SB_SCENE_MAIN_MENU_NUM)
            {
                // If no scale was ever recorded, the default sprite scale is used instead.
                if (_currentSelectedMenuItemInitialScale == 0.0f)
                    _currentSelectedMenuItemInitialScale = SETTINGS.spriteScale;
                _menuSprites[_currentSelectedMenuItem].scale = _currentSelectedMenuItemInitialScale; 
                
                if (_menuLabels[_currentSelectedMenuItem] != null)
                    _menuLabels[_currentSelectedMenuItem].ScaleXY = _currentSelectedMenuItemInitialScale;
            }
        }
        
        private void selectNextInventoryIcon()
        {
            int ni = -1;
            
            // Searches forward from the next list index, then wraps to the start. Only icons above
            // opacity 100 qualify, which skips empty icons (30) and dimmed running icons (50).
            int start = _currentSelectedInventoryItemIndex + 1;
            if (start >= _inventoryItems.Count)
                start = 0;
            
            for (int i = start; i < _inventoryItems.Count; ++i)
            {
                if (_sprites[_inventoryItems[i]].opacity > 100)
                {
                    ni = i;
                    break;
                }
            }
            
            // Worked case: list [2, 5, 7] with index 2 highlighted. The search starts at 3, past
            // the end, so it wraps to 0 and picks type 2 if its icon is at full opacity.
            if (ni == -1)
            {
                for (int i = 0; i < start; ++i)
                {
                    if (_sprites[_inventoryItems[i]].opacity > 100)
                    {
                        ni = i;
                        break;
                    }
                }
            }
            
            if (ni == -1)
            {
                _currentSelectedInventoryItemIndex = -1;
                return;
            }
            
            // The previous highlight goes back to normal scale and white. The new one is enlarged
            // by 1.05 and tinted red.
            if (_currentSelectedInventoryItemIndex > -1)
            {
                _sprites[_inventoryItems[_currentSelectedInventoryItemIndex]].scale = SETTINGS.spriteScale;
                _sprites[_inventoryItems[_currentSelectedInventoryItemIndex]].Color.R = 1.0f;
                _sprites[_inventoryItems[_currentSelectedInventoryItemIndex]].Color.G = 1.0f;
                _sprites[_inventoryItems[_currentSelectedInventoryItemIndex]].Color.B = 1.0f;
            }
            
            _sprites[_inventoryItems[ni]].scale = SETTINGS.spriteScale*1.05f;
            _sprites[_inventoryItems[ni]].Color.R = 1.0f;
            _sprites[_inventoryItems[ni]].Color.G = 0.0f;
            _sprites[_inventoryItems[ni]].Color.B = 0.0f;
            
            _currentSelectedInventoryItemIndex = ni;
        }
        
        private void unselectCurrentInventoryIcon()
        {
            // Clears the highlight tint and scale, and the index becomes -1 even if nothing was
            // highlighted.
            if (_currentSelectedInventoryItemIndex > -1)
            {
                _sprites[_inventoryItems[_currentSelectedInventoryItemIndex]].scale = SETTINGS.spriteScale;
                _sprites[_inventoryItems[_currentSelectedInventoryItemIndex]].Color.R = 1.0f;
                _sprites[_inventoryItems[_currentSelectedInventoryItemIndex]].Color.G = 1.0f;
                _sprites[_inventoryItems[_currentSelectedInventoryItemIndex]].Color.B = 1.0f;
            }
            
            _currentSelectedInventoryItemIndex = -1;
        }
    }
}
