/*
 * Draws one texture decal using the scale and color from the SpriteProperties given at
 * construction. It draws nothing when it has no texture, or when it is off, dead or out of view.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
	public sealed class ImprovedStandardSprite : BaseDecal
	{
		[NonSerialized]
		private SpriteProperties mProperties;

		public ImprovedStandardSprite(Vector2 inPos, string textureName, SpriteProperties start)
			: base(inPos, textureName)
		{
			mProperties = start;
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
		{
			if (mBaseTexture != null)
			{
				if (!IsGlowy || isGlowyDraw)
				{
					if (On && Alive && IsInViewFrustum)
					{
						// The per-axis scale from the properties is multiplied by the camera's
						// zoom fudge for this decal's factor.
						Vector2 absScale = mProperties.Scale * World.Camera.ZoomScaleFudge(FudgeScaleWithZoomFactor);
						if (OwnerVehicle == null)
						{
							spriteBatch.Draw(mBaseTexture, AbsolutePosition, null, mProperties.Color, AbsoluteAngle, mCenter, absScale, SpriteEffects.None, 0);
						}
						else
						{
							// When there is an owner vehicle, the color's alpha is multiplied by
							// that vehicle's late pop-in visibility.
							spriteBatch.Draw(mBaseTexture, AbsolutePosition, null, mProperties.Color.MultiplyAlpha(OwnerVehicle.RenderVisibilityForLatePopIn), AbsoluteAngle, mCenter, absScale, SpriteEffects.None, 0);
						}
					}
				}
			}
		}
	}
}
