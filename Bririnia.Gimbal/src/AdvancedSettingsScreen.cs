/*
 * A modal dialog that edits a ClientOptions object through sixteen checkboxes and one text box.
 * The constructor only sizes and centres the window. ScreenLoadContent loads the font and
 * textures, builds every control from the current option values, and finally sets the flag that
 * LoadIsComplete reports. Each control's OnClick or OnEnter event goes to a callback that writes
 * one field of mTempOptions at once, so nothing waits for the Done button. Input is ignored until
 * no key or mouse button is held, and that gate is closed again after an error dialog. Done and
 * Escape both end the screen through RelinquishControl.
 */
namespace Bririnia.Gimbal
{
    using System;
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// Screen for changing various settings
    /// </summary>
    public sealed class AdvancedSettingsScreen : IScreen
    {
        #region Construction

        /// <summary>
        /// Creates a new AdvancedSettingsScreen and loads the associated content
        /// </summary>
        /// <param name="options">The options to edit</param>
        public AdvancedSettingsScreen(ClientOptions options)
        {
            // The backdrop is only created here; its content is loaded in ScreenLoadContent along
            // with the rest.
            mDialogBackdrop = new StretchyBox("window_box");

            // The window is 566 by 600 units, and both the layout in ScreenLoadContent and the
            // draw calls use this size.
            mDimensions = new Vector2(566.0f, 600.0f);
            // Subtracting half the size centres the window. For example, a screen centre of (640,
            // 360) gives a corner of (640 - 283, 360 - 300) = (357, 60).
            mPosition = Utility.ScreenCenter - mDimensions / 2.0f;

            // This snapped corner is the origin that every control is drawn relative to in
            // ScreenDraw.
            mPosition = Utility.Snap(mPosition);

            // The list stays empty until ScreenLoadContent. Its order is also the order in which
            // ScreenInput offers input, so the Done button, added first, gets first claim.
            mControls = new List<IGUIControl>();

            // Every callback writes its value straight into this object.
            mTempOptions = options;
        }

        #endregion
        #region Members

        /// <summary>
        /// Whether its ok to input. Used to wait a frame or so after loading to let inputs propeg through
        /// </summary>
        private bool mReadyForInput;

        /// <summary>
        /// The font for this dialog
        /// </summary>
        private SpriteFont mFont;

         /// <summary>
        /// Stretchy box for backdrop of dialog
        /// </summary>
        private StretchyBox mDialogBackdrop;

        /// <summary>
        /// Black backdrop texture for skinny shading in vsync options
        /// </summary>
        private Texture2D mBlackTexture;

        /// <summary>
        /// Heading texture
        /// </summary>
        private Texture2D mHeadingTexture;

        /// <summary>
        /// Position, upper left corner
        /// </summary>
        private Vector2 mPosition;
        
        /// <summary>
        /// How big is this window
        /// </summary>
        private Vector2 mDimensions;

        /// <summary>
        /// Controls
        /// </summary>
        private CheckBox cb_vsync;

        /// <summary>
        /// Of the controls, only these named fields are kept. The other checkboxes exist only
        /// inside mControls.
        /// </summary>
        private CheckBox cb_fps;

        private CheckBox cb_multithreading;

        private CheckBox cb_altthreading;

        /// <summary>
        /// This field is assigned in ScreenLoadContent, but NetRateCallback reaches the text box
        /// through its sender argument instead.
        /// </summary>
        private TextBox tb_updaterate;

        /// <summary>
        /// List of interactive controls to get update and draw calls
        /// </summary>
        private List<IGUIControl> mControls;

        /// <summary>
        /// Options to edit
        /// </summary>
        private ClientOptions mTempOptions;
        #endregion
        #region IScreen
        /// <summary>
        /// This is always true. LoadIsComplete stays false until the last line of ScreenLoadContent
        /// has run.
        /// </summary>
        public bool LoadAsynchronously
        {
            get { return true; }
        }
        /// <summary>
        /// Returns the simple loading screen
        /// </summary>
        public IScreen LoadingScreen
        {
            // Each read builds a new LightLoadingScreen that wraps this screen.
            get { return new LightLoadingScreen(this); }
        }

        /// <summary>
        /// Whether or not this screen is done being loaded
        /// </summary>
        public bool LoadIsComplete
        {
            // The backing flag is set only after every control has been added to mControls.
            get { return mLoadIsComplete; }
        }

        /// <summary>
        /// Whether or not screens underneath this one are to be exposed.
        /// </summary>
        public bool ShowsThrough
        {
            get { return true; }
        }

