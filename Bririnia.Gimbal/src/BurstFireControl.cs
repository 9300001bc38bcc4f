/*
 * Groups shots into bursts shared by channels A and B. A command seen while Ready puts the phase
 * into FiringA or FiringB. Each GetFire call then fires only once its period, divided by
 * Camera.TimeMultiplier, has passed since the last shot. Both channels count down one shared
 * counter, and every shot stamps both last-shot times, so firing on one channel delays the other.
 * When the counter reaches zero, the control enters Cooling with a scaled cooldown, and Update
 * returns it to Ready and refills the counter once that cooldown has passed. Update also forces
 * Cooling with a shortened cooldown when bursts may be cut short and neither channel is commanded.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
  [Serializable]
  public sealed class BurstFireControl : FireControl
  {
    private int mShotsPerBurst;
    private int mShotsLeftInBurst;
    private TimeSpan mCoolDownPeriod;

    private TimeSpan mActualCoolDownPeriod;

    /// <summary>
    /// This field is not serialized, so a deserialized instance starts in the enum's zero value.
    /// </summary>
    [NonSerialized]
    private BurstFirePhase mPhase;

    private bool mFinishBursts;

    public BurstFireControl(float shotsPerSecondA, float shotsPerSecondB, int shotsPerBurst, float coolDownPeriod, bool finishBursts)
      : base(shotsPerSecondA, shotsPerSecondB)
    {
      mShotsPerBurst = shotsPerBurst;
      mShotsLeftInBurst = shotsPerBurst;
      mCoolDownPeriod = new TimeSpan(Utility.SecsToTicks(coolDownPeriod));
      mFinishBursts = finishBursts;
    }

    public BurstFireControl(TimeSpan periodA, TimeSpan periodB, int shotsPerBurst, float coolDownPeriod, bool finishBursts)
      : base(periodA, periodB)
    {
      mShotsPerBurst = shotsPerBurst;
      mShotsLeftInBurst = shotsPerBurst;
      mCoolDownPeriod = new TimeSpan(Utility.SecsToTicks(coolDownPeriod));
      mFinishBursts = finishBursts;
    }

    public override void CommandFireA()
    {
      base.CommandFireA();
    }

    public override void CommandFireB()
    {
      base.CommandFireB();
    }

    public override bool GetFireA(GameTime gameTime)
    {
      TimeSpan currentTime = gameTime.TotalGameTime;

      if (mPhase == BurstFirePhase.Ready)
      {
        if (mFireACommanded)
          mPhase = BurstFirePhase.FiringA;
      }

      // The period is divided by the time multiplier; for example, a 0.5 s period with multiplier
      // 2 gives 0.25 s between shots.
      TimeSpan adjustedPeriodA = new TimeSpan(Utility.SecsToTicks((float)mPeriodA.TotalSeconds / Camera.TimeMultiplier));

      if (mPhase == BurstFirePhase.FiringA && currentTime > mLastShotTimeA + adjustedPeriodA)
      {
        mLastShotTimeA = currentTime;
        mLastShotTimeB = currentTime; //This eats up B shots.
        mShotsLeftInBurst--;
        if (mShotsLeftInBurst == 0)
        {
          // The cooldown is scaled the same way; for example, 2 s with multiplier 0.5 gives 4 s.
          // It is fixed at the moment the last shot of the burst fires.
          TimeSpan adjustedCoolDownPeriod = new TimeSpan(Utility.SecsToTicks(((float)mCoolDownPeriod.TotalSeconds / Camera.TimeMultiplier)));
          mActualCoolDownPeriod = adjustedCoolDownPeriod;
          mPhase = BurstFirePhase.Cooling;
        }
        return true;
      }

      return false;
    }

    public override bool GetFireB(GameTime gameTime)
    {
      TimeSpan currentTime = gameTime.TotalGameTime;

      // If both channels are commanded while Ready, whichever GetFire call runs first claims the
      // burst.
      if (mPhase == BurstFirePhase.Ready)
      {
        if (mFireBCommanded)
          mPhase = BurstFirePhase.FiringB;
      }

      TimeSpan adjustedPeriodB = new TimeSpan(Utility.SecsToTicks((float)mPeriodB.TotalSeconds / Camera.TimeMultiplier));

      if (mPhase == BurstFirePhase.FiringB && currentTime > mLastShotTimeB + adjustedPeriodB)
      {
        mLastShotTimeA = currentTime; //This eats up A shots.
        mLastShotTimeB = currentTime;
        mShotsLeftInBurst--;
        if (mShotsLeftInBurst == 0)
        {
          TimeSpan adjustedCoolDownPeriod = new TimeSpan(Utility.SecsToTicks(((float)mCoolDownPeriod.TotalSeconds / Camera.TimeMultiplier)));
          mActualCoolDownPeriod = adjustedCoolDownPeriod;
          mPhase = BurstFirePhase.Cooling;
        }
        return true;
      }

      return false;
    }

    public override void Update(GameTime gameTime)
    {
      TimeSpan currentTime = gameTime.TotalGameTime;

      //Do we just finish cooling?
      if (mPhase == BurstFirePhase.Cooling && currentTime > mLastShotTimeA + mActualCoolDownPeriod && currentTime > mLastShotTimeB + mActualCoolDownPeriod)
      {
        mPhase = BurstFirePhase.Ready;
        mShotsLeftInBurst = mShotsPerBurst;
      }

      //Allow interrupt of cooling?
      if (!mFinishBursts && !mFireACommanded && !mFireBCommanded)
      {
        mPhase = BurstFirePhase.Cooling;

        // The cooldown shrinks with the fraction already fired. For example, with 5 shots per
        // burst and 2 fired, a 3 s cooldown at multiplier 1 becomes 1.2 s. With none fired, the
        // ratio is 0, so the next Update with a command returns the control to Ready.
        float firedRatio = (float)(mShotsPerBurst - mShotsLeftInBurst) / (float)mShotsPerBurst;
        mActualCoolDownPeriod = new TimeSpan((long)(mCoolDownPeriod.Ticks * firedRatio / Camera.TimeMultiplier));
      }

      base.Update(gameTime);
    }
  }
}
