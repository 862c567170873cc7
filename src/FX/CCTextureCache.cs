using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	// Textures by path, counted by their users. A scene is built before the old one exits, so a release
	// only lowers the count; RemoveUnusedTextures (on each scene's OnEnter) disposes those nobody holds.
	public class CCTextureCache
	{
		public static readonly CCTextureCache Shared = new CCTextureCache();

		Dictionary<string, TextureInfo> _textures = new Dictionary<string, TextureInfo>();
		Dictionary<string, int> _users = new Dictionary<string, int>();

		/// <summary>
		/// Loads on the first request, with that call's mipmap flag; every call, first or not, adds
		/// one user.
		/// </summary>
		public TextureInfo AddImage(string path, bool mipmap)
		{
			TextureInfo texture;
			if (!_textures.TryGetValue(path, out texture))
			{
				texture = new TextureInfo(new Texture2D(path, mipmap));
				_textures[path] = texture;
				_users[path] = 0;
			}
			_users[path]++;
			return texture;
		}

		/// <summary>
		/// Never goes below zero; a null or unknown path is ignored.
		/// </summary>
		public void RemoveTextureByName(string path)
		{
			if (path != null && _users.ContainsKey(path) && _users[path] > 0)
				_users[path]--;
		}

		public void RemoveUnusedTextures()
		{
			// Iterates a copy of the keys, since entries are removed inside the loop.
			foreach (string path in new List<string>(_users.Keys))
			{
				if (_users[path] > 0)
					continue;
				_textures[path].Dispose();
				_textures.Remove(path);
				_users.Remove(path);
			}
		}
	}
}
