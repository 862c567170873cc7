/*
 * Holds leaderboard settings: high-score board ID 0, a five-minute post interval, and the last
 * post time.
 */
using System;

namespace lanritor
{
    public class SBLeaderboard
    {


        public const int HighScoreLeaderboardID = 0;

        public const int PostPerMinutes = 5;
        
        static DateTime LastPostTime = DateTime.MinValue;
        

        public static void postLeaderboardResult(int leaderboardScore)
        {
        }

    }
}
