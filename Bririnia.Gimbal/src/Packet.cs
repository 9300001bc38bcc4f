/*
 * A homing projectile with its own visual effects. The constructor fixes damage, lifetime and
 * look, then adds a muzzle-velocity kick along the normalized firing direction and registers a
 * lens flare with the world. Each Update feeds the current position to a StepSpawner and turns
 * each position it returns into a trail spark. It then steers toward the closest known enemy
 * within 1000 units, runs the base update and flickers the flare. DoImpact adds an explosion,
 * sometimes fire and smoke decals on the hit component, and a burst of sparks, shockwaves and
 * flashes when the impact is near the camera's view.
 */
namespace Bririnia.Gimbal {
	/// <summary>
	/// Represents a basic projectile.
	/// </summary>
	public sealed class Packet : BaseProjectile {
		/// <summary>
		/// Muzzle velocity of this projectile.
		/// </summary>
		public const float MuzzleVelocity = 1280;
		/// <summary>
		/// The mass of this projectile.
		/// </summary>
		public new const float Mass = 0f;
        /// <summary>
        /// Squared distance at which packets start seeking out enemies.
        /// </summary>
        public new const float MinAttractionDistanceSquared = 1000f * 1000f;
        /// <summary>
        /// Acceleration that this projectile seeks enemies with.
        /// </summary>
        public new const float Attraction = 400f;

		/// <summary>
		/// Created last in the constructor. Update passes it the packet's position each frame and
		/// reads its DrawList of positions at which trail sparks are spawned.
		/// </summary>
		private StepSpawner mStepSpawner;

