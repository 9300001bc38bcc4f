// Stands in for XNA Framework 3.1's GamePad: no pad is ever connected; states built from data keep their buttons.
namespace Microsoft.Xna.Framework.Input
{
    [System.Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, LeftShoulder = 256, RightShoulder = 512,
        A = 4096, B = 8192, X = 16384, Y = 32768,
        LeftThumbstickLeft = 2097152, RightTrigger = 4194304, LeftTrigger = 8388608,
        RightThumbstickUp = 16777216, RightThumbstickDown = 33554432, RightThumbstickRight = 67108864, RightThumbstickLeft = 134217728,
        LeftThumbstickUp = 268435456, LeftThumbstickDown = 536870912, LeftThumbstickRight = 1073741824
    }

    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick) : this() { Left = leftThumbstick; Right = rightThumbstick; }
        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    public struct GamePadTriggers
    {
        public GamePadTriggers(float leftTrigger, float rightTrigger) : this() { Left = leftTrigger; Right = rightTrigger; }
        public float Left { get; private set; }
        public float Right { get; private set; }
    }

    public struct GamePadButtons
    {
        internal readonly Buttons Pressed;
        public GamePadButtons(Buttons buttons) { Pressed = buttons; }
    }

    public struct GamePadDPad
    {
        internal readonly Buttons Pressed;

        public GamePadDPad(ButtonState upValue, ButtonState downValue, ButtonState leftValue, ButtonState rightValue)
        {
            Pressed = (upValue == ButtonState.Pressed ? Buttons.DPadUp : 0) | (downValue == ButtonState.Pressed ? Buttons.DPadDown : 0)
                | (leftValue == ButtonState.Pressed ? Buttons.DPadLeft : 0) | (rightValue == ButtonState.Pressed ? Buttons.DPadRight : 0);
        }
    }

    public struct GamePadState
    {
        public GamePadState(GamePadThumbSticks thumbSticks, GamePadTriggers triggers, GamePadButtons buttons, GamePadDPad dPad)
            : this()
        {
            ThumbSticks = thumbSticks;
            Triggers = triggers;
            Buttons = buttons;
            DPad = dPad;
            IsConnected = true;
        }

        public bool IsConnected { get; private set; }
        public GamePadThumbSticks ThumbSticks { get; private set; }
        public GamePadTriggers Triggers { get; private set; }
        public GamePadButtons Buttons { get; private set; }
        public GamePadDPad DPad { get; private set; }

        /// <summary>
        /// Only flags given in the buttons and D-pad count. Trigger and thumbstick buttons are not
        /// derived from the Triggers or ThumbSticks values as in XNA.
        /// </summary>
        public bool IsButtonDown(Buttons button) { return button != 0 && ((Buttons.Pressed | DPad.Pressed) & button) == button; }
        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }
    }

    public static class GamePad
    {
        /// <summary>
        /// This returns a default state with IsConnected false and nothing pressed, whatever pad is
        /// plugged in, where XNA reads the controller.
        /// </summary>
        public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }
    }
}

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }
}
