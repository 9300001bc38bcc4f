using System;

using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A jet engine's exhaust: a VaporEmitter whose trail segments glow.
    /// </summary>
    [Serializable]
    public sealed class JetTrailEmitter : VaporEmitter
    {
        public JetTrailEmitter(float vaporScale, Color colorA, Color colorB, float periodMultiplier, float x, float y)
            : base(vaporScale, colorA, colorB, periodMultiplier, x, y)
        {
            mGlowyTrails = true;
        }
    }
}
