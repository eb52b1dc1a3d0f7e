/*
 * Runs the options screen as a drawable game component, editing the settings held in
 * CTMain.PlayerInfo. The constructor builds a seven-entry menu and fits it to the title safe area.
 * It then uses the final entry positions to work out, once, where each option's value text goes.
 * Update reacts only to the frame on which a button, key or stick first changes, by comparing the
 * current pad and key states with the old ones. It cycles the selected setting with wrap-around,
 * and on B or Escape it schedules a save and starts the transition back to the main menu. Draw
 * renders the menu, the title, the volume bars, the arrows and the current value strings with drop
 * shadows, hiding the values while a menu transition is running.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// A game component whose static menuOptions and MusicVolumeUpdated are public, so other
    /// classes can reach the menu and the music-volume flag.
    /// </summary>
    public class CTOptions : DrawableGameComponent
    {
        /// <summary>
        /// Passed by ref to CTMain.StartMenuTransition. Its entry order fixes the indices used
        /// throughout: 0 to 2 are volumes, 3 profanity, 4 invert, 5 vibration, 6 storage device.
        /// </summary>
        public static MenuSystem menuOptions;
        public static PlayerStoredInfo oldPlayerInfo = new PlayerStoredInfo();
        private Vector2 tempVec;
        /// <summary>
        /// Left edge of the value column. It is set 96 pixels plus the width of the widest
        /// profanity label in from the right of the title safe area. The left arrows are drawn 32
        /// pixels to its left.
        /// </summary>
        private float arrowL;

        /// <summary>
        /// Registered with the HUD once in the constructor. Update sets it visible again on any
        /// frame it has been hidden.
        /// </summary>
        private Message msgBack = new Message("[BB] Previous Menu  ", CTMain.Font24, CTHUD.cDarkGray,
                                0.0f, HorizontalPosition.Right, VerticalPosition.Bottom);
        /// <summary>
        /// Precomputed X positions, one per possible value, so each value string is centred in its
        /// column without measuring text every frame.
        /// </summary>
        private Vector2[] vecProfanity = new Vector2[3];
        private Vector2[] vecVibration = new Vector2[2];
        private Vector2[] vecInvert = new Vector2[4];
        /// <summary>
        /// Drop-shadow offset: each shadow is drawn 2 pixels right and 2 pixels down from its text.
        /// </summary>
        private Vector2 vec2 = new Vector2(2f, 2f);
        /// <summary>
        /// X sits 64 pixels in from the safe-area right edge. Draw overwrites Y for every volume
        /// row.
        /// </summary>
        private Vector2 vecVolumeNumber = new Vector2(CTMain.TITLESAFEAREA.Right - 64, 0);
        /// <summary>
        /// The volume bar is drawn 192 pixels left of the volume number.
        /// </summary>
        private Vector2 vecRectPosition = new Vector2(-192, 0);
        /// <summary>
        /// Source rectangle into the volume texture. Its width is rescaled each row so volumes 0 to
        /// 10 show 0 to 128 pixels of the bar.
        /// </summary>
        private Rectangle rectVolumeDraw = new Rectangle(0, 0, 128, 64);

        /// <summary>
        /// Scratch string holding the volume number of the row currently being drawn.
        /// </summary>
        private string test = "";
        private string[] strProfanity = new string[3];
        private string[] strVibration = new string[2];
        private bool[] bProfanityEnabled = new bool[3];
        private string[] strInvert = new string[4];
        /// <summary>
        /// Set whenever the music volume changes in either direction. Nothing in this class clears
        /// it.
        /// </summary>
        public static bool MusicVolumeUpdated = false;

        /// <summary>
        /// The layout steps must stay in this order. The entry Y positions read below for the value
        /// rows are only correct after the menu has been fitted to the screen.
        /// </summary>
        public CTOptions(Game game)
            : base(game)
        {
            // Build up our menu entries.
            menuOptions = new MenuSystem(7);
            // Adding, removing or reordering entries shifts the indices used by the switches in
            // Update and the MenuEntryList lookups in Draw.
            menuOptions.MenuEntryList.Add(new MenuEntry("Sound FX Volume"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Music Volume"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Critter Volume"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Profanity Level"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Invert Right Thumbstick"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Vibrate on Critter Death"));
            menuOptions.MenuEntryList.Add(new MenuEntry("Change Storage Device"));

            // Let's fancy-shmancy things up a bit.
            menuOptions.SpriteFont = CTMain.Font36;
            menuOptions.OffsetX = CTMain.TITLESAFEAREA.X + 32;
            menuOptions.TextSpacing = -2;
            // gets the height right
            menuOptions.UpdateEntryPositions();
            // Squeezes the entries between 128 pixels below the safe-area top and 48 pixels above
            // its bottom. The false argument is passed through to MenuSystem as is.
            menuOptions.FitToVerticalArea(CTMain.TITLESAFEAREA.Y + 128, CTMain.TITLESAFEAREA.Bottom - 48, false);
            // Get 'em looking all purty.
            menuOptions.UpdateEntryPositions();
            // Fix profanity text position
            arrowL = CTMain.TITLESAFEAREA.Right - 96 - CTMain.Font36.MeasureString("Low Sodium.").X;
            // All three profanity values share the Y of entry 3, so only X differs between them.
            vecProfanity[0].Y = vecProfanity[1].Y = vecProfanity[2].Y = menuOptions.MenuEntryList[3].Position.Y;
            // Centres a string between arrowL and Right - 64. For example, with arrowL = 900 and
            // Right - 64 = 1200, the midpoint is 900 + 300/2 = 1050, so a 100-pixel-wide string
            // starts at 1000.
            vecProfanity[0].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64 - arrowL) / 2 - CTMain.Font36.MeasureString("No MSG.").X / 2;
            vecProfanity[1].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64 - arrowL) / 2 - CTMain.Font36.MeasureString("Low Sodium.").X / 2;
            vecProfanity[2].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64 - arrowL) / 2 - CTMain.Font36.MeasureString("Salty.").X / 2;
            //
            strInvert[0] = "Off";
            // Index into this array equals PlayerInfo.Invert, which ranges 0 to 3.
            strInvert[1] = "Player 1 Only";
            strInvert[2] = "Player 2 Only";
            strInvert[3] = "Both Players";
            // also over here 8-)
            vecInvert[0].Y = vecInvert[1].Y = vecInvert[2].Y = vecInvert[3].Y = menuOptions.MenuEntryList[4].Position.Y;
            // Same centring formula as the profanity row, applied to each invert label.
            vecInvert[0].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64 - arrowL) / 2 - CTMain.Font36.MeasureString("Off").X / 2;
            vecInvert[1].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64 - arrowL) / 2 - CTMain.Font36.MeasureString("Player 1 Only").X / 2;
            vecInvert[2].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64 - arrowL) / 2 - CTMain.Font36.MeasureString("Player 2 Only").X / 2;
            vecInvert[3].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64 - arrowL) / 2 - CTMain.Font36.MeasureString("Both Players").X / 2;
            //
            vecVibration[0].Y = vecVibration[1].Y = menuOptions.MenuEntryList[5].Position.Y;
            vecVibration[1].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64 - arrowL) / 2 - CTMain.Font36.MeasureString("On").X / 2;
            vecVibration[0].X = arrowL + (CTMain.TITLESAFEAREA.Right - 64 - arrowL) / 2 - CTMain.Font36.MeasureString("Off").X / 2;
            //
            CTHUD.AddMessage(msgBack);

            // Locailize the strings.
            // [Profanity level]
            strProfanity[0] = "No MSG.";
            // Index into this array equals PlayerInfo.Profanity, which ranges 0 to 2. The texts
            // must match those measured above for the centring to be right.
            strProfanity[1] = "Low Sodium.";
            strProfanity[2] = "Salty.";
            // [Vibration]
            strVibration[0] = "Off";
            strVibration[1] = "On";
        }

        /// <summary>
        /// Input is handled in three independent blocks: back, increase or confirm, and decrease.
        /// They are not exclusive, so one frame's input can trigger more than one of them.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //Add friggin messages
            if (!msgBack.Visible)
            {
                // Keeps the back prompt showing while this screen is active.
                msgBack.Visible = true;
            }
            // Update the current menu container.
            menuOptions.Update(gameTime);
            // Edge-triggered: it fires only on the frame the button or key goes down, so holding B
            // does not repeat. The method does not return after starting the transition, and the
            // blocks below still run this frame.
            if ((CTMain.PadState.IsButtonDown(Buttons.B) && !CTMain.OldPadState.IsButtonDown(Buttons.B)) ||
                (CTMain.KeyState.IsKeyDown(Keys.Escape) && !CTMain.OldKeyState.IsKeyDown(Keys.Escape)))
            {
                // Write the settings to disk and then tell us we can continue.
                StorageHandler.ScheduleSavePlayerProgress();
                // Give 'em a click sound to say "afkdfaslkdjfkasfdjfs"
                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                // Re-set the Main Menu position and the options menu position
                CTMainMenu.MainMenu.ResetPosition();
                menuOptions.ResetPosition();
                InputManager.StoreInputStates();
                // Make the transition from one menu to the next.
                CTMain.StartMenuTransition(ref CTOptions.menuOptions, ref CTMainMenu.MainMenu, GameState.MainMenu);
            }

            // The stick counts only when it crosses 0.33 to the right this frame, so holding it
            // does not auto-repeat. A also lands here, so A advances the selected value just like
            // Right does.
            if ((CTMain.PadState.IsButtonDown(Buttons.DPadRight) && !CTMain.OldPadState.IsButtonDown(Buttons.DPadRight)) ||
                (CTMain.PadState.IsButtonDown(Buttons.A) && !CTMain.OldPadState.IsButtonDown(Buttons.A)) ||
                (CTMain.PadState.ThumbSticks.Left.X > 0.33f && CTMain.OldPadState.ThumbSticks.Left.X <= 0.33f) ||
                (CTMain.KeyState.IsKeyDown(Keys.Right) && !CTMain.OldKeyState.IsKeyDown(Keys.Right)))
            {
                // Selection 6 has no case, so Right or A on "Change Storage Device" changes no
                // setting here and only plays the click below.
                switch (menuOptions.CurrentSelection)
                {
                    case (0):
                        // Volumes wrap from 10 back to 0. For example, 10 becomes 11 and is then
                        // reset to 0.
                        CTMain.PlayerInfo.VolumeSoundFX++;
                        if (CTMain.PlayerInfo.VolumeSoundFX > 10)
                        {
                            CTMain.PlayerInfo.VolumeSoundFX = 0;
                        }
                        break;
                    case (1):
                        CTMain.PlayerInfo.VolumeMusic++;
                        // Raised before the range check, so a wrap from 10 to 0 also sets the
                        // flag.
                        MusicVolumeUpdated = true;
                        if (CTMain.PlayerInfo.VolumeMusic > 10)
                        {
                            CTMain.PlayerInfo.VolumeMusic = 0;
                        }
                        break;
                    case (2):
                        CTMain.PlayerInfo.VolumeVoice++;
                        if (CTMain.PlayerInfo.VolumeVoice > 10)
                        {
                            CTMain.PlayerInfo.VolumeVoice = 0;
                        }
                        break;
                    case (3):
                        // Profanity cycles 0, 1, 2, 0. The audio manager is told after each
                        // change.
                        CTMain.PlayerInfo.Profanity++;
                        if (CTMain.PlayerInfo.Profanity > 2)
                        {
                            CTMain.PlayerInfo.Profanity = 0;
                        }
                        CTMain.Audio.UpdateProfanitySettings();
                        break;
                    case (4):
                        // Invert cycles through its four modes, 0 to 3. Those values index
                        // strInvert and vecInvert in Draw.
                        CTMain.PlayerInfo.Invert++;
                        if (CTMain.PlayerInfo.Invert > 3)
                        {
                            CTMain.PlayerInfo.Invert = 0;
                        }
                        break;
                    case (5):
                        // A two-state setting, so right and left both simply flip it.
                        CTMain.PlayerInfo.DeathRumble = !CTMain.PlayerInfo.DeathRumble;
                        break;
                }
                // Played for any selection, including entries the switch does not handle.
                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
            }
            // Mirror of the block above, except that A is not included. The stick must cross -0.33
            // to the left this frame.
            if ((CTMain.PadState.IsButtonDown(Buttons.DPadLeft) && !CTMain.OldPadState.IsButtonDown(Buttons.DPadLeft)) ||
                (CTMain.PadState.ThumbSticks.Left.X < -0.33f && CTMain.OldPadState.ThumbSticks.Left.X >= -0.33f) ||
                (CTMain.KeyState.IsKeyDown(Keys.Left) && !CTMain.OldKeyState.IsKeyDown(Keys.Left)))
            {
                switch (menuOptions.CurrentSelection)
                {
                    case (0):
                        // Volumes wrap downward from 0 to 10. For example, 0 becomes -1 and is
                        // then set to 10.
                        CTMain.PlayerInfo.VolumeSoundFX--;
                        if (CTMain.PlayerInfo.VolumeSoundFX < 0)
                        {
                            CTMain.PlayerInfo.VolumeSoundFX = 10;
                        }
                        break;
                    case (1):
                        CTMain.PlayerInfo.VolumeMusic--;
                        MusicVolumeUpdated = true;
                        if (CTMain.PlayerInfo.VolumeMusic < 0)
                        {
                            CTMain.PlayerInfo.VolumeMusic = 10;
                        }
                        break;
                    case (2):
                        CTMain.PlayerInfo.VolumeVoice--;
                        if (CTMain.PlayerInfo.VolumeVoice < 0)
                        {
                            CTMain.PlayerInfo.VolumeVoice = 10;
                        }
                        break;
                    case (3):
                        // Wraps from 0 to 2, then refreshes the audio profanity settings just like
                        // the increase path.
                        CTMain.PlayerInfo.Profanity--;
                        if (CTMain.PlayerInfo.Profanity < 0)
                        {
                            CTMain.PlayerInfo.Profanity = 2;
                        }
                        CTMain.Audio.UpdateProfanitySettings();
                        break;
                    case (4):
                        // Wraps from 0 to 3.
                        CTMain.PlayerInfo.Invert--;
                        if (CTMain.PlayerInfo.Invert < 0)
                        {
                            CTMain.PlayerInfo.Invert = 3;
                        }
                        break;
                    case (5):
                        CTMain.PlayerInfo.DeathRumble = !CTMain.PlayerInfo.DeathRumble;
                        break;
                }
                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
            }

            // Gamepad A only, with no keyboard equivalent. The same press has already passed
            // through the increase block above, which is why the click sound plays for this entry.
            if ((CTMain.PadState.IsButtonDown(Buttons.A) && !CTMain.OldPadState.IsButtonDown(Buttons.A)) && menuOptions.CurrentSelection == 6)
            {
                // Reacquire storage so the player can pick another device.
                StorageHandler.AcquireStorage = true;
                // The five storage flags are set together so StorageHandler sees a fresh
                // acquisition request, not one already in progress or finished.
                StorageHandler.StorageAcquired = false;
                StorageHandler.AcquiringStorage = false;
                StorageHandler.AcquisitionEnded = false;
                StorageHandler.TriedNewDetectStorage = true;
            }
        }

        /// <summary>
        /// Everything is drawn inside a single SpriteBatch Begin/End pair.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Up top! 
            CTMain.SpriteBatch.Begin();

            // The menu entries are drawn first, then the title graphic with its origin and
            // position taken from the HUD.
            menuOptions.Draw();
            // Thingy!
            CTMain.SpriteBatch.Draw(
                // Texture2D texture,
                CTHUD.texTitleOptions,
                // Vector2 position,
                CTHUD.vecTitlePos,
                // Rectangle? sourceRectangle,
                null,
                // Color color,
                CTHUD.cWhite,
                // float rotation,
                0f,
                // Vector2 origin,
                CTHUD.vecTitleOrigin,
                // float scale,
                1f,
                // SpriteEffects effects,
                SpriteEffects.None,
                // float layerDepth
                1f
                );
            // Value text, bars and arrows are hidden while menus are transitioning, leaving only
            // the moving menu and the title.
            if (!CTMain.MenuTransitioning)
            {
                // Our text display (stupid volume stuff)
                for (int t = 0; t < 3; t++)
                {
                    // Only rows 0 to 2 are volumes. Each pass loads that row's number and bar
                    // width into the shared test string and rectangle.
                    switch (t)
                    {
                        // Sound FX
                        case (0):
                            test = CTMain.PlayerInfo.VolumeSoundFX.ToString();
                            // Bar width is 128 times volume/10, truncated to an int. For example,
                            // volume 7 gives 128 × 0.7 ≈ 89.6, which becomes 89, and volume 10
                            // gives the full 128.
                            rectVolumeDraw.Width = (int)(128 * ((float)CTMain.PlayerInfo.VolumeSoundFX / 10));
                            break;
                        // Music
                        case (1):
                            test = CTMain.PlayerInfo.VolumeMusic.ToString();
                            rectVolumeDraw.Width = (int)(128 * ((float)CTMain.PlayerInfo.VolumeMusic / 10));
                            break;
                        // Voiceovers
                        case (2):
                            test = CTMain.PlayerInfo.VolumeVoice.ToString();
                            rectVolumeDraw.Width = (int)(128 * ((float)CTMain.PlayerInfo.VolumeVoice / 10));
                            break;
                    }

                    // Y is reassigned from the menu entry every row, so the 8-pixel upward shift
                    // applied below does not build up across rows.
                    vecVolumeNumber.Y = menuOptions.MenuEntryList[t].Position.Y;
                    // The shadow is drawn first, offset by vec2, so the coloured text sits on top.
                    // The selected row is maroon and the others are black.
                    CTMain.SpriteBatch.DrawString(CTMain.Font36, test, vecVolumeNumber + vec2, CTHUD.ColorDropShadow);
                    CTMain.SpriteBatch.DrawString(CTMain.Font36, test, vecVolumeNumber, ((t == menuOptions.CurrentSelection) ? CTHUD.cMaroon : CTHUD.cBlack));
                    // AJUSTMENT OF Y GOES BEFORE THIS NEXT ONE
                    vecVolumeNumber.Y -= 8;
                    // Then we need to draw the rectangle...
                    CTMain.SpriteBatch.Draw(
                    CTHUD.texVolume,
                    vecVolumeNumber + vecRectPosition + vec2,
                    rectVolumeDraw,
                    CTHUD.ColorDropShadow
                    );

                    // The bar sits 192 pixels left of the number and 8 pixels higher, with its own
                    // drop shadow drawn just before it.
                    CTMain.SpriteBatch.Draw(
                        // Texture2D texture,
                        CTHUD.texVolume,
                        // Vector2 position,
                        vecVolumeNumber + vecRectPosition,
                        // Rectangle? sourceRectangle,
                        rectVolumeDraw,
                        // Color color,
                        ((t == menuOptions.CurrentSelection) ? CTHUD.cMaroon : CTHUD.cBlack)
                        );
                }
                // Now profanity level. on 3rd thing. 
                tempVec.X = CTMain.TITLESAFEAREA.Right - 64;
                // Arrows sit 8 pixels below the entry's Y. Each value row puts the right arrow at
                // the same Right - 64 that bounds the centred text.
                tempVec.Y = menuOptions.MenuEntryList[3].Position.Y + 8;
                // Right arrow for the profanity row, maroon when row 3 is selected.
                CTMain.SpriteBatch.Draw(
                    // Texture2D texture,
                    CTHUD.texArrowRight,
                    // Vector2 position,
                    tempVec,
                    // Color color,
                    ((menuOptions.CurrentSelection == 3) ? CTHUD.cMaroon : CTHUD.cBlack)
                    );
                // The left arrow goes 32 pixels left of the value column.
                tempVec.X = arrowL - 32;
                CTMain.SpriteBatch.Draw(
                    // Texture2D texture,
                    CTHUD.texArrowLeft,
                    // Vector2 position,
                    tempVec,
                    // Color color,
                    ((menuOptions.CurrentSelection == 3) ? CTHUD.cMaroon : CTHUD.cBlack)
                    );
                // Now Invert menu
                tempVec.X = CTMain.TITLESAFEAREA.Right - 64;
                // Invert row arrows use the same X positions as the profanity row, with Y taken
                // from entry 4.
                tempVec.Y = menuOptions.MenuEntryList[4].Position.Y + 8;
                CTMain.SpriteBatch.Draw(
                    // Texture2D texture,
                    CTHUD.texArrowRight,
                    // Vector2 position,
                    tempVec,
                    // Color color,
                    ((menuOptions.CurrentSelection == 4) ? CTHUD.cMaroon : CTHUD.cBlack)
                    );
                tempVec.X = arrowL - 32;
                CTMain.SpriteBatch.Draw(
                    // Texture2D texture,
                    CTHUD.texArrowLeft,
                    // Vector2 position,
                    tempVec,
                    // Color color,
                    ((menuOptions.CurrentSelection == 4) ? CTHUD.cMaroon : CTHUD.cBlack)
                    );
                // Now Ragdoll Rumble menu
                tempVec.X = CTMain.TITLESAFEAREA.Right - 64;
                // Vibration row arrows follow the same layout, with Y taken from entry 5.
                tempVec.Y = menuOptions.MenuEntryList[5].Position.Y + 8;
                CTMain.SpriteBatch.Draw(
                    // Texture2D texture,
                    CTHUD.texArrowRight,
                    // Vector2 position,
                    tempVec,
                    // Color color,
                    ((menuOptions.CurrentSelection == 5) ? CTHUD.cMaroon : CTHUD.cBlack)
                    );
                tempVec.X = arrowL - 32;
                CTMain.SpriteBatch.Draw(
                    // Texture2D texture,
                    CTHUD.texArrowLeft,
                    // Vector2 position,
                    tempVec,
                    // Color color,
                    ((menuOptions.CurrentSelection == 5) ? CTHUD.cMaroon : CTHUD.cBlack)
                    );

                // The value strings below are looked up directly by PlayerInfo.Profanity, Invert
                // and DeathRumble. So Profanity must be 0 to 2 and Invert 0 to 3, the ranges the
                // wrap-around in Update keeps them in.
                bProfanityEnabled[0] = bProfanityEnabled[1] = bProfanityEnabled[2] = false;
                bProfanityEnabled[CTMain.PlayerInfo.Profanity] = true;
                // drop shado0ww~
                  CTMain.SpriteBatch.DrawString(
                    CTMain.Font36,
                    // text,
                    strProfanity[CTMain.PlayerInfo.Profanity],
                    // position,
                    vecProfanity[CTMain.PlayerInfo.Profanity] + vec2,
                    // color
                    CTHUD.ColorDropShadow
                    );
                // "the human"
                  CTMain.SpriteBatch.DrawString(
                    CTMain.Font36,
                    // text,
                    strProfanity[CTMain.PlayerInfo.Profanity],
                    // position,
                    vecProfanity[CTMain.PlayerInfo.Profanity],
                    // color
                    ((menuOptions.CurrentSelection == 3) ? CTHUD.cMaroon : CTHUD.cBlack)
                    );

                // Invert...
                // drop shado0ww~
                CTMain.SpriteBatch.DrawString(
                    CTMain.Font36,
                    // text,
                    strInvert[CTMain.PlayerInfo.Invert],
                    // position,
                    vecInvert[CTMain.PlayerInfo.Invert] + vec2,
                    // color
                    CTHUD.ColorDropShadow
                    );
                // "the human and his forehead"
                CTMain.SpriteBatch.DrawString(
                  CTMain.Font36,
                  // text,
                  strInvert[CTMain.PlayerInfo.Invert],
                  // position,
                  vecInvert[CTMain.PlayerInfo.Invert],
                  // color
                  ((menuOptions.CurrentSelection == 4) ? CTHUD.cMaroon : CTHUD.cBlack)
                  );

                // Death Rumble.
                // drop shado0ww~
                CTMain.SpriteBatch.DrawString(
                    CTMain.Font36,
                    // text,
                    strVibration[(CTMain.PlayerInfo.DeathRumble) ? 1 : 0],
                    // position,
                    vecVibration[(CTMain.PlayerInfo.DeathRumble) ? 1 : 0] + vec2,
                    // color
                    CTHUD.ColorDropShadow
                    );
                // "the airplane"
                CTMain.SpriteBatch.DrawString(
                  CTMain.Font36,
                  // text,
                  strVibration[(CTMain.PlayerInfo.DeathRumble) ? 1 : 0],
                  // position,
                  vecVibration[(CTMain.PlayerInfo.DeathRumble) ? 1 : 0],
                  // color
                  ((menuOptions.CurrentSelection == 5) ? CTHUD.cMaroon : CTHUD.cBlack)
                  );
            }
            // Ends the batch opened at the top of Draw and flushes all the sprites queued this
            // frame.
            CTMain.SpriteBatch.End();
        }
    }
}
