using System.IO;
using CuteThingsDyingViolently;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class StartupTests
    {
        readonly GameFixture game;
        public StartupTests(GameFixture game) { this.game = game; }

        [Fact]
        public void EnterAtPressStartLoadsTheSaveAndShowsTheMainMenu()
        {
            game.StartToMainMenu();

            Assert.Equal(GameState.MainMenu, CTMain.GameState);
            Assert.True(CTMainMenu.MainMenu.Active);
            Assert.Equal(60, CTMain.PlayerBestResults.Count);
            game.StepUntil(() => game.PlayerInfoOnDisk() != null);
        }
    }
}
