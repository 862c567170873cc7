/*
 * Reads a whitespace-separated text map once, at construction, into two dictionaries keyed by
 * sprite name, then answers lookups for a sprite's atlas file and rectangle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Sce.PlayStation.Core.Imaging;

namespace lanritor
{
	// sprite name -> atlas file and rect (atlas pixels, origin top-left); one "name atlas x y w h" a line
	public class SBSpriteMap
	{
		Dictionary<string, string> _atlases = new Dictionary<string, string>();
		Dictionary<string, ImageRect> _rects = new Dictionary<string, ImageRect>();

		public SBSpriteMap(string path)
		{
			using (StreamReader reader = new StreamReader(SBResource.OpenStream(path)))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					// Splitting on null with RemoveEmptyEntries breaks on any run of whitespace,
					// so blank lines give no fields and are skipped.
					string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					if (f.Length == 0 || f[0].StartsWith("#"))
						continue;
					// A repeated name overwrites the earlier entry; a line with fewer than six
					// fields, or a field that is not an integer, throws.
					_atlases[f[0]] = f[1];
					_rects[f[0]] = new ImageRect(int.Parse(f[2], CultureInfo.InvariantCulture), int.Parse(f[3], CultureInfo.InvariantCulture),
						int.Parse(f[4], CultureInfo.InvariantCulture), int.Parse(f[5], CultureInfo.InvariantCulture));
				}
			}
		}

		public ImageRect rectForNamedSprite(string name)
		{
			// An unknown name throws KeyNotFoundException.
			return _rects[name];
		}

		public string atlasForNamedSprite(string name)
		{
			return _atlases[name];
		}
	}
}
