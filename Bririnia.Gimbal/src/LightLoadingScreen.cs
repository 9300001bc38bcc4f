/*
 * Shows a fading "Loading..." badge while another screen's ScreenLoadContent runs on a background
 * thread, then swaps itself for that screen. The first ScreenUpdate starts the thread and stamps
 * the start time. The thread sets mChildLoadIsComplete when loading returns, and ScreenUpdate
 * polls that flag to request the swap. ScreenInput ignores keys until nothing is held, then lets
 * Escape give up control.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Bririnia.Gimbal
{
    public sealed class LightLoadingScreen : IScreen
    {
        float mScreenStartTime;
        bool mReadyForInput;

        SpriteFont mFont;
        Texture2D mLoadingBackdrop;
        Texture2D mBlip;

        LoadingScreenState mState;
        IScreen mChildScreen;
        Thread mLoadingThread;
        /// <summary>
        /// Set by the loading thread after the child's load returns; ScreenUpdate polls it on every
        /// update.
        /// </summary>
        bool mChildLoadIsComplete;

        int mFrameCounter;

        // Interface IScreen

        public LightLoadingScreen(IScreen screenToWaitStartAndWaitFor)
        {
            mChildScreen = screenToWaitStartAndWaitFor;
            mState = LoadingScreenState.Off;
            // Created here but started only on the first ScreenUpdate; as a background thread it
            // does not keep the process alive.
            mLoadingThread = new Thread(LoadingJob);
            mLoadingThread.IsBackground = true;
        }

        void LoadingJob()
        {
            mChildScreen.ScreenLoadContent();
            mChildLoadIsComplete = true;
        }

        public bool LoadAsynchronously { get { return false; } }

        public IScreen LoadingScreen { get { return null; } }

        bool mLoadIsComplete;
        public bool LoadIsComplete
        {
            get { return mLoadIsComplete; }
        }

        public bool ShowsThrough { get { return true; } }

        public bool ShowsMouse { get { return false; } }

        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("moirebig");
            mLoadingBackdrop = Utility.LoadTexture("lightloading_backdrop");
            mBlip = Utility.LoadTexture("lightloading_blip");

            mLoadIsComplete = true;
        }

        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput)
            {
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    mLoadingThread.Abort();
                    GimbalGameManager.ScreenManager.RelinquishControl(this, true);
                }
            }
            else
            {
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                    mReadyForInput = true;
            }
        }

        public void ScreenUpdate(GameTime gameTime)
        {
            if (mState == LoadingScreenState.Off)
            {
                mState = LoadingScreenState.Loading;
                mScreenStartTime = (float)gameTime.TotalGameTime.TotalSeconds;
                mLoadingThread.Start();
            }
            // Once the flag is true, the state becomes Complete and the screen manager is asked to
            // put the child screen in this screen's place.
            if (mChildLoadIsComplete)
            {
                mState = LoadingScreenState.Complete;
                GimbalGameManager.ScreenManager.DeferredSwap(this, mChildScreen);
            }
        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            mFrameCounter++;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            // Elapsed time since the first update is multiplied by 3 before Utility.FuncHermiteUp,
            // so the fade-in runs three times faster than raw seconds.
            float fadeInMax = Utility.FuncHermiteUp(((float)gameTime.TotalGameTime.TotalSeconds - mScreenStartTime) * 3.0f);
            Color colorToUse = new Color(1, 1, 1, fadeInMax);

            // The backdrop is right-aligned but shifted 20 px further right, so its right edge
            // sits at ScreenW + 20 and its last 20 px fall off-screen.
            Rectangle imageFullRect = new Rectangle(Utility.ScreenW - mLoadingBackdrop.Width + 20, 0, mLoadingBackdrop.Width, mLoadingBackdrop.Height);

            spriteBatch.Draw(mLoadingBackdrop, imageFullRect, colorToUse);

            // The blip's alpha swings between 0.4 and 1.0 times the fade, with sine at 70 radians
            // per second, about 11 cycles per second.
            float alphaBlipAlpha = ((float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 70.0) * .3f + .7f) * fadeInMax;
            spriteBatch.Draw(
                mBlip, 
                new Vector2(Utility.ScreenW - 41, 9),
                new Color(1, 1, 1, alphaBlipAlpha));

            spriteBatch.DrawString(
                mFont,
                "Loading...",
                new Vector2(Utility.ScreenW - 196, 5),
                colorToUse);

            spriteBatch.End();
        }

        public void CrashCloseEverything() { }

        public string MusicTrackName { get { return null; } }

        public void StopSounds() { }

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {}
    }
}
