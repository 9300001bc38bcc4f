/*
 * Integration tests that start the real game, walk the title screen's menus and check what ends up
 * on the screen stack, in memory and in the saved options and tool-tip files. Run, or
 * ShipYard.Play in one test, drives each check: it builds a GimbalGameManager, and a WinForms
 * timer feeds one step per tick while the game loop runs. Input, Type, Top, Picker, FindButton and
 * TempOptions reach the current top screen through the shared static ScreenManager. Saved rereads
 * the options file, so assertions see what was written to disk rather than the in-memory
 * GimbalGameManager.ClientOptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Timer = System.Windows.Forms.Timer;
using Bririnia.Gimbal;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Bririnia.Tests.Gimbal
{
    /// <summary>
    /// Every test here uses the static GimbalGameManager state and the same options files, so the
    /// xUnit collection keeps them from running in parallel with each other.
    /// </summary>
    [Collection("Game")]
    public class TitleJobsTests
    {
        /// <summary>
        /// Default pad and mouse states with nothing pressed, so Input sends keyboard-only frames.
        /// </summary>
        static readonly BririniaPadState NoPad = new BririniaPadState();
        static readonly MouseState NoMouse = new MouseState();

        /// <summary>
        /// Read on every use, so it follows whichever game instance is current.
        /// </summary>
        static ScreenManager Screens { get { return GimbalGameManager.ScreenManager; } }

        /// <summary>
        /// Starts the game as GimbalGameManager is started, takes ActivationScreen (and the intro) off
        /// the stack as ActivationScreen.OkayButtonCallback does, then runs one step per timer tick
        /// from inside the game loop; a tick is skipped while a screen is still loading.
        /// </summary>
        static void Run(params Action<GimbalTitleScreen>[] steps)
        {
            // Options are reloaded before the game is built, so a second Run in one test starts
            // from what the first one saved.
            GimbalGameManager.ClientOptions = ClientOptions.Load();
            GimbalGameManager.ServerOptions = ServerOptions.Load();
            Exception failure = null;
            GimbalTitleScreen title = null;
            // next is the index of the next step to run. waits counts skipped ticks over the whole
            // run and is never reset: ++waits < 50 skips at most 49 ticks, about ten seconds at
            // 200 ms. After that, steps run even while a loading screen is up.
            int next = 0, waits = 0;
            using (GimbalGameManager game = new GimbalGameManager())
            {
                // A WinForms timer fires on the thread that runs game.Run, so each step sees the
                // screen stack between frames.
                Timer timer = new Timer { Interval = 200 };
                timer.Tick += delegate
                {
                    try
                    {
                        // The title screen is found on the first tick only. Each screen above it
                        // is relinquished until it is on top, and later steps get this same
                        // instance.
                        if (title == null)
                        {
                            while (!(Screens.TopScreen is GimbalTitleScreen))
                                Screens.RelinquishControl(Screens.TopScreen);
                            title = (GimbalTitleScreen)Screens.TopScreen;
                        }
                        if (Screens.TopScreen is LightLoadingScreen && ++waits < 50)
                            return;
                        // next is advanced before the step runs, so a step that throws still
                        // counts. The failure check below stops the run either way.
                        steps[next++](title);
                    }
                    catch (Exception e) { failure = e; }
                    // An exception is kept rather than left to escape the tick handler, so the
                    // game is shut down normally first and the failure is rethrown from Run as the
                    // inner exception.
                    if (failure != null || next == steps.Length)
                    {
                        timer.Stop();
                        game.Exit();
                    }
                };
                timer.Start();
                // Blocks until game.Exit is called from a tick. If no tick ever exits, the test
                // does not return.
                game.Run();
                timer.Dispose();
            }
            if (failure != null)
                throw new Exception("Check inside the running game failed", failure);
        }

        /// <summary>One frame of input to the top screen, as ScreenManager hands it on.</summary>
        static void Input(params Keys[] keys)
        {
            // Utility.TempGameTime stands in for the frame time. With no keys given, this is a
            // frame with nothing held.
            Screens.TopScreen.ScreenInput(Utility.TempGameTime, new KeyboardState(keys), NoPad, NoMouse);
        }

        /// <summary>
        /// Each key is followed by an empty frame, so every key is a separate press and release
        /// rather than one held key.
        /// </summary>
        static void Type(params Keys[] keys)
        {
            foreach (Keys k in keys)
            {
                Input(k);
                Input();
            }
        }

        /// <summary>
        /// Assert.IsType requires the exact type, not a subclass, and returns the screen already
        /// cast to T.
        /// </summary>
        static T Top<T>() where T : class, IScreen
        {
            return Assert.IsType<T>(Screens.TopScreen);
        }

        /// <summary>
        /// Matches with == against the given mapping. Callers must therefore pass the mapping
        /// object the screen's pickers were built from, which is why the tests take it from
        /// TempOptions rather than from Saved.
        /// </summary>
        static InputPicker Picker(IScreen screen, InputMapping mapping)
        {
            foreach (IGUIControl c in (List<IGUIControl>)ShipYard.Field(screen, "mControls"))
                if (c is InputPicker && ((InputPicker)c).InputMapping == mapping)
                    return (InputPicker)c;
            throw new Exception("no picker for " + mapping.Name);
        }

        /// <summary>
        /// The settings screen edits this copy of the options. Only its Done button writes it out,
        /// as the settings tests show.
        /// </summary>
        static ClientOptions TempOptions(IScreen settings)
        {
            return (ClientOptions)ShipYard.Field(settings, "mTempOptions");
        }

        /// <summary>
        /// A fresh load from disk on every call, so two calls may differ if the game saved in
        /// between.
        /// </summary>
        static ClientOptions Saved()
        {
            return ClientOptions.Load();
        }

        /// <summary>
        /// Load, change and save, so every other saved option is kept.
        /// </summary>
        static void SaveMoney(int money)
        {
            ClientOptions options = ClientOptions.Load();
            options.Money = money;
            ClientOptions.Save(options);
        }

        [Fact]
        public void PilotNameTypedIntoPilotScreenIsSavedByEnter()
        {
            GameRun.NewFolder();
            Run(title => title.PilotCallback(title, EventArgs.Empty),
                title =>
                {
                    // Two empty frames come first, so End arrives as a fresh press after the
                    // screen opens.
                    Top<PilotScreen>();
                    Input(); Input();
                    Type(Keys.End);
                    // Forty backspaces after End clear the loaded name, as long as it is no longer
                    // than forty characters.
                    for (int i = 0; i < 40; i++) Type(Keys.Back);
                    // The keys are typed without Shift, and the test expects them saved as "ace
                    // 7".
                    Type(Keys.A, Keys.C, Keys.E, Keys.Space, Keys.D7);
                    Input(Keys.Enter);
                    // Enter both saves the name and closes the pilot screen, returning to the same
                    // title instance.
                    Assert.Same(title, Screens.TopScreen);
                });
            Assert.Equal("ace 7", Saved().PlayerName);
        }

        [Fact]
        public void PilotScreenWildNameAndGenderAreKeptOnlyByDone()
        {
            GameRun.NewFolder();
            string savedName = Saved().PlayerName;
            string wildName = null;
            Run(title => title.PilotCallback(title, EventArgs.Empty),
                title =>
                {
                    PilotScreen pilot = Top<PilotScreen>();
                    // Randomize and then Cancel must leave the in-memory name untouched. The pilot
                    // screen is then reopened for the next tick.
                    pilot.RandomizeButtonCallback(null, EventArgs.Empty);
                    pilot.CancelButtonCallback(null, EventArgs.Empty);
                    Assert.Equal(savedName, GimbalGameManager.ClientOptions.PlayerName);
                    title.PilotCallback(title, EventArgs.Empty);
                },
                title =>
                {
                    PilotScreen pilot = Top<PilotScreen>();
                    pilot.RandomizeButtonCallback(null, EventArgs.Empty);
                    pilot.GenderSelectorCallback(null, new SelectorEventArgs(new SelectionEntry("Trans", Gender.Trans)));
                    // The random name is read straight from the text box, before Done, to compare
                    // with what is saved afterwards.
                    wildName = ((TextBox)ShipYard.Field(pilot, "tb_name")).Text;
                    // Done is driven over three ticks with the MouseOn flag false, true and then
                    // false. Only after the last of them is the title expected back on top.
                    ShipYard.MouseOn(FindButton(pilot, "Done"), false);
                },
                title => ShipYard.MouseOn(FindButton(Screens.TopScreen, "Done"), true),
                title => ShipYard.MouseOn(FindButton(Screens.TopScreen, "Done"), false),
                title => Assert.Same(title, Screens.TopScreen));
            Assert.False(string.IsNullOrEmpty(wildName));
            Assert.Equal(wildName, GimbalGameManager.ClientOptions.PlayerName);
            Assert.Equal(wildName, Saved().PlayerName);
            Assert.Equal(Gender.Trans, Saved().PlayerGender);
        }

        /// <summary>The screen's Button of that label, or SimpleImageButton of that texture.</summary>
        static IGUIControl FindButton(IScreen screen, string name)
        {
            // For a Button the label is compared. Any other control matches only if it is a
            // SimpleImageButton whose texture, read from mImage, has that Name.
            foreach (IGUIControl c in (List<IGUIControl>)ShipYard.Field(screen, "mControls"))
                if (c is Button ? ((Button)c).Label == name : c is SimpleImageButton && ((Microsoft.Xna.Framework.Graphics.Texture2D)ShipYard.Field(c, "mImage")).Name == name)
                    return c;
            throw new Exception("no button " + name);
        }

        [Fact]
        public void OneClickOnATitleMenuButtonPushesOnlyItsScreen()
        {
            GameRun.NewFolder();
            GimbalTitleScreen title = null;
            List<Func<GimbalGameManager, bool>> steps = new List<Func<GimbalGameManager, bool>>();
            // Unlike Run, ShipYard.Play steps return a bool. This first step only succeeds once
            // the title screen is on top, and it stores it for the later steps.
            steps.Add(game => (title = Screens.TopScreen as GimbalTitleScreen) != null);
            foreach (KeyValuePair<string, Type> button in new Dictionary<string, Type> {
                { "online_combat", typeof(OnlineCombatScreen) }, { "host_game", typeof(HostGameScreen) }, { "settings", typeof(SettingsScreen) } })
            {
                // Since C# 5 each foreach iteration has its own button variable, so every lambda
                // added here keeps its own button name and expected type.
                steps.Add(game => ShipYard.MouseOn(FindButton(title, button.Key), false));
                // The && short-circuits, so the top screen is only compared after MouseOn returns
                // true.
                steps.Add(game => ShipYard.MouseOn(FindButton(title, button.Key), true) && Screens.TopScreen != title);
                steps.Add(game =>
                {
                    ShipYard.MouseOn(FindButton(title, button.Key), false);
                    // Returns false while the pushed screen is still loading. Once it is up,
                    // exactly one relinquish must bring the title back, which is what "only its
                    // screen" means here.
                    if (Screens.TopScreen is LightLoadingScreen)
                        return false;
                    Assert.IsType(button.Value, Screens.TopScreen);
                    Screens.RelinquishControl(Screens.TopScreen);
                    Assert.Same(title, Screens.TopScreen);
                    return true;
                });
            }
            ShipYard.Play(steps.ToArray());
        }

        [Fact]
        public void RedeemBeginsAnewFrom6000Up()
        {
            GameRun.NewFolder();
            // 6001 and then exactly 6000 are both expected to redeem. Each redeem leaves 1800
            // money, and the two redeems give BonusCount 2.
            SaveMoney(6001);
            Run(title => title.PilotCallback(title, EventArgs.Empty),
                title =>
                {
                    Top<PilotScreen>().AcceptRedeemCallback(null, EventArgs.Empty);
                    Assert.Equal(1800, Saved().Money);
                    // The pilot screen is closed before the money is changed on disk, so the
                    // reopened screen reads 6000.
                    Screens.RelinquishControl(Screens.TopScreen);
                    SaveMoney(6000);
                    title.PilotCallback(title, EventArgs.Empty);
                },
                title => Top<PilotScreen>().AcceptRedeemCallback(null, EventArgs.Empty));
            Assert.Equal(1800, Saved().Money);
            Assert.Equal(2, Saved().BonusCount);
        }

        [Fact]
        public void EmptyPilotNameIsSavedEmpty()
        {
            GameRun.NewFolder();
            Run(title => title.PilotCallback(title, EventArgs.Empty),
                title =>
                {
                    PilotScreen pilot = Top<PilotScreen>();
                    // An empty first argument is given as the new name, and Done must save it as
                    // "" instead of keeping the old one.
                    pilot.PlayerNameCallback(null, new TextBoxEventArgs("", "old"));
                    pilot.DoneButtonCallback(null, EventArgs.Empty);
                });
            Assert.Equal("", Saved().PlayerName);
        }

        [Fact]
        public void SettingsDoneSavesAndReappliesGraphicsAndTheNextStartReadsThem()
        {
            GameRun.NewFolder();
            Run(title => title.SettingsCallback(title, EventArgs.Empty),
                title =>
                {
                    SettingsScreen settings = Top<SettingsScreen>();
                    // The label is empty because only the ScreenMode value is used here.
                    settings.ResPickerCallback(null, new SelectorEventArgs(new SelectionEntry("", new ScreenMode(1152, 864))));
                    settings.FullscreenCallback(null, new CheckBoxEventArgs(false));
                    settings.ToolTipsCallback(null, new CheckBoxEventArgs(false));
                    settings.MusicCallback(null, new CheckBoxEventArgs(false));
                    settings.HudColorSliderCallback(null, new ScrollBarEventArgs(0.5f));
                    settings.DoneButtonCallback(null, EventArgs.Empty);
                    Assert.Same(title, Screens.TopScreen);
                    // The window must already have the new size when Done returns, without a
                    // restart.
                    Rectangle window = GimbalGameManager.XNAGameInstance.Window.ClientBounds;
                    Assert.Equal(1152, window.Width);
                    Assert.Equal(864, window.Height);
                });
            // A second game start reads the saved file. These checks prove the options are loaded
            // at startup, not just held in memory. A slider value of 0.5 is expected to give a hue
            // between 120 and 135.
            Run(title =>
            {
                ClientOptions options = GimbalGameManager.ClientOptions;
                Assert.Equal(1152, options.XResolution);
                Assert.Equal(864, options.YResolution);
                Assert.False(options.ToolTips);
                Assert.False(options.MusicOn);
                Assert.InRange(((HSLColor)options.HUDColor).Hue, 120f, 135f);
            });
        }

        [Fact]
        public void SettingsCancelDropsChangesAndDefaultsPutThemBack()
        {
            GameRun.NewFolder();
            // The saved options start at 1600 x 900 with music off, so the defaults checked at the
            // end differ on every field.
            ClientOptions changed = Saved();
            changed.XResolution = 1600;
            changed.YResolution = 900;
            changed.MusicOn = false;
            ClientOptions.Save(changed);
            Run(title => title.SettingsCallback(title, EventArgs.Empty),
                title =>
                {
                    SettingsScreen settings = Top<SettingsScreen>();
                    // Music is turned on and then cancelled, and the file must still say off.
                    settings.MusicCallback(null, new CheckBoxEventArgs(true));
                    settings.CancelButtonCallback(null, EventArgs.Empty);
                    Assert.False(Saved().MusicOn);
                    title.SettingsCallback(title, EventArgs.Empty);
                },
                title =>
                {
                    SettingsScreen settings = Top<SettingsScreen>();
                    // Defaults followed by Done must save 1280 x 800 with music on.
                    settings.DefaultsButtonCallback(null, EventArgs.Empty);
                    settings.DoneButtonCallback(null, EventArgs.Empty);
                });
            Assert.Equal(1280, Saved().XResolution);
            Assert.Equal(800, Saved().YResolution);
            Assert.True(Saved().MusicOn);
        }

        [Fact]
        public void CustomResolutionTextIsCheckedBeforeItIsTaken()
        {
            GameRun.NewFolder();
            Run(title => title.SettingsCallback(title, EventArgs.Empty),
                title =>
                {
                    SettingsScreen settings = Top<SettingsScreen>();
                    settings.CustomResButtonCallback(null, EventArgs.Empty);
                    // A standalone text box is passed as the sender, so the test can see whether
                    // the callback puts back the old text.
                    TextBox box = new TextBox(Vector2.Zero, 70f, 5);
                    box.Text = "abc";
                    // Text that is not a number is refused: the box gets "1280" back and a Dialog
                    // is pushed, which the test closes.
                    settings.ResXCallback(box, new TextBoxEventArgs("abc", "1280"));
                    Assert.Equal("1280", box.Text);
                    Screens.RelinquishControl(Top<Dialog>());
                    // 1023 and a height of 64001 are refused with a Dialog, while 1300 is taken
                    // silently. After the last dialog is closed the settings screen is on top
                    // again.
                    settings.ResXCallback(box, new TextBoxEventArgs("1023", "1280"));
                    Screens.RelinquishControl(Top<Dialog>());
                    settings.ResXCallback(box, new TextBoxEventArgs("1300", "1280"));
                    settings.ResYCallback(box, new TextBoxEventArgs("64001", "800"));
                    Screens.RelinquishControl(Top<Dialog>());
                    Assert.Same(settings, Screens.TopScreen);
                    settings.DoneButtonCallback(null, EventArgs.Empty);
                });
            // Only the width that was accepted is saved, so the height keeps its earlier 800.
            Assert.Equal(1300, Saved().XResolution);
            Assert.Equal(800, Saved().YResolution);
        }

        [Fact]
        public void RestoreToolTipsBringsBackDismissedTips()
        {
            GameRun.NewFolder();
            Run(title =>
            {
                GimbalGameManager.ToolTipDatabase.ClearToolTip(GameControlsToolTipID.ToggleConsole);
                // Loading from disk right after ClearToolTip shows the dismissal has already been
                // written to the file.
                Assert.False(ToolTipDatabase.Load().IsActive(GameControlsToolTipID.ToggleConsole));
                // The saved file is one gzip stream, which ends with the length it holds.
                byte[] saved = File.ReadAllBytes(ToolTipDatabase.DefaultFilePath);
                // BitConverter reads the trailing four bytes in the machine's byte order, which
                // matches the gzip trailer on little-endian hosts.
                Assert.Equal(Utility.Decompress(saved).Length, BitConverter.ToInt32(saved, saved.Length - 4));
                title.SettingsCallback(title, EventArgs.Empty);
            },
            title =>
            {
                // Reset pushes a Dialog and reactivates the tip in memory. After the game exits,
                // the load below shows the change was saved too.
                Top<SettingsScreen>().ResetToolTipsButtonCallback(null, EventArgs.Empty);
                Top<Dialog>();
                Assert.True(GimbalGameManager.ToolTipDatabase.IsActive(GameControlsToolTipID.ToggleConsole));
            });
            Assert.True(ToolTipDatabase.Load().IsActive(GameControlsToolTipID.ToggleConsole));
        }

        [Fact]
        public void AdvancedSettingsAreSavedWithSettingsDoneAndSkipIntroHoldsOnTheNextStart()
        {
            GameRun.NewFolder();
            SettingsScreen settings = null;
            Run(title => title.SettingsCallback(title, EventArgs.Empty),
                title =>
                {
                    settings = Top<SettingsScreen>();
                    settings.AdvancedButtonCallback(null, EventArgs.Empty);
                },
                title =>
                {
                    AdvancedSettingsScreen advanced = Top<AdvancedSettingsScreen>();
                    advanced.SkipIntroCallback(null, new CheckBoxEventArgs(true));
                    advanced.LoggingCallback(null, new CheckBoxEventArgs(true));
                    TextBox box = new TextBox(Vector2.Zero, 70f, 5);
                    // A rate of "0" is refused: the box is set back to "1.0" and a Dialog is
                    // pushed. "2.5" is then taken.
                    advanced.NetRateCallback(box, new TextBoxEventArgs("0", "1.0"));
                    Assert.Equal("1.0", box.Text);
                    Screens.RelinquishControl(Top<Dialog>());
                    advanced.NetRateCallback(box, new TextBoxEventArgs("2.5", "1.0"));
                    // Advanced Done returns to settings without saving, as the SkipIntro check on
                    // disk shows. Only settings Done writes the file.
                    advanced.DoneButtonCallback(null, EventArgs.Empty);
                    Assert.Same(settings, Screens.TopScreen);
                    Assert.False(Saved().SkipIntro);
                    settings.DoneButtonCallback(null, EventArgs.Empty);
                });
            Assert.True(Saved().SkipIntro);
            Assert.True(Saved().Logging);
            Assert.Equal(2.5f, Saved().NetUpdateRate);
            GimbalGameManager.ClientOptions = ClientOptions.Load();
            GimbalGameManager.ServerOptions = ServerOptions.Load();
            // A third start: intro begins true, so the check fails if no tick runs. The one tick
            // removes a single screen and expects the title under it, which means no intro screen
            // was pushed.
            using (GimbalGameManager game = new GimbalGameManager())
            {
                Timer timer = new Timer { Interval = 200 };
                bool intro = true;
                timer.Tick += delegate
                {
                    // The timer is stopped first, so this handler runs only once.
                    timer.Stop();
                    Screens.RelinquishControl(Screens.TopScreen);
                    intro = !(Screens.TopScreen is GimbalTitleScreen);
                    game.Exit();
                };
                timer.Start();
                game.Run();
                timer.Dispose();
                Assert.False(intro);
            }
        }

        [Fact]
        public void DesignerDefaultRebindingIsSavedWithSettingsDone()
        {
            GameRun.NewFolder();
            SettingsScreen settings = null;
            Run(title => title.SettingsCallback(title, EventArgs.Empty),
                title =>
                {
                    settings = Top<SettingsScreen>();
                    settings.DesignerDefaultsButtonCallback(null, EventArgs.Empty);
                },
                title =>
                {
                    DesignerDefaultsScreen designer = Top<DesignerDefaultsScreen>();
                    // The mapping comes from the settings screen's temporary options, which the
                    // designer screen's pickers also use. That is why its Done leaves the save to
                    // settings Done.
                    InputPicker picker = Picker(designer, TempOptions(settings).InputMappings.DesignerDefaultWeaponA);
                    picker.DoneCallback(null, new GettyEventArgs(new Binding(Keys.K)));
                    designer.DoneButtonCallback(null, EventArgs.Empty);
                    Assert.Same(settings, Screens.TopScreen);
                    settings.DoneButtonCallback(null, EventArgs.Empty);
                });
            Assert.Equal(new Binding(Keys.K), Saved().InputMappings.DesignerDefaultWeaponA.Bindings[0]);
        }

        [Fact]
        public void KeyRebindingIsSavedClearsItsConflictAndIsUsedOnTheNextStart()
        {
            GameRun.NewFolder();
            Run(title => title.SettingsCallback(title, EventArgs.Empty),
                title =>
                {
                    SettingsScreen settings = Top<SettingsScreen>();
                    // F5 is bound to the console through the settings picker.
                    Picker(settings, TempOptions(settings).InputMappings.ToggleConsole).DoneCallback(null, new GettyEventArgs(new Binding(Keys.F5)));
                    settings.DoneButtonCallback(null, EventArgs.Empty);
                });
            GimbalGameInputMappings saved = Saved().InputMappings;
            Assert.Equal(new List<Binding> { new Binding(Keys.F5) }, saved.ToggleConsole.Bindings);
            // The conflict check: after the rebind, CameraMatchPosition holds no binding at all.
            Assert.Empty(saved.CameraMatchPosition.Bindings);
            Run(title =>
            {
                // With the saved bindings loaded, tilde must no longer open the console but F5
                // must. The console is checked on the next tick.
                Input();
                Input(Keys.OemTilde);
                Assert.Same(title, Screens.TopScreen);
                Input(Keys.F5);
            },
            title => Top<ConsoleScreen>());
        }

        [Fact]
        public void GettyBindsAKeyBeforeAPadButtonBeforeAMouseButtonAndEscapeCancels()
        {
            GameRun.NewFolder();
            Run(title =>
            {
                InputMapping mapping = new InputMapping(new Binding(Keys.Y), "Chat");
                InputPicker picker = new InputPicker(Vector2.Zero);
                picker.InputMapping = mapping;
                int done = 0;
                picker.OnDone += delegate { done++; };
                // Each open builds a new Getty wired to the same picker. Its first empty frame
                // must return false, so nothing is bound before a press.
                Func<Getty> open = delegate
                {
                    Getty g = new Getty(Vector2.Zero, 200, WrapMode.WindowBound);
                    g.OnDone += picker.DoneCallback;
                    g.OnCancel += picker.CancelCallback;
                    Assert.False(g.DoInput(Utility.TempGameTime, new KeyboardState(), NoPad, NoMouse));
                    return g;
                };
                open().DoInput(Utility.TempGameTime, new KeyboardState(Keys.Escape), NoPad, NoMouse);
                Assert.Equal(new List<Binding> { new Binding(Keys.Y) }, mapping.Bindings);
                // The MouseState arguments are x, y, wheel, left, middle, right, X1 and X2, so
                // only the right button is pressed.
                MouseState right = new MouseState(0, 0, 0, ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released);
                // Key and mouse together bind the key. Pad and mouse bind the pad button. The
                // mouse alone binds RightClick.
                open().DoInput(Utility.TempGameTime, new KeyboardState(Keys.G), NoPad, right);
                Assert.Equal(new List<Binding> { new Binding(Keys.G) }, mapping.Bindings);
                BririniaPadState padA = new BririniaPadState(new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.A), new GamePadDPad()));
                open().DoInput(Utility.TempGameTime, new KeyboardState(), padA, right);
                Assert.Equal(new List<Binding> { new Binding(Buttons.A) }, mapping.Bindings);
                open().DoInput(Utility.TempGameTime, new KeyboardState(), NoPad, right);
                Assert.Equal(new List<Binding> { new Binding(MouseButtons.RightClick) }, mapping.Bindings);
                // Three bindings plus the Escape cancel give 4, so the picker raises OnDone on a
                // cancel as well.
                Assert.Equal(4, done);
            });
        }

        [Fact]
        public void CreditsOpenAndAnyPressClosesThem()
        {
            GameRun.NewFolder();
            Run(title => title.CreditsCallback(title, EventArgs.Empty),
                title =>
                {
                    Top<CreditsScreen>();
                    // The empty frame first makes Space a fresh press that closes the credits.
                    Input();
                    Input(Keys.Space);
                    Assert.Same(title, Screens.TopScreen);
                });
        }

        [Fact]
        public void ConsoleKeyOpensTheConsoleWhichScrollsTheLogAndCloses()
        {
            GameRun.NewFolder();
            ConsoleScreen console = null;
            Run(title =>
            {
                // Two hundred lines give the log enough length for Home to move the window.
                for (int i = 0; i < 200; i++) GimbalGameManager.Console.Push("line " + i);
                Input();
                Input(Keys.OemTilde);
            },
            title =>
            {
                console = Top<ConsoleScreen>();
                // The window starts at 0 when the console opens, and after Home the test expects
                // it above 100.
                Assert.Equal(0, (int)ShipYard.Field(console, "mWindowStart"));
                Input();
                Input(Keys.Home);
            },
            title => { },
            title =>
            {
                Assert.True((int)ShipYard.Field(console, "mWindowStart") > 100);
                Input();
                Input(Keys.Escape);
                Assert.Same(title, Screens.TopScreen);
            });
        }

        [Fact]
        public void BrokenOptionsFileGivesDefaultsAndIsWrittenAnew()
        {
            GameRun.NewFolder();
            // A truncated XML file must fall back to defaults rather than throw.
            File.WriteAllText(ClientOptions.FileName, "<ClientOptions><Money>12");
            ClientOptions options = ClientOptions.Load();
            Assert.Equal(GameLogicHandler.StartingMoneys, options.Money);
            Assert.Equal(1280, options.XResolution);
            Assert.Equal(new List<Binding> { new Binding(Keys.OemTilde) }, options.InputMappings.ToggleConsole.Bindings);
            // A second Load must give the same PlayerName as the first, which the test takes as
            // proof that the defaults were written back to the file.
            Assert.Equal(options.PlayerName, ClientOptions.Load().PlayerName);
        }

        [Fact]
        public void ScreenModesSortByWidthThenHeight()
        {
            List<ScreenMode> modes = new List<ScreenMode> { new ScreenMode(1280, 1024), new ScreenMode(1024, 768), new ScreenMode(1280, 800), new ScreenMode(1152, 864) };
            // Ties on width fall to height, so 1280 x 800 comes before 1280 x 1024.
            modes.Sort(new ScreenModeComparer());
            Assert.Equal(new[] { "1024 x 768", "1152 x 864", "1280 x 800", "1280 x 1024" }, modes.ConvertAll(m => m.ToString()).ToArray());
        }
    }
}
