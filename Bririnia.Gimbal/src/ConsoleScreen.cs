/*
 * Shows the game console's buffer as a semi-transparent overlay that covers the top three quarters
 * of the screen, with word-wrapped text and a vertical scroll bar. ScreenLoadContent has to run
 * first, because it creates the scroll bar that input, update and draw all use. Each update
 * rebuilds the wrapped lines from GimbalGameManager.Console.Buffer, keeps a scrolled-back view on
 * the same text as lines arrive, and computes the visible range [mWindowStart, mWindowEnd) that
 * ScreenDraw paints from the bottom upward. Input is ignored until every key and button has been
 * released; after that, keys and the mouse wheel move the scroll bar, and Escape or the console
 * toggle closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Bririnia.Gimbal
{
    public sealed class ConsoleScreen : IScreen
    {
        private SpriteFont mFont;
        private Texture2D mBackdropTexture;

        /// <summary>
        /// Panel height is three quarters of the screen, and wrap width is the screen width less 30
        /// pixels, which leaves room for the scroll bar placed at ScreenW - 24.
        /// </summary>
        private int mHeight;
        private int mWidth;
        /// <summary>
        /// Top margin subtracted from mHeight when counting how many lines fit; it is 0, so the
        /// whole panel is used.
        /// </summary>
        private int mCeiling;

        private static Color BackdropColor = new Color(0, 0, 0, 180);
        private static Color TextColor = new Color(255, 253, 233);
        /// <summary>
        /// Line count from the previous update, used to detect how many wrapped lines were added
        /// since then.
        /// </summary>
        private int mLastNumLines;
        private int mLineHeight;
        /// <summary>
        /// Visible slice of mLines: index mWindowStart is drawn at the bottom of the panel and
        /// later indices stack above it; mWindowEnd is exclusive.
        /// </summary>
        private int mWindowStart;
        private int mWindowEnd;

        private List<string> mLines;

        private MouseState mLastMouseState;

        TimeSpan mKeyRepeatDelay = Utility.GetTimeSpanInSeconds(0.05f);
        TimeSpan mKeyRepeatStartDelay = Utility.GetTimeSpanInSeconds(0.5f);
        /// <summary>
        /// One flag is shared by all scroll keys, so moving from one held key to another without
        /// releasing counts as the same hold.
        /// </summary>
        bool mCaughtDownKey;
        TimeSpan mKeyRepeatTimeStamp;
        TimeSpan mKeyRepeatStartTimeStamp;

        private ScrollBarVert mScrollBar;
        private List<IGUIControl> mControls;

        private bool mLoadIsComplete;

        private bool mReadyForInput;

        public ConsoleScreen() : base()
        {
            mControls = new List<IGUIControl>();

            mHeight = Utility.ScreenH * 3 / 4;
            mWidth = Utility.ScreenW - 30;
            mCeiling = 0;
            mLines = new List<string>();
        }

        //IScreen--------------------------------------------------------------
        public bool LoadAsynchronously
        {
            get
            {
                return true;
            }
        }

        public IScreen LoadingScreen
        {
            get
            {
                return new LightLoadingScreen(this);
            }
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
                return true;
            }
        }

        public bool ShowsMouse
        {
            get
            {
                return true;
            }
        }

        //Methode Implementations-----------------------------------------------------

        public void ScreenLoadContent()
        {

            mFont = Utility.ColinsFont;

            mBackdropTexture = Utility.LoadTexture("white");


            // The scroll bar starts at progress 1, which maps to window start 0 in ScreenUpdate,
            // so the panel first shows the lowest indices of mLines.
            mScrollBar = new ScrollBarVert(new Vector2(Utility.ScreenW - 24, 0), mHeight);
            mScrollBar.Progress = 1.0f;
            mScrollBar.SmoothProgress = 1.0f;

            mControls.Add(mScrollBar);

            // Set only after the font, texture and scroll bar exist; LoadIsComplete reports this
            // flag while the screen loads asynchronously behind a LightLoadingScreen.
            mLoadIsComplete = true;

        }

        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {

            // Stays false until a frame arrives with nothing held, so a key still down when the
            // screen appears (such as the toggle that opened it) is not read as a close or scroll
            // command.
            if (mReadyForInput)
            {

                foreach (IGUIControl control in mControls)
                {
                    control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }


                if (keyboardState.IsKeyDown(Keys.Escape) ||
                      GimbalGameManager.ClientOptions.InputMappings.ToggleConsole.IsBeingTriggeredByInput(keyboardState, bririniaPadState, mouseState))
                {
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                }

                if (keyboardState.IsKeyDown(Keys.Down))
                {
                    // && binds tighter than ||, so a fresh press acts at once, and a held key
                    // repeats only when 0.05 s have passed since the last step and 0.5 s since the
                    // first press.
                    if (mCaughtDownKey == false
                        || gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay
                        && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay)
                    {
                        mKeyRepeatTimeStamp = gameTime.TotalGameTime;

                        if (mCaughtDownKey == false)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }

                        mScrollBar.StepDown();
                        mCaughtDownKey = true;
                    }
                }
                else if (keyboardState.IsKeyDown(Keys.Up))
                {
                    if (mCaughtDownKey == false
                        || gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay
                        && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay)
                    {
                        mKeyRepeatTimeStamp = gameTime.TotalGameTime;

                        if (mCaughtDownKey == false)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }

                        mScrollBar.StepUp();
                        mCaughtDownKey = true;
                    }
                }
                else if (keyboardState.IsKeyDown(Keys.PageDown))
                {
                    if (mCaughtDownKey == false
                        || gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay
                        && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay)
                    {
                        mKeyRepeatTimeStamp = gameTime.TotalGameTime;

                        if (mCaughtDownKey == false)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }

                        mScrollBar.PageDown();
                        mCaughtDownKey = true;
                    }
                }
                else if (keyboardState.IsKeyDown(Keys.PageUp))
                {
                    if (mCaughtDownKey == false
                        || gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay
                        && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay)
                    {
                        mKeyRepeatTimeStamp = gameTime.TotalGameTime;

                        if (mCaughtDownKey == false)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }

                        mScrollBar.PageUp();
                        mCaughtDownKey = true;
                    }
                }
                else if (keyboardState.IsKeyDown(Keys.Home))
                {
                    // Home and End jump straight to progress 0 (highest line indices) and 1 (index
                    // 0); while held they re-apply the same value at the repeat rate.
                    if (mCaughtDownKey == false
                        || gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay
                        && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay)
                    {
                        mKeyRepeatTimeStamp = gameTime.TotalGameTime;

                        if (mCaughtDownKey == false)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }

                        mScrollBar.Progress = 0;
                        mCaughtDownKey = true;
                    }
                }
                else if (keyboardState.IsKeyDown(Keys.End))
                {
                    if (mCaughtDownKey == false
                        || gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay
                        && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay)
                    {
                        mKeyRepeatTimeStamp = gameTime.TotalGameTime;

                        if (mCaughtDownKey == false)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }

                        mScrollBar.Progress = 1;
                        mCaughtDownKey = true;
                    }
                }
                else
                {
                    // Releasing every scroll key resets the shared flag, so the next press acts
                    // immediately and restarts the 0.5 s delay.
                    mCaughtDownKey = false;
                }


                {
                    // mouse scroll wheel support ****************************
                    {
                        if (mouseState.ScrollWheelValue > mLastMouseState.ScrollWheelValue)
                        {
                            // Each wheel notch is 120 units, so a delta of 360 gives three steps;
                            // leftovers under 120 are truncated and lost, because mLastMouseState
                            // is replaced every frame.
                            int numClicks = (mouseState.ScrollWheelValue - mLastMouseState.ScrollWheelValue) / 120;

                            for (int i = 0; i < numClicks; i++)
                            {
                                mScrollBar.StepUp();
                            }
                        }
                        else if (mouseState.ScrollWheelValue < mLastMouseState.ScrollWheelValue)
                        {
                            int numClicks = (mLastMouseState.ScrollWheelValue - mouseState.ScrollWheelValue) / 120;

                            for (int i = 0; i < numClicks; i++)
                            {
                                mScrollBar.StepDown();
                            }
                        }
                    }
                }
                //****************************
            }
            else if(Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
            {
                mReadyForInput = true;
            }


            // Updated even while input is not ready, so wheel movement made before then does not
            // cause a scroll jump later.
            mLastMouseState = mouseState;
        }

        public void ScreenUpdate(GameTime gameTime)
        {

            // Controls update first, so the scroll bar's SmoothProgress is current before the
            // window below is computed from it.
            foreach (IGUIControl control in mControls)
            {
                control.Update(gameTime);
            }


            // The list is rebuilt from scratch every frame; each entry's wrapped pieces are
            // reversed, so an entry's last piece gets the lowest index and is drawn lowest.
            mLines.Clear();
            foreach (string s in GimbalGameManager.Console.Buffer)
            {
                List<string> lines = Utility.SimpleChopToWindow(mFont, s, mWidth);
                lines.Reverse();
                mLines.AddRange(lines);
            }

            // automatic scroll update -----------------------------------
            {
                if (mLines.Count > mLastNumLines && mScrollBar.Progress < 1.0f) // when new lines get added but we're not locked to the bottom
                {
                    int oldNumSteps = mScrollBar.NumSteps;
                    int newNumSteps = oldNumSteps + (mLines.Count - mLastNumLines);

                    // Scaling by old/new steps moves the window start by the number of added
                    // lines: old 10 steps, 5 added, progress 0.5 gives start 5 before and 0.5 *
                    // 10/15 = 0.333, (1 - 0.333) * 15 = 10 after. The same text stays in view.
                    mScrollBar.Progress *= (float)oldNumSteps / (float)newNumSteps;
                    mScrollBar.SmoothProgress *= (float)oldNumSteps / (float)newNumSteps;
                }
                mLastNumLines = mLines.Count;
                //----------------------------------------
                mLineHeight = (int)mFont.MeasureString("R").Y - 6;
                int availableHeight = mHeight - mCeiling;
                // For example, a 540-pixel panel with a 20-pixel pitch fits 27 lines.
                int numLines = availableHeight / mLineHeight;
                // One step per possible window start: 40 lines with 27 visible gives 14 steps,
                // starts 0 through 13.
                mScrollBar.NumSteps = mLines.Count - numLines + 1;
                // A page is a quarter of the steps but never fewer than 3: 40 steps page by 10,
                // and 8 steps page by 3.
                mScrollBar.StepsPerPage = Utility.Clamp(mScrollBar.NumSteps / 4, 3, int.MaxValue);

                // The 0.001 keeps progress 0 from reaching NumSteps: with 14 steps it gives (0.999
                // * 14) = 13.986, truncated to 13. Progress 1 gives -0.014, which truncates toward
                // zero to 0.
                mWindowStart = (int)((1.0f - mScrollBar.SmoothProgress - 0.001f) * mScrollBar.NumSteps);
                mWindowEnd = mWindowStart + numLines;
                // Clamping keeps the end within the list when fewer lines than the panel can hold
                // exist.
                mWindowEnd = Utility.Clamp(mWindowEnd, 0, mLines.Count);
            }
        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Immediate sort draws in call order: backdrop first, then text, then the controls on
            // top.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

            Rectangle rect = new Rectangle(0, 0, Utility.ScreenW, mHeight);
            // The texture is stretched across the panel and tinted by BackdropColor, whose alpha
            // of 180 lets the screens behind show through.
            spriteBatch.Draw(mBackdropTexture, rect, BackdropColor);

            string gameTitle = GimbalGameManager.GameName;
            gameTitle += " Demo";
            spriteBatch.DrawString(mFont, gameTitle, new Vector2(Utility.ScreenW - mFont.MeasureString(gameTitle).X - 36, 3), new Color(150, 150, 150, 255));
            // The serial number is offset by the title's width rather than its own, so its left
            // edge lines up with the title above it.
            spriteBatch.DrawString(mFont, GimbalGameManager.ClientOptions.SerialNumber.ToString(), new Vector2(Utility.ScreenW - mFont.MeasureString(gameTitle).X - 36, 23), new Color(150, 150, 150, 255));

            // Drawing starts 4 pixels above the panel's bottom edge, and each line first moves up
            // one pitch, so mWindowStart sits lowest and later indices climb upward.
            Vector2 pos = new Vector2(0, mHeight - 4);
            Vector2 writePosition = pos;

            for (int lineIndex = mWindowStart; lineIndex < mWindowEnd; lineIndex++)
            {
                try
                {
                    string line = mLines[lineIndex];
                    writePosition += new Vector2(0, -mLineHeight);

                    spriteBatch.DrawString(mFont, line, writePosition, TextColor);
                }
                catch
                { }
            }

            foreach(IGUIControl control in mControls)
            {
                // Controls are drawn with a zero offset, so the scroll bar appears at its own
                // stored position.
                control.Draw(gameTime, spriteBatch, new Vector2(0.0f, 0.0f));
            }

            spriteBatch.End();
        }

        public void CrashCloseEverything()
        {

        }

        public string MusicTrackName
        {
            get
            {
                return null;
            }
        }

        public void StopSounds()
        {

        }

        /// <summary>
        /// Left empty, so fields such as the scroll position and mReadyForInput keep whatever
        /// values they held before this call.
        /// </summary>
        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {

        }
    }
}
