/*
 * Rate-limits two fire channels, A and B. A caller sets a command flag with CommandFireA or
 * CommandFireB, then polls GetFireA or GetFireB, which return true at most once per period and
 * record the shot time. Update then clears the flags, so commands must be reissued every frame and
 * polled before Update runs. Periods shrink as Camera.TimeMultiplier grows. SpoolUpFireControl
 * adds a DelaySpooler, driven up by A and down by B, and only lets a shot through once the spool
 * output is past ±0.9.
 */
using System;


namespace Bririnia.Gimbal
{
	[Serializable]
	public class FireControl
	{
		protected TimeSpan mPeriodA;
		protected TimeSpan mPeriodB;
		
		/// <summary>
		/// Non-serialized fields come back as zero or false after deserialization, so restored guns
		/// start with no commands and a zero last-shot time.
		/// </summary>
		[NonSerialized]
		protected TimeSpan mLastShotTimeA;
		[NonSerialized]
		protected TimeSpan mLastShotTimeB;
		
		[NonSerialized]
		protected bool mFireACommanded;
		[NonSerialized]
		protected bool mFireBCommanded;

		public FireControl(float shotsPerSecondA)
		{
			// The single-rate constructor gives channel B the same rate as A.
			float shotsPerSecondB = shotsPerSecondA;
			
			// Converts shots per second to a period in 100 ns ticks, at 10,000,000 ticks per
			// second. A rate of 0.3 gives 1/0.3 ≈ 3.33 s, which is about 33,333,333 ticks.
			mPeriodA = new TimeSpan((long)((1f / shotsPerSecondA) * 10000000f));
			mPeriodB = new TimeSpan((long)((1f / shotsPerSecondB) * 10000000f));
			
			mLastShotTimeA = new TimeSpan(0);
			mLastShotTimeB = new TimeSpan(0);
		}
		
		public FireControl(float shotsPerSecondA, float shotsPerSecondB)
		{
			mPeriodA = new TimeSpan((long)((1f / shotsPerSecondA) * 10000000f));
			mPeriodB = new TimeSpan((long)((1f / shotsPerSecondB) * 10000000f));
			
			mLastShotTimeA = new TimeSpan(0);
			mLastShotTimeB = new TimeSpan(0);
		}

		public FireControl(TimeSpan periodA, TimeSpan periodB)
		{
			mPeriodA = periodA;
			mPeriodB = periodB;
			
			mLastShotTimeA = new TimeSpan(0);
			mLastShotTimeB = new TimeSpan(0);
		}

		/// <summary>
		/// A takes precedence: 1 if A is commanded, otherwise -1 if B is, otherwise 0.
		/// </summary>
		public virtual float Position
		{
			get
			{	
				if(mFireACommanded)
					return 1f;
				if(mFireBCommanded)
					return -1f;
				
				return 0;
			}
		}

		public virtual bool FireImminent
		{
			get { return false; }
		}
		
		public virtual void CommandFireA()
		{
			mFireACommanded = true;
		}

		public virtual void CommandFireB()
		{
			mFireBCommanded = true;
		}
		
		public TimeSpan PeriodA 
		{
			get { return mPeriodA; }
		}
		public TimeSpan PeriodB 
		{
			get { return mPeriodB; }
		}

		public virtual bool GetFireA(Microsoft.Xna.Framework.GameTime gameTime)
		{
			TimeSpan currTime = gameTime.TotalGameTime;
			
			// camera.TimeMultiplier = 2f 	equals 	2x speed motion
			// pPeriodA = 4f 	equals 	1/4x weapon period
			TimeSpan period = new TimeSpan(Utility.SecsToTicks((float)mPeriodA.TotalSeconds / Camera.TimeMultiplier));
			
			// The comparison is strict and the last shot time starts at zero. With a 3.33 s
			// period, the first shot therefore needs TotalGameTime past 3.33 s, and at
			// TimeMultiplier 2 the gap halves to about 1.67 s.
			if (mFireACommanded && currTime > mLastShotTimeA + period)
			{
				mLastShotTimeA = currTime;
				return true;
			}
			return false;
		}

