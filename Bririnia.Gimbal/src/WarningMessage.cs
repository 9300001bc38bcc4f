/*
 * A timed warning message whose alpha eases in over a quarter of FadeDuration and holds until
 * DefaultNaturalLifespan seconds after its timestamp. It then eases out over FadeDuration, after
 * which IsDead turns true. Update must be called each frame for FadeAlpha, Color and IsDead to
 * change, and ForceFadeOut shifts the timestamp so the fade-out starts at once.
 */
namespace Bririnia.Gimbal
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public sealed class WarningMessage
    {
        // Simply a message and a fading lifespan.
        public static float DefaultNaturalLifespan = 5.0f;

        public static float FadeDuration = 1.0f;

        public WarningMessage(string text, GameTime gameTime)
        {
            mText = text;
            mTimeStamp = (float)gameTime.TotalGameTime.TotalSeconds;
        }

        private string mText;
        private bool mIsFading;
        private bool mIsDead;
        private float mFadeAlpha;
        private float mFadeProgress;
        private float mTimeStamp;

        public bool IsDead { get { return mIsDead; } }
        
        public void Update(GameTime gameTime)
        {
            if (mIsFading)
            {
                // With the defaults, 5.5 s after the timestamp gives 1 - 0.5 / 1 = 0.5, and the
                // Hermite curve with zero tangents maps 0.5 to 0.5.
                mFadeProgress = 1.0f - ((float)(gameTime.TotalGameTime.TotalSeconds -
                                    TimeStamp - DefaultNaturalLifespan) / FadeDuration);
                mFadeProgress = MathHelper.Hermite(0.0f, 0.0f, 1.0f, 0.0f, mFadeProgress);
                mFadeAlpha = mFadeProgress;

                mIsDead = gameTime.TotalGameTime.TotalSeconds > (TimeStamp + DefaultNaturalLifespan + FadeDuration);
            }
            else
            {
                // The fade-in lasts FadeDuration / 4, which is 0.25 s by default; at 0.0625 s the
                // raw value 0.25 eases to 0.15625.
                mFadeProgress = MathHelper.Clamp(((float)(gameTime.TotalGameTime.TotalSeconds -
                                    TimeStamp) / (FadeDuration / 4.0f)), 0.0f, 1.0f);
                mFadeProgress = MathHelper.Hermite(0.0f, 0.0f, 1.0f, 0.0f, mFadeProgress);
                mFadeAlpha = mFadeProgress;

                mIsFading = gameTime.TotalGameTime.TotalSeconds > (TimeStamp + DefaultNaturalLifespan);
            }
        }

        public Color Color { get { return Utility.MultiplyAlpha(new Color(242, 90, 86), mFadeAlpha); } }

        public float FadeAlpha { get { return mFadeAlpha; } }
        public float FadeProgress { get { return mFadeProgress; } }
        public bool IsFadingOut { get { return mIsFading; } }

        public Color SourceColor { get { return Utility.MultiplyAlpha(new Color(242, 90, 86), mFadeAlpha); } } 

        public string Text { get { return mText; } set { mText = value; } }

        public float TimeStamp { get { return mTimeStamp; } set { mTimeStamp = value; } }

        /// <summary>
        /// Starts the current message fading out early (immediately). Good for when it is replaced.
        /// </summary>
        internal void ForceFadeOut(GameTime gameTime)
        {
            if (!mIsFading)
            {
                // Backdating the timestamp by the lifespan puts the fade-out formula at progress 1
                // now, so the message dies FadeDuration later.
                TimeStamp = (float)gameTime.TotalGameTime.TotalSeconds - DefaultNaturalLifespan;
                mIsFading = true;
            }
        }
    }
}
