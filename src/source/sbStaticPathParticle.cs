/*
 * Plain mutable record of one particle moving along an SVG path: the path, a point index,
 * position, velocity, distance left, speed, two offsets and a direction.
 */
using LANRITORLib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Polenter.Serialization;

namespace lanritor
{
    public class sbStaticPathParticle
    {
        public FXSvgPath path;
        public int point_index;
        
        public Vector2 pos;
        public Vector2 velocity;
        public float distance_to_move;
        public float speed;
        
        public Vector2 normalOffset;
        public Vector2 offset;
        
        public int direction;
        
        /// <summary>
        /// Copies every argument into the field of the same name without checks; the path is stored
        /// as the same reference that was passed in.
        /// </summary>
        public sbStaticPathParticle(FXSvgPath pathV, int point_indexV, Vector2 posV, Vector2 velocityV, float distance_to_moveV, float speedV, Vector2 normalOffsetV, Vector2 offsetV, int directionV)
        {
            path = pathV;
            point_index = point_indexV;
            pos = posV;
            velocity = velocityV;
            distance_to_move = distance_to_moveV;
            speed = speedV;
            normalOffset = normalOffsetV;
            offset = offsetV;
            direction = directionV;
        }
    }
}
