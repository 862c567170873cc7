/*
 * Keeps one cached progress record read from an XML file under the documents folder, falling back
 * to a fresh record when reading fails. Completion calls merge each result into a per-level
 * statistic, keeping only the best stars, score and time, separately for normal and antigravity
 * play, and the totals are summed from those entries. Save writes the whole record back with the
 * same serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace lanritor
{
	// settings, level results, resume state and achievement counters; SETTINGS.DocumentsPath + "progress.xml"
	public class SBUserProgressData
	{
		static SBUserProgressData _instance;
		string _path;

		public bool SoundOff { get; set; }
		public bool MusicOff { get; set; }
		public bool AntigravityMode { get; set; }
		// the hints purchase: the store answers unpaid, so it is never read from the file; only a test may set it
		[XmlIgnore]
		public bool UnimitedHints { get; internal set; }
		public SBUserStateBeforeExit UserStateBeforeExit { get; set; }
		public List<SBLevelStatistic> Levels { get; set; } = new List<SBLevelStatistic>();

		public int UsedGravityButtons { get; set; }
		public int UsedFans { get; set; }
		public int UsedMagnets { get; set; }
		public int OilSpilled { get; set; }
		public int OilColored { get; set; }
		public int OilFeeded { get; set; }
		public int CompletedLevelsWithoutHints { get; set; }
		public int CompletedLevelsWithNoHintsSolutions { get; set; }

		// loaded at first use, and again when the documents folder has changed
		public static SBUserProgressData instance()
		{
			string path = SETTINGS.DocumentsPath + "progress.xml";
			// The cached record is replaced whenever SETTINGS.DocumentsPath now names another
			// file, so a record read for one folder is not saved into another.
			if (_instance == null || _instance._path != path)
			{
				try
				{
					using (FileStream stream = File.OpenRead(path))
						_instance = (SBUserProgressData)new XmlSerializer(typeof(SBUserProgressData)).Deserialize(stream);
				}
				catch (Exception)
				{
					// Any failure, from a missing file to broken XML, leaves a fresh empty record;
					// nothing is written until Save.
					_instance = new SBUserProgressData();
				}
				// _path is private and so not part of the XML; it is set here after loading, and
				// Save writes to it.
				_instance._path = path;
			}
			return _instance;
		}

		public void Save()
		{
			// Creates the folder first, so a first save works even before Documents exists.
			Directory.CreateDirectory(Path.GetDirectoryName(_path));
			using (FileStream stream = File.Create(_path))
				new XmlSerializer(typeof(SBUserProgressData)).Serialize(stream, this);
		}

		public SBLevelStatistic LevelStatistic(string levelName)
		{
			foreach (SBLevelStatistic stat in Levels)
				if (string.Equals(stat.Name, levelName, StringComparison.OrdinalIgnoreCase))
					return stat;
			return null;
		}

		SBLevelStatistic statisticFor(string levelName)
		{
			SBLevelStatistic stat = LevelStatistic(levelName);
			if (stat == null)
			{
				// New entries are stored in lower case; lookups ignore case anyway.
				stat = new SBLevelStatistic { Name = levelName.ToLowerInvariant() };
				Levels.Add(stat);
			}
			return stat;
		}

		// levelIndex: chapter * SBChapter.LevelsInChapter + level (the level is known by name)
		public void LevelCompleteWithStat(sbLevelCompleteStat result, int levelIndex)
		{
			SBLevelStatistic stat = statisticFor(result.levelName);
			// Stars and score keep the best ever; time keeps the lowest, and because Time starts
			// at int.MaxValue the first completion always sets it.
			stat.Stars = Math.Max(stat.Stars, result.stars);
			stat.Score = Math.Max(stat.Score, result.score);
			stat.Time = Math.Min(stat.Time, result.time);
		}

		public void AntigravityLevelCompleteWithStat(sbLevelCompleteStat result, int levelIndex)
		{
			SBLevelStatistic stat = statisticFor(result.levelName);
			stat.StarsAntigravity = Math.Max(stat.StarsAntigravity, result.stars);
			stat.ScoreAntigravity = Math.Max(stat.ScoreAntigravity, result.score);
			// A stored 0 cannot go through Min as the normal time does, so the first result
			// replaces it and later ones only when faster.
			if (stat.TimeAntigravity <= 0 || result.time < stat.TimeAntigravity)
				stat.TimeAntigravity = result.time;
		}

		public bool CompletedLevel(string levelName)
		{
			SBLevelStatistic stat = LevelStatistic(levelName);
			// Counts as completed only once a normal-mode result with at least one star is
			// recorded.
			return stat != null && stat.Stars > 0;
		}

		public bool CompletedAntigravityLevel(string levelName)
		{
			SBLevelStatistic stat = LevelStatistic(levelName);
			return stat != null && stat.StarsAntigravity > 0;
		}

		public int TotalStars
		{
			get
			{
				int stars = 0;
				foreach (SBLevelStatistic stat in Levels)
					stars += stat.Stars;
				return stars;
			}
		}

		public int TotalScore()
		{
			int score = 0;
			foreach (SBLevelStatistic stat in Levels)
				score += stat.Score + stat.ScoreAntigravity;
			return score;
		}
	}
}
