/*
 * Same behaviour as SBButton under a second type name, adding no members.
 */
using Polenter.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;

namespace lanritor
{
    public class SBButton2 : SBButton
	{
	}
}
