/*
 * Tests the multiplayer menu and versus matches through the shared fixture, mostly with simulated
 * key presses. The menu tests open the menu from the main menu, change the timer/score mode and
 * its limit, page between the official and custom level lists, and page through the how-to-play
 * box. The match tests start a level through StartMatch, which writes the menu's static settings
 * and schedules the level load. They then set ruleset counters or timers to a deciding value and
 * wait for the victory message and the return to the multiplayer menu. Most tests end with
 * ToMainMenu so the next one starts from a known screen.
 */
using System.Linq;
using CuteThingsDyingViolently;
using Microsoft.Xna.Framework.GamerServices;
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
            // The starting mode is saved so the toggle can be checked now and again after leaving
            // and reopening the menu.
            bool timer = CTMultiplayerMenu.bTimerNotScore;
            game.SelectEntry(() => CTMultiplayerMenu.menuMultiplayer, 1);
            game.Press(Keys.Right);
            Assert.Equal(!timer, CTMultiplayerMenu.bTimerNotScore);
            game.SelectEntry(() => CTMultiplayerMenu.menuMultiplayer, 2);
            // The limit entry edits the list that the mode selects: TimerSelection when
            // bTimerNotScore is true, ScoreSelection otherwise. The same expression is therefore
            // read before and after Right.
            int limit = CTMultiplayerMenu.bTimerNotScore ? CTMultiplayerMenu.TimerSelection : CTMultiplayerMenu.ScoreSelection;
            game.Press(Keys.Right);
            Assert.NotEqual(limit, CTMultiplayerMenu.bTimerNotScore ? CTMultiplayerMenu.TimerSelection : CTMultiplayerMenu.ScoreSelection);

            game.SelectEntry(() => CTMultiplayerMenu.menuMultiplayer, 4);
            game.Press(Keys.Enter);
            game.WaitForMenus();
            Assert.True(CTMultiplayerMenu.menuOfficialLevels.Active);
            // The official versus list has four levels. One PageDown switches to the custom list
            // and a second PageDown switches back.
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
            // Entry 6 must stay disabled, since starting needs two pads and the fixture supplies
            // only keyboard and mouse state.
            Assert.False(CTMultiplayerMenu.menuMultiplayer.MenuEntryList[6].Enabled);
            game.ToMainMenu();
            OpenMultiplayerMenu();
            // After a trip through the main menu the mode toggled earlier is still set, so the
            // menu keeps the choice.
            Assert.Equal(!timer, CTMultiplayerMenu.bTimerNotScore);
            game.ToMainMenu();
        }
    
        [Fact]
        public void HowToPlayClosesWithEscapeAndPagesToItsEndWithE()
        {
            OpenMultiplayerMenu();
            // A reference to the box is kept so that its Visible flag can still be checked after
            // it closes.
            CuteThingsDyingViolently.MessageBox box = CTMain.CTMultiplayerMenu.mboxInMP;
            game.SelectEntry(() => CTMultiplayerMenu.menuMultiplayer, 0);
            game.Press(Keys.Enter);
            // Comparing with CurrentMessageBox proves that Enter on entry 0 opened this particular
            // box.
            Assert.True(CTHUD.CurrentMessageBox == box && box.Visible);
            game.Press(Keys.Escape);
            Assert.False(box.Visible);
            Assert.True(CTMultiplayerMenu.menuMultiplayer.Active);

            // The reopened box starts on image 0, and each E moves TexCurrentImage on by one. With
            // three header images, for example, two presses reach pages 1 and 2 and a third press
            // closes the box.
            game.Press(Keys.Enter);
            for (int page = 1; page < box.TexInstructionsHeader.Length; page++)
            {
                game.Press(Keys.E);
                Assert.Equal(page, box.TexCurrentImage);
            }
            Assert.True(box.Visible);
            game.Press(Keys.E);
            Assert.False(box.Visible);
            // The test waits for the HUD's open flag to clear as well, so the next test does not
            // begin with a box still counted as open.
            game.StepUntil(() => !CTHUD.MessageBoxOpen);
        }

        [Fact]
        public void CustomLevelListRebuiltAfterTheCampaignListMovedStartsAtItsTop()
        {
            // The campaign list exists only outside trial mode. The finally restores trial mode so
            // later tests see the usual state.
            Guide.IsTrialMode = false;
            try
            {
                game.ToMainMenu();
                game.SelectMainMenuEntry(0);
                game.WaitForMenus();
                // Up moves the campaign list's selection away from 0. The rebuilt custom list must
                // not inherit this moved selection.
                game.Press(Keys.Up);
                Assert.NotEqual(0, CTMainMenu.SPCampaignMenu.CurrentSelection);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
            // The flag marks the custom level list as changed, so it is rebuilt the next time it
            // is shown. The check below expects the rebuilt list to start at entry 0.
            game.Run(() => CTMultiplayerMenu.customLevelsUpdated = true);
            OpenMultiplayerMenu();
            game.SelectEntry(() => CTMultiplayerMenu.menuMultiplayer, 4);
            game.Press(Keys.Enter);
            game.WaitForMenus();
            game.Press(Keys.PageDown);
            game.WaitForMenus();
            Assert.Equal(0, CTMultiplayerMenu.menuCustomLevels.CurrentSelection);
            // Enter on the top entry of the rebuilt list must leave the custom list active.
            game.Press(Keys.Enter);
            Assert.True(CTMultiplayerMenu.menuCustomLevels.Active);
            game.ToMainMenu();
        }

        [Fact]
        public void FlickedCritterCollectsAPowerupAndOneNobodyFlickedDoesNot()
        {
            StartMatch("Hating Your Friends 101", false);
            Critter critter = null;
            PowerupChild carrier = null;
            game.Run(() =>
            {
                // Both slots at index 1 are emptied; a pickup for PlayerLastFlicked = 1 lands
                // there. The later check can then only match the new pickup.
                CTIngame.PowerupSlot1[1] = CTIngame.PowerupSlot2[1] = PowerupType.None;
                // Versus levels hold no critters; one is added the way the special levels add theirs.
                critter = new Critter(new Microsoft.Xna.Framework.Rectangle(0, 0, 50, 60), 30);
                critter.Position = new Microsoft.Xna.Framework.Vector2(CTMain.TITLESAFEAREA.Center.X, CTMain.TITLESAFEAREA.Center.Y);
                CTIngame.LevelCurrent.ListAllObjects.Add(critter);
                // Trigger on the level's first Powerup spawns a pickup. The last entry of
                // ActivePowerups is the new one, and it is moved onto the critter so that the two
                // overlap on the next frame.
                Powerup launcher = CTIngame.LevelCurrent.ListAllObjects.OfType<Powerup>().First();
                launcher.Trigger();
                carrier = launcher.ActivePowerups.Last();
                carrier.Position = critter.Position;
            });
            game.Frames(1);
            // While no player is recorded as having flicked the critter, the overlap alone does
            // not collect the pickup.
            Assert.False(carrier.ScheduleRemoval);

            // The carrier is put back on the critter because it may have moved during the frame
            // just stepped.
            game.Run(() => { critter.PlayerLastFlicked = 1; carrier.Position = critter.Position; });
            game.Frames(1);
            Assert.True(carrier.ScheduleRemoval);
            Assert.Equal(carrier.PowerupType, CTIngame.PowerupSlot1[1]);
            // Only the pickup is removed: its type goes into the flicker's first slot and the
            // critter stays in the level.
            Assert.False(critter.ScheduleRemoval);
            game.ToMainMenu();
        }

        /// <summary>Starts an official level the way Start! does (CTMultiplayerMenu.cs:672-705).</summary>
        Ruleset StartMatch(string level, bool timer)
        {
            // The settings go straight into the menu's statics. With selection 0 the asserts below
            // expect a 25-point limit and a 2-minute timer. Setting bTransitioning lets the game's
            // own transition carry the scheduled load into Ingame.
            OpenMultiplayerMenu();
            game.Run(() =>
            {
                CTMultiplayerMenu.bTimerNotScore = timer;
                CTMultiplayerMenu.ScoreSelection = 0;
                CTMultiplayerMenu.TimerSelection = 0;
                CTMultiplayerMenu.selectedSource = 0;
                StorageHandler.ScheduleLoadLevel(level, LoadLevelType.Campaign, true);
                CTMain.bTransitioning = true;
            });
            game.StepUntil(() => CTMain.GameState == GameState.Ingame && !CTMain.bTransitioning);
            Assert.Equal(RulesetType.Multiplayer, CTIngame.LevelCurrent.RulesetType);
            return CTIngame.LevelCurrent.Ruleset;
        }

        void WaitForVictoryAndMenu(Ruleset rules, string winner)
        {
            // The victory text begins with the winner's menu name. Afterwards the game returns to
            // the multiplayer menu by itself, which the last wait confirms.
            game.StepUntil(() => rules.mp_msgVictory.Visible);
            Assert.StartsWith(winner, rules.mp_msgVictory.Text);
            game.StepUntil(() => CTMain.GameState == GameState.MultiplayerMenu && CTMultiplayerMenu.menuMultiplayer.Active && !CTMain.bTransitioning);
        }

        [Fact]
        public void ScoreLimitDecidesTheMatch()
        {
            Ruleset rules = StartMatch("Hating Your Friends 101", false);
            Assert.Equal(25, rules.mp_ScoreToGet);
            // Thirty frames with no saves must not end the match.
            game.Frames(30);
            Assert.False(rules.mp_msgVictory.Visible);
            // Player 1's 25 saves reach the 25-point limit and player 2's 10 do not, so player 1
            // wins.
            game.Run(() => { rules.Tracker_P1Saves = 25; rules.Tracker_P2Saves = 10; });
            WaitForVictoryAndMenu(rules, CTMultiplayerMenu.msgPlayer1Name.Text);
        }

        [Fact]
        public void TimerDecidesTheMatch()
        {
            Ruleset rules = StartMatch("Think Inside The Box", true);
            Assert.Equal(2, rules.mp_RemainingMinutes);
            // The timer is set to 0:02 with player 2 ahead by 3 to 1. Thirty frames must not end
            // the match yet, and when the timer runs out the higher count wins, so player 2 wins.
            game.Run(() => { rules.mp_RemainingMinutes = 0; rules.mp_RemainingSeconds = 2; rules.Tracker_P1Saves = 1; rules.Tracker_P2Saves = 3; });
            game.Frames(30);
            Assert.False(rules.mp_msgVictory.Visible);
            WaitForVictoryAndMenu(rules, CTMultiplayerMenu.msgPlayer2Name.Text);
        }
    }
}
