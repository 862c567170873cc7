using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

namespace lanritor
{
	// Ground map of a level: a PNG stretched over the world (alpha > 127 = ground), world y-up.
	public class SBLevelData
	{
		sbPointDataType[] _map;
		int _w, _h;
		float _sx, _sy;

		public float friction;

		public SBLevelData(string path, SBWorldSettings ws)
		{
			friction = ws.ground_friction;
			Image img = new Image("/Application/" + path);
			img.Decode();
			_w = img.Size.Width;
			_h = img.Size.Height;
			byte[] rgba = img.ToBuffer();
			img.Dispose();

			_map = new sbPointDataType[_w * _h];
			for (int k = 0; k < _map.Length; k++)
				_map[k] = rgba[k * 4 + 3] > 127 ? sbPointDataType.GROUND_POINT : sbPointDataType.AIR_POINT;
			_sx = _w / ws.width;
			_sy = _h / ws.height;
		}

		// a point outside the image is not ground
		public bool isGround(Vector2 p)
		{
			float fx = p.X * _sx, fy = p.Y * _sy;
			return fx >= 0f && fy >= 0f && fx < _w && fy < _h
				&& _map[(_h - 1 - (int)fy) * _w + (int)fx] == sbPointDataType.GROUND_POINT;
		}

		// a custom object's area: the resolver tests every on-scene shape at its current pose, so no rect is kept
		public void AddPermanentActiveCollision(CGRect rect)
		{
		}
	}
}
