using System;
using Sce.PlayStation.Core;

namespace lanritor
{
	// Kinematic body: game code places it (p, Angle); shapes are local to p.
	public class CPBody
	{
		public Vector2 p = Vector2.Zero;
		public float a;
		public Vector2 rot = new Vector2(1f, 0f);
		public float i = 1f;      // static forces: wind direction sign (<0 = reversed)
		public object data;       // winds: int priority (allow_crosses / onTop index)
		public int userFlag;      // 1 = rotates every step, 2 = has a permanent active rect
		public bool onScene = true;

		public float Angle
		{
			set
			{
				a = value;
				rot = new Vector2((float)Math.Cos(value), (float)Math.Sin(value));
			}
		}
	}
}
