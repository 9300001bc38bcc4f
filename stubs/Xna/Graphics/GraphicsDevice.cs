// Stands in for XNA Framework 3.1's GraphicsDevice: a System.Drawing back Bitmap shown on the game's Form at Present.
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
        event EventHandler DeviceCreated, DeviceDisposing, DeviceReset, DeviceResetting;
    }

    public enum DeviceType { Hardware = 1, Reference = 2, NullReference = 4 }
    public enum SurfaceFormat { Color = 1 }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public int BackBufferCount { get; set; }
        public bool IsFullScreen { get; set; }
    }

    public class GraphicsDevice : IDisposable
    {
        private readonly GameForm mForm;
        internal System.Drawing.Bitmap Back;
        internal System.Drawing.Graphics BackGraphics;
        internal RenderTarget2D Target;

        public GraphicsDevice(GraphicsAdapter adapter, DeviceType deviceType, IntPtr renderWindowHandle, PresentationParameters presentationParameters)
        {
            PresentationParameters = presentationParameters;
            // The adapter and device type are ignored. Present shows frames only when the handle
            // belongs to a GameForm of this program, so any other window gets nothing.
            if (renderWindowHandle != IntPtr.Zero) mForm = Control.FromHandle(renderWindowHandle) as GameForm;
            Resize(presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
        }

        public PresentationParameters PresentationParameters { get; private set; }

        internal void Resize(int width, int height)
        {
            lock (this)
            {
                PresentationParameters.BackBufferWidth = width;
                PresentationParameters.BackBufferHeight = height;
                if (Back != null && Back.Width == width && Back.Height == height) return;
                FreeBack();
                if (width <= 0 || height <= 0) return;
                Back = new System.Drawing.Bitmap(width, height, PixelFormat.Format32bppArgb);
                BackGraphics = System.Drawing.Graphics.FromImage(Back);
                BackGraphics.Clear(System.Drawing.Color.Black);
            }
        }

        public void Clear(Color color)
        {
            lock (this)
            {
                if (Target != null) Target.Fill(color);
                else if (BackGraphics != null) BackGraphics.Clear(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B));
            }
        }

        /// <summary>
        /// The index is ignored and just one target is kept, where XNA holds a separate target for
        /// each index.
        /// </summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            Target = renderTarget;
        }

        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
            lock (this)
                if (Back != null) resolveTarget.CopyFrom(Back);
        }

        public void Present()
        {
            lock (this)
                if (Back != null && mForm != null) mForm.Blit(Back);
        }

        public void Dispose()
        {
            lock (this) FreeBack();
        }

        private void FreeBack()
        {
            if (BackGraphics != null) BackGraphics.Dispose();
            if (Back != null) Back.Dispose();
            Back = null;
            BackGraphics = null;
        }
    }
}
