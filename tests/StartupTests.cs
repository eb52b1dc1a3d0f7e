/*
 * Tests startup and the player save. Enter at the start screen must reach the main menu with 60
 * best results and a save file on disk. A save cut short must be reported as corrupted and read as
 * a new save with no results.
 */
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
            // The save file appears some frames after the menu does, so the file is polled.
            game.StepUntil(() => game.PlayerInfoOnDisk() != null);
        }

        [Fact]
        public void DamagedSaveIsReportedAndReadAsANewOne()
        {
            game.ToMainMenu();
            string path = Path.Combine(game.SaveFolder, "CTDV", "playerinfo.sav");
            game.StepUntil(() => game.PlayerInfoOnDisk() != null);
            byte[] save = File.ReadAllBytes(path);
            // Writes an XML document cut off mid-element, which cannot be deserialized. The
            // original bytes are kept and written back in finally so later tests have a readable
            // save.
            File.WriteAllText(path, "<PlayerStoredInfo><PlayerBestResults>");
            try
            {
                PlayerStoredInfo info = null;
                game.Run(() => info = StorageHandler.LoadPlayerInfo());
                Assert.Empty(info.PlayerBestResults);
                Assert.Contains("corrupted", CTHUD.CurrentMessageBox.Message.Text);
            }
            finally
            {
                File.WriteAllBytes(path, save);
            }
            // Loading leaves the corruption notice open, so it is closed here before the next
            // test.
            game.CloseMessageBoxes();
        }
    }
}
