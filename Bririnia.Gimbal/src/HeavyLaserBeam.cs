/*
 * Configures the heavy beam as a long-range, wide, high-damage variant of the base beam, tinted
 * with the owner team's trail-end color; the initial endpoint is computed only after all of these
 * fields are set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal
{
    public sealed class HeavyLaserBeam : BaseLaserBeam
    {
        public HeavyLaserBeam(World containingWorld, Vector2 inPos, Vector2 inDir, Player inOwner, Component inMurderWeapon)
            : base(containingWorld, inPos, inDir, inOwner, inMurderWeapon)
        {
            mStandardDamagePerSecond = 480f;
            mBeamRange = 7200.0005f;
            mBeamLine = new LINE("generic_beam", false);
            mBeamLine.LoadContent();

            // Width multiplier works out to 6.8 / 4 = 1.7.
            mBeamWidthMultiplier = 6.8f / 4;
            mBeamGlowSize = 2.2f;
            mLifeTime = .3f;
            mFadeDuration = .6f;

            mBeamColor = inOwner.Team.GetColor(TeamColorType.TrailEndColor);
            mBeamAlpha = 1.0f;

            ComputeInitialEndpoint();
        }
    }
}
