/*
 * Shows the achievements screen: a grid of 24 icons, eight per row in three rows, that the player
 * browses with the mouse or the gamepad, and a back message that returns to the main menu. The
 * constructor lays out each slot's position and hit box once. Update then picks the highlighted
 * slot, eases each icon's scale toward 1 or 0.75, and starts the menu transition on a back
 * request. Draw reads that selection and those scales. Each slot maps through Reorder to an icon
 * texture and through Saves to an unlock flag. In trial mode, IsAchievementInDemo hides all but a
 * few achievements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Slot indices run row by row: slot 0 to 7 is the top row, 8 to 15 the middle and 16 to 23 the
    /// bottom.
    /// </summary>
    public class CTAchievements : DrawableGameComponent
    {

        // Menu that contains decoy item
        public static MenuSystem decoyMenu;
        
        #region Achievement Board
        /// <summary>
        /// Vector for the position of the title for the selected achievement.
        /// </summary>
        private Vector2 position512;
        
        /// <summary>
        /// Padding between rows and columns, for PC (small area) or not (big area, such as 360, PS3, Windows Phone, etc)
        /// </summary>
        private float distanceBetweenY = CTMain.IsOnPC ? 16 : -4, distanceBetweenX = CTMain.IsOnPC ? 8 : -2;

        /// <summary>
        /// Number of rows and columns
        /// </summary>
        private Vector2 layout = new Vector2(8, 3);
        
        /// <summary>
        /// Origins for the icons
        /// </summary>
        private Vector2 origin = new Vector2(64, 64), origin128 = new Vector2(128, 128), origin512 = new Vector2(256, 64);

        /// <summary>
        /// Array of scales for each icon (for smoothened effects)
        /// </summary>
        private float[] scale = new float[24];
        
        /// <summary>
        /// Array of hit boxes for the icons
        /// </summary>
        private Rectangle[] mouseRect = new Rectangle[24];

        /// <summary>
        /// The positions of all achievement icons
        /// </summary>
        private Vector2[] position = new Vector2[24];
        
        /// <summary>
        /// Half icon dimensions
        /// </summary>
        private Vector2 vec48 = new Vector2(48, 48);

        /// <summary>
        /// The current highlighted icon
        /// </summary>
        private int currentSelection = CTMain.IsOnPC ? -1 : 0;

        /// <summary>
        /// The old highlighted icon (-1 by default on PC, in case no achievement is highlighted)
        /// </summary>
        private int oldSelection = CTMain.IsOnPC ? -1 : 0;
        
        /// <summary>
        /// Reorders the achievement icon and names because the texture set order is arranged for progressive difficulty.
        /// </summary>
        private List<int> Reorder = new List<int>(), Saves = new List<int>();
        #endregion

        /// <summary>
        /// The constructor registers this message with CTHUD, and Update checks its WasClicked as
        /// one of the three ways back to the main menu.
        /// </summary>
        Message msgBack = new Message("[Es] Previous Menu  ", CTMain.Font24, CTHUD.cDarkGray, 0, HorizontalPosition.Right, VerticalPosition.Bottom);
        /// <summary>
        /// Stick repeat timers indexed by direction: 0 up, 1 right, 2 left, 3 down.
        /// </summary>
        private float[] gamePadTimer = new float[4];

        public CTAchievements(Game game)
            : base(game)
        {
            #region Menu Stuff
            // decoyMenu is built with seven entries, but this screen never shows it. It is handed
            // to StartMenuTransition when leaving, and its TransitionOffset slides the icons in
            // Draw.
            decoyMenu = new MenuSystem(7);
            decoyMenu.Active = false;

            decoyMenu.SpriteFont = CTMain.Font24;
            decoyMenu.MenuEntryList.Add(new MenuEntry("Move Left"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("Move Right"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("Hold/Drag Objects"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("View Preview of Flick"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("View Ghost of Last Flick"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("Manually End Level"));
            decoyMenu.MenuEntryList.Add(new MenuEntry("Manually Restart Level"));

            decoyMenu.OffsetX = CTMain.TITLESAFEAREA.X + 32;
            decoyMenu.TextHeight = decoyMenu.SpriteFont.MeasureString("Ig").Y;
            decoyMenu.TextSpacing = 24;
            // The entries are spread between 128 pixels below the title-safe top and the
            // title-safe bottom, then their positions are fixed once with UpdateEntryPositions.
            decoyMenu.FitToVerticalArea(CTMain.TITLESAFEAREA.Y + 128, CTMain.TITLESAFEAREA.Bottom, false);

            decoyMenu.UpdateEntryPositions();
            decoyMenu.StaticList = true;
            #endregion

            #region Secrets Reordering
            // Reorder[slot] is the index passed to texAchievementIcon, texAchievement and
            // IsAchievementInDemo for that slot. For example, slot 0 shows texture 18.
            Reorder.Add(18);
            Reorder.Add(19);
            Reorder.Add(20);
            Reorder.Add(21);
            Reorder.Add(17);
            Reorder.Add(0);
            Reorder.Add(1);
            Reorder.Add(2);
            Reorder.Add(3);
            Reorder.Add(4);
            Reorder.Add(5);
            Reorder.Add(6);
            Reorder.Add(23);
            Reorder.Add(7);
            Reorder.Add(8);
            Reorder.Add(9);
            Reorder.Add(10);
            Reorder.Add(11);
            Reorder.Add(13);
            Reorder.Add(14);
            Reorder.Add(15);
            Reorder.Add(16);
            Reorder.Add(12);
            Reorder.Add(22);

            // Saves[slot] is the index into PlayerInfo.SpecialUnlocked for the same slot. For
            // example, slot 0 reads unlock flag 17 while showing texture 18.
            Saves.Add(17);
            Saves.Add(18);
            Saves.Add(19);
            Saves.Add(20);
            Saves.Add(5);
            Saves.Add(6);
            Saves.Add(7);
            Saves.Add(8);
            Saves.Add(9);
            Saves.Add(10);
            Saves.Add(11);
            Saves.Add(12);
            Saves.Add(23);
            Saves.Add(13);
            Saves.Add(14);
            Saves.Add(15);
            Saves.Add(16);
            Saves.Add(22);
            Saves.Add(1);
            Saves.Add(2);
            Saves.Add(3);
            Saves.Add(4);
            Saves.Add(0);
            Saves.Add(21);
            #endregion

            msgBack.MakeClickable(CTHUD.cPink);
            CTHUD.AddMessage(msgBack);

            // The selected achievement's title image is centred halfway between the title-safe
            // left edge and the back message's X, 48 pixels above the title-safe bottom.
            position512 = new Vector2(CTMain.TITLESAFEAREA.X + (msgBack.Position.X - CTMain.TITLESAFEAREA.X) / 2, CTMain.TITLESAFEAREA.Bottom - 48);

            // a counts slots row by row, so it matches the indexing used by the gamepad wrap logic
            // in Update.
            int a = 0;
            for (int y = 0; y < layout.Y; y++)
            {
                for (int x = 0; x < layout.X; x++)
                {
                    scale[a] = 0.75f;
                    // The grid is centred on the screen. Take an icon width of 128 and the PC gap
                    // of 8: the row spans 128*8 + 8*7 = 1080, so it starts 540 left of centre.
                    // Adding half an icon puts slot 0's centre 476 left of centre, and each column
                    // adds 136. Rows are placed the same way with distanceBetweenY.
                    position[a].X = CTMain.SCREENAREA.Center.X - (CTHUD.texAchievementIcon[0].Width * layout.X + distanceBetweenX * (layout.X - 1)) / 2;
                    position[a].X += CTHUD.texAchievementIcon[a].Width / 2f;
                    position[a].X += (CTHUD.texAchievementIcon[0].Width + distanceBetweenX) * x;
                    position[a].Y = CTMain.SCREENAREA.Center.Y - (CTHUD.texAchievementIcon[0].Height * layout.Y + distanceBetweenY * (layout.Y - 1)) / 2;
                    position[a].Y += CTHUD.texAchievementIcon[a].Height / 2f;
                    position[a].Y += (CTHUD.texAchievementIcon[0].Height + distanceBetweenY) * y;
                    // The hit box is 88% of the icon size and centred on the icon, so the edges of
                    // neighbouring icons do not select.
                    mouseRect[a] = new Rectangle((int)position[a].X - (int)(CTHUD.texAchievementIcon[0].Width * 0.44f), (int)position[a].Y - (int)(CTHUD.texAchievementIcon[0].Width * 0.44f), (int)(CTHUD.texAchievementIcon[0].Width * 0.88f), (int)(CTHUD.texAchievementIcon[0].Height * 0.88f));
                    a++;
                }
            }
        }

        /// <summary>
        /// Called when the menu is displayed
        /// </summary>
        public void Init()
        {
            // Update also sets msgBack visible on every frame, so this call only matters before
            // the first Update.
            msgBack.Visible = true;
        }

        public override void Update(GameTime gameTime)
        {
            // decoyMenu is updated only while a transition runs, which is when its
            // TransitionOffset can change.
            if (CTMain.MenuTransitioning) decoyMenu.Update(gameTime);
            msgBack.Visible = true;

            // Escape and B count only on the frame they go down, because the old state must be up.
            // Holding either key does not retrigger the transition.
            if (msgBack.WasClicked || (CTMain.KeyState.IsKeyDown(Keys.Escape) && CTMain.OldKeyState.IsKeyUp(Keys.Escape)) || (CTMain.PadState.IsButtonDown(Buttons.B) && CTMain.OldPadState.IsButtonUp(Buttons.B)))
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                // Input states are stored before switching menus, so the press that triggers the
                // transition is kept with them.
                InputManager.StoreInputStates();
                msgBack.Visible = false;
                CTMain.StartMenuTransition(ref decoyMenu, ref CTMainMenu.MainMenu, GameState.MainMenu);
            }

            // On PC the selection is cleared each frame, so an icon stays highlighted only while
            // the mouse is over it.
            if (CTMain.IsOnPC) currentSelection = -1;

            // Validate and correct to icon as it hovers over it
            for (int i = 0; i < CTHUD.texAchievementIcon.Length; i++) if (mouseRect[i].Contains(CTMain.MousePoint))
                {
                    // The first hit box that contains the mouse wins; the boxes do not overlap.
                    currentSelection = i;
                    break;
                }

            #region Gamepad Logic
            // The stick moves the selection whenever its direction timer is at zero, and the D-pad
            // moves it only on a fresh press.
            if ((CTMain.PadState.ThumbSticks.Left.Y > 0.2f && gamePadTimer[0] == 0) || (CTMain.PadState.DPad.Up == ButtonState.Pressed && CTMain.OldPadState.DPad.Up == ButtonState.Released))
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuMove, 0.5f);
                // Moving up or down changes the row and wraps vertically. For example, slot 3 goes
                // up to 3 - 8 = -5, which becomes 19 in the bottom row.
                currentSelection -= 8;
                if (currentSelection < 0)
                {
                    currentSelection += 24;
                }
            }
            if ((CTMain.PadState.ThumbSticks.Left.Y < -0.2f && gamePadTimer[3] == 0) || (CTMain.PadState.DPad.Down == ButtonState.Pressed && CTMain.OldPadState.DPad.Down == ButtonState.Released))
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuMove, 0.5f);
                currentSelection += 8;
                if (currentSelection > 23)
                {
                    currentSelection -= 24;
                }
            }
            if ((CTMain.PadState.ThumbSticks.Left.X < -0.2f && gamePadTimer[2] == 0) || (CTMain.PadState.DPad.Left == ButtonState.Pressed && CTMain.OldPadState.DPad.Left == ButtonState.Released))
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuMove, 0.5f);
                // Moving left wraps within the row. Slot 0 goes to 7, slot 8 goes to 15 instead of
                // 7, and slot 16 goes to 23 instead of 15.
                currentSelection--;
                if (currentSelection == -1)
                {
                    currentSelection = 7;
                }
                else if (currentSelection == 7)
                {
                    currentSelection = 15;
                }
                else if (currentSelection == 15)
                {
                    currentSelection = 23;
                }
            }
            if ((CTMain.PadState.ThumbSticks.Left.X > 0.2f && gamePadTimer[1] == 0) || (CTMain.PadState.DPad.Right == ButtonState.Pressed && CTMain.OldPadState.DPad.Right == ButtonState.Released))
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuMove, 0.5f);
                // Moving right wraps the same way: 7 goes to 0, 15 to 8 and 23 to 16.
                currentSelection++;
                if (currentSelection == 8)
                {
                    currentSelection = 0;
                }
                else if (currentSelection == 16)
                {
                    currentSelection = 8;
                }
                else if (currentSelection == 24)
                {
                    currentSelection = 16;
                }
            }
            #endregion

            #region Update GamepadTimer
            // Each timer grows while its direction is held and resets to 0 when released. This
            // timer update runs after the move checks, so the first frame of a push moves at once.
            if (CTMain.PadState.ThumbSticks.Left.Y < -0.2f)
            {
                gamePadTimer[3] += (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
            }
            else
            {
                gamePadTimer[3] = 0;
            }
            if (CTMain.PadState.ThumbSticks.Left.Y > 0.2f)
            {
                gamePadTimer[0] += (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
            }
            else
            {
                gamePadTimer[0] = 0;
            }
            if (CTMain.PadState.ThumbSticks.Left.X < -0.2f)
            {
                gamePadTimer[2] += (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
            }
            else
            {
                gamePadTimer[2] = 0;
            }
            if (CTMain.PadState.ThumbSticks.Left.X > 0.2f)
            {
                gamePadTimer[1] += (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
            }
            else
            {
                gamePadTimer[1] = 0;
            }
            // A timer that reaches 0.2 snaps back to 0, which lets the held direction fire another
            // move on the next frame.
            for (int i = 0; i < 4; i++)
            {
                if (gamePadTimer[i] >= 0.2f)
                {
                    gamePadTimer[i] = 0;
                }
            }
            #endregion
            // Scale grows or shrinks by 1 per second between 0.75 and 1. For example, a 16 ms
            // frame adds 0.016, so a full grow takes 250 ms.
            for (int i = 0; i < CTHUD.texAchievementIcon.Length; i++) if (scale[i] <= 1 && currentSelection == i)
                {
                    scale[i] += 1 * (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                    if (scale[i] > 1) scale[i] = 1;
                }
                else if (scale[i] >= 0.75f && currentSelection != i)
                {
                    scale[i] -= 1 * (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                    if (scale[i] < 0.75f) scale[i] = 0.75f;
                }
            // The hover sound plays only when the mouse enters a different icon, not when it
            // leaves all icons.
            if(CTMain.IsOnPC && currentSelection != oldSelection && currentSelection != -1)
                CTMain.Audio.PlaySound(AudioManager.sndMenuMove, 0.5f);
            oldSelection = currentSelection;
        }

        public override void Draw(GameTime gameTime)
        {
            CTIngame.fxGrayscale.CurrentTechnique = CTIngame.fxGrayscale.Techniques["Grayscale"];
            // Immediate sort mode sends each Draw at once, so changing the effect's Enabled
            // parameter between draws affects only the next sprite.
            CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, CTIngame.BlendStateAlphaBlend, null, null, null, CTIngame.fxGrayscale);
            CTIngame.fxGrayscale.Parameters["Enabled"].SetValue(true);
            CTIngame.fxGrayscale.CurrentTechnique.Passes[0].Apply();
            CTMain.SpriteBatch.Draw(CTHUD.texTitleAchievements, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0, CTHUD.vecTitleOrigin, 1, SpriteEffects.None, 1f);

            for (int i = 0; i < 24; i++)
            {
                // Enabled is set to false only for a slot that is shown in this mode and not yet
                // unlocked; every other slot is drawn with Enabled true.
                if (IsAchievementInDemo(Reorder[i]) && !CTMain.PlayerInfo.SpecialUnlocked[Saves[i]])
                {
                    CTIngame.fxGrayscale.Parameters["Enabled"].SetValue(false);
                    CTIngame.fxGrayscale.CurrentTechnique.Passes[0].Apply();
                }
                else
                {
                    CTIngame.fxGrayscale.Parameters["Enabled"].SetValue(true);
                    CTIngame.fxGrayscale.CurrentTechnique.Passes[0].Apply();
                }
                // The highlighted slot is skipped here and drawn later in its own batch. Slots
                // hidden by trial mode show texDefault.
                if (currentSelection != i)
                    CTMain.SpriteBatch.Draw(IsAchievementInDemo(Reorder[i]) ? CTHUD.texAchievementIcon[Reorder[i]] : CTHUD.texDefault, position[i] + decoyMenu.TransitionOffset, null, CTHUD.cWhite, 0, origin, scale[i], SpriteEffects.None, 1f);
            }

            CTMain.SpriteBatch.End();
                
            // While a transition runs, the highlight, the title image and the lock overlays are
            // left out, and only the sliding grid is drawn.
            if (!CTMain.MenuTransitioning)
            {
                // With BackToFront, higher depth is drawn first. The glow (0.5) goes under the
                // icon (0.4), and the title image (0) goes on top.
                CTMain.SpriteBatch.Begin(SpriteSortMode.BackToFront, CTIngame.BlendStateAlphaBlend);
                if (currentSelection > -1)
                {
                    if(IsAchievementInDemo(Reorder[currentSelection]))
                        CTMain.SpriteBatch.Draw(CTHUD.texAchievementGlow, position[currentSelection], null, CTHUD.cWhite, 0, origin128, scale[currentSelection], SpriteEffects.None, 0.5f);
                    CTMain.SpriteBatch.Draw(IsAchievementInDemo(Reorder[currentSelection]) ? CTHUD.texAchievementIcon[Reorder[currentSelection]] : CTHUD.texDefaultGlow, position[currentSelection], null, CTHUD.cWhite, 0, origin, scale[currentSelection], SpriteEffects.None, 0.4f);
                    // The title image for a slot hidden by trial mode is replaced by
                    // texUnavailable.
                    CTMain.SpriteBatch.Draw(IsAchievementInDemo(Reorder[currentSelection]) ? CTHUD.texAchievement[Reorder[currentSelection]] : CTHUD.texUnavailable, position512, null, CTHUD.cWhite, 0, origin512, 1, SpriteEffects.None, 0);
                }

                CTMain.SpriteBatch.End();

                CTMain.SpriteBatch.Begin();
                // Locks are drawn only on slots that are shown and not unlocked. vec48 * scale
                // places each lock toward the icon's lower-right corner, so it follows the icon as
                // it grows.
                for (int i = 0; i < 24; i++) if (!CTMain.PlayerInfo.SpecialUnlocked[Saves[i]] && IsAchievementInDemo(Reorder[i]))
                        CTMain.SpriteBatch.Draw(CTHUD.texAchievementLock, position[i] + vec48 * scale[i], null, CTHUD.cWhite, 0, CTIngame.vec32, scale[i], SpriteEffects.None, 0.2f);
                CTMain.SpriteBatch.End();
            }
        }

        /// <summary>
        /// i is a texture index from Reorder, not a slot index.
        /// </summary>
        public static bool IsAchievementInDemo(int i)
        {
            // Outside trial mode every achievement counts; in trial mode only texture indices 1,
            // 3, 12 and 13 do.
            if (!GuideLink.IsTrialMode) return true;
            else if (i == 1 || i == 3 || i == 12 || i == 13) return true;
            return false;
        }
    }
}
