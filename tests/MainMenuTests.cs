/*
 * Drives the main menu by keyboard through the shared game fixture. It opens each of its six
 * entries in turn, checks that the expected menu or game state is active, and presses Escape to go
 * back. Every check waits first for menu transitions to finish, because the fixture steps whole
 * frames on the game's own thread. The main menu's msgBack label is read by reflection: it must
 * show over the trial list and stay hidden on the multiplayer, editor and options screens.
 */
using System.Reflection;
using CuteThingsDyingViolently;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class MainMenuTests
    {
        readonly GameFixture game;
        public MainMenuTests(GameFixture game) { this.game = game; }

        /// <summary>The main menu's own "Previous Menu" label, meant for its level lists only.</summary>
        static bool MainMenuBackLabelShows() => ((Message)typeof(CTMainMenu).GetField("msgBack", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(CTMain.CTMainMenu)).Visible;

        /// <summary>
        /// Waits until the main menu is active and idle, so the next SelectMainMenuEntry reads the
        /// selection of a settled menu.
        /// </summary>
        void BackToMainMenu()
        {
            game.Press(Keys.Escape);
            game.StepUntil(GameFixture.AtMainMenu);
        }

        [Fact]
        public void EachEntryLeadsToItsScreenAndEscapeComesBack()
        {
            game.ToMainMenu();

            game.SelectMainMenuEntry(0);
            game.WaitForMenus();
            // Entry 0 opens the trial list, not the campaign list, because Guide.IsTrialMode is
            // true here. The tests that turn it off set it back to true in finally.
            Assert.True(CTMainMenu.SPTrialMenu.Active);
            Assert.Equal(10, CTMainMenu.SPTrialMenu.MenuEntryList.Count);
            Assert.True(MainMenuBackLabelShows());
            BackToMainMenu();

            game.SelectMainMenuEntry(1);
            game.WaitForMenus();
            Assert.True(CTMainMenu.menuSpecialLevels.Active);
            BackToMainMenu();

            game.SelectMainMenuEntry(2);
            game.WaitForMenus();
            Assert.True(CTMainMenu.menuCustomLevels.Active);
            BackToMainMenu();

            game.SelectMainMenuEntry(3);
            game.StepUntil(() => CTMain.GameState == GameState.MultiplayerMenu && !CTMain.MenuTransitioning);
            Assert.True(CTMultiplayerMenu.menuMultiplayer.Active);
            Assert.False(MainMenuBackLabelShows());
            BackToMainMenu();

            game.SelectMainMenuEntry(4);
            game.StepUntil(() => CTMain.GameState == GameState.LevelEditor && !CTMain.MenuTransitioning);
            Assert.True(CTLevelEditor.menuStartupOptions.Active);
            Assert.False(MainMenuBackLabelShows());
            // The editor may show a message box on entry. It is closed with E so that the Escape
            // that follows reaches the editor screen.
            game.CloseMessageBoxes();
            BackToMainMenu();

            game.SelectMainMenuEntry(5);
            game.StepUntil(() => CTMain.GameState == GameState.Options && !CTMain.MenuTransitioning);
            Assert.True(CTOptions.menuOptions.Active);
            Assert.False(MainMenuBackLabelShows());
            BackToMainMenu();
            // Checked once more after leaving options, so the label does not stay on the main
            // menu.
            Assert.False(MainMenuBackLabelShows());
        }
    }
}