        /// <summary>
        /// Whether or not to show the mouse cursor
        /// </summary>
        public bool ShowsMouse
        {
            get { return true; }
        }

        #region Callbacks
        /// <summary>
        /// Call to make this dialog wait for key up before allowing input
        /// </summary>
        public void HaltInputCallback(object sender, EventArgs e)
        {
            // Clearing the flag makes ScreenInput skip all controls until every key and mouse
            // button is released. This stops the key or click that caused the event from acting
            // again on this screen.
            mReadyForInput = false;
        }

        /// <summary>
        /// Called by the screen manager after the dialog has been popped linked to the Done button
        /// </summary>
        public void DoneButtonCallback(object sender, EventArgs e)
        {
            // normal exit
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }
        #endregion
        #region LoadContent

        /// <summary>
        /// Bool to track completion, see LoadAsynchronously, ScreenManager.Load
        /// </summary>
        private bool mLoadIsComplete;

        /// <summary>
        /// Called for lazy loading
        /// </summary>
        public void ScreenLoadContent()
        {
            // Content loading and control construction both happen here rather than in the
            // constructor. Until this method ends, mControls is incomplete and LoadIsComplete is
            // false.
            mFont = Utility.LoadFont("colinsfont");
            mBlackTexture = Utility.LoadTexture("white");
            mHeadingTexture = Utility.LoadTexture("heading_advanced_settings");
            // The backdrop created in the constructor gets its own content here, before ScreenDraw
            // can use it.
            mDialogBackdrop.LoadContent();

            // Width and height are used only to anchor the Done button to the window's lower
            // right.
            float width = mDimensions.X;
            float height = mDimensions.Y;

            // holding width
            Vector2 holdingWidth = new Vector2(50.0f, 10.0f);

            #region Done Button
            // The position is relative to the window corner, because ScreenDraw passes mPosition
            // to each control. Here it works out to (566 - 40, 600 - 5) = (526, 595), with a size
            // of 50 by 10.
            Button doneButton = new Button(new Vector2(width - 40.0f, height - 5.0f), holdingWidth);
            // Clicking Done ends the screen the same way Escape does in ScreenInput.
            doneButton.OnClick += new BasicEventCallback(DoneButtonCallback);
            doneButton.Label = "Done";
            mControls.Add(doneButton);
            #endregion

            // set up control boxes
            float x = 0.0f;
            // Each row sits 24 units below the previous one, starting 40 units below the window
            // top, all at x = 0. Row n is at y = 40 + 24n, so row 5 is at y = 160.
            float spacery = 24.0f;
            float lefty;
            float leftstarty = 40;
            float leftx;

            leftx = x;
            lefty = leftstarty + spacery * 0;
            // Row 0 is at y = 40.
            cb_fps = new CheckBox(new Vector2(leftx, lefty));
            cb_fps.Label = "Show Frame Rate";
            cb_fps.OnClick += new BasicEventCallback(FPSCallback);
            // The box starts from the stored value, and FPSCallback writes any change back to the
            // same field.
            cb_fps.State = mTempOptions.ShowFrameRate;
            mControls.Add(cb_fps);

            lefty = leftstarty + spacery * 1;
            cb_vsync = new CheckBox(new Vector2(leftx, lefty));
            cb_vsync.Label = "Vertical Sync";
            cb_vsync.OnClick += new BasicEventCallback(VSyncCallback);
            cb_vsync.State = mTempOptions.VSync;
            mControls.Add(cb_vsync);

            lefty = leftstarty + spacery * 2;
            // Checkboxes that need no later reference share this one local variable, which is
            // reassigned for each row.
            CheckBox checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "Sound";
            checkbox.OnClick += new BasicEventCallback(SoundCallback);
            checkbox.State = mTempOptions.SoundOn;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 3;
            cb_multithreading = new CheckBox(new Vector2(leftx, lefty));
            cb_multithreading.Label = "Multithreading";
            cb_multithreading.OnClick += new BasicEventCallback(MultithreadingCallback);
            cb_multithreading.State = mTempOptions.Multithreading;
            mControls.Add(cb_multithreading);

            lefty = leftstarty + spacery * 4;
            cb_altthreading = new CheckBox(new Vector2(leftx, lefty));
            cb_altthreading.Label = "Alt Threading Model";
            cb_altthreading.OnClick += new BasicEventCallback(AltThreadingCallback);
            cb_altthreading.State = mTempOptions.AltThreadingModel;
            mControls.Add(cb_altthreading);

            lefty = leftstarty + spacery * 5;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "High Quality Backgrounds";
            checkbox.OnClick += new BasicEventCallback(BackgroundsCallback);
            checkbox.State = mTempOptions.HighQualityBackgrounds;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 6;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "Show Particles";
            checkbox.OnClick += new BasicEventCallback(ParticlesCallback);
            checkbox.State = mTempOptions.ShowParticles;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 7;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "Show Flames";
            checkbox.OnClick += new BasicEventCallback(FlamesCallback);
            checkbox.State = mTempOptions.FlamesOn;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 8;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "Show Trails";
            checkbox.OnClick += new BasicEventCallback(TrailsCallback);
            checkbox.State = mTempOptions.ShowTrails;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 9;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "Motion Blur";
            checkbox.OnClick += new BasicEventCallback(BlurCallback);
            checkbox.State = mTempOptions.MotionBlur;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 10;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "High Quality Title Screen";
            checkbox.OnClick += new BasicEventCallback(TitleCallback);
            checkbox.State = mTempOptions.HighQualityTitleScreen;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 11;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "Custom Gimbal Mouse";
            checkbox.OnClick += new BasicEventCallback(MouseCallback);
            checkbox.State = mTempOptions.UseGimbalMouse;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 12;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "Flight Direction Indicator";
            checkbox.OnClick += new BasicEventCallback(DirectionCallback);
            checkbox.State = mTempOptions.DirectionIndicator;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 13;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "Skip Intro";
            checkbox.OnClick += new BasicEventCallback(SkipIntroCallback);
            checkbox.State = mTempOptions.SkipIntro;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 14;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "Logging";
            checkbox.OnClick += new BasicEventCallback(LoggingCallback);
            checkbox.State = mTempOptions.Logging;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 15;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "Aim with Gamepad Right Thumbstick";
            checkbox.OnClick += new BasicEventCallback(RightStickCallback);
            checkbox.State = mTempOptions.RightThumbstickIsMouse;
            mControls.Add(checkbox);

            lefty = leftstarty + spacery * 16;
            checkbox = new CheckBox(new Vector2(leftx, lefty));
            checkbox.Label = "Auto Check for Updates";
            checkbox.OnClick += new BasicEventCallback(UpdatesCallback);
            checkbox.State = mTempOptions.CheckForUpdates;
            mControls.Add(checkbox);

            // Row 17 is left empty, so the text box sits one row lower, at y = 40 + 24 * 18 = 472.
            lefty = leftstarty + spacery * 18;
            tb_updaterate = new TextBox(new Vector2(leftx, lefty), 80.0f, 8);
            tb_updaterate.Label = "Network Update Rate Multiplier";
            tb_updaterate.OnEnter += new BasicEventCallback(NetRateCallback);
            // The rate is shown with one decimal place. A stored 2 appears as "2.0", and
            // NetRateCallback rewrites the text in the same format.
            tb_updaterate.Text = mTempOptions.NetUpdateRate.ToString("0.0");
            mControls.Add(tb_updaterate);

            // This is set last, so LoadIsComplete turns true only once all controls exist.
            mLoadIsComplete = true;
        }

