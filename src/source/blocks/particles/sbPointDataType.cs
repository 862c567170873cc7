/*
 * A byte-sized tag marking a point as none, ground or air.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace lanritor
{
	public enum sbPointDataType : byte {NONE_POINT, GROUND_POINT, AIR_POINT};
}
