/*
 * Each Update compares the parent's absolute speed with Physics.SpeedOfSound and adds particles to
 * the World. It spawns them only when there is a parent, particles are enabled, and the position
 * passes the camera's frustum check. mWasSupersonic remembers the previous speed state, so the
 * shockwave fires once on the rising edge, while mLastPuffTime keeps the vapour puffs more than
 * 0.1 seconds apart.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Watches its part's speed: when it passes the speed of sound a shockwave ring bursts out,
    /// and while it stays above, faint vapour puffs trail from the part. Draws nothing itself.
    /// </summary>
    [Serializable]
    public sealed class MachWave : BaseDecal
    {
        /// <summary>
        /// Updated only while there is a parent and particles are on, so it keeps its old value
        /// while particles are switched off.
        /// </summary>
        private bool mWasSupersonic;
        /// <summary>
        /// Starts at TimeSpan.Zero, so the first puff can come as soon as game time passes 0.1
        /// seconds.
        /// </summary>
        private TimeSpan mLastPuffTime;
        private static readonly TimeSpan PuffPeriod = Utility.GetTimeSpanInSeconds(0.1f);

        public MachWave(Vector2 inPos)
            : base(inPos)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (ParentAttachment != null && GimbalGameManager.ClientOptions.ShowParticles)
            {
                bool supersonic = ParentAttachment.AbsoluteVelocity.Length() > Physics.SpeedOfSound;
                Vector2 pos = AbsolutePosition;
                // Off screen nothing spawns, yet mWasSupersonic still becomes true below. A part
                // that broke the sound barrier out of view therefore shows no ring when it flies
                // into view.
                if (supersonic && World.Camera.GetIsInViewFrustum(pos, 1000f))
                {
                    if (!mWasSupersonic)
                    {
                        SpriteProperties begin = new SpriteProperties(new Color((byte)255, (byte)255, (byte)255, (byte)60), 0.3f);
                        SpriteProperties end = new SpriteProperties(new Color((byte)255, (byte)255, (byte)255, (byte)0), 1.2f);
                        TransitionSprite boom = new TransitionSprite(pos, "shockwave", 0.5f, begin, end);
                        boom.FudgeScaleWithZoomFactor = 0.05f;
                        boom.IsGlowy = true;
                        World.IntroduceNewParticle(boom);
                    }
                    // The comparison is strictly greater, so at 60 frames per second a puff comes
                    // about every seventh frame.
                    if (gameTime.TotalGameTime > mLastPuffTime + PuffPeriod)
                    {
                        SpriteProperties begin = new SpriteProperties(new Color((byte)255, (byte)255, (byte)255, (byte)30), 0.2f);
                        SpriteProperties end = new SpriteProperties(new Color((byte)255, (byte)255, (byte)255, (byte)0), 0.6f);
                        TransitionSprite puff = new TransitionSprite(pos, "contrail_puff", 0.4f, begin, end);
                        puff.Physics.Angle = Utility.GetRandomAngle();
                        puff.WanderOn = true;
                        World.IntroduceNewParticle(puff);
                        // Stamped with the current frame's time rather than the last time plus the
                        // period, so missed intervals are not made up.
                        mLastPuffTime = gameTime.TotalGameTime;
                    }
                }
                mWasSupersonic = supersonic;
            }
            // Runs whether or not anything was spawned this frame.
            base.Update(gameTime);
        }
    }
}
