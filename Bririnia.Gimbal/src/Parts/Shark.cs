/*
 * Defines a shark part whose visible look comes from an animated decal. VirtualBuildDecals creates
 * the decal, Draw renders only that decal, and Update randomly advances its frame while kicking
 * the body with an impulse and a random torque. LoadStaticData fills the class-wide stats shared
 * by every Shark. DoExplosionEffects spawns a red burst, optional blood drops and a fading flash.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class Shark : Component
	{
		#region Variables

		private static ComponentStaticData Data;
		/// <summary>
		/// Excluded from serialization, so it is null after deserialization until
		/// VirtualBuildDecals runs again. Draw and Update dereference it without a check, so that
		/// call must come first.
		/// </summary>
		[NonSerialized]
		private AnimatedDecal mDecal;

		#endregion
		#region Construction

		public Shark()
		{
		}

		public Shark(Vector2 inPos)
			: base(inPos)
		{
		}

        public Shark(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

		protected override Component GetNewInstance()
		{
			return new Shark();
		}

		#endregion
		#region Base Class Methods

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get
			{
				return Data;
			}
		}

		public override void VirtualBuildDecals()
		{
			base.VirtualBuildDecals();
			Vector2 r = new Vector2(3, 0);
			// The decal sits 3 units along x from the part's origin.
			mDecal = new AnimatedDecal(r, "shark", 1, 64, 64, 2, 0, 0);
			AddDecalToThis(mDecal);
		}

		/// <summary>
		/// This method is overriden for all derived classes. This faster than caching calling GetType() and
		/// storing it in a Hashtable.
		/// The structure of this data classes in very uniform; the top of this method is always the same.
		/// </summary>
		protected override void LoadStaticData()
		{
			// Data is static, so this assignment sets the stats for every Shark.
			// ComponentLevelStaticData returns null until it has run.
			Data = new ComponentStaticData(this); // All ComponentStaticData objects are identical initially

			// Default Data
			ComponentLevelStaticData.DisplayName = "Shark";
			ComponentLevelStaticData.Description = "";

			// Taken Out Of The Store:
			ComponentLevelStaticData.UnitPrice = 1000;

			ComponentLevelStaticData.OriginalPhysics = new Physics();

			ComponentLevelStaticData.MaxHitPoints = 15;
			ComponentLevelStaticData.OriginalPhysics.Mass = 5;
			ComponentLevelStaticData.OriginalPhysics.Moment = 20000;

			ComponentLevelStaticData.RadarCrossSection = 0;

			// The forward factor is a hundred times smaller than the side one, 0.1 against 10.
			ComponentLevelStaticData.ForwardAeroFactor = .1f;
			ComponentLevelStaticData.SideAeroFactor = 10;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(26, 33);
			ComponentLevelStaticData.Scale = 1f;
			LoadBaseTexture("shark_base");

			base.LoadStaticData();
		}

		public override void Draw(GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
		{
			// Base drawing is skipped, so the decal is the only thing this override shows.
			mDecal.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
		}

		protected override void DoExplosionEffects()
		{
			Color c = new Color(202, 25, 0);
			AnimatedDecal adec = new AnimatedDecal(AbsolutePosition, "splode5", 1, 64, 64, 5, 30, 1);
			adec.Color = c;
			adec.IsGlowy = false;
			adec.Physics.Angle = Utility.GetRandomAngle();
			adec.Scale = .7f;
			adec.FudgeScaleWithZoomFactor = .05f;
			// The burst uses the same red as the blood drops and the flash.
			World.IntroduceNewParticle(adec);

			// Blood Particles
			float ang = Utility.GetRandomAngle();

			if (GimbalGameManager.ClientOptions.ShowParticles)
			{
				// Runs 13 times, for i from 0 through 12, and only when particles are enabled in
				// the client options.
				for (int i = 0; i <= 12; i++)
				{
					Vector2 startOff = Utility.GetRandomVectorInACircle(30);
					// Scaling y by 0.3 turns the radius-30 circle into an ellipse up to 30 by 9.
					// It is then rotated to the part's angle and moved to its position.
					startOff *= new Vector2(1, .3f);
					// Also squash this m'fing circle...
					startOff = startOff.Rotate(AbsoluteAngle);
					startOff += AbsolutePosition;
					Utility.Random.Next_f();
					FallingSprite bloodDrop = new FallingSprite(startOff, "blood");
					bloodDrop.Color = c;
					bloodDrop.IsGlowy = false;
					bloodDrop.WanderOn = true;
					bloodDrop.Physics.Angle = Utility.GetRandomAngle();
					bloodDrop.Physics.AngularVelocity = Utility.Random.Next_f(-6, 6);
					// Speed is picked in two stages, a cap below 100 and then a value below that
					// cap. Every drop's direction is aligned from the one shared ang picked before
					// the loop.
					float mag = Utility.Random.Next_f() * 100;
					float rotAng = Utility.GetRandomAlignedAngle(ang);
					bloodDrop.Physics.Velocity = new Vector2(Utility.Random.Next_f(0, mag), 0).Rotate(rotAng);
					bloodDrop.FudgeScaleWithZoomFactor = .3f;
					bloodDrop.Scale = Utility.Random.Next_f(.2f, 1.4f);
					World.IntroduceNewParticle(bloodDrop, true);
				}
			}

			// The flash fades from alpha 190 to 0 in the same red.
			Spark flash = new Spark(Physics.Position, "flash", 1.1f, new Color(c, 190), new Color(c, 0));
			flash.IsGlowy = false;
			flash.Scale = .15f;
			flash.FudgeScaleWithZoomFactor = .1f;
			World.IntroduceNewParticle(flash);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// The probability scales with frame time, so the average rate stays steady across
			// frame rates. At 1/60 s a frame the argument is 0.03.
			if (Utility.Chance((float)gameTime.ElapsedGameTime.TotalSeconds * 1.8f))
			{
				mDecal.FrameNext();
				ApplyInstantaneousImpulse(new Vector2(-200, 0), Vector2.Zero);
				// The torque ranges over -10000 to 10000 while Next_f(-1, 1) stays within its
				// bounds.
				ApplyInstantaneousTorque(Utility.Random.Next_f(-1, 1) * 10000);
			}
		}

		#endregion
	}
}
