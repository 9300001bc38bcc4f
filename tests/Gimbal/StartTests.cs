/*
 * Starts the game in a fresh folder and checks the order of the first screens. Also checks that
 * Activation rejects a sample key and tells legal key characters from illegal ones.
 */
using Bririnia.Gimbal;
using Xunit;

namespace Bririnia.Tests.Gimbal
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void StartPutsActivationOverTheIntroOverTheTitleScreen()
        {
            GameRun.NewFolder();
            GameRun.Start(game =>
            {
                ScreenManager screens = GimbalGameManager.ScreenManager;
                // Activation sits on top, then the intro, then the title; relinquishing the top
                // screen uncovers the next one.
                Assert.IsType<ActivationScreen>(screens.TopScreen);
                screens.RelinquishControl(screens.TopScreen);
                Assert.IsType<CgarviLinScreen>(screens.TopScreen);
                screens.RelinquishControl(screens.TopScreen);
                Assert.IsType<GimbalTitleScreen>(screens.TopScreen);
            });
            // The path is relative, so the options file is expected in the current directory once
            // the game has run.
            Assert.True(System.IO.File.Exists("ClientOptions.xml"));
        }

        [Fact]
        public void ActivationRefusesKeys()
        {
            Activation.Activate("ABCD1234EFGH5678");
            Assert.False(Activation.IsActivated);
            Assert.False(Activation.KeyMatchesSerial("ABCD1234EFGH5678", 12345));
            Assert.True(Activation.IsLegalKeyCharacter('Q'));
            Assert.False(Activation.IsLegalKeyCharacter('-'));
        }
    }
}
