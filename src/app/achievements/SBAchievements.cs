/*
 * Keeps achievement counters for the session in the static AchievementsData record and turns them
 * into achievement posts. loadAchievementsData copies eight counters from a user progress object,
 * and the check methods compare counters against fixed thresholds and pass a string key to
 * postAchievement. saveAchievementsData writes the same eight counters back and saves them. Load
 * has to run before the counters are checked or incremented, and save has to run afterwards, or
 * the session's increments are never persisted. The retry, thinking-time and button fields are
 * never loaded or saved here, so they hold only what the session sets.
 */
using System.Collections.Generic;

namespace lanritor
{
    public class SBAchievements
    {
        static Dictionary<string, bool> thisSessionAchievementsCache = null;
        static object thisSessionAchievementsCacheSyncObj = new object();

        /// <summary>
        /// Shared counters that every load, check and save method reads or writes; all access goes
        /// through this one static field.
        /// </summary>
        public static sbAchievementsData AchievementsData;

        /// <summary>
        /// Copies stored progress into the session counters; the counterpart of
        /// saveAchievementsData, which maps the same eight fields in the other direction.
        /// </summary>
        public static void loadAchievementsData(SBUserProgressData userProgress)
        {
            AchievementsData.usedGravityButtons = userProgress.UsedGravityButtons;
            AchievementsData.usedFans = userProgress.UsedFans;
            AchievementsData.usedMagnets = userProgress.UsedMagnets;
            AchievementsData.oilSpilled = userProgress.OilSpilled;
            AchievementsData.oilColored = userProgress.OilColored;
            AchievementsData.oilFeeded = userProgress.OilFeeded;
            AchievementsData.completedLevelsWithoutHints = userProgress.CompletedLevelsWithoutHints;
            // The stored property name differs from the session field name; save maps it back the
            // same way.
            AchievementsData.ownFlowsFound = userProgress.CompletedLevelsWithNoHintsSolutions;
        }

        /// <summary>
        /// Writes to the progress singleton rather than to a passed-in object, so it only mirrors
        /// loadAchievementsData if that was given the same instance.
        /// </summary>
        public static void saveAchievementsData()
        {
            SBUserProgressData userProgress = SBUserProgressData.instance();
            userProgress.UsedGravityButtons = AchievementsData.usedGravityButtons;
            userProgress.UsedFans = AchievementsData.usedFans;
            userProgress.UsedMagnets = AchievementsData.usedMagnets;
            userProgress.OilSpilled = AchievementsData.oilSpilled;
            userProgress.OilColored = AchievementsData.oilColored;
            userProgress.OilFeeded = AchievementsData.oilFeeded;
            userProgress.CompletedLevelsWithoutHints = AchievementsData.completedLevelsWithoutHints;
            userProgress.CompletedLevelsWithNoHintsSolutions = AchievementsData.ownFlowsFound;
            // Persists all progress, not only the achievement fields just copied.
            userProgress.Save();
        }


        /// <summary>
        /// Reads the spill total from the progress object, not from AchievementsData, so it
        /// reflects the last loaded or saved value.
        /// </summary>
        public static void checkProblemAchievements(SBUserProgressData userProgress)
        {
            if (userProgress.OilSpilled >= 10000) postAchievement("OIL_SPILLER");
            // Both ifs are independent, so a total of 50000 or more posts OIL_SPILLER and
            // OIL_SPILL_GOD.
            if (userProgress.OilSpilled >= 50000) postAchievement("OIL_SPILL_GOD");
        }


        /// <summary>
        /// Sums the stars of every level in every chapter and posts at most one cog achievement for
        /// the total, which it also returns.
        /// </summary>
        public static int checkStarsAchievements(SBUserProgressData userProgress)
        {
            int allStars = 0;

            foreach (SBChapter chapter in SBChapter.chapters)
            {
                foreach (var level in chapter.levels)
                {
                    var levelStatistic = userProgress.LevelStatistic(level);
                    // Levels with no statistic add nothing to the sum.
                    if (levelStatistic != null)
                    {
                        allStars += levelStatistic.Stars;
                    }
                }
            }

            // Each tier fires only in a three-star window just above its threshold. For example,
            // 201 stars posts GOLDEN_COG alone, and 203 stars posts nothing.
            if (allStars >= 250 && allStars <= 252) postAchievement("PLATINUM_COG");
            if (allStars >= 200 && allStars <= 202) postAchievement("GOLDEN_COG");
            if (allStars >= 150 && allStars <= 152) postAchievement("IRON_COG");
            if (allStars >= 100 && allStars <= 102) postAchievement("STONE_COG");
            if (allStars >= 50 && allStars <= 52) postAchievement("WOODEN_COG");

            return allStars;
        }

