/*
 * Shows a sideways-scrolling strip of chapter icons, each labelled with star counts summed from
 * saved per-level progress, plus a total star counter, a back button and a switch between normal
 * and antigravity modes. The constructor builds a fixed screen layer and a chapter layer, and
 * scrolling works by moving the chapter layer. A drag moves that layer directly. On release, a
 * short drag counts as a tap and goes to the menus, while a longer one sets a goal position that
 * Step eases the layer toward on each Visit. Gamepad input reaches the same paths through
 * MoveToChapter and GoToChapter. Switching mode swaps the star counts in the labels, starts
 * rotation effects that Step animates, and saves the mode to the user progress data.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	public class SBChaptersScene : CCScene
	{
        /// <summary>
        /// Horizontal shift applied to the chapter layer per frame. It is set from the latest drag
        /// delta, then decayed or recomputed by Step.
        /// </summary>
        Vector2 _speed = Vector2.Zero;

        /// <summary>
        /// These per-chapter arrays are indexed by chapter index and filled in the constructor.
        /// Possible stars are three per level, and the antigravity maximum is summed from the same
        /// values.
        /// </summary>
        int[] _chaptersStars;
        int[] _chaptersPossibleStars;
        int[] _antigravityStars;
        /// <summary>
        /// Icon centres in chapter-layer coordinates, with X = 240 + 330 * i at Y 170. For example,
        /// chapter index 2 sits at X 900.
        /// </summary>
        Vector2[] _chapterPositions;
        CCSprite[] _chaptersIcons;
        /// <summary>
        /// Entries stay null for locked chapters. Step and both mode switches skip null entries.
        /// </summary>
        CCBMFontLabel[] _chaptersStarsLabels;

        FXFlickerEffect _antigravityRotateEffect = new FXFlickerEffect();
        FXFlickerEffect _labelsRotateEffect = new FXFlickerEffect();
        FXLinearMoveEffect _modeLabelMovement = new FXLinearMoveEffect();

        const int BACK_BUTTON = 10000;
        const int ANTIGRAVITYMODE_BUTTON = 10001;
        const int BUY_AG_MODE = 20001;
        const int BUY_AG_MODE_NO = 20002;

        /// <summary>
        /// Threshold on accumulated horizontal drag distance. A total at or below it is handled as
        /// a tap, and a larger one as a scroll.
        /// </summary>
        float _selectTouchMovementLen = 20;

        /// <summary>
        /// Chapter targeted by gamepad selection. It is also updated after a fling settles on a
        /// snap target.
        /// </summary>
        int _currentChapterIndex = 0;
        int _currentChapter;

        bool _playBgMusic;
        bool _antigravityModeEnabled;
        bool _askForRate;
        /// <summary>
        /// While true, Step moves the chapter layer by momentum or toward _goalPos. Any new touch
        /// clears it.
        /// </summary>
        bool _applySpeed;

        CCLayer _chaptersLayer;
        CCLayer _screenLayer;

        int _totalAntigravityStars;
        int _antigravityPossibleStars;
        int _totalStars;
        int _possibleStars;

        /// <summary>
        /// Target position for the chapter layer. A vector longer than 10000, which NewGoalPos
        /// returns as (-10000, -10000), means there is no snap target, so Step lets the layer coast
        /// instead.
        /// </summary>
        Vector2 _goalPos;
        
        CCBMFontLabel _starLabel;

        FXMenu _chaptersMenu;
        FXMenu _screenMenu;
        FXMenu _agMenu;

        CCSprite _star; 
        CCSprite _antigravity;
        CCSprite _modeLabelBorder;
        CCBMFontLabel _modeLabel;
        CCBMFontLabel _unlockLabel;
        CCSprite _unlockArrow;
        

        /// <summary>
        /// Releases the three menus before the base scene cleanup.
        /// </summary>
        public override void Cleanup()
        {
            _chaptersLayer = null;
            _chaptersMenu.Cleanup();
            _screenMenu.Cleanup();
            _agMenu.Cleanup();
            base.Cleanup();
        }

        public SBChaptersScene(int currentChapter, bool playBgMusic)
            : this(currentChapter, playBgMusic, false)
        {
        }

        /// <summary>
        /// Counts stars per chapter and in total, lays out icons, labels and tap areas, decides
        /// which chapters are locked, and centres the layer on currentChapter.
        /// </summary>
        public SBChaptersScene(int currentChapter, bool playBgMusic, bool askForRate)
        {
            _chaptersStars = new int[SBChapter.ChaptersCount];
            _chaptersPossibleStars = new int[SBChapter.ChaptersCount];
            _antigravityStars = new int[SBChapter.ChaptersCount];
            _chapterPositions = new Vector2[SBChapter.ChaptersCount];
            _chaptersIcons = new CCSprite[SBChapter.ChaptersCount];
            _chaptersStarsLabels = new CCBMFontLabel[SBChapter.ChaptersCount];

            _currentChapter = currentChapter;
            _playBgMusic = playBgMusic;
            _askForRate = askForRate;

            _screenLayer = new CCLayer();
            // The screen layer at z -2 draws behind the chapter layer at -1.
            AddChild(_screenLayer, -2); 

            _chaptersLayer = new CCLayer();
            AddChild(_chaptersLayer, -1);

            CCSprite background = CCSprite.create("res/backgrounds/chapter.png");
            // Centre of the 480x320 design screen.
            background.Position = new Vector2(480.0f/2, 320.0f/2);
            background.scale = SETTINGS.spriteScale;
            background.scaleX *= 1.01f;
            _screenLayer.AddChild(background);

            CCSpriteAtlas spriteAtlas = CCSpriteAtlas.create("res/ui/chapters.png");
            _screenLayer.AddChild(spriteAtlas);

            // This second atlas is attached to the chapter layer, so chapter sprites scroll with
            // it.
            CCSpriteAtlas spriteAtlasChapters = CCSpriteAtlas.create("res/ui/chapters.png");
            _chaptersLayer.AddChild(spriteAtlasChapters);

            ImageRect rectChapter = SBShared.Map.rectForNamedSprite("chapter1_icon");
            _chaptersMenu = new FXMenu();
            _screenMenu = new FXMenu();
            _agMenu = new FXMenu();
            // While the antigravity menu is disabled, touches go to the screen and chapter menus
            // instead.
            _agMenu.disabled = true;
            ImageRect rectChapterTmp;
            rectChapterTmp = new ImageRect();

            // One tap rectangle, the scaled icon size, whose X and Y are set again for each
            // unlocked chapter before it is added.
            rectChapterTmp.Width = (int)(rectChapter.Width * SETTINGS.spriteScale);
            rectChapterTmp.Height = (int)(rectChapter.Height * SETTINGS.spriteScale);


            float startX = 240;
            float spaceX = 330;
            var userProgressData = SBUserProgressData.instance();

            // Unlocked when saved total stars reach the threshold, or when the setting forces it.
            _antigravityModeEnabled = userProgressData.TotalStars >= SETTINGS.AG_MODE_UNLOCK_STARS || SETTINGS.UNLOCK_AG_MODE;
            // Must run after the menus are created and after _antigravityModeEnabled is set,
            // because it registers the mode icon in _screenMenu and picks its sprite from that
            // flag.
            InitAgUI();

            _totalAntigravityStars = 0;
            _antigravityPossibleStars = 0;

            for (int i = 0; i < SBChapter.ChaptersCount; ++i)
            {
                _chaptersStars[i] = _chaptersPossibleStars[i] = 0;
                _antigravityStars[i] = 0;
                _chaptersStarsLabels[i] = null;
                _chapterPositions[i] = new Vector2(startX + spaceX * i, 170);

                SBChapter chapter = SBChapter.chapterByIndex(i);

                // Three stars per level. For example, a 10-level chapter has 30 possible stars.
                _chaptersPossibleStars[i] = chapter.levels.Count * 3;
                _chaptersStars[i] = _antigravityStars[i] = 0;


                foreach (string levelFileName in chapter.levels)
                {
                    SBLevelStatistic levelStatistic = userProgressData.LevelStatistic(levelFileName);

                    // Levels without a statistic add nothing to either count.
                    if (levelStatistic == null)
                        continue;

                    _chaptersStars[i] += levelStatistic.Stars;
                    _antigravityStars[i] += levelStatistic.StarsAntigravity;
                }

                _antigravityPossibleStars += _chaptersPossibleStars[i];
                _totalAntigravityStars += _antigravityStars[i];

                CCSprite chapterImage = FXSpriteHelper.spriteFromName(string.Format("chapter{0}_icon", (i + 1)), spriteAtlasChapters);
                chapterImage.position = _chapterPositions[i];

                // Matches the 180-degree end state of the antigravity rotation effect.
                if (SBShared.Shared().antigravityMode)
                    chapterImage.rotation = 180;

                _chaptersIcons[i] = chapterImage;

                CCSprite titleBorder = FXSpriteHelper.spriteFromName("chapter_title", spriteAtlasChapters);
                titleBorder.rotation = 88;
                titleBorder.position = Vector2.Add(chapterImage.position, new Vector2(-33f, 65f));

                CCBMFontLabel titleLabel = CCBMFontLabel.create(chapter.Name, "res/fonts/earth_white_35.fnt");
                _chaptersLayer.AddChild(titleLabel);
                titleLabel.anchorPoint = Vector2.Zero;
                titleLabel.position = Vector2.Add(titleBorder.position, new Vector2(-70, -17f));
                titleLabel.rotation = -2;
                titleLabel.ScaleXY = 0.9f * SETTINGS.spriteScale;

                bool lockedChapterBecauseOfTrial = false;
                bool lockedChapterBecauseOfPrevLevelsNotPassed = false;

                // A chapter after the first is locked until the last level of the previous chapter
                // has a statistic.
                if (i > 0)
                {
                    SBChapter prevChapter = SBChapter.chapterByIndex(i - 1);
                    string prevChapterLastLevelFileName = prevChapter.levels[prevChapter.levels.Count - 1];

                    SBLevelStatistic lastLevelStatistic = userProgressData.LevelStatistic(prevChapterLastLevelFileName);

                    if (lastLevelStatistic == null)
                        lockedChapterBecauseOfPrevLevelsNotPassed = true;

                    lockedChapterBecauseOfTrial = SBShared.IsTrial;
                }
                // Applied before the LOCK_LAST_CHAPTERS rule, so chapters from index 4 on stay
                // locked when that setting is on.
                if (SETTINGS.UNLOCK_ALL_LEVELS) lockedChapterBecauseOfPrevLevelsNotPassed = false;

                if (i >= 4 && SETTINGS.LOCK_LAST_CHAPTERS)
                    lockedChapterBecauseOfPrevLevelsNotPassed = true;

                if (lockedChapterBecauseOfTrial)
                {

                }
                else
                {
                    // A locked chapter gets a lock overlay and text but no menu item, so neither a
                    // tap nor Cross can open it.
                    if (lockedChapterBecauseOfPrevLevelsNotPassed)
                    {
                        CCSprite lockBorder = FXSpriteHelper.spriteFromName("chapter_lock", spriteAtlasChapters);
                        lockBorder.position = chapterImage.position;
                        // Alternate chapters tilt the lock sprite in opposite directions.
                        lockBorder.rotation = (i % 2 == 0) ? 84 : -84;

                        // i is zero-based here, so the text receives the one-based number of the
                        // previous chapter. For example, i = 2 gives 2, while this chapter's icon
                        // is chapter3_icon.
                        CCBMFontLabel titleLockLabel = CCBMFontLabel.create(String.Format(AppResources.RES.ChapterUnlock, i), "res/fonts/earth_white_35.fnt");
                        _chaptersLayer.AddChild(titleLockLabel);
                        titleLockLabel.anchorPoint = new Vector2(0.5f, 0.5f);
                        titleLockLabel.position = lockBorder.position;
                        titleLockLabel.rotation = (i % 2 == 0) ? -6 : 6;
                        titleLockLabel.ScaleXY = 0.8f * SETTINGS.spriteScale;
                    }
                    else
                    {
                        CCSprite starsBorder = FXSpriteHelper.spriteFromName("chapter_stars", spriteAtlasChapters);
                        starsBorder.position = Vector2.Add(chapterImage.position, new Vector2(66f, -65f));

                        // Shows the count for the mode currently active.
                        int stars = SBShared.Shared().antigravityMode ? _antigravityStars[i] : _chaptersStars[i];
                        CCBMFontLabel starsLabel = CCBMFontLabel.create(string.Format("{0}/{1}", stars, _chaptersPossibleStars[i]), "res/fonts/earth_white_35.fnt");
                        _chaptersLayer.AddChild(starsLabel);
                        starsLabel.position = Vector2.Add(starsBorder.position, new Vector2(9, 1));
                        starsLabel.rotation = -2.5f;
                        starsLabel.ScaleXY = 0.8f * SETTINGS.spriteScale;

                        // Kept so mode switches can rewrite the text and Step can rotate it.
                        _chaptersStarsLabels[i] = starsLabel;

                        // Lower-left corner of the icon: its centre minus half the scaled icon
                        // size. The corner is in chapter-layer coordinates, which is why touch
                        // positions are shifted by the layer position before reaching
                        // _chaptersMenu.
                        Vector2 newPos = Vector2.Subtract(chapterImage.position,
                                     Vector2.Multiply(new Vector2(rectChapter.Width*SETTINGS.spriteScale, rectChapter.Height*SETTINGS.spriteScale), 0.5f));

                        rectChapterTmp.X = (int)newPos.X;
                        rectChapterTmp.Y = (int)newPos.Y;
                        _chaptersMenu.AddItem(i, rectChapterTmp, null);
                    }
                }

                if (i == _currentChapter)
                {
                    // Puts the chapter's X at screen centre 240. For chapter X 900 the layer X is
                    // -660.
                    _chaptersLayer.position = new Vector2(-chapterImage.position.X + 480 / 2, 0);
                    _currentChapterIndex = i;
                }
            }




            // Second pass over all chapters to total normal-mode stars and their maximum.
            _totalStars = 0;
            _possibleStars = 0;

            for (int i = 0; i < SBChapter.ChaptersCount; ++i)
            {
                SBChapter chapter = SBChapter.chapterByIndex(i);

                _possibleStars += chapter.levels.Count * 3;

                foreach (string levelFileName in chapter.levels)
                {
                    SBLevelStatistic levelStatistic = userProgressData.LevelStatistic(levelFileName);

                    if (levelStatistic != null)
                        _totalStars += levelStatistic.Stars;
                }
            }

            // The top-right counter shows antigravity or normal totals depending on the current
            // mode.
            int starsToShow = SBShared.Shared().antigravityMode ? _totalAntigravityStars : _totalStars, possibleStarsToShow = SBShared.Shared().antigravityMode ? _antigravityPossibleStars : _possibleStars;
            _starLabel = CCBMFontLabel.create(string.Format("{0}/{1}", starsToShow, possibleStarsToShow), "res/fonts/earth_white_35.fnt");
            _screenLayer.AddChild(_starLabel);
            _starLabel.anchorPoint = new Vector2(1.0f, 0.5f);
            _starLabel.position = new Vector2(475, 304);
            _starLabel.ScaleXY = SETTINGS.spriteScale;

            _star = FXSpriteHelper.spriteFromName("chapters_star_total", spriteAtlas);
            // Places the star left of the right-anchored label: the label's scaled width plus 0.6
            // of the star's scaled width.
            _star.position = Vector2.Subtract(_starLabel.position, new Vector2(_starLabel.width * _starLabel.ScaleXY + _star.width * _star.scale * 0.6f, 0));

            CCSprite backButton = addBackButton(_screenLayer, 0);
            _screenMenu.AddItemWithSprite(BACK_BUTTON, backButton, 10);

            // Borders are drawn at the highest z, above both layers.
            FXSpriteHelper.addScreenBordersFromResFiles(this, int.MaxValue);
        }

        /// <summary>
        /// Advances scrolling and effects before the scene draws each frame.
        /// </summary>
        protected override void Visit(float dt)
        {
            Step(dt);
            base.Visit(dt);
        }

        void Step(float dt)
        {
            if (_applySpeed)
            {
                // Coast mode when there is no snap target. The layer moves by _speed, which loses
                // 10% each frame, until its length drops to 0.3 or below. For example, 20 becomes
                // 18, then 16.2, and so on.
                if (_goalPos.Length() > 10000)
                {
                    _chaptersLayer.position = Vector2.Add(_chaptersLayer.position, _speed);
                    _speed = Vector2.Multiply(_speed, 0.9f);

                    _applySpeed = _speed.Length() > 0.3;
                }
                else
                {
                    // Snap mode moves 20% of the remaining distance each frame, but at least 4
                    // pixels, and jumps to the goal once within 5. For example, 100 away gives a
                    // step of 20, while 10 away gives 2, raised to 4.
                    if (Vector2.Distance(_goalPos, _chaptersLayer.position) > 5)
                    {
                        _speed = Vector2.Multiply(Vector2.Subtract(_goalPos, _chaptersLayer.position), 0.2f);

                        if (_speed.Length() < 4)
                            _speed = Vector2.Multiply(Vector2.Normalize(_speed), 4);

                        _chaptersLayer.position = Vector2.Add(_chaptersLayer.position, _speed);
                    }
                    else
                    {
                        _chaptersLayer.position = _goalPos;
                    }
                }
            }

            // The antigravity icon and every chapter icon share one rotation value, so they flip
            // together.
            if (_antigravityRotateEffect.active)
            {
                float value = _antigravityRotateEffect.step(dt);
                _antigravity.rotation = value;

                for (int i = 0; i < SBChapter.ChaptersCount; ++i)                
                {
                    _chaptersIcons[i].rotation = value;
                }
            }

            if (_labelsRotateEffect.active)
            {
                float value = _labelsRotateEffect.step(dt);

                for (int i = 0; i < SBChapter.ChaptersCount; ++i)
                {
                    if (_chaptersStarsLabels[i] != null)
                    {
                        // The -2.5 keeps the base tilt the label was given in the constructor.
                        _chaptersStarsLabels[i].rotation = value - 2.5f;
                        _chaptersStarsLabels[i].Update();
                    }
                }
                     
                _starLabel.rotation = value;
                _starLabel.Update();
            }

            if (_modeLabelMovement.active)
            {
                // The mode banner slides, and the label follows 3 pixels below the border.
                _modeLabelBorder.position = _modeLabelMovement.step(dt);
                _modeLabel.position = Vector2.Add(_modeLabelBorder.position, new Vector2(0, -3));
                _modeLabel.Update();
            }
        }

        public override void OnEnter()
        {
            // Starts the looping background music only when asked to and when none is already
            // playing.
            if (_playBgMusic && !SBSounds.musicPlayed())
                SBSounds.playMusic(sbSoundTypes.SOUND_BG_BASS_1, true);

            base.OnEnter();
        }

        

        /// <summary>
        /// Touch tracking state that tells taps from drags.
        /// </summary>
        float _touchMovementLength;
        Vector2 _lastTouch;

        long _touchStartTime;

        protected override void OnTouchBegan(Vector2 pos)
        {
            // The start time lets NewGoalPos tell a quick flick from a slow drag.
            _touchStartTime = DateTime.Now.Ticks;
            _applySpeed = false;
            _touchMovementLength = 0;
            _lastTouch = pos;

            if (_agMenu.disabled)
            {
                _screenMenu.TouchesBegan(pos);
                // The chapter menu works in layer coordinates, so the layer offset is removed
                // first.
                _chaptersMenu.TouchesBegan(Vector2.Subtract(pos, _chaptersLayer.position));
            }
            else
                _agMenu.TouchesBegan(pos);
        }

        

        /// <summary>
        /// Only horizontal motion counts. _speed is updated on every move, so the release velocity
        /// is the last move's delta. The layer only starts following once the accumulated distance
        /// passes the threshold, so small jitter during a tap doesn't scroll.
        /// </summary>
        protected override void OnTouchMoved(Vector2 pos)
        {
            if (_agMenu.disabled)
            {
                _screenMenu.TouchesMoved(pos);
                _touchMovementLength += Math.Abs(pos.X - _lastTouch.X);

                _speed = Vector2.Multiply(new Vector2(pos.X - _lastTouch.X, 0), 1.0f);
                _lastTouch = pos;

                if (_touchMovementLength > _selectTouchMovementLen)
                    _chaptersLayer.position = Vector2.Add(_chaptersLayer.position, _speed);
            }
        }

        protected override void OnTouchEnded(Vector2 pos)
        {
            if (_agMenu.disabled)
            {
                // Tap path. The screen menu is checked first, and its items return before a
                // chapter tap is considered.
                if (_touchMovementLength <= _selectTouchMovementLen)
                {
                    _screenMenu.TouchesEnded(pos);
                    _chaptersMenu.TouchesEnded(Vector2.Subtract(pos, _chaptersLayer.position));

                    if (_screenMenu.selectedItem != null)
                    {
                        if (_screenMenu.selectedItem.itemID == BACK_BUTTON)
                        {
                            // If this scene was opened without music and none is playing, music
                            // starts before leaving.
                            if (!_playBgMusic && !SBSounds.musicPlayed())
                            {
                                SBSounds.playMusic(sbSoundTypes.SOUND_BG_BASS_1, true);
                            }
                                OnBackButtonPressed();

                            return;
                        }
                        else if (_screenMenu.selectedItem.itemID == ANTIGRAVITYMODE_BUTTON)
                        {
                            if (_antigravityModeEnabled)
                            {
                                if (SBShared.Shared().antigravityMode)
                                    GotoNormalMode();
                                else
                                    GotoAntigravityMode();
                            }
                            else
                            {
                                // While the mode is still locked, pressing its icon calls
                                // ShowAgIap instead of switching modes.
                                ShowAgIap();
                            }

                            return;
                        }
                    }


                    if (_chaptersMenu.selectedItem != null)
                    {
                        GoToChapter(_chaptersMenu.selectedItem.itemID);
                    }
                }
                else
                {

                    // Fling path. The loop finds the chapter whose offset from chapter 0 equals
                    // the negated goal X. The (-10000, -10000) result matches no chapter, so the
                    // index keeps its value.
                    _applySpeed = true;
                    _goalPos = NewGoalPos(_chaptersLayer.position, DateTime.Now.Ticks);
                    for (int i = 0; i < _chapterPositions.Length; ++i)
                        if (Math.Abs(_chapterPositions[i].X - _chapterPositions[0].X + _goalPos.X) < 1)
                            _currentChapterIndex = i;
                }
            }
            else
            {
                _agMenu.TouchesEnded(pos);

                if (_agMenu.selectedItem != null)
                {
                    if (_agMenu.selectedItem.itemID == BUY_AG_MODE)
                        BuyAgMode();

                    if (_agMenu.selectedItem.itemID == BUY_AG_MODE_NO)
                        HideAgIap();
                }
            }
            
        }
        /// <summary>
        /// Chooses where a released drag settles. A layer X above 0 returns zero, which centres
        /// chapter 0. Past the last chapter it returns that chapter's position. Between two
        /// chapters, a touch held over 200 ms (2,000,000 ticks) snaps to the nearer one, and a
        /// quicker flick goes in its direction. For example, offset x = 100 between 0 and 330 snaps
        /// to 0 when slow and to -330 after a leftward flick.
        /// </summary>
        Vector2 NewGoalPos(Vector2 currentLayerPos, long timestamp)
        {
            float pos = _chapterPositions[0].X;
            float x = currentLayerPos.X;

            if (x > 0)
                return Vector2.Zero;

            x = -x;

            if (x > _chapterPositions[SBChapter.ChaptersCount - 1].X - pos)
                return new Vector2(-(_chapterPositions[SBChapter.ChaptersCount - 1].X - pos), 0);

            for (int i = 0; i < SBChapter.ChaptersCount - 1; ++i)
            {
                float pos1 = _chapterPositions[i].X - pos;
                float pos2 = _chapterPositions[i + 1].X - pos;

                // When x falls exactly on a chapter offset, neither strict comparison holds and
                // the method falls through to the coast result.
                if (x > pos1 && x < pos2)
                {
                    float delta1 = x - pos1;
                    float delta2 = pos2 - x;

                    float goalPos;
                    if (timestamp - _touchStartTime > 2000000)//> 200 ms
                        goalPos = delta1 < delta2 ? pos1 : pos2;
                    else
                        goalPos = _speed.X < 0 ? pos2 : pos1;

                    return new Vector2(-goalPos, 0);
                }
            }

            return new Vector2(-10000, -10000);
        }

        /// <summary>
        /// Builds the mode icon, the hidden mode banner and, while the mode is locked, an unlock
        /// hint. The icon is added to _screenMenu whether or not the mode is unlocked.
        /// </summary>
        void InitAgUI()
        {
            CCSpriteAtlas agSpriteAtlas = CCSpriteAtlas.create("res/ui/antigravity.png");
            _screenLayer.AddChild(agSpriteAtlas);


            _antigravity = FXSpriteHelper.spriteFromName(_antigravityModeEnabled ? "ag_mode" : "ag_mode_disabled", agSpriteAtlas);
            _antigravity.position = new Vector2(25, 295);
            if (SBShared.Shared().antigravityMode)
                _antigravity.rotation = 180;

            _modeLabelBorder = FXSpriteHelper.spriteFromName("ag_mode_title_border", agSpriteAtlas);
            // Resting banner position. showModeTitle slides it down from 345 to here.
            _modeLabelBorder.position = new Vector2(480 / 2, 305);
            _modeLabelBorder.visible = false;

            _modeLabel = CCBMFontLabel.create(AppResources.RES.Menu_AgMode, "res/fonts/earth_white_35.fnt");
            _screenLayer.AddChild(_modeLabel);
            _modeLabel.position = Vector2.Add(_modeLabelBorder.position, new Vector2(0, -3));
            _modeLabel.visible = false;
            _modeLabel.ScaleXY = SETTINGS.spriteScale;

            
            
            if (_antigravityModeEnabled)
            {
                if (SBShared.Shared().antigravityMode)
                {
                    _modeLabelBorder.visible = true;
                    _modeLabel.visible = true;
                }
            }
            else
            {
                _unlockArrow = FXSpriteHelper.spriteFromName("ag_arrow", agSpriteAtlas);
                _unlockArrow.position = Vector2.Add(_antigravity.position, new Vector2(55, 10));
                _unlockArrow.rotation = -5;

                _unlockLabel = CCBMFontLabel.create(String.Format(AppResources.RES.AgModeUnlock, SETTINGS.AG_MODE_UNLOCK_STARS), "res/fonts/earth_white_35.fnt");
                _screenLayer.AddChild(_unlockLabel);
                _unlockLabel.rotation = 3;
                // Places the hint to the right of the icon, offset by half its width plus 68.
                _unlockLabel.position = Vector2.Add(_antigravity.position, new Vector2(_unlockLabel.width * 0.5f * SETTINGS.spriteScale + 68, 10));
                _unlockLabel.ScaleXY = SETTINGS.spriteScale * 0.75f;
            }

            _screenMenu.AddItemWithSprite(ANTIGRAVITYMODE_BUTTON, _antigravity);
        }

        void HideAgIap()
        {
        }

        void BuyAgMode()
        {
        }

        void GotoAntigravityMode()
        {
            // The icons turn from 0 to 180 degrees, and the labels spin a full turn.
            _antigravityRotateEffect.init(0, 180, 540, 1);
            _labelsRotateEffect.init(0, 360, 900, 1);

            SBShared.Shared().antigravityMode = true;
            SBSounds.play(sbSoundTypes.SOUND_GRAVITY_ON);

            for (int i = 0; i < SBChapter.ChaptersCount; ++i)
            {
                if (_chaptersStarsLabels[i] != null)
                    _chaptersStarsLabels[i].Value = string.Format("{0}/{1}", _antigravityStars[i], _chaptersPossibleStars[i]);
            }

            _starLabel.Value = string.Format("{0}/{1}", _totalAntigravityStars, _antigravityPossibleStars);
            // The label width changes with its text, so the star is placed again.
            _star.position = Vector2.Subtract(_starLabel.position, new Vector2(_starLabel.width * _starLabel.ScaleXY + _star.width * _star.scale * 0.6f, 0));

            SBUserProgressData userProgressData = SBUserProgressData.instance();
            userProgressData.AntigravityMode = SBShared.Shared().antigravityMode;
            // Saves the mode so it persists in the user progress data.
            userProgressData.Save();

            showModeTitle();
        }

        void GotoNormalMode()
        {
            // Reverses the icon flip, from 180 back to 0.
            _antigravityRotateEffect.init(180, 0, 540, 1);
            _labelsRotateEffect.init(0, 360, 900, 1);

            SBShared.Shared().antigravityMode = false;
            SBSounds.play(sbSoundTypes.SOUND_GRAVITY_ON);

            for (int i = 0; i < SBChapter.ChaptersCount; ++i)
            {
                if (_chaptersStarsLabels[i] != null)
                    _chaptersStarsLabels[i].Value = string.Format("{0}/{1}", _chaptersStars[i], _chaptersPossibleStars[i]);
            }

            _starLabel.Value = string.Format("{0}/{1}", _totalStars, _possibleStars);
            _star.position = Vector2.Subtract(_starLabel.position, new Vector2(_starLabel.width * _starLabel.ScaleXY + _star.width * _star.scale * 0.6f, 0));

            SBUserProgressData userProgressData = SBUserProgressData.instance();
            userProgressData.AntigravityMode = SBShared.Shared().antigravityMode;
            userProgressData.Save();

            hideModeTitle();
        }

        void ShowAgIap()
        {
        }

        /// <summary>
        /// Shows the banner, starts it at Y 345 and slides it down 40 to 305. Step then moves the
        /// label with it.
        /// </summary>
        void showModeTitle()
        {
            _modeLabel.position = Vector2.Add(_modeLabelBorder.position, new Vector2(0, -3));
            _modeLabelBorder.visible = true;
            _modeLabel.visible = true;
            _modeLabelBorder.position = new Vector2(480 / 2, 345);
            _modeLabel.Update();
            _modeLabelMovement.init(_modeLabelBorder.position, Vector2.Add(_modeLabelBorder.position, new Vector2(0, -40)), 0.2f);
        }

        void hideModeTitle()
        {
            // Slides the banner 40 upward from where it is. Visibility stays on, and the banner's
            // centre ends above the 320-high design screen.
            _modeLabelMovement.init(_modeLabelBorder.position, Vector2.Add(_modeLabelBorder.position, new Vector2(0, 40)), 0.2f);
        }

        public override bool OnBackButtonPressed()
        {
            // Returns true to report the back press as handled.
            Director.Instance.ReplaceScene(new SBLoadingLevelScene("menu.svg"));

            return true;
        }

        public override void ProcessGamePad(GamePadData data)
        {
            if ((((data.ButtonsDown & GamePadButtons.Circle) == GamePadButtons.Circle) ||
                    ((data.ButtonsDown & GamePadButtons.Back) == GamePadButtons.Back)))
            {
                OnBackButtonPressed();
            }

            // Square or Triangle switch modes only when the mode is unlocked.
            if ((((data.ButtonsDown & GamePadButtons.Square) == GamePadButtons.Square) ||
                ((data.ButtonsDown & GamePadButtons.Triangle) == GamePadButtons.Triangle)))
            {
                if (_antigravityModeEnabled)
                {
                    if (SBShared.Shared().antigravityMode)
                        GotoNormalMode();
                    else
                        GotoAntigravityMode();
                }
            }

            // These use the held state rather than ButtonsDown, so MoveToChapter runs on every
            // call while the button is held.
            if ((data.Buttons & GamePadButtons.Left) == GamePadButtons.Left)  MoveToChapter(-1);
            if ((data.Buttons & GamePadButtons.Right) == GamePadButtons.Right) MoveToChapter(+1);

            if (((data.ButtonsDown & GamePadButtons.Cross) == GamePadButtons.Cross) ||
                ((data.ButtonsDown & GamePadButtons.Select) == GamePadButtons.Select))
            {
                // Opens the chapter only if it has a menu item, which is only true for unlocked
                // chapters.
                if (_chaptersMenu.GetItem(_currentChapterIndex) != null)
                    GoToChapter(_currentChapterIndex);
            }
        }

        /// <summary>
        /// Finds the chapter nearest the screen centre, steps dx from it with clamping to the valid
        /// range, and sets a snap goal that centres that chapter. For example, a layer X of -660
        /// puts X 900 at the centre, which is chapter 2, and dx +1 targets chapter 3.
        /// </summary>
        void MoveToChapter(int dx)
        {
            float minDelta = float.MaxValue;

            float currentPos = 480 / 2 - _chaptersLayer.position.X;

            for (int i = 0; i < _chapterPositions.Length; ++i)
            {
                float delta = Math.Abs(currentPos - _chapterPositions[i].X);

                if (delta < minDelta)
                {
                    minDelta = delta;
                    _currentChapterIndex = i;
                }
            }

            _currentChapterIndex += dx;

            if (_currentChapterIndex < 0)
                _currentChapterIndex = 0;

            if (_currentChapterIndex >= _chapterPositions.Length)
                _currentChapterIndex = _chapterPositions.Length - 1;

            _applySpeed = true;
            _goalPos = new Vector2(-_chapterPositions[_currentChapterIndex].X + 480 / 2, 0);
        }

        void GoToChapter(int chapterIndex)
        {
            // Passes on the music flag so the level selection scene receives it.
            Director.Instance.ReplaceScene(new SBLevelSelectionScene(chapterIndex, null, _playBgMusic));
        }
	}
}
