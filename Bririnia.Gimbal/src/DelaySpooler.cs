/*
 * Turns the spool position into a three-state output: +1 or -1 only once the position reaches
 * either end, and 0 at every point in between.
 */
using System;

namespace Bririnia.Gimbal {
  [Serializable]
  public sealed class DelaySpooler : Spooler {
    public DelaySpooler(float rampUpRate, float rampDownRate, bool allowNegative) : base(rampUpRate, rampDownRate, allowNegative) {
    }

    public override float SpoolOutput {
      get {
        if (SpoolPosition >= 1f)
          return 1f;
        if (SpoolPosition <= -1f)
          return -1f;
        return 0f;
      }
    }
  }

}
