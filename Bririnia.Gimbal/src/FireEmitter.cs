/*
 * Spawns a timed burst of fire effects at a point attached to a parent. During the burn, each
 * Update places flame, smoke and occasional spark particles at positions supplied by a
 * StepSpawner, and keeps a flare and a lens glare on the emitter. The burn window starts at the
 * first Update and lasts the given duration, after which Update calls Destroy. Flare and glare are
 * built in VirtualBuildDecals and handed to the world as separate particles, so UpdateLocalDecals
 * moves them and CleanUpAfterSelf removes them from the glowy list. A looping 3D fire sound
 * follows the emitter while it is alive and sound is enabled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal {
    [Serializable]
    public sealed class FireEmitter : BaseDecal {
        private TimeSpan mStartBurnTime;
        private TimeSpan mBurnDuration;
        private StepSpawner mStepSpawner;
        private Cue mCueNoise;

        private float mVaporScale;
        private BaseDecal mFlare;
        private BaseDecal mGlare;
        private AudioEmitter mNoiseEmitter;
        private bool mMakeSound;

        public FireEmitter(TimeSpan duration, float scale, float x, float y, bool makeSound) : base(x, y) {
            mPerformanceCost = 10;
            mBurnDuration = duration;
            mVaporScale = scale;
            mStepSpawner = new StepSpawner(3f, 10f);
            mMakeSound = makeSound;

            // Orientation is set once here and Update only moves Position. DopplerScale 0 removes
            // Doppler pitch shifting, in line with the zero Velocity that Update sets.
            mNoiseEmitter = new AudioEmitter();
            mNoiseEmitter.Up = new Vector3(0f, 0f, -1f);
            mNoiseEmitter.Forward = new Vector3(0f, -1f, 0f);
            mNoiseEmitter.DopplerScale = 0f;
        }

        #region Decals
        internal override void VirtualBuildDecals() {
            base.VirtualBuildDecals();

            // Flare and glare are not attached as child decals. They are world particles at the
            // origin until UpdateLocalDecals or Update moves them to the emitter.
            mFlare = new BaseDecal(Vector2.Zero, "flash");
            mFlare.IsGlowy = true;
            mFlare.Color = new Color((byte)255, (byte)222, (byte)120);
            mFlare.Alpha = 0.3f;
            mFlare.Scale = 0.1f;
            mFlare.FudgeScaleWithZoomFactor = 0.1f;
            World.IntroduceNewParticle(mFlare);

            mGlare = new LensFlareDecal(Vector2.Zero, "engine_flare");
            mGlare.IsGlowy = true;
            mGlare.Color = new Color((byte)255, (byte)250, (byte)219);
            mGlare.Alpha = 0.3f;
            mGlare.Scale = 0.3f;
            mGlare.FudgeScaleWithZoomFactor = 0.1f;
            World.IntroduceNewParticle(mGlare);
        }

        public override void UpdateLocalDecals() {
            Vector2 ap = AbsolutePosition;

            mFlare.Physics.Position = ap;
            mGlare.Physics.Position = ap;
        }

        public override void CleanUpAfterSelf() {
            World.GlowyParticles.SafeRemove(mFlare);
            World.GlowyParticles.SafeRemove(mGlare);
            base.CleanUpAfterSelf();
        }

        public override void Destroy() {
            if (mFlare != null) {
                //these appear in flaky ways, so, hide 'em!
                mFlare.On = false;
                mFlare.Alive = false;
            }
            if (mFlare != null) {
                mGlare.On = false;
                mGlare.Alive = false;
            }
            base.Destroy();
        }
        #endregion

        public override void Update(GameTime gameTime) {
            // A default TimeSpan marks the burn as not yet started, so the first Update captures
            // the start time. A zero duration sends that same call straight to Destroy.
            if (mStartBurnTime == default(TimeSpan)) {
                mStartBurnTime = gameTime.TotalGameTime;
            }
            TimeSpan currentTime = gameTime.TotalGameTime;

            if (currentTime < mStartBurnTime + mBurnDuration) {
                Vector2 pos = AbsolutePosition;
                // Particles are placed one frame ahead along the parent's velocity.
                pos += ParentAttachment.AbsoluteVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

                float masterStrength = 1f;

                const float startEffects = 100f;
                // Faster parents get shorter-lived particles. Above a speed of 100, each unit of
                // speed removes 0.0003, so a speed of 2100 gives 0.4, and the floor of 0.2 is
                // reached near 2767.
                float speedAboveStart = ParentAttachment.AbsoluteVelocity.Length() - startEffects;
                if (speedAboveStart > 0) {
                    masterStrength -= (speedAboveStart * 0.0003f);//arbitrary!
                }
                if (masterStrength < 0.2f) {
                    masterStrength = 0.2f;
                }

                // strength runs from 0 at the start of the burn to 1 at its end, and oppStrength
                // is its complement. Halfway through a 4 second burn both are 0.5, which lowers
                // the flare alpha to 0.15 and the spark chance to 0.05.
                float strength = ((float)currentTime.TotalSeconds - (float)mStartBurnTime.TotalSeconds) / (float)mBurnDuration.TotalSeconds;
                float oppStrength = MathHelper.Lerp(1f, 0f, strength);

                mFlare.On = true;
                mFlare.Physics.Position = AbsolutePosition;
                mFlare.Alpha = 0.3f * oppStrength;
                mGlare.On = true;
                mGlare.Physics.Position = AbsolutePosition;
                // The glare alpha is redrawn at random every frame, so it flickers below a ceiling
                // that shrinks as the burn goes on.
                mGlare.Alpha = Utility.Random.Next_f(0f, 0.2f * oppStrength);

                // The spawner is updated before the view check, so it keeps advancing while the
                // emitter is off screen and no particles are made.
                mStepSpawner.Update(gameTime, pos);

                // Particles are created only when the position is in view within a margin of 1000
                // and flames are enabled. The flare, glare and sound run either way.
                if (World.Camera.GetIsInViewFrustum(pos, 1000f)) {
                    foreach (Vector2 v in mStepSpawner.DrawList) {
                        if (GimbalGameManager.ClientOptions.FlamesOn) {
                            float scale = Utility.Random.Next_f(1f, 1.9f);
                            // Size shrinks over the burn because the factor 1 - strength + 0.5
                            // falls from 1.5 to 0.5. With a vapour scale of 1 and a random pick of
                            // 1, a fresh flame has scale 7.5, an inner size of 0.6 and an outer
                            // size of 1.5.
                            scale *= mVaporScale * 5f * (1 - strength + 0.5f);

                            // The flame's starting alpha is random up to 100, reduced by the same
                            // fade, and it blends to a fully transparent orange outer colour.
                            byte colorOut = (byte)(MathHelper.Lerp(1f, 0f, strength) * (0f + 100f * Utility.Random.Next_f()));

                            const float innerBase = 0.08f;
                            const float outerBase = 0.2f;

                            SpriteProperties inner = new SpriteProperties();
                            inner.Color = new Color((byte)255, (byte)253, (byte)119, colorOut);
                            inner.Scale = new Vector2(innerBase * scale, innerBase * scale);
                            SpriteProperties outer = new SpriteProperties();
                            outer.Color = new Color((byte)255, (byte)85, (byte)1, (byte)0);
                            outer.Scale = new Vector2(outerBase * scale, outerBase * scale);

                            TransitionSprite repTrail = null;

                            int t = Utility.Random.Next_i(0, 2);
                            // Flame lifetime is 0.78 to 1 times masterStrength, so fast parents
                            // get shorter flames.
                            float life = Utility.Random.Next_f(0.78f, 1f) * masterStrength;
                            switch (t) {
                                case 0:
                                    repTrail = new TransitionSprite(v, "fireball_a", life, inner, outer);
                                    break;
                                case 1:
                                    repTrail = new TransitionSprite(v, "fireball_b", life, inner, outer);
                                    break;
                                case 2:
                                    repTrail = new TransitionSprite(v, "fireball_c", life, inner, outer);
                                    break;
                            }

                            repTrail.BoostCurve = true;
                            repTrail.IsGlowy = true;
                            repTrail.Physics.Angle = Utility.GetRandomAngle();
                            repTrail.Physics.AngularVelocity = Utility.Random.Next_f(-1f, 1f);
                            repTrail.WanderOn = true;
                            repTrail.FudgeScaleWithZoomFactor = 0.1f;
                            World.IntroduceNewParticle(repTrail, true);

                            //smoke, too
                            float lifeB = Utility.Random.Next_f(0.2f, 2.5f) * masterStrength;
                            // The smoke puff uses the same scale but has its own lifetime of 0.2
                            // to 2.5 times masterStrength. It grows to twice the flame's outer
                            // size while fading to transparent grey.
                            SpriteProperties innerB = new SpriteProperties();
                            innerB.Color = new Color((byte)40, (byte)40, (byte)40, (byte)20);
                            innerB.Scale = new Vector2(innerBase * scale, innerBase * scale);
                            SpriteProperties outerB = new SpriteProperties();
                            outerB.Color = new Color((byte)40, (byte)40, (byte)40, (byte)0);
                            outerB.Scale = new Vector2(outerBase * 2f * scale, outerBase * 2f * scale);

                            TransitionSprite repTrailB;
                            repTrailB = new TransitionSprite(v, "smoke_A", lifeB, innerB, outerB);
                            repTrailB.Physics.Angle = Utility.GetRandomAngle();
                            repTrailB.WanderOn = true;
                            repTrailB.WanderBoost = 0.2f;
                            repTrailB.FudgeScaleWithZoomFactor = 0.1f;
                            World.IntroduceNewParticle(repTrailB);

                            //Sparks!
                            const float sparkChance = 0.1f;
                            const float zoomOutThreshold = -3f;

                            float sparkChanceWithThrottle = sparkChance * oppStrength;

                            // A spark needs both the fading chance and a camera Z above -3. It
                            // starts 6 units out from the flame at a random angle and moves along
                            // that angle at up to 150.
                            if (Utility.Random.Next_f() < sparkChanceWithThrottle && World.Camera.Z > zoomOutThreshold) {
                                float maxSparkLife = Utility.Random.Next_f(0.3f, 2f);
                                Spark sparkParticle = new Spark(v, "particle", maxSparkLife, new Color((byte)255, (byte)237, (byte)181, (byte)255), new Color((byte)128, (byte)0, (byte)0, (byte)0));
                                sparkParticle.IsGlowy = true;
                                sparkParticle.BlurOn = true;
                                float startSpeed = Utility.Random.Next_f() * 150f;
                                float ang = Utility.GetRandomAngle();
                                sparkParticle.Physics.Velocity = Vector2.Transform(new Vector2(startSpeed, 0f), Matrix.CreateRotationZ(ang));
                                sparkParticle.Physics.Position += Vector2.Transform(new Vector2(6f, 0f), Matrix.CreateRotationZ(ang));
                                sparkParticle.Scale = Utility.Random.Next_f(0.4f, 0.8f);
                                World.IntroduceNewParticle(sparkParticle, true);
                            }
                        }
                    }
                }
            } else {
                // After the burn window ends, no particles are made and the flare and glare are no
                // longer refreshed here.
                Destroy();
            }
            if (Alive == true) {
                if (mMakeSound && GimbalGameManager.ClientOptions.SoundOn) {
                    mNoiseEmitter.Position = World.Camera.GetAdjustedSoundPosition(AbsolutePosition);
                    mNoiseEmitter.Velocity = Vector3.Zero;

                    // A new cue is started when there is none or the last one has stopped, so the
                    // fire sound restarts itself. Otherwise only its 3D position is refreshed
                    // against the camera's listener.
                    if (mCueNoise == null || mCueNoise.IsStopped) {
                        mCueNoise = GimbalGameManager.SoundManager.Play3D("raging_fire", World.Camera.Sound3DListener, mNoiseEmitter);
                        mCueNoise.SetVariable("volume", 1f);
                    } else {
                        mCueNoise.Apply3D(World.Camera.Sound3DListener, mNoiseEmitter);
                    }
                }
            }
            base.Update(gameTime);
        }

        public override void StopSounds() {
            // Stops the cue only under the same two conditions Update uses to start it.
            if (mMakeSound && GimbalGameManager.ClientOptions.SoundOn) {
                GimbalGameManager.SoundManager.Stop(mCueNoise);
            }
        }

    }
}
