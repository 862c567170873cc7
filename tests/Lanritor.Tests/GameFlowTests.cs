using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static lanritor.Tests.GameRun;

namespace lanritor.Tests
{
	// One test for each part of the game, driven through AppMain's loop with an input script (points in game space).
	public class GameFlowTests : IDisposable
	{
		const string ToMenu = "wait 40\n";      // the loading scene, then the main menu
		const string ToLevel = "wait 60\n";     // the loading scene, then the level open at the last exit
		/// <summary>
		/// Points in game space (480x320, y up). Each Tap also waits 20 frames after lifting.
		/// </summary>
		static readonly string PauseButton = Tap(26, 294), HintButton = Tap(78, 294), BackButton = Tap(33, 30);
		/// <summary>
		/// Restart_ keeps its underscore: a field named Restart would hide GameRun.Restart, which
		/// the using static brings in and the tests call.
		/// </summary>
		static readonly string Resume = Tap(240, 205), Restart_ = Tap(240, 158), ToSelection = Tap(240, 111);
		static readonly string Music = Tap(70, 30), Sound = Tap(185, 30);

		/// <summary>
		/// xUnit builds the class anew for each test, so each test gets its own empty documents
		/// folder.
		/// </summary>
		readonly string _docs = NewDocuments();

		/// <summary>
		/// IsTrial and antigravityMode are static and some tests change them; the other tests
		/// expect the trial and normal gravity at their start.
		/// </summary>
		public void Dispose()
		{
			SBShared.IsTrial = true;
			SBShared.Shared().antigravityMode = false;
			if (System.IO.Directory.Exists(_docs))
				System.IO.Directory.Delete(_docs, true);
		}

		[Fact]
		public void StartShowsMenuOrTheLevelOpenAtLastExit()
		{
			List<string> output = Run(_docs, ToMenu);
			Assert.Equal(new[] { "SBLoadingGameScene", "SBLevelScene" }, Scenes(output));
			Assert.Equal(new[] { "menu.svg" }, Loads(output));

			// With first > last no level is completed; this only saves 3.svg as the level open at
			// the last exit.
			Progress(_docs, 1, 0, 0, "3.svg");
			output = Run(_docs, ToLevel);
			Assert.Equal(new[] { "SBLoadingGameScene", "SBLoadingLevelScene", "SBLevelScene" }, Scenes(output));
			Assert.Equal(new[] { "3.svg" }, Loads(output));
		}

		[Fact]
		public void MenuPlaysShowsCreditsAndLeaves()
		{
			// Skip(2) passes the loading scene and the menu. With no level completed, Cross plays
			// the start cut scene.
			Assert.Equal(new[] { "SBLoadingCutScene", "SBCutSceneStartGame" },
				Scenes(Run(_docs, ToMenu + "press Cross\nwait 20\n")).Skip(2));
			// the credits tab, then Square (each run leaves the credits again: their art is released)
			Assert.Equal("SBCreditsScene", Scenes(Run(_docs, ToMenu + Tap(40, 300) + "press Circle\nwait 5\n"))[2]);
			Assert.Equal("SBCreditsScene", Scenes(Run(_docs, ToMenu + "press Square\nwait 5\npress Circle\nwait 5\n"))[2]);

			// With level 1 completed, Cross opens the chapters instead of the cut scene.
			Progress(_docs, 1, 1, 3);
			Assert.Equal("SBChaptersScene", Scenes(Run(_docs, ToMenu + "press Cross\nwait 5\n")).Last());

			string rest;
			// Back ends AppMain.Run, so the line after it stays in the input.
			Run(_docs, ToMenu + "press Back\nwait 5\nnot read\n", out rest);
			Assert.Contains("not read", rest);
		}

		[Fact]
		public void CreditsBackToMenu()
		{
			List<string> output = Run(_docs, ToMenu + "press Square\nwait 5\n" + BackButton + "wait 20\n");
			Assert.Equal(new[] { "SBCreditsScene", "SBLoadingLevelScene", "SBLevelScene" }, Scenes(output).Skip(2));
			// The menu is itself a level, so going back loads it again through the loading scene.
			Assert.Equal(new[] { "menu.svg", "menu.svg" }, Loads(output));
		}

