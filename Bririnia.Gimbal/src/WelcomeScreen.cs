/*
 * Welcome dialog for a joined game that shows the server's name and message of the day. On
 * Continue or Escape it closes itself and opens the team screen. Loading content builds the button
 * and three labels from the game instance's server options. Input, update and draw are passed
 * through to these controls, which are drawn relative to the dialog's top-left.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class WelcomeScreen : IScreen
    {
        private const float TabMargin = 50.0f;
        private const float TabHeight = 90f;
        private const float SpectatorTabHeight = 73f;

        private bool mLoadIsComplete;
        private bool mReadyForInput;
        private MouseState mLastMouseState;
        private SpriteFont mFont;
        private StretchyBox mDialogBackdrop;
        private Vector2 mPosition;
        private Vector2 mDimensions;
        private List<IGUIControl> mControls;
        private GimbalGameInstance mGameInstance;

        /// <summary>
        /// Here Center is half the dimensions, so subtracting it from the screen center gives the
        /// top-left. A 684×300 dialog on 1280×720 lands at (298, 210) before snapping.
        /// </summary>
        public WelcomeScreen(GimbalGameInstance gameInstance)
        {
            mDialogBackdrop = new StretchyBox("window_box");
            mDimensions = new Vector2(684, 300);
            mPosition = Utility.ScreenCenter;
            mPosition -= Center;
            mPosition = Utility.Snap(mPosition);
            mControls = new List<IGUIControl>();
            mGameInstance = gameInstance;
        }

        #region IScreen Members
        public bool LoadAsynchronously
        {
            get { return true; }
        }
        public IScreen LoadingScreen
        {
            get { return new LightLoadingScreen(this); }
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
        public bool ShowsMouse { get { return true; } }
        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mDialogBackdrop.LoadContent();

            float width = mDimensions.X;
            float height = mDimensions.Y;
            Vector2 diag_size = new Vector2(70f, 10f);

            // Positions are relative to the dialog's top-left. The button sits at (638, 301), just
            // below the bottom edge.
            Button b = new Button(new Vector2(width - 46f, height + 1f), diag_size);

            b.OnClick += new BasicEventCallback(DoneButtonCallback);
            b.Label = "Continue";
            mControls.Add(b);

            // Labels stack from (-5, -22): first the grey intro line, then the server name in the
            // big font at y 4 limited to 670 px, then the MOTD wrapped over several lines from y
            // 47.
            Vector2 pos = new Vector2(-5f, -22f);
            Label lNeutral = new Label(pos + new Vector2(0f, 0f), 100f, WrapMode.Unbounded);
            lNeutral.Color = new Color(180, 180, 180);
            lNeutral.Text = "Welcome to...";
            mControls.Add(lNeutral);

            Label lBlue = new Label(pos + new Vector2(0f, 26f), 670f, WrapMode.WindowBound, "moirebig", new Color(15, 255, 241));
            lBlue.Text = mGameInstance.ServerOptions.Name;
            mControls.Add(lBlue);

            Label lRed = new Label(pos + new Vector2(0f, 69f), 720f, WrapMode.MultiLine);
            lRed.Text = mGameInstance.ServerOptions.MOTD;
            mControls.Add(lRed);

            mLoadIsComplete = true;
        }

        /// <summary>
        /// Leaves this screen before pushing the team screen, which is built from the global game
        /// instance's client player, world and logic handler plus this game's server options. Input
        /// is then halted, so this screen ignores keys until all are released.
        /// </summary>
        public void DoneButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);

            IScreen trans = new TeamScreen(GimbalGameManager.GimbalInstance.World.ClientPlayer,
                GimbalGameManager.GimbalInstance.World,
                GimbalGameManager.GimbalInstance.GameLogicHandler,
                mGameInstance.ServerOptions);
            GimbalGameManager.ScreenManager.PushScreen(trans);
            mReadyForInput = false;
        }

        /// <summary>
        /// Every control gets input each frame whether or not another one handled it. Escape takes
        /// the same path as Continue.
        /// </summary>
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput)
            {
                foreach (IGUIControl control in mControls)
                {
                    control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }

                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    this.DoneButtonCallback(this, new EventArgs());
                }

                mLastMouseState = mouseState;
            }
            else
            {
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
        }
        /// <summary>
        /// Half the dialog size, not a screen position.
        /// </summary>
        private Vector2 Center
        {
            get
            {
                return mDimensions / 2.0f;
            }
        }
        public void ScreenUpdate(GameTime gameTime)
        {
            foreach (IGUIControl control in mControls)
            {
                control.Update(gameTime);
            }

        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);

            Vector2 cursor = mPosition;
            foreach (IGUIControl control in mControls)
            {
                control.Draw(gameTime, spriteBatch, cursor);
            }

            spriteBatch.End();
        }
        public void CrashCloseEverything()
        {
        }
        public string MusicTrackName
        {
            get { return null; }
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
