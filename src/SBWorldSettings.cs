/*
 * Plain holder for ground friction, gravity value, width and height as public floats; it has no
 * logic, and callers read and write the fields directly.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using lanritor;

namespace lanritor {
    public class SBWorldSettings {
        public float ground_friction;
        public float gravity_value;

        public float width;
        public float height;
    }

}
