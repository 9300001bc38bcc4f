using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	/// <summary>
	/// Displays a notification message in a banner near the top of the screen.
    /// 
    /// This game state stays dormant until a message is pushed through.
	/// </summary>
	public sealed class NotificationScreen : IScreen
	{
        /// <summary>
        /// Used when a notification does not force its own duration; three seconds of full display,
        /// not counting intro and outro.
        /// </summary>
        internal static TimeSpan DefaultNotificationDuration = Utility.GetTimeSpanInSeconds(3f);
        /// <summary>
        /// The fade-in and fade-out times are separate from the display time, so a default notice
        /// is on screen for about five seconds in all.
        /// </summary>
        private static TimeSpan IntroDuration = Utility.GetTimeSpanInSeconds(0.4f);
        private static TimeSpan OutroDuration = Utility.GetTimeSpanInSeconds(1.6f);
        private static Color BackdropColor = new Color(0, 0, 0, 180);
        private static Color TextColor = new Color(255, 253, 233);

        SpriteFont mFont;
        StretchyBox mBackdrop;
        Texture2D mBackdropTexture;
        Texture2D mGlowTexture;
        Texture2D mStarTexture1;
        Texture2D mStarTexture2;
        Texture2D mStarTexture3;
        Texture2D mStarTexture4;

        NotificationState mState;

        Notification mCurrentNotification;
        /// <summary>
        /// Starts at 1 so Alpha is fully opaque until the first update moves the state machine.
        /// </summary>
        float mProgress = 1f;
        TimeSpan mTransitionMarker;
        float mDisplayTimeLeftInSeconds;

        private bool mLoadIsComplete = false;
        #region IScreen Members

        public NotificationScreen()
        {
        }

        /// <summary>
		/// If you span threads the graphics card might freak and crash.
		/// </summary>
		public bool LoadAsynchronously
		{
			get { return false; }
		}

		/// <summary>
		/// What screen do I show when loading this screen?
		/// </summary>
		public IScreen LoadingScreen
		{
			get { return new LightLoadingScreen(this); }
		}

		/// <summary>
		/// Am I done yet?
		/// </summary>
		public bool LoadIsComplete
		{
			get { return mLoadIsComplete; }
		}

		/// <summary>
		/// Do we show screens under this one?
		/// </summary>
		public bool ShowsThrough
		{
			get { return true; }
		}

		/// <summary>
		/// Do we need to see the mouse?
		/// </summary>
		public bool ShowsMouse
		{
			get { return true; }
		}

        /// <summary>
		/// Raises content load events.
		/// </summary>
		public void ScreenLoadContent()
		{
            mFont = Utility.LoadFont("moirebold");
            mStarTexture1 = Utility.LoadTexture("star1");
            mStarTexture2 = Utility.LoadTexture("star2");
            mStarTexture3 = Utility.LoadTexture("star3");
            mStarTexture4 = Utility.LoadTexture("star4");

            mBackdrop = new StretchyBox("window_box");
            mBackdrop.LoadContent();

            mBackdropTexture = Utility.LoadTexture("white");

            mGlowTexture = Utility.LoadTexture("notification_glow");

			mLoadIsComplete = true;
		}

		/// <summary>
		/// Called every Update() if this is the active screen in the ScreenManager.
        /// This screen takes no input.
		/// </summary>
		public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
		}

		/// <summary>
		/// Called every Update() if this is the active screen in the ScreenManager.
		/// </summary>
		public void ScreenUpdate(GameTime gameTime)
		{
			TimeSpan now = gameTime.TotalGameTime;

            // Counts down every frame regardless of state, and is clamped at zero so a long pause
            // cannot push it negative and delay a later notification.
            mDisplayTimeLeftInSeconds -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            mDisplayTimeLeftInSeconds = MathHelper.Clamp(mDisplayTimeLeftInSeconds, 0f, float.MaxValue);

            bool hangAroundABit = mDisplayTimeLeftInSeconds > 0f;

            // The banner cycles Clear, Intro, Showing, Outro, Clear; mTransitionMarker records
            // when the current state began.
            if (mState == NotificationState.Clear)
            {
                mProgress = 0f;

                if (hangAroundABit)
                {
                    mState = NotificationState.Intro;
                    mTransitionMarker = now;
                }
            }
            else if (mState == NotificationState.Intro)
            {
                // Rises from 0 to 1 over IntroDuration; e.g. 0.2 s into a 0.4 s intro gives 0.5.
                mProgress = (float)((now.TotalSeconds - mTransitionMarker.TotalSeconds) / IntroDuration.TotalSeconds);

                // The last intro frame may slightly overshoot 1, since progress is computed before
                // this check.
                if (now > mTransitionMarker + IntroDuration)
                {
                    mState = NotificationState.Showing;
                    mTransitionMarker = now;
                }
            }
            else if (mState == NotificationState.Showing)
            {
                mProgress = 1f;

                // The outro only begins once the display time has run out, so a push during
                // Showing simply extends it.
                if (!hangAroundABit)
                {
                    mState = NotificationState.Outro;
                    mTransitionMarker = now;
                }
            }
            else if (mState == NotificationState.Outro)
            {
                // Falls from 1 to 0 over OutroDuration; e.g. 0.8 s into a 1.6 s outro gives 0.5.
                mProgress = 1f - (float)((now.TotalSeconds - mTransitionMarker.TotalSeconds) / OutroDuration.TotalSeconds);
                if (now > mTransitionMarker + OutroDuration)
                {
                    mState = NotificationState.Clear;
                    mTransitionMarker = now;
                }
            }
		}

        /// <summary>
        /// Shows a notification, replacing the current one, unless a rank change
        /// notification is still being displayed.
        /// </summary>
        /// <param name="notification">The notification to show</param>
        public void PushNotification(Notification notification)
        {
            // A rank change stays on screen until its time is nearly spent; any other notice
            // pushed meanwhile is dropped, not queued.
            if (mCurrentNotification != null && mCurrentNotification.IsRankChange && mDisplayTimeLeftInSeconds > 0.01f)
                return;

            mCurrentNotification = notification;

            if (notification.ForceDuration)
                mDisplayTimeLeftInSeconds = (float)notification.Duration.TotalSeconds;
            else
                mDisplayTimeLeftInSeconds = (float)DefaultNotificationDuration.TotalSeconds;

            // Reverses a fade-out in place: the marker is backdated so intro progress starts at
            // the current alpha instead of jumping to transparent.
            if (mState == NotificationState.Outro)
            {
                mState = NotificationState.Intro;
                // E.g. progress 0.5 during outro backdates the marker by 0.2 s, so the intro
                // resumes at 0.5.
                mTransitionMarker = Utility.TempGameTime.TotalGameTime - Utility.GetTimeSpanInSeconds((float)IntroDuration.TotalSeconds * mProgress);
            }
        }

        /// <summary>
        /// Hides the banner at once, skipping the outro; the remaining display time is left as is.
        /// </summary>
        internal void ClearNotifications()
        {
            mCurrentNotification = null;
            mState = NotificationState.Clear;
        }

		/// <summary>
		/// Called by Draw().
		/// </summary>
		public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
		{
            if (mCurrentNotification == null)
                return;

            if (mState == NotificationState.Clear)
                return;

            spriteBatch.Begin();

            Vector2 mesgCenter = new Vector2((float)(Utility.ScreenW / 2), (float)(Utility.ScreenH / 6));
            Vector2 textPosition = Utility.CenterText(mFont, mesgCenter, mCurrentNotification.Message, 1f);
            // The 12 pixels trim the font's measured height so the backdrop hugs the text more
            // tightly.
            Vector2 textDimensions = mFont.MeasureString(mCurrentNotification.Message) - new Vector2(0, 12f);

            const float appendLRPixW = 20f;

            // Full-width strip centred on the message with 20 pixels of padding above and below.
            Rectangle backdropRect = new Rectangle(
                0,
                (int)((mesgCenter.Y - textDimensions.Y/2f) - appendLRPixW) - 1,
                Utility.ScreenW,
                (int)(textDimensions.Y + (appendLRPixW*2f)) );

            spriteBatch.Draw(mBackdropTexture,
                backdropRect,
                Utility.MultiplyAlpha(BackdropColor, Alpha));

            spriteBatch.DrawString(mFont, mCurrentNotification.Message, textPosition,
                Utility.MultiplyAlpha(TextColor, Alpha));

            spriteBatch.End();
            // The glow strips are drawn additively in a second batch so they brighten whatever
            // lies behind the banner.
            spriteBatch.Begin(SpriteBlendMode.Additive);

            // Top
            Color glowColor = new Color(1f, 1f, 1f, Alpha * 0.07f);

            Rectangle glowRect = new Rectangle(0, backdropRect.Top - 67, Utility.ScreenW, 67);

            spriteBatch.Draw(mGlowTexture, glowRect, glowColor);

            glowRect = new Rectangle(0, backdropRect.Bottom, Utility.ScreenW, 67);

            // The lower glow is the same texture flipped, so both glows fade away from the
            // backdrop.
            spriteBatch.Draw(mGlowTexture, glowRect, null, glowColor, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);

            spriteBatch.End();

            // Rank values above zero get a star on each side of the message, 420 pixels from
            // centre.
            if (mCurrentNotification != null && mCurrentNotification.IsRankChange && mCurrentNotification.Rank > 0)
            {
                spriteBatch.Begin();

                Texture2D rankStar = null;
                // Only these four ranks pick a texture; any other positive rank leaves rankStar
                // null.
                if(mCurrentNotification.Rank == PlayerRank.Commander)
                    rankStar = mStarTexture1;
                else if(mCurrentNotification.Rank == PlayerRank.Commodore)
                    rankStar = mStarTexture2;
                else if(mCurrentNotification.Rank == PlayerRank.Captain)
                    rankStar = mStarTexture3;
                else if(mCurrentNotification.Rank == PlayerRank.Admiral)
                    rankStar = mStarTexture4;

                Vector2 center = new Vector2(rankStar.Width, rankStar.Height) / 2f;
                Vector2 offset = new Vector2(420f, 0);

                Vector2 heightOffset = new Vector2(0, -8);

                spriteBatch.Draw(rankStar, mesgCenter + offset + heightOffset - center,
                    new Color(Color.White, Alpha));

                spriteBatch.Draw(rankStar, mesgCenter - offset + heightOffset - center,
                    new Color(Color.White, Alpha));

                spriteBatch.End();
            }
		}

        /// <summary>
        /// Hermite easing of mProgress gives a smooth fade in and out rather than a linear one.
        /// </summary>
        private float Alpha
        {
            get { return MathHelper.Hermite(0f, 0f, 1f, 0f, mProgress); }
        }

        public void CrashCloseEverything()
        { }

        /// <summary>
        /// What music track is playing on the notification screen?
        /// NotificationScreen never plays music. This property always
        /// returns null.
        /// </summary>
        public string MusicTrackName
        {
            get { return null; }
        }

        public void StopSounds()
        { }

        /// <summary>
        /// When we go from a transparant game state to a full, active, or partially transparant game state,
        /// the game state may need to do things like position the mouse in it's internal proper place, so that
        /// The mouse is now at the center of a selection button, or something like that.
        /// </summary>
        /// <param name="gameTime">The very important gamd clock</param>
        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        { }
		#endregion
    }
}
