/*
 * Writes a log message as one line to the console.
 */
using System;

namespace lanritor
{
	public static class SBLogger
	{
		public static void log(string str)
		{
			Console.WriteLine(str);
		}
	}
}
