using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal {
    /// <summary>
    /// Logo intro screen. ScreenUpdate steps it once through Off, Opening, RampUp, Hold, RampDown,
    /// Black, Done, and a keypress or mouse click can end it early.
    /// </summary>
    public sealed class CgarviLinTrailerScreen : IScreen {
        #region Class Members

        /// <summary>
        /// Seconds spent in each stage. A full run lasts a little over 1.0 + 0.7 + 2.0 + 2.5 + 1.0
        /// = 7.2 s, since each step begins on the first frame after its time runs out.
        /// </summary>
        float mOpeningDuration = 1.0f,
            mRampUpDuration = 0.7f,
            mHoldDuration = 2.0f,
            mRampDownDuration = 2.5f,
            mBlackDuration = 1.0f;

        /// <summary>
        /// Total game time at which the current stage began. Both the stage timers and the fades
        /// measure from it.
        /// </summary>
        float mTimeMarker = 0.0f;

        bool mLoadIsComplete = false;
        /// <summary>
        /// Stays false until a frame arrives with no keys or buttons held, so a key still held from
        /// before the intro cannot skip it.
        /// </summary>
        bool mReadyForInput = false;
        Texture2D mLogo;
        Texture2D mLogoBlurred;
        Texture2D mBlack;
        Texture2D mWhite;
        Camera mCam;

        float mInputTimer = 0.0f;
        CgarviLinScreenState mState;


        Vector2 mLogoPos = Vector2.Zero;
        List<LogoPiece> mLogoPieces = null;

        /// <summary>
        /// Logo width and height in pixels. RampUp uses the width to stagger the pieces.
        /// </summary>
        Vector2 mLogoDimensions = new Vector2(563.0f, 209.0f);

        #endregion

        #region Constructor

        public CgarviLinTrailerScreen() {
            mState = CgarviLinScreenState.Off;
            mCam = new Camera();
        }

        #endregion

        #region Load/Exit

        public bool LoadAsynchronously {
            get { return false; }
        }

        public IScreen LoadingScreen {
            get { return null; }
        }

        public bool LoadIsComplete {
            get { return mLoadIsComplete; }
        }

        public bool ShowsThrough {
            get { return false; }
        }

        public bool ShowsMouse {
            get { return false; }
        }

        public void ScreenLoadContent() {

            mLogo = Utility.LoadTexture("garvilin_intro");
            mLogoBlurred = Utility.LoadTexture("garvilin_intro_blur");
            mBlack = Utility.LoadTexture("black");
            mWhite = Utility.LoadTexture("white");

            mLogoPieces = new List<LogoPiece>();

            mCam.ScreenCenter = Utility.ScreenCenter;
            mCam.Physics.UseClockTime = true;

            mLoadIsComplete = true;
        }

        /// <summary>
        /// While mReadyForInput is false, the only job here is to wait for a frame with nothing
        /// pressed. After that, Escape or any key or mouse button ends the intro.
        /// </summary>
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState) {
            // Summed elapsed time since this screen began taking input. Once it exceeds half a
            // second, which the condition below checks, the skip is accepted.
            mInputTimer += (float)(gameTime.ElapsedGameTime.TotalSeconds);
            if (mReadyForInput) {
                if (keyboardState.IsKeyDown(Keys.Escape)) {
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                }

                if ((mInputTimer > 0.5f) && (Utility.GetPressedKeys(keyboardState).Count > 0 || ((mouseState.LeftButton == ButtonState.Pressed) || (mouseState.RightButton == ButtonState.Pressed) || (mouseState.MiddleButton == ButtonState.Pressed) || ((mouseState.XButton1 == ButtonState.Pressed) || (mouseState.XButton2 == ButtonState.Pressed))))) {
                    mState = CgarviLinScreenState.Off;
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                }
            } else {
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState)) {
                    mReadyForInput = true;
                }
            }
        }

        /// <summary>
        /// Stages are tested in sequence within one call, but each test needs more than its
        /// duration to have passed since mTimeMarker was just reset. So one frame advances at most
        /// one stage.
        /// </summary>
        public void ScreenUpdate(GameTime gameTime) {

            #region General
            // Zoom is pinned to 1 and a steady zoom drift is set on every frame of Opening, so the
            // camera starts each run in the same place.
            if (mState == CgarviLinScreenState.Opening) {
                mCam.ForceZoom(1.0f);
                mCam.ZBallistic.Velocity = new Vector2(0, -0.03f);
            }


            // The first update starts the sequence, so timing runs from the first frame shown, not
            // from construction or load.
            if (mState == CgarviLinScreenState.Off) {
                mState = CgarviLinScreenState.Opening;
                mTimeMarker = (float)gameTime.TotalGameTime.TotalSeconds;
            }
            if (gameTime.TotalGameTime.TotalSeconds - mTimeMarker > mOpeningDuration && mState == CgarviLinScreenState.Opening) {
                mState = CgarviLinScreenState.RampUp;
                mTimeMarker = (float)gameTime.TotalGameTime.TotalSeconds;
            }
            if (gameTime.TotalGameTime.TotalSeconds - mTimeMarker > mRampUpDuration && mState == CgarviLinScreenState.RampUp) {
                mState = CgarviLinScreenState.Hold;
                mTimeMarker = (float)gameTime.TotalGameTime.TotalSeconds;
            }
            if (gameTime.TotalGameTime.TotalSeconds - mTimeMarker > mHoldDuration && mState == CgarviLinScreenState.Hold) {
                mState = CgarviLinScreenState.RampDown;
                mTimeMarker = (float)gameTime.TotalGameTime.TotalSeconds;
            }
            if (gameTime.TotalGameTime.TotalSeconds - mTimeMarker > mRampDownDuration && mState == CgarviLinScreenState.RampDown) {
                mState = CgarviLinScreenState.Black;
                mTimeMarker = (float)gameTime.TotalGameTime.TotalSeconds;
            }
            // DeferredRelinquish is called only once, because the state becomes Done and no stage
            // test matches after that.
            if (gameTime.TotalGameTime.TotalSeconds - mTimeMarker > mBlackDuration && mState == CgarviLinScreenState.Black) {
                mState = CgarviLinScreenState.Done;
                GimbalGameManager.ScreenManager.DeferredRelinquish(this);
            }

            #endregion

            #region Camera

            mCam.Update(gameTime);

            #endregion

            mLogoPos = Utility.ScreenCenter;
            // mLogoPieces is created empty in ScreenLoadContent, so this loop only has work when
            // pieces have been added.
            foreach (LogoPiece piece in mLogoPieces) {
                piece.TransitionAlpha = 1.0f;

                if (mState == CgarviLinScreenState.RampUp) {
                    // Pieces further left start later. The delay ranges from 0 at the right edge
                    // to 0.2 * 0.7 = 0.14 s at x = 0.
                    float progressScalar = ((mLogoDimensions.X - piece.RestingPos.X) / mLogoDimensions.X) * 0.2f * mRampUpDuration;
                    // Each piece's slide-in lasts 80% of RampUp (0.56 s), so with the maximum 0.14
                    // s delay even the last piece finishes within the stage.
                    float hermiteScalar = MathHelper.Clamp((((float)gameTime.TotalGameTime.TotalSeconds - progressScalar) - mTimeMarker) / (mRampUpDuration * 0.8f), 0.0f, 1.0f);

                    // The Hermite curve begins at 1 and ends at 0, so the piece starts 200 px to
                    // the left and comes to rest at offset 0.
                    piece.TransitionOffset = new Vector2(-200.0f * MathHelper.Hermite(1.0f, -3.1f, 0.0f, 0.0f, hermiteScalar), 0.0f);
                    piece.TransitionAlpha = MathHelper.Hermite(0.0f, 0.0f, 1.0f, 0.0f, hermiteScalar);
                }
            }

        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch) {

            GraphicsDevice device = GimbalGameManager.GraphicsDevice;

            // Black is the background for Off, Black and Done. All other stages cover it with
            // white and then the logo.
            device.Clear(Color.Black);

            if (mState != CgarviLinScreenState.Off && mState != CgarviLinScreenState.Done && mState != CgarviLinScreenState.Black) {
                device.Clear(Color.White);

                // The logo is drawn through the camera transform so the zoom drift applies to it.
                // Its origin is the texture centre, so Vector2.Zero places it on the camera focus.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, mCam.GetCameraTransform(0.0f));
                spriteBatch.Draw(mLogo, Vector2.Zero, null, Color.White, 0.0f, new Vector2(mLogo.Width / 2, mLogo.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
                spriteBatch.End();

                // Second batch without a transform, because the black overlay is in screen
                // coordinates and must cover the whole window.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                Rectangle screenBounds = new Rectangle(0, 0, Utility.ScreenW, Utility.ScreenH);
                if (mState == CgarviLinScreenState.Opening) {
                    spriteBatch.Draw(mBlack, screenBounds, new Color(255, 255, 255, 255));
                }

                if (mState == CgarviLinScreenState.RampUp) {
                    // The Hermite curve runs 1 to 0, so the overlay fades from opaque to clear
                    // across RampUp. For example, at the halfway point (0.35 s) the alpha is 127.
                    float scalar = MathHelper.Clamp((((float)gameTime.TotalGameTime.TotalSeconds) - mTimeMarker) / mRampUpDuration, 0.0f, 1.0f);
                    byte alpha = (byte)(255 * MathHelper.Hermite(1.0f, 0.0f, 0.0f, 0.0f, scalar));

                    spriteBatch.Draw(mBlack, screenBounds, new Color(255, 255, 255, alpha));
                } else if (mState == CgarviLinScreenState.RampDown) {
                    // The reverse curve, 0 to 1, fades the overlay back to opaque across RampDown,
                    // so the switch to Black shows no visible jump.
                    float scalar = MathHelper.Clamp((((float)gameTime.TotalGameTime.TotalSeconds) - mTimeMarker) / mRampDownDuration, 0.0f, 1.0f);
                    byte alpha = (byte)(255 * MathHelper.Hermite(0.0f, 0.0f, 1.0f, 0.0f, scalar));

                    spriteBatch.Draw(mBlack, screenBounds, new Color(255, 255, 255, alpha));
                }
                spriteBatch.End();
            }
        }
        public void CrashCloseEverything() {
        }
        public string MusicTrackName {
            get { return null; }
        }
        public void StopSounds() {
        }

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime) {
        }

        #endregion

        private class LogoPiece {
            public Texture2D Texture;
            public Vector2 RestingPos;
            public Vector2 TransitionOffset;
            public float TransitionAlpha;

            public LogoPiece(string textureName, float posX, float posY) {
                Texture = Utility.LoadTexture(textureName);
                RestingPos = new Vector2(posX, posY);
            }

            public Vector2 TextureOrigin {
                get { return new Vector2(Texture.Width / 2, Texture.Height / 2); }
            }
        }

    }
}
