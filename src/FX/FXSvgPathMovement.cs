using Sce.PlayStation.Core;

namespace lanritor
{
	// Moves pos back and forth along a movement path (<path type="movement">, one line in every level) at its
	// `speed` attribute (game units per second, default 30).
	public class FXSvgPathMovement
	{
		const float DEFAULT_SPEED = 30;

		public Vector2 pos;
		FXSvgPath _path;
		float _speed;
		float _travelled;

		public FXSvgPathMovement(FXSvgPath path)
		{
			_path = path;
			_speed = path.floatAttributeValue("speed", DEFAULT_SPEED);
			pos = path.points[0];
		}

		public void Update(float dt)
		{
			// Only the first segment is used, so the path needs at least two points or
			// distances[0] throws.
			float length = _path.distances[0];
			_travelled = (_travelled + _speed * dt) % (2 * length);
			// Example: length 10, travelled 14 puts pos at 2·10 − 14 = 6 units from points[0],
			// heading back.
			pos = _path.points[0] + _path.directions[0] * (_travelled <= length ? _travelled : 2 * length - _travelled);
		}
	}
}
