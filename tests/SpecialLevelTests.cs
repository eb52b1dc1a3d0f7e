using System.Linq;
using CuteThingsDyingViolently;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class SpecialLevelTests
    {
        readonly GameFixture game;
        public SpecialLevelTests(GameFixture game) { this.game = game; }

        [Fact]
        public void SavingFiveInSplitSecondUnlocksItsSpecialLevel()
        {
            Guide.IsTrialMode = false;
            try
            {
                game.ToMainMenu();
                int index = CTMainMenu.SPCampaignShadowList.IndexOf("Split Second");
                game.Run(() =>
                {
                    CTMain.PlayerInfo.SpecialUnlocked[3] = false;
                    for (int i = 0; i < index; i++) CTMain.PlayerBestResults[i] = System.Math.Max(1, CTMain.PlayerBestResults[i]);
                });
                game.SelectMainMenuEntry(0);
                game.WaitForMenus();
                game.StepUntil(() => !CTMainMenu.SPCampaignMenu.MenuEntryList.Any(e => e.UpdateBounceAmount > 0));
                game.SelectEntry(() => CTMainMenu.SPCampaignMenu, index);
                game.Press(Keys.Enter);
                game.StepUntil(() => CTMain.GameState == GameState.Ingame && !CTMain.bTransitioning);

                game.StepUntil(() => CTMain.PlayerInfo.SpecialUnlocked[3], 3000);
                Assert.Equal(5, CTIngame.LevelCurrent.Ruleset.Tracker_CrittersSaved);
                game.StepUntil(() => game.PlayerInfoOnDisk()?.SpecialUnlocked[3] == true);
                game.StepUntil(() => CTMain.GameState == GameState.MainMenu && CTMainMenu.SPCampaignMenu.Active && !CTMain.bTransitioning, 3000);

                game.ToMainMenu();
                game.SelectMainMenuEntry(1);
                game.WaitForMenus();
                Assert.True(CTMainMenu.menuSpecialLevels.MenuEntryList[3].Enabled);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }
    }
}
