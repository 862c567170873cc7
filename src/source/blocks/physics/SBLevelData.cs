using System.Collections.Generic;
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
		public List<CGRect> permanentActiveRects = new List<CGRect>();
		public List<CGRect> activeRects = new List<CGRect>();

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

		public sbPointDataType pointType(Vector2 p)
		{
			float fx = p.X * _sx, fy = p.Y * _sy;
			if (fx < 0f || fy < 0f || fx >= _w || fy >= _h)
				return sbPointDataType.NONE_POINT;
			return _map[(_h - 1 - (int)fy) * _w + (int)fx];
		}

		public bool isGround(Vector2 p)
		{
			return pointType(p) == sbPointDataType.GROUND_POINT;
		}

		public void AddPermanentActiveCollision(CGRect rect)
		{
			permanentActiveRects.Add(rect);
		}
	}
}
