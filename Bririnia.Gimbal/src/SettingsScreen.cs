/*
 * Runs a settings dialog that edits a working copy of the client options, leaving the live options
 * alone until the user confirms. The constructor reloads the stored options and copies them.
 * ScreenLoadContent then builds every control and wires its event to a callback, and each callback
 * writes only into that copy. Done compares the copy with the live options, makes it live, saves
 * it and, when a restart is needed, reapplies the graphics settings and rebuilds the bloom
 * component; Cancel and Escape close the screen without saving. Many callbacks clear
 * mReadyForInput, which makes ScreenInput ignore controls until no key or mouse button is held.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A dialog pushed on the screen manager that removes itself with RelinquishControl; no control
    /// exists until ScreenLoadContent has run, so methods that touch controls need it to have run
    /// first.
    /// </summary>
    public sealed class SettingsScreen : IScreen
    {
        #region Callbacks

        /// <summary>
        /// Copies the checkbox state into the working options only; arguments that are not
        /// CheckBoxEventArgs are ignored, and nothing takes effect until Done.
        /// </summary>
        public void FullscreenCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs args = e as CheckBoxEventArgs;
            if (args != null)
            {
                mTempOptions.Fullscreen = args.IsChecked;
            }
        }

        public void ToolTipsCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs args = e as CheckBoxEventArgs;
            if(args != null)
            {
                mTempOptions.ToolTips = args.IsChecked;
            }
        }

        public void MusicCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs args = e as CheckBoxEventArgs;
            if (args != null)
            {
                mTempOptions.MusicOn = args.IsChecked;
            }
        }

        /// <summary>
        /// Stores the entered text in the working options, then pauses input so the key that ended
        /// the edit is not also read by other controls.
        /// </summary>
        public void PlayerNameCallback(object sender, EventArgs e)
        {
            TextBoxEventArgs args = e as TextBoxEventArgs;
            if (args != null)
            {
                mTempOptions.PlayerName = args.Text;
            }

            // Passing this as sender means HaltInputCallback only clears the ready flag, because
            // it clears mapping conflicts only when the sender is an InputPicker.
            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Validates a typed width, rejecting it if it does not parse or falls outside
        /// MinScreenWidth..MaxScreenWidth inclusive. On rejection the box is reset to the stored
        /// width, a warning dialog is pushed and the options stay unchanged. On success the first
        /// selector entry is rebuilt from the new width and the current height, then selected.
        /// </summary>
        public void ResXCallback(object sender, EventArgs e)
        {
            TextBoxEventArgs args = e as TextBoxEventArgs;
            // The cast runs before the null check on args, so the sender must always be a TextBox.
            TextBox senderBox = (TextBox)sender;
            if (args != null)
            {
                int tryResX = 0;
                // Any exception from Utility.IntParse is treated as "not a number".
                try
                {
                    tryResX = Utility.IntParse(args.Text);
                }
                catch
                {
                    senderBox.Text = mTempOptions.XResolution.ToString();
                    IScreen warn = new Dialog("Please use a number for\nScreen Resolution X, like " +
                        MinScreenWidth + ".");
                    GimbalGameManager.ScreenManager.PushScreen(warn);
                    HaltInputCallback(this, new EventArgs());
                    return;
                }
                // Bounds are inclusive: 1000 is rejected because it is below 1024, while 1024 and
                // 1920 are accepted.
                if (tryResX < MinScreenWidth || tryResX > MaxScreenWidth)
                {
                    senderBox.Text = mTempOptions.XResolution.ToString();
                    IScreen warn = new Dialog("Please keep this value\nbetween " +
                        MinScreenWidth + " and " + MaxScreenWidth + ".");
                    GimbalGameManager.ScreenManager.PushScreen(warn);
                    HaltInputCallback(this, new EventArgs());
                    return;
                }
                
                // Example: with a height of 768, typing 1280 makes entry 0 hold ScreenMode(1280,
                // 768), labelled with that mode's ToString text.
                mTempOptions.XResolution = tryResX;
                SelectionEntry ourSel = mResSelector.Entries[0];
                ScreenMode ourMode = new ScreenMode(mTempOptions.XResolution, mTempOptions.YResolution);
                ourSel.Payload = ourMode;
                ourSel.Label = ourMode.ToString();
                mResSelector.Select(0);
            }

            // Input is paused on the success path and when args is null, as well as on both
            // rejection paths.
            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Mirrors ResXCallback for the height, using MinScreenHeight..MaxScreenHeight inclusive
        /// and pairing the new height with the current width in entry 0.
        /// </summary>
        public void ResYCallback(object sender, EventArgs e)
        {
            TextBoxEventArgs args = e as TextBoxEventArgs;
            TextBox senderBox = (TextBox)sender;
            if (args != null)
            {
                int tryResY = 0;
                try
                {
                    tryResY = Utility.IntParse(args.Text);
                }
                catch
                {
                    senderBox.Text = mTempOptions.YResolution.ToString();
                    IScreen warn = new Dialog("Please use a number for\nScreen Resolution Y, like " +
                        MinScreenHeight + ".");
                    GimbalGameManager.ScreenManager.PushScreen(warn);
                    HaltInputCallback(this, new EventArgs());
                    return;
                }
                // Example: 700 is rejected because it is below 768; 1080 is accepted.
                if (tryResY < MinScreenHeight || tryResY > MaxScreenHeight)
                {
                    senderBox.Text = mTempOptions.YResolution.ToString();
                    IScreen warn = new Dialog("Please keep this value\nbetween " +
                        MinScreenHeight + " and " + MaxScreenHeight + ".");
                    GimbalGameManager.ScreenManager.PushScreen(warn);
                    HaltInputCallback(this, new EventArgs());
                    return;
                }
                

                mTempOptions.YResolution = tryResY;
                SelectionEntry ourSel = mResSelector.Entries[0];
                ScreenMode ourMode = new ScreenMode(mTempOptions.XResolution, mTempOptions.YResolution);
                ourSel.Payload = ourMode;
                ourSel.Label = ourMode.ToString();
                mResSelector.Select(0);
            }

            HaltInputCallback(this, new EventArgs());
        }


        #endregion

        #region Constructor
        /// <summary>
        /// Sets a fixed 566 by 620 dialog size and centers it, then loads the options and makes a
        /// working copy; building the controls is left to ScreenLoadContent.
        /// </summary>
        public SettingsScreen()
        {
            mDialogBackdrop = new StretchyBox("window_box");
            mDimensions = new Vector2(566f, 620f);
            // The top-left corner is the screen center minus half the size; with a center of (640,
            // 400) this gives (357, 90) before snapping.
            mPosition = Utility.ScreenCenter - mDimensions / 2f;
            mPosition = Utility.Snap(mPosition);
            mControls = new List<IGUIControl>();

            // The global options are reloaded from storage each time this screen is built, so the
            // working copy starts from the saved values rather than unsaved in-memory state.
            GimbalGameManager.ClientOptions = ClientOptions.Load();
            // All edits go to this copy; the global options only change in DoneButtonCallback.
            mTempOptions = new ClientOptions(GimbalGameManager.ClientOptions);
        }
        #endregion

        #region IScreen

        #region Public Methods

        #region ResPickerCallback
        /// <summary>
        /// Hard casts mean the event must carry SelectorEventArgs and the entry's payload must be a
        /// ScreenMode. Both dimensions are copied, and the hidden text boxes are synced so that
        /// switching to Custom shows the chosen size.
        /// </summary>
        public void ResPickerCallback(object sender, EventArgs e)
        {
            SelectorEventArgs args = (SelectorEventArgs)e;
            ScreenMode chosenMode = (ScreenMode)args.Entry.Payload;
            mTempOptions.XResolution = chosenMode.Width;
            mTempOptions.YResolution = chosenMode.Height;

            tb_x.Text = mTempOptions.XResolution.ToString();
            tb_y.Text = mTempOptions.YResolution.ToString();

            HaltInputCallback(this, new EventArgs());
        }
        #endregion

        #region CustomResButtonCallback
        /// <summary>
        /// Swaps the resolution selector and the Custom button for the width and height text boxes;
        /// PopulateControlsFromData swaps them back.
        /// </summary>
        public void CustomResButtonCallback(object sender, EventArgs e)
        {
            tb_x.Hide = false;
            tb_y.Hide = false;
            mResSelector.Hide = true;
            mCustomResButton.Hide = true;

            HaltInputCallback(this, new EventArgs());
        }
        #endregion
        #region DesignerDefaultsButtonCallback
        public void DesignerDefaultsButtonCallback(object sender, EventArgs e)
        {
            // The sub-screen is handed the working copy rather than the live options.
            GimbalGameManager.ScreenManager.PushScreen(new DesignerDefaultsScreen(mTempOptions));

            HaltInputCallback(this, new EventArgs());
        }
        #endregion

        #region AdvancedButtonCallback
        public void AdvancedButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new AdvancedSettingsScreen(mTempOptions));

            HaltInputCallback(this, new EventArgs());
        }
        #endregion

        #region ResetToolTips
        /// <summary>
        /// The tool tip reset happens right away, not at Done, so Cancel does not undo it.
        /// </summary>
        public void ResetToolTipsButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ToolTipDatabase.ResetAll();
            GimbalGameManager.ScreenManager.PushScreen(new Dialog("All Tool Tips have been restored."));

            HaltInputCallback(this, new EventArgs());
        }
        #endregion

        #region Defaults
        /// <summary>
        /// Restores default values in the working copy and refreshes every control from it; nothing
        /// is saved until Done.
        /// </summary>
        public void DefaultsButtonCallback(object sender, EventArgs e)
        {
            mTempOptions.ResetToDefaults();
            PopulateControlsFromData();
        }
        #endregion

        #region HaltInput
        /// <summary>
        /// Every picker's OnDone is wired here with the picker as sender, so the newly chosen
        /// mapping is passed to ClearConflicts on the working mappings. Clearing mReadyForInput
        /// makes ScreenInput skip all controls until a frame arrives with nothing held down. This
        /// stops the key or click that ended one edit from also driving another control or Escape.
        /// </summary>
        public void HaltInputCallback(object sender, EventArgs e)
        {
            InputPicker picker = sender as InputPicker;
            if (picker != null)
            {
                mTempOptions.InputMappings.ClearConflicts(picker.InputMapping);
            }
            mReadyForInput = false;
        }
        #endregion

        #region DoneButton
        /// <summary>
        /// The order matters. Whether a restart is needed must be decided before the copy becomes
        /// the live options, because after that both sides of the comparison are the same object.
        /// The screen closes before any graphics work is done.
        /// </summary>
        public void DoneButtonCallback(object sender, EventArgs e)
        {
            bool restart = ClientOptions.NeedsRestart(GimbalGameManager.ClientOptions, mTempOptions);

            // From here on, the live options are the working copy itself.
            GimbalGameManager.ClientOptions = mTempOptions;
            ClientOptions.Save(GimbalGameManager.ClientOptions);

            GimbalGameManager.ScreenManager.RelinquishControl(this, false);

            if (restart)
            {
                // All game components are dropped, and Shaders is pointed at the now-empty
                // collection while the graphics device is reconfigured.
                GimbalGameManager.XNAGameInstance.Components.Clear();
                GimbalGameManager.Shaders = GimbalGameManager.XNAGameInstance.Components;

                GimbalGameManager.GraphicsManager.PreferredBackBufferWidth = GimbalGameManager.ClientOptions.XResolution;
                GimbalGameManager.GraphicsManager.PreferredBackBufferHeight = GimbalGameManager.ClientOptions.YResolution;
                GimbalGameManager.GraphicsManager.IsFullScreen = GimbalGameManager.ClientOptions.Fullscreen;
                GimbalGameManager.GraphicsManager.SynchronizeWithVerticalRetrace = GimbalGameManager.ClientOptions.VSync;
                // Pushes the new back buffer size, fullscreen flag and vsync setting to the device
                // in one step.
                GimbalGameManager.GraphicsManager.ApplyChanges();

                // A fresh bloom component is created with the first preset and made visible, and
                // Shaders is reassigned so it sees the rebuilt collection.
                BloomPostprocess.BloomComponent ourComponent = new BloomPostprocess.BloomComponent(GimbalGameManager.XNAGameInstance);
                GimbalGameManager.XNAGameInstance.Components.Add(ourComponent);

                ourComponent.Settings = BloomPostprocess.BloomSettings.PresetSettings[0];
                ourComponent.Visible = true;
                GimbalGameManager.Shaders = GimbalGameManager.XNAGameInstance.Components;
            }
        }
        #endregion


        #region CancelButton
        /// <summary>
        /// Discards the working copy; the live options keep the values loaded in the constructor.
        /// </summary>
        public void CancelButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }
        #endregion

        #region SelectCurrentResolution
        /// <summary>
        /// Selects the entry whose ScreenMode equals the working resolution. FindIndex returns -1
        /// when nothing matches, and any exception from Select or from the payload cast is
        /// swallowed, so a missing mode does not interrupt loading.
        /// </summary>
        private void SelectCurrentResolution()
        {
            try
            {
                ScreenMode currMode = new ScreenMode(mTempOptions.XResolution, mTempOptions.YResolution);
                mResSelector.Select(
                    mResSelector.Entries.FindIndex(
                    delegate(SelectionEntry entry) { return ((ScreenMode)entry.Payload).Equals(currMode); }));
            }
            catch
            {
                // couldn't find!!
            }
        }
        #endregion

        #region GetScreenModes
        /// <summary>
        /// Builds the resolution list. The current working size comes first. Detected modes are
        /// added if they meet the minimum size and are not already present (Contains relies on
        /// ScreenMode equality). If detection throws, a fixed list is added instead. Everything is
        /// then sorted.
        /// </summary>
        private List<ScreenMode> GetScreenModes()
        {
            List<ScreenMode> all = new List<ScreenMode>();

            // add custom chosen resolution
            all.Add(new ScreenMode(mTempOptions.XResolution, mTempOptions.YResolution));

            // add all expected resolutions
            try
            {
                List<ScreenMode> expected = RezDetector.GetResolutions();
                foreach (ScreenMode mode in expected)
                {
                    // Example: a detected 800x600 is dropped for being below 1024x768; 1280x1024
                    // is kept unless it equals the current size.
                    if (mode.Width >= MinScreenWidth && mode.Height >= MinScreenHeight && !all.Contains(mode))
                    {
                        all.Add(mode);
                    }
                }
            }
            catch (Exception)
            {
                // The fallback entries skip the Contains check, so a current size of 1280x720
                // would appear twice.
                all.Add(new ScreenMode(1024, 768));
                all.Add(new ScreenMode(1152, 864));
                all.Add(new ScreenMode(1280, 720));
                all.Add(new ScreenMode(1280, 768));
                all.Add(new ScreenMode(1280, 800));
                all.Add(new ScreenMode(1280, 960));
                all.Add(new ScreenMode(1280, 1024));
                all.Add(new ScreenMode(1360, 768));
                all.Add(new ScreenMode(1366, 768));
                all.Add(new ScreenMode(1440, 900));
                all.Add(new ScreenMode(1600, 900));
                all.Add(new ScreenMode(1600, 1024));
                all.Add(new ScreenMode(1600, 1200));
                all.Add(new ScreenMode(1680, 1050));
                all.Add(new ScreenMode(1920, 1080));
                all.Add(new ScreenMode(1920, 1200));
                all.Add(new ScreenMode(2048, 1536));
                all.Add(new ScreenMode(2560, 1440));
                all.Add(new ScreenMode(2560, 1600));
            }

            // Sorting means the current size's position depends on ScreenModeComparer; it does not
            // stay first.
            all.Sort(new ScreenModeComparer());

            return all;
        }
        #endregion

        #region ScreenLoadContent
        /// <summary>
        /// Loads assets and lays out all controls at fixed offsets. Positions are relative to the
        /// dialog's top-left corner, because ScreenDraw passes mPosition as each control's origin.
        /// Rows are spaced by VACCEL, starting from offsetY = -31.
        /// </summary>
        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mBlackTexture = Utility.LoadTexture("white");
            mHeadingTexture = Utility.LoadTexture("heading_settings");

            mDialogBackdrop.LoadContent();

            float width = mDimensions.X;
            float height = mDimensions.Y;

            float offsetX = 0f;
            float offsetY = -31f;

            const float VACCEL = 30f;

            #region fixed bottom buttons: Defaults, Done, Cancel
            // The bottom buttons sit at y = height - 5 = 615, just above the dialog's lower edge.
            Button defaultsButton = new Button(new Vector2(59f, height - 5), 
                new Vector2(70f, 10f));
            defaultsButton.OnClick += DefaultsButtonCallback;
            defaultsButton.Label = "Defaults";
            mControls.Add(defaultsButton);

            Button cancelButton = new Button(new Vector2(width - 150f, height - 5),
                new Vector2(50f, 10f));
            cancelButton.OnClick += CancelButtonCallback;
            cancelButton.Label = "Cancel";
            cancelButton.SoundName = "bink_low";
            mControls.Add(cancelButton);

            Button doneButton = new Button(new Vector2(width - 40f, height - 5),
                new Vector2(50f, 10f));
            doneButton.OnClick += DoneButtonCallback;
            doneButton.Label = "Done";
            mControls.Add(doneButton);
            #endregion

            float ACCEL_X_Offset = 0f;
            float columnWidth = 310f;

            #region video resolution selector
            ACCEL_X_Offset = 0f;

            // The label's y is -31 + 30 + 30 = 29, and the selector sits 27 below it at y = 56.
            Label resLabel = new Label(new Vector2(offsetX + ACCEL_X_Offset, offsetY + VACCEL + VACCEL), 500f, WrapMode.WindowBound);
            resLabel.Text = "Screen Resolution";
            mControls.Add(resLabel);
            const int NUM_RES = 50;
            mResSelector = new Selector(new Vector2(offsetX + ACCEL_X_Offset, offsetY + VACCEL + VACCEL + 27f), NUM_RES);
            List<ScreenMode> gotRes = GetScreenModes();
            foreach (ScreenMode mode in gotRes)
            {
                mResSelector.AddSelectionEntry(new SelectionEntry(mode.ToString(), mode));
            }
            // The current size is selected before OnChange is attached, so this initial selection
            // cannot reach ResPickerCallback through that handler.
            SelectCurrentResolution();
            mResSelector.OnChange += new BasicEventCallback(ResPickerCallback);
            mControls.Add(mResSelector);

            {
                Vector2 customResButtonSize = new Vector2(80f, 10f);
                // The Custom button sits at x = 158 and y = -31 + 90 - 5 = 54, to the right of the
                // selector.
                mCustomResButton = new Button(new Vector2(
                    offsetX + ACCEL_X_Offset + 158f, offsetY + VACCEL + VACCEL + VACCEL - 5f),
                    customResButtonSize, false, "sharpbutton");
                mCustomResButton.OnClick += CustomResButtonCallback;
                mCustomResButton.Label = "Custom";
                mCustomResButton.LabelColor = Color.White;
                mControls.Add(mCustomResButton);

                // The two text boxes share the selector's row and start hidden; only
                // CustomResButtonCallback reveals them.
                tb_x = new TextBox(new Vector2(offsetX + ACCEL_X_Offset, offsetY + VACCEL + VACCEL + 24f), 70f, 5);
                tb_x.Label = "Width";
                tb_x.OnEnter += new BasicEventCallback(ResXCallback);
                tb_x.Text = mTempOptions.XResolution.ToString();
                tb_x.Hide = true;
                mControls.Add(tb_x);

                tb_y = new TextBox(new Vector2(offsetX + ACCEL_X_Offset + 100f, offsetY + VACCEL + VACCEL + 24f), 70f, 5);
                tb_y.Label = "Height";
                tb_y.OnEnter += new BasicEventCallback(ResYCallback);
                tb_y.Text = mTempOptions.YResolution.ToString();
                tb_y.Hide = true;
                mControls.Add(tb_y);

                // The right-hand column starts at x = 310 - 3 = 307; the three checkboxes are
                // spaced 24 apart from y = 27.
                cb_fullscreen = new CheckBox(new Vector2(offsetX + ACCEL_X_Offset + columnWidth - 3f, offsetY + VACCEL + VACCEL - 2f));
                cb_fullscreen.Label = "Fullscreen";
                cb_fullscreen.OnClick += new BasicEventCallback(FullscreenCallback);
                cb_fullscreen.State = mTempOptions.Fullscreen;
                mControls.Add(cb_fullscreen);

                cb_tooltips = new CheckBox(new Vector2(offsetX + ACCEL_X_Offset + columnWidth - 3f, offsetY + VACCEL + VACCEL - 2f + 24f));
                cb_tooltips.Label = "Tool Tips";
                cb_tooltips.OnClick += new BasicEventCallback(ToolTipsCallback);
                cb_tooltips.State = mTempOptions.ToolTips;
                mControls.Add(cb_tooltips);

                cb_music = new CheckBox(new Vector2(offsetX + ACCEL_X_Offset + columnWidth - 3f, offsetY + VACCEL + VACCEL - 2f + 48f));
                cb_music.Label = "Music";
                cb_music.OnClick += new BasicEventCallback(MusicCallback);
                cb_music.State = mTempOptions.MusicOn;
                mControls.Add(cb_music);

                // The three right-column buttons are at y = -31 + 120 + 19 = 108, then -31 + 150 +
                // 26 = 145, then -31 + 180 + 33 = 182.
                Button designerDefaults = new Button(new Vector2(
                    offsetX + 2f + ACCEL_X_Offset + columnWidth, offsetY + VACCEL + VACCEL + VACCEL + VACCEL + 19f),
                    new Vector2(220f, 10f), false, "sharpbutton");
                designerDefaults.OnClick += DesignerDefaultsButtonCallback;
                designerDefaults.Label = "Designer Defaults...";
                designerDefaults.LabelColor = Color.White;
                mControls.Add(designerDefaults);

                Button resetTips = new Button(new Vector2(
                    offsetX + 2f + ACCEL_X_Offset + columnWidth, offsetY + VACCEL + VACCEL + VACCEL + VACCEL + VACCEL + 26f),
                    new Vector2(220f, 10f), false, "sharpbutton");
                resetTips.OnClick += ResetToolTipsButtonCallback;
                resetTips.Label = "Restore Tool Tips";
                resetTips.LabelColor = Color.White;
                mControls.Add(resetTips);

                Button advanced = new Button(new Vector2(
                    offsetX + 2f + ACCEL_X_Offset + columnWidth, offsetY + VACCEL + VACCEL + VACCEL + VACCEL + VACCEL + VACCEL + 33f),
                    new Vector2(220f, 10f), false, "sharpbutton");
                advanced.OnClick += AdvancedButtonCallback;
                advanced.Label = "Advanced Settings...";
                advanced.LabelColor = Color.White;
                mControls.Add(advanced);

                
            }
            #endregion

            #region HUD OPTIONS

            ACCEL_X_Offset = 0f;

            // The HUD color row sits at y = -31 + 30 * 4.8 = 113 in the left column.
            Vector2 hudColorSliderPosition = new Vector2(offsetX + 2f + ACCEL_X_Offset,
                offsetY + VACCEL * 4.8f);

            mHudColorSlider = new SliderHor(hudColorSliderPosition, 164);
            mHudColorSlider.NumSteps = 101;
            mHudColorSlider.OnScroll += new BasicEventCallback(HudColorSliderCallback);
            mControls.Add(mHudColorSlider);

            mHudColorSliderLabel = new Label(hudColorSliderPosition + 
                new Vector2(174f, 1f), 1000f, WrapMode.Unbounded);
            mHudColorSliderLabel.Text = "HUD Color";
            mControls.Add(mHudColorSliderLabel);

            // The stored color's hue is mapped to the 0..1 slider range; for example, a hue of
            // 127.5 gives a progress of 0.5.
            HSLColor hslHudColor = (HSLColor)mTempOptions.HUDColor;
            mHudColorSlider.Progress = hslHudColor.Hue / 255f;
            // Calling the callback directly colors the label. It also rebuilds HUDColor from the
            // seed color, so on opening, the stored color takes the seed's saturation and
            // lightness and keeps only its hue.
            HudColorSliderCallback(this, new ScrollBarEventArgs(mHudColorSlider.Progress));

            // The pickers use a new baseline y of 220 and rows 60 apart. The left column runs 160,
            // 220, 280 and on to 520; the right column, at x = 310, runs 220 to 520.
            offsetY = 220f;

            // Each picker's OnDone goes to HaltInputCallback with the picker as sender, which
            // triggers conflict clearing for that mapping.
            pickToggleScoreboard = new InputPicker(new Vector2(offsetX, offsetY + -2f * VACCEL));
            pickToggleScoreboard.InputMapping = mTempOptions.InputMappings.ToggleScoreboard;
            pickToggleScoreboard.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickToggleScoreboard);

            pickToggleScope = new InputPicker(new Vector2(offsetX, offsetY + 0f * VACCEL));
            pickToggleScope.InputMapping = mTempOptions.InputMappings.ToggleScope;
            pickToggleScope.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickToggleScope);

            // right side
            ACCEL_X_Offset = columnWidth;

            pickCam1 = new InputPicker(new Vector2(offsetX + ACCEL_X_Offset, offsetY + 0f * VACCEL));
            pickCam1.InputMapping = mTempOptions.InputMappings.CameraMatchPosition;
            pickCam1.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickCam1);

            pickCam2 = new InputPicker(new Vector2(offsetX + ACCEL_X_Offset, offsetY + 2f * VACCEL));
            pickCam2.InputMapping = mTempOptions.InputMappings.CameraMatchAngle;
            pickCam2.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickCam2);

            pickCam4 = new InputPicker(new Vector2(offsetX + ACCEL_X_Offset, offsetY + 4f * VACCEL));
            pickCam4.InputMapping = mTempOptions.InputMappings.CameraStationary;
            pickCam4.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickCam4);

            pickSuicide = new InputPicker(new Vector2(offsetX + ACCEL_X_Offset, offsetY + 6f * VACCEL));
            pickSuicide.InputMapping = mTempOptions.InputMappings.Suicide;
            pickSuicide.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickSuicide);

            pickChat = new InputPicker(new Vector2(offsetX, offsetY + 2f * VACCEL));
            pickChat.InputMapping = mTempOptions.InputMappings.GameChat;
            pickChat.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickChat);

            pickTeamChat = new InputPicker(new Vector2(offsetX, offsetY + 4f * VACCEL));
            pickTeamChat.InputMapping = mTempOptions.InputMappings.TeamChat;
            pickTeamChat.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickTeamChat);

            pickAdminChat = new InputPicker(new Vector2(offsetX, offsetY + 6f * VACCEL));
            pickAdminChat.InputMapping = mTempOptions.InputMappings.AdminChat;
            pickAdminChat.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickAdminChat);

            pickToggleConsole = new InputPicker(new Vector2(offsetX, offsetY + 8f * VACCEL));
            pickToggleConsole.InputMapping = mTempOptions.InputMappings.ToggleConsole;
            pickToggleConsole.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickToggleConsole);

            pickScreenshot = new InputPicker(new Vector2(offsetX, offsetY + 10f * VACCEL));
            pickScreenshot.InputMapping = mTempOptions.InputMappings.ScreenShot;
            pickScreenshot.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickScreenshot);

            pickZoomIn = new InputPicker(new Vector2(offsetX + ACCEL_X_Offset, offsetY + 8f * VACCEL));
            pickZoomIn.InputMapping = mTempOptions.InputMappings.ZoomIn;
            pickZoomIn.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickZoomIn);

            pickZoomOut = new InputPicker(new Vector2(offsetX + ACCEL_X_Offset, offsetY + 10f * VACCEL));
            pickZoomOut.InputMapping = mTempOptions.InputMappings.ZoomOut;
            pickZoomOut.OnDone += new BasicEventCallback(HaltInputCallback);
            mControls.Add(pickZoomOut);

            #endregion

            // Set last, so LoadIsComplete reports true only once every control has been created.
            mLoadIsComplete = true;
        }
        #endregion

        #region PopulateControlsFromData
        /// <summary>
        /// Refreshes the controls from the working copy. It rebuilds the resolution list, returns
        /// the resolution area from the custom text boxes to the selector, and resets the
        /// checkboxes, slider and pickers. It depends on ScreenLoadContent having created every
        /// control it touches.
        /// </summary>
        public void PopulateControlsFromData()
        {
            // The list is rebuilt because the working size may have changed and GetScreenModes
            // always includes it.
            mResSelector.Clear();
            List<ScreenMode> gotRes = GetScreenModes();
            foreach (ScreenMode mode in gotRes)
            {
                mResSelector.AddSelectionEntry(new SelectionEntry(mode.ToString(), mode));
            }
            SelectCurrentResolution();

            tb_x.Hide = true;
            tb_y.Hide = true;
            mResSelector.Hide = false;
            mCustomResButton.Hide = false;

            tb_x.Text = mTempOptions.XResolution.ToString();
            tb_y.Text = mTempOptions.YResolution.ToString();
            cb_fullscreen.State = mTempOptions.Fullscreen;
            cb_music.State = mTempOptions.MusicOn;

            HSLColor hslHudColor = (HSLColor)mTempOptions.HUDColor;
            mHudColorSlider.Progress = hslHudColor.Hue / 255f;
            // As at load time, this rewrites HUDColor from the seed color using the slider's hue.
            HudColorSliderCallback(this, new ScrollBarEventArgs(mHudColorSlider.Progress));
            

            pickToggleScope.InputMapping = mTempOptions.InputMappings.ToggleScope;
            pickCam1.InputMapping = mTempOptions.InputMappings.CameraMatchPosition;
            pickCam2.InputMapping = mTempOptions.InputMappings.CameraMatchAngle;
            pickCam4.InputMapping = mTempOptions.InputMappings.CameraStationary;
            pickChat.InputMapping = mTempOptions.InputMappings.GameChat;
            pickTeamChat.InputMapping = mTempOptions.InputMappings.TeamChat;
            pickAdminChat.InputMapping = mTempOptions.InputMappings.AdminChat;
            pickZoomIn.InputMapping = mTempOptions.InputMappings.ZoomIn;
            pickZoomOut.InputMapping = mTempOptions.InputMappings.ZoomOut;
            pickToggleScoreboard.InputMapping = mTempOptions.InputMappings.ToggleScoreboard;
            pickToggleConsole.InputMapping = mTempOptions.InputMappings.ToggleConsole;
                pickToggleConsole.OnDone += new BasicEventCallback(HaltInputCallback);
            pickSuicide.InputMapping = mTempOptions.InputMappings.Suicide;
            pickScreenshot.InputMapping = mTempOptions.InputMappings.ScreenShot;
        }
        #endregion

        #region HudColorSliderCallback
        /// <summary>
        /// Sets the HUD color to the seed color with its hue replaced by progress times 255; for
        /// example, a progress of 0.25 gives a hue of 63.75. The cast requires ScrollBarEventArgs.
        /// </summary>
        public void HudColorSliderCallback(object sender, EventArgs e)
        {
            ScrollBarEventArgs args = (ScrollBarEventArgs)e;
            float prog = args.Progress;
            HSLColor seedHSLColor = (HSLColor)HUDSeedColor;
            seedHSLColor.Hue = prog * 255f;
            mTempOptions.HUDColor = (Color)seedHSLColor;
            mHudColorSliderLabel.Color = mTempOptions.HUDColor;
        }
        #endregion
        
        #region ScreenInput
        /// <summary>
        /// While mReadyForInput is set, every control receives input in list order. When it is
        /// clear, input is ignored until a frame arrives with nothing pressed.
        /// </summary>
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput)
            {
                foreach (IGUIControl control in mControls)
                {
                    control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }

                // The flag is read again because a control's callback in the loop above may have
                // cleared it; that keeps Escape from closing the screen in the same frame an edit
                // ended.
                if (mReadyForInput && keyboardState.IsKeyDown(Keys.Escape))
                {
                    // Escape closes the screen the same way Cancel does, without saving.
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                }
            }
            else
            {
                // Waiting for a fully released keyboard and mouse means the input that caused the
                // pause is never seen twice.
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
        }
        #endregion

        #region Center
        private Vector2 Center
        {
            get
            {
                return mPosition + mDimensions / 2f;
            }
        }
        #endregion

        #region ScreenUpdate
        /// <summary>
        /// Controls are updated every frame, even while input is paused.
        /// </summary>
        public void ScreenUpdate(GameTime gameTime)
        {
            foreach (IGUIControl control in mControls)
            {
                control.Update(gameTime);
            }
        }
        #endregion

        #region ScreenDraw
        /// <summary>
        /// The backdrop is drawn first and the heading texture is offset (-20, -25) from the
        /// corner. Controls are drawn last, with mPosition as their origin.
        /// </summary>
        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);

            spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20f, -25f), Color.White);

            foreach (IGUIControl control in mControls)
            {
                control.Draw(gameTime, spriteBatch, mPosition);
            }

            spriteBatch.End();
        }
        #endregion

        #region CrashCloseEverything
        public void CrashCloseEverything()
        {
        }
        #endregion

        #region MusicTrackName
        public string MusicTrackName
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region StopSounds
        /// <summary>
        /// Has no body, so there is nothing to stop.
        /// </summary>
        public void StopSounds()
        {
        }
        #endregion

        #region ScreenWakeUpDudeYoureOn
        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
        }
        #endregion

        #endregion

        #region Properties

        #region LoadAsynchronously
        /// <summary>
        /// Loads asynchronously, with a new LightLoadingScreen for this screen built on each read
        /// of LoadingScreen.
        /// </summary>
        public bool LoadAsynchronously
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region LoadingScreen
        public IScreen LoadingScreen
        {
            get
            {
                return new LightLoadingScreen(this);
            }
        }
        #endregion

        #region LoadIsComplete
        public bool LoadIsComplete
        {
            get
            {
                return mLoadIsComplete;
            }
        }
        #endregion

        #region ShowsThrough
        public bool ShowsThrough
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region ShowsMouse
        public bool ShowsMouse
        {
            get
            {
                return true;
            }
        }
        #endregion

        #endregion
        #endregion
        #region Fields
        /// <summary>
        /// These inclusive bounds apply to typed sizes; the two minimums also filter detected modes
        /// in GetScreenModes.
        /// </summary>
        private const int MinScreenWidth = 1024;
        private const int MinScreenHeight = 768;
        private const int MaxScreenWidth = 64000;
        private const int MaxScreenHeight = 64000;

        private bool mLoadIsComplete;

        // fonts and textures
        private SpriteFont mFont;
        private StretchyBox mDialogBackdrop;
        private Texture2D mBlackTexture;
        private Texture2D mHeadingTexture;

        // client options
        private ClientOptions mTempOptions;

        // size and position
        private Vector2 mPosition;
        private Vector2 mDimensions;

        /// <summary>
        /// Only the hue of this color is ever replaced, so every HUD color picked here shares its
        /// saturation and lightness.
        /// </summary>
        private static readonly Color HUDSeedColor = new Color(255, 243, 107);

        // keep track of input delay, when true, we are safe
        private bool mReadyForInput;

        // controls
        private List<IGUIControl> mControls;

        // explicitly store some controls that we'll want to access again
        private TextBox tb_x;
        private TextBox tb_y;
        private CheckBox cb_fullscreen;
        private CheckBox cb_music;
        private CheckBox cb_tooltips;
        /// <summary>
        /// Rebuilt by PopulateControlsFromData; its first entry is overwritten whenever a typed
        /// width or height is accepted.
        /// </summary>
        private Selector mResSelector;
        private Button mCustomResButton;
        private Label mHudColorSliderLabel;
        private SliderHor mHudColorSlider;

        // input pickers
        private InputPicker pickToggleScope;
        private InputPicker pickCam1;
        private InputPicker pickCam2;
        private InputPicker pickCam4;
        private InputPicker pickChat;
        private InputPicker pickTeamChat;
        private InputPicker pickAdminChat;
        private InputPicker pickZoomIn;
        private InputPicker pickZoomOut;
        private InputPicker pickToggleScoreboard;
        private InputPicker pickToggleConsole;
        private InputPicker pickSuicide;
        private InputPicker pickScreenshot;
        #endregion
    }
}