		public virtual bool GetFireB(Microsoft.Xna.Framework.GameTime gameTime)
		{
			TimeSpan currTime = gameTime.TotalGameTime;
			
			// camera.TimeMultiplier = 2f 	equals 	2x speed motion
			// pPeriodB = 4f 	equals 	1/4x weapon period
			TimeSpan period = new TimeSpan(Utility.SecsToTicks((float)mPeriodB.TotalSeconds / Camera.TimeMultiplier));
				
			if (mFireBCommanded && currTime > mLastShotTimeB + period)
			{
				mLastShotTimeB = currTime;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clearing both flags here is what makes a command last only one frame.
		/// </summary>
		public virtual void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			mFireACommanded = false;
			mFireBCommanded = false;
		}
	}
	
	[Serializable]
	public sealed class SpoolUpFireControl : FireControl
	{
		/// <summary>
		/// A single spooler serves both channels: A spools it toward positive and B toward
		/// negative.
		/// </summary>
		private DelaySpooler mSpooler;

		public SpoolUpFireControl(float shotsPerSecondA, float shotsPerSecondB, float spoolUpDelay)
			: base(shotsPerSecondA, shotsPerSecondB)
		{
			// Both ramp rates are the reciprocal of the delay, so a delay of 0.5 gives a rate of
			// 2.
			mSpooler = new DelaySpooler(1f / spoolUpDelay, 1f / spoolUpDelay, true);
		}

		public SpoolUpFireControl(TimeSpan periodA, TimeSpan periodB, float spoolUpDelay)
			: base(periodA, periodB)
		{
			mSpooler = new DelaySpooler(1f / spoolUpDelay, 1f / spoolUpDelay, true);
		}

		public override float Position 
		{
			get 
			{
 				// Reports the spool position instead of the raw command flags used by the base
 				// class.
 				return mSpooler.SpoolPosition;
			}
		}

		public override void CommandFireA()
		{
			base.CommandFireA();
			mSpooler.ApplySpoolUp();
		}

		public override void CommandFireB()
		{
			base.CommandFireB();
			mSpooler.ApplySpoolDown();
		}

		public override bool GetFireA(Microsoft.Xna.Framework.GameTime gameTime)
		{
			TimeSpan currTime = gameTime.TotalGameTime;
			
			// camera.TimeMultiplier = 2f 	equals 	2x speed motion
			// pPeriodA = 4f 	equals 	1/4x weapon period
			TimeSpan period = new TimeSpan(Utility.SecsToTicks((float)mPeriodA.TotalSeconds / Camera.TimeMultiplier));
				
			// Besides the command and the period, A also needs the spool output above 0.9.
			if (mFireACommanded && currTime > mLastShotTimeA + period && mSpooler.SpoolOutput > .9f)
			{
				mLastShotTimeA = currTime;				
				return true;
			}
			return false;
		}

		public override bool GetFireB(Microsoft.Xna.Framework.GameTime gameTime)
		{
			TimeSpan currTime = gameTime.TotalGameTime;

			// Like A, the B period here is scaled by Camera.TimeMultiplier.
			TimeSpan period = new TimeSpan(Utility.SecsToTicks((float)mPeriodB.TotalSeconds / Camera.TimeMultiplier));
			// Mirrors A, but needs the spool pushed the other way, below -0.9.
			if (mFireBCommanded && currTime > mLastShotTimeB + period && mSpooler.SpoolOutput < -.9f)
			{
				mLastShotTimeB = currTime;
				return true;
			}
			return false;
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			// The base call clears the commands first, and then the spooler advances.
			base.Update(gameTime);
			
			mSpooler.Update(gameTime);
		}
	}
}
