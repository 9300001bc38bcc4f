/*
 * Configures a short-lived beam weapon that deals 144 damage per second out to 6000 units, tinted
 * with the owner team's trail end colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
	public sealed class LightLaserBeam : BaseLaserBeam
	{
		public LightLaserBeam(World containingWorld, Vector2 inPos, Vector2 inDir, Player inOwner, Component inMurderWeapon)
			: base(containingWorld, inPos, inDir, inOwner, inMurderWeapon)
		{			
			mStandardDamagePerSecond = 144;
			mBeamRange = 6000;
			mBeamLine = new LINE("generic_beam", false);
			mBeamLine.LoadContent();
			
			mBeamWidthMultiplier = 0.8f;
			mBeamGlowSize = 1f;
			mLifeTime = (float).1;
			mFadeDuration = (float).1;
			mBeamColor = inOwner.Team.GetColor(TeamColorType.TrailEndColor);
			mBeamAlpha = 0.8f;

			// Runs after every setting above, including the range, has been assigned.
			ComputeInitialEndpoint();
		}
	}
}
