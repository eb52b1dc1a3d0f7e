/*
 * Runs the main menu and its four level lists: campaign, trial, special and custom. Update builds
 * the campaign and trial lists once, on the first frame, and rebuilds the custom list when
 * flagged. It copies the special unlock flags each frame, updates whichever MenuSystem has Active
 * set, and turns a back or select press into a menu transition or a scheduled level load. The
 * menus and flags are static fields shared with CTMain, CTLevelEditor and the HUD. Draw renders
 * each active menu under its title texture, and adds best results beside the campaign and trial
 * rows and scores beside the special rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// The main menu and its level lists: the campaign (the trial list in trial mode), the special
    /// levels and the single player custom levels. Starting a level sets menuLastActive, schedules
    /// the load and starts the circle transition that CTMain.Draw finishes.
    /// </summary>
    public class CTMainMenu : DrawableGameComponent
    {
        /// <summary>
        /// Static, so other components can reach these lists, and CTMain.StartMenuTransition
        /// receives them by ref; only the lists with Active set are updated and drawn.
        /// </summary>
        public static MenuSystem MainMenu;
        public static MenuSystem SPCampaignMenu;
        public static MenuSystem SPTrialMenu;
        public static MenuSystem menuSpecialLevels;
        public static MenuSystem menuCustomLevels;
        /// <summary>
        /// The list the running level came from: 0 campaign or trial, 1 special, 2 custom.
        /// </summary>
        public static int menuLastActive = 0;
        /// <summary>
        /// Campaign level names by campaign index.
        /// </summary>
        public static List<string> SPCampaignShadowList = new List<string>();
        /// <summary>
        /// Trial entry i plays campaign level SPTrialFetchList[i].
        /// </summary>
        public static List<int> SPTrialFetchList = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        /// <summary>
        /// Read together with Guide.IsTrialMode: while this is true and the Guide no longer reports
        /// a trial, an open trial list is swapped for the campaign list.
        /// </summary>
        public static bool TrialModeStatus;
        /// <summary>
        /// Set outside this class; Update shows the first-use notice once and clears the flag.
        /// </summary>
        public static bool NotifyUsedAimingTools;
        public static bool NotifySpecialLevelUnlock;
        /// <summary>
        /// When true, the next Update rebuilds the custom list, provided CTLevelEditor.LLContainer
        /// exists, and then clears the flag.
        /// </summary>
        public static bool customLevelsUpdated;

        /// <summary>
        /// The special levels in the order of their score slots and unlock flags.
        /// </summary>
        static readonly string[] specialLevelNames = { "specialPigeons", "specialSaws", "specialMassacre",
            "specialLaser", "specialArena", "specialBoss" };
        /// <summary>
        /// Built on first need and reused for every campaign level file BuildCampaign reads.
        /// </summary>
        static XmlSerializer levelSerializer;
        /// <summary>
        /// Keeps BuildCampaign to a single run, on the first Update rather than in the constructor.
        /// </summary>
        bool campaignBuilt;
        /// <summary>
        /// Scratch position reused by the draw code for each string and mark.
        /// </summary>
        Vector2 tempVec;
        /// <summary>
        /// Registered with the HUD once in the constructor; Update shows it only while a level
        /// list, not the main menu, is open in GameState.MainMenu.
        /// </summary>
        private Message msgBack = new Message("[BB] Previous Menu  ", CTMain.Font24, CTHUD.cDarkGray, 0f,
            HorizontalPosition.Right, VerticalPosition.Bottom);

        public CTMainMenu(Game game)
            : base(game)
        {
            MainMenu = new MenuSystem(7);
            // Entry order must match the cases in Update's switch on CurrentSelection.
            MainMenu.MenuEntryList.Add(new MenuEntry("Campaign"));
            MainMenu.MenuEntryList.Add(new MenuEntry("Special Levels"));
            MainMenu.MenuEntryList.Add(new MenuEntry("Custom Levels"));
            MainMenu.MenuEntryList.Add(new MenuEntry("Multiplayer"));
            MainMenu.MenuEntryList.Add(new MenuEntry("Level Editor"));
            MainMenu.MenuEntryList.Add(new MenuEntry("Options"));
            MainMenu.MenuEntryList.Add(new MenuEntry("Exit"));
            MainMenu.OffsetX = CTMain.TITLESAFEAREA.X + 64;
            MainMenu.TextSpacing = -10f;
            MainMenu.UpdateEntryPositions();
            // Entries are laid out, fitted to the band from 224 below the safe area's top down to
            // its bottom, then laid out again with the fitted values.
            MainMenu.FitToVerticalArea(CTMain.TITLESAFEAREA.Y + 224, CTMain.TITLESAFEAREA.Bottom, false);
            MainMenu.UpdateEntryPositions();

            // The level lists stay empty until the campaign and the save are loaded (Update).
            SPCampaignMenu = NewLevelList();
            SPTrialMenu = NewLevelList();
            menuCustomLevels = NewLevelList();
            menuSpecialLevels = NewLevelList();
            // Row i of this list, specialLevelNames[i], PlayerInfo.SpecialUnlocked[i] and
            // PlayerInfo.SpecialScores[i] all refer to the same level, so this order must stay in
            // step with the player data.
            foreach (string name in specialLevelNames)
                menuSpecialLevels.MenuEntryList.Add(new MenuEntry(name, false, false));
            FitLevelList(ref menuSpecialLevels);

            // Added once here; only its Visible flag changes afterwards.
            CTHUD.AddMessage(msgBack);
        }

        /// <summary>
        /// Gives all four level lists the same look: Font36, no extra spacing and the same left
        /// offset.
        /// </summary>
        static MenuSystem NewLevelList()
        {
            MenuSystem menu = new MenuSystem(8);
            menu.OffsetX = CTMain.TITLESAFEAREA.X + 64;
            menu.SpriteFont = CTMain.Font36;
            // Row height is the height of a "|" glyph in Font36; the draw code multiplies it by
            // the row number to place results beside each entry.
            menu.TextHeight = CTMain.Font36.MeasureString("|").Y;
            menu.TextSpacing = 0f;
            // Locked entries use the dim colour at alpha 96 of 255, so they look faded next to
            // open ones.
            menu.ColorDisabled = new Color((int)menu.ColorDim.R, (int)menu.ColorDim.G, (int)menu.ColorDim.B, 96);
            return menu;
        }

        /// <summary>
        /// Fits a list into the band from 128 below the safe area's top to 96 above its bottom,
        /// then resets its position; every rebuild of a list's entries ends with this call.
        /// </summary>
        static void FitLevelList(ref MenuSystem menu)
        {
            menu.FitToVerticalArea(CTMain.TITLESAFEAREA.Y + 128, CTMain.TITLESAFEAREA.Bottom - 96, true);
            menu.ResetPosition();
        }

        /// <summary>
        /// Fills the campaign and trial lists from CTMain.SPCampaignList, and PlayerBestPossible
        /// with the saveable critters of each campaign level.
        /// </summary>
        void BuildCampaign()
        {
            // A separate copy, so campaign indices used by the menus, the trial map and
            // PlayerBestPossible stay tied to this snapshot.
            SPCampaignShadowList = new List<string>(CTMain.SPCampaignList);
            // Refilled in the same order as the campaign entries, so PlayerBestPossible[i] is the
            // target for campaign level i; each level file is read once here.
            CTMain.PlayerBestPossible.Clear();
            SPCampaignMenu.MenuEntryList.Clear();
            SPTrialMenu.MenuEntryList.Clear();
            foreach (string name in SPCampaignShadowList)
            {
                SPCampaignMenu.MenuEntryList.Add(new MenuEntry(name));
                CTMain.PlayerBestPossible.Add(CountSaveableCritters(name));
            }
            // Trial indices past the end of the campaign are skipped; with a 5-level campaign,
            // only fetch entries 0 to 4 become rows.
            foreach (int index in SPTrialFetchList)
            {
                if (index < SPCampaignShadowList.Count)
                    SPTrialMenu.MenuEntryList.Add(new MenuEntry(SPCampaignShadowList[index]));
            }
            SPCampaignMenu.ContainsUnlockables = SPTrialMenu.ContainsUnlockables = true;
            // Makes UpdateUnlocks and DrawBestResults map each trial row through SPTrialFetchList
            // to its campaign index.
            SPTrialMenu.FilterBestResults = true;
            FitLevelList(ref SPCampaignMenu);
            FitLevelList(ref SPTrialMenu);
            // The first pass runs with announce false, so levels already open when the game starts
            // do not bounce.
            UpdateUnlocks(ref SPCampaignMenu, false);
            UpdateUnlocks(ref SPTrialMenu, false);
            campaignBuilt = true;
        }

        /// <summary>
        /// Critters that can be saved in a campaign level: the disabled ones, as CTIngame counts
        /// TotalSaveableCritters.
        /// </summary>
        static int CountSaveableCritters(string name)
        {
            // Read from the game's Content folder relative to the working directory; a missing
            // file gives a target of 0.
            string path = Path.Combine("Content", "Levels", "SP", name + ".sav");
            if (!File.Exists(path))
                return 0;
            if (levelSerializer == null)
                levelSerializer = new XmlSerializer(typeof(Level));
            Level level;
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read))
                level = (Level)levelSerializer.Deserialize(stream);
            int count = 0;
            foreach (LevelObject obj in level.ListAllObjects)
            {
                if (obj.Type == typeof(Critter) && !obj.Enabled)
                    count++;
                // Only counted, never played: let go of the handlers the constructors hooked up.
                obj.Unsubcribe();
            }
            return count;
        }

        /// <summary>
        /// A level is open once the one before it in the list has a best result. Entries opened
        /// since the last call bounce, and the list moves to the first of them.
        /// </summary>
        static void UpdateUnlocks(ref MenuSystem menu, bool announce)
        {
            for (int i = 0; i < menu.MenuEntryList.Count; i++)
            {
                // For the trial list, the campaign index of the previous trial row; otherwise
                // simply the row before. With the default fetch list, trial row 3 checks
                // PlayerBestResults[2].
                int previous = menu.FilterBestResults && i > 0 ? SPTrialFetchList[i - 1] : i - 1;
                // i == 0 is tested first, so PlayerBestResults[-1] is never read for the top row.
                bool unlocked = i == 0 || CTMain.PlayerBestResults[previous] > 0;
                MenuEntry entry = menu.MenuEntryList[i];
                // Only entries that go from locked to open in this call bounce, and FirstUnlock
                // keeps the lowest such row, so the list moves to the earliest new level.
                if (announce && unlocked && !entry.Enabled)
                {
                    entry.UpdateBounceAmount = 1f;
                    entry.JustUpdated = true;
                    menu.FirstUnlock = Math.Min(menu.FirstUnlock, i);
                }
                entry.Enabled = unlocked;
                // Stored back in the list; if MenuEntry is a struct, the edits above were made on
                // a copy and only this line keeps them.
                menu.MenuEntryList[i] = entry;
            }
        }

        /// <summary>
        /// Rebuilds the custom list from the editor's single player list, dropping blank names.
        /// </summary>
        void BuildCustomLevels()
        {
            menuCustomLevels.MenuEntryList.Clear();
            foreach (string name in CTLevelEditor.LLContainer.SPList)
            {
                if (name != "")
                    menuCustomLevels.MenuEntryList.Add(new MenuEntry(name));
            }
            // The "(Empty)" placeholder keeps the list from being empty. Update tests for that
            // text to avoid loading it, and because the count never returns to 0, later rebuilds
            // come only from customLevelsUpdated.
            if (menuCustomLevels.MenuEntryList.Count == 0)
                menuCustomLevels.MenuEntryList.Add(new MenuEntry("(Empty)"));
            FitLevelList(ref menuCustomLevels);
            customLevelsUpdated = false;
        }

        /// <summary>
        /// True only on the frame the button goes down, because the previous frame's state is
        /// compared, so holding it does not repeat.
        /// </summary>
        static bool Pressed(Buttons button)
        {
            return CTMain.PadState.IsButtonDown(button) && !CTMain.OldPadState.IsButtonDown(button);
        }

        static bool Pressed(Keys key)
        {
            return CTMain.KeyState.IsKeyDown(key) && !CTMain.OldKeyState.IsKeyDown(key);
        }

        /// <summary>
        /// Campaign levels use the one-argument load; the others pass their type and false.
        /// </summary>
        static void StartLevel(int list, string name, LoadLevelType type)
        {
            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
            menuLastActive = list;
            if (type == LoadLevelType.Campaign)
                StorageHandler.ScheduleLoadLevel(name);
            else
                StorageHandler.ScheduleLoadLevel(name, type, false);
            // While this is set, Update returns before reading input, so a second press cannot
            // start another load.
            CTMain.bTransitioning = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (!campaignBuilt)
                BuildCampaign();
            // Runs when the container exists and either the flag is set or the list has never been
            // built.
            if (CTLevelEditor.LLContainer != null && (customLevelsUpdated || menuCustomLevels.MenuEntryList.Count == 0))
                BuildCustomLevels();
            // Special entries follow PlayerInfo.SpecialUnlocked every frame, so unlocks made
            // elsewhere show without a rebuild; this needs at least six flags.
            for (int i = 0; i < menuSpecialLevels.MenuEntryList.Count; i++)
            {
                MenuEntry entry = menuSpecialLevels.MenuEntryList[i];
                entry.Enabled = CTMain.PlayerInfo.SpecialUnlocked[i];
                menuSpecialLevels.MenuEntryList[i] = entry;
            }
            // A purchase while the trial list is open swaps it for the full campaign.
            if (TrialModeStatus && !Guide.IsTrialMode && SPTrialMenu.Active && !SPTrialMenu.Transitioning)
            {
                SPTrialMenu.Active = false;
                SPCampaignMenu.Active = true;
            }

            if (MainMenu.Active) MainMenu.Update(gameTime);
            // Unlocks are refreshed with announce true before the list updates, so a level opened
            // by the last result bounces on return.
            if (SPCampaignMenu.Active) { UpdateUnlocks(ref SPCampaignMenu, true); SPCampaignMenu.Update(gameTime); }
            if (SPTrialMenu.Active) { UpdateUnlocks(ref SPTrialMenu, true); SPTrialMenu.Update(gameTime); }
            if (menuSpecialLevels.Active) menuSpecialLevels.Update(gameTime);
            if (menuCustomLevels.Active) menuCustomLevels.Update(gameTime);
            msgBack.Visible = !MainMenu.Active && CTMain.GameState == GameState.MainMenu;

            // The menus above keep animating, but no input is handled during a transition or while
            // a message box is up.
            if (CTMain.bTransitioning || CTMain.MenuTransitioning || CTHUD.MessageBoxOpen)
                return;

            // One-time notices about the aiming tools.
            if (!CTMain.PlayerInfo.PatchNotice_AimingTools)
            {
                CTMain.PlayerInfo.PatchNotice_AimingTools = true;
                StorageHandler.ScheduleSavePlayerProgress();
                CTHUD.CurrentMessageBox = CTMain.mboxPatched_AimingTools;
                return;
            }
            if (NotifyUsedAimingTools)
            {
                NotifyUsedAimingTools = false;
                CTHUD.CurrentMessageBox = CTMain.mboxPatched_AimingToolsFirstUse;
                return;
            }

            bool back = Pressed(Buttons.B) || Pressed(Buttons.Back) || Pressed(Keys.Escape);
            bool select = Pressed(Buttons.A) || Pressed(Buttons.Start) || Pressed(Keys.Enter);

            // Back from any level list returns to the main menu, which is reset before it comes
            // back.
            if (back && !MainMenu.Active)
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                MainMenu.ResetPosition();
                if (SPCampaignMenu.Active) CTMain.StartMenuTransition(ref SPCampaignMenu, ref MainMenu);
                if (SPTrialMenu.Active) CTMain.StartMenuTransition(ref SPTrialMenu, ref MainMenu);
                if (menuSpecialLevels.Active) CTMain.StartMenuTransition(ref menuSpecialLevels, ref MainMenu);
                if (menuCustomLevels.Active) CTMain.StartMenuTransition(ref menuCustomLevels, ref MainMenu);
                InputManager.StoreInputStates();
                return;
            }
            if (!select)
                return;

            if (MainMenu.Active)
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                InputManager.StoreInputStates();
                switch (MainMenu.CurrentSelection)
                {
                    case 0:
                        // A trial game opens the trial list instead of the full campaign.
                        if (Guide.IsTrialMode)
                            CTMain.StartMenuTransition(ref MainMenu, ref SPTrialMenu);
                        else
                            CTMain.StartMenuTransition(ref MainMenu, ref SPCampaignMenu);
                        break;
                    case 1:
                        CTMain.StartMenuTransition(ref MainMenu, ref menuSpecialLevels);
                        break;
                    case 2:
                        CTMain.StartMenuTransition(ref MainMenu, ref menuCustomLevels);
                        break;
                    case 3:
                        // Entries 3 to 5 hand control to other components and switch the game
                        // state as part of the transition.
                        CTMain.StartMenuTransition(ref MainMenu, ref CTMultiplayerMenu.menuMultiplayer, GameState.MultiplayerMenu);
                        break;
                    case 4:
                        CTMain.StartMenuTransition(ref MainMenu, ref CTLevelEditor.menuStartupOptions, GameState.LevelEditor);
                        break;
                    case 5:
                        CTMain.StartMenuTransition(ref MainMenu, ref CTOptions.menuOptions, GameState.Options);
                        break;
                    case 6:
                        CTMain.GameState = GameState.Exiting;
                        break;
                }
            }
            else if (SPCampaignMenu.Active && SPCampaignMenu.MenuEntryList[SPCampaignMenu.CurrentSelection].Enabled)
            {
                StartLevel(0, SPCampaignShadowList[SPCampaignMenu.CurrentSelection], LoadLevelType.Campaign);
            }
            else if (SPTrialMenu.Active && SPTrialMenu.MenuEntryList[SPTrialMenu.CurrentSelection].Enabled)
            {
                // The trial row is mapped to its campaign level; with the default fetch list, row
                // 4 loads SPCampaignShadowList[4]. Both lists record 0 as the source list.
                StartLevel(0, SPCampaignShadowList[SPTrialFetchList[SPTrialMenu.CurrentSelection]], LoadLevelType.Campaign);
            }
            else if (menuSpecialLevels.Active)
            {
                // A locked special level shows the buy box in trial mode and does nothing in the
                // full game.
                if (menuSpecialLevels.MenuEntryList[menuSpecialLevels.CurrentSelection].Enabled)
                    StartLevel(1, specialLevelNames[menuSpecialLevels.CurrentSelection], LoadLevelType.Special);
                else if (Guide.IsTrialMode)
                    CTHUD.CurrentMessageBox = StorageHandler.mboxBuy_DisabledFeature;
            }
            else if (menuCustomLevels.Active)
            {
                string name = menuCustomLevels.MenuEntryList[menuCustomLevels.CurrentSelection].Text;
                // The placeholder is never loaded, and a listed name whose file
                // StorageHandler.FileExists does not find is ignored.
                if (name != "(Empty)" && StorageHandler.FileExists(name, false))
                    StartLevel(2, name, LoadLevelType.Custom);
            }
            base.Update(gameTime);
        }

        void DrawTitle(Texture2D texture, Vector2 origin)
        {
            // Drawn at layer depth 1, which BackToFront sorting places behind the menu text.
            CTMain.SpriteBatch.Draw(texture, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0f, origin, 1f, SpriteEffects.None, 1f);
        }

        /// <summary>
        /// Beside each visible campaign entry: its best result against the critters it holds, and
        /// a lock, tick or perfect mark.
        /// </summary>
        void DrawBestResults(ref MenuSystem menu)
        {
            // Nothing is drawn beside the rows while the list slides.
            if (menu.Transitioning)
                return;
            // Only the rows inside the visible window from BoundStart to BoundEnd, capped at the
            // entry count.
            for (int i = menu.BoundStart; i < menu.BoundEnd && i < menu.MenuEntryList.Count; i++)
            {
                int index = menu.FilterBestResults ? SPTrialFetchList[i] : i;
                // Rows are counted from the top of the window: with a row height of 40, no spacing
                // and BoundStart 5, entry 7 sits at OffsetY + 80.
                tempVec.Y = menu.OffsetY + (menu.TextHeight + menu.TextSpacing) * (i - menu.BoundStart);
                tempVec.X = CTMain.TITLESAFEAREA.Right - 64;
                // Lock if the row is closed, no mark with no result, perfect once the best reaches
                // the target, otherwise a tick: 3 of 5 gets the tick, 5 of 5 the perfect mark.
                Texture2D mark = !menu.MenuEntryList[i].Enabled ? CTHUD.texLock
                    : CTMain.PlayerBestResults[index] == 0 ? null
                    : CTMain.PlayerBestResults[index] >= CTMain.PlayerBestPossible[index] ? CTHUD.texPerfect : CTHUD.texGood;
                if (mark != null)
                    CTMain.SpriteBatch.Draw(mark, tempVec, CTHUD.cWhite);
                string result = CTMain.PlayerBestResults[index] + "/" + CTMain.PlayerBestPossible[index];
                // The "best/target" text is right-aligned to end 16 pixels left of the mark's
                // position, and is drawn for locked rows too.
                tempVec.X -= 16 + CTMain.Font36.MeasureString(result).X;
                CTMain.SpriteBatch.DrawString(CTMain.Font36, result, tempVec, CTHUD.cBlack);
            }
            tempVec.X = CTMain.TITLESAFEAREA.X + 64;
            tempVec.Y = CTMain.TITLESAFEAREA.Bottom - 64;
            // The running total goes at the bottom left, under whichever campaign list is open.
            CTMain.SpriteBatch.DrawString(CTMain.Font36, "Critters Saved: " + CTMain.strPlayerCrittersSaved, tempVec, CTHUD.cBlack);
        }

        public override void Draw(GameTime gameTime)
        {
            // Back-to-front sorting with non-premultiplied blending and CTMain's depth-stencil
            // state; every active menu draws inside this one batch.
            CTMain.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, CTMain.stReadFromBuffer1, null);
            if (MainMenu.Active)
            {
                MainMenu.Draw();
                // The main title is hidden while the main menu slides.
                if (!MainMenu.Transitioning)
                    DrawTitle(CTMain.texTitleMain, CTMain.texTitleMainOrigin);
            }
            if (SPCampaignMenu.Active)
            {
                DrawTitle(CTHUD.texTitleCampaign, CTHUD.vecTitleOrigin);
                SPCampaignMenu.Draw();
                DrawBestResults(ref SPCampaignMenu);
            }
            if (SPTrialMenu.Active)
            {
                DrawTitle(CTHUD.texTitleCampaign, CTHUD.vecTitleOrigin);
                SPTrialMenu.Draw();
                DrawBestResults(ref SPTrialMenu);
            }
            if (menuSpecialLevels.Active)
            {
                DrawTitle(CTHUD.texTitleSpecial, CTHUD.vecTitleOrigin);
                menuSpecialLevels.Draw();
                // The loop does not run while the list slides, and a locked level shows an empty
                // score.
                for (int i = 0; i < specialLevelNames.Length && !menuSpecialLevels.Transitioning; i++)
                {
                    string score = menuSpecialLevels.MenuEntryList[i].Enabled ? CTMain.PlayerInfo.SpecialScores[i] : "";
                    tempVec.X = CTMain.TITLESAFEAREA.Right - 64 - CTMain.Font36.MeasureString(score).X;
                    tempVec.Y = menuSpecialLevels.OffsetY + (menuSpecialLevels.TextHeight + menuSpecialLevels.TextSpacing) * (i - menuSpecialLevels.BoundStart);
                    // Scores are right-aligned and placed like DrawBestResults; rows scrolled out
                    // of the window are skipped.
                    if (i >= menuSpecialLevels.BoundStart && i < menuSpecialLevels.BoundEnd)
                        CTMain.SpriteBatch.DrawString(CTMain.Font36, score, tempVec, CTHUD.cBlack);
                }
            }
            if (menuCustomLevels.Active)
            {
                DrawTitle(CTHUD.texTitleCustomSP, CTHUD.vecTitleOrigin);
                menuCustomLevels.Draw();
            }
            CTMain.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
