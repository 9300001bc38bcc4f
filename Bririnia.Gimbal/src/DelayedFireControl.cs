using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    [Serializable]
    public sealed class DelayedFireControl : FireControl
    {
        /// <summary>
        /// The two periods indicate the time between shots for each weapon.
        /// Delay is the time to wait sicnce last shot for a change in control to occur.
        /// </summary>
        /// <param name="shotsPerSecondA"></param>
        /// <param name="shotsPerSecondB"></param>
        /// <param name="delay"></param>
        public DelayedFireControl(float shotsPerSecondA, float shotsPerSecondB, TimeSpan delay)
            : base(shotsPerSecondA, shotsPerSecondB)
        {
            mFireCommands = new List<FireCommand>();
            mDelay = delay;
        }
        /// <summary>
        /// The two periods indicate the time between shots for each weapon.
        /// Delay is the time to wait sicnce last shot for a change in control to occur.
        /// </summary>
        /// <param name="periodA"></param>
        /// <param name="periodB"></param>
        /// <param name="delay"></param>
        public DelayedFireControl(TimeSpan periodA, TimeSpan periodB, TimeSpan delay)
            : base(periodA, periodB)
        {
            mFireCommands = new List<FireCommand>();
            mDelay = delay;
        }
        /// <summary>
        /// Commands the specified weapon to be fired at the next opportunity.
        /// </summary>
        public override void CommandFireA()
        {
            FireCommand fireControl = new FireCommand();
            fireControl.TimeStamp = Utility.TempGameTime.TotalGameTime;
            fireControl.FireA = true;
            mFireCommands.Add(fireControl);
        }
        /// <summary>
        /// Commands the specified weapon to be fired at the next opportunity.
        /// </summary>
        public override void CommandFireB()
        {
            FireCommand fireControl = new FireCommand();
            fireControl.TimeStamp = Utility.TempGameTime.TotalGameTime;
            fireControl.FireB = true;
            mFireCommands.Add(fireControl);
        }

        /// <summary>
        /// True if the weapon is ready to be fired at a predictable time in the
        /// near future (faster than a GetFire(...) delay).
        /// </summary>
        public override bool FireImminent
        {
            get { return mFireCommands.Count > 0; }
        }

        /// <summary>
        /// Percent until the gun fires.
        /// </summary>
        public override float Position
        {
            get
            {
                float maxValue = 0;
                float value;
                foreach (FireCommand fc in mFireCommands)
                {
                    // The fraction of the delay elapsed since each command was made. The largest
                    // one wins and is clamped to [0,1]. With no commands, the result is 0.
                    value = (float)(Utility.TempGameTime.TotalGameTime - fc.TimeStamp).TotalSeconds / (float)(mDelay.TotalSeconds);
                    if (value > maxValue)
                        maxValue = value;
                }

                return MathHelper.Clamp(maxValue, 0, 1);
            }
        }
        /// <summary>
        /// Just a IsA Request for weapon fire. Paramaters in the constructor
        /// determine how the response to a call of this function is made.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <returns></returns>
        public override bool GetFireA(GameTime gameTime)
        {
            TimeSpan gameTimeNow = gameTime.TotalGameTime;
            // The period is divided by the time multiplier, so the interval between shots changes
            // with the time multiplier.
            TimeSpan periodAAdjusted = new TimeSpan(Utility.SecsToTicks((float)mPeriodA.TotalSeconds / Camera.TimeMultiplier));

            mFireACommanded = false;
            foreach (FireCommand fc in mFireCommands)
            {
                // Any command that is older than the delay is consumed whether it was FireA or
                // FireB, then removed.
                if (gameTimeNow > fc.TimeStamp + mDelay)
                {
                    mFireACommanded = true;
                    fc.Fired = true;
                }
            }
            mFireCommands.RemoveAll(delegate(FireCommand fc) { return fc.Fired; });

            // A command that has matured but falls inside the period is dropped, because it has
            // already been removed.
            if (mFireACommanded && gameTimeNow > mLastShotTimeA + periodAAdjusted)
            {
                mLastShotTimeA = gameTimeNow;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Just a IsB Request for weapon fire.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <returns></returns>
        public override bool GetFireB(GameTime gameTime)
        {
            TimeSpan gameTimeNow = gameTime.TotalGameTime;
            TimeSpan periodBAdjusted = new TimeSpan(Utility.SecsToTicks((float)mPeriodB.TotalSeconds / Camera.TimeMultiplier));

            mFireBCommanded = false;
            foreach (FireCommand fc in mFireCommands)
            {
                if (gameTimeNow > fc.TimeStamp + mDelay)
                {
                    mFireBCommanded = true;
                    fc.Fired = true;
                }
            }
            mFireCommands.RemoveAll(delegate(FireCommand fc) { return fc.Fired; });

            if (mFireBCommanded && gameTimeNow > mLastShotTimeB + periodBAdjusted)
            {
                mLastShotTimeB = gameTimeNow;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Updates the firecontrol object.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// A command to Fire
        /// </summary>
        private class FireCommand
        {
            public TimeSpan TimeStamp;
            public bool FireA;
            public bool FireB;
            public bool Fired;
        }
        /// <summary>
        /// List of FireCommands
        /// </summary>
        [NonSerialized]
        private List<FireCommand> mFireCommands;
        /// <summary>
        /// Delay before the FireControl does a fire request.
        /// </summary>
        private TimeSpan mDelay;
    }
}
