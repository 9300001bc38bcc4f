/*
 * Draws a tiled, scrolling texture layer at a depth Z relative to the camera, used for clouds and
 * water. Update moves Z with the camera height inside the min and max range, derives the draw
 * alpha from Z divided by the minimum, and advances a scroll offset kept as a fraction of one
 * tile. Draw then skips the layer unless it is on the requested side of the playing surface and
 * the camera Z is below the layer's Z, and otherwise tiles the texture over the visible area
 * inside its own SpriteBatch Begin/End pair. Update must run before Draw, since the render colour
 * is set only there.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Used for both clouds and water
    /// </summary>
    public sealed class CloudLayer
    {
        [NonSerialized]
        private Camera mCamera;

        private Texture2D mTexture;
        private float mScale;
        private Color mBaseColor;
        private float mBaseAlpha;
        private float mMinZ, mMaxZ, mZ;
        private Color mRenderColor;
        /// <summary>
        /// Multiplier from camera Z to layer Z before clamping; the static constructor leaves it 0,
        /// so those layers stay at their single Z.
        /// </summary>
        private float mCamHeightFactor;
        /// <summary>
        /// Scroll position in fractions of a tile, not in world units.
        /// </summary>
        private Vector2 mScrollOffset;
        private Vector2 mScrollSpeed;

        public CloudLayer(Camera camera, String textureName, float textureScale, Color color,
            float alpha, SpriteBlendMode blendMode,
            float minZ, float maxZ, float camHeightFactor,
            Vector2 scrollSpeed)
        {
            mCamera = camera;

            mTexture = Utility.LoadTexture(textureName);
            mScale = textureScale;
            mBaseColor = color;
            mBaseAlpha = alpha;
            this.BlendMode = blendMode;
            mScrollSpeed = scrollSpeed;

            if (mMinZ < 0 != mMaxZ < 0)
            {
                throw new ArgumentException("Z range must be entirely positive or entirely negative");
            }

            mMinZ = minZ;
            mMaxZ = maxZ;
            // The layer starts at the low end of its range; Update recomputes Z from the camera on
            // every call.
            mZ = minZ;
            mCamHeightFactor = camHeightFactor;
        }

        // if static cloud
        public CloudLayer(Camera camera, String textureName, float textureScale, Color color, float alpha,
            SpriteBlendMode blendMode, float z, Vector2 scrollSpeed)
        {
            mCamera = camera;

            mTexture = Utility.LoadTexture(textureName);
            mScale = textureScale;
            mBaseColor = color;
            mBaseAlpha = alpha;
            this.BlendMode = blendMode;
            mScrollSpeed = scrollSpeed;
            mMinZ = z;
            mMaxZ = z;
            mZ = z;

            // In low-quality mode the texture is shrunk by a factor of 8 and the draw scale
            // multiplied by the same 8 to match.
            if (!GimbalGameManager.ClientOptions.HighQualityBackgrounds)
            {
                mTexture = Utility.SmallenTexture(mTexture, 8);
                mScale *= 8;
            }
        }

        public bool FlipHorizontally
        {
            get;
            set;
        }

        public bool FlipVertically
        {
            get;
            set;
        }

        public SpriteBlendMode BlendMode
        {
            get;
            set;
        }

        /// <summary>
        /// A value set here lasts only until the next Update, which recomputes Z from the camera.
        /// </summary>
        public float Z
        {
            get
            {
                return mZ;
            }
            set
            {
                mZ = value;
            }
        }

        public void Update(GameTime gameTime)
        {
            mZ = MathHelper.Clamp(mCamera.Z * mCamHeightFactor, mMinZ, mMaxZ);
            // Alpha scales with Z relative to the minimum: with a minimum of 100 and Z of 150 the
            // base alpha is multiplied by 1.5, while a static layer always gets a factor of 1.
            var alphaFactor = mZ / mMinZ;
            var alpha = alphaFactor * mBaseAlpha;
            mRenderColor = new Color(mBaseColor, alpha);

            // Speed over texture width and scale gives tiles per second: speed (64, 0) on a
            // 256-wide texture at scale 2 moves 0.125 of a tile per second.
            mScrollOffset += mScrollSpeed / mTexture.Width / mScale * (float)gameTime.ElapsedGameTime.TotalSeconds;
            mScrollOffset = Utility.VectorWrap(mScrollOffset, 1);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool drawingBelowPlayingSurface)
        {
            // Layers with positive Z are drawn only in the below-surface pass, all others only in
            // the other pass.
            if (drawingBelowPlayingSurface != (mZ > 0.0f) || mCamera.Z >= mZ)
            {
                // only draw the clouds if the camera is below us
                return;
            }

            var effect = SpriteEffects.None;
            float rot = 0;
            // Both flips together are done as a half-turn rotation; a single flip uses the
            // matching SpriteEffects value.
            if (FlipHorizontally || FlipVertically)
            {
                if (FlipHorizontally && FlipVertically)
                {
                    rot = MathHelper.Pi;
                }
                else if (FlipHorizontally)
                {
                    effect = SpriteEffects.FlipHorizontally;
                }
                else
                {
                    effect = SpriteEffects.FlipVertically;
                }
            }

            // Each layer opens its own batch with the camera transform for its Z, so the caller
            // must not have this SpriteBatch already begun.
            spriteBatch.Begin(BlendMode, SpriteSortMode.Deferred,
                SaveStateMode.None, mCamera.GetCameraTransform(mZ));

            // The screen centre and top-left corner mapped into world space at depth 0 give the
            // centre and radius of the area the tiles must cover.
            var centerInWorld = Vector2.Transform(Utility.ScreenCenter, mCamera.GetInvertedCameraTransform(0.0f));
            var cornerInWorld = Vector2.Transform(Vector2.Zero, mCamera.GetInvertedCameraTransform(0.0f));

            // Tile positions depend on the texture size, scale and scroll offset, the area around
            // centerInWorld out to cornerInWorld, and both the layer's and the camera's Z.
            var positions = Utility.GetTilesForZone(mTexture, mScale, mScrollOffset, centerInWorld, cornerInWorld, mZ, mCamera.Z);

            foreach (var pos in positions)
            {
                spriteBatch.Draw(mTexture, pos, null, mRenderColor, rot,
                    Vector2.Zero, mScale, effect, 0.0f);
            }

            spriteBatch.End();
        }
    }
}
