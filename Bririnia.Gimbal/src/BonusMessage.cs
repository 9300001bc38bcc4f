/*
 * A timed score popup: it records the time it was created, fades in over a quarter of
 * FadeDuration, stays until DefaultNaturalLifespan seconds have passed, then fades out over
 * FadeDuration and reports IsDead. Update must run each frame for FadeAlpha, Color and the flags
 * to move on. ForceFadeOut moves the timestamp back so that the fade-out starts at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    public sealed class BonusMessage
    {
        /// <summary>
        /// These are static and writable, so changing them affects every message, including ones
        /// already alive.
        /// </summary>
        public static float DefaultNaturalLifespan = 6f;
        public static float FadeDuration = 1f;

        private int mAmount;
        
        private bool mIsFading;
        private bool mIsDead;
        private float mFadeAlpha;
        private float mFadeProgress;
        private float mTimeStamp;
        private Color mColor = Color.White;

        public BonusMessage(int amount, GameTime gameTime)
        {
            mAmount = amount;
            mTimeStamp = (float)gameTime.TotalGameTime.TotalSeconds;
        }

        public bool IsDead { get { return mIsDead; } }

        public void Update(GameTime gameTime)
        {
            if (mIsFading)
            {
                // Counts down from 1 over the fade: with lifespan 6 and fade 1, at 6.5 seconds
                // after TimeStamp the ratio is 0.5.
                mFadeProgress = 1f - ((float)(gameTime.TotalGameTime.TotalSeconds - TimeStamp - DefaultNaturalLifespan) / FadeDuration);
                // Hermite with both tangents 0 and endpoints 0 and 1 is a smoothstep, which eases
                // the alpha at both ends.
                mFadeProgress = MathHelper.Hermite(0, 0, 1, 0, mFadeProgress);
                mFadeAlpha = mFadeProgress;

                mIsDead = gameTime.TotalGameTime.TotalSeconds > (TimeStamp + DefaultNaturalLifespan + FadeDuration);
            }
            else
            {
                // The fade-in lasts FadeDuration/4, which is 0.25 seconds here; 0.125 seconds in,
                // the clamped ratio is 0.5.
                mFadeProgress = MathHelper.Clamp((float)(gameTime.TotalGameTime.TotalSeconds - TimeStamp) / (FadeDuration / 4f), 0, 1);
                mFadeProgress = MathHelper.Hermite(0, 0, 1, 0, mFadeProgress);
                mFadeAlpha = mFadeProgress;

                mIsFading = gameTime.TotalGameTime.TotalSeconds > (TimeStamp + DefaultNaturalLifespan);
            }
        }

        public Color Color 
        { 
            get 
            {
                return Utility.MultiplyAlpha(mColor, mFadeAlpha);
            } 
        }
        public float FadeAlpha
        {
            get
            {
                return mFadeAlpha;
            }
        }
        public float FadeProgress
        {
            get
            {
                return mFadeProgress;
            }
        }

        public bool IsFadingOut { get { return mIsFading; } }

        public Color SourceColor
        {
            get
            {
                return Utility.MultiplyAlpha(new Color(88, 234, 115), mFadeAlpha);
            }
        }
        public int Amount { get { return mAmount; } set { mAmount = value; } }

        public float TimeStamp { get { return mTimeStamp; } set { mTimeStamp = value; } }
        internal void ForceFadeOut(GameTime gameTime)
        {
            if (!mIsFading)
            {
                // Moving the timestamp back by the lifespan makes the next Update land exactly at
                // the start of the fade, with progress 1.
                TimeStamp = (float)gameTime.TotalGameTime.TotalSeconds - DefaultNaturalLifespan;
                mIsFading = true;
            }
        }
    }
}
