/*
 * Spooler variant whose output starts at full strength and weakens as the spool position moves
 * away from zero, never dropping below the floor.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
	[Serializable]
	public sealed class EasilyWindedSpooler : Spooler
	{
		[NonSerialized]
		float mFloor = 1.0f;

		/// <summary>
		/// Give floor a value between 0 and 1.0.
		/// </summary>
		public EasilyWindedSpooler( float rampUpRate, float rampDownRate, bool allowNegative, float floor ) : base(rampUpRate, rampDownRate, allowNegative)
		{
			mFloor = floor;
			mAllowNegative = allowNegative;
		}

		public override float SpoolOutput
		{
			get
			{
				if( mOldSpoolUpApplied )
				{
					// Example: floor 0.25 and position 0.6 give 2 - 1.2 = 0.8; position 1 gives 0,
					// which the clamp raises to 0.25.
					if ( SpoolPosition > 0 )
						return MathHelper.Clamp( 2 - 2 * SpoolPosition, mFloor, 1.0f );
					else
						return 1.0f;
				}
				if( mOldSpoolDownApplied && mAllowNegative )
				{
					if ( SpoolPosition < 0 )
						return MathHelper.Clamp( -2 - 2 * SpoolPosition, -1.0f, -mFloor );
					else
						return -1.0f;
				}
				else
					return 0;
			}
		}
	}
}
