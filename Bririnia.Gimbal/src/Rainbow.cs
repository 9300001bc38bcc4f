/*
 * Defines a rainbow-colored projectile that curves in flight and bursts into particles when it
 * hits. The constructor sets damage, mass, texture and a 0.7s lifetime, picks a random turn rate,
 * and adds muzzle speed along the firing direction. Update rotates the velocity by that rate each
 * frame before the base update. DoImpact runs the base hit handling, then, only if the hit lies
 * within the camera's view margin, spawns sparks, a shockwave, an animated splode, a flash and a
 * flame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
	/// <summary>
	/// The Rainbow is a probe that spins and splodes in a trail of particles.
	/// </summary>
	public sealed class Rainbow : BaseProjectile
	{
		public const float MuzzleVelocity = 3280f; //way too fast to explode on impact anyway
		public const float Mass = 20;

		private float mHookPerSecond;

		public Rainbow (World containingWorld, Vector2 inPos, Vector2 inVel, Vector2 inDir, Player inOwner, Component inMurderWeapon)
			: base(containingWorld, inPos, inVel, inDir, inOwner, inMurderWeapon)
		{
			//parameterize
			mStandardDamage = 3.2f;
			mMuzzleVelocity = MuzzleVelocity;
			mMass = Mass;
			mBaseTexture = Utility.LoadTexture("rainbow");
			mTextureHash = "rainbow".GetHashCode();

			//customised
			Scale = 0.9f;
			WidthMultiplier *= 0.4f;
			Physics.ImageCenterOfMass = new Vector2(16f, 16f);
			mAppearTime = 0.02f;
			mLifeTime = 0.7f;
			// Turn rate per second, taken as the X of a random radial vector built from a value
			// between -12 and 12, so each shot curves differently.
			mHookPerSecond = Utility.GetRandomRadialVector(Utility.Random.Next_f(-12f, 12f)).X;

			// Normalizing first makes the added speed exactly MuzzleVelocity whatever inDir's
			// length; it is added on top of the existing velocity.
			inDir = Utility.SafeNormalize(inDir);
			Physics.Velocity += (inDir * mMuzzleVelocity);

			//customise for rainbow color:
			Color = Utility.GetRainbowColor();
		}

		public override void Update (GameTime gameTime)
		{
			// The rotation is scaled by the frame's elapsed seconds, so the curve rate doesn't
			// depend on frame rate.
			Physics.Velocity = Utility.Rotate(Physics.Velocity, (float)gameTime.ElapsedGameTime.TotalSeconds * mHookPerSecond);
			base.Update (gameTime);
		}

		public override void DoImpact(Component affectedComponent, Vector2 worldImpactPosition, Vector2 targetImpactPosition, Vector2 normal)
		{
			base.DoImpact(affectedComponent, worldImpactPosition, targetImpactPosition, normal);

			//new effect--pure funky rainbowy/bold
			if (World.Camera.GetIsInViewFrustum(worldImpactPosition, 1000f)) { // don't sweat off-screen sparks--they're too small to be deterministic anyway, i think
			
				//do several big white sparks
				int i;
				// Five sparks, i from 0 to 4, each living 2 to 2.8 seconds, sized 0.7 to 1.3 and
				// shrinking to 0.3 as alpha goes from 255 to 0.
				for (i = 0; i <= 4; i++) {
					//parameterize
					float sparkLifeTime = (Utility.Random.Next_f() * 0.8f) + 2f;

					float sparkSize = Utility.Random.Next_f(0.7f,1.3f);
					SpriteProperties sparkStart = new SpriteProperties(); //rainbowy color
					sparkStart.Color = new Color(Utility.GetRainbowColor(),(byte)255);
					sparkStart.Scale = new Vector2(sparkSize, sparkSize);

					SpriteProperties sparkEnd = new SpriteProperties();
					sparkEnd.Color = new Color(Utility.GetRainbowColor(),(byte)0);
					sparkEnd.Scale = new Vector2(0.3f, 0.3f);

					TransitionSprite newSpark = new TransitionSprite(worldImpactPosition, "particle", sparkLifeTime, sparkStart, sparkEnd);
					newSpark.IsGlowy = true;
					newSpark.BlurOn = true;
					newSpark.FudgeScaleWithZoomFactor = 0.3f;

					//have it wander a little
					newSpark.WanderOn = true;
					newSpark.WanderBoost = 2f;
					newSpark.Color = Utility.GetRainbowColor();

					//push to fly at random angle
					float speed = Utility.Random.Next_f() * 100f;
					float angle = Utility.GetRandomAngle();
					// Rotating (speed, 0) by a random angle sends each spark in a random direction
					// at a speed from 0 to 100.
					newSpark.Physics.Velocity = Vector2.Transform(new Vector2(speed, 0), Matrix.CreateRotationZ(angle));
					World.IntroduceNewParticle(newSpark, true);
				}

				//do a shockwave
				Color sharedColor = Utility.GetRainbowColor();

				SpriteProperties shockwaveStart = new SpriteProperties();
				shockwaveStart.Color = new Color(sharedColor, (byte)10);
				// The shockwave starts at GlobalRangeAdjustment scale and a faint alpha of 10, and
				// ends at scale 1 and alpha 0 over 0.4s.
				shockwaveStart.Scale = new Vector2(GlobalRangeAdjustment, GlobalRangeAdjustment);

				SpriteProperties shockwaveEnd = new SpriteProperties();
				shockwaveEnd.Color = new Color(sharedColor, (byte)0);
				shockwaveEnd.Scale = new Vector2(1f, 1f);

				TransitionSprite newWave = new TransitionSprite(worldImpactPosition, "shockwave", 0.4f, shockwaveStart, shockwaveEnd);
				newWave.FudgeScaleWithZoomFactor = 0.05f;
				newWave.IsGlowy = true;

				World.IntroduceNewParticle(newWave);

				//do a rainbow splode

				AnimatedDecal splode = new AnimatedDecal(worldImpactPosition, "splode5", 1f, 64, 64, 5, 25, 1);
				splode.Color = sharedColor;
				splode.IsGlowy = true;
				splode.Physics.Angle = Utility.GetRandomAngle();
				splode.Scale = (Utility.Random.Next_f() * 0.7f) + 0.7f;

				World.IntroduceNewParticle(splode);

				//fourth, do a spark
				float sizeMod = 0.5f;

				// The flash lasts 0.05 × 0.4 = 0.02s at scale 1.5 × 0.5 = 0.75.
				Spark spark4 = new Spark(worldImpactPosition, "flash", 0.05f * 0.4f, new Color((byte)255, (byte)255, (byte)255, (byte)255), new Color((byte)255, (byte)255, (byte)255, (byte)0));
				spark4.Color = sharedColor;
				spark4.IsGlowy = true;
				spark4.Scale = 1.5f * sizeMod;

				World.IntroduceNewParticle(spark4);


				//third, do a flame
				SpriteProperties starterFlame = new SpriteProperties();
				starterFlame.Color = new Color(sharedColor,(byte)80);
				// The flame shrinks from 3 × 0.5 = 1.5 to 0.5 while alpha drops from 80 to 0 over
				// 0.2s.
				starterFlame.Scale = new Vector2(1, 1) * 1 * 3 * sizeMod;
				SpriteProperties enderFlame = new SpriteProperties();
				enderFlame.Color = new Color(sharedColor,(byte)0);
				enderFlame.Scale = new Vector2(1, 1) * 1 * 1 * sizeMod;

				TransitionSprite flameSprite;
				flameSprite = new TransitionSprite(worldImpactPosition, "engine_flare", 0.2f, starterFlame, enderFlame);
				flameSprite.IsGlowy = true;

				World.IntroduceNewParticle(flameSprite);
			}		
		}
	}
}
