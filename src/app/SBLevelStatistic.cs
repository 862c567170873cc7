namespace lanritor
{
	// best results of one level; Time stays high until a normal-mode completion, TimeAntigravity 0 = none
	public class SBLevelStatistic
	{
		public string Name;
		public int Stars;
		public int Score;
		public float Time = int.MaxValue;
		public int StarsAntigravity;
		public int ScoreAntigravity;
		public float TimeAntigravity;
	}
}
