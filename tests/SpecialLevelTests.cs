/*
 * Tests the special levels. Finishing Split Second with five critters saved must unlock special
 * level 3 and store the unlock on disk. The saws level must keep its best time unless a new time
 * beats it. The first test leaves trial mode to reach the campaign list and restores it in
 * finally. The second test calls CheckSpecialLevelScores directly with chosen timer values.
 */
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
                // The level's index in the shadow list is also its campaign menu entry. Every
                // earlier level gets a best result of at least 1, and results already higher stay
                // as they are.
                int index = CTMainMenu.SPCampaignShadowList.IndexOf("Split Second");
                game.Run(() =>
                {
                    // The flag is cleared first so that the unlock seen below comes from this run.
                    CTMain.PlayerInfo.SpecialUnlocked[3] = false;
                    for (int i = 0; i < index; i++) CTMain.PlayerBestResults[i] = System.Math.Max(1, CTMain.PlayerBestResults[i]);
                });
                game.StartCampaignLevel(index);

                // The level plays itself for up to 3000 frames, and the unlock flag shows that it
                // has been completed.
                game.StepUntil(() => CTMain.PlayerInfo.SpecialUnlocked[3], 3000);
                Assert.Equal(5, CTIngame.LevelCurrent.Ruleset.Tracker_CrittersSaved);
                // The in-memory unlock must also reach the save file, so the test polls the file
                // until it shows the flag.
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
    
        [Fact]
        public void RecordIsReplacedOnlyWhenBeaten()
        {
            game.ToMainMenu();
            game.Run(() => CTMain.PlayerInfo.SpecialUnlocked[1] = true);
            game.SelectMainMenuEntry(1);
            game.WaitForMenus();
            game.SelectEntry(() => CTMainMenu.menuSpecialLevels, 1);
            game.EnterLevel();
            Assert.Equal("specialSaws", CTIngame.LevelCurrent.Name);
            Assert.Equal(1, CTMainMenu.menuLastActive);

            // specialSaws keeps the shortest time: 10.7 s does not beat 10.5 s, 10.3 s does.
            game.Run(() =>
            {
                Ruleset rules = CTIngame.LevelCurrent.Ruleset;
                CTMain.PlayerInfo.Special_SawsSeconds = 10;
                // The stored tenths field holds the ruleset's tenths times 100. A run of 7 tenths
                // gives 700, which is above the stored 500, so the record stays. A run of 3 gives
                // 300, which is below, so it replaces the record.
                CTMain.PlayerInfo.Special_SawsTenths = 500;
                rules.Special_TimerSeconds = 10;
                rules.Special_TimerTenths = 7;
                rules.Special_Timer = 0.7f;
                CTMain.CTIngame.CheckSpecialLevelScores();
                Assert.Equal(500, CTMain.PlayerInfo.Special_SawsTenths);
                rules.Special_TimerTenths = 3;
                rules.Special_Timer = 0.3f;
                CTMain.CTIngame.CheckSpecialLevelScores();
                Assert.Equal(300, CTMain.PlayerInfo.Special_SawsTenths);
            });

            // Tab pauses the level and Escape leaves it. The game then returns to the special
            // levels list rather than the main menu.
            game.Press(Keys.Tab);
            game.Press(Keys.Escape);
            game.StepUntil(() => CTMain.GameState == GameState.MainMenu && CTMainMenu.menuSpecialLevels.Active && !CTMain.bTransitioning, 3000);
        }
    }
}
