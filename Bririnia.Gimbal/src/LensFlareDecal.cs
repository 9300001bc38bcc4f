/*
 * Draws a flat, unrotated sprite at the decal's position, scaled by Scale times the camera's zoom
 * fudge for FudgeScaleWithZoomFactor. When there is an owner vehicle, the sprite is faded by that
 * vehicle's pop-in visibility. Update resets the draw angle to zero every frame.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Bririnia.Gimbal
{
	public sealed class LensFlareDecal : BaseDecal
	{
		private float mAngleOverride;

		public LensFlareDecal(Vector2 inPos, string textureName)
			: base(inPos, textureName)
		{
		}

		public override void Update(GameTime gameTime)
		{
			mAngleOverride = 0f;
			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
		{
			if (mBaseTexture != null)
			{
				// Non-glowy flares draw in every pass; glowy ones draw only in the glowy pass.
				if (IsGlowy == false || isGlowyDraw)
				{
					if (On && Alive && IsInViewFrustum)
					{
						float zoomScale = Scale * World.Camera.ZoomScaleFudge(FudgeScaleWithZoomFactor);
						if (OwnerVehicle == null)
						{
							spriteBatch.Draw(mBaseTexture, AbsolutePosition, null, mColor, mAngleOverride, mCenter, zoomScale, SpriteEffects.None, 0f);
						}
						else
						{
							spriteBatch.Draw(mBaseTexture, AbsolutePosition, null, Utility.MultiplyAlpha(mColor, OwnerVehicle.RenderVisibilityForLatePopIn), mAngleOverride, mCenter, zoomScale, SpriteEffects.None, 0f);
						}
					}
				}
			}
		}
	}
}