        /// <summary>
        /// This validates the entered text and stores it only if it parses to a number greater than
        /// 0. For example, "2.5" is stored and shown as "2.5". "0" or "-1" opens an error dialog,
        /// keeps the old rate and rewrites the box with it, for instance "1.0". Unparseable text
        /// opens the same dialog and returns without rewriting the box.
        /// </summary>
        public void NetRateCallback(object sender, EventArgs e)
        {
            // If the event args are not TextBoxEventArgs, validation is skipped and only the input
            // halt at the end runs.
            TextBoxEventArgs txtevt = e as TextBoxEventArgs;
            // This is a direct cast, so the sender must be a TextBox or the cast throws.
            TextBox tb = (TextBox)sender;

            if (txtevt != null)
            {
                // check it
                float test = 0.0f;

                try
                {
                    // Any exception from FloatParse lands in the bare catch below.
                    test = Utility.FloatParse(txtevt.Text);
                }
                catch
                {
                    IScreen diag2 = new Dialog("Please use a decimal number greater than 0.0 for the Network Update Rate");
                    GimbalGameManager.ScreenManager.PushScreen(diag2);
                    // Input is halted before the early return, because that return skips the halt
                    // at the end of the method.
                    HaltInputCallback(this, new EventArgs());
                    return;
                }

                // Zero and negative values are rejected, and the previous NetUpdateRate is kept.
                if (test <= 0)
                {
                    IScreen diag = new Dialog("Please use a decimal number greater than 0.0 for the Network Update Rate");
                    GimbalGameManager.ScreenManager.PushScreen(diag);
                    HaltInputCallback(this, new EventArgs());
                }
                else
                {
                    mTempOptions.NetUpdateRate = test;
                }

                // The box is rewritten from the stored value on both branches. Accepted input
                // comes back normalised to one decimal place, and rejected input is replaced by
                // the old rate.
                tb.Text = mTempOptions.NetUpdateRate.ToString("0.0");
            }

            // This halt runs on every path except the parse failure, which halts and returns
            // earlier.
            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Every checkbox callback follows this pattern. Args that are not CheckBoxEventArgs are
        /// ignored, otherwise IsChecked is copied into one field of mTempOptions.
        /// </summary>
        public void SoundCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                    mTempOptions.SoundOn = cb.IsChecked;
            }
        }

