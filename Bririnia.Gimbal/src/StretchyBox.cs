using System.Linq;
using MG = Microsoft.Xna.Framework.Graphics;
using M = Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A texture chunked into 3x3 parts, in which it is dynamically expanded
    /// by stretching the middle horizontal, vertical, or both dependent on sprite
    /// behavior.
    /// </summary>
    public sealed class StretchyBox
    {
        #region variables
        string mBaseTextureName;
        MG.Texture2D[,] mTextures;
        float mTopMargin, mBottomMargin, mLeftMargin, mRightMargin;
        #endregion

        #region constructor
        /// <summary>
        /// Creates a new Stretchy-Box from a base texture, which will append
        /// "_RxC" (R = row, C = column) to the base name given, such that
        /// TopLeft is from baseTextureName_1x1. Thus, textures must be named in a 
        /// ridiculous manner to render correctly.
        /// </summary>
        /// <param name="baseTextureName">The base name to grab textures for.</param>
        public StretchyBox(string baseTextureName)
        {
            mBaseTextureName = baseTextureName;
            mTextures = new MG.Texture2D[3, 3];
        }
        #endregion

        #region methods

        /// <summary>
        /// Loads the nine textures of the box and reads the margins from the corners.
        /// </summary>
        public void LoadContent()
        {
            for (int row = 1; row <= 3; row++)
            {
                for (int column = 1; column <= 3; column++)
                {
                    mTextures[row - 1, column - 1] = Utility.LoadTexture(mBaseTextureName + "_" + row.ToString() + "x" + column.ToString());
                    MG.Texture2D texture = mTextures[row - 1, column - 1];
                    if (texture != null)
                    {
                        if (row == 1 && column == 1)
                        {
                            mTopMargin = texture.Height;
                            mLeftMargin = texture.Width;
                        }
                        if (row == 3 && column == 3)
                        {
                            mBottomMargin = texture.Height;
                            mRightMargin = texture.Width;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The size of the top margin, that is, the difference between the position and size of the image
        /// that can be considered to be the size of the border in that direction.
        /// </summary>
        public float TopMargin { get { return mTopMargin; } }
        /// <summary>
        /// The size of the bottom margin, that is, the difference between the position and size of the image
        /// that can be considered to be the size of the border in that direction.
        /// </summary>
        public float BottomMargin { get { return mBottomMargin; } }
        /// <summary>
        /// The size of the left margin, that is, the difference between the position and size of the image
        /// that can be considered to be the size of the border in that direction.
        /// </summary>
        public float LeftMargin { get { return mLeftMargin; } }
        /// <summary>
        /// The size of the right margin, that is, the difference between the position and size of the image
        /// that can be considered to be the size of the border in that direction.
        /// </summary>
        public float RightMargin { get { return mRightMargin; } }

        public void Draw(MG.SpriteBatch spriteBatch, M.Vector2 position, M.Vector2 size)
        {
            Draw(spriteBatch, position, size, MG.Color.White);
        }

        public void Draw(MG.SpriteBatch spriteBatch, M.Vector2 position, M.Vector2 size, MG.Color colorToUse)
        {
            Draw(spriteBatch, position, size, M.Vector2.Zero, colorToUse);
        }

        /// <summary>
        /// Draws the box with its inner area at position and of the given size, with the
        /// border pieces around it. The inner area is shrunk by bringIn on every side.
        /// </summary>
        public void Draw(MG.SpriteBatch spriteBatch, M.Vector2 position, M.Vector2 size, M.Vector2 bringIn, MG.Color colorToUse)
        {
            if (bringIn.X > size.X / 2f)
                bringIn = new M.Vector2(size.X / 2f, bringIn.Y);
            if (bringIn.Y > size.Y / 2f)
                bringIn = new M.Vector2(bringIn.X, size.Y / 2f);
            position += bringIn;
            size -= bringIn * 2f;

            for (int row = 0; row < 3; row++)
            {
                for (int column = 0; column < 3; column++)
                {
                    MG.Texture2D texture = mTextures[row, column];
                    float scaleX = 1f, scaleY = 1f, x, y;

                    switch (column)
                    {
                        case 0:
                            // The left column ends at the inner edge, so its own width sets how
                            // far out it reaches.
                            x = position.X - texture.Width;
                            break;
                        case 1:
                            // Scale is relative to the piece's width, so a middle piece of any
                            // width fills the inner area exactly; example: 80 wide inner area and
                            // a 4 pixel piece gives scale 20.
                            scaleX = size.X / texture.Width;
                            x = position.X;
                            break;
                        default:
                            x = position.X + size.X;
                            break;
                    }

                    switch (row)
                    {
                        case 0:
                            y = position.Y - texture.Height;
                            break;
                        case 1:
                            scaleY = size.Y / texture.Height;
                            y = position.Y;
                            break;
                        default:
                            y = position.Y + size.Y;
                            break;
                    }

                    spriteBatch.Draw(texture, new M.Vector2(x, y), null, colorToUse, 0f,
                        M.Vector2.Zero, new M.Vector2(scaleX, scaleY), MG.SpriteEffects.None, 0f);
                }
            }
        }
        #endregion
    }
}
