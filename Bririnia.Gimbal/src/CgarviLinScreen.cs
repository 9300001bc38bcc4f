/*
 * Plays a timed logo intro. The first ScreenUpdate moves the screen from Off into Opening, and
 * later updates step through RampUp, Hold, RampDown, Black and Done, each timed from mTimeMarker;
 * reaching Done hands control back through the screen manager. During RampUp, ScreenUpdate writes
 * each LogoPiece's offset and alpha so the pieces slide in from the left, right-hand pieces first.
 * ScreenDraw draws the pieces through the camera and lays a white cover over them in Opening and a
 * fading black cover in RampDown.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal
{
    public sealed class CgarviLinScreen : IScreen
    {
        /// <summary>
        /// Seconds spent in Opening, RampUp, Hold and RampDown; because ScreenUpdate uses strict
        /// &gt; checks, the visible sequence runs a little over 0.3 + 1.0 + 2.0 + 2.0 = 5.3 s.
        /// </summary>
        private float mOpeningDuration = 0.3f;
        private float mRampUpDuration = 1.0f;
        private float mHoldDuration = 2.0f;
        private float mRampDownDuration = 2.0f;
        private float mTimeMarker; // used for transitioning
        /// <summary>
        /// Game time of the first input frame after the release gate; other key presses are ignored
        /// until 0.5 s after it.
        /// </summary>
        private float mInputStartTime;
        /// <summary>
        /// Not assigned in this class, so it stays 0 and Black lasts only until the first update in
        /// which any game time has passed.
        /// </summary>
        private float mBlackDuration;
        private bool mLoadIsComplete;
        /// <summary>
        /// Stays false until a frame with no key or button held, so a key still down on entry is
        /// not taken as a skip.
        /// </summary>
        private bool mReadyForInput;

        Texture2D mLogo;
        Texture2D mLogoBlurred;
        Texture2D mBlack;
        Texture2D mWhite;

        Camera mCam;

        Vector2 mLogoPos;
        /// <summary>
        /// Pixel size of the assembled logo; half of it centres the pieces on the camera origin,
        /// and its width scales each piece's slide-in delay.
        /// </summary>
        Vector2 mLogoDimensions = new Vector2(563, 209);
        bool mHasHadInput;

        List<LogoPiece> mLogoPieces;
        /// <summary>
        /// One sprite of the logo: RestingPos is its top-left inside the logo box, and ScreenUpdate
        /// rewrites TransitionOffset and TransitionAlpha every frame for ScreenDraw to apply.
        /// </summary>
        private class LogoPiece
        {
            public Texture2D Texture;
            public Vector2 RestingPos;

            public Vector2 TransitionOffset;
            public float TransitionAlpha;

            public LogoPiece(string textureName, float posX, float posY)
            {
                Texture = Utility.LoadTexture(textureName);
                RestingPos = new Vector2(posX, posY);
            }
            public Vector2 TextureOrigin
            {
                // Integer division happens before the cast, so a 41-pixel width gives 20;
                // ScreenDraw adds this value to the position and also passes it as the origin, so
                // the truncation cancels out.
                get { return new Vector2((float)(Texture.Width / 2), (float)(Texture.Height / 2)); }
            }
        }

        CgarviLinScreenState mState;

        public CgarviLinScreen()
        {
            mState = CgarviLinScreenState.Off;
            mCam = new Camera();
        }

        public bool LoadAsynchronously { get { return false; } }

        public IScreen LoadingScreen { get { return null; } }

        public bool LoadIsComplete
        {
            get { return mLoadIsComplete; }
        }

        public bool ShowsThrough { get { return false; } }

        public bool ShowsMouse { get { return false; } }

        /// <summary>
        /// Loads everything on the calling thread and builds the logo from pieces whose coordinates
        /// are measured from the logo's top-left; LoadIsComplete becomes true only after the list
        /// is filled.
        /// </summary>
        public void ScreenLoadContent()
        {
            mLogo = Utility.LoadTexture("garvilin_intro");
            mLogoBlurred = Utility.LoadTexture("garvilin_intro_blur");
            mBlack = Utility.LoadTexture("black");
            mWhite = Utility.LoadTexture("white");

            mCam.ScreenCenter = Utility.ScreenCenter;
            mCam.Physics.UseClockTime = true;

            mLogoPieces = new List<LogoPiece>();
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_lime", 0, 20));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_lime", 0, 72));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_top_lime", 43, 0));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_mid_lime", 53, 51));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_bot_lime", 43, 103));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_lime", 84, 20));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_lime", 84, 72));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_top_lime", 127, 0));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_mid_lime", 137, 51));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_bot_lime", 127, 103));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_lime", 169, 20));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_lime", 169, 72));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_top_teal", 213, 0));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_mid_teal", 223, 51));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_bot_teal", 213, 103));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_teal", 254, 20));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_teal", 254, 72));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_top_teal", 298, 0));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_mid_teal", 308, 51));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_bot_teal", 298, 103));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_teal", 340, 20));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_teal", 340, 72));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_top_slate", 383, 0));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_mid_slate", 393, 51));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_bot_slate", 383, 103));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_slate", 424, 20));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_slate", 424, 72));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_top_slate", 468, 0));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_mid_slate", 478, 51));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_bot_slate", 468, 103));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_slate", 508, 20));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_block_slate", 508, 72));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_L", 340, 134));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_A", 395, 134));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_B", 451, 134));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_S", 507, 134));
            mLogoPieces.Add(new LogoPiece("garvilin_intro_TM", 551, 134));

            mLoadIsComplete = true;
        }

        /// <summary>
        /// After the release gate, the first ready frame stamps mInputStartTime; Escape leaves at
        /// once, while any other key or any mouse button leaves only after more than 0.5 s has
        /// passed.
        /// </summary>
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput)
            {
                if (!mHasHadInput)
                {
                    mHasHadInput = true;
                    mInputStartTime = (float)gameTime.TotalGameTime.TotalSeconds;
                }
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                }

                // get key presses (half a second after input start time)
                if (gameTime.TotalGameTime.TotalSeconds - mInputStartTime > .5f &&
                    (Utility.GetPressedKeys(keyboardState).Count > 0 ||
                    mouseState.LeftButton == ButtonState.Pressed ||
                    mouseState.RightButton == ButtonState.Pressed ||
                    mouseState.MiddleButton == ButtonState.Pressed ||
                    mouseState.XButton1 == ButtonState.Pressed ||
                    mouseState.XButton2 == ButtonState.Pressed))
                {
                    mState = CgarviLinScreenState.Off;
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                }

            }
            else
            {
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                    mReadyForInput = true;
            }
        }

        /// <summary>
        /// The transitions form an else-if chain, so each call advances at most one state, and each
        /// transition restamps mTimeMarker. For example, if RampUp is entered at 10.3 s, Hold
        /// starts on the first update after 11.3 s.
        /// </summary>
        public void ScreenUpdate(GameTime gameTime)
        {
            // This runs before the state step, so the zoom is first forced on the update after the
            // one that enters Opening.
            if (mState == CgarviLinScreenState.Opening)
            {
                mCam.ForceZoom(1.0f);
            }

            // Time-based state transitioning
            if (mState == CgarviLinScreenState.Off)
            {
                mState = CgarviLinScreenState.Opening;
                mTimeMarker = (float)gameTime.TotalGameTime.TotalSeconds;

            }
            else if (gameTime.TotalGameTime.TotalSeconds - mTimeMarker > mOpeningDuration && mState == CgarviLinScreenState.Opening)
            {
                mState = CgarviLinScreenState.RampUp;
                mTimeMarker = (float)gameTime.TotalGameTime.TotalSeconds;

            }
            else if (gameTime.TotalGameTime.TotalSeconds - mTimeMarker > mRampUpDuration && mState == CgarviLinScreenState.RampUp)
            {
                mState = CgarviLinScreenState.Hold;
                mTimeMarker = (float)gameTime.TotalGameTime.TotalSeconds;
            }
            else if (gameTime.TotalGameTime.TotalSeconds - mTimeMarker > mHoldDuration && mState == CgarviLinScreenState.Hold)
            {
                mState = CgarviLinScreenState.RampDown;
                mTimeMarker = (float)gameTime.TotalGameTime.TotalSeconds;
            }
            else if (gameTime.TotalGameTime.TotalSeconds - mTimeMarker > mRampDownDuration && mState == CgarviLinScreenState.RampDown)
            {
                mState = CgarviLinScreenState.Black;
                mTimeMarker = (float)gameTime.TotalGameTime.TotalSeconds;
            }
            else if (gameTime.TotalGameTime.TotalSeconds - mTimeMarker > mBlackDuration && mState == CgarviLinScreenState.Black)
            {
                mState = CgarviLinScreenState.Done;
                // No branch leaves Done, so this request is made once unless ScreenInput resets
                // the state.
                GimbalGameManager.ScreenManager.DeferredRelinquish(this);
            }

            mCam.Update(gameTime);

            // Transition code
            mLogoPos = Utility.ScreenCenter;

            foreach (var o in mLogoPieces)
            {
                // Alpha is reset to 1 on every frame, so the pieces are opaque outside RampUp,
                // while TransitionOffset keeps whatever the last RampUp frame wrote.
                o.TransitionAlpha = 1.0f;
                if (mState == CgarviLinScreenState.RampUp)
                {
                    // Pieces further right start sooner, with a delay of (563 - X) / 563 * 0.2 s:
                    // X = 0 waits 0.2 s and X = 551 waits about 0.004 s.
                    float startDelay = ((mLogoDimensions.X - o.RestingPos.X) / mLogoDimensions.X) * .2f * mRampUpDuration;
                    // Progress runs from 0 to 1 over 0.8 s after the delay, so the X = 0 piece
                    // finishes exactly at the 1 s end of RampUp.
                    float goalWithDelay = MathHelper.Clamp(((float)gameTime.TotalGameTime.TotalSeconds - startDelay - mTimeMarker) / (mRampUpDuration * .8f), 0, 1);

                    // The Hermite curve eases from 1 to 0 with a steep start, so the offset goes
                    // from -200 px to 0; at progress 0.5 it is about -22 px, and by 0.8 it is
                    // about -1 px.
                    o.TransitionOffset = new Vector2(-(200) * MathHelper.Hermite(1, -3.1f, 0, 0, goalWithDelay), 0);
                    // This is smoothstep (3t² - 2t³): 0 at the start, 0.5 at half progress, 1 at
                    // the end.
                    o.TransitionAlpha = MathHelper.Hermite(0, 0, 1, 0, goalWithDelay);
                }
            }
        }

        /// <summary>
        /// Off, Black and Done show plain black. Other states clear to white, draw the pieces with
        /// the camera transform, then draw the cover in a second batch in screen space without that
        /// transform.
        /// </summary>
        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            GraphicsDevice device = GimbalGameManager.GraphicsDevice;
            device.Clear(Color.Black);
            if (mState != CgarviLinScreenState.Off &&
                mState != CgarviLinScreenState.Done &&
                mState != CgarviLinScreenState.Black)
            {
                device.Clear(Color.White);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, mCam.GetCameraTransform(0.0f));
                foreach (var o in mLogoPieces)
                {
                    // A texture's top-left lands at RestingPos + TransitionOffset minus half the
                    // logo size; at rest, the TM piece at (551, 134) sits at (269.5, 29.5).
                    spriteBatch.Draw(o.Texture,
                        -new Vector2(mLogoDimensions.X / 2, mLogoDimensions.Y / 2) +
                        o.RestingPos +
                        o.TransitionOffset +
                        o.TextureOrigin,
                        null,
                        new Color(1f, 1f, 1f, o.TransitionAlpha),
                        0.0f,
                        o.TextureOrigin,
                        1.0f,
                        SpriteEffects.None, 0.0f);
                }

                spriteBatch.End();

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

                Rectangle fullscreen = new Rectangle(0, 0, Utility.ScreenW, Utility.ScreenH);

                if (mState == CgarviLinScreenState.Opening)
                {
                    // The opaque cover hides the pieces throughout Opening, so the logo first
                    // shows in RampUp.
                    spriteBatch.Draw(mWhite, fullscreen, new Color(255, 255, 255, 255));
                }
                else if (mState == CgarviLinScreenState.RampDown)
                {
                    // Black cover alpha follows smoothstep over the 2 s of RampDown: at 1 s, 255 *
                    // 0.5 = 127.5 is truncated to 127, and the cover is opaque by the time Black
                    // begins.
                    float percent = MathHelper.Clamp(((float)gameTime.TotalGameTime.TotalSeconds - mTimeMarker) / mRampDownDuration, 0, 1);
                    byte alpha = (byte)(255 * MathHelper.Hermite(0, 0, 1, 0, percent));
                    spriteBatch.Draw(mBlack, fullscreen, new Color(255, 255, 255, alpha));
                }

                spriteBatch.End();
            }
        }

        public void CrashCloseEverything() { }

        public string MusicTrackName { get { return null; } }

        public void StopSounds()
        { }

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {}
    }
}
