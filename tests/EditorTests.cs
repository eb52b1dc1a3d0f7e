/*
 * Uses the level editor through mouse and key input to build a level, save it, reload it and
 * delete it, checking the save folder and the editor's level list at each step. A second test
 * calls GetNewLevelName with a keyboard result that completes at once with its default text, to
 * check which characters are replaced in a level name.
 */
using System.IO;
using CuteThingsDyingViolently;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class EditorTests
    {
        readonly GameFixture game;
        public EditorTests(GameFixture game) { this.game = game; }

        string CustomFile(string name) => Path.Combine(game.SaveFolder, "CTDV", "CustomSP", name + ".sav");

        /// <summary>Right click opens the palette, a left click picks a cell, another places it.</summary>
        void Place(int cell, int x, int y)
        {
            Point centre = CTMain.TITLESAFEAREA.Center;
            // The palette is 7 columns of 128 pixels, starting 448 left of and 256 above the safe
            // area's centre, and 64 is added to reach a cell's middle: cell 19 is column 5, row 2,
            // at centre.X + 256, centre.Y + 64.
            int cellX = centre.X - 448 + 128 * (cell % 7) + 64, cellY = centre.Y - 256 + 128 * (cell / 7) + 64;
            game.Mouse(cellX, cellY, right: true);
            game.Mouse(cellX, cellY);
            game.Mouse(cellX, cellY, left: true);
            game.Mouse(x, y);
            game.Mouse(x, y, left: true);
            game.Mouse(x, y);
            game.Mouse(x, y, right: true);
            game.Mouse(x, y);
        }

        void OpenEditorList(int startupEntry)
        {
            // Escape is pressed up to three times, until the editor's startup menu is active.
            for (int i = 0; i < 3 && !CTLevelEditor.menuStartupOptions.Active; i++)
            {
                game.Press(Keys.Escape);
                game.WaitForMenus();
            }
            // As this test uses them, startup entry 0 starts a new level, 1 loads and 2 deletes.
            for (int i = 0; i < startupEntry; i++) game.Press(Keys.Down);
            game.Press(Keys.Enter);
            game.WaitForMenus();
            game.Press(Keys.Enter);
            game.WaitForMenus();
        }

        [Fact]
        public void LevelIsBuiltSavedListedLoadedAndDeleted()
        {
            game.ToMainMenu();
            game.SelectMainMenuEntry(4);
            game.StepUntil(() => CTMain.GameState == GameState.LevelEditor && !CTMain.MenuTransitioning);

            OpenEditorList(0);
            game.StepUntil(() => CTLevelEditor.LevelEditorStatus == LevelEditorStatus.Editing);
            game.CloseMessageBoxes();
            string name = CTLevelEditor.LevelCurrent.Name;
            Place(5, 400, 304);
            Place(2, 400, 400);
            Place(19, 800, 320);
            // Each object is recorded by its type and position, so the reloaded level can be
            // compared object by object.
            var placed = CTLevelEditor.LevelCurrent.ListAllObjects.ConvertAll(o => o.GetType().Name + o.Position);
            Assert.Equal(3, placed.Count);

            game.Press(Keys.Escape);
            game.Press(Keys.Escape);
            // Two Escapes leave editing and save. The wait also needs the save to have finished,
            // after which the name is in SPList and the main menu is flagged to rebuild its custom
            // list.
            game.StepUntil(() => File.Exists(CustomFile(name)) && !StorageHandler.SaveInProcess);
            Assert.Contains(name, CTLevelEditor.LLContainer.SPList);
            Assert.True(CTMainMenu.customLevelsUpdated);

            OpenEditorList(1);
            int index = CTLevelEditor.LLContainer.SPList.IndexOf(name);
            // The row to pick is the name's position in SPList.
            for (int i = 0; i < index; i++) game.Press(Keys.Down);
            game.Press(Keys.Enter);
            game.StepUntil(() => CTLevelEditor.LevelEditorStatus == LevelEditorStatus.Editing);
            Assert.Equal(name, CTLevelEditor.LevelCurrent.Name);
            var loaded = CTLevelEditor.LevelCurrent.ListAllObjects.ConvertAll(o => o.GetType().Name + o.Position);
            Assert.Equal(placed.Count, loaded.Count);
            foreach (string o in placed) Assert.Contains(o, loaded);

            game.Press(Keys.Escape);
            game.Press(Keys.Escape);
            OpenEditorList(2);
            for (int i = 0; i < index; i++) game.Press(Keys.Down);
            game.Press(Keys.Enter);
            // Deleting asks for confirmation first, and the file goes from disk after the name
            // leaves the list.
            Assert.True(CTHUD.MessageBoxOpen);
            game.Press(Keys.Enter);
            Assert.DoesNotContain(name, CTLevelEditor.LLContainer.SPList);
            game.StepUntil(() => !File.Exists(CustomFile(name)));
        }

        [Fact]
        public void IllegalCharactersInANewLevelNameAreReplaced()
        {
            game.StartToMainMenu();
            // The keyboard call completes at once, so GetNewLevelName receives "Mine: a/b"
            // straight away.
            game.Run(() => CTMain.CTLevelEditor.GetNewLevelName(
                Guide.BeginShowKeyboardInput(PlayerIndex.One, "New Level", "Enter New Level name", "Mine: a/b", null, null)));
            Assert.Equal("Mine_ a_b", CTMain.CTLevelEditor.retval);
        }
    }
}
