/*
 * Spooler variant whose output is a scaled arctangent of the spool position, so it rises steeply
 * near zero and flattens toward the ends.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    [Serializable]
    public sealed class EagerSpooler : Spooler
    {
        public EagerSpooler(float rampUpRate, float rampDownRate, bool allowNegative)
            : base(rampUpRate, rampDownRate, allowNegative)
        {
        }

        public override float SpoolOutput
        {
            get
            {
                // A position of 1 gives atan(4)·0.75 ≈ 0.994, and 0.25 gives ≈ 0.589.
                return (float)Math.Atan(SpoolPosition * 4f) * .75f;
            }
        }
    }
}
