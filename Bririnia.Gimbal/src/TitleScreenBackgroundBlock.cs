/*
 * Holds the physics, size and stretchy box of one title-screen block, with no behavior of its own.
 */
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    public sealed class TitleScreenBackgroundBlock
    {
        public Physics Physics;
        public float Width;
        public float Height;
        public StretchyBox Box;
    }
}
