/*
 * Changes the music volume and profanity on the options screen by keyboard, then leaves the
 * screen. The test waits until the save file on disk shows the new volume and checks that
 * StorageHandler.LoadPlayerInfo reads both values back.
 */
using CuteThingsDyingViolently;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class OptionsTests
    {
        readonly GameFixture game;
        public OptionsTests(GameFixture game) { this.game = game; }

        [Fact]
        public void ChangedOptionsAreSavedOnLeavingAndLoadedAgain()
        {
            game.ToMainMenu();
            game.SelectMainMenuEntry(5);
            game.StepUntil(() => CTMain.GameState == GameState.Options && !CTMain.MenuTransitioning);
            int music = CTMain.PlayerInfo.VolumeMusic, profanity = CTMain.PlayerInfo.Profanity;

            game.Press(Keys.Down);
            game.Press(Keys.Right);
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Left);
            // Right adds one to music modulo 11, and Left takes one from profanity modulo 3. For
            // example, profanity 0 becomes (0 + 2) % 3 = 2, and music 10 becomes 0.
            int expectedMusic = (music + 1) % 11, expectedProfanity = (profanity + 2) % 3;
            Assert.Equal(expectedMusic, CTMain.PlayerInfo.VolumeMusic);
            Assert.Equal(expectedProfanity, CTMain.PlayerInfo.Profanity);

            game.Press(Keys.Escape);
            game.StepUntil(() => CTMain.GameState == GameState.MainMenu && !CTMain.MenuTransitioning);
            // The save can be missing or half written for some frames after leaving, so the file
            // is polled until the new volume appears.
            game.StepUntil(() => game.PlayerInfoOnDisk()?.VolumeMusic == expectedMusic);

            PlayerStoredInfo loaded = null;
            game.Run(() => loaded = StorageHandler.LoadPlayerInfo());
            Assert.Equal(expectedMusic, loaded.VolumeMusic);
            Assert.Equal(expectedProfanity, loaded.Profanity);
        }
    }
}
