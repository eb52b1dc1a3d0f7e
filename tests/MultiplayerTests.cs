using CuteThingsDyingViolently;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class MultiplayerTests
    {
        readonly GameFixture game;
        public MultiplayerTests(GameFixture game) { this.game = game; }

        void OpenMultiplayerMenu()
        {
            game.ToMainMenu();
            game.SelectMainMenuEntry(3);
            game.StepUntil(() => CTMain.GameState == GameState.MultiplayerMenu && !CTMain.MenuTransitioning);
        }

        [Fact]
        public void MenuSettingsAndLevelListsWorkByKeyboardAndStartNeedsTwoPads()
        {
            OpenMultiplayerMenu();
            bool timer = CTMultiplayerMenu.bTimerNotScore;
            game.SelectEntry(() => CTMultiplayerMenu.menuMultiplayer, 1);
            game.Press(Keys.Right);
            Assert.Equal(!timer, CTMultiplayerMenu.bTimerNotScore);
            game.SelectEntry(() => CTMultiplayerMenu.menuMultiplayer, 2);
            int limit = CTMultiplayerMenu.bTimerNotScore ? CTMultiplayerMenu.TimerSelection : CTMultiplayerMenu.ScoreSelection;
            game.Press(Keys.Right);
            Assert.NotEqual(limit, CTMultiplayerMenu.bTimerNotScore ? CTMultiplayerMenu.TimerSelection : CTMultiplayerMenu.ScoreSelection);

            game.SelectEntry(() => CTMultiplayerMenu.menuMultiplayer, 4);
            game.Press(Keys.Enter);
            game.WaitForMenus();
            Assert.True(CTMultiplayerMenu.menuOfficialLevels.Active);
            Assert.Equal(4, CTMultiplayerMenu.menuOfficialLevels.MenuEntryList.Count);
            game.Press(Keys.PageDown);
            game.WaitForMenus();
            Assert.True(CTMultiplayerMenu.menuCustomLevels.Active);
            game.Press(Keys.PageDown);
            game.WaitForMenus();
            Assert.True(CTMultiplayerMenu.menuOfficialLevels.Active);
            game.Press(Keys.Escape);
            game.WaitForMenus();

            Assert.True(CTMultiplayerMenu.menuMultiplayer.Active);
            Assert.False(CTMultiplayerMenu.menuMultiplayer.MenuEntryList[6].Enabled);
            game.ToMainMenu();
            OpenMultiplayerMenu();
            Assert.Equal(!timer, CTMultiplayerMenu.bTimerNotScore);
            game.ToMainMenu();
        }
    }
}
