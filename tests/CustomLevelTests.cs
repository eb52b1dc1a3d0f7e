/*
 * Copies campaign level 1-1 into the custom save folder under the name "Mine", adds it to the
 * editor's list and flags the menu for a rebuild. It then plays the level from the custom list and
 * checks that the retry after every critter dies ends back on that list.
 */
using System.IO;
using CuteThingsDyingViolently;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class CustomLevelTests
    {
        readonly GameFixture game;
        public CustomLevelTests(GameFixture game) { this.game = game; }

        [Fact]
        public void CustomLevelPlaysFromTheMenuAndRetriesFromTheSaveFolder()
        {
            game.ToMainMenu();
            // A level the player saved: any single player level file in the custom folder.
            string folder = Path.Combine(game.SaveFolder, "CTDV", "CustomSP");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Mine.sav"), File.ReadAllText(Path.Combine("Content", "Levels", "SP", "Level 1-1.sav"))
                .Replace("<Name>Level 1-1</Name>", "<Name>Mine</Name>"));
            game.Run(() =>
            {
                CTLevelEditor.LLContainer.SPList.Add("Mine");
                // Makes the next CTMainMenu.Update rebuild the custom list with the new name.
                CTMainMenu.customLevelsUpdated = true;
            });

            game.SelectMainMenuEntry(2);
            game.WaitForMenus();
            game.SelectEntry(() => CTMainMenu.menuCustomLevels, CTLevelEditor.LLContainer.SPList.IndexOf("Mine"));
            game.EnterLevel();
            // 2 marks the custom list as the level's source, which sends the player back to it.
            Assert.Equal(2, CTMainMenu.menuLastActive);

            game.KillAllCrittersAndRetry();

            game.StepUntil(() => CTMain.GameState == GameState.MainMenu && CTMainMenu.menuCustomLevels.Active && !CTMain.bTransitioning, 3000);
        }
    }
}