        public void TitleCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                // This is written immediately, like every other option; nothing is staged until
                // Done.
                mTempOptions.HighQualityTitleScreen = cb.IsChecked;
            }
        }

        public void MouseCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.UseGimbalMouse = cb.IsChecked;
            }
        }


        public void SkipIntroCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.SkipIntro = cb.IsChecked;
            }
        }

        public void BlurCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.MotionBlur = cb.IsChecked;
            }
        }

        public void FlamesCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.FlamesOn = cb.IsChecked;
            }
        }

        public void ParticlesCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.ShowParticles = cb.IsChecked;
            }
        }
        public void BackgroundsCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.HighQualityBackgrounds = cb.IsChecked;
            }
        }

        public void TrailsCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.ShowTrails = cb.IsChecked;
            }
        }

        public void VSyncCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                // This only stores the flag; nothing in this class applies the change.
                mTempOptions.VSync = cb.IsChecked;
            }
        }

        public void FPSCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                    mTempOptions.ShowFrameRate = cb.IsChecked;
            }
        }

        public void MultithreadingCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.Multithreading = cb.IsChecked;
            }
        }
        public void AltThreadingCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.AltThreadingModel = cb.IsChecked;
            }
        }

        public void DirectionCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.DirectionIndicator = cb.IsChecked;
            }
        }

        public void LoggingCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.Logging = cb.IsChecked;
            }
        }

        public void UpdatesCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.CheckForUpdates = cb.IsChecked;
            }
        }

        public void RightStickCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = e as CheckBoxEventArgs;
            if (cb != null)
            {
                mTempOptions.RightThumbstickIsMouse = cb.IsChecked;
            }
        }
        #endregion

        #endregion
        #region ScreenInput

        /// <summary>
        /// Gets called when this is the active screen.
        /// </summary>
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            // Until the flag is set, no control gets input and Escape does nothing.
            if (mReadyForInput)
            {
                // Controls are asked in list order, and the first that returns true consumes the
                // frame. Later controls and the Escape check do not run in that frame.
                foreach (IGUIControl cont in mControls)
                {
                    if (cont.DoInput(gameTime, keyboardState, bririniaPadState, mouseState))
                    {
                        return;
                    }
                }

                // cancel with the keyboard
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    // normal exit
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                }
            }
            else
            {
                // The gate opens only in a frame with no key or mouse button down at all, so a key
                // still held from the previous screen is never read here.
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    // this is a lazy method for allowing just tap the key on the previous screen
                    // without repeating it on this one.
                    mReadyForInput = true;
                }
            }
        }
        #endregion
        #region ScreenUpdate
        private Vector2 Center
        {
            get { return mPosition + mDimensions / 2.0f; }
        }
        /// <summary>
        /// Controls are updated every frame, even while input is gated by mReadyForInput.
        /// </summary>
        public void ScreenUpdate(GameTime gameTime)
        {
            foreach (IGUIControl cont in mControls)
            {
                cont.Update(gameTime);
            }
        }
        #endregion
        #region ScreenDraw
        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // All drawing for this screen happens inside this one Begin/End pair, in deferred
            // order: backdrop, then heading, then controls.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            // main backdrop
            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
            // The heading is placed 20 left of and 25 above the window corner, so it overlaps the
            // window's top-left edge.
            spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20, -25), Color.White);

            // draw controls
            foreach (IGUIControl cont in mControls)
            {
                // Passing mPosition as the offset is what makes the control positions from
                // ScreenLoadContent relative to the window.
                cont.Draw(gameTime, spriteBatch, mPosition);
            }

            spriteBatch.End();
        }
        #endregion

        public void CrashCloseEverything()
        {
        }

        public string MusicTrackName
        {
            // This returns null for the music track name.
            get { return null; }
        }

        // do nothing in this class
        public void StopSounds()
        {
        }

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
        }
    }
}
