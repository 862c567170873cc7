namespace lanritor
{
	// one placed piece: its type, position and rotation (radians)
	public class SBSceneObjectState
	{
		public sbSceneObjectType type;
		public float X;
		public float Y;
		public float rotation;

		public SBSceneObjectState()
		{
		}

		public SBSceneObjectState(SBSceneObject obj)
		{
			type = obj.type;
			X = obj.pos.X;
			Y = obj.pos.Y;
			rotation = obj.rotation();
		}
	}
}
