// Stand-in for the PSM SDK (Sce.PlayStation.Core.Input): touch screen and gamepad read from standard input
// (one line a frame, see README.md); SystemEvents.CheckEvents advances the frame. Not Sony's code.
using System;
using System.Collections.Generic;

namespace Sce.PlayStation.Core.Input
{
	[Flags]
	public enum GamePadButtons
	{
		Left = 1 << 0, Up = 1 << 1, Right = 1 << 2, Down = 1 << 3,
		Square = 1 << 4, Triangle = 1 << 5, Circle = 1 << 6, Cross = 1 << 7,
		Start = 1 << 8, Select = 1 << 9, L = 1 << 10, R = 1 << 11, Back = 1 << 17,
	}

	public struct GamePadData
	{
		public GamePadButtons Buttons;
		public GamePadButtons ButtonsDown;
		public float AnalogLeftX;
		public float AnalogLeftY;
		public float AnalogRightX;
		public float AnalogRightY;
	}

	public static class GamePad
	{
		internal static GamePadData data;

		public static GamePadData GetData(int deviceIndex) { return data; }
	}

	public enum TouchStatus { Down, Up, Move }

	// X, Y from -0.5 to 0.5 over the screen, origin at its centre, Y down.
	public struct TouchData
	{
		public float X;
		public float Y;
		public TouchStatus Status;
	}

	public static class Touch
	{
		internal static List<TouchData> data = new List<TouchData>();

		public static List<TouchData> GetData(int deviceIndex) { return data; }
	}
}