		/// <summary>
		/// Creates and a new instance of a packet.
		/// </summary>
		/// <param name="containingWorld">The world this packet belongs to.</param>
		/// <param name="inPos">The initial absolute position of this packet.</param>
		/// <param name="inVel">The velocity of whatever is shooting this packet.</param>
		/// <param name="inDir">The normal direction of this packet's spray.</param>
		/// <param name="inOwner">The player which shot this packet.</param>
		/// <param name="inMurderWeapon">The component which shot this packet.</param>
		public Packet(World containingWorld, Microsoft.Xna.Framework.Vector2 inPos, Microsoft.Xna.Framework.Vector2 inVel, Microsoft.Xna.Framework.Vector2 inDir, Player inOwner, Component inMurderWeapon)
			: base(containingWorld, inPos, inVel, inDir, inOwner, inMurderWeapon) {
			// These run after the base constructor, so they override whatever values the base set
			// for the same fields.
			mStandardDamage = 32;
			mMuzzleVelocity = MuzzleVelocity;
			mMass = 0f;
			mBaseTexture = Utility.LoadTexture("packet");
			mTextureHash = "packet".GetHashCode();
			Scale = 0.35f;
			BlurOn = false;
			// Half of (64, 46), so the centre of mass is at (32, 23) in image space.
			Physics.ImageCenterOfMass = new Microsoft.Xna.Framework.Vector2(64, 46) / 2;
			mAppearTime = 0.02f;

			// 1.2 * 2 gives a lifetime of 2.4.
			mLifeTime = 1.2f * 2;

			// Normalizing first makes the added kick exactly 1280 along the direction, whatever
			// the length of inDir.
			inDir = Utility.SafeNormalize(inDir);

			// Adds to the velocity the base constructor left rather than replacing it.
			Physics.Velocity += inDir * mMuzzleVelocity;

			if (Utility.Random.Next_i() % 2 == 0) {
				Physics.AngularVelocity = Utility.Random.Next_f(2, 4);
			} else {
				Physics.AngularVelocity = Utility.Random.Next_f(2, 4);
			}

			// The flare is handed to the world as a separate particle, not attached as a decal. It
			// starts fully transparent, and Update rescales its alpha every frame.
			mFlare = new LensFlareDecal(Microsoft.Xna.Framework.Vector2.Zero, "engine_flare");
			mFlare.IsGlowy = true;
			mFlare.Color = new Microsoft.Xna.Framework.Graphics.Color((byte)130, (byte)240, (byte)255);
			mFlare.Scale = 0.7f;
			mFlare.WanderOn = false;
			mFlare.Alpha = 0f;
			mFlareAlpha = 0.3f;
			World.IntroduceNewParticle(mFlare);
			mStepSpawner = new StepSpawner(1.5f * 60f, 3f);
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime) {
			mStepSpawner.Update(gameTime, Physics.Position);

			// Each spark starts 30 units opposite its random drift direction and also inherits the
			// packet's velocity, so the trail keeps pace with the packet. For example, with
			// driftAngle 0 and driftSpeed 25, the offset is (-30, 0) and the velocity is (25, 0)
			// plus the packet's velocity.
			foreach (var item in mStepSpawner.DrawList) {
				float factor;
				Spark whole;
				float driftSpeed;
				float driftAngle;

				factor = Utility.Random.Next_f(0.3f, 2f);
				whole = new Spark(
					item,
					"particle",
					factor,
					new Microsoft.Xna.Framework.Graphics.Color(181, 255, 255, 255),
					new Microsoft.Xna.Framework.Graphics.Color(0, 0x3c, 0x78, 0)
					);
				whole.IsGlowy = true;
				whole.BlurOn = true;

				driftSpeed = Utility.Random.Next_f() * 50f;
				driftAngle = Utility.GetRandomAngle();

				whole.Physics.Velocity = Microsoft.Xna.Framework.Vector2.Transform(new Microsoft.Xna.Framework.Vector2(driftSpeed, 0), Microsoft.Xna.Framework.Matrix.CreateRotationZ(driftAngle));
				whole.Physics.Position += Microsoft.Xna.Framework.Vector2.Transform(new Microsoft.Xna.Framework.Vector2(-30f, 0f), Microsoft.Xna.Framework.Matrix.CreateRotationZ(driftAngle));
				whole.Physics.Velocity += Physics.Velocity;
				whole.FudgeScaleWithZoomFactor = 0.2f;
				whole.Scale = Utility.Random.Next_f(0.3f, 0.7f);
				World.IntroduceNewParticle(whole,true);
			}

            Microsoft.Xna.Framework.Vector2 deltaPos;
            Microsoft.Xna.Framework.Vector2 closestPos;
            float closestDistanceSquared;
            float angleDiff;

            // Homing only runs while the team knows of at least one enemy and the packet is faster
            // than 100. Below that speed, Acceleration is left as it was.
            if (Owner.Team.SensorData.KnownEnemies.Count > 0 && Physics.Speed > 100f) {
                // Steer at the closest target
                closestPos = Microsoft.Xna.Framework.Vector2.Zero;
                // Starting at float.MaxValue lets the first enemy inside the attraction range
                // always become the closest.
                closestDistanceSquared = float.MaxValue;
                bool foundOne = false;
                // KnownEnemies is enumerated while InstanceLock on the same sensor data is held.
                lock (Owner.Team.SensorData.InstanceLock) {
                    foreach (var item in Owner.Team.SensorData.KnownEnemies) {
                        deltaPos = item.TargetComponent.AbsolutePosition - Physics.Position;
                        float magSq = deltaPos.LengthSquared();
                        // The squared comparison avoids a square root. An enemy 600 units away
                        // gives 360000, under 1000000, and qualifies. One 1200 units away gives
                        // 1440000 and is ignored.
                        if (magSq < MinAttractionDistanceSquared && magSq < closestDistanceSquared) {
                            foundOne = true;
                            closestDistanceSquared = magSq;
                            // This keeps the offset from the packet to the target, not the
                            // target's absolute position, because the steering below needs that
                            // direction.
                            closestPos = deltaPos;
                        }
                    }
                }

                if (foundOne) {
                    // The sign of angleDiff picks the steering side. A positive value below
                    // ImpactNormalSpread gives an acceleration of -400 along the target direction
                    // rotated by ImpactNormalSpread. A value between -π/2 and 0 gives +400 along
                    // the same rotated direction. Any other value, including exactly 0, leaves
                    // Acceleration unchanged.
                    angleDiff = Utility.FindAngleBetweenTwoVectors(closestPos, Physics.Velocity);

                    if (angleDiff > 0f && angleDiff < ImpactNormalSpread) {
                        Physics.Acceleration = -Attraction * Utility.Rotate(Utility.SafeNormalize(closestPos), ImpactNormalSpread);
                    } else if (angleDiff < -0f && angleDiff > -Microsoft.Xna.Framework.MathHelper.PiOver2) {
                        Physics.Acceleration = Attraction * Utility.Rotate(Utility.SafeNormalize(closestPos), ImpactNormalSpread);
                    }
                }
            }
			// Runs after steering, so the base update sees this frame's acceleration.
			base.Update(gameTime);
			// The random factor multiplies the alpha already there, so the flare's brightness
			// jitters frame to frame.
			mFlare.Alpha *= Utility.Random.Next_f(0.5f, 1.5f);
		}

		public override void DoImpactSound() {
			// The sound is placed at the packet's position after the camera's adjustment for 3D
			// audio.
			GimbalGameManager.SoundManager.Play3D("packet_hit", World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(Physics.Position));
		}

