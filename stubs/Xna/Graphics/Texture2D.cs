// Stands in for XNA Framework 3.1's textures and render targets: a real Color[] pixel array; nothing renders into them.
using System;
using System.Drawing.Imaging;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum TextureUsage { None = 0 }
    public enum RenderTargetUsage { DiscardContents, PreserveContents, PlatformContents }
    public enum ImageFileFormat { Bmp, Jpg, Tga, Png, Dds }

    public class Texture2D : IDisposable
    {
        internal Color[] Pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
        {
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            Pixels = new Color[width * height];
        }

        /// <summary>
        /// Level count, usage and format are ignored, so the texture always holds one level of
        /// Color pixels.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : this(graphicsDevice, width, height) { }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public string Name { get; set; }
        public bool IsDisposed { get; private set; }

        public void GetData<T>(T[] data) where T : struct { Array.Copy(Pixels, data, Pixels.Length); }
        public void SetData<T>(T[] data) where T : struct { Array.Copy(data, Pixels, Pixels.Length); }

        public void Save(string filename, ImageFileFormat format)
        {
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(Width, Height, PixelFormat.Format32bppArgb))
            {
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                    {
                        Color c = Pixels[x + y * Width];
                        b.SetPixel(x, y, System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B));
                    }
                // Only Png and Jpg get their own formats; Tga and Dds are written as BMP, unlike
                // XNA, which saves in the format asked for.
                b.Save(filename, format == ImageFileFormat.Png ? ImageFormat.Png : format == ImageFileFormat.Jpg ? ImageFormat.Jpeg : ImageFormat.Bmp);
            }
        }

        public void Dispose() { IsDisposed = true; }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height) { }

        internal void CopyFrom(System.Drawing.Bitmap back)
        {
            int w = Math.Min(Width, back.Width), h = Math.Min(Height, back.Height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    System.Drawing.Color c = back.GetPixel(x, y);
                    Pixels[x + y * Width] = new Color(c.R, c.G, c.B, c.A);
                }
        }
    }

    public class RenderTarget2D : IDisposable
    {
        private readonly Texture2D mTexture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            mTexture = new Texture2D(graphicsDevice, width, height);
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, RenderTargetUsage usage)
            : this(graphicsDevice, width, height, numberLevels, format) { }

        public int Width { get { return mTexture.Width; } }
        public int Height { get { return mTexture.Height; } }

        /// <summary>
        /// Only GraphicsDevice.Clear writes into a render target here; no sprite or text drawing
        /// ever reaches its pixels.
        /// </summary>
        internal void Fill(Color color)
        {
            for (int i = 0; i < mTexture.Pixels.Length; i++) mTexture.Pixels[i] = color;
        }

        public Texture2D GetTexture()
        {
            Texture2D t = new Texture2D(mTexture.GraphicsDevice, Width, Height);
            mTexture.Pixels.CopyTo(t.Pixels, 0);
            return t;
        }

        public void Dispose() { }
    }
}