		[Fact]
		public void CutScenesStartGameToLevel1AndEndGameAfterLastLevel()
		{
			// 1250 frames is about 21 s at 60 frames a second, so the cut scene runs out on its
			// own.
			List<string> output = Run(_docs, ToMenu + "press Cross\nwait 1250\n");
			Assert.Equal(new[] { "SBLoadingCutScene", "SBCutSceneStartGame", "SBLoadingLevelScene", "SBLevelScene" }, Scenes(output).Skip(2));
			Assert.Equal("1.svg", Loads(output).Last());

			// full game: level 60 reopened with its line where the level's hint h2 puts it; oil started, Continue
			SBShared.IsTrial = false;
			// Levels 1 to 59 are completed. Level 60 lies past the trial lock, which is why
			// IsTrial is off.
			SBUserProgressData data = Progress(_docs, 1, 59, 3, "60.svg");
			// Rotation is in radians: -20 degrees is about -0.349.
			data.UserStateBeforeExit.addElement(new SBSceneObjectState { type = sbSceneObjectType.SB_SCENE_LINE, X = 301, Y = 150, rotation = -20 * (float)Math.PI / 180 });
			data.Save();
			output = Run(_docs, ToLevel + "press Cross\nwait 600\npress Cross\nwait 1000\n");
			Assert.True(Restart(_docs).CompletedLevel("60.svg"));
			// Skip(3) passes the three scenes of the start.
			Assert.Equal(new[] { "SBLoadingCutScene", "SBCutSceneEndGame", "SBChaptersScene" }, Scenes(output).Skip(3));
		}

		[Fact]
		public void ChaptersSelectBackAndLocks()
		{
			SBShared.IsTrial = false;
			Progress(_docs, 1, 1, 3);
			// chapter 2 is locked: Right then Cross stays; chapter 1 opens, Circle comes back, the back button leaves
			string script = ToMenu + "press Cross\nwait 5\npress Right\nwait 30\npress Cross\nwait 5\npress Left\nwait 30\npress Cross\nwait 5\npress Circle\nwait 5\n" + BackButton + "wait 20\n";
			Assert.Equal(new[] { "SBChaptersScene", "SBLevelSelectionScene", "SBChaptersScene", "SBLoadingLevelScene", "SBLevelScene" },
				Scenes(Run(_docs, script)).Skip(2));

			// chapter 1 finished: chapter 2 opens in the full game and stays locked in the trial
			Progress(_docs, 10, 10, 3);
			string toChapter2 = ToMenu + "press Cross\nwait 5\npress Right\nwait 30\npress Cross\nwait 5\npress Cross\nwait 20\n";
			Assert.Equal("11.svg", Loads(Run(_docs, toChapter2)).Last());
			SBShared.IsTrial = true;
			// Progress reloads what was saved, so levels 1 and 10 stay completed. Only the trial
			// lock keeps chapter 2 shut.
			Progress(_docs, 1, 0, 0);   // no level open at the last exit
			Assert.Equal(new[] { "menu.svg" }, Loads(Run(_docs, toChapter2)));

			// swiped by touch to chapter 2, then Cross opens chapter 2
			SBShared.IsTrial = false;
			// A leftward swipe from x 400 to 200 across the chapters.
			string swiped = ToMenu + "press Cross\nwait 5\n" + Drag(400, 170, 300, 170, 200, 170) + "wait 30\npress Cross\nwait 5\npress Cross\nwait 20\n";
			Assert.Equal("11.svg", Loads(Run(_docs, swiped)).Last());
		}

		[Fact]
		public void LevelSelectionSelectsAndLocks()
		{
			// Levels 1 and 2 are completed, so level 3 is the current one.
			Progress(_docs, 1, 2, 3);
			// the current level (3) sits in the middle; level 4 beside it is locked
			string select = ToMenu + "press Cross\nwait 5\npress Cross\nwait 5\n";
			// Only the menu loads, because the tap on the locked level 4 opens nothing.
			Assert.Equal(new[] { "menu.svg" }, Loads(Run(_docs, select + Tap(430, 170) + "wait 20\n")));
			Assert.Equal("3.svg", Loads(Run(_docs, select + Tap(240, 170) + "wait 20\n")).Last());

			// level 10: locked in the trial, open in the full game
			Progress(_docs, 3, 9, 3);
			// Nine Right presses, each given 30 frames to scroll.
			string toTen = select + string.Concat(Enumerable.Repeat("press Right\nwait 30\n", 9)) + "press Cross\nwait 20\n";
			Assert.Equal(new[] { "menu.svg" }, Loads(Run(_docs, toTen)));
			SBShared.IsTrial = false;
			Assert.Equal("10.svg", Loads(Run(_docs, toTen)).Last());
		}

