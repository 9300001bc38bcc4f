/*
 * Spooler whose output locks at +1 or -1 once the spool position reaches either end, then falls
 * back to zero after a fixed period. Reading SpoolOutput sets the lock. The next Update records
 * when the lock began. A later Update clears the lock and zeroes the spool position, so the ramp
 * starts over from the middle.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal {
  [Serializable]
  public sealed class DelayStickySpooler : Spooler {
    public DelayStickySpooler(float rampUpRate, float rampDownRate, bool allowNegative, TimeSpan unstickPeriod) : base(rampUpRate, rampDownRate, allowNegative) {
      mUnstickPeriod = unstickPeriod;
    }

    public override void Update(GameTime gameTime) {
      base.Update(gameTime);

      // mStickingNow is set only by the getter, so the time is stamped once per lock. Later frames
      // do not push the release deadline back.
      if ((mStuck || mNegativeStuck) && mStickingNow) {
        mStickingNow = false;
        mStickTime = gameTime.TotalGameTime;
      }

      // Example: with a 2 s period and a lock stamped at 10 s, the first Update after 12 s
      // releases it.
      if ((mStuck || mNegativeStuck) && mStickTime + mUnstickPeriod < gameTime.TotalGameTime) {
        mStuck = false;
        mNegativeStuck = false;
        mSpoolPosition = 0;
      }

    }

    [NonSerialized]
    private bool mStuck = false;
    [NonSerialized]
    private bool mStickingNow = false;
    [NonSerialized]
    private bool mNegativeStuck = false;
    [NonSerialized]
    private TimeSpan mStickTime;
    [NonSerialized]
    private TimeSpan mUnstickPeriod;

    /// <summary>
    /// Once locked, the getter ignores the spool position until Update clears the lock.
    /// </summary>
    public override float SpoolOutput {
      get {
        if (mStuck)
          return 1;
        if (mNegativeStuck)
          return -1;
        if (SpoolPosition >= 1f) {
          mStuck = true;
          mStickingNow = true;
          return 1f;
        }
        if (SpoolPosition <= -1f) {
          mNegativeStuck = true;
          mStickingNow = true;
          return -1f;
        }
        return 0;
      }
    }
  }

}
