using Sce.PlayStation.Core.Audio;

namespace lanritor
{
	// a sound player of SBSounds: permanent ones are kept per sound id, others are disposed when stopped
	public class SBSoundPlayer
	{
		public SoundPlayer player;
		/// <summary>
		/// Permanent players are reused and never disposed by stopByInstanceID.
		/// </summary>
		public bool isPermanent;

		public SBSoundPlayer(SoundPlayer player, bool isPermanent)
		{
			this.player = player;
			this.isPermanent = isPermanent;
		}
	}
}