		[Fact]
		public void PlayLevel1ToCompletionAndContinue()
		{
			Progress(_docs, 1, 0, 0, "1.svg");
			// the line dragged out of the inventory onto the spot that levels/1.svg marks (plugs the cup's hole), the tube tapped
			List<string> output = Run(_docs, ToLevel + Drag(22, 22, 100, 100, 360, 20) + Tap(360, 270) + "wait 300\npress Cross\nwait 60\n");
			SBLevelStatistic stat = Restart(_docs).LevelStatistic("1.svg");
			Assert.Equal(3, stat.Stars);
			Assert.True(stat.Score > 40000 && stat.Time < 60);
			Assert.Equal(new[] { "1.svg", "2.svg" }, Loads(output));
		}

		[Fact]
		public void PauseMenuResumeRestartSelectionAndToggles()
		{
			Progress(_docs, 1, 1, 3, "2.svg");
			string script = ToLevel + PauseButton + Music + PauseButton + Sound
				+ PauseButton + Resume + Restart_ + "wait 60\n"   // resumed: the tap where Restart was does nothing
				+ PauseButton + Restart_ + "wait 60\n"
				+ PauseButton + ToSelection + "wait 40\n";
			List<string> output = Run(_docs, script);
			// 2.svg loads twice: once at the start and once on the one restart that took effect.
			Assert.Equal(new[] { "2.svg", "2.svg" }, Loads(output));
			Assert.Equal("SBLevelSelectionScene", Scenes(output).Last());
			SBUserProgressData data = Restart(_docs);
			// The toggles are written to the saved progress, which Restart reads back here.
			Assert.True(data.MusicOff && data.SoundOff);
		}

		[Fact]
		public void HintButtonAndCoolDownAfterChapter1()
		{
			// chapter 1: hints one after another; chapter 2: the second waits out the cool-down (120 s)
			Progress(_docs, 1, 1, 3, "2.svg");
			Run(_docs, ToLevel + HintButton + HintButton);
			Assert.Equal(2, Restart(_docs).UserStateBeforeExit.usedHints);

			SBShared.IsTrial = false;   // chapter 2 is behind the trial lock
			Progress(_docs, 1, 0, 0, "12.svg");
			// In chapter 2 the second tap falls inside the cool-down, so it does not count.
			Run(_docs, ToLevel + HintButton + HintButton);
			Assert.Equal(1, Restart(_docs).UserStateBeforeExit.usedHints);
			// This saves a fresh state for 12.svg, so the hint count begins again at 0.
			Progress(_docs, 1, 0, 0, "12.svg");
			// 7200 frames at 60 a second is the 120 s cool-down.
			Run(_docs, ToLevel + HintButton + HintButton + "wait 7200\n" + HintButton);
			Assert.Equal(2, Restart(_docs).UserStateBeforeExit.usedHints);

			// level 2 solved with its line where the hints put it, turned 175 degrees (a line looks the same): not an own solution
			SBUserProgressData data = Progress(_docs, 1, 1, 3, "2.svg");
			data.UserStateBeforeExit.addElement(new SBSceneObjectState { type = sbSceneObjectType.SB_SCENE_LINE, X = 296, Y = 150, rotation = 155 * (float)Math.PI / 180 });
			data.Save();
			Run(_docs, ToLevel + "press Cross\nwait 600\n");
			data = Restart(_docs);
			Assert.True(data.CompletedLevel("2.svg"));
			Assert.Equal(0, data.CompletedLevelsWithNoHintsSolutions);
		}

		[Fact]
		public void ResumeReopensTheLevelWithItsPieces()
		{
			Progress(_docs, 1, 1, 3);
			// The script ends right after the drag. The piece must already be in the state saved
			// when the program ends.
			Run(_docs, ToMenu + "press Cross\nwait 5\npress Cross\nwait 5\npress Cross\nwait 20\n" + Drag(22, 22, 100, 100, 300, 150));
			SBUserStateBeforeExit state = Restart(_docs).UserStateBeforeExit;
			Assert.Equal("2.svg", state.levelName);
			SBSceneObjectState piece = Assert.Single(state.elements);

			List<string> output = Run(_docs, ToLevel);
			Assert.Equal(new[] { "2.svg" }, Loads(output));
			SBSceneObjectState again = Assert.Single(Restart(_docs).UserStateBeforeExit.elements);
			// After the reopen, the type and position must match exactly.
			Assert.Equal((piece.type, piece.X, piece.Y), (again.type, again.X, again.Y));
			// Precision 0 compares whole units only.
			Assert.Equal(300, piece.X, 0);

			// a saved state with one line more than the level's inventory holds: the pieces after it come back too
			SBUserProgressData data = Progress(_docs, 1, 1, 3, "2.svg");
			// The same line is added twice, then a cross. One line is dropped and the cross still
			// comes back, giving 2 elements.
			data.UserStateBeforeExit.addElement(piece);
			data.UserStateBeforeExit.addElement(piece);
			data.UserStateBeforeExit.addElement(new SBSceneObjectState { type = sbSceneObjectType.SB_SCENE_CROSS, X = 100, Y = 150 });
			data.Save();
			Run(_docs, ToLevel);
			Assert.Equal(2, Restart(_docs).UserStateBeforeExit.elements.Count);
		}

