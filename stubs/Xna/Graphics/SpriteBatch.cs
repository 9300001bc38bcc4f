// Stands in for XNA Framework 3.1's SpriteBatch: paints with System.Drawing only each sprite's outline and each string's text.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    public enum SaveStateMode { None, SaveState }
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 256 }

    public class SpriteBatch : IDisposable
    {
        private Matrix mTransform = Matrix.Identity;

        public SpriteBatch(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public void Begin() { Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Matrix.Identity); }
        public void Begin(SpriteBlendMode blendMode) { Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None, Matrix.Identity); }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { Begin(blendMode, sortMode, stateMode, Matrix.Identity); }
        /// <summary>
        /// Only the matrix is kept. Blend, sort and state modes are ignored, and a second Begin
        /// without End does not throw InvalidOperationException as it does in XNA.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix) { mTransform = transformMatrix; }
        /// <summary>
        /// Each Draw and DrawString paints at once, so End flushes nothing and no depth or texture
        /// sorting ever happens, unlike XNA's batch.
        /// </summary>
        public void End() { }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Draw(texture, destinationRectangle, null, color, 0f, Vector2.Zero, SpriteEffects.None, 0f);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            Draw(texture, destinationRectangle, sourceRectangle, color, 0f, Vector2.Zero, SpriteEffects.None, 0f);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            Rectangle src = Source(texture, sourceRectangle);
            Outline(src, destinationRectangle.X, destinationRectangle.Y, rotation, origin,
                src.Width == 0 ? 0 : destinationRectangle.Width / (float)src.Width, src.Height == 0 ? 0 : destinationRectangle.Height / (float)src.Height, color);
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            Draw(texture, position, null, color, 0f, Vector2.Zero, new Vector2(1f, 1f), SpriteEffects.None, 0f);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            Draw(texture, position, sourceRectangle, color, 0f, Vector2.Zero, new Vector2(1f, 1f), SpriteEffects.None, 0f);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Draw(texture, position, sourceRectangle, color, rotation, origin, new Vector2(scale, scale), effects, layerDepth);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            Outline(Source(texture, sourceRectangle), position.X, position.Y, rotation, origin, scale.X, scale.Y, color);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            DrawString(spriteFont, text, position, color, 0f, Vector2.Zero, new Vector2(1f, 1f), SpriteEffects.None, 0f);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            DrawString(spriteFont, text, position, color, rotation, origin, new Vector2(scale, scale), effects, layerDepth);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            lock (GraphicsDevice)
            {
                System.Drawing.Graphics g = Target();
                if (g == null) return;
                using (SolidBrush brush = new SolidBrush(ToDrawing(color)))
                {
                    g.Transform = Place(position.X, position.Y, rotation, origin, scale.X, scale.Y);
                    g.DrawString(text, spriteFont.Font, brush, 0f, 0f, SpriteFont.Format);
                    g.ResetTransform();
                }
            }
        }

        public void Dispose() { }

        private static Rectangle Source(Texture2D texture, Rectangle? sourceRectangle)
        {
            return sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
        }

        /// <summary>
        /// Only the source rectangle's outline is stroked, in the tint color. The texture's pixels,
        /// SpriteEffects flips and layerDepth are never used, where XNA draws the texels.
        /// </summary>
        private void Outline(Rectangle src, float x, float y, float rotation, Vector2 origin, float sx, float sy, Color color)
        {
            lock (GraphicsDevice)
            {
                System.Drawing.Graphics g = Target();
                if (g == null) return;
                PointF[] corners = { new PointF(0, 0), new PointF(src.Width, 0), new PointF(src.Width, src.Height), new PointF(0, src.Height) };
                using (System.Drawing.Drawing2D.Matrix m = Place(x, y, rotation, origin, sx, sy))
                    m.TransformPoints(corners);
                using (Pen pen = new Pen(ToDrawing(color)))
                    g.DrawPolygon(pen, corners);
            }
        }

        private System.Drawing.Graphics Target()
        {
            // While a render target is set, every Draw and DrawString call draws nothing, where
            // XNA would draw into that target.
            return GraphicsDevice.Target == null ? GraphicsDevice.BackGraphics : null;
        }

        private System.Drawing.Drawing2D.Matrix Place(float x, float y, float rotation, Vector2 origin, float sx, float sy)
        {
            Matrix t = mTransform;
            // Only the 2D part of the transform is used; the Z terms of the matrix are dropped,
            // unlike XNA's full matrix.
            System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix(t.M11, t.M12, t.M21, t.M22, t.M41, t.M42);
            m.Translate(x, y);
            m.Rotate(rotation * 180f / (float)Math.PI);
            m.Scale(sx == 0 ? 1e-6f : sx, sy == 0 ? 1e-6f : sy);
            m.Translate(-origin.X, -origin.Y);
            return m;
        }

        private static System.Drawing.Color ToDrawing(Color c)
        {
            return System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
        }
    }
}