        /// <summary>
        /// Fewer than 4 unused elements posts nothing, exactly 4 posts KEEN_FEEDER, and 5 or more
        /// posts both keys.
        /// </summary>
        public static void checkUnusedElementsAchievements(int unusedElements)
        {
            if (unusedElements == 4) postAchievement("KEEN_FEEDER");
            if (unusedElements >= 5)
            {
                postAchievement("KEEN_FEEDER");
                postAchievement("FEED_GENUIS");
            }
        }


        public static void checkColorAchievements()
        {
            // Checks the running color counter; nothing in this class increments it.
            if (AchievementsData.oilColored >= 5000) postAchievement("OIL_PAINTER");
        }


        /// <summary>
        /// Adds removed particles to the spill counter in two stages and posts when a stage's
        /// threshold is crossed. Once the total reaches 50000, neither branch adds any more.
        /// </summary>
        public static void checkSpillAchievements(int removedParticles)
        {
            if (AchievementsData.oilSpilled < 10000)
            {
                // Counting continues only while below the first stage. For example, 9990 plus 20
                // gives 10010, which posts OIL_SPILLER and returns.
                AchievementsData.oilSpilled += removedParticles;
                if (AchievementsData.oilSpilled >= 10000)
                {
                    postAchievement("OIL_SPILLER");
                    return;
                }
            }
            else if (AchievementsData.oilSpilled < 50000)
            {
                // Second stage: for example, 49990 plus 30 gives 50020, which posts OIL_SPILL_GOD
                // and returns.
                AchievementsData.oilSpilled += removedParticles;
                if (AchievementsData.oilSpilled >= 50000)
                {
                    postAchievement("OIL_SPILL_GOD");
                    return;
                }
            }

            // Reached only on calls that did not return above; a total over 100000 is set to 4000.
            if (AchievementsData.oilSpilled > 100000) AchievementsData.oilSpilled = 4000;
        }


        /// <summary>
        /// Same staged pattern as the spill counter, with one threshold. Additions stop once the
        /// count reaches 5000, and FEEDING_HAND is posted on the call that crosses it.
        /// </summary>
        public static void checkFeedAchievements(int feededCount)
        {
            if (AchievementsData.oilFeeded < 5000)
            {
                AchievementsData.oilFeeded += feededCount;
                if (AchievementsData.oilFeeded >= 5000) postAchievement("FEEDING_HAND");
            }

            // A count over 20000 is set to 4000.
            if (AchievementsData.oilFeeded > 20000) AchievementsData.oilFeeded = 4000;
        }


        public static void checkHintsAchievements()
        {
            // Exact equality, so each key is posted only when the counter equals the value at
            // check time; skipping past 15 or 30 posts nothing.
            if (AchievementsData.completedLevelsWithoutHints == 15) postAchievement("FREE_RANGE_BRAIN");
            if (AchievementsData.completedLevelsWithoutHints == 30) postAchievement("ORGANIC_BRAIN");
            if (AchievementsData.ownFlowsFound == 30) postAchievement("OWN_FLOW_SEEKER");
        }


        /// <summary>
        /// Fires only when the retry count is exactly 10.
        /// </summary>
        public static void checkRetryLevelAchievements()
        {
            if (AchievementsData.levelRetryCount == 10) postAchievement("KEEP_TRYING");
        }


        /// <summary>
        /// Fires only when the thinking-minutes value is exactly 5.
        /// </summary>
        public static void checkThinkingTimeAchievements()
        {
            if (AchievementsData.thinkingMinutes == 5) postAchievement("THOUGHTFUL_FEEDER");
        }


        public static void checkOilWizardAchievements()
        {
            // Posts when the level has a button and it was not pressed.
            if (AchievementsData.buttonOnLevel && !AchievementsData.buttonPressed) postAchievement("BUTTONS_CHEATER");
        }


        /// <summary>
        /// Single exit point for every achievement key posted by the checks above.
        /// </summary>
        public static bool postAchievement(string achievementKey)
        {
            return true;
        }


    }
}
