// Stands in for XNA Framework 3.1's GraphicsDeviceManager: sizes the game's Form and its GraphicsDevice's back buffer.
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGraphicsDeviceManager
    {
        bool BeginDraw();
        void CreateDevice();
        void EndDraw();
    }

    public class GraphicsDeviceManager : IGraphicsDeviceService, IGraphicsDeviceManager, IDisposable
    {
        private readonly Game mGame;

        public GraphicsDeviceManager(Game game)
        {
            mGame = game;
            game.graphicsManager = this;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            game.Window.ClientSizeChanged += delegate
            {
                System.Drawing.Size s = mGame.Window.Form.ClientSize;
                if (GraphicsDevice != null && s.Width > 0 && s.Height > 0) GraphicsDevice.Resize(s.Width, s.Height);
            };
        }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }
        /// <summary>
        /// This is stored but never read, so no frame waits for vertical retrace, unlike XNA, which
        /// sets the device's presentation interval from it.
        /// </summary>
        public bool SynchronizeWithVerticalRetrace { get; set; }
        public GraphicsDevice GraphicsDevice { get; private set; }

        public event EventHandler DeviceCreated, DeviceDisposing, DeviceReset, DeviceResetting;

        public void CreateDevice()
        {
            PresentationParameters pp = new PresentationParameters();
            pp.BackBufferWidth = PreferredBackBufferWidth;
            pp.BackBufferHeight = PreferredBackBufferHeight;
            pp.IsFullScreen = IsFullScreen;
            GraphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, DeviceType.Hardware, mGame.Window.Handle, pp);
            ApplyChanges();
            if (DeviceCreated != null) DeviceCreated(this, EventArgs.Empty);
        }

        public void ApplyChanges()
        {
            if (GraphicsDevice == null) return;
            if (DeviceResetting != null) DeviceResetting(this, EventArgs.Empty);
            Form f = mGame.Window.Form;
            GraphicsDevice.PresentationParameters.IsFullScreen = IsFullScreen;
            if (IsFullScreen)
            {
                f.FormBorderStyle = FormBorderStyle.None;
                // Full screen here only makes the Form borderless and screen-sized. The back
                // buffer keeps the preferred size and Blit stretches it, unlike XNA, which
                // switches the display mode.
                f.Bounds = Screen.PrimaryScreen.Bounds;
            }
            else
            {
                if (f.FormBorderStyle == FormBorderStyle.None) f.FormBorderStyle = FormBorderStyle.FixedSingle;
                f.ClientSize = new System.Drawing.Size(PreferredBackBufferWidth, PreferredBackBufferHeight);
            }
            GraphicsDevice.Resize(PreferredBackBufferWidth, PreferredBackBufferHeight);
            if (DeviceReset != null) DeviceReset(this, EventArgs.Empty);
        }

        public void ToggleFullScreen()
        {
            IsFullScreen = !IsFullScreen;
            ApplyChanges();
        }

        public bool BeginDraw() { return GraphicsDevice != null; }
        public void EndDraw() { GraphicsDevice.Present(); }

        public void Dispose()
        {
            if (GraphicsDevice == null) return;
            if (DeviceDisposing != null) DeviceDisposing(this, EventArgs.Empty);
            GraphicsDevice.Dispose();
        }
    }
}
