/*
 * Shows a modal dialog where the user types a sixteen-character activation key into four
 * four-character boxes, and lets them close it only once Activation reports the game activated.
 * ScreenLoadContent builds the controls and runs one activation attempt with the current text.
 * ScreenInput then moves focus on Tab, feeds input to each control and handles Escape and Enter.
 * While the game is not activated, ScreenInput also polls the clipboard for a pasteable key. Each
 * key press in a box rebuilds the concatenated key and calls Activation.Activate again, and
 * ScreenUpdate keeps the Okay button hidden until activation succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class ActivationScreen : IScreen
    {
        /// <summary>
        /// Set only at the very end of ScreenLoadContent, after every control has been created.
        /// </summary>
        private bool mLoadIsComplete;
        /// <summary>
        /// Starts false so that keys still held from the previous screen are ignored. ScreenInput
        /// sets it once Utility.IsNoDownKeysAtAll reports nothing held, and HaltInputCallback
        /// clears it.
        /// </summary>
        private bool mReadyForInput;

        private SpriteFont mFont;
        private StretchyBox mDialogBackdrop;
        private Texture2D mHeadingTexture;
        /// <summary>
        /// The previous frame's keyboard, so that a Tab press acts once when it goes down rather
        /// than on every frame it is held.
        /// </summary>
        private KeyboardState mLastKeyboardState;

        /// <summary>
        /// Top-left of the dialog in screen space. Control positions are relative to it, because
        /// ScreenDraw passes it as the draw origin.
        /// </summary>
        private Vector2 mPosition;
        private Vector2 mDimensions;

        private Button mOkayButton;
        private TextBox mInputA;
        private TextBox mInputB;
        private TextBox mInputC;
        private TextBox mInputD;

        private Texture2D mGimbalWatermark;

        /// <summary>
        /// Receives input, update and draw calls in the order the controls were added.
        /// </summary>
        private List<IGUIControl> mControls;

        internal ActivationScreen()
        {
            mDialogBackdrop = new StretchyBox("window_box");
            mDimensions = new Vector2(386, 180);
            mPosition = Utility.ScreenCenter;
            // Centers the dialog by subtracting half its size; e.g. if ScreenCenter is (640, 360),
            // the 386x180 dialog gets its top-left at (447, 270).
            mPosition -= Center;
            mControls = new List<IGUIControl>();
        }

        public bool LoadAsynchronously
        {
            get { return false; }
        }

        public IScreen LoadingScreen
        {
            // Each read builds a new LightLoadingScreen wrapping this screen.
            get { return (new LightLoadingScreen(this)); }
        }

        public bool LoadIsComplete
        {
            get { return mLoadIsComplete; }
        }

        public bool ShowsThrough
        {
            get { return false; }
        }

        public bool ShowsMouse
        {
            get { return true; }
        }

        /// <summary>
        /// Closes this screen; it is reached from the Okay button and from Escape or Enter once
        /// activated.
        /// </summary>
        public void OkayButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }

        public void HaltInputCallback(object sender, EventArgs e)
        {
            mReadyForInput = false;
        }

        /// <summary>
        /// Runs on each key press in any of the four boxes. A box that now holds four characters
        /// passes focus on through MoveNext. Activation.Activate is tried with whatever has been
        /// typed so far, including a partial key.
        /// </summary>
        public void KeyEntryCallback(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            string s = mInputA.Text + mInputB.Text + mInputC.Text + mInputD.Text;
            if (tb.Text.Length == 4)
            {
                MoveNext();
            }
            Activation.Activate(s);
        }

        /// <summary>
        /// Moves focus from the first fired-up box to the one after it. Each return stops after one
        /// step, so focus doesn't cascade through all the boxes; when D has focus, nothing happens.
        /// </summary>
        private void MoveNext()
        {
            if (mInputA.IsFiredUp) { mInputA.FireItDown(); mInputB.FireItUp(); return; }
            if (mInputB.IsFiredUp) { mInputB.FireItDown(); mInputC.FireItUp(); return; }
            if (mInputC.IsFiredUp) { mInputC.FireItDown(); mInputD.FireItUp(); return; }
        }

        /// <summary>
        /// Mirror of MoveNext going backwards; when A has focus, it stays there.
        /// </summary>
        private void MovePrev()
        {
            if (mInputD.IsFiredUp) { mInputD.FireItDown(); mInputC.FireItUp(); return; }
            if (mInputC.IsFiredUp) { mInputC.FireItDown(); mInputB.FireItUp(); return; }
            if (mInputB.IsFiredUp) { mInputB.FireItDown(); mInputA.FireItUp(); return; }
        }

        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mHeadingTexture = Utility.LoadTexture("heading_activate");
            mGimbalWatermark = Utility.LoadTexture("gimbal_watermark");
            mDialogBackdrop.LoadContent();
            Vector2 inputLabelSpot = new Vector2(50, 10);
            // The Okay button sits near the dialog's bottom-right corner and starts hidden.
            mOkayButton = new Button(new Vector2(mDimensions.X - 40, mDimensions.Y - 5), inputLabelSpot);
            mOkayButton.OnClick += OkayButtonCallback;
            mOkayButton.Label = "Okay";
            mOkayButton.Hide = true;
            mControls.Add(mOkayButton);

            Label label1 = new Label(new Vector2(0, mDimensions.Y - 2), 100, WrapMode.Unbounded );
            label1.Text = "support@mail.example";
            mControls.Add(label1);

            // The four boxes sit 100 units apart at x = 0, 100, 200 and 300, 60 units below the
            // dialog origin. Only box A carries the prompt label.
            Vector2 ipPos = new Vector2(0, 60);
            mInputA = new TextBox(ipPos, 70, 4);
            mInputA.CapsOnly = true;
            mInputA.Label = "Please enter your activation key";
            // Only the first box starts with focus.
            mInputA.FireItUp();
            mInputA.OnKeyPress += KeyEntryCallback;
            mControls.Add(mInputA);
            ipPos += new Vector2(100, 0);

            mInputB = new TextBox(ipPos, 70, 4);
            mInputB.CapsOnly = true;
            mInputB.OnKeyPress += KeyEntryCallback;
            mControls.Add(mInputB);

            ipPos += new Vector2(100, 0);
            mInputC = new TextBox(ipPos, 70, 4);
            mInputC.CapsOnly = true;
            mInputC.OnKeyPress += KeyEntryCallback;
            mControls.Add(mInputC);
            ipPos += new Vector2(100, 0);

            mInputD = new TextBox(ipPos, 70, 4);
            mInputD.CapsOnly = true;
            mInputD.OnKeyPress += KeyEntryCallback;
            mControls.Add(mInputD);
            
            // One activation attempt with the boxes' current text at load; Okay is then shown only
            // if the game is already activated.
            KeyEntryCallback(mInputA, new EventArgs());
            mOkayButton.Hide = !Activation.IsActivated;
            mLoadIsComplete = true;
        }

        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState,
             MouseState mouseState)
        {
            if (mReadyForInput)
            {
                // Tab acts on the frame it goes down; holding Shift moves focus backwards instead.
                if (mLastKeyboardState.IsKeyUp(Keys.Tab) && keyboardState.IsKeyDown(Keys.Tab))
                {
                    if(keyboardState.IsKeyDown(Keys.LeftShift) || keyboardState.IsKeyDown(Keys.RightShift))
                    {
                        MovePrev();
                    }
                    else
                    {
                        MoveNext();
                    }
                }

                foreach (IGUIControl ig in mControls)
                {
                    ig.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }
                // A control's input handler may have cleared mReadyForInput, in which case the
                // rest of this method is skipped for this frame. That includes Escape, Enter, the
                // keyboard-state save and the clipboard poll.
                if (!mReadyForInput)
                {
                    return;
                }

                // Escape closes the dialog when activated and otherwise exits the game.
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    if (Activation.IsActivated)
                    {
                        this.OkayButtonCallback(this, new EventArgs());
                    }
                    else
                    {
                        GimbalGameManager.ScreenManager.ExitGame();
                    }
                }
                // Enter closes the dialog only once activated.
                if (keyboardState.IsKeyDown(Keys.Enter) && Activation.IsActivated)
                {
                    this.OkayButtonCallback(this, new EventArgs());
                }
            }
            else
            {
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
            // Saved after the Tab check, so the next frame compares against this one.
            mLastKeyboardState = keyboardState;

            // While not activated, every input frame reads the clipboard and keeps only the
            // characters Activation.IsLegalKeyCharacter accepts. If exactly sixteen remain, they
            // are split at 0, 4, 8 and 12 into the four boxes and activation is tried with all
            // sixteen. E.g. four groups of four legal characters separated by rejected characters
            // reduce to sixteen and fill the boxes.
            if (!Activation.IsActivated)
            {
                // Any exception from reading the clipboard or activating is swallowed, so input
                // handling carries on.
                try
                {
                    string clipboard = Utility.GetClipBoardText();
                    if (!string.IsNullOrEmpty(clipboard))
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (char c in clipboard)
                        {
                            if (Activation.IsLegalKeyCharacter(c))
                            {
                                sb.Append(c);
                            }
                        }
                        clipboard = sb.ToString();
                        if (clipboard.Length == 16)
                        {
                            mInputA.Text = clipboard.Substring(0, 4);
                            mInputB.Text = clipboard.Substring(4, 4);
                            mInputC.Text = clipboard.Substring(8, 4);
                            mInputD.Text = clipboard.Substring(12, 4);

                            Activation.Activate(clipboard);
                            if (Activation.IsActivated)
                            {
                                // A successful clipboard activation greys out all four boxes.
                                mInputA.GreyOut = true;
                                mInputB.GreyOut = true;
                                mInputC.GreyOut = true;
                                mInputD.GreyOut = true;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private Vector2 Center
        {
            // Half the dialog size, used only for centering.
            get { return (mDimensions / 2.0f); }
        }

        public void ScreenUpdate(GameTime gameTime)
        {
            foreach (IGUIControl ig in mControls)
            {
                ig.Update(gameTime);
            }

            // Reapplied every frame so Okay appears as soon as any path activates the game.
            mOkayButton.Hide = !Activation.IsActivated;
        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            spriteBatch.GraphicsDevice.Clear(new Color(74, 77, 78));

            // Stretches the watermark to full screen width, keeps its aspect ratio and centers it
            // vertically; e.g. a 512x128 texture on a 1280x720 screen gets height 320 and top 360
            // − 160 = 200.
            float fromWidthToHeight = (float)mGimbalWatermark.Height / (float)mGimbalWatermark.Width;
            int bigHeight = (int)((float)Utility.ScreenW * fromWidthToHeight);
            int halfBigHeight = bigHeight / 2;

            Rectangle gimbalRect = new Rectangle(0, Utility.ScreenH / 2 - halfBigHeight, Utility.ScreenW, bigHeight);
            spriteBatch.Draw(mGimbalWatermark, gimbalRect, Color.White);

            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
            spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20, -25), Color.White);
            // Controls draw relative to the dialog's top-left corner.
            Vector2 realSpot = mPosition;
            foreach (IGUIControl ig in mControls)
            {
                ig.Draw(gameTime, spriteBatch, realSpot);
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
    }
}
