/*
 * Shows an animated loading screen while another screen's content, or a supplied load method, runs
 * on a background thread. When the load ends, it hands control to that screen, or to an error
 * dialog if the load failed. The first ScreenUpdate moves the state from Off to Loading and starts
 * the thread. Each later update polls the two result flags the thread sets; on the first one seen
 * it switches to Complete and asks the screen manager for a deferred swap. Meanwhile the camera is
 * moved along a circle every frame, and ScreenDraw paints two circles of ring sprites turning at
 * different speeds plus a fixed label. Escape stops the thread and gives up control.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class HeavyLoadingScreen : IScreen
    {
        #region Constructor (creates loading screen from regular screen)

        /// <summary>
        /// Loads the child by calling the child's own ScreenLoadContent on the worker thread.
        /// Nothing starts until the first ScreenUpdate.
        /// </summary>
        public HeavyLoadingScreen(IScreen screenToWaitStartAndWaitFor)
        {
            this.mChildScreen = screenToWaitStartAndWaitFor;
            mState = LoadingScreenState.Off;
            mCam = new Camera();

            // This physics body is stepped on every update with angular velocity 3.6. The other
            // settings give it unit mass, a small starting angle and the origin as its position.
            mLoadingPhysics = new Physics();
            mLoadingPhysics.Mass = 1;
            mLoadingPhysics.Angle = .01f;
            mLoadingPhysics.AngularVelocity = 3.6f;
            mLoadingPhysics.Position = new Vector2(0, 0);

            // The thread is a background thread, so it does not keep the process alive on exit. It
            // is created here but started only from the Off branch of ScreenUpdate, because a .NET
            // Thread can be started only once.
            mLoadingThread = new System.Threading.Thread(LoadingJob);
            mLoadingThread.Name = "Async Screen Loader";
            mLoadingThread.IsBackground = true;
        }

        #endregion

        #region Constructor 2

        /// <summary>
        /// Runs childLoadMethod(childLoadState) on the worker instead of the child's
        /// ScreenLoadContent. The child screen is still what gets swapped in on success.
        /// </summary>
        public HeavyLoadingScreen(IScreen screenToWaitStartAndWaitFor, System.Threading.WaitCallback childLoadMethod, object childLoadState)
        {
            this.mChildScreen = screenToWaitStartAndWaitFor;
            this.mChildLoadMethod = childLoadMethod;
            this.mChildLoadState = childLoadState;
            mState = LoadingScreenState.Off;
            mCam = new Camera();

            mLoadingPhysics = new Physics();
            mLoadingPhysics.Mass = 1;
            mLoadingPhysics.Angle = .01f;
            mLoadingPhysics.AngularVelocity = 3.6f;
            mLoadingPhysics.Position = new Vector2(0, 0);

            mLoadingThread = new System.Threading.Thread(LoadingJob);
            mLoadingThread.IsBackground = true;
        }

        #endregion

        #region Load a child screen in another thread, unless it errors hard

        /// <summary>
        /// Worker thread body that sets exactly one result flag: complete on a normal return, or
        /// errored (with the exception message) on any exception. ScreenUpdate polls these flags,
        /// and neither is ever reset.
        /// </summary>
        private void LoadingJob()
        {
            try
            {
                if (mChildLoadMethod != null)
                {
                    mChildLoadMethod(mChildLoadState);
                }
                else
                {
                    mChildScreen.ScreenLoadContent();
                }

                // This is set only after the load returns, so a load that throws never marks
                // completion.
                mChildLoadIsComplete = true;
            
            }
            catch (Exception e)
            {
                mChildLoadErrored = true;
                mChildLoadErrorMessage = e.Message;
            }

        }

        #endregion

        #region IScreen Members

        /// <summary>
        /// This screen loads its own few assets synchronously and offers no loading screen of its
        /// own.
        /// </summary>
        public bool LoadAsynchronously
        {
            get { return false; }
        }
        public IScreen LoadingScreen
        {
            get { return null; }
        }
        public bool LoadIsComplete
        {
            get
            {
                return mLoadIsComplete;
            }
        }
        public bool ShowsThrough
        {
            get
            {
                return false;
            }
        }
        public bool ShowsMouse { get { return true; } }
        /// <summary>
        /// Loads the font and the two ring textures used by ScreenDraw. It then sets the camera's
        /// spring and damping factors and a zoom of 1 before marking the load complete.
        /// </summary>
        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mOuterRingTexture = Utility.LoadTexture("loading_ring");
            mInnerRingTexture = Utility.LoadTexture("loading_ring_inner");

            mCam.ScreenCenter = Utility.ScreenCenter;
            mCam.DampingFactor = 2f;
            mCam.SpringFactor = 2f;
            mCam.ForceZoom(1.0f);
            mLoadIsComplete = true;
        }

        /// <summary>
        /// Opening the console also halts input here, so every key must be released before this
        /// screen reacts again.
        /// </summary>
        public void ToggleConsole_Callback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new ConsoleScreen());
            HaltInputCallback(this, new EventArgs());
        }

        public void HaltInputCallback(object sender, EventArgs e)
        {
            mReadyForInput = false;
        }
        /// <summary>
        /// Input is ignored until a frame with no key or mouse button down. This stops keys still
        /// held from the previous screen from triggering Escape here.
        /// </summary>
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput)
            {
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    // Escape stops the worker mid-load and leaves this screen. The child is then
                    // not swapped in by this screen.
                    mLoadingThread.Abort();
                    GimbalGameManager.ScreenManager.RelinquishControl(this, true);
                }
                if (GimbalGameManager.ClientOptions.InputMappings.ToggleConsole.IsBeingTriggeredByInput(keyboardState, bririniaPadState, mouseState))
                {
                    this.ToggleConsole_Callback(this, null);
                    return;
                }
            }
            else if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
            {
                mReadyForInput = true;
            }
        }
        public void ScreenUpdate(GameTime gameTime)
        {
            mLoadingPhysics.Step(gameTime);
            mCam.Update(gameTime);

            float now = (float)gameTime.TotalGameTime.TotalSeconds;
            // This runs on the first update only: it starts the timers and the worker thread.
            // Keeping Start inside the Off branch means it runs once.
            if (mState == LoadingScreenState.Off)
            {
                mState = LoadingScreenState.Loading;
                mTimeStamp = now;
                mStartTimeStamp = now;
                mLoadingThread.Start();
            }

            // The orbit angle starts at -1 rad and changes by -0.03 rad per second, so after 10 s
            // it is -1.3. The offset is (sin a, -cos a) times 1400, which puts the camera near
            // (-1178, -756) at the start, just inside the 1480–1500 radius where the rings are
            // drawn.
            float angle = ((float)gameTime.TotalGameTime.TotalSeconds - mStartTimeStamp) * -0.03f - 1f;
            Vector2 center = new Vector2(0, 0);
            float RingOffset = 1400f;
            Vector2 offset = new Vector2((float)Math.Sin(angle) * RingOffset, -(float)Math.Cos(angle) * RingOffset);

            mCam.Physics.Position = center + offset;


            // Errors are checked first. Either branch moves the state to Complete, so only one
            // swap is requested. A failed load swaps in a dialog with the exception message
            // instead of the child.
            if (mState == LoadingScreenState.Loading && mChildLoadErrored)
            {
                mState = LoadingScreenState.Complete;
                mTimeStamp = now;
                Dialog d = new Dialog("Gimbal has run afoul.\n\n" + this.mChildLoadErrorMessage);
                GimbalGameManager.ScreenManager.DeferredSwap(this, d);

            }
            else if (mState == LoadingScreenState.Loading && mChildLoadIsComplete)
            {
                mState = LoadingScreenState.Complete;
                mTimeStamp = now;
                GimbalGameManager.ScreenManager.DeferredSwap(this, mChildScreen);
            }

        }
        private const float FinishingTimeInSeconds = 1.0f;
        private float mTimeStamp = 0;
        private float mStartTimeStamp;
        private bool mReadyForInput = false;
        private SpriteFont mFont;
        private Physics mLoadingPhysics;
        private Camera mCam;
        private LoadingScreenState mState;
        private IScreen mChildScreen;
        private System.Threading.Thread mLoadingThread;
        /// <summary>
        /// These result fields are written by the worker thread and read by ScreenUpdate.
        /// </summary>
        private bool mChildLoadIsComplete = false;
        private bool mChildLoadErrored = false;
        private string mChildLoadErrorMessage = "";
        private System.Threading.WaitCallback mChildLoadMethod;
        private object mChildLoadState;

        private bool mLoadIsComplete;

        private Texture2D mOuterRingTexture;
        private Texture2D mInnerRingTexture;

        /// <summary>
        /// Nothing is drawn while the state is Off, that is, before the first update has run.
        /// </summary>
        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (mState != LoadingScreenState.Off)
            {
                GraphicsDevice device = GimbalGameManager.GraphicsDevice;
                device.Clear(new Color(238, 242, 241));
                // The first batch uses the camera transform, so ring positions are in world units
                // around the origin.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, this.mCam.GetCameraTransform(0f));

                Color gc = new Color(160, 155, 140, 255);
                // big faded rings first

                
                float bigring_speed = (float)gameTime.TotalGameTime.TotalSeconds * 0.25f;
                Vector2 bigring_center = new Vector2(0,0);
                float bigring_offset = 1500f;
                int bigring_count = 18;

                // The scale grows with the orbit radius: 0.605 / 1000 × 1500 = 0.9075.
                float bigring_ratio = .605f / 1000f * bigring_offset;
                for (int i = 0; i < bigring_count; i++)
                {
                    float ii = (float)i;
                    // There are 18 rings spaced 2π/18 (20°) apart, starting at 1.57 rad and
                    // turning at 0.25 rad per second of total game time. Each sprite is rotated by
                    // its own position angle, so its orientation follows the circle.
                    float bigring_angle = ii * (MathHelper.TwoPi / (float)bigring_count) + 1.57f;
                    float angle = bigring_angle + bigring_speed;
                    Vector2 offset = new Vector2((float)Math.Sin(angle) * bigring_offset, -(float)Math.Cos(angle) * bigring_offset);

                    spriteBatch.Draw(mOuterRingTexture,
                        bigring_center + offset,
                        null,
                        gc,
                        angle,
                        new Vector2(mOuterRingTexture.Width / 2, mOuterRingTexture.Height / 2),
                        bigring_ratio,
                        SpriteEffects.None, 0);
                }

                // inner rings
                float smallring_speed = (float)gameTime.TotalGameTime.TotalSeconds * 0.16f;
                Vector2 smallring_center = new Vector2(0, 0);
                float smallring_offset = 1480f;
                int smallring_count = 17;

                // The scale is 0.615 / 1000 × 1480 = 0.9102. These 17 rings turn at 0.16 rad/s, so
                // they drift relative to the outer 18.
                float ring_ratio = (.615f / 1000f) * smallring_offset;
                for (int i = 0; i < smallring_count; i++)
                {
                    float ii = (float)i;
                    float smallring_angle = ii * (MathHelper.TwoPi / (float)smallring_count) + 1.57f;
                    float angle = smallring_angle + smallring_speed;
                    Vector2 offset = new Vector2((float)Math.Sin(angle) * smallring_offset, -(float)Math.Cos(angle) * smallring_offset);

                    spriteBatch.Draw(mInnerRingTexture,
                        smallring_center + offset,
                        null,
                        gc,
                        angle,
                        new Vector2(mOuterRingTexture.Width / 2, mOuterRingTexture.Height / 2),
                        ring_ratio,
                        SpriteEffects.None, 0);
                }

                spriteBatch.End();

                // The second batch has no transform, so the label is placed in screen pixels at
                // 70% of width and 80% of height, truncated. On 1280×720 that is (896, 576).
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                Vector2 loadingpos = new Vector2((int)(Utility.ScreenW * 0.7f), (int)(Utility.ScreenH * 0.8f));
                spriteBatch.DrawString(mFont, "loading", loadingpos, new Color(88, 65, 74), 0.0f, Vector2.Zero, 1, SpriteEffects.None, 0.0f);
                spriteBatch.End();
            }
        }
        public void CrashCloseEverything()
        {
        }
        public string MusicTrackName
        {
            get { return "title_track_3"; }
        }
        public void StopSounds()
        {
        }
        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
        }
        #endregion

    }


}
