using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using CuteThingsDyingViolently;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One real game for all tests, created and stepped on one thread of its own (its GL context
    /// belongs to that thread). Keyboard input is handed in through CTMain.KeyState.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        public CTMain Game;
        public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public GameFixture()
        {
            StorageDevice.RootDirectory = SaveFolder;
            thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            thread.Start();
            Run(() =>
            {
                Game = new CTMain();
                // One step is one fixed update: MonoGame clamps the time it catches up on to
                // MaxElapsedTime, and an inactive window would first sleep InactiveSleepTime.
                Game.MaxElapsedTime = Game.TargetElapsedTime;
                Game.InactiveSleepTime = TimeSpan.Zero;
                // The game's own switch that stops it polling the real keyboard and mouse.
                typeof(CTMain).GetField("DisableKBM", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Game, true);
            });
        }

        /// <summary>Runs an action on the game's thread and waits for it.</summary>
        public void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try { action(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            });
            done.Wait();
            error?.Throw();
        }

        // MonoGame runs the GL work queued by other threads (the game's bulk load) from its own
        // run loop, which RunOneFrame leaves out.
        static readonly MethodInfo runQueuedWork = typeof(Microsoft.Xna.Framework.Game).Assembly
            .GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);

        void Step()
        {
            Game.RunOneFrame();
            runQueuedWork.Invoke(null, null);
        }

        public void Frames(int count) => Run(() => { for (int i = 0; i < count; i++) Step(); });

        /// <summary>Steps frames until the condition holds; fails after maxFrames.</summary>
        public void StepUntil(Func<bool> condition, int maxFrames = 1200)
        {
            bool met = false;
            Run(() =>
            {
                for (int i = 0; i < maxFrames && !(met = condition()); i++) Step();
            });
            Assert.True(met, "condition not reached in " + maxFrames + " frames; " + CTMain.GameState + ", " + CTMain.LoadState
                + ", transitioning " + CTMain.bTransitioning + "/" + CTMain.MenuTransitioning + ", campaign list " + CTMainMenu.SPCampaignMenu.Active + ", box: " + (CTHUD.MessageBoxOpen ? CTHUD.CurrentMessageBox?.Message?.Text : "none"));
        }

        /// <summary>Holds the keys down for a few frames, then lets go for a few.</summary>
        public void Press(params Keys[] keys)
        {
            Run(() => CTMain.KeyState = new KeyboardState(keys));
            Frames(3);
            Run(() => CTMain.KeyState = new KeyboardState());
            Frames(3);
        }

        /// <summary>Puts the mouse at a point, with buttons held or not, for two frames.</summary>
        public void Mouse(int x, int y, bool left = false, bool right = false)
        {
            Run(() => CTMain.MouseState = new MouseState(x, y, 0, left ? ButtonState.Pressed : ButtonState.Released,
                ButtonState.Released, right ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released));
            Frames(2);
        }

        /// <summary>From "Press START" to the main menu, once.</summary>
        public void StartToMainMenu()
        {
            if (CTMain.GameState != GameState.Setup) return;
            Frames(5);
            Press(Keys.Enter);
            StepUntil(() => CTMain.GameState == GameState.MainMenu && !CTMain.MenuTransitioning);
        }

        public static bool AtMainMenu() => CTMain.GameState == GameState.MainMenu && CTMainMenu.MainMenu.Active && !CTMain.MenuTransitioning;

        /// <summary>
        /// Starts the game if needed and backs out to the main menu as a player would, from any
        /// screen, level or match: Tab pauses a level, E closes okay boxes, Escape the others and screens.
        /// </summary>
        public void ToMainMenu()
        {
            Run(() => { CTMain.KeyState = new KeyboardState(); CTMain.MouseState = new MouseState(); });
            StartToMainMenu();
            for (int i = 0; i < 20 && (!AtMainMenu() || CTHUD.MessageBoxOpen); i++)
            {
                WaitForMenus();
                var box = CTHUD.CurrentMessageBox;
                bool inLevel = CTMain.GameState == GameState.Ingame || CTMain.GameState == GameState.Preview;
                if (CTHUD.MessageBoxOpen)
                    Press((box.Prompt == MessageBoxPrompt.Okay || box.Prompt == MessageBoxPrompt.OkayAndDelete) && box != CTLevelEditor.mboxLevelEditorInfo ? Keys.E : Keys.Escape);
                else if (inLevel && !CTIngame.msgEverythingDied.Visible && !CTIngame.msgSpecialComplete.Visible)
                    Press(Keys.Tab);
                else
                    Press(Keys.Escape);
            }
            StepUntil(AtMainMenu);
        }

        /// <summary>Moves a menu's selection to an entry with Up and Down.</summary>
        public void SelectEntry(Func<MenuSystem> menu, int entry)
        {
            for (int i = 0; i < 80 && menu().CurrentSelection != entry; i++)
                Press(menu().CurrentSelection < entry ? Keys.Down : Keys.Up);
            Assert.Equal(entry, menu().CurrentSelection);
        }

        /// <summary>The campaign list the player sees: the trial list while in trial mode.</summary>
        public static MenuSystem CampaignList() => Guide.IsTrialMode ? CTMainMenu.SPTrialMenu : CTMainMenu.SPCampaignMenu;

        /// <summary>Opens the campaign (or trial) list from the main menu and starts one of its levels.</summary>
        public void StartCampaignLevel(int entry)
        {
            ToMainMenu();
            SelectMainMenuEntry(0);
            WaitForMenus();
            StepUntil(() => !CampaignList().MenuEntryList.Exists(e => e.UpdateBounceAmount > 0));
            SelectEntry(CampaignList, entry);
            EnterLevel();
        }

        /// <summary>Enter on a level list entry, then wait until the level has opened.</summary>
        public void EnterLevel()
        {
            Press(Keys.Enter);
            StepUntil(() => CTMain.GameState == GameState.Ingame && !CTMain.bTransitioning);
        }

        /// <summary>Every critter of the running level dies; E at the failure prompt restarts it.</summary>
        public void KillAllCrittersAndRetry()
        {
            Run(() =>
            {
                foreach (LevelObject o in CTIngame.LevelCurrent.ListAllObjects.ToArray())
                    if (o is Critter critter) critter.Kill(DeathType.Burned, null);
            });
            StepUntil(() => CTIngame.msgEverythingDied.Visible);
            Press(Keys.E);
            StepUntil(() => CTIngame.LevelCurrent != null && !CTIngame.msgEverythingDied.Visible &&
                CTIngame.LevelCurrent.ListAllObjects.Exists(o => o is Critter c && !c.Dead));
        }

        /// <summary>Closes message boxes with E, as a player does.</summary>
        public void CloseMessageBoxes()
        {
            for (int i = 0; i < 5 && CTHUD.MessageBoxOpen; i++) Press(Keys.E);
            Assert.False(CTHUD.MessageBoxOpen);
        }

        /// <summary>Moves down the main menu to an entry and presses Enter.</summary>
        public void SelectMainMenuEntry(int entry)
        {
            CloseMessageBoxes();
            SelectEntry(() => CTMainMenu.MainMenu, entry);
            Press(Keys.Enter);
        }

        /// <summary>The save as it stands on disk, or null while it is missing or being written.</summary>
        public PlayerStoredInfo PlayerInfoOnDisk()
        {
            try
            {
                using var stream = File.OpenRead(Path.Combine(SaveFolder, "CTDV", "playerinfo.sav"));
                return (PlayerStoredInfo)new System.Xml.Serialization.XmlSerializer(typeof(PlayerStoredInfo)).Deserialize(stream);
            }
            catch (Exception) { return null; }
        }

        public void WaitForMenus() => StepUntil(() => !CTMain.MenuTransitioning && !CTMain.bTransitioning);

        public void Dispose()
        {
            try { Run(() => Game.Dispose()); } catch { }
            work.CompleteAdding();
            thread.Join(5000);
            try { Directory.Delete(SaveFolder, true); } catch { }
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
