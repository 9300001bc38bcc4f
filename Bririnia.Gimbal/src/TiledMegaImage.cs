/*
 * Draws one large picture that is split into a grid of equally sized textures, as if it were a
 * single sprite. LoadContent must run before Draw: it loads each tile by a column-and-row name
 * pattern and records the shared tile size. Draw then places every tile around one center,
 * applying the same rotation and scale to the layout and to each tile.
 */
namespace Bririnia.Gimbal
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    public sealed class TiledMegaImage
    {
        private string mBaseTextureName;
        private Texture2D[,] mTextures;
        private int mDims_X;
        private int mDims_Y;
        private int mTextureWidth;
        private int mTextureHeight;
        private Vector2 mTextureCenter;

        public TiledMegaImage(string baseTextureName, int imagesPerRow, int imagesPerColumn)
        {
            this.mBaseTextureName = baseTextureName;
            this.mDims_X = imagesPerRow;
            this.mDims_Y = imagesPerColumn;
            // Indexed [row, column]. The first dimension is imagesPerColumn.
            this.mTextures = new Texture2D[imagesPerColumn, imagesPerRow];
        }

        public void LoadContent()
        {
            for (int i = 1; i <= this.mDims_Y; i++)
            {
                for (int j = 1; j <= this.mDims_X; j++)
                {
                    // Names use the 1-based column, then the row. For example, for base "sky", the
                    // tile in row 2, column 3 loads "sky_3x2".
                    this.mTextures[i - 1, j - 1] = Utility.LoadTexture(this.mBaseTextureName + "_" + j.ToString() + "x" + i.ToString());
                    // The first tile sets the size, and every later tile must match it exactly or
                    // an exception is thrown.
                    if ((this.mTextureHeight == 0) || (this.mTextureWidth == 0))
                    {
                        this.mTextureWidth = this.mTextures[i - 1, j - 1].Width;
                        this.mTextureHeight = this.mTextures[i - 1, j - 1].Height;
                    }
                    else if ((this.mTextureWidth != this.mTextures[i - 1, j - 1].Width) || (this.mTextureHeight != this.mTextures[i - 1, j - 1].Height))
                    {
                        throw new Exception("Yeah, the individual tiles in a mega images must all be the same size.");
                    }
                }
            }
            // Uses integer division before the cast, so a 255-pixel tile gets a center of 127.
            this.mTextureCenter = new Vector2((float) (this.mTextureWidth / 2), (float) (this.mTextureHeight / 2));
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, float angle, float scale)
        {
            for (int i = 1; i <= this.mDims_Y; i++)
            {
                for (int j = 1; j <= this.mDims_X; j++)
                {
                    // Centers the grid on position. For example, with two 256-pixel columns at
                    // scale 1, the tile centers land at -128 and 128.
                    float columnOffset = j - (this.mDims_X / 2f);
                    float rowOffset = i - (this.mDims_Y / 2f);
                    Vector2 vector = new Vector2(columnOffset * this.mTextureWidth * scale, rowOffset * this.mTextureHeight * scale);
                    vector -= this.mTextureCenter * scale;
                    // Rotating the offset as well as each tile keeps the tiles joined as one
                    // rotated image.
                    vector = Vector2.Transform(vector, Matrix.CreateRotationZ(angle));
                    spriteBatch.Draw(this.mTextures[i - 1, j - 1], position + vector, null, Microsoft.Xna.Framework.Graphics.Color.White, angle, this.mTextureCenter, scale, SpriteEffects.None, 0f);
                }
            }
        }
    }
}
