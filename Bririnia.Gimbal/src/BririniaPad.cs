/*
 * Bridges player one's XNA gamepad to a packed button bitmask. Buttons are OR'd into one int,
 * single bits are tested back out as pressed or released, and the thumbstick-direction and trigger
 * bits are rebuilt into digital stick vectors and trigger values. Every stick or trigger produced
 * from a mask is therefore all-or-nothing, with no analog range in between.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public static class BririniaPad
    {
        /// <summary>
        /// Reads only PlayerIndex.One and wraps the raw XNA state.
        /// </summary>
        public static BririniaPadState GetState()
        {
            return new BririniaPadState(GamePad.GetState(PlayerIndex.One));
        }

        /// <summary>
        /// ORs each flag into one int. For example, A and B together give (int)A | (int)B. An empty
        /// array yields 0, and duplicate flags have no further effect.
        /// </summary>
        internal static int CombineButtons(Buttons[] buttons)
        {
            int combinedInt = 0;
            foreach (Buttons b in buttons)
            {
                combinedInt |= (int)b;
            }

            return combinedInt;
        }

        /// <summary>
        /// The bitwise AND counts as pressed if any bit of criteriaButton is set. A criteria value
        /// that combines several buttons is therefore pressed when just one of them is held.
        /// </summary>
        internal static ButtonState GetButtonFromCombinedState(Buttons combinedButtonsData, Buttons criteriaButton)
        {
            if (((int)combinedButtonsData & (int)criteriaButton) == 0)
                return ButtonState.Released;
            else
                return ButtonState.Pressed;
        }

        internal static GamePadThumbSticks GetSticksFromCombinedState(Buttons combinedButtonsData)
        {
            // Each direction bit adds a unit step on its axis. Up plus Down cancel to zero, and Up
            // plus Right give (1, 1), whose length is about 1.414 because the vector is not
            // normalized.
            Microsoft.Xna.Framework.Vector2 leftStick = Microsoft.Xna.Framework.Vector2.Zero, rightStick = Microsoft.Xna.Framework.Vector2.Zero;
            
            if (GetButtonFromCombinedState(combinedButtonsData, Buttons.LeftThumbstickUp) == ButtonState.Pressed)
                leftStick += new Microsoft.Xna.Framework.Vector2(0f, 1f);
            if (GetButtonFromCombinedState(combinedButtonsData, Buttons.LeftThumbstickDown) == ButtonState.Pressed)
                leftStick += new Microsoft.Xna.Framework.Vector2(0f, -1f);
            if (GetButtonFromCombinedState(combinedButtonsData, Buttons.LeftThumbstickLeft) == ButtonState.Pressed)
                leftStick += new Microsoft.Xna.Framework.Vector2(-1f, 0f);
            if (GetButtonFromCombinedState(combinedButtonsData, Buttons.LeftThumbstickRight) == ButtonState.Pressed)
                leftStick += new Microsoft.Xna.Framework.Vector2(1f, 0f);

            if (GetButtonFromCombinedState(combinedButtonsData, Buttons.RightThumbstickUp) == ButtonState.Pressed)
                rightStick += new Microsoft.Xna.Framework.Vector2(0f, 1f);
            if (GetButtonFromCombinedState(combinedButtonsData, Buttons.RightThumbstickDown) == ButtonState.Pressed)
                rightStick += new Microsoft.Xna.Framework.Vector2(0f, -1f);
            if (GetButtonFromCombinedState(combinedButtonsData, Buttons.RightThumbstickLeft) == ButtonState.Pressed)
                rightStick += new Microsoft.Xna.Framework.Vector2(-1f, 0f);
            if (GetButtonFromCombinedState(combinedButtonsData, Buttons.RightThumbstickRight) == ButtonState.Pressed)
                rightStick += new Microsoft.Xna.Framework.Vector2(1f, 0f);

            return new GamePadThumbSticks(leftStick, rightStick);
        }

        internal static GamePadTriggers GetTriggersFromCombinedState(Buttons combinedButtonsData)
        {
            // Each trigger is exactly 0 or 1, depending on whether its bit is set.
            float leftTrigger = 0, rightTrigger = 0;

            if (GetButtonFromCombinedState(combinedButtonsData, Buttons.LeftTrigger) == ButtonState.Pressed)
                leftTrigger += 1.0f;
            if (GetButtonFromCombinedState(combinedButtonsData, Buttons.RightTrigger) == ButtonState.Pressed)
                rightTrigger += 1.0f;

            return new GamePadTriggers(leftTrigger, rightTrigger);
        }
    }
}