		/// <summary>
		/// The base impact handling runs first. Everything after it only adds explosion, decal and
		/// particle effects.
		/// </summary>
		public override void DoImpact(Component affectedComponent, Microsoft.Xna.Framework.Vector2 worldImpactPosition, Microsoft.Xna.Framework.Vector2 targetImpactPosition, Microsoft.Xna.Framework.Vector2 normal) {
			base.DoImpact(affectedComponent, worldImpactPosition, targetImpactPosition, normal);

			Microsoft.Xna.Framework.Vector2 decalOffset;

			decalOffset = Microsoft.Xna.Framework.Vector2.Zero;
			if (affectedComponent != null) {
				// Moves the explosion 10 units outward along the line from the hit craft's root
				// attachment to the impact point. With no component hit, the offset stays zero.
				decalOffset = Utility.SafeNormalize(worldImpactPosition - affectedComponent.RootParentAttachment.AbsolutePosition) * 10f;
			}

			// Both explosion values scale with mAblatedFactor. A factor of 0.5 gives 155 and 14.
			World.Explosions.SafeAdd(new Explosion(World, Owner, MurderWeapon, worldImpactPosition + decalOffset, 310 * mAblatedFactor, 28 * mAblatedFactor, 1f, false));

			// Only when a component was hit, and then with a 70% chance, the component gets a
			// 1-second fire emitter and a smoke emitter vapating for 2 seconds at
			// targetImpactPosition.
			if (affectedComponent != null && Utility.Random.Next_f() < 0.7f) {
				FireEmitter fire;
				VaporEmitter smokey;

				fire = new FireEmitter(new System.TimeSpan(0, 0, 1), 0.2f, targetImpactPosition.X, targetImpactPosition.Y, false);
				affectedComponent.AddShortLivedDecalToThis(fire);

				smokey = new VaporEmitter(1f, 3f, targetImpactPosition.X, targetImpactPosition.Y);
				smokey.Vapate(new System.TimeSpan(0, 0, 2));
				affectedComponent.AddShortLivedDecalToThis(smokey);
			}

			// Visual effects are skipped unless the impact is within the view frustum, using a
			// margin of 1000.
			if (World.Camera.GetIsInViewFrustum(worldImpactPosition, 1000f)) {
				// The ShowParticles option gates only the 15 sparks and 4 glow sprites. The ion
				// sparks, shockwaves and flashes below are still made whenever the impact is in
				// view.
				if (GimbalGameManager.ClientOptions.ShowParticles) {
					for (int i = 0; i < 15; i++) {
						float factor;
						Spark whole;

						factor = Utility.Random.Next_f(0.3f, 2f);
						whole = new Spark(
							worldImpactPosition,
							"particle",
							factor,
							new Microsoft.Xna.Framework.Graphics.Color(100, 245, 255, 255),
							new Microsoft.Xna.Framework.Graphics.Color(128, 0, 0, 0)
							);
						whole.BlurOn = true;
						whole.IsGlowy = true;

						// Sparks fly out at speed 800 in an arc of width ImpactNormalSpread around
						// the surface normal's angle.
						whole.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(800, Utility.GetAngle(normal), ImpactNormalSpread);
						whole.FudgeScaleWithZoomFactor = 0.2f;

						whole.Scale = Utility.Random.Next_f(0.3f, 1f);
						World.IntroduceNewParticle(whole);
					}

					for (int i = 0; i < 4; i++) {
						float factor;
						SpriteProperties firstBit;
						SpriteProperties secondBit;
						TransitionSprite whole;

						factor = Utility.Random.Next_f(2f, 5f);
						firstBit = new SpriteProperties();
						firstBit.Color = new Microsoft.Xna.Framework.Graphics.Color(237, 253, 255, 220);
						firstBit.Scale = new Microsoft.Xna.Framework.Vector2(1f, 1f);
						secondBit = new SpriteProperties();
						secondBit.Color = new Microsoft.Xna.Framework.Graphics.Color(73, 240, 255, 0);
						secondBit.Scale = new Microsoft.Xna.Framework.Vector2(0.3f, 0.3f);
						whole = new TransitionSprite(
							worldImpactPosition,
							"particle",
							factor,
							firstBit,
							secondBit
							);
						whole.IsGlowy = true;
						whole.BlurOn = true;
						whole.FudgeScaleWithZoomFactor = 0.3f;

						// Same arc as the sparks above, but at speed 140, so these glows stay
						// close to the impact.
						whole.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(140, Utility.GetAngle(normal), ImpactNormalSpread);
						whole.Scale = Utility.Random.Next_f(0.3f, 1.2f);
						World.IntroduceNewParticle(whole);
					}
				}
				// Sparks
				for (int i = 0; i < 5; i++) {
					float factor;
					float sizeFactor;
					SpriteProperties firstBit;
					SpriteProperties secondBit;
					TransitionSprite whole;
					float driftSpeed;
					float driftAngle;

					factor = Utility.Random.Next_f(0.5f, 2f);

					// sizeFactor scales both ends of the transition, from 0.7 at the start to 2.1
					// at the end, and caps the drift speed at 42.
					sizeFactor = 0.7f;

					firstBit = new SpriteProperties();
					firstBit.Color = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 200);
					firstBit.Scale = new Microsoft.Xna.Framework.Vector2(1, 1) * sizeFactor;
					secondBit = new SpriteProperties();
					secondBit.Color = new Microsoft.Xna.Framework.Graphics.Color(200, 150, 150, 0);
					secondBit.Scale = new Microsoft.Xna.Framework.Vector2(3, 3) * sizeFactor;
					whole = new TransitionSprite(
						worldImpactPosition,
						"fireball_ion",
						factor,
						firstBit,
						secondBit
						);
					whole.IsGlowy = true;

					driftSpeed = Utility.Random.Next_f() * 60f * sizeFactor;
					driftAngle = Utility.GetRandomAngle();

					whole.Physics.Velocity = Microsoft.Xna.Framework.Vector2.Transform(new Microsoft.Xna.Framework.Vector2(driftSpeed, 0), Microsoft.Xna.Framework.Matrix.CreateRotationZ(driftAngle));
					whole.BlurOn = false;
					whole.FudgeScaleWithZoomFactor = 0.05f;
					whole.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);

					whole.Scale = Utility.Random.Next_f() * 0.8f;
					World.IntroduceNewParticle(whole);
				}

