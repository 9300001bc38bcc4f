using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// The textured line of the controls editor; the drawing itself is LINE's.
    /// </summary>
    public sealed class LineDrawingPrimitive
    {
        LINE mLine;

        public LineDrawingPrimitive(string baseTextureName, bool endCapped)
        {
            mLine = new LINE(baseTextureName, endCapped);
        }

        public void LoadContent()
        {
            mLine.LoadContent();
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 a, Vector2 b, float scale, Color currColor)
        {
            mLine.Draw(spriteBatch, a, b, scale, currColor);
        }
    }
}
