/*
 * Runs the options screen as two menus that take turns being active: a main options menu of
 * drop-down boxes, scroll bars and a Remap button, and a key-remapping menu with one button per
 * control. Update and Draw each check which MenuSystem is Active and call the matching pair of
 * methods. Bloom, mouse sensitivity, volumes, profanity and flick inversion are copied into
 * CTMain.PlayerOptions or CTMain.PlayerInfo on the frame their widget reports ValueChanged. Full
 * screen and resolution are written only when the player leaves the screen, which also schedules
 * saves and starts the transition back to the main menu. PlayerOptionsInfo holds the stored
 * settings, and its key bindings are addressed by an index 0–7 in the remap menu's entry order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Holds the display, input and key-binding settings that the options screen reads at
    /// construction and writes back as the player changes them.
    /// </summary>
    public class PlayerOptionsInfo
    {
        /// <summary>
        /// Defaults to false, which the options constructor shows as selection 1, "Windowed", in
        /// the window drop-down.
        /// </summary>
        public bool FullScreen;
        /// <summary>
        /// X is the aspect-ratio list index and Y the index within that aspect's resolution list.
        /// Traced through the options constructor, (1,3) selects "16:9 Widescreen" and then "1280 x
        /// 720 (Native)".
        /// </summary>
        public Point Resolution = new Point(1,3);
        /// <summary>
        /// Overwritten with the mouse scroll bar's CurrentValue whenever that bar changes.
        /// </summary>
        public float MouseSensitivity = 4;
        /// <summary>
        /// Shown as drop-down selection 0 when true and 1 when false.
        /// </summary>
        public bool BloomEnabled = true;
        // Inputs.
        public Keys KeyLeft = Keys.A;
        public Keys KeyRight = Keys.D;
        public Keys KeyHold = Keys.S;
        public Keys KeyPreview = Keys.Q;
        public Keys KeyGhost = Keys.E;
        public Keys KeyEndLevel = Keys.F;
        public Keys KeyRestartLevel = Keys.R;
        public Keys KeyPrecision = Keys.Space;

        /// <summary>
        /// Index order follows the remap menu entries: 0 Left, 1 Right, 2 Hold, 3 Precision, 4
        /// Preview, 5 Ghost, 6 End Level, 7 Restart Level. Any other index falls back to KeyLeft,
        /// so an out-of-range caller silently reads the Move Left binding.
        /// </summary>
        public Keys GetKey(int i)
        {
            if (i == 0) return KeyLeft;
            if (i == 1) return KeyRight;
            if (i == 2) return KeyHold;
            if (i == 3) return KeyPrecision;
            if (i == 4) return KeyPreview;
            if (i == 5) return KeyGhost;
            if (i == 6) return KeyEndLevel;
            if (i == 7) return KeyRestartLevel;
            return KeyLeft;
        }

        /// <summary>
        /// Uses the same index order as GetKey. An index outside 0–7 matches no branch and changes
        /// nothing.
        /// </summary>
        public void SetKey(int i, Keys key)
        {
            if (i == 0)
            {
                KeyLeft = key;
                return;
            }
            if (i == 1)
            {
                KeyRight = key;
                return;
            }
            if (i == 2)
            {
                KeyHold = key;
                return;
            }
            if (i == 3)
            {
                KeyPrecision = key;
                return;
            }
            if (i == 4)
            {
                KeyPreview = key;
                return;
            }
            if (i == 5)
            {
                KeyGhost = key;
                return;
            }
            if (i == 6)
            {
                KeyEndLevel = key;
                return;
            }
            if (i == 7)
            {
                KeyRestartLevel = key;
                return;
            }
        }
    }
    /// <summary>
    /// A game component that owns every widget of both option menus and moves the player's choices
    /// into the shared CTMain settings objects.
    /// </summary>
    public class CTOptionsPC : DrawableGameComponent
    {
        /// <summary>
        /// Builds both menus first, because every drop-down, scroll bar and button placed below
        /// takes its Y from a menu entry's computed Position.
        /// </summary>
        public CTOptionsPC(Game game) : base(game) 
        {
            // Setup main options menu.
            menuOptions = new MenuSystem(11);
            menuOptions.MenuEntryList.Add(new MenuEntry("Display Aspect Ratio"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Display Resolution"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Display Window"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Bloom Lighting"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Mouse Sensitivity"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Sound FX Volume"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Music Volume"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Critter Volume"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Profanity Level"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Invert Flick Controls?"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Controls"));
            menuOptions.SpriteFont = CTMain.Font24;
            menuOptions.OffsetX = CTMain.TITLESAFEAREA.X + 32;
            menuOptions.TextSpacing = -2f;
            // Entry positions are recomputed after fitting the list into the title-safe band.
            // Everything later in the constructor reads them, so this must stay ahead of the
            // widget placement.
            menuOptions.UpdateEntryPositions();
            menuOptions.FitToVerticalArea(CTMain.TITLESAFEAREA.Y + 128, CTMain.TITLESAFEAREA.Bottom - 48, false);
            menuOptions.UpdateEntryPositions();
            // As a static list, the menu is updated only while it is transitioning (see
            // UpdateOptions), and the widgets take the input instead.
            menuOptions.StaticList = true;
            // Setup key config menu.
            decoyMenu = new MenuSystem(8);
            decoyMenu.Active = false;
            decoyMenu.SpriteFont = CTMain.Font24;
            decoyMenu.MenuEntryList.Add(new MenuEntry("Move Left"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("Move Right"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("Hold/Drag Objects"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("Precision Aiming"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("View Preview of Flick"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("View Ghost of Last Flick"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("Manually End Level"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("Manually Restart Level"));
            decoyMenu.OffsetX = CTMain.TITLESAFEAREA.X + 32;
            // The row height comes from measuring a string with a tall capital and a descender, so
            // rows fit the font's full vertical extent.
            decoyMenu.TextHeight = decoyMenu.SpriteFont.MeasureString("Ig").Y;
            decoyMenu.TextSpacing = 24f;
            decoyMenu.FitToVerticalArea(CTMain.TITLESAFEAREA.Y + 64f, CTMain.TITLESAFEAREA.Bottom, false);
            decoyMenu.UpdateEntryPositions();
            decoyMenu.StaticList = true;

            // The left edge of a value column: the width of the widest profanity label in Font36,
            // plus 96 px, back from the title-safe right edge.
            arrowL = CTMain.TITLESAFEAREA.Right - 96f - CTMain.Font36.MeasureString("Low Sodium.").X;
            vecProfanity[0].Y = vecProfanity[1].Y = vecProfanity[2].Y = menuOptions.MenuEntryList[3].Position.Y;
            // Centres each label in the span from arrowL to 64 px inside the right edge. The
            // span's midpoint is taken and half of that label's measured width is subtracted.
            vecProfanity[0].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64f - arrowL) / 2f - CTMain.Font36.MeasureString("No MSG.").X / 2f;
            vecProfanity[1].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64f - arrowL) / 2f - CTMain.Font36.MeasureString("Low Sodium.").X / 2f;
            vecProfanity[2].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64f - arrowL) / 2f - CTMain.Font36.MeasureString("Salty.").X / 2f;
            strInvert[0] = "Off";
            strInvert[1] = "Player 1 Only";
            strInvert[2] = "Player 2 Only";
            strInvert[3] = "Both Players";
            // All four inversion labels share one Y, so they occupy the same spot and differ only
            // in X centring.
            vecInvert[0].Y = vecInvert[1].Y = vecInvert[2].Y = vecInvert[3].Y = menuOptions.MenuEntryList[4].Position.Y;
            vecInvert[0].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64f - arrowL) / 2f - CTMain.Font36.MeasureString("Off").X / 2f;
            vecInvert[1].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64f - arrowL) / 2f - CTMain.Font36.MeasureString("Player 1 Only").X / 2f;
            vecInvert[2].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64f - arrowL) / 2f - CTMain.Font36.MeasureString("Player 2 Only").X / 2f;
            vecInvert[3].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64f - arrowL) / 2f - CTMain.Font36.MeasureString("Both Players").X / 2f;
            vecVibration[0].Y = vecVibration[1].Y = menuOptions.MenuEntryList[5].Position.Y;
            vecVibration[1].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64f - arrowL) / 2f - CTMain.Font36.MeasureString("On").X / 2f;
            vecVibration[0].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64f - arrowL) / 2f - CTMain.Font36.MeasureString("Off").X / 2f;

            // The back prompt is clickable in pink and registered with the HUD so it is drawn
            // there rather than in this component's Draw.
            msgBack.MakeClickable(CTHUD.cPink);
            msgBack2.MakeClickable(CTHUD.cPink);
            CTHUD.AddMessage(msgBack);

            // Raised 48 px above its bottom-anchored position and outlined in black.
            msgDisplayChanged.Position.Y -= 48;
            msgDisplayChanged.AddOutline(1f, CTHUD.cBlack);
            CTHUD.AddMessage(msgDisplayChanged);

            // Populate drop down boxes.

            strProfanity[0] = "No MSG.";
            strProfanity[1] = "Low Sodium.";
            strProfanity[2] = "Salty.";
            strVibration[0] = "Off";
            strVibration[1] = "On";

            dropAspectRatio.AddEntry("4:3 Normal");
            dropAspectRatio.AddEntry("16:9 Widescreen");
            dropAspectRatio.AddEntry("16:10 Widescreen");
            // The argument is the padding added to the longest entry's width.
            dropAspectRatio.SetWidthToLongestEntry(48);
            dropAspectRatio.Position = new Vector2(0f, menuOptions.MenuEntryList[0].Position.Y);

            dropResolution[0] = new DropDownBox(CTMain.Font18);
            dropResolution[0].AddEntry("640 x 480");
            dropResolution[0].AddEntry("800 x 600");
            dropResolution[0].AddEntry("1024 x 768");
            dropResolution[0].AddEntry("1152 x 864");
            dropResolution[0].AddEntry("1280 x 960 (Native)");
            dropResolution[0].AddEntry("1600 x 1200");

            dropResolution[1] = new DropDownBox(CTMain.Font18);
            dropResolution[1].AddEntry("640 x 360");
            dropResolution[1].AddEntry("960 x 540");
            dropResolution[1].AddEntry("1024 x 576");
            dropResolution[1].AddEntry("1280 x 720 (Native)");
            dropResolution[1].AddEntry("1600 x 900");
            dropResolution[1].AddEntry("1920 x 1080");

            dropResolution[2] = new DropDownBox(CTMain.Font18);
            dropResolution[2].AddEntry("768 x 480");
            dropResolution[2].AddEntry("1024 x 640");
            dropResolution[2].AddEntry("1280 x 800 (Native)");
            dropResolution[2].AddEntry("1440 x 900");
            dropResolution[2].AddEntry("1680 x 1050");
            dropResolution[2].AddEntry("1920 x 1200");
            // All three resolution lists sit on the same row. UpdateOptions makes only the list
            // for the current aspect ratio visible, so they never show together.
            for (int i = 0; i < 3; i++)
            {
                dropResolution[i].SetWidthToLongestEntry(48);

                dropResolution[i].Position = new Vector2(0f, menuOptions.MenuEntryList[1].Position.Y);
            }

            dropWindowed.AddEntry("Full Screen");
            dropWindowed.AddEntry("Windowed");
            dropWindowed.SetWidthToLongestEntry(64);
            dropWindowed.Position = new Vector2(0f, menuOptions.MenuEntryList[2].Position.Y);

            dropBloom.AddEntry("Enabled (Default)");
            dropBloom.AddEntry("Disabled");
            dropBloom.Position = new Vector2(0f, menuOptions.MenuEntryList[3].Position.Y);

            dropBloom.SetWidthToLongestEntry(48);
            // -- Extend all down boxes to match.
            dropAspectRatio.Width = dropResolution[1].Width = dropResolution[2].Width = dropWindowed.Width = dropBloom.Width = dropResolution[0].Width;
            // Right-aligns the column 32 px inside the title-safe area; the other boxes copy this
            // X on the next line.
            dropAspectRatio.Position.X = CTMain.TITLESAFEAREA.Right - dropAspectRatio.Width - 32;
            dropResolution[0].Position.X = dropResolution[1].Position.X = dropResolution[2].Position.X = dropWindowed.Position.X = dropBloom.Position.X = dropAspectRatio.Position.X;


            dropProfanity.AddEntry("No MSG (Nobody will be offended)");
            dropProfanity.AddEntry("Low Sodium (God might get offended)");
            dropProfanity.AddEntry("Salty (Your parents will be offended)");
            dropProfanity.SetWidthToLongestEntry(48);
            // Sized to its own longer entries rather than the shared column width. It is placed
            // against the right edge and centred vertically on the Profanity Level row using
            // measured text height minus half the box height.
            dropProfanity.Position = new Vector2(CTMain.TITLESAFEAREA.Right - dropProfanity.Width - 32, menuOptions.MenuEntryList[8].Position.Y + menuOptions.SpriteFont.MeasureString(menuOptions.MenuEntryList[7].Text).Y / 2f - dropProfanity.Height / 2f);

            dropFlick.AddEntry("No (Default)");
            dropFlick.AddEntry("Yes");
            // The flick box joins the shared column width and X, but takes its Y from the Invert
            // entry's row.
            dropFlick.Width = dropAspectRatio.Width;
            dropFlick.Position.X = dropAspectRatio.Position.X;
            dropFlick.Position.Y = menuOptions.MenuEntryList[9].Position.Y + menuOptions.SpriteFont.MeasureString(menuOptions.MenuEntryList[8].Text).Y / 2f - dropProfanity.Height / 2f;
            // Button.

            cmdRemap.Position.Y = menuOptions.MenuEntryList[menuOptions.MenuEntryList.Count - 1].Position.Y;
            // Right-aligns the Remap button with the right edge of the flick box on the last menu
            // row.
            cmdRemap.Position.X = dropFlick.Position.X + dropFlick.Width - cmdRemap.Width;

            // One button per remap entry; index i here is the same index passed to GetKey and
            // SetKey.
            for (int i = 0; i < cmdKeys.Length; i++)
            {
                cmdKeys[i] = new MenuButton(CTMain.Font18, "", CTHUD.cWhite);
                cmdKeys[i].Position.X = CTMain.TITLESAFEAREA.Right - cmdKeys[i].Width - 64;
                // Vertically centres each button on its remap entry's text line: half the entry
                // text height minus half the button height.
                cmdKeys[i].Position.Y = decoyMenu.MenuEntryList[i].Position.Y + decoyMenu.SpriteFont.MeasureString(decoyMenu.MenuEntryList[i].Text).Y / 2f - cmdKeys[i].Height / 2f;
                cmdKeys[i].Visible = true;
                // Sticky buttons stay pressed after a click until Unstick is called, which
                // UpdateRemapping does once a key has been read.
                cmdKeys[i].IsSticky = cmdKeys[i].UnstickManually = true;
            }

            msgBack2.Position.Y += 64;
            // Current BaseState to default selections.
            dropAspectRatio.CurrentSelection = CTMain.PlayerOptions.Resolution.X;
            dropResolution[dropAspectRatio.CurrentSelection].CurrentSelection = CTMain.PlayerOptions.Resolution.Y;
            dropBloom.CurrentSelection = (CTMain.PlayerOptions.BloomEnabled ? 0 : 1);
            if (CTMain.PlayerOptions.FullScreen)
                dropWindowed.CurrentSelection = 0;
            else
                dropWindowed.CurrentSelection = 1;
            // Setup scroll bars.
            barMouse = new ScrollBar(ScrollBarType.Horizontal, 0, 8, 1, new Rectangle((int)dropAspectRatio.Position.X + 4, (int)(menuOptions.MenuEntryList[4].Position.Y + menuOptions.SpriteFont.MeasureString(menuOptions.MenuEntryList[4].Text).Y / 2f - (dropAspectRatio.Height - 8) / 2f), dropAspectRatio.Width - 8, dropAspectRatio.Height - 8));
            barSFX = new ScrollBar(ScrollBarType.Horizontal, 0, 10, 1, new Rectangle((int)dropAspectRatio.Position.X + 4, (int)(menuOptions.MenuEntryList[5].Position.Y + menuOptions.SpriteFont.MeasureString(menuOptions.MenuEntryList[5].Text).Y / 2f - (dropAspectRatio.Height - 8) / 2f), dropAspectRatio.Width - 8, dropAspectRatio.Height - 8));
            barMusic = new ScrollBar(ScrollBarType.Horizontal, 0, 10, 1, new Rectangle((int)dropAspectRatio.Position.X + 4, (int)(menuOptions.MenuEntryList[6].Position.Y + menuOptions.SpriteFont.MeasureString(menuOptions.MenuEntryList[6].Text).Y / 2f - (dropAspectRatio.Height - 8) / 2f), dropAspectRatio.Width - 8, dropAspectRatio.Height - 8));
            barVoice = new ScrollBar(ScrollBarType.Horizontal, 0, 10, 1, new Rectangle((int)dropAspectRatio.Position.X + 4, (int)(menuOptions.MenuEntryList[7].Position.Y + menuOptions.SpriteFont.MeasureString(menuOptions.MenuEntryList[7].Text).Y / 2f - (dropAspectRatio.Height - 8) / 2f), dropAspectRatio.Width - 8, dropAspectRatio.Height - 8));
        }

        /// <summary>
        /// Both checks run independently, so if both menus are active at once, both are updated in
        /// the same frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (menuOptions.Active)
                UpdateOptions(gameTime);
            if (decoyMenu.Active)
                UpdateRemapping(gameTime);
        }

        /// <summary>
        /// Shows the main back prompt, runs the widgets, commits changed settings and handles
        /// leaving or opening the remap menu.
        /// </summary>
        void UpdateOptions(GameTime gameTime)
        {
            if (!msgBack.Visible) 
                msgBack.Visible = true;
            if (msgBack2.Visible)
                msgBack2.Visible = false;
            cmdRemap.Visible = true;
            // The menu itself only advances during transitions, because it is a static list.
            if (menuOptions.Transitioning) menuOptions.Update(gameTime);
            // Hides all three resolution lists and then shows only the one indexed by the current
            // aspect selection.
            for (int i = 0; i < 3; i++) { dropResolution[i].Visible = false; if (i == dropAspectRatio.CurrentSelection) dropResolution[i].Visible = true; }
            // The Remap button and the scroll bars take no input while any drop-down list is open.
            if (DropDownBox.OpenBox == null)
                cmdRemap.Update(gameTime);
            dropFlick.Update(gameTime);
            dropProfanity.Update(gameTime);
            if (DropDownBox.OpenBox == null)
            {
                barVoice.Update();
                barMusic.Update();
                barSFX.Update();
                barMouse.Update();
            }
            dropBloom.Update(gameTime);
            dropWindowed.Update(gameTime);
            dropResolution[dropAspectRatio.CurrentSelection].Update(gameTime);
            dropAspectRatio.Update(gameTime);

            // A change to resolution, aspect or window mode cannot take effect immediately. The
            // first such change shows the restart notice, and the flag keeps it from being raised
            // again.
            if (dropResolution[dropAspectRatio.CurrentSelection].ValueChanged || dropAspectRatio.ValueChanged || dropWindowed.ValueChanged)
            {
                if (!DisplaySettingsChanged)
                {
                    msgDisplayChanged.Visible = true;
                    DisplaySettingsChanged = true;
                }
            }



            // Selection 0 is "Enabled", so it maps to true and selection 1 to false.
            if (dropBloom.ValueChanged) CTMain.PlayerOptions.BloomEnabled = (dropBloom.CurrentSelection == 0 ? true : false);
            if (barMouse.ValueChanged) CTMain.PlayerOptions.MouseSensitivity = barMouse.CurrentValue;

            if (barSFX.ValueChanged) CTMain.PlayerInfo.VolumeSoundFX = barSFX.CurrentValue;
            // MusicVolumeUpdated is a static flag raised here and not cleared in this class; it
            // marks a music volume change for other code to read.
            if (barMusic.ValueChanged) { CTMain.PlayerInfo.VolumeMusic = barMusic.CurrentValue; MusicVolumeUpdated = true; }
            if (barVoice.ValueChanged) CTMain.PlayerInfo.VolumeVoice = barVoice.CurrentValue;
            if (dropProfanity.ValueChanged) CTMain.PlayerInfo.Profanity = dropProfanity.CurrentSelection;
            if (dropFlick.ValueChanged) CTMain.PlayerInfo.Invert = dropFlick.CurrentSelection;
            // Leaves on a click of the back prompt, or on B or Escape pressed this frame but not
            // in the previous frame, so a held key triggers only once.
            if (msgBack.WasClicked || (CTMain.PadState.IsButtonDown(Buttons.B) && !CTMain.OldPadState.IsButtonDown(Buttons.B)) || (CTMain.KeyState.IsKeyDown(Keys.Escape) && !CTMain.OldKeyState.IsKeyDown(Keys.Escape)))
            {
                if (dropWindowed.CurrentSelection == 0) CTMain.PlayerOptions.FullScreen = true;
                else CTMain.PlayerOptions.FullScreen = false;
                // Packs the committed choice in the same (aspect, resolution) index form that the
                // constructor reads back.
                CTMain.PlayerOptions.Resolution = new Point(dropAspectRatio.CurrentSelection, dropResolution[dropAspectRatio.CurrentSelection].CurrentSelection);

                StorageHandler.ScheduleSavePlayerOptions();
                while (StorageHandler.SaveInProcess) ;
                StorageHandler.ScheduleSavePlayerProgress();
                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                CTMainMenu.MainMenu.ResetPosition();
                menuOptions.ResetPosition();
                InputManager.StoreInputStates();
                // Returns to the main menu after both menus have been reset to their start
                // positions.
                CTMain.StartMenuTransition(ref menuOptions, ref CTMainMenu.MainMenu, GameState.MainMenu);
            }

            if (cmdRemap.WasClicked)
            {
                // The click flag is cleared before the transition so it does not fire again on a
                // later frame.
                cmdRemap.ResetWasClicked();
                CTMain.StartMenuTransition(ref menuOptions, ref decoyMenu);
            }
        }

        /// <summary>
        /// Two modes share this method. While readingKeys holds a binding index, it waits for a key
        /// press and returns. Otherwise it updates the key buttons and the back action.
        /// </summary>
        void UpdateRemapping(GameTime gameTime)
        {
            msgDisplayChanged.Visible = false;
            msgBack2.Visible = true;
            cmdRemap.Visible = false;
            if (readingKeys > -1)
            {
                Keys[] keys = CTMain.KeyState.GetPressedKeys();
                // Binds the first pressed key and relabels its button. If another binding now uses
                // the same key, that binding gets the old key, so the two are swapped. Example:
                // Left=A and Right=D; remapping Left to D leaves Left=D and Right=A. Escape and
                // None are never bound.
                if (keys.Length > 0 && keys[0] != Keys.Escape && keys[0] != Keys.None) { CTMain.PlayerOptions.SetKey(readingKeys, keys[0]); cmdKeys[readingKeys].Text = keys[0].ToString(); for (int i = 0; i < cmdKeys.Length; i++) if (i != readingKeys && CTMain.PlayerOptions.GetKey(i) == CTMain.PlayerOptions.GetKey(readingKeys)) { CTMain.PlayerOptions.SetKey(i, oldKey); cmdKeys[i].Text = oldKey.ToString(); break; } }
                else if (keys.Length > 0 && keys[0] == Keys.Escape) { cmdKeys[readingKeys].Text = oldKey.ToString(); }
                // Any key press ends the capture and releases the sticky button. Because the
                // method returns here, the back check below does not see that same press.
                if (keys.Length > 0) { cmdKeys[readingKeys].Unstick(); readingKeys = -1; }

                return;
            }
            if (decoyMenu.Transitioning) decoyMenu.Update(gameTime);
            for (int i = 0; i < cmdKeys.Length; i++)
            {
                cmdKeys[i].Update(gameTime);
                // Records the current binding for a possible swap or cancel, shows the prompt and
                // enters capture mode. The return stops the other buttons being updated this
                // frame.
                if (cmdKeys[i].WasClicked) { oldKey = CTMain.PlayerOptions.GetKey(i); cmdKeys[i].ResetWasClicked(); cmdKeys[i].Text = "(Press any key)"; readingKeys = i; return; }
            }

            // Leaving the remap menu listens only for the back prompt or an Escape press this
            // frame, saves the options and transitions back to the main options menu.
            if (msgBack.WasClicked || (CTMain.KeyState.IsKeyDown(Keys.Escape) && !CTMain.OldKeyState.IsKeyDown(Keys.Escape)))
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                StorageHandler.ScheduleSavePlayerOptions();
                CTMain.StartMenuTransition(ref decoyMenu, ref menuOptions);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (menuOptions.Active)
                DrawOptionMenu(gameTime);
            if (decoyMenu.Active)
                DrawRemapping(gameTime);
        }

        void DrawRemapping(GameTime gameTime)
        {
            // Draws the remap screen in one sprite batch. The key buttons are hidden while any
            // menu transition runs.
            CTMain.SpriteBatch.Begin();

            decoyMenu.Draw();
            // The remap title is skipped while the options menu reports TransitionOut.
            if (!menuOptions.TransitionOut) CTMain.SpriteBatch.Draw(CTHUD.texTitleRemappingControls, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0f, CTHUD.vecTitleOrigin, 1f, SpriteEffects.None, 1f);
            
            if(!CTMain.MenuTransitioning) for (int i = 0; i < cmdKeys.Length; i++) cmdKeys[i].Draw();


            CTMain.SpriteBatch.End();
        }

        void DrawOptionMenu(GameTime gameTime)
        {
            // Drawing order sets layering: the widgets draw after the menu, and an open drop-down
            // list draws last so its list appears over the other controls.
            CTMain.SpriteBatch.Begin();

            menuOptions.Draw();

            // The options title is skipped while the remap menu reports TransitionOut.
            if (!decoyMenu.TransitionOut) CTMain.SpriteBatch.Draw(CTHUD.texTitleOptions, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0f, CTHUD.vecTitleOrigin, 1f, SpriteEffects.None, 1f);
            // During a transition only the menu and title draw. The batch must still be ended
            // before returning because Begin was already called.
            if (CTMain.MenuTransitioning) { CTMain.SpriteBatch.End(); return; }


            // Other options individually placed options.
            barMouse.Draw();
            barSFX.Draw();
            barVoice.Draw();
            barMusic.Draw();

            dropAspectRatio.Draw(gameTime);
            // Only the resolution list for the current aspect ratio is drawn.
            dropResolution[dropAspectRatio.CurrentSelection].Draw(gameTime);
            dropWindowed.Draw(gameTime);
            dropProfanity.Draw(gameTime);
            dropFlick.Draw(gameTime);
            dropBloom.Draw(gameTime);

            cmdRemap.Draw();
            if (DropDownBox.OpenBox != null)
                DropDownBox.OpenBox.Draw(gameTime);
            CTMain.SpriteBatch.End();
        }

        public MenuSystem menuOptions;
        public MenuSystem decoyMenu;
        /// <summary>
        /// Set on the first display change and not cleared here, so the restart notice is made
        /// visible only once per instance.
        /// </summary>
        bool DisplaySettingsChanged = false;

        public DropDownBox dropAspectRatio = new DropDownBox(CTMain.Font18);
        /// <summary>
        /// One resolution list per aspect-ratio entry, indexed by dropAspectRatio.CurrentSelection.
        /// </summary>
        public DropDownBox[] dropResolution = new DropDownBox[3];
        public DropDownBox dropWindowed = new DropDownBox(CTMain.Font18);
        public DropDownBox dropBloom = new DropDownBox(CTMain.Font18);
        MessageBox mboxDisplayChanged = new MessageBox("You must restart the game to finalize changes to the display setting. Yes, it's a pain in the ass. Sorry.", CTMain.Font36, MessageBoxPrompt.Okay, 640, 480);
        Message msgDisplayChanged = new Message("Restart the game to finalize display setting changes.", CTMain.Font18, CTHUD.cRed, 0f, HorizontalPosition.Center, VerticalPosition.Bottom);
        public DropDownBox dropProfanity = new DropDownBox(CTMain.Font18);
        public DropDownBox dropFlick = new DropDownBox(CTMain.Font18);
        MenuButton cmdRemap = new MenuButton(CTMain.Font18, "Remap", CTHUD.cWhite);
        Message msgBack = new Message("[Es] Previous Menu  ", CTMain.Font24, CTHUD.cDarkGray, 0f, HorizontalPosition.Left, VerticalPosition.Bottom);
        Message msgBack2 = new Message("[Es] Previous Menu  ", CTMain.Font24, CTHUD.cDarkGray, 0f, HorizontalPosition.Left, VerticalPosition.Bottom);

        Vector2[] vecProfanity = new Vector2[3];
        string[] strProfanity = new string[3];
        bool[] bProfanityEnabled = new bool[3];
        Vector2[] vecVibration = new Vector2[2];
        string[] strVibration = new string[2];
        Vector2[] vecInvert = new Vector2[4];
        string[] strInvert = new string[4];
        public ScrollBar barMouse;
        public ScrollBar barSFX;
        public ScrollBar barMusic;
        public ScrollBar barVoice;
        /// <summary>
        /// Static, so the key buttons are shared by all instances. Index i matches the remap entry
        /// i and PlayerOptionsInfo key index i.
        /// </summary>
        public static MenuButton[] cmdKeys = new MenuButton[8];

        Vector2 vec2 = new Vector2(2, 2);
        Vector2 vecVolumeNumber = new Vector2(CTMain.TITLESAFEAREA.Right - 64f, 0f);
        Vector2 vecRectPosition = new Vector2(-192f, 0f);
        Rectangle rectVolumeDraw = new Rectangle(0, 0, 128, 64);

        /// <summary>
        /// Computed in the constructor from the profanity label width. It is the left bound used to
        /// centre the profanity, inversion and vibration labels.
        /// </summary>
        float arrowL = 0;

        public static PlayerStoredInfo oldPlayerInfo = new PlayerStoredInfo();
        public static bool MusicVolumeUpdated = false;
        /// <summary>
        /// -1 means no key is being captured; 0–7 is the binding index waiting for a key press.
        /// </summary>
        int readingKeys = -1;
        /// <summary>
        /// The binding held before the capture started. It is restored on Escape and given to any
        /// binding that clashes with the new key.
        /// </summary>
        Keys oldKey;
    }
}
