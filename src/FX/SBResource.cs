/*
 * Turns a project-relative path into an embedded manifest resource name and opens or fully reads
 * that resource from the executing assembly.
 */
using System;
using System.IO;
using System.Reflection;

namespace lanritor
{
	class SBResource
	{
		public static Stream OpenStream(string filePath)
		{
			// Both slash kinds become dots: "data/levels/1.xml" maps to
			// "lanritor.data.levels.1.xml".
			string assemblyResourcePath = "lanritor." + filePath.Replace("/", ".").Replace("\\", ".");
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyResourcePath);
		}

		public static byte[] ReadResource(string filePath)
		{
			string assemblyResourcePath = "lanritor." + filePath.Replace("/", ".").Replace("\\", ".");

			using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyResourcePath)) {

				// Allocates the stream's full Length and reads it in one Read call.
				byte[] buffer = new byte[stream.Length];
				stream.Read(buffer, 0, (int)stream.Length);
				return buffer;
			}
		}
	}
}
