/*
 * Shows one chapter's levels as a horizontally scrolling strip of icons and lets the player pick a
 * level by touch or gamepad, or switch between normal and antigravity mode. The constructor builds
 * everything once: CreateAllLevelsUI walks the chapter's levels in order, deciding locks and
 * summing stars, and CreateLevelUI places each icon, its connector, star badge and hit rectangle
 * on _levelsLayer. Visit drives Step each frame, which scrolls the layer (inertia or easing toward
 * _goalPos) and advances the flip and title effects. Touch handlers tell a tap from a drag by
 * accumulated horizontal movement, and the mode switch rewrites the star badges and total from the
 * per-mode star arrays filled at construction.
 */
using System;
using System.Globalization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace lanritor
{
	public class SBLevelSelectionScene: CCScene
	{
		/// <summary>
		/// Item IDs for the menus; level items use their zero-based level index as ID, so these
		/// values sit well above any level count.
		/// </summary>
		const int BACK_BUTTON = 20000;
		const int ANTIGRAVITYMODE_BUTTON = 20005;
		const int BUY_AG_MODE = 21001;
		const int BUY_AG_MODE_NO = 21002;
		const int BUY_FULL_GAME = 20001;
		
		FXMenu _levelsMenu;
		FXMenu _screenMenu;
		FXMenu _agMenu;
		
		bool _playBgMusic;
		bool _applySpeed;

		
		bool _currentLevelFound;
		bool _antigravityModeEnabled;
		
		int _chapterIndex;
		int _totalStars;
		int _antigravityTotalStars;
		int _possibleStars;
		
		/// <summary>
		/// Per-level stars for each mode, filled once in CreateAllLevelsUI so a mode switch can
		/// repaint badges without reading progress data again.
		/// </summary>
		int[] _antigravityLevelsStars = new int[SBChapter.LevelsInChapter];
		int[] _levelsStars = new int[SBChapter.LevelsInChapter];	
		
		SBChapter _chapter;
		
		CCLayer _screenLayer;
		
		CCLayer _levelsLayer;
		
		/// <summary>
		/// Drag state: _lastTouch is the previous touch point and _speed the per-frame horizontal
		/// scroll delta that is reused for inertia.
		/// </summary>
		Vector2 _lastTouch;
		Vector2 _speed;
		/// <summary>
		/// Scroll target for the levels layer; a length above 10000 is used in Step as a marker
		/// meaning "coast on inertia" instead of "ease to this point".
		/// </summary>
		Vector2 _goalPos;
			
		CCSpriteAtlas _screenSheet;
		CCSpriteAtlas _levelsSheet;

		/// <summary>
		/// Level strip layout: the icon for level n sits at x = _startX + n * _offset in layer
		/// space, and the layer's x may range from -_maxX to _minX.
		/// </summary>
		float _startX;
		float _offset;
		float _minX;
		float _maxX;
		
		/// <summary>
		/// Total horizontal finger travel in the current touch; at or below _selectTouchMovementLen
		/// (20) the touch counts as a tap, above it as a drag.
		/// </summary>
		float _touchMovementLength;
		float _selectTouchMovementLen = 20;
		
		FXFlickerEffect _antigravityRotateEffect;
		FXFlickerEffect _labelsRotateEffect;
		
		CCBMFontLabel _starsLabel;
		
		CCSprite _antigravity;
		
		CCSprite _modeLabelBorder;
		CCBMFontLabel _modeLabel;
		
		FXLinearMoveEffect _modeLabelMovement;
		
		CCBMFontLabel _unlockLabel;
		CCSprite _unlockArrow;
		CCSprite _star;
		
		int _currentLevelIndex = 0;
		
		/// <summary>
		/// The three menus are released before the base scene cleans up its children.
		/// </summary>
		public override void Cleanup()
		{
			_levelsMenu.Cleanup();
			_screenMenu.Cleanup();
			_agMenu.Cleanup();
			
			base.Cleanup();
		}
		
        public SBLevelSelectionScene (int chapterIndex, string currentLevel, bool playBgMusic)
        {
			// The screen layer (z -2) holds fixed UI and the levels layer (z -1) holds the
			// scrolling strip, so moving _levelsLayer.position scrolls only the levels.
			_screenLayer = new CCLayer();
			_levelsLayer = new CCLayer();
			AddChild(_screenLayer, -2);
			AddChild(_levelsLayer, -1);
			
			_playBgMusic = playBgMusic;
			
			_chapterIndex = chapterIndex;
			_chapter = SBChapter.chapterByIndex(_chapterIndex);
			
			
			CCSprite bg = CCSprite.SpriteWithFile("res/backgrounds/chapter.png");
			_screenLayer.AddChild(bg);
			bg.position = new Vector2(240,160);
			
			bg.scale = SETTINGS.spriteScale;
			bg.scaleX *= 1.01f;
			
			// Both atlases load the same chapter sheet; level sprites come from _levelsSheet and
			// fixed UI from _screenSheet, one per layer. The file number is one-based, so chapter
			// index 0 reads chapter1.png.
			_screenSheet = CCSpriteAtlas.create(String.Format("res/ui/chapter{0}.png", _chapterIndex + 1));
			_levelsSheet = CCSpriteAtlas.create(String.Format("res/ui/chapter{0}.png", _chapterIndex + 1));
			
			_screenLayer.AddChild(_screenSheet);
			_levelsLayer.AddChild(_levelsSheet);
			
			_speed = Vector2.Zero;
			
			_levelsMenu = new FXMenu();
			_screenMenu = new FXMenu();
			_agMenu = new FXMenu();
			_agMenu.disabled = true;
			
			_antigravityRotateEffect = new FXFlickerEffect();
			_labelsRotateEffect = new FXFlickerEffect();
			_modeLabelMovement = new FXLinearMoveEffect();
			
			_goalPos = Vector2.Zero;
			
			_startX = 90;
			_offset = 190 ;
			_minX = 0;
			// The right scroll bound is the last icon's x with the part past a whole 480-wide
			// screen removed, plus 20. For 10 levels: 9 * 190 = 1710, 1710 % 480 = 270, so _maxX =
			// 90 + 1710 - 270 + 20 = 1550.
			_maxX = _startX + (_chapter.levels.Count-1) * _offset - (int)((_chapter.levels.Count-1) *_offset)% 480 + 20;
			
			// When a level name is passed in, the "first unplayed level" fallback in CreateLevelUI
			// is skipped, even if that name is not in the chapter.
			_currentLevelFound = currentLevel != null;
			
			// Must run before the stars label is built, since it fills _totalStars and
			// _antigravityTotalStars.
			CreateAllLevelsUI(currentLevel);
				
			int starsToShow = SBShared.Shared().antigravityMode ? _antigravityTotalStars:_totalStars;
			
			// Each level can give at most three stars, so 10 levels show a denominator of 30.
			_possibleStars = _chapter.levels.Count * 3;
			_starsLabel = CCBMFontLabel.create(String.Format("{0}/{1}",starsToShow,_possibleStars),"res/fonts/earth_white_35.fnt");
			_screenLayer.AddChild(_starsLabel);
			_starsLabel.anchorPoint = new Vector2(1,0.5f);
			_starsLabel.position = new Vector2(480 - 5,304);
			_starsLabel.ScaleXY = SETTINGS.spriteScale;
			
			_star = FXSpriteHelper.spriteFromName("star_total",_screenSheet);
			// The label is right-anchored at x 475, so the star goes left of its scaled width plus
			// 0.6 of the star's scaled width.
			_star.position = (_starsLabel.position - new Vector2(_starsLabel.width*_starsLabel.ScaleXY+_star.width*_star.scale*0.6f,0));
			
			
			CCSprite backButton = addBackButton(_screenLayer, 0);
			
			_screenMenu.AddItemWithSprite(BACK_BUTTON,backButton,10);

			InitAgUI();
			
			FXSpriteHelper.addScreenBordersFromResFiles(this,int.MaxValue);
		}
		
		void CreateAllLevelsUI(string currentLevel)
		{
			SBUserProgressData progressData = SBUserProgressData.instance();			
			
			// Antigravity mode is usable once total stars reach the unlock threshold or when the
			// settings flag forces it.
			_antigravityModeEnabled = progressData.TotalStars >= SETTINGS.AG_MODE_UNLOCK_STARS || SETTINGS.UNLOCK_AG_MODE;
			
			ImageRect icoRect = SBShared.Map.rectForNamedSprite("level_icons_1");
			
			// Tilt and connector style cycle every four levels; Step repeats the same tilt table
			// when the flip effect runs, so the two must match.
			float [] rotations = new float[]{-5,5,-3,3};
			string [] connectors = new string[]{"connector","connector_neg","connector","connector_neg"};
			ImageRect levelItemRect = new ImageRect(0,0,icoRect.Width,icoRect.Height);
			
			_totalStars = 0;
			_antigravityTotalStars = 0;
			
			int i = 0;
			// Starts true so the first level is never locked.
			bool previousLevelCompleted = true;
			foreach(string level in _chapter.levels)
			{
				_antigravityLevelsStars[i] = 0;
				_levelsStars[i] = 0;
			
				// A level counts as completed in either mode, and only the previous level's
				// completion unlocks the next one.
				bool completed = progressData.CompletedLevel(level) || progressData.CompletedAntigravityLevel(level);
				
				bool locked = !previousLevelCompleted;
				
				if (SETTINGS.UNLOCK_ALL_LEVELS)
				locked = false;
					
				// The last level gets no connector, since nothing follows it.
				string connectorName = (i< _chapter.levels.Count-1)? connectors[i%4]:null;
				
				bool isCurrentLevel = String.Equals(currentLevel,level);
				
				SBLevelStatistic stat = progressData.LevelStatistic(level);
				// Levels with no statistic keep zero stars in both arrays and add nothing to the
				// totals.
				if (stat!=null)
				{
					_levelsStars[i] = stat.Stars;
					_totalStars += stat.Stars;
					
					_antigravityLevelsStars[i] = stat.StarsAntigravity;
					_antigravityTotalStars += stat.StarsAntigravity;
				}
				
				CreateLevelUI(level,i,locked,rotations[i%4],connectorName,levelItemRect,stat,isCurrentLevel);
				
				previousLevelCompleted = completed;
				
				i++;
			}
		}
		
		Vector2 [] _levelPositions = new Vector2[SBChapter.LevelsInChapter];
		
		CCSprite [] _levelIcons = new CCSprite[SBChapter.LevelsInChapter];
		CCSprite [] _levelIconsBorders = new CCSprite[SBChapter.LevelsInChapter];
		CCSprite [] _levelStarsIcons = new CCSprite[SBChapter.LevelsInChapter];
		
		void CreateLevelUI(string levelName, int levelNumber, bool locked, float rotation, string connectorName, ImageRect rect, SBLevelStatistic stat, bool isCurrentLevel)
		{
			// Icon sprite names come from the level file name, e.g. "3.svg" parses to 3 and
			// selects index 2.
			int ind = int.Parse(levelName.Replace(".svg",""), CultureInfo.InvariantCulture)-1;
			
			bool acAvailable = false; 
			
			
				
				// In trial builds, levels from the tenth onward in the first chapter are drawn
				// with the locked artwork and get no menu item.
				if (SBShared.IsTrial) {
				if (_chapterIndex == 0 && levelNumber >= 9) {
					acAvailable = true;
				}
			}
			
			string icoName = String.Format(locked? "level_icons_locked_{0}":"level_icons_{0}",ind);
			
			// Level 2 sits at x = 90 + 2 * 190 = 470 in layer space, y 170; its connector sits
			// halfway to the next icon at x 565.
			Vector2 pos = new Vector2(_startX+levelNumber*_offset,170);
			
			CCSprite conn = null;
			
			if (connectorName!=null)
			{
				conn = FXSpriteHelper.spriteFromName("connector",_levelsSheet);
				
				conn.position = pos+new Vector2(_offset*0.5f,0);
				// The negative connector is the same sprite turned 180 degrees and lowered 5
				// pixels.
				if (String.Equals(connectorName,"connector_neg"))
				{
					conn.position += new Vector2(0,-5);
					conn.rotation = 180;
				}
			}
			
			
			_levelPositions[levelNumber] = pos;
			
			
			// Locked levels leave these entries null; Step and the mode switch check for null
			// before touching them.
			_levelIcons[levelNumber] = _levelIconsBorders[levelNumber] = _levelStarsIcons[levelNumber] = null;
			
			if (!locked && !acAvailable)
			{
				_levelIcons[levelNumber] = FXSpriteHelper.spriteFromName(icoName,_levelsSheet);
				_levelIconsBorders[levelNumber] = FXSpriteHelper.spriteFromName("border",_levelsSheet);
				
				_levelIcons[levelNumber].position =_levelIconsBorders[levelNumber].position = pos;
				_levelIcons[levelNumber].rotation = _levelIconsBorders[levelNumber].rotation = rotation;
				
				if (isCurrentLevel)
				{
					// Centres the named current level on screen: the layer is shifted so the
					// icon's x lands at 240.
					_levelsLayer.position = new Vector2(-_levelIcons[levelNumber].position.X+240,0);
					_currentLevelIndex = levelNumber;
				}
					
				// The hit rectangle is axis-aligned and centred on the icon, ignoring the icon's
				// tilt; touches are tested in layer space.
				Vector2 tl = _levelIcons[levelNumber].position-
					new Vector2(rect.Width*SETTINGS.spriteScale,rect.Height*SETTINGS.spriteScale)*0.5f;
				
				Vector2 s = new Vector2(rect.Width*SETTINGS.spriteScale,rect.Height*SETTINGS.spriteScale);
				
				_levelsMenu.AddItem (levelNumber,new ImageRect((int)tl.X,(int)tl.Y,(int)s.X,(int)s.Y),null);
				
				float sin = (float)Math.Sin(CCMath.DegreesToRadians(_levelIcons[levelNumber].rotation));
				float cos = (float)Math.Cos(CCMath.DegreesToRadians(_levelIcons[levelNumber].rotation));
				
				int starsToShow = 0;
				
				if (stat!=null)
				{
					starsToShow = SBShared.Shared().antigravityMode ? stat.StarsAntigravity:stat.Stars;
				}
				
				string graphicName = String.Format("chapter_stars_{0}",starsToShow);
				
				CCSprite level_stars = FXSpriteHelper.spriteFromName(graphicName,_levelsSheet);
				
				// The star badge sits below the icon at distance r along the icon's rotated down
				// axis, so it follows the tilt.
				float r = rect.Height*SETTINGS.spriteScale*0.75f+5;
				level_stars.position = _levelIcons[levelNumber].position-
					new Vector2(r*sin,r*cos);

				level_stars.rotation = _levelIcons[levelNumber].rotation;
				
				_levelStarsIcons[levelNumber] = level_stars;


				// With no named current level, the first unlocked level without statistics becomes
				// current and is centred.
				if (stat==null)
				{
					if (!_currentLevelFound)
					{
						_levelsLayer.position = new Vector2(-_levelIcons[levelNumber].position.X+240,0);
						
						_currentLevelFound = true;
						
						_currentLevelIndex = levelNumber;
					}
				}
				
				CCBMFontLabel numberLabel = CCBMFontLabel.create((levelNumber+1).ToString(),"res/fonts/earth_white_56_2.fnt");
				numberLabel.anchorPoint = new Vector2(1,0);
				_levelsLayer.AddChild(numberLabel);
				numberLabel.rotation = rotation;
				// The number label is anchored at its bottom-right and placed at the icon's
				// lower-right corner, then rotated about the icon centre by the icon's tilt.
				Vector2 numPos = pos+new Vector2(rect.Width*SETTINGS.spriteScale*0.5f-3,-rect.Height*SETTINGS.spriteScale*0.5f-3);
				numPos = FXGeometry.fxRotatePoint(numPos,pos,CCMath.DegreesToRadians(-rotation));
				numberLabel.position = numPos;
				numberLabel.ScaleXY = SETTINGS.spriteScale;
				
				if (SBShared.Shared().antigravityMode)
				{
					_levelIcons[levelNumber].rotation = _levelIconsBorders[levelNumber].rotation = _levelIconsBorders[levelNumber].rotation+180;
				}
				
			}
			else
			{
				// Locked or trial-blocked levels get only static border, lock background and lock
				// sign sprites, with no menu item, number label or star badge.
				CCSprite border = FXSpriteHelper.spriteFromName("border",_levelsSheet);
				CCSprite lock_bg = FXSpriteHelper.spriteFromName("locked_bg",_levelsSheet,0,2);
				CCSprite lock_sign = FXSpriteHelper.spriteFromName("locked_sign",_levelsSheet);
				
				border.position = lock_bg.position = lock_sign.position  = pos;
				
				border.rotation = lock_bg.rotation = rotation;

				lock_bg.scale *= 1.1f;
			}
		}
		
		
		protected override void Visit (float dt)
		{
			Step(dt);
			
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
		
		}
		
		void UpdateMenuPosition(Vector2 dpos)
		{
			_levelsLayer.position += dpos;
		}
		
		/// <summary>
		/// Scrolling runs only while _applySpeed is set; it is cleared when a touch begins.
		/// </summary>
		void Step(float dt)
		{
			if (_applySpeed)
			{
				// Inertia: the last drag delta is applied each frame and decays by 0.9 until under
				// 0.3, e.g. 10 falls below 0.3 after about 34 frames.
				if (_goalPos.Length() > 10000)
				{
					UpdateMenuPosition(_speed);
					
					_speed = _speed*0.9f;
					
					_applySpeed = _speed.Length() > 0.3f;
					
					// Overshooting a bound by more than 50 switches to easing back to that bound.
					if (_levelsLayer.position.X > _minX+50)
					{
						_goalPos = new Vector2(_minX,0);
						return;
					}
					else
						if (_levelsLayer.position.X < -_maxX-50)
					{
						_goalPos = new Vector2(-_maxX,0);
						return;
					}
					
				}
				else
				{
					
					// Easing moves 20% of the remaining distance per frame but at least 4 pixels,
					// and snaps exactly onto the goal once within 5.
					if (Vector2.Distance(_goalPos,_levelsLayer.position) > 5)
					{
						_speed = (_goalPos-_levelsLayer.position)*0.2f;
						if (_speed.Length()<4)
						{
							_speed = Vector2.Normalize(_speed)*4;
						}
						UpdateMenuPosition(_speed);
					}
					else
					{
						_levelsLayer.position = _goalPos;
					}
				}
			}
			
			float [] rotations = new float[]{-5,5,-3,3};
			
			// While the mode flip runs, each existing icon and border turns by the effect's angle
			// plus its own base tilt.
			if (_antigravityRotateEffect.active)
			{
				float rot = _antigravityRotateEffect.step(dt);
				_antigravity.rotation = rot;
				for(int i = 0;i < _chapter.levels.Count;i++)
				{
					if (_levelIcons[i]!=null)
					{
						_levelIcons[i].rotation = rot + rotations[i%4];
						_levelIconsBorders[i].rotation = rot + rotations[i%4];
					}
				}
			}
			
			if (_labelsRotateEffect.active)
			{
				float rot = _labelsRotateEffect.step(dt);
				_starsLabel.rotation = rot;
				_starsLabel.Update();
				for(int i = 0;i < _chapter.levels.Count;i++)
				{
					if (_levelStarsIcons[i]!=null)
						_levelStarsIcons[i].rotation = rot + rotations[i%4];
				}
				
			}
			
			// The title border slides along the effect's path and the label follows 3 pixels
			// lower.
			if (_modeLabelMovement.active)
			{
				_modeLabelBorder.position = _modeLabelMovement.step(dt);
				_modeLabel.position = _modeLabelBorder.position + new Vector2(0,-3);
				_modeLabel.Update();
			}
			
			
			
		}
		
		protected override void OnTouchBegan (Vector2 pos)
		{
			// Any new touch stops coasting or easing, so the strip stays under the finger.
			_applySpeed = false;
			_touchMovementLength = 0;
			_lastTouch = pos;
			
			// When the antigravity menu is active it takes all touches and the level strip ignores
			// them.
			if (_agMenu.disabled)
			{
				_screenMenu.TouchesBegan(pos);
				// Level hit rectangles are in layer space, so the touch is shifted by the layer's
				// scroll offset.
				_levelsMenu.TouchesBegan(pos-_levelsLayer.position);
			}
			else
				_agMenu.TouchesBegan(pos);
		}
		
		protected override void OnTouchMoved (Vector2 pos)
		{
			if (_agMenu.disabled)
			{
				_screenMenu.TouchesMoved(pos);
				
				_touchMovementLength+=Math.Abs(pos.X-_lastTouch.X);
				// Only horizontal motion scrolls the strip; the delta is doubled and kept in
				// _speed as the inertia to use on release.
				_speed = new Vector2(pos.X-_lastTouch.X,0)*2;
				_lastTouch = pos;
				
				// Movement is applied only after the 20-pixel tap threshold is passed, so small
				// jitter during a tap does not scroll.
				if (_touchMovementLength>_selectTouchMovementLen)
					UpdateMenuPosition(_speed);
			}
		}
		
		protected override void OnTouchEnded (Vector2 pos)
		{
			
			if (_agMenu.disabled)
			{
				// A tap checks the fixed buttons first; a back or mode press returns before any
				// level is loaded.
				if (_touchMovementLength <= _selectTouchMovementLen)
				{
					_screenMenu.TouchesEnded(pos);
					_levelsMenu.TouchesEnded(pos-_levelsLayer.position);
					
					if (_screenMenu.selectedItem!=null)
				  	{
						if (_screenMenu.selectedItem.itemID == BACK_BUTTON)
						{
							OnBackButtonPressed();
							return;
						}
						
						if (_screenMenu.selectedItem.itemID == ANTIGRAVITYMODE_BUTTON)
						{
							if (_antigravityModeEnabled)
							{
								if (SBShared.Shared().antigravityMode) GotoNormalMode();
							else GotoAntigravityMode();
							}
							else
							{
								ShowAgIap();
							}
							return;
						}
					}
				
					if (_levelsMenu.selectedItem!=null)
						LoadLevel(_levelsMenu.selectedItem.itemID);
				}
				else
				{
					// A drag release starts inertia by setting the marker goal; if already past a
					// bound, it eases straight to that bound.
					_applySpeed = true;
					_goalPos = new Vector2(-10000,-10000);
					
					if (_levelsLayer.position.X > _minX)
					{
						_goalPos = new Vector2(_minX,0);
						
					}
					else
						if (_levelsLayer.position.X < -_maxX)
					{
						_applySpeed = true;
						
						_goalPos = new Vector2(-_maxX,0);
					}
				}
			}
			else
			{
				_agMenu.TouchesEnded(pos);
				if (_agMenu.selectedItem!=null)
				{
					if (_agMenu.selectedItem.itemID == BUY_AG_MODE)
					{
						BuyAgMode();
					}
					
					if (_agMenu.selectedItem.itemID == BUY_AG_MODE_NO)
					{
						HideAgIap();
					}
				}
			}
		}
		
		void HideAgIap()
		{
		}
		
		void BuyAgMode()
		{
		}
		
		void ShowAgIap()
		{
		}
		
		/// <summary>
		/// Flips icons to 180 degrees and spins the star labels a full turn, swaps each badge to
		/// its antigravity star count, then saves the mode and slides the title in.
		/// </summary>
		void GotoAntigravityMode()
		{
			
			_antigravityRotateEffect.init(0,180,540,1);
			_labelsRotateEffect.init(0,360,900,1);
			
			SBShared.Shared().antigravityMode = true;
			
			SBSounds.play(sbSoundTypes.SOUND_GRAVITY_ON);
			
			for (int i = 0;i < _chapter.levels.Count;i++)
			{
				string graphicName = String.Format("chapter_stars_{0}",_antigravityLevelsStars[i]);
				if (_levelStarsIcons[i] != null)
					_levelStarsIcons[i].TexCoords = SBShared.Map.rectForNamedSprite(graphicName);
			}
			
			_starsLabel.Value = String.Format("{0}/{1}",_antigravityTotalStars,_possibleStars);
			
			_star.position = (_starsLabel.position - new Vector2(_starsLabel.width*_starsLabel.ScaleXY+_star.width*_star.scale*0.6f,0));
			
			SBUserProgressData progData = SBUserProgressData.instance();
			progData.AntigravityMode = SBShared.Shared().antigravityMode;
			progData.Save();
				
			showModeTitle();
			
			
		}
		
		/// <summary>
		/// Mirror of GotoAntigravityMode: turns icons back to 0, restores normal star counts, saves
		/// the mode and slides the title out.
		/// </summary>
		void GotoNormalMode()
		{
			_antigravityRotateEffect.init(180,0,540,1);
			_labelsRotateEffect.init(0,360,900,1);
			
			SBShared.Shared().antigravityMode = false;
			
			SBSounds.play(sbSoundTypes.SOUND_GRAVITY_ON);
			
			for (int i = 0;i < _chapter.levels.Count;i++)
			{
				string graphicName = String.Format("chapter_stars_{0}",_levelsStars[i]);
				if (_levelStarsIcons[i] != null)
					_levelStarsIcons[i].TexCoords = SBShared.Map.rectForNamedSprite(graphicName);
			}
			
			_starsLabel.Value = String.Format("{0}/{1}",_totalStars,_possibleStars);
			
			_star.position = (_starsLabel.position - new Vector2(_starsLabel.width*_starsLabel.ScaleXY+_star.width*_star.scale*0.6f,0));
			
			
			SBUserProgressData progData = SBUserProgressData.instance();
			progData.AntigravityMode = SBShared.Shared().antigravityMode;
			progData.Save();
			
			hideModeTitle();
		}
		
		void InitAgUI()
		{
			CCSpriteAtlas agAtlas = CCSpriteAtlas.create("res/ui/antigravity.png");
			_screenLayer.AddChild(agAtlas);
			
			// The mode button's artwork depends on whether the mode is unlocked; if the saved mode
			// is antigravity it starts flipped.
			_antigravity = FXSpriteHelper.spriteFromName(_antigravityModeEnabled?"ag_mode":"ag_mode_disabled",agAtlas);
			_antigravity.position = new Vector2(25,295);
			if (SBShared.Shared().antigravityMode) _antigravity.rotation = 180;
			
			_modeLabelBorder = FXSpriteHelper.spriteFromName("ag_mode_title_border",agAtlas);
			_modeLabelBorder.position= new Vector2(240,305);
			_modeLabelBorder.visible = false;
			
			
			_modeLabel = CCBMFontLabel.create(AppResources.RES.Menu_AgMode,"res/fonts/earth_white_35.fnt");
			
			_screenLayer.AddChild(_modeLabel);
			
			_modeLabel.position = _modeLabelBorder.position+new Vector2(0,-3);
			_modeLabel.visible = false;
			
			_modeLabel.ScaleXY = SETTINGS.spriteScale;
			
			// The mode title starts visible only when the mode is unlocked and active; otherwise,
			// when locked, an arrow and label show the star count needed to unlock.
			if (_antigravityModeEnabled)
			{
				if (SBShared.Shared().antigravityMode)
				{
					_modeLabelBorder.visible = _modeLabel.visible = true;
				}
				
			}
			else
			{
				_unlockArrow = FXSpriteHelper.spriteFromName("ag_arrow",agAtlas);
				_unlockArrow.position = _antigravity.position+new Vector2(55,10);
				_unlockArrow.rotation = -5;
				_unlockLabel = CCBMFontLabel.create(String.Format(AppResources.RES.AgModeUnlock,SETTINGS.AG_MODE_UNLOCK_STARS),"res/fonts/earth_white_35.fnt");
			
				_screenLayer.AddChild(_unlockLabel);
				
				_unlockLabel.rotation = 3;
				
				_unlockLabel.position = _antigravity.position+new Vector2(_unlockLabel.width*0.5f*SETTINGS.spriteScale+68,10);
				_unlockLabel.ScaleXY = SETTINGS.spriteScale*0.75f;
			}
			
			_screenMenu.AddItemWithSprite(ANTIGRAVITYMODE_BUTTON,_antigravity);
		}
		
		void showModeTitle()
		{

			// The title border is moved above the screen at y 345 and then slides 40 down to its
			// resting y of 305.
			_modeLabel.position = _modeLabelBorder.position+new Vector2(0,-3);
			_modeLabelBorder.visible = _modeLabel.visible = true;
			_modeLabelBorder.position = new Vector2(240,345);
			_modeLabel.Update();
			_modeLabelMovement.init(_modeLabelBorder.position,_modeLabelBorder.position+new Vector2(0,-40),0.2f);
		}
		
		void hideModeTitle()
		{
			_modeLabelMovement.init(_modeLabelBorder.position,_modeLabelBorder.position+new Vector2(0,40),0.2f);
		}
		
		public override bool OnBackButtonPressed()
		{
			Director.Instance.ReplaceScene(new SBChaptersScene(_chapterIndex,false));
			return true;
		}
		
		public override void ProcessGamePad(GamePadData data)
		{
			
			// Circle or Back returns to the chapter list, which opens on this chapter.
			if ((data.ButtonsDown & GamePadButtons.Circle)!=0 || (data.ButtonsDown & GamePadButtons.Back)!=0){
				OnBackButtonPressed();
			}
			
			// Triangle or Square toggles the mode only when it is unlocked; the locked-mode branch
			// that touch takes is not reached from the gamepad.
			if ((data.ButtonsDown & GamePadButtons.Triangle)!=0 || (data.ButtonsDown & GamePadButtons.Square)!=0){
				if (_antigravityModeEnabled)
				{
				if (SBShared.Shared().antigravityMode) GotoNormalMode();
				else GotoAntigravityMode();
				}
			}
			
			// Left and Right read held buttons, so MoveToLevel runs every frame while held, each
			// time restarting from the level nearest screen centre.
			if ((data.Buttons & GamePadButtons.Left)!=0)
				MoveToLevel(-1);
			if ((data.Buttons & GamePadButtons.Right)!=0)
				MoveToLevel(1);
			
			if ((data.ButtonsDown & GamePadButtons.Cross)!=0 || (data.ButtonsDown & GamePadButtons.Select)!=0){
				// Only levels with a menu item, i.e. unlocked ones, can be started.
				if (_levelsMenu.GetItem(_currentLevelIndex)!=null)
					LoadLevel(_currentLevelIndex);
			}
			
			
		}
		
		/// <summary>
		/// Finds the level whose x is nearest the screen centre (240 in layer space after the
		/// scroll offset), steps dx levels, clamps to the array, and eases the layer to centre it.
		/// </summary>
		void MoveToLevel(int dx)
		{
			float minDistance = float.MaxValue;
			float pos = 240 - _levelsLayer.position.X;
			
			for(int i = 0;i<_levelPositions.Length;i++)
			{
				float dist = Math.Abs(pos-_levelPositions[i].X);
				if (dist < minDistance)
				{
					minDistance = dist;
					_currentLevelIndex = i;
				}
			}
			
			_currentLevelIndex += dx;
			if (_currentLevelIndex < 0) _currentLevelIndex = 0;
			if (_currentLevelIndex >= _levelPositions.Length) _currentLevelIndex = _levelPositions.Length-1;
			
			_applySpeed = true;
			_goalPos = new Vector2(-_levelPositions[_currentLevelIndex].X+240,0);
		}
		
		void LoadLevel(int number)
		{	
			
			SBSounds.stopMusic();
			
			// Starting the first level of the first chapter in normal mode goes through the
			// start-game cutscene instead of the level loader.
			if (_chapterIndex == 0 && number ==0 && !SBShared.Shared().antigravityMode)
			{
				Director.Instance.ReplaceScene(SBLoadingCutScene.loadStartGameScene(true));
				return;
			}
			_chapter.NextLevel = number;
	        Director.Instance.ReplaceScene (new SBLoadingLevelScene(_chapter.NextLevelName));
		}
	}
}
