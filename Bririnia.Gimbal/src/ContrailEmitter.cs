/*
 * Spawns drifting vapor puffs behind a moving parent for a fixed burn time, which starts on the
 * first Update with trails enabled. Each frame a StepSpawner is fed the emitter position and
 * yields spawn positions. Each position becomes a randomized puff particle that grows and fades,
 * and puffs get smaller and fainter as the burn goes on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    [Serializable]
    public sealed class ContrailEmitter : BaseDecal
    {
        private TimeSpan mStartBurnTime;
        private TimeSpan mBurnDuration;
        private float mVaporScale;

        private StepSpawner mStepSpawner;

        public ContrailEmitter(TimeSpan duration, float scale, float x, float y)
            : base(x, y)
        {
            mBurnDuration = duration;
            mVaporScale = scale;

            mStepSpawner = new StepSpawner(2, 3);
        }

        public override void UpdateLocalDecals()
        {
            Vector2 emitterParticlePos = AbsolutePosition;
        }

        public override void Update(GameTime gameTime)
        {
            if (GimbalGameManager.ClientOptions.ShowTrails == true)
            {
                if (mStartBurnTime == default(TimeSpan))
                    mStartBurnTime = gameTime.TotalGameTime;
                TimeSpan now = gameTime.TotalGameTime;
                // With a zero duration this test is never true, so the division below is never
                // reached.
                if (now < mStartBurnTime + mBurnDuration)
                {
                    Vector2 pos = AbsolutePosition;

                    // Leads the emitter position by one frame of the parent's motion.
                    pos += ParentAttachment.AbsoluteVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // The fraction of the burn that has elapsed: a 4 s burn that is 1 s in gives
                    // 0.25.
                    float fraction = (((float)now.TotalMilliseconds - (float)mStartBurnTime.TotalMilliseconds) / 1000) / (float)mBurnDuration.TotalSeconds;

                    MathHelper.Lerp(1, 0, fraction);

                    mStepSpawner.Update(gameTime, pos);

                    foreach (Vector2 position in mStepSpawner.DrawList)
                    {
                        SpriteProperties endProps;

                        // Scale is a random 1.3 to 2.5, times mVaporScale, times 5, times (1.5 −
                        // fraction). A draw of 2 with mVaporScale 1 at fraction 0.25 gives 12.5,
                        // so the puff grows from 1.0 to 2.5.
                        float scale = Utility.Random.Next_f(1.3f, 2.5f);
                        scale *= mVaporScale;
                        scale *= 5;
                        scale *= 1 - fraction + 0.5f;

                        // Opacity falls as the burn fraction rises and gets its own random factor
                        // for each puff.
                        byte alpha = (byte)(MathHelper.Lerp(1, 0, fraction) * (100.0 * Utility.Random.Next_f()));

                        SpriteProperties startProps = new SpriteProperties();
                        startProps.Color = new Color((byte)255, (byte)255, (byte)255, alpha);
                        startProps.Scale = new Vector2(0.08f * scale, 0.08f * scale);

                        endProps = new SpriteProperties();
                        // The fully transparent end colour makes each puff fade out over its
                        // random floatT of 0.5 to 2.
                        endProps.Color = new Color((byte)255, (byte)255, (byte)255, (byte)0);
                        endProps.Scale = new Vector2(0.2f * scale, 0.2f * scale);

                        TransitionSprite grr = null;

                        byte type = (byte)Utility.Random.Next_i(0, 2);
                        float floatT = Utility.Random.Next_f(0.5f, 2f);
                        grr = new TransitionSprite(position, "contrail_puff", floatT, startProps, endProps);

                        grr.Physics.Angle = Utility.GetRandomAngle();
                        grr.Physics.AngularVelocity = Utility.Random.Next_f(-1, 1);

                        grr.WanderOn = true;

                        World.IntroduceNewParticle(grr);
                    }
                }
            }

            // Runs even when trails are hidden.
            base.Update(gameTime);
        }
    }
}
