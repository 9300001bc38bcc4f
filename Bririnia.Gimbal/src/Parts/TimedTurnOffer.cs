/*
 * Software part that switches its parent system off, at once while FunctionA is set or once its
 * timer passes mDuration. FunctionB resets the timer to zero. It marks itself dead when its parent
 * is missing or dead.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class TimedTurnOffer : BaseSoftwareComponent
	{
		private static ComponentStaticData Data;

		/// <summary>
		/// The parameterless constructor leaves this at zero, so the parent is switched off from
		/// the second update on.
		/// </summary>
		[NonSerialized]
		TimeSpan mDuration;

		[NonSerialized]
		TimeSpan? mTimer;

		public TimedTurnOffer()
		{
		}

		public TimedTurnOffer(TimeSpan duration)
		{
			mDuration = duration;
		}

		protected override Component GetNewInstance()
		{
			return new TimedTurnOffer();
		}

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get
			{
				return Data;
			}
		}
		protected override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "Timed Turn Offer";
			ComponentLevelStaticData.Description = "";

			ComponentLevelStaticData.UnitPrice = 1;

			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 500.0f;
			ComponentLevelStaticData.OriginalPhysics.Mass = 0.0f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 0.0f;
			ComponentLevelStaticData.RadarCrossSection = 0.0f;
			ComponentLevelStaticData.ForwardAeroFactor = 0.0f;
			ComponentLevelStaticData.SideAeroFactor = 0.0f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2( 0.0f, 0.0f );

			ComponentLevelStaticData.NoImage = true;

			base.LoadStaticData();
		}

		public override void Update(GameTime gameTime)
		{
			// Checked before the timer is touched, so an orphaned part dies without acting.
			if( mParentAttachment == null || mParentAttachment.Alive == false )
			{
				this.Alive = false;
				return;
			}

			if( FunctionA == true )
			{
				// Turn off the parent system.
				if( mParentAttachment != null )
					mParentAttachment.TurnOffRecursive();
			}
			else if( FunctionB == true )
			{
				// Restart the timer.
				mTimer = new System.TimeSpan( 0 );
			}

			// Initialize timer.
			if( mTimer == null )
				mTimer = new System.TimeSpan( 0 );

			// Turn off if time is up.
			if( mTimer > mDuration && mParentAttachment != null )
				mParentAttachment.TurnOffRecursive();


			mTimer = mTimer + gameTime.ElapsedGameTime;
			
			base.Update(gameTime);
		}

		public override System.Collections.Generic.List<Component> GetControlledComponents()
		{
			return new System.Collections.Generic.List<Component>();
		}
	}
}
