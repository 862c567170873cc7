/*
 * Checks that player progress survives a save and a reload, that best results are kept per mode,
 * that a broken save falls back to defaults, and how chapters look up levels. Each test points
 * SETTINGS.DocumentsPath at its own subfolder of a temporary root. The tests then expect
 * SBUserProgressData.instance() to give a new object, loaded from that folder, each time the path
 * changes. Dispose removes the whole root afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace lanritor.Tests
{
	public class StateTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new class instance for each test, so every test gets a root folder of its
		/// own.
		/// </summary>
		readonly string _root = Path.Combine(Path.GetTempPath(), "lanritor-state-" + Guid.NewGuid().ToString("N"));

		string UseDocuments(string name)
		{
			// The trailing separator matters: BrokenSaveFileGivesDefaults builds the file path by
			// plain concatenation with "progress.xml".
			SETTINGS.DocumentsPath = Path.Combine(_root, name) + Path.DirectorySeparatorChar;
			return SETTINGS.DocumentsPath;
		}

		public void Dispose()
		{
			// The check is needed because Directory.Delete throws on a missing folder, and some
			// tests never write anything. The recursive flag also deletes the save files inside.
			if (Directory.Exists(_root))
				Directory.Delete(_root, true);
		}

		/// <summary>
		/// Packs one finished run into a result record. Only the level name, stars, score and time
		/// are set.
		/// </summary>
		static sbLevelCompleteStat Result(string level, int stars, int score, float time)
		{
			return new sbLevelCompleteStat { levelName = level, stars = stars, score = score, time = time };
		}

		[Fact]
		public void ProgressIsSavedAndReadBackAfterRestart()
		{
			UseDocuments("a");
			SBUserProgressData data = SBUserProgressData.instance();
			data.SoundOff = true;
			data.AntigravityMode = true;
			data.OilSpilled = 12345;
			data.CompletedLevelsWithNoHintsSolutions = 7;
			data.LevelCompleteWithStat(Result("3.svg", 2, 25000, 12.5f), 2);
			data.AntigravityLevelCompleteWithStat(Result("3.svg", 3, 31000, 8.25f), 2);
			SBUserStateBeforeExit state = new SBUserStateBeforeExit { levelName = "4.svg", usedHints = 2 };
			state.addElement(new SBSceneObjectState { type = sbSceneObjectType.SB_SCENE_FAN, X = 100.5f, Y = 64f, rotation = 1.25f });
			data.UserStateBeforeExit = state;
			// Written to folder "a". The next step reads from an empty folder before coming back
			// to this one.
			data.Save();

			// An empty folder must yield a separate object with defaults, so nothing carries over
			// from the instance already in memory.
			UseDocuments("b");
			SBUserProgressData other = SBUserProgressData.instance();
			Assert.NotSame(data, other);
			Assert.Null(other.LevelStatistic("3.svg"));
			Assert.Null(other.UserStateBeforeExit);
			Assert.False(other.SoundOff);

			UseDocuments("a");
			SBUserProgressData read = SBUserProgressData.instance();
			Assert.NotSame(data, read);
			Assert.True(read.SoundOff);
			// MusicOff was never set, so it must come back as its default false.
			Assert.False(read.MusicOff);
			Assert.True(read.AntigravityMode);
			Assert.Equal(12345, read.OilSpilled);
			Assert.Equal(7, read.CompletedLevelsWithNoHintsSolutions);
			SBLevelStatistic stat = read.LevelStatistic("3.svg");
			// Normal and antigravity results for the same level come back on one SBLevelStatistic,
			// each in its own fields.
			Assert.Equal(new object[] { 2, 25000, 12.5f, 3, 31000, 8.25f },
				new object[] { stat.Stars, stat.Score, stat.Time, stat.StarsAntigravity, stat.ScoreAntigravity, stat.TimeAntigravity });
			Assert.Equal("4.svg", read.UserStateBeforeExit.levelName);
			Assert.Equal(2, read.UserStateBeforeExit.usedHints);
			// Only the one fan placed before saving may come back.
			SBSceneObjectState piece = Assert.Single(read.UserStateBeforeExit.elements);
			Assert.Equal(sbSceneObjectType.SB_SCENE_FAN, piece.type);
			Assert.Equal(new[] { 100.5f, 64f, 1.25f }, new[] { piece.X, piece.Y, piece.rotation });
		}

		[Fact]
		public void BestResultsAreKeptPerModeApart()
		{
			UseDocuments("best");
			SBUserProgressData data = SBUserProgressData.instance();
			Assert.Null(data.LevelStatistic("1.svg"));
			Assert.False(data.CompletedLevel("1.svg"));

			data.LevelCompleteWithStat(Result("1.svg", 2, 20000, 30f), 0);
			data.LevelCompleteWithStat(Result("1.svg", 1, 25000, 40f), 0);
			// Each field keeps its own best, not the fields of one best run. Stars max(2,1,3)=3,
			// score max(20000,25000,15000)=25000, time min(30,40,35)=30.
			data.LevelCompleteWithStat(Result("1.svg", 3, 15000, 35f), 0);
			SBLevelStatistic stat = data.LevelStatistic("1.svg");
			Assert.Equal(new object[] { 3, 25000, 30f }, new object[] { stat.Stars, stat.Score, stat.Time });
			Assert.True(data.CompletedLevel("1.svg"));
			Assert.False(data.CompletedAntigravityLevel("1.svg"));
			Assert.Equal(0, stat.StarsAntigravity);

			// a level first completed upside down: the normal best time stays beatable
			data.AntigravityLevelCompleteWithStat(Result("2.svg", 1, 21000, 50f), 1);
			data.AntigravityLevelCompleteWithStat(Result("2.svg", 3, 18000, 60f), 1);
			data.AntigravityLevelCompleteWithStat(Result("2.svg", 2, 19000, 45f), 1);
			SBLevelStatistic ag = data.LevelStatistic("2.svg");
			// The antigravity bests are 3 stars, 21000 score and time min(50,60,45)=45.
			Assert.Equal(new object[] { 3, 21000, 45f }, new object[] { ag.StarsAntigravity, ag.ScoreAntigravity, ag.TimeAntigravity });
			Assert.Equal(0, ag.Stars);
			// Normal time for a level never finished normally stays at a sentinel of at least
			// int.MaxValue, so any real time beats it.
			Assert.True(ag.Time >= int.MaxValue);
			Assert.True(data.CompletedAntigravityLevel("2.svg"));
			Assert.False(data.CompletedLevel("2.svg"));

			data.LevelCompleteWithStat(Result("2.svg", 2, 22000, 70f), 1);
			// ag was fetched before this call, so the test expects LevelStatistic to return the
			// live record that later results update in place.
			Assert.Equal(new object[] { 2, 22000, 70f, 45f }, new object[] { ag.Stars, ag.Score, ag.Time, ag.TimeAntigravity });

			// The stars total counts normal mode only: 3 for 1.svg plus 2 for 2.svg. The
			// antigravity 3 is left out.
			Assert.Equal(5, data.TotalStars);
			// The score total takes both modes: 25000 normal on 1.svg, plus 21000 antigravity and
			// 22000 normal on 2.svg.
			Assert.Equal(25000 + 21000 + 22000, data.TotalScore());
		}

		[Fact]
		public void BrokenSaveFileGivesDefaults()
		{
			string folder = UseDocuments("broken");
			Directory.CreateDirectory(folder);
			// The XML is cut off partway through an element, and loading must give defaults
			// instead of throwing.
			File.WriteAllText(folder + "progress.xml", "<SBUserProgressData><SoundOff>yes</Sou");
			SBUserProgressData data = SBUserProgressData.instance();
			Assert.False(data.SoundOff);
			Assert.Null(data.UserStateBeforeExit);
			Assert.Equal(0, data.TotalStars);
		}

		[Fact]
		public void ChaptersFindLevelsAndStopAtTheChapterEnd()
		{
			int chapter, level;
			SBChapter.FindLevel("10.svg", out chapter, out level);
			// 10.svg is the tenth level of chapter 0, and 11.svg opens chapter 1.
			Assert.Equal((0, 9), (chapter, level));
			SBChapter.FindLevel("11.svg", out chapter, out level);
			Assert.Equal((1, 0), (chapter, level));
			SBChapter.FindLevel("menu.svg", out chapter, out level);
			// A name that is in no chapter gives -1 for both outputs.
			Assert.Equal((-1, -1), (chapter, level));

			SBChapter first = SBChapter.chapterByIndex(0);
			Assert.Equal("10.svg", first.GetNextLevelName("9.svg"));
			// The last level of a chapter has no next level, even though chapter 1 follows.
			Assert.Null(first.GetNextLevelName("10.svg"));
		}
	}
}
