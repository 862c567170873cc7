// Stand-in for the PSM SDK (Sce.PlayStation.Core.Environment): the system's event pump, fed by standard input. Not Sony's code.
using System;
using System.IO;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		private static TextReader _reader;
		private static int _waitFrames;

		// Reads one frame of input from Console.In (`down|move|up X Y` in screen pixels, `press NAME...`,
		// `stick LX LY RX RY` (each -1..1), `wait N`, blank line = one frame). Returns false at the end of input:
		// the system closes the app.
		public static bool CheckEvents()
		{
			if (_reader != Console.In)
			{
				_reader = Console.In;
				_waitFrames = 0;
				GamePad.data = new GamePadData();
			}
			Touch.data.Clear();
			GamePadButtons last = GamePad.data.Buttons, buttons = 0;
			float[] stick = new float[4];
			if (_waitFrames > 0)
				_waitFrames--;
			else
			{
				string line = _reader.ReadLine();
				if (line == null)
					return false;
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				string cmd = w.Length > 0 ? w[0] : "";
				if (cmd == "wait")
					_waitFrames = int.Parse(w[1]) - 1;
				else if (cmd == "press")
					for (int i = 1; i < w.Length; i++)
						buttons |= Enum.Parse<GamePadButtons>(w[i], true);
				else if (cmd == "stick")
					for (int i = 0; i < 4; i++)
						stick[i] = float.Parse(w[i + 1], System.Globalization.CultureInfo.InvariantCulture);
				else if (cmd == "down" || cmd == "move" || cmd == "up")
					Touch.data.Add(new TouchData {
						X = float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) / GraphicsContext.ScreenWidth - 0.5f,
						Y = float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture) / GraphicsContext.ScreenHeight - 0.5f,
						Status = cmd == "down" ? TouchStatus.Down : cmd == "move" ? TouchStatus.Move : TouchStatus.Up });
			}
			GamePad.data = new GamePadData { Buttons = buttons, ButtonsDown = buttons & ~last,
				AnalogLeftX = stick[0], AnalogLeftY = stick[1], AnalogRightX = stick[2], AnalogRightY = stick[3] };
			return true;
		}
	}
}
