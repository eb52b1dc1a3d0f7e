/*
 * Drives the two-player setup screens: a settings menu (game mode, score or time limit, speed,
 * level, powerups, start), two level lists (official and custom) that a trigger press swaps
 * between, and a powerup settings list. The constructor builds the menus, lays out the option
 * labels beside their rows and registers all labels with CTHUD. Update rebuilds the custom list
 * when asked, tracks which gamepads have joined, shows the labels of the active menu, and turns
 * fresh presses into value changes or menu transitions. Draw paints every Active menu with its
 * title, player icons, check mark and powerup values. Chosen settings sit in public static fields
 * that keep their values between visits, and Start schedules a multiplayer level load through
 * StorageHandler.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CuteThingsDyingViolently;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Update and Draw run every frame but act only on menus whose Active flag is set; screen
    /// changes go through CTMain.StartMenuTransition, which takes both menus by ref and so can
    /// change these static menu fields directly.
    /// </summary>
    public class CTMultiplayerMenu : Microsoft.Xna.Framework.DrawableGameComponent
    {
        // Variables
        public static MenuSystem menuMultiplayer;
        /// <summary>
        /// Replaced in the constructor by a copy of the campaign menu that is given its own four
        /// official level entries.
        /// </summary>
        public static MenuSystem menuOfficialLevels = new MenuSystem(8);
        /// <summary>
        /// Rebuilt by Update whenever its entry list is empty or customLevelsUpdated is set, so
        /// this initial menu is short-lived.
        /// </summary>
        public static MenuSystem menuCustomLevels = new MenuSystem(8);
        public static MenuSystem menuPowerups;
        /// <summary>
        /// Instruction box opened from settings row 0; the constructor attaches CTHUD.texInMP to
        /// it.
        /// </summary>
        public MessageBox mboxInMP = new MessageBox("", CTMain.Font18, MessageBoxPrompt.Instructions, 800, 600);
        /// <summary>
        /// Setting this makes the next Update rebuild menuCustomLevels from
        /// CTLevelEditor.LLContainer; Update clears it once the rebuild is done.
        /// </summary>
        public static bool customLevelsUpdated = false;
        /// <summary>
        /// 0 means selectedLevel indexes menuOfficialLevels and 1 means menuCustomLevels; it
        /// decides which list row 4 opens, where Draw puts the check mark and which level Start
        /// loads.
        /// </summary>
        public static int selectedSource = 0;
        /// <summary>
        /// Index of the chosen level in the list named by selectedSource; reset to 0 together with
        /// it whenever the custom list is rebuilt, since an old index may not fit the new list.
        /// </summary>
        private int selectedLevel;
        /// <summary>
        /// Fresh left or right step for the pad being read, recomputed for each pad inside the
        /// input loop.
        /// </summary>
        private bool bLeftPressed;
        private bool bRightPressed;
        /// <summary>
        /// Sprite-sheet rectangle of the icon for the powerup row being drawn; row 0 has no icon.
        /// </summary>
        private Rectangle rectPowerupFrame;
        /// <summary>
        /// Scratch position reused for every sprite and string Draw places.
        /// </summary>
        private Vector2 tempVec;
        // Messages
        public static Message msgPlayer1Name = new Message("Jalvavan", CTMain.Font36, CTHUD.cMaroon, 0f, Vector2.Zero); // temp default value
        /// <summary>
        /// Update drops P2 back to this prompt text when the pad disconnects, and tests for this
        /// exact text to decide when to look up a gamertag.
        /// </summary>
        public static Message msgPlayer2Name = new Message("(Press START)", CTMain.Font36, CTHUD.cMaroon, 0f, Vector2.Zero);
        /// <summary>
        /// Game mode labels: maroon marks the chosen mode and black the other; Update swaps the two
        /// colors when row 1 changes.
        /// </summary>
        private Message msgGametype1 = new Message("Score", CTMain.Font36, CTHUD.cMaroon, 0f, Vector2.Zero);
        private Message msgGametype2 = new Message("Timer", CTMain.Font36, CTHUD.cBlack, 0f, Vector2.Zero);
        /// <summary>
        /// Score limit labels; Update colors maroon the one ScoreSelection (0 to 3) names.
        /// </summary>
        private Message msgScoretype1 = new Message("25", CTMain.Font36, CTHUD.cMaroon, 0f, Vector2.Zero);
        private Message msgScoretype2 = new Message("50", CTMain.Font36, CTHUD.cBlack, 0f, Vector2.Zero);
        private Message msgScoretype3 = new Message("75", CTMain.Font36, CTHUD.cBlack, 0f, Vector2.Zero);
        private Message msgScoretype4 = new Message("100", CTMain.Font36, CTHUD.cBlack, 0f, Vector2.Zero);
        /// <summary>
        /// Time limit labels for TimerSelection 0 to 2; they share row 2 with the score labels and
        /// are shown in their place when bTimerNotScore is set.
        /// </summary>
        private Message msgTimetype1 = new Message("2 min.", CTMain.Font36, CTHUD.cMaroon, 0f, Vector2.Zero);
        private Message msgTimetype2 = new Message("4 min.", CTMain.Font36, CTHUD.cBlack, 0f, Vector2.Zero);
        private Message msgTimetype3 = new Message("6 min.", CTMain.Font36, CTHUD.cBlack, 0f, Vector2.Zero);
        /// <summary>
        /// Speed labels for SpeedSelection 0 to 2, on row 3.
        /// </summary>
        private Message msgGamespeed1 = new Message("1x", CTMain.Font36, CTHUD.cMaroon, 0f, Vector2.Zero);
        private Message msgGamespeed2 = new Message("1.25x", CTMain.Font36, CTHUD.cBlack, 0f, Vector2.Zero);
        private Message msgGamespeed3 = new Message("1.5x", CTMain.Font36, CTHUD.cBlack, 0f, Vector2.Zero);
        /// <summary>
        /// Back hint at the bottom right, made visible by the settings and powerup menus.
        /// </summary>
        private Message msgBack = new Message("[BB] Previous Menu  ", CTMain.Font24, CTHUD.cDarkGray, 0f,
            HorizontalPosition.Right, VerticalPosition.Bottom);
        /// <summary>
        /// Trigger hints at the bottom left: CL is shown while the official list is active and OL
        /// while the custom list is active, so each names the list a trigger press switches to.
        /// </summary>
        private Message msgChangeLevelViewCL = new Message("[RT] Show Custom Multiplayer Levels", CTMain.Font24, CTHUD.cDarkGray, 0f,
            HorizontalPosition.Left, VerticalPosition.Bottom);
        private Message msgChangeLevelViewOL = new Message("[RT] Show Official Multiplayer Levels", CTMain.Font24, CTHUD.cDarkGray, 0f,
            HorizontalPosition.Left, VerticalPosition.Bottom);
        // Settings options
        public static bool bTimerNotScore;
        /// <summary>
        /// Option indexes kept across visits, read through the labels Update colors: ScoreSelection
        /// 0-3 means 25, 50, 75, 100, TimerSelection 0-2 means 2, 4, 6 minutes and SpeedSelection
        /// 0-2 means 1x, 1.25x, 1.5x; bTimerNotScore picks whether score or time applies. Each
        /// index wraps at its ends.
        /// </summary>
        public static int ScoreSelection;
        public static int TimerSelection;
        public static int SpeedSelection;
        /// <summary>
        /// Display text for CTMain.PlayerInfo.MP_Powerups values 0 to 3: row 0 (frequency) reads
        /// strPUfrequency and rows 1 to 7 read strPUrarity.
        /// </summary>
        private string[] strPUfrequency = new string[4];
        private string[] strPUrarity = new string[4];
        // Input states
        private GamePadState[] padState = new GamePadState[2];
        /// <summary>
        /// Slot 0 holds P1's state and slot 1 P2's, copied each Update so the input loop can index
        /// player i; a press counts only when down now and up in the old state.
        /// </summary>
        private GamePadState[] oldPadState = new GamePadState[2];

        // Constructor
        public CTMultiplayerMenu(Game game)
            : base(game)
        {
            // Messages
            CTHUD.AddMessage(msgChangeLevelViewCL);
            // Both trigger hints are registered here and only their Visible flags change
            // afterwards, from Update.
            CTHUD.AddMessage(msgChangeLevelViewOL);
            // Make menus for multiplayer mode
            menuMultiplayer = new MenuSystem(7); // 1 isn't needed, but 1 < 2 so fine!
            // Entry order matters: Update and the label layout below refer to rows by index (1, 2,
            // 3 for labels, 6 for Start).
            menuMultiplayer.MenuEntryList.Add(new MenuEntry("How to Play..."));
            menuMultiplayer.MenuEntryList.Add(new MenuEntry("Game Mode"));
            menuMultiplayer.MenuEntryList.Add(new MenuEntry("Score Limit"));
            menuMultiplayer.MenuEntryList.Add(new MenuEntry("Game Speed"));
            menuMultiplayer.MenuEntryList.Add(new MenuEntry("Level..."));
            menuMultiplayer.MenuEntryList.Add(new MenuEntry("Powerups..."));
            menuMultiplayer.MenuEntryList.Add(new MenuEntry("Start!"));
            menuMultiplayer.OffsetX = CTMain.TITLESAFEAREA.X + 64;
            menuMultiplayer.SpriteFont = CTMain.Font36;
            menuMultiplayer.TextSpacing = -10f;
            menuMultiplayer.UpdateEntryPositions();
            // Disabled entries use ColorDim at alpha 96 of 255, which is how Start looks until two
            // pads have joined.
            menuMultiplayer.ColorDisabled = new Color((int)menuMultiplayer.ColorDim.R, (int)menuMultiplayer.ColorDim.G,
                (int)menuMultiplayer.ColorDim.B, 96);
            // FitToVerticalArea fits the menu between 224 below the top of the title-safe area and
            // its bottom, and positions are computed again afterwards so the label rows below read
            // fitted Y values.
            menuMultiplayer.FitToVerticalArea(CTMain.TITLESAFEAREA.Y + 224, CTMain.TITLESAFEAREA.Bottom, false);
            menuMultiplayer.UpdateEntryPositions();
            // MenuSystem is a struct, so this menu starts as a copy of CTMainMenu.SPCampaignMenu;
            // its entry list is replaced at once, and the campaign list keeps its own.
            menuOfficialLevels = CTMainMenu.SPCampaignMenu;
            menuOfficialLevels.MenuEntryList = new List<MenuEntry>();
            menuOfficialLevels.MenuEntryList.Add(new MenuEntry("Hating Your Friends 101"));
            menuOfficialLevels.MenuEntryList.Add(new MenuEntry("Think Inside The Box"));
            menuOfficialLevels.MenuEntryList.Add(new MenuEntry("Look Out Down Below"));
            menuOfficialLevels.MenuEntryList.Add(new MenuEntry("The Angle of the Dangle"));
            menuOfficialLevels.OffsetX = CTMain.TITLESAFEAREA.X + 64;
            menuOfficialLevels.SpriteFont = CTMain.Font36;
            // Line height is the height of a single '|' in Font36, the value used when fitting the
            // list.
            menuOfficialLevels.TextHeight = CTMain.Font36.MeasureString("|").Y;
            menuOfficialLevels.TextSpacing = 0f;
            // Fitted between 128 below the safe area's top and 96 above its bottom; the custom
            // list uses the same area so the two lists line up when swapped.
            menuOfficialLevels.FitToVerticalArea(CTMain.TITLESAFEAREA.Y + 128, CTMain.TITLESAFEAREA.Bottom - 96, true);
            mboxInMP.AddInstructionTextures(CTHUD.texInMP);
            // Set message positions
            msgPlayer1Name.Position.X = CTMain.TITLESAFEAREA.X + (CTMain.TITLESAFEAREA.Width / 4f)
                - msgPlayer1Name.Font.MeasureString(msgPlayer1Name.Text).X / 2;
            // P2 takes P1's Y, which at this point is still the Y it was constructed with.
            msgPlayer2Name.Position.Y = msgPlayer1Name.Position.Y;
            msgPlayer2Name.Position.X = CTMain.TITLESAFEAREA.Right - CTMain.TITLESAFEAREA.Width / 4f
                - msgPlayer2Name.Font.MeasureString(msgPlayer2Name.Text).X / 2;
            // Each label row copies the Y of its menu entry, so this must come after the fitting
            // and UpdateEntryPositions calls above.
            msgGametype1.Position.Y = msgGametype2.Position.Y = menuMultiplayer.MenuEntryList[1].Position.Y;
            // The left column starts 544 left of the safe area's right edge and the right column
            // ends 32 inside it; every other label is placed between these two edges.
            msgGametype1.Position.X = CTMain.TITLESAFEAREA.Right - 544;
            msgGametype2.Position.X = (CTMain.TITLESAFEAREA.Right - 32) - msgGametype2.Font.MeasureString(msgGametype2.Text).X;
            msgScoretype1.Position.Y = msgScoretype2.Position.Y = msgScoretype3.Position.Y = msgScoretype4.Position.Y = menuMultiplayer.MenuEntryList[2].Position.Y;
            msgScoretype1.Position.X = msgGametype1.Position.X;
            // The 100 label is right-aligned with the end of the Timer label, so the score row
            // spans the same width as the game mode row.
            msgScoretype4.Position.X = msgGametype2.Position.X + msgGametype2.Font.MeasureString(msgGametype2.Text).X - msgScoretype4.Font.MeasureString(msgScoretype4.Text).X;
            // dist is the space between the end of 25 and the start of 100 minus the widths of 50
            // and 75, split into three equal gaps. Example: 25 ends at 300, 100 starts at 600, 50
            // and 75 are 40 wide each: dist = (300 - 80) / 3 = 73.3, so 50 starts at 373.3 and 75
            // at 486.7.
            float dist = (msgScoretype4.Position.X) - (msgScoretype1.Position.X + msgScoretype1.Font.MeasureString(msgScoretype1.Text).X);
            dist -= (msgScoretype2.Font.MeasureString(msgScoretype2.Text).X) + (msgScoretype3.Font.MeasureString(msgScoretype3.Text).X);
            dist /= 3;
            msgScoretype2.Position.X = msgScoretype1.Position.X + msgScoretype1.Font.MeasureString(msgScoretype1.Text).X + dist;
            msgScoretype3.Position.X = msgScoretype4.Position.X - dist - msgScoretype3.Font.MeasureString(msgScoretype3.Text).X;
            // Time labels share the score row; 6 min. is right-aligned 32 inside the safe area and
            // 4 min. starts a fixed 192 pixels left of it.
            msgTimetype1.Position.Y = msgTimetype2.Position.Y = msgTimetype3.Position.Y = msgScoretype1.Position.Y;
            msgTimetype1.Position.X = msgScoretype1.Position.X;
            msgTimetype3.Position.X = (CTMain.TITLESAFEAREA.Right - 32) - msgTimetype3.Font.MeasureString(msgTimetype3.Text).X;
            msgTimetype2.Position.X = msgTimetype3.Position.X - 192;
            // Speed labels span the score row's width: 1x at its left edge and 1.5x right-aligned
            // with the end of 100.
            msgGamespeed1.Position.Y = msgGamespeed2.Position.Y = msgGamespeed3.Position.Y = menuMultiplayer.MenuEntryList[3].Position.Y;
            msgGamespeed1.Position.X = msgScoretype1.Position.X;
            msgGamespeed3.Position.X = msgScoretype4.Position.X + msgScoretype4.Font.MeasureString(msgScoretype4.Text).X
                - msgGamespeed3.Font.MeasureString(msgGamespeed3.Text).X;
            // 1.25x is centered in the gap between 1x and 1.5x: with 1x ending at 300, 1.5x
            // starting at 500 and 1.25x 60 wide, dist is 200 and it starts at 500 - 100 - 30 =
            // 370, centering it on 400.
            dist = (msgGamespeed3.Position.X) - (msgGamespeed1.Position.X + msgGamespeed1.Font.MeasureString(msgGamespeed1.Text).X);
            msgGamespeed2.Position.X = msgGamespeed3.Position.X - dist / 2 - (msgGamespeed2.Font.MeasureString(msgGamespeed2.Text).X / 2);
            // Add messages
            CTHUD.AddMessage(msgPlayer1Name);
            CTHUD.AddMessage(msgPlayer2Name);
            CTHUD.AddMessage(msgBack);
            CTHUD.AddMessage(msgGametype1);
            CTHUD.AddMessage(msgGametype2);
            CTHUD.AddMessage(msgScoretype1);
            CTHUD.AddMessage(msgScoretype2);
            CTHUD.AddMessage(msgScoretype3);
            CTHUD.AddMessage(msgScoretype4);
            CTHUD.AddMessage(msgTimetype1);
            CTHUD.AddMessage(msgTimetype2);
            CTHUD.AddMessage(msgTimetype3);
            CTHUD.AddMessage(msgGamespeed1);
            CTHUD.AddMessage(msgGamespeed2);
            CTHUD.AddMessage(msgGamespeed3);
            // set up strings
            strPUfrequency[0] = "3 seconds";
            strPUfrequency[1] = "6 seconds";
            strPUfrequency[2] = "10 seconds";
            strPUfrequency[3] = "15 seconds";
            strPUrarity[0] = "Off";
            strPUrarity[1] = "Rare";
            strPUrarity[2] = "Less Common";
            strPUrarity[3] = "Common";

            // Events
            SignedInGamer.SignedOut += delegate(object sender, SignedOutEventArgs e)
                {
                    // A gamer signing out on P1's or P2's controller index turns that name into
                    // Guest and recenters it; sign-outs on other indexes are ignored.
                    if (e.Gamer.PlayerIndex == CTMain.IndexP1)
                    {
                        msgPlayer1Name.Text = "Guest";
                        msgPlayer1Name.Position.X = CTMain.TITLESAFEAREA.X + (CTMain.TITLESAFEAREA.Width / 4f)
                            - msgPlayer1Name.Font.MeasureString(msgPlayer1Name.Text).X / 2;
                    }
                    else if (e.Gamer.PlayerIndex == CTMain.IndexP2)
                    {
                        msgPlayer2Name.Text = "Guest";
                        msgPlayer2Name.Position.X = CTMain.TITLESAFEAREA.Right - CTMain.TITLESAFEAREA.Width / 4f
                            - msgPlayer2Name.Font.MeasureString(msgPlayer2Name.Text).X / 2;
                    }
                };
            // Sign-ins are ignored during GameState.Setup; otherwise the gamertag signed in on
            // P1's or P2's index is filtered through CheckSupportedChars, recentered and shown,
            // and a profile request is started with that player's callback.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs> (
            delegate(object sender, SignedInEventArgs e)
                {
                    if (CTMain.GameState == GameState.Setup) { return; } // don't do it while loading
                    if (e.Gamer.PlayerIndex == CTMain.IndexP1)
                    {
                        msgPlayer1Name.Text = CheckSupportedChars(e.Gamer.Gamertag);
                        msgPlayer1Name.Position.X = CTMain.TITLESAFEAREA.X + (CTMain.TITLESAFEAREA.Width / 4f)
                            - msgPlayer1Name.Font.MeasureString(msgPlayer1Name.Text).X / 2; // center the words
                        e.Gamer.BeginGetProfile(new AsyncCallback(EndGetProfile1), e.Gamer); // Get profile if needed
                    }
                    else if (e.Gamer.PlayerIndex == CTMain.IndexP2)
                    {
                        msgPlayer2Name.Text = CheckSupportedChars(e.Gamer.Gamertag);
                        msgPlayer2Name.Position.X = CTMain.TITLESAFEAREA.Right - CTMain.TITLESAFEAREA.Width / 4f
                            - msgPlayer2Name.Font.MeasureString(msgPlayer2Name.Text).X / 2; // center the words
                        e.Gamer.BeginGetProfile(new AsyncCallback(EndGetProfile2), e.Gamer); // Get profile if needed
                    }
                }
            );
            // Eight rows, row i reading and writing CTMain.PlayerInfo.MP_Powerups[i]: row 0 is
            // frequency and rows 1 to 7 are the powerup kinds whose icons Draw takes from
            // CTIngame's rectangles.
            menuPowerups = new MenuSystem(8);
            menuPowerups.MenuEntryList.Add(new MenuEntry("Powerup Frequency"));
            menuPowerups.MenuEntryList.Add(new MenuEntry("Fireballs"));
            menuPowerups.MenuEntryList.Add(new MenuEntry("Laser Beams"));
            menuPowerups.MenuEntryList.Add(new MenuEntry("Anti-Gravity Beams"));
            menuPowerups.MenuEntryList.Add(new MenuEntry("Bombs"));
            menuPowerups.MenuEntryList.Add(new MenuEntry("Oil Sprays"));
            menuPowerups.MenuEntryList.Add(new MenuEntry("Shockwaves"));
            menuPowerups.MenuEntryList.Add(new MenuEntry("Water Balloons"));
            menuPowerups.SpriteFont = CTMain.Font36;
            menuPowerups.TextHeight = CTMain.Font36.MeasureString("|").Y;
            menuPowerups.TextSpacing = -7f;
            menuPowerups.OffsetX = CTMain.TITLESAFEAREA.X + 64;
            menuPowerups.UpdateEntryPositions();
            // Fitted between 128 below the safe area's top and 76 above its bottom, then
            // positioned again as with the settings menu.
            menuPowerups.FitToVerticalArea(CTMain.TITLESAFEAREA.Y + 128, CTMain.TITLESAFEAREA.Bottom - 76, false);
            menuPowerups.UpdateEntryPositions();
        }
        // AsyncCallback function - information is retrieved.  This isn't used.
        private void EndGetProfile1(IAsyncResult result)
        {
        }
        private void EndGetProfile2(IAsyncResult result)
        {
        }
        // Update
        public override void Update(GameTime gameTime)
        {
            // Refresh custom levels list
            if ((CTLevelEditor.LLContainer != null && menuCustomLevels.MenuEntryList != null) || customLevelsUpdated)
            {
                // Rebuild happens only when the list is empty or a refresh is flagged, so an
                // existing list is kept on later frames.
                if (menuCustomLevels.MenuEntryList.Count == 0 || customLevelsUpdated == true)
                {
                    selectedLevel = 0; // reset the selected level... AND source!
                    selectedSource = 0;
                    // menuCustomLevels is built as a new menu here, so nothing of the campaign
                    // list's state, such as its selection, carries over.
                    menuCustomLevels = new MenuSystem(8);
                    menuCustomLevels.MenuEntryList = new List<MenuEntry>();
                    // Each non-empty name in LLContainer.MPList becomes an entry in list order;
                    // blank slots are skipped.
                    foreach (string sz3 in CTLevelEditor.LLContainer.MPList)
                    {
                        if (sz3 != "")
                        {
                            MenuEntry me = new MenuEntry(sz3);
                            menuCustomLevels.MenuEntryList.Add(me);
                        }
                    }
                    // With no usable names the list gets one (Empty) entry, so there is always a
                    // row to index; the select handling refuses to mark that row.
                    if (menuCustomLevels.MenuEntryList.Count == 0)
                    {
                        menuCustomLevels.MenuEntryList.Add(new MenuEntry("(Empty)"));
                    }
                    menuCustomLevels.OffsetX = CTMain.TITLESAFEAREA.X + 64;
                    menuCustomLevels.SpriteFont = CTMain.Font36;
                    menuCustomLevels.TextHeight = CTMain.Font36.MeasureString("|").Y;
                    menuCustomLevels.TextSpacing = 0f;
                    menuCustomLevels.FitToVerticalArea(CTMain.TITLESAFEAREA.Y + 128, CTMain.TITLESAFEAREA.Bottom - 96, true);
                    // The rebuilt list starts inactive; only a transition from the settings menu
                    // or the official list opens it.
                    menuCustomLevels.Active = false;
                    menuCustomLevels.ContainsUnlockables = false;
                    customLevelsUpdated = false;
                }
            }
            // Menu updates
            if (menuCustomLevels.Active) { menuCustomLevels.Update(gameTime); msgChangeLevelViewOL.Visible = true; msgChangeLevelViewCL.Visible = false; }
            if (menuOfficialLevels.Active) { menuOfficialLevels.Update(gameTime); msgChangeLevelViewCL.Visible = true; msgChangeLevelViewOL.Visible = false; }
            if (!menuCustomLevels.Active && !menuOfficialLevels.Active) { msgChangeLevelViewCL.Visible = false; msgChangeLevelViewOL.Visible = false; }
            if (menuPowerups.Active) { menuPowerups.Update(gameTime); msgBack.Visible = true; }
            // While the settings menu is active its labels show, with bTimerNotScore picking the
            // score or time set for row 2; in any other state every settings label is hidden.
            if (menuMultiplayer.Active)
            {
                menuMultiplayer.Update(gameTime);
                msgPlayer1Name.Visible = true;
                msgPlayer2Name.Visible = true;
                msgBack.Visible = true;
                msgGametype1.Visible = msgGametype2.Visible = true;
                if (!bTimerNotScore)
                {
                    msgScoretype1.Visible = msgScoretype2.Visible = msgScoretype3.Visible = msgScoretype4.Visible = true;
                    msgTimetype1.Visible = msgTimetype2.Visible = msgTimetype3.Visible = false;
                }
                else
                {
                    msgScoretype1.Visible = msgScoretype2.Visible = msgScoretype3.Visible = msgScoretype4.Visible = false;
                    msgTimetype1.Visible = msgTimetype2.Visible = msgTimetype3.Visible = true;
                }
                msgGamespeed1.Visible = msgGamespeed2.Visible = msgGamespeed3.Visible = true;
            }
            else
            {
                msgPlayer1Name.Visible = false;
                msgPlayer2Name.Visible = false;
                msgGametype1.Visible = msgGametype2.Visible = false;
                msgScoretype1.Visible = msgScoretype2.Visible = msgScoretype3.Visible = msgScoretype4.Visible = false;
                msgTimetype1.Visible = msgTimetype2.Visible = msgTimetype3.Visible = false;
                msgGamespeed1.Visible = msgGamespeed2.Visible = msgGamespeed3.Visible = false;
            }
            // check to boot player 2 if his gamepad is unplugged
            if (CTMain.Player2Active)
            {
                // A joined P2 whose pad disconnects is dropped and the join prompt returns, which
                // also disables Start further down this Update.
                if (!CTMain.PadState2.IsConnected)
                {
                    CTMain.Player2Active = false;
                    msgPlayer2Name.Text = "(Press START)";
                    msgPlayer2Name.Position.X = CTMain.TITLESAFEAREA.Right - CTMain.TITLESAFEAREA.Width / 4f
                        - msgPlayer2Name.Font.MeasureString(msgPlayer2Name.Text).X / 2;
                }
            }
            // update player 1 stuff
            if (!CTMain.PadState.IsConnected && msgPlayer1Name.Text != "(Press START)")
            {
                // The text test keeps this from resetting and recentering on every frame while
                // P1's pad stays disconnected.
                msgPlayer1Name.Text = "(Press START)";
                msgPlayer1Name.Position.X = CTMain.TITLESAFEAREA.X + (CTMain.TITLESAFEAREA.Width / 4f)
                    - msgPlayer1Name.Font.MeasureString(msgPlayer1Name.Text).X / 2;
            }

            // Check for a P2 controller pressing START
            if (!CTMain.Player2Active)
            {
                // P2 joins from the first of the four pad indexes whose START is down, skipping
                // P1's index. Update returns right away, so the START that joined is not also
                // handled by the menu code below in the same frame.
                for (PlayerIndex im = PlayerIndex.One; im <= PlayerIndex.Four; im++)
                {
                    CTMain.GetPlayer[1] = GamePad.GetState(im);
                    if (CTMain.GetPlayer[1].IsButtonDown(Buttons.Start) && im != CTMain.IndexP1)
                    {
                        CTMain.IndexP2 = im;
                        CTMain.Player2Active = true;
                        CTMain.PadState2 = CTMain.GetPlayer[1];
                        InputManager.StoreInputStates();
                        return;
                    }
                }
            }
            // Check for a P1 controller pressing START
            if (!CTMain.PadState.IsConnected)
            {
                // If P1's pad is disconnected, the first pad other than P2's index pressing START
                // becomes P1, with the same early return.
                for (PlayerIndex yj = PlayerIndex.One; yj <= PlayerIndex.Four; yj++)
                {
                    CTMain.GetPlayer[0] = GamePad.GetState(yj);
                    if (CTMain.GetPlayer[0].IsButtonDown(Buttons.Start) && yj != CTMain.IndexP2)
                    {
                        CTMain.IndexP1 = yj;
                        CTMain.PadState = CTMain.GetPlayer[0];
                        InputManager.StoreInputStates();
                        return;
                    }
                }
            }
            // Get profiles for the debug mode
            if (msgPlayer1Name.Text == "Jalvavan" || msgPlayer1Name.Text == "(Press START)")
            {
                // Runs only while P1's label holds its initial text or the join prompt: with any
                // gamer signed in and P1's pad connected, it becomes the gamertag on P1's index,
                // or Guest if nobody is signed in there, and is recentered, after which this block
                // no longer runs.
                if (Gamer.SignedInGamers.Count > 0 && CTMain.PadState.IsConnected)
                {
                    // SignedInGamers is indexed by PlayerIndex, so a null entry means nobody is
                    // signed in on P1's controller.
                    SignedInGamer sig = Gamer.SignedInGamers[CTMain.IndexP1];
                    if (sig != null)
                    {
                        msgPlayer1Name.Text = CheckSupportedChars(sig.Gamertag);
                        sig.BeginGetProfile(new AsyncCallback(EndGetProfile1), sig);
                    }
                    else
                    {
                        // Not signed in but has controller
                        msgPlayer1Name.Text = "Guest";
                    }
                    msgPlayer1Name.Position.X = CTMain.TITLESAFEAREA.X + (CTMain.TITLESAFEAREA.Width / 4f)
                        - msgPlayer1Name.Font.MeasureString(msgPlayer1Name.Text).X / 2; // center the words
                }
            }
            // Same lookup for P2, keyed on P2's pad state and controller index.
            if (msgPlayer2Name.Text == "Jalvavan" || msgPlayer2Name.Text == "(Press START)")
            {
                if (Gamer.SignedInGamers.Count > 0 && CTMain.PadState2.IsConnected)
                {
                    SignedInGamer sig = Gamer.SignedInGamers[CTMain.IndexP2];
                    if (sig != null)
                    {
                        msgPlayer2Name.Text = CheckSupportedChars(sig.Gamertag);
                        sig.BeginGetProfile(new AsyncCallback(EndGetProfile2), sig);
                    }
                    else
                    {
                        msgPlayer2Name.Text = "Guest";
                    }
                    msgPlayer2Name.Position.X = CTMain.TITLESAFEAREA.Right - CTMain.TITLESAFEAREA.Width / 4f
                        - msgPlayer2Name.Font.MeasureString(msgPlayer2Name.Text).X / 2; // center the words
                }
            }

            // Can we start?
            if (!CTMain.PadState.IsConnected || !CTMain.PadState2.IsConnected || !CTMain.Player2Active)
            {
                // Start (row 6) is enabled only with both pads connected and P2 joined; the
                // Enabled tests keep the entry from being rewritten on every frame.
                if (menuMultiplayer.MenuEntryList[6].Enabled == true)
                {
                    // The entry is read out, changed and stored back into the list, as a
                    // value-type element needs for the change to stick.
                    MenuEntry me = menuMultiplayer.MenuEntryList[6];
                    me.Enabled = false;
                    menuMultiplayer.MenuEntryList[6] = me;
                }
            }
            else
            {
                if (menuMultiplayer.MenuEntryList[6].Enabled == false)
                {
                    MenuEntry me2 = menuMultiplayer.MenuEntryList[6];
                    me2.Enabled = true;
                    menuMultiplayer.MenuEntryList[6] = me2;
                }
            }

            // Exit if there is a messagebox
            if (CTHUD.CurrentMessageBox != null && CTHUD.CurrentMessageBox != CTLevelEditor.mboxLevelEditorInfo &&
                CTHUD.CurrentMessageBox.Visible) { return; }

            // Input polling
            padState[0] = CTMain.PadState;
            padState[1] = CTMain.PadState2;
            oldPadState[0] = CTMain.OldPadState;
            oldPadState[1] = CTMain.OldPadState2;
            // Return to if mid transition
            if (CTMain.bTransitioning) { return; }

            // When CTMain.IsOnPC is set only slot 0 is read, otherwise both players can drive the
            // menus; the keyboard keys are checked on every pass alongside the pad.
            for (int i = 0; i < (CTMain.IsOnPC ? 1 : 2); i++)
            {
                // Return
                if ((padState[i].IsButtonDown(Buttons.B) && !oldPadState[i].IsButtonDown(Buttons.B)) ||
                    (padState[i].IsButtonDown(Buttons.Back) && !oldPadState[i].IsButtonDown(Buttons.Back)) ||
                    CTMain.KeyState.IsKeyDown(Keys.Escape) && !CTMain.OldKeyState.IsKeyDown(Keys.Escape))
                {
                    // Back leaves each screen for its parent: settings return to the main menu,
                    // whose position is reset first, and the level and powerup lists return to
                    // settings. Leaving the powerup list also schedules a save of player progress,
                    // after its values may have changed.
                    if (menuMultiplayer.Active)
                    {
                        CTMainMenu.MainMenu.ResetPosition();
                        CTMain.StartMenuTransition(ref menuMultiplayer, ref CTMainMenu.MainMenu, GameState.MainMenu);
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        InputManager.StoreInputStates();
                    }
                    else if (menuCustomLevels.Active)
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        CTMain.StartMenuTransition(ref menuCustomLevels, ref menuMultiplayer);
                        InputManager.StoreInputStates();
                    }
                    else if (menuOfficialLevels.Active)
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        CTMain.StartMenuTransition(ref menuOfficialLevels, ref menuMultiplayer);
                        InputManager.StoreInputStates();
                    }
                    else if (menuPowerups.Active)
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        menuPowerups.ResetPosition();
                        CTMain.StartMenuTransition(ref menuPowerups, ref menuMultiplayer);
                        StorageHandler.ScheduleSavePlayerProgress();
                        InputManager.StoreInputStates();
                    }
                }
                // Left
                bLeftPressed = false;
                bRightPressed = false;
                // A left step needs the D-pad or arrow key to go from up to down, or the left
                // stick to cross -0.33 this frame; crossing is required, so holding the stick
                // gives one step. A right step works the same way, and A also counts as right.
                if (padState[i].IsButtonDown(Buttons.DPadLeft) && !oldPadState[i].IsButtonDown(Buttons.DPadLeft) ||
                    padState[i].ThumbSticks.Left.X < -0.33f && oldPadState[i].ThumbSticks.Left.X >= -0.33f ||
                    CTMain.KeyState.IsKeyDown(Keys.Left) && !CTMain.OldKeyState.IsKeyDown(Keys.Left)) { bLeftPressed = true; }
                // Right
                if (padState[i].IsButtonDown(Buttons.DPadRight) && !oldPadState[i].IsButtonDown(Buttons.DPadRight) ||
                    padState[i].IsButtonDown(Buttons.A) && !oldPadState[i].IsButtonDown(Buttons.A) ||
                    (padState[i].ThumbSticks.Left.X > 0.33f && oldPadState[i].ThumbSticks.Left.X <= 0.33f) ||
                    CTMain.KeyState.IsKeyDown(Keys.Right) && !CTMain.OldKeyState.IsKeyDown(Keys.Right)) { bRightPressed = true; }

                // Handle input while in multiplayer menu
                if (bLeftPressed || bRightPressed)
                {
                    if (menuMultiplayer.Active)
                    {
                        // Rows 0, 4 and 5 open screens, so sideways steps there make no click;
                        // every other row clicks on each step.
                        if (menuMultiplayer.CurrentSelection != 0 && menuMultiplayer.CurrentSelection != 4 && menuMultiplayer.CurrentSelection != 5)
                        {
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        }
                        // game mode selection
                        if (menuMultiplayer.CurrentSelection == 1)
                        {
                            // Left and right both flip the mode; row 2 is renamed to match and the
                            // mode labels swap colors. ScoreSelection and TimerSelection are kept,
                            // so switching back restores the earlier choice.
                            bTimerNotScore = !bTimerNotScore;
                            MenuEntry me = menuMultiplayer.MenuEntryList[2];
                            me.Text = bTimerNotScore ? "Time Limit" : "Score Limit";
                            menuMultiplayer.MenuEntryList[2] = me;
                            if (bTimerNotScore)
                            {
                                msgGametype2.Color = CTHUD.cMaroon;
                                msgGametype1.Color = CTHUD.cBlack;
                            }
                            else
                            {
                                msgGametype1.Color = CTHUD.cMaroon;
                                msgGametype2.Color = CTHUD.cBlack;
                            }
                        }
                        // score limit selection
                        if (menuMultiplayer.CurrentSelection == 2 && !bTimerNotScore)
                        {
                            // Steps wrap: left from 0 gives 3 and right from 3 gives 0; then only
                            // the chosen label is maroon.
                            if (bLeftPressed) { ScoreSelection--; }
                            if (bRightPressed) { ScoreSelection++; }
                            if (ScoreSelection > 3) { ScoreSelection = 0; }
                            if (ScoreSelection < 0) { ScoreSelection = 3; }
                            msgScoretype1.Color = ScoreSelection == 0 ? CTHUD.cMaroon : CTHUD.cBlack;
                            msgScoretype2.Color = ScoreSelection == 1 ? CTHUD.cMaroon : CTHUD.cBlack;
                            msgScoretype3.Color = ScoreSelection == 2 ? CTHUD.cMaroon : CTHUD.cBlack;
                            msgScoretype4.Color = ScoreSelection == 3 ? CTHUD.cMaroon : CTHUD.cBlack;
                        }
                        // time limit selection
                        if (menuMultiplayer.CurrentSelection == 2 && bTimerNotScore)
                        {
                            // Same wrap over three values: right from 2 gives 0 and left from 0
                            // gives 2.
                            if (bLeftPressed) { TimerSelection--; }
                            if (bRightPressed) { TimerSelection++; }
                            if (TimerSelection > 2) { TimerSelection = 0; }
                            if (TimerSelection < 0) { TimerSelection = 2; }
                            msgTimetype1.Color = TimerSelection == 0 ? CTHUD.cMaroon : CTHUD.cBlack;
                            msgTimetype2.Color = TimerSelection == 1 ? CTHUD.cMaroon : CTHUD.cBlack;
                            msgTimetype3.Color = TimerSelection == 2 ? CTHUD.cMaroon : CTHUD.cBlack;
                        }
                        // game speed selection
                        if (menuMultiplayer.CurrentSelection == 3)
                        {
                            // Speed wraps over 0 to 2 the same way as the time limit.
                            if (bLeftPressed) { SpeedSelection--; }
                            if (bRightPressed) { SpeedSelection++; }
                            if (SpeedSelection > 2) { SpeedSelection = 0; }
                            if (SpeedSelection < 0) { SpeedSelection = 2; }
                            msgGamespeed1.Color = SpeedSelection == 0 ? CTHUD.cMaroon : CTHUD.cBlack;
                            msgGamespeed2.Color = SpeedSelection == 1 ? CTHUD.cMaroon : CTHUD.cBlack;
                            msgGamespeed3.Color = SpeedSelection == 2 ? CTHUD.cMaroon : CTHUD.cBlack;
                        }
                    }
                    // Handle input in powerup menu
                    else if (menuPowerups.Active)
                    {
                        if (bLeftPressed)
                        {
                            // Powerup values stop at 0 and 3 instead of wrapping, and a click
                            // sounds only when the value actually moves.
                            if (CTMain.PlayerInfo.MP_Powerups[menuPowerups.CurrentSelection] > 0)
                            {
                                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                                CTMain.PlayerInfo.MP_Powerups[menuPowerups.CurrentSelection]--;
                            }
                        }
                        if (bRightPressed)
                        {
                            if (CTMain.PlayerInfo.MP_Powerups[menuPowerups.CurrentSelection] < 3) // change this value if number of frequency options change!
                            {
                                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                                CTMain.PlayerInfo.MP_Powerups[menuPowerups.CurrentSelection]++;
                            }
                        }
                    }
                }
                else
                {
                    bLeftPressed = false;
                    bRightPressed = false;
                }
                // Switch level view
                if (menuOfficialLevels.Active || menuCustomLevels.Active)
                {
                    // Either trigger crossing 0.1, or Page Down, swaps between the official and
                    // custom lists; which list is shown follows only which menu is Active, while
                    // selectedSource changes only when a level is chosen.
                    if (padState[i].Triggers.Right > 0.1f && oldPadState[i].Triggers.Right <= 0.1f ||
                        padState[i].Triggers.Left > 0.1f && oldPadState[i].Triggers.Left <= 0.1f ||
                        CTMain.KeyState.IsKeyDown(Keys.PageDown) && !CTMain.OldKeyState.IsKeyDown(Keys.PageDown))
                    {
                        if (menuOfficialLevels.Active)
                        {
                            CTMain.StartMenuTransition(ref menuOfficialLevels, ref menuCustomLevels);
                        }
                        else
                        {
                            CTMain.StartMenuTransition(ref menuCustomLevels, ref menuOfficialLevels);
                        }
                        InputManager.StoreInputStates();
                    }
                }
                // Select
                if (padState[i].IsButtonDown(Buttons.A) && !oldPadState[i].IsButtonDown(Buttons.A) ||
                    padState[i].IsButtonDown(Buttons.Start) && !oldPadState[i].IsButtonDown(Buttons.Start) ||
                    CTMain.KeyState.IsKeyDown(Keys.Enter) && !CTMain.OldKeyState.IsKeyDown(Keys.Enter))
                {
                    // Handle go to level selection while on the mp settings
                    if (menuMultiplayer.Active && menuMultiplayer.CurrentSelection == 4)
                    {
                        // Row 4 opens the list holding the current choice, so its check mark is in
                        // view on arrival.
                        if (selectedSource == 1)
                        {
                            CTMain.StartMenuTransition(ref menuMultiplayer, ref menuCustomLevels);
                        }
                        else
                        {
                            CTMain.StartMenuTransition(ref menuMultiplayer, ref menuOfficialLevels);
                        }
                        InputManager.StoreInputStates();
                    }
                    // Handle gotopowerups while on the mp settings
                    if (menuMultiplayer.Active && menuMultiplayer.CurrentSelection == 5)
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        CTMain.StartMenuTransition(ref menuMultiplayer, ref menuPowerups);
                        InputManager.StoreInputStates();
                    }
                    if (menuCustomLevels.Active)
                    {
                        // Choosing a list row only records the source and index used by Start and
                        // by Draw's check mark; one pair serves both lists, so choosing in one
                        // list clears the choice in the other.
                        MenuEntry me = menuCustomLevels.MenuEntryList[menuCustomLevels.CurrentSelection];
                        if (me.Text != "(Empty)")
                        {
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            selectedSource = 1;
                            selectedLevel = menuCustomLevels.CurrentSelection;
                            InputManager.StoreInputStates();
                        }
                    }
                    if (menuOfficialLevels.Active)
                    {
                        MenuEntry me2 = menuOfficialLevels.MenuEntryList[menuOfficialLevels.CurrentSelection];
                        if (me2.Text != "(Empty)")
                        {
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            selectedSource = 0;
                            selectedLevel = menuOfficialLevels.CurrentSelection;
                            InputManager.StoreInputStates();
                        }
                    }
                    // Instructions
                    if (menuMultiplayer.Active && menuMultiplayer.CurrentSelection == 0)
                    {
                        // Row 0 opens the instruction box; while it is visible the message box
                        // check above skips all menu input.
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        CTHUD.CurrentMessageBox = mboxInMP;
                    }
                    // Start acts only while row 6 is enabled, that is, with both pads joined.
                    if (menuMultiplayer.Active && menuMultiplayer.CurrentSelection == 6 && menuMultiplayer.MenuEntryList[menuMultiplayer.CurrentSelection].Enabled)
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        // make sure the selected custom level still exists
                        if (selectedSource == 1)
                        {
                            // If the chosen custom level's file is gone, Start returns without
                            // loading and without setting bTransitioning, so the press does
                            // nothing.
                            MenuEntry me = menuCustomLevels.MenuEntryList[selectedLevel];
                            bool bo = StorageHandler.FileExists(me.Text, true);
                            if (!bo) { return; }
                        }
                        // Load level for MP
                        if (selectedSource == 1 && Gamer.SignedInGamers[CTMain.IndexP1] != null)
                        {
                            MenuEntry me = menuCustomLevels.MenuEntryList[selectedLevel];
                            StorageHandler.ScheduleLoadLevel(me.Text, LoadLevelType.Custom, true); // set forMP
                        }
                        else if (selectedSource == 1 && Gamer.SignedInGamers[CTMain.IndexP1] == null) // is a Guest but has custom levels selected, change to campaign level to prevent crash
                        {
                            MenuEntry me = menuOfficialLevels.MenuEntryList[0];
                            StorageHandler.ScheduleLoadLevel(me.Text, LoadLevelType.Campaign, true);
                        }
                        else if (selectedSource == 0)
                        {
                            MenuEntry me = menuOfficialLevels.MenuEntryList[selectedLevel];
                            StorageHandler.ScheduleLoadLevel(me.Text, LoadLevelType.Campaign, true); // set forMP
                        }
                        else
                        {
                            // Reached only when selectedSource is neither 0 nor 1; the first
                            // official level is loaded.
                            StorageHandler.ScheduleLoadLevel(menuOfficialLevels.MenuEntryList[0].Text, LoadLevelType.Campaign, true);
                        }
                        // With bTransitioning set, later Updates return before the input loop, so
                        // no menu input is taken while the load is pending; this return also skips
                        // base.Update for the frame.
                        CTMain.bTransitioning = true;
                        return;
                    }
                }
            }
            base.Update(gameTime);
        }
        // Draw
        public override void Draw(GameTime gameTime)
        {
            // One sprite batch covers all screens; with BackToFront sorting, titles drawn at depth
            // 1 sit behind anything drawn at depth 0.
            CTMain.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, CTMain.stReadFromBuffer1, null);
            // Draw multiplayer menu (or when returning to it from a sub menu)
            if (menuMultiplayer.Active)
            {
                menuMultiplayer.Draw();
                // The settings title is skipped while any menu that leads here is still
                // transitioning out.
                if (!CTMainMenu.MainMenu.TransitionOut && !menuCustomLevels.TransitionOut && !menuOfficialLevels.TransitionOut &&
                    !menuPowerups.TransitionOut)
                {
                    tempVec.Y = 0f;
                    tempVec.X = 256f;
                    CTMain.SpriteBatch.Draw(CTHUD.texTitleMultiplayer, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0f,
                        CTHUD.vecTitleOrigin, 1f, SpriteEffects.None, 1f);
                }
                // Icons and name positions are set only while the menu is still: each name goes 96
                // pixels right of its icon and the two rows are 56 pixels apart, replacing the
                // centered X set elsewhere.
                if (!menuMultiplayer.Transitioning)
                {
                    tempVec.X = CTMain.TITLESAFEAREA.X + 16;
                    tempVec.Y = CTMain.TITLESAFEAREA.Y + 112;
                    CTMain.SpriteBatch.Draw(CTHUD.texIconP1mp, tempVec, CTHUD.cWhite);
                    msgPlayer1Name.Position.X = tempVec.X + 96f;
                    msgPlayer1Name.Position.Y = tempVec.Y + 8f;
                    tempVec.Y += 56;
                    CTMain.SpriteBatch.Draw(CTHUD.texIconP2mp, tempVec, CTHUD.cWhite);
                    msgPlayer2Name.Position.X = tempVec.X + 96f;
                    msgPlayer2Name.Position.Y = tempVec.Y + 8f;
                }
            }
            // Custom level select menu
            if (menuCustomLevels.Active)
            {
                if (!menuOfficialLevels.TransitionOut && !menuMultiplayer.TransitionOut)
                {
                    CTMain.SpriteBatch.Draw(CTHUD.texTitleMPcustom, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0f,
                        CTHUD.vecTitleOrigin, 1f, SpriteEffects.None, 1f);
                }
                menuCustomLevels.Draw();
                // The check mark sits at the right of the chosen row only in the list
                // selectedSource names, so selectedLevel must be a valid index into that list.
                if (selectedSource == 1 && !menuCustomLevels.Transitioning)
                {
                    tempVec.X = CTMain.TITLESAFEAREA.Right - 64;
                    tempVec.Y = menuCustomLevels.MenuEntryList[selectedLevel].Position.Y;
                    CTMain.SpriteBatch.Draw(CTHUD.texGood, tempVec, CTHUD.cWhite);
                }
            }
            // Official level select menu
            if (menuOfficialLevels.Active)
            {
                if (!menuCustomLevels.TransitionOut && !menuMultiplayer.TransitionOut)
                {
                    CTMain.SpriteBatch.Draw(CTHUD.texTitleMPofficial, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0f,
                        CTHUD.vecTitleOrigin, 1f, SpriteEffects.None, 1f);
                }
                menuOfficialLevels.Draw();
                if (selectedSource == 0 && !menuOfficialLevels.Transitioning)
                {
                    tempVec.X = CTMain.TITLESAFEAREA.Right - 64;
                    tempVec.Y = menuOfficialLevels.MenuEntryList[selectedLevel].Position.Y;
                    CTMain.SpriteBatch.Draw(CTHUD.texGood, tempVec, CTHUD.cWhite);
                }
            }
            // Powerup select menu
            if (menuPowerups.Active)
            {
                if (!menuMultiplayer.TransitionOut)
                {
                    CTMain.SpriteBatch.Draw(CTHUD.texTitlePowerups, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0f,
                        CTHUD.vecTitleOrigin, 1f, SpriteEffects.None, 1f);
                }
                menuPowerups.Draw();
                // Each of the 8 rows gets a right arrow when its value is below 3, a left arrow
                // when above 0, the value text between them, and for rows 1 to 7 a powerup icon at
                // the left; the selected row is maroon.
                if (!menuPowerups.Transitioning)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        tempVec.Y = menuPowerups.MenuEntryList[i].Position.Y + 8;
                        tempVec.X = CTMain.TITLESAFEAREA.Right - 64;
                        if (CTMain.PlayerInfo.MP_Powerups[i] < 3)
                        {
                            CTMain.SpriteBatch.Draw(CTHUD.texArrowRight, tempVec, i == menuPowerups.CurrentSelection ? CTHUD.cMaroon : CTHUD.cBlack);
                        }
                        tempVec.X = CTMain.TITLESAFEAREA.Right - 336;
                        if (CTMain.PlayerInfo.MP_Powerups[i] > 0)
                        {
                            CTMain.SpriteBatch.Draw(CTHUD.texArrowLeft, tempVec, i == menuPowerups.CurrentSelection ? CTHUD.cMaroon : CTHUD.cBlack);
                        }
                        tempVec.X = CTMain.TITLESAFEAREA.Right - 272;
                        tempVec.Y = menuPowerups.MenuEntryList[i].Position.Y + 8;
                        // Row 0 shows a frequency string and the rest rarity strings, both indexed
                        // by the stored value; a value of 2 reads 10 seconds on row 0 and Less
                        // Common on any other row.
                        CTMain.SpriteBatch.DrawString(CTMain.Font24, i == 0 ? strPUfrequency[CTMain.PlayerInfo.MP_Powerups[i]] :
                            strPUrarity[CTMain.PlayerInfo.MP_Powerups[i]], tempVec, i == menuPowerups.CurrentSelection ? CTHUD.cMaroon : CTHUD.cBlack);
                        if (i == 1) { rectPowerupFrame = CTIngame.rectPU_Fireball; }
                        if (i == 2) { rectPowerupFrame = CTIngame.rectPU_Laser; }
                        if (i == 3) { rectPowerupFrame = CTIngame.rectPU_Gravity; }
                        if (i == 4) { rectPowerupFrame = CTIngame.rectPU_Bomb; }
                        if (i == 5) { rectPowerupFrame = CTIngame.rectPU_Oil; }
                        if (i == 6) { rectPowerupFrame = CTIngame.rectPU_Shockwave; }
                        if (i == 7) { rectPowerupFrame = CTIngame.rectPU_Water; }
                        if (i > 0)
                        {
                            tempVec.X = CTMain.TITLESAFEAREA.X + 16;
                            tempVec.Y = menuPowerups.MenuEntryList[i].Position.Y + 24;
                            // The icon is cut from Debug style texture 56 with the row's rectangle
                            // and drawn at half scale around origin CTIngame.vec64.
                            CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelStyle.Debug, 56), tempVec, rectPowerupFrame,
                                CTHUD.cWhite, 0f, CTIngame.vec64, 0.5f, SpriteEffects.None, 0f);
                        }
                    }
                }
            }
            CTMain.SpriteBatch.End();
            base.Draw(gameTime);
        }
        #region OTHER ROUTINES (Check valid characters for MP names)
        /// <summary>
        /// Returns the name with each character Font24 has no glyph for replaced by '-', so the
        /// length is kept: a five-character name with one unsupported character comes back as five
        /// characters with a dash in that place. Every gamertag shown on this screen passes through
        /// here.
        /// </summary>
        private string CheckSupportedChars(string testval)
        {
            string finalstr = "";
            for (int i = 0; i < testval.Length; i++)
            {
                if (CTMain.Font24.Characters.Contains(testval[i]))
                {
                    finalstr += testval[i];
                    continue;
                }
                finalstr += "-";
            }
            return finalstr;
        }
        #endregion OTHER ROUTINES
    }
}
