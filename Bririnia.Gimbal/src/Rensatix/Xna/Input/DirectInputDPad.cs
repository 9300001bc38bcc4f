using Microsoft.Xna.Framework.Input;

namespace Rensatix.Xna.Input
{
    /// <summary>
    /// A "D-Pad" based input
    /// </summary>
    public struct DirectInputDPad
    {
        /// <summary>
        /// Button state for up
        /// </summary>
        public ButtonState Up;
        /// <summary>
        /// Button state for right
        /// </summary>
        public ButtonState Right;
        /// <summary>
        /// Button state for down
        /// </summary>
        public ButtonState Down;
        /// <summary>
        /// Button state for left
        /// </summary>
        public ButtonState Left;

        /// <summary>
        /// Constructs a new DirectInputDPad structure.
        /// </summary>
        /// <param name="direction">DirectInput D-Pad direction</param>
        public DirectInputDPad(int direction)
        {
            Up = ButtonState.Released;
            Right = ButtonState.Released;
            Down = ButtonState.Released;
            Left = ButtonState.Released;

            // Each test is a strict range, so a diagonal such as 4500 presses both Up and Right
            // while 9000 presses only Right. Directions run from 0 to 35999; a centred hat
            // reports -1 (or 65535), which lies outside every range and presses nothing.
            if ((27000 < direction && direction < 36000) || (0 <= direction && direction < 9000))
            {
                Up = ButtonState.Pressed;
            }
            if (0 < direction && direction < 18000)
            {
                Right = ButtonState.Pressed;
            }
            if (9000 < direction && direction < 27000)
            {
                Down = ButtonState.Pressed;
            }
            if (18000 < direction && direction < 36000)
            {
                Left = ButtonState.Pressed;
            }
        }
    }
}
