/*
 * Builds, on first use, a static list of six chapters of ten level file names each and answers
 * lookups on it: by chapter index, by level name, and for the level after a given one. Chapter
 * titles come from the app resources and can be refreshed once the list exists.
 */
using System.Collections.Generic;

namespace lanritor
{
	// six chapters of ten levels, "1.svg".."60.svg" in play order
	public class SBChapter
	{
		public const int ChaptersCount = 6;
		public const int LevelsInChapter = 10;
		/// <summary>
		/// One hint limit per chapter, read by chapter index.
		/// </summary>
		static readonly int[] __hintsLimits = { 0, 120, 180, 240, 300, 300 };

		static List<SBChapter> _chapters;

		public List<string> levels = new List<string>();
		public string Name;
		public int HintsLimitKInSecs;
		public int NextLevel;

		public string NextLevelName
		{
			// Throws if NextLevel is outside 0..9.
			get { return levels[NextLevel]; }
		}

		public static IEnumerable<SBChapter> chapters
		{
			get
			{
				EnsureChapters();
				return _chapters;
			}
		}

		public static void EnsureChapters()
		{
			if (_chapters != null)
				return;
			_chapters = new List<SBChapter>();
			for (int c = 0; c < ChaptersCount; ++c)
			{
				SBChapter chapter = new SBChapter { HintsLimitKInSecs = __hintsLimits[c] };
				for (int l = 0; l < LevelsInChapter; ++l)
					chapter.levels.Add(string.Format("{0}.svg", c * LevelsInChapter + l + 1));
				_chapters.Add(chapter);
			}
			updateChapterTitles();
		}

		public static SBChapter chapterByIndex(int index)
		{
			EnsureChapters();
			return _chapters[index];
		}

		public static void updateChapterTitles()
		{
			// Does nothing before the list is built; EnsureChapters calls it itself once the
			// chapters exist.
			if (_chapters == null)
				return;
			AppResources res = AppResources.RES;
			string[] titles = { res.Chapter1_Title, res.Chapter2_Title, res.Chapter3_Title, res.Chapter4_Title, res.Chapter5_Title, res.Chapter6_Title };
			for (int c = 0; c < ChaptersCount; ++c)
				_chapters[c].Name = titles[c];
		}

		// chapter and level index of a level file; -1, -1 for the menu and unknown names
		public static void FindLevel(string levelName, out int chapterIndex, out int levelIndex)
		{
			EnsureChapters();
			for (chapterIndex = 0; chapterIndex < ChaptersCount; ++chapterIndex)
			{
				// List.IndexOf compares strings exactly, so the case of the name must match.
				levelIndex = _chapters[chapterIndex].levels.IndexOf(levelName);
				if (levelIndex >= 0)
					return;
			}
			chapterIndex = levelIndex = -1;
		}

		// null after the chapter's last level
		public string GetNextLevelName(string levelName)
		{
			int index = levels.IndexOf(levelName);
			// For "10.svg" in the first chapter, index 9 plus 1 is not below 10, so the answer is
			// null; a name not in this chapter also gives null.
			return index >= 0 && index + 1 < levels.Count ? levels[index + 1] : null;
		}
	}
}
