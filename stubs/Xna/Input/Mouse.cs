// Stands in for XNA Framework 3.1's Mouse: the state of the game window's real mouse events.
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released, Pressed }

    public struct MouseState
    {
        public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton, ButtonState xButton1, ButtonState xButton2)
            : this()
        {
            X = x;
            Y = y;
            ScrollWheelValue = scrollWheel;
            LeftButton = leftButton;
            MiddleButton = middleButton;
            RightButton = rightButton;
            XButton1 = xButton1;
            XButton2 = xButton2;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int ScrollWheelValue { get; private set; }
        public ButtonState LeftButton { get; private set; }
        public ButtonState MiddleButton { get; private set; }
        public ButtonState RightButton { get; private set; }
        public ButtonState XButton1 { get; private set; }
        public ButtonState XButton2 { get; private set; }
    }

    public static class Mouse
    {
        private static readonly object sLock = new object();
        private static int sX, sY, sWheel;
        private static MouseButtons sButtons;

        /// <summary>
        /// Gives back only what Moved, Button and Wheel last recorded under the lock; XNA's
        /// Mouse.GetState instead reads the cursor and buttons from the system.
        /// </summary>
        public static MouseState GetState()
        {
            lock (sLock)
                return new MouseState(sX, sY, sWheel, Get(MouseButtons.Left), Get(MouseButtons.Middle), Get(MouseButtons.Right), Get(MouseButtons.XButton1), Get(MouseButtons.XButton2));
        }

        public static void SetPosition(int x, int y)
        {
            Moved(x, y);
            GameWindow w = GameWindow.Current;
            if (w != null && w.Form.IsHandleCreated) Cursor.Position = w.Form.PointToScreen(new System.Drawing.Point(x, y));
        }

        private static ButtonState Get(MouseButtons b) { return (sButtons & b) != 0 ? ButtonState.Pressed : ButtonState.Released; }

        internal static void Moved(int x, int y)
        {
            lock (sLock) { sX = x; sY = y; }
        }

        internal static void Button(MouseButtons b, bool down)
        {
            lock (sLock) sButtons = down ? sButtons | b : sButtons & ~b;
        }

        internal static void Wheel(int delta)
        {
            lock (sLock) sWheel += delta;
        }
    }
}
