/*
 * A Spooler whose output is the cube of its spool position. An odd power keeps the sign, so 0.5
 * gives 0.125 and -0.5 gives -0.125.
 */
using System;

namespace Bririnia.Gimbal
{
    [Serializable]
    public sealed class CubicSpooler : Spooler
    {
        public CubicSpooler(float rampUpRate, float rampDownRate, bool allowNegative)
            : base(rampUpRate, rampDownRate, allowNegative)
        {

        }
        /// <summary>
        /// Returns position * position * position.
        /// </summary>
        public override float SpoolOutput
        {
            get { return this.SpoolPosition * this.SpoolPosition * this.SpoolPosition; }
        }

    }
}
