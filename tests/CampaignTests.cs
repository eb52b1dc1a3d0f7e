/*
 * Drives a running game through GameFixture to play campaign levels from the menu and return to
 * the level list. Tests wait on frames with StepUntil rather than on time. OpenUpTo marks earlier
 * levels as beaten so a later entry unlocks. The tests expect a 60-entry results list and rely on
 * Guide.IsTrialMode being true, which the last test switches off and restores in finally.
 */
using System.Linq;
using CuteThingsDyingViolently;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests in one xUnit collection share the fixture and run one after another, which these tests
    /// need because the game state is static.
    /// </summary>
    [Collection("game")]
    public class CampaignTests
    {
        readonly GameFixture game;
        public CampaignTests(GameFixture game) { this.game = game; }

        void StartLevel(int entry) => game.StartCampaignLevel(entry);

        /// <summary>
        /// Back means the main menu state, the list CampaignList returns being active and no circle
        /// transition; 3000 frames unless given.
        /// </summary>
        void WaitUntilBackInList(int maxFrames = 3000) => game.StepUntil(() => CTMain.GameState == GameState.MainMenu && GameFixture.CampaignList().Active && !CTMain.bTransitioning, maxFrames);

        /// <summary>Levels before the entry count as beaten, so the entry is open.</summary>
        void OpenUpTo(int entry) => game.Run(() =>
        {
            Assert.Equal(60, CTMain.PlayerBestResults.Count);
            for (int i = 0; i < entry; i++)
                CTMain.PlayerBestResults[i] = System.Math.Max(1, CTMain.PlayerBestResults[i]);
        });

        [Fact]
        public void WonTrialLevelKeepsItsBestResultAndOpensTheNext()
        {
            StartLevel(0);
            Assert.Equal(CTMainMenu.SPCampaignShadowList[0], CTIngame.LevelCurrent.Name);
            WaitUntilBackInList();

            // A won level records every saveable critter, and the following lines wait for that
            // result to reach disk and for trial row 1 to open.
            Assert.Equal(CTMain.PlayerBestPossible[0], CTMain.PlayerBestResults[0]);
            game.StepUntil(() => game.PlayerInfoOnDisk()?.PlayerBestResults[0] == CTMain.PlayerBestPossible[0]);
            game.StepUntil(() => CTMainMenu.SPTrialMenu.MenuEntryList[1].Enabled);
        }

        [Fact]
        public void MouseFlickLaunchesTheCritterUnderTheCursorAndPauseQuits()
        {
            StartLevel(0);
            game.Press(Keys.W);
            Assert.True(CTIngame.AtDOL);
            // Waits until a critter's bounding box covers the player's aim point, then drags from
            // there.
            Point cursor = CTIngame.posTargetPlayer[0].ToPoint();
            Critter critter = null;
            game.StepUntil(() => (critter = CTIngame.LevelCurrent.ListAllObjects.OfType<Critter>()
                .FirstOrDefault(c => c.BoundingRectangle.Contains(cursor))) != null);

            // Pull away from the cursor like a slingshot, then let go.
            for (int i = 1; i <= 4; i++) game.Mouse(cursor.X - 12 * i, cursor.Y + 12 * i, left: true);
            game.Mouse(cursor.X - 48, cursor.Y + 48);
            Assert.Same(critter, Critter.CritterLastFlicked);
            Assert.True(critter.Velocity.Y < 0 && critter.Velocity.X > 0);
            game.Press(Keys.W);

            // Tab opens the pause box and Escape quits to the list.
            game.Press(Keys.Tab);
            Assert.True(CTHUD.MessageBoxOpen);
            game.Press(Keys.Escape);
            WaitUntilBackInList();
        }

        [Fact]
        public void LevelWhereEveryCritterDiedOffersRetry()
        {
            StartLevel(0);
            game.KillAllCrittersAndRetry();
            WaitUntilBackInList();
        }

        [Fact]
        public void TrialStopsFiveSecondsIntoTheBossLevelAndOffersToBuy()
        {
            game.ToMainMenu();
            // Beating levels 0 to 8 opens row 9, which the default trial map sends to campaign
            // level 9.
            OpenUpTo(9);
            StartLevel(9);
            Assert.Equal(CTMainMenu.SPCampaignShadowList[9], CTIngame.LevelCurrent.Name);
            game.StepUntil(() => CTHUD.MessageBoxOpen && CTHUD.CurrentMessageBox == CTIngame.mboxTrialEnd);
            Assert.True(CTIngame.LevelCurrent.InternalTimer > 5f);

            // Buying through the stand-in marketplace buys nothing, so the box comes back.
            game.Press(Keys.X);
            // Guide.IsTrialMode has no public setter path to false here, so the trial end box must
            // come back.
            Assert.True(Guide.IsTrialMode);
            game.StepUntil(() => CTHUD.MessageBoxOpen && CTHUD.CurrentMessageBox == CTIngame.mboxTrialEnd);
            game.Press(Keys.Escape);
            WaitUntilBackInList();
        }

        [Fact]
        public void FinalLevelOfTheFullGameRollsTheCreditsThenReturnsToTheList()
        {
            Guide.IsTrialMode = false;
            try
            {
                game.ToMainMenu();
                // All 59 earlier levels count as beaten, so the last campaign level opens; the
                // credits may take up to 12000 frames before the list returns.
                OpenUpTo(59);
                StartLevel(59);
                Assert.Equal("The F$@! Stops Here", CTIngame.LevelCurrent.Name);
                game.StepUntil(() => CTMain.GameState == GameState.Credits, 3000);
                WaitUntilBackInList(12000);
            }
            finally
            {
                // Restored so later tests in the collection still run as a trial.
                Guide.IsTrialMode = true;
            }
        }
    }
}