				// Shockwaves
				for (int i = 1; i <= 2; i++) {
					float factor;
					SpriteProperties firstBit;
					SpriteProperties secondBit;
					BaseDecal whole;

					factor = Utility.Random.Next_f(0.8f, 1.2f);
					firstBit = new SpriteProperties();
					firstBit.Color = new Microsoft.Xna.Framework.Graphics.Color(160, 245, 255, 130);
					firstBit.Scale = new Microsoft.Xna.Framework.Vector2(0.3f, 0.3f) * factor;
					secondBit = new SpriteProperties();
					secondBit.Color = new Microsoft.Xna.Framework.Graphics.Color(160, 245, 255, 0);
					secondBit.Scale = new Microsoft.Xna.Framework.Vector2(0.9f, 0.9f) * factor;
					whole = new TransitionSprite(
						worldImpactPosition,
						"shockwave_ion",
						1.2f,
						firstBit,
						secondBit
						);
					whole.Physics.Angle = Utility.GetRandomAngle();
					whole.IsGlowy = true;
					World.IntroduceNewParticle(whole);
				}

				SpriteProperties shockwaveStart;
				SpriteProperties shockwaveEnd;
				BaseDecal shockwaveSprite;

				shockwaveStart = new SpriteProperties();
				shockwaveStart.Color = new Microsoft.Xna.Framework.Graphics.Color(160, 245, 255, 130);
				shockwaveStart.Scale = new Microsoft.Xna.Framework.Vector2(0.3f, 0.3f);
				shockwaveEnd = new SpriteProperties();
				shockwaveEnd.Color = new Microsoft.Xna.Framework.Graphics.Color(160, 245, 255, 0);
				shockwaveEnd.Scale = new Microsoft.Xna.Framework.Vector2(1f, 1f);
				// A single plain shockwave lasting 0.4 that grows from 0.3 to full scale while
				// fading out.
				shockwaveSprite = new TransitionSprite(
					worldImpactPosition,
					"shockwave",
					0.4f,
					shockwaveStart,
					shockwaveEnd
					);
				shockwaveSprite.IsGlowy = true;
				World.IntroduceNewParticle(shockwaveSprite);

				float sizeFactor2;

				sizeFactor2 = 0.9f;
				Spark flash, bflash;

				// A very short white flash at scale 1.35, then a longer tinted flash at scale 1.8.
				// Both sizes come from sizeFactor2 of 0.9.
				flash = new Spark(
					worldImpactPosition,
					"flash",
					0.02f,
					new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 255),
					new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 0)
					);
				flash.IsGlowy = true;
				flash.Scale = 1.5f * sizeFactor2;
				flash.FudgeScaleWithZoomFactor = 0.1f;
				World.IntroduceNewParticle(flash);

				bflash = new Spark(
					worldImpactPosition,
					"flash",
					0.9f,
					new Microsoft.Xna.Framework.Graphics.Color(195, 247, 255, 60),
					new Microsoft.Xna.Framework.Graphics.Color(99, 235, 255, 0)
					);
				bflash.IsGlowy = true;
				bflash.Scale = 2f * sizeFactor2;
				bflash.FudgeScaleWithZoomFactor = 0.1f;
				World.IntroduceNewParticle(bflash);
			}
		}
	}
}