		[Fact]
		public void AntigravityModeOnceUnlocked()
		{
			// 59 levels with 3 stars plus level 1 with 1 star: 59 × 3 + 1 = 178.
			Progress(_docs, 2, 60, 3);
			Progress(_docs, 1, 1, 1);
			// 178 stars: Square on the chapters screen turns the mode on; levels/ag/1.svg (the same level upside down) is solved
			string script = ToMenu + "press Cross\nwait 5\npress Square\nwait 5\npress Cross\nwait 5\npress Cross\nwait 20\n"
				+ Drag(22, 22, 100, 100, 360, 300) + Tap(360, 50) + "wait 300\n";
			Assert.Equal("1.svg", Loads(Run(_docs, script)).Last());
			// Positive Y gravity: with y up in game space, the oil falls upward.
			Assert.True(SBShared.Shared().fluid.gravity.Y > 0);
			SBUserProgressData data = Restart(_docs);
			Assert.True(data.AntigravityMode);
			SBLevelStatistic stat = data.LevelStatistic("1.svg");
			// Stars for the normal and antigravity modes are kept apart, so level 1 keeps its 1.
			Assert.Equal((1, 3), (stat.Stars, stat.StarsAntigravity));
		}

		[Fact]
		public void SoundAndMusicFollowTheSavedSettings()
		{
			SBUserProgressData data = Progress(_docs, 1, 0, 0);
			data.SoundOff = data.MusicOff = true;
			data.Save();
			Run(_docs, ToMenu);
			Assert.False(SBSounds.musicPlayed());
			// With sound off, play gives -1 and starts no player.
			Assert.Equal(-1, SBSounds.play(sbSoundTypes.SOUND_TAP));

			data.SoundOff = data.MusicOff = false;
			data.Save();
			Run(_docs, ToMenu);
			Assert.True(SBSounds.musicPlayed());
			int first = SBSounds.play(sbSoundTypes.SOUND_TAP);
			Assert.NotEqual(-1, first);
			// a second after, the tap has ended: the next play frees its player
			for (int i = 0; i < 60; i++)
				Sce.PlayStation.HighLevel.GameEngine2D.Director.Instance.Update();
			// 60 updates at 60 frames a second make one second.
			SBSounds.play(sbSoundTypes.SOUND_TAP);
			// PrintSounds writes to Console, so its output is caught in a StringWriter and the old
			// writer is then put back.
			System.IO.TextWriter oldOut = Console.Out;
			System.IO.StringWriter players = new System.IO.StringWriter();
			Console.SetOut(players);
			SBSounds.PrintSounds();
			Console.SetOut(oldOut);
			Assert.DoesNotContain("Player: " + first + "\n", players.ToString());
		}

		[Fact]
		public void ProgressAndCountersSurviveARestart()
		{
			// oil spilled in level 2 (no piece placed), then back to the level selection
			string spill = ToLevel + "press Cross\nwait 150\n" + PauseButton + ToSelection + "wait 40\n";
			Progress(_docs, 1, 1, 3, "2.svg");
			Run(_docs, spill);
			SBUserProgressData data = Restart(_docs);
			int spilled = data.OilSpilled;
			Assert.True(spilled > 0);
			Assert.Equal(3, data.LevelStatistic("1.svg").Stars);

			// ToLevel needs a level open at the last exit, so 2.svg is set as open again for the
			// second run.
			data.UserStateBeforeExit = new SBUserStateBeforeExit { levelName = "2.svg" };
			data.Save();
			Run(_docs, spill);
			// The counter adds up over runs; it does not start anew.
			Assert.True(Restart(_docs).OilSpilled > spilled);
		}
	}
}
