/*
 * Implements a scrolling text menu as a value type holding a list of entries, a current selection,
 * and a visible window from dispStart up to dispEnd of at most MaxDisplayEntries entries. Update
 * runs once per frame in a fixed order: first the slide-out and slide-in transitions, then, for
 * menus with unlockables, automatic scrolling toward bouncing entries, then bounce animation, and
 * last gamepad and keyboard input with hold-to-repeat timing. The Move and Page methods change the
 * selection, wrap at the ends and call CheckBoundaries to keep the window around it. Draw renders
 * only the window, with drop shadows and scroll arrows. Because it is a struct, changes stick only
 * when made on the stored variable, not on a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CuteThingsDyingViolently
{
    public struct MenuSystem
    {
        /// <summary>
        /// Player gamepad info.
        /// </summary>
        GamePadState[] padState;
        /// <summary>
        /// Filled from CTMain each Update alongside padState; slot 1 is refreshed only when a
        /// second player drives one of the multiplayer menus.
        /// </summary>
        GamePadState[] oldPadState;

        /// <summary>
        /// Determines if the menu is active.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }
        bool active;

        /// <summary>
        /// Prevents menu ticking exploit.
        /// </summary>
        bool justPlayedClick;
        /// <summary>
        /// Accumulates elapsed milliseconds scaled by CTMain.GT; once it passes 0.1 Update clears
        /// justPlayedClick, so moves in quick succession share one click sound.
        /// </summary>
        float justPlayedClickTimer;

        /// <summary>
        /// Entries that are contained in the menu.
        /// </summary>
        public List<MenuEntry> MenuEntryList;

        /// <summary>
        /// Font for the menu system.
        /// 48 - Default
        /// 24 - Condensed
        /// </summary>
        public SpriteFont SpriteFont { get; set; }

        /// <summary>
        /// Y-axis Offset to drawing each entry onscreen.
        /// </summary>
        public float OffsetY { get; set; }

        /// <summary>
        /// X-axis Offset to drawing each entry onscreen.
        /// </summary>
        public float OffsetX { get; set; }

        /// <summary>
        /// Specifies the spacing between each line.
        /// </summary>
        public float TextSpacing { get; set; }

        /// <summary>
        /// Specifies the height of a line of text.
        /// </summary>
        public float TextHeight { get; set; }

        /// <summary>
        /// Color of text.
        /// </summary>
        public Color Color, ColorDim, ColorDisabled, ColorDropShadow;
        /// <summary>
        /// When true, Draw paints each enabled entry a second time, shifted by 2,2 in
        /// ColorDropShadow.
        /// </summary>
        public bool DropShadow;

        /// <summary>
        /// Position to draw text.
        /// </summary>
        Vector2 textDrawPos;

        /// <summary>
        /// Current selection index.
        /// </summary>
        public int CurrentSelection { get { return currentSelection; } }
        /// <summary>
        /// Index into MenuEntryList; for a non-empty list the move methods wrap it so it stays
        /// between 0 and Count - 1.
        /// </summary>
        int currentSelection;

        /// <summary>
        /// Bounce animation of the selected entry.
        /// </summary>
        float BounceAmount, BounceTime;

        /// <summary>
        /// Fast Scroll function.
        /// </summary>
        bool Updating;
        /// <summary>
        /// Milliseconds each direction or shoulder button has been held. An action fires only while
        /// its timer is 0, and the timer returns to 0 after passing delayInit, which produces the
        /// hold-to-repeat.
        /// </summary>
        float JoyDownTime, JoyUpTime, DPadDownTime, DPadUpTime, PDownTime, PUpTime;
        /// <summary>
        /// Repeat interval in milliseconds. With 16 ms frames, holding down fires at once, the
        /// timer climbs to 208, is reset, and fires again on the next frame, about every 224 ms.
        /// </summary>
        int delayInit;
        /// <summary>
        /// While set, Update steps the selection toward scrollTo one entry at a time and skips
        /// input.
        /// </summary>
        bool FastScrolling;
        float FastScrollTimer;
        /// <summary>
        /// Entries with index from dispStart up to but not including dispEnd are the ones drawn.
        /// </summary>
        int dispStart, dispEnd;
        /// <summary>
        /// Window height in entries, set by the constructor or by FitToVerticalArea.
        /// </summary>
        public int MaxDisplayEntries { get; set; }

        #region Handy public properties
        public int BoundStart { get { return dispStart; } set { dispStart = value; } }
        public int BoundEnd { get { return dispEnd; } set { dispEnd = value; } }
        #endregion

        /// <summary>
        /// Index of the first newly unlocked entry. The default of 999 lets firstUnbeaten win the
        /// comparison in Update until something sets a lower value.
        /// </summary>
        public int FirstUnlock;
        /// <summary>
        /// Turns on the auto-scroll block in Update, which indexes CTMain.PlayerBestResults by
        /// entry, so that array must cover every entry.
        /// </summary>
        public bool ContainsUnlockables;
        /// <summary>
        /// Set by the PC screens for menus that only lay out their entries.
        /// </summary>
        public bool StaticList;
        /// <summary>
        /// When set, best results are read through CTMainMenu.SPTrialFetchList[i] instead of
        /// directly at index i.
        /// </summary>
        public bool FilterBestResults;

        #region Optimizations
        /// <summary>
        /// Fixed offsets are kept as fields so Draw adds them without building new vectors; offset2
        /// is the drop shadow shift.
        /// </summary>
        Vector2 offset0, offset2;
        Vector2 tempVec;
        #endregion

        /// <summary>
        /// Creates a menu showing the given number of entries at once.
        /// </summary>
        public MenuSystem(int displayEntries)
            : this()
        {
            // Both slots must exist even with one player, because input handling reads padState[1]
            // when deciding whether to clear timers.
            padState = new GamePadState[2];
            oldPadState = new GamePadState[2];
            pTest = 1;
            MenuEntryList = new List<MenuEntry>();
            SpriteFont = CTMain.Font48;
            OffsetX = 0;
            OffsetY = 0;
            // Starting line height for the 48 font; UpdateEntryPositions and FitToVerticalArea
            // measure it again with their own sample string.
            TextHeight = SpriteFont.MeasureString("|||").Y;
            TextSpacing = 8;
            textDrawPos = Vector2.Zero;
            Color = Color.Maroon;
            ColorDim = Color.Black;
            ColorDisabled = Color.Black;
            // Black at alpha 48, a faint shadow.
            ColorDropShadow = new Color(0, 0, 0, 48);
            offset0 = Vector2.Zero;
            offset2 = new Vector2(2, 2);
            DropShadow = true;
            currentSelection = 0;
            MaxDisplayEntries = displayEntries;
            dispStart = 0;
            // The window starts as 0 to displayEntries; CheckBoundaries trims dispEnd to the entry
            // count once the selection moves.
            dispEnd = displayEntries;
            JoyDownTime = 0;
            JoyUpTime = 0;
            DPadDownTime = 0;
            DPadUpTime = 0;
            delayInit = 200;
            PUpTime = 0;
            PDownTime = 0;
            BounceAmount = 0;
            BounceTime = 0;
            Updating = false;
            FastScrolling = false;
            FastScrollTimer = 0;
            FirstUnlock = 999;
            ContainsUnlockables = false;
            FilterBestResults = false;
            justPlayedClick = false;
            justPlayedClickTimer = 0;
        }

        /// <summary>
        /// Resets the selection and the display bounds to the top of the menu.
        /// </summary>
        public void ResetPosition()
        {
            currentSelection = 0;
            dispStart = 0;
            // dispEnd may exceed the entry count here; Draw checks each index against Count.
            dispEnd = MaxDisplayEntries;
        }

        /// <summary>
        /// Moves the selection Up by 1 card.
        /// </summary>
        public void MoveUp()
        {
            // Ignored while a message box is open or a screen transition runs, so the selection
            // cannot change underneath them.
            if (CTHUD.MessageBoxOpen || CTMain.bTransitioning)
            {
                return;
            }
            // Silent during fast scrolling, because Update calls MoveUp once per step and would
            // otherwise click for every entry passed.
            if (!justPlayedClick && !FastScrolling)
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuMove, 0.5f);
                justPlayedClick = true;
            }
            currentSelection--;
            if (currentSelection < 0)
            {
                // Wraps from the first entry to the last; with 5 entries, selection 0 becomes 4.
                currentSelection = MenuEntryList.Count - 1;
            }
            // Resetting the bounce makes the newly selected entry start its bob from rest.
            BounceTime = 0; BounceAmount = 0;
            CheckBoundaries();
        }

        /// <summary>
        /// Moves the selection Down by 1 card.
        /// </summary>
        public void MoveDown()
        {
            if (CTHUD.MessageBoxOpen || CTMain.bTransitioning)
            {
                return;
            }
            currentSelection++;
            // Wraps only when the index equals Count exactly; with 5 entries, selection 4 becomes
            // 0.
            if (currentSelection == MenuEntryList.Count)
            {
                currentSelection = 0;
            }
            if (!justPlayedClick)
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuMove, 0.5f);
                justPlayedClick = true;
            }
            BounceTime = 0; BounceAmount = 0;
            CheckBoundaries();
        }

        /// <summary>
        /// Moves the selection Up by specified card amount.
        /// </summary>
        public void PageUp()
        {
            if (CTHUD.MessageBoxOpen || CTMain.bTransitioning)
            {
                return;
            }
            if (!justPlayedClick && !FastScrolling)
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuMove, 0.5f);
                justPlayedClick = true;
            }
            // Jumps a whole window. Going past the top lands on the last entry, not on 0: with 20
            // entries and a window of 6, selection 3 becomes 19.
            currentSelection -= MaxDisplayEntries;
            if (currentSelection < 0)
            {
                currentSelection = MenuEntryList.Count - 1;
            }
            BounceTime = 0; BounceAmount = 0;
            CheckBoundaries();
        }

        /// <summary>
        /// Moves the selection Down by specified card amount.
        /// </summary>
        public void PageDown()
        {
            if (CTHUD.MessageBoxOpen || CTMain.bTransitioning)
            {
                return;
            }
            currentSelection += MaxDisplayEntries;
            // Overshooting the end wraps to the first entry: with 20 entries and a window of 6,
            // selection 17 gives 23, which becomes 0.
            if (currentSelection >= MenuEntryList.Count)
            {
                currentSelection = 0;
            }
            if (!justPlayedClick)
            {
                CTMain.Audio.PlaySound(AudioManager.sndMenuMove, 0.5f);
                justPlayedClick = true;
            }
            BounceTime = 0; BounceAmount = 0;
            CheckBoundaries();
        }

        /// <summary>
        /// Enforces that the menu stays within the specified boundary.
        /// </summary>
        void CheckBoundaries()
        {
            // When the selection is above the window, the window is re-anchored so the selection
            // becomes its top row.
            if (currentSelection < dispStart)
            {
                dispStart = currentSelection;
                dispEnd = currentSelection + MaxDisplayEntries;
            }
            // When the selection is at or past the window's end, the window shifts so the
            // selection becomes its bottom row; a window of 6 with selection 9 gives 4 to 10.
            if (currentSelection >= dispEnd)
            {
                dispEnd = currentSelection + 1;
                dispStart = currentSelection + 1 - MaxDisplayEntries;
            }

            // The first and last entries pin the window to the top or bottom of the list, which
            // also handles the wrap-around jumps of the move methods.
            if (currentSelection == 0)
            {
                dispStart = 0;
                dispEnd = MaxDisplayEntries;
            }
            if (currentSelection == MenuEntryList.Count - 1)
            {
                dispEnd = MenuEntryList.Count;
                dispStart = dispEnd - MaxDisplayEntries;
            }

            // Final clamps for lists shorter than the window: 4 entries, a window of 6 and the
            // last entry selected give dispEnd 4 and dispStart -2, clamped to 0.
            if (dispStart < 0)
            {
                dispStart = 0;
            }
            if (dispEnd > MenuEntryList.Count)
            {
                dispEnd = MenuEntryList.Count;
            }
        }

        /// <summary>
        /// Updates the entry positions.
        /// </summary>
        public void UpdateEntryPositions()
        {
            // Line height is measured before positioning, so a font change affects positions at
            // once.
            TextHeight = SpriteFont.MeasureString("Iy").Y;
            // Every entry is laid out, not only the visible ones; with TextHeight 50 and spacing
            // 8, entry 3 lands at OffsetY + 174. Draw computes Y from the window row instead, so
            // Position.Y is read mainly by the scroll arrows.
            for (int i = 0; i < MenuEntryList.Count; i++)
            {
                MenuEntry entry = MenuEntryList[i];
                entry.Position.X = OffsetX;
                entry.Position.Y = OffsetY + (TextHeight + TextSpacing) * i;
                MenuEntryList[i] = entry;
            }
        }

        /// <summary>
        /// Shifts the boundaries up to fit
        /// the selection at the top entry.
        /// </summary>
        public void MoveSelectionToTop()
        {
            // Shifts only when a full window fits from the selection: with 20 entries and a window
            // of 6, selection 10 gives 10 to 16, while selection 16 leaves the window unchanged.
            if (CurrentSelection + MaxDisplayEntries < MenuEntryList.Count)
            {
                BoundStart = CurrentSelection;
                BoundEnd = CurrentSelection + MaxDisplayEntries;
            }
        }

        /// <summary>
        /// Fits the drawing area to the specified upper and lower Y bounds.
        /// </summary>
        public void FitToVerticalArea(float UpperY, float LowerY, bool AdjustMaxDisplayEntries)
        {
            TextHeight = SpriteFont.MeasureString("Iy").Y;
            if (AdjustMaxDisplayEntries)
            {
                // The cast truncates, so a partial line is dropped; an area of 400 with lines of
                // 50 plus spacing 8 fits 6 entries.
                MaxDisplayEntries = (int)((LowerY - UpperY) / (TextHeight + TextSpacing));
            }
            float midY = UpperY + (LowerY - UpperY) / 2;
            // Centres the block of rows on the area's midpoint: UpperY 100, LowerY 500 and 6 rows
            // of 58 give OffsetY 300 - 174 = 126.
            OffsetY = midY - (((TextHeight + TextSpacing) * MaxDisplayEntries) / 2);
            UpdateEntryPositions();
        }

        /// <summary>
        /// True while either slide runs; Draw hides the scroll arrows then and Update skips input.
        /// </summary>
        public bool Transitioning
        {
            get
            {
                if (TransitionIn || TransitionOut)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Added to every drawn position; it grows during a slide-out and shrinks back to 0 during
        /// a slide-in.
        /// </summary>
        public Vector2 TransitionOffset;
        /// <summary>
        /// Set by callers to start a slide; Update clears each flag when its slide ends.
        /// </summary>
        public bool TransitionOut, TransitionIn;
        float testT;
        public void Update(GameTime gameTime)
        {
            if (TransitionOut)
            {
                // Speed is 4096 times elapsed milliseconds times CTMain.GT, so distance tracks
                // frame time.
                TransitionOffset.X += 4096 * (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                testT = CTMain.TITLESAFEAREA.Y + 128;
                // Progress runs from 0 to 1 as the menu's left edge moves from OffsetX to 16 past
                // the screen's right edge, and the title rises from TITLESAFEAREA.Y + 64 toward
                // -64 by that fraction.
                CTHUD.vecTitlePos.Y = -64 + testT * (1f - (TransitionOffset.X / (CTMain.SCREENAREA.Right + 16 - OffsetX)));
                CTMain.vecMenuBottom.Y = CTMain.SCREENAREA.Bottom - 512;
                // The bottom art moves down by up to 512 in step with the same fraction and is
                // never placed above its rest line, 512 above the screen bottom.
                CTMain.vecMenuBottom.Y += 512f * (TransitionOffset.X / (CTMain.SCREENAREA.Right + 16 - OffsetX));
                if (CTMain.vecMenuBottom.Y < CTMain.SCREENAREA.Bottom - 512)
                {
                    CTMain.vecMenuBottom.Y = CTMain.SCREENAREA.Bottom - 512;               
                }

                // The slide-out ends once the left edge is 16 past the right edge. The menu
                // deactivates, CTMain.bMenuTransitionIn lets the next menu slide in, and a queued
                // game state is applied.
                if (OffsetX + TransitionOffset.X >= CTMain.SCREENAREA.Right + 16)
                {
                    TransitionOut = false;
                    Active = false;
                    CTMain.bMenuTransitionIn = true;
                    if (CTMain.bAssignNewGameState)
                    {
                        CTMain.GameState = CTMain.TransitionState;
                    }
                    int OldBottomIndex;
                    OldBottomIndex = CTMain.MenuBottomIndex;
                    // Draws until the index differs from the old one, so texMenuBottom must hold
                    // at least two textures.
                    while (CTMain.MenuBottomIndex == OldBottomIndex)
                    {
                        CTMain.MenuBottomIndex = CTIngame.Random.Next(0, CTMain.texMenuBottom.Length);
                    }
                }
            }

            // A slide-in waits until a finished slide-out has set CTMain.bMenuTransitionIn.
            if (TransitionIn && CTMain.bMenuTransitionIn)
            {
                TransitionOffset.X -= 4096 * (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                testT = CTMain.TITLESAFEAREA.Y + 128;
                // The title moves back down to TITLESAFEAREA.Y + 64 as the offset shrinks to 0.
                CTHUD.vecTitlePos.Y = CTMain.TITLESAFEAREA.Y + 64  - testT * (TransitionOffset.X / (CTMain.SCREENAREA.Right + 16 - OffsetX));
                CTMain.vecMenuBottom.Y = CTMain.SCREENAREA.Bottom - 512;
                CTMain.vecMenuBottom.Y += 512f * (TransitionOffset.X / (CTMain.SCREENAREA.Right + 16 - OffsetX));
                if (CTMain.vecMenuBottom.Y < CTMain.SCREENAREA.Bottom - 512)
                {
                    CTMain.vecMenuBottom.Y = CTMain.SCREENAREA.Bottom - 512;
                }

                // An overshoot below 0 is snapped to 0, and both the local and the global
                // transition flags are cleared.
                if (TransitionOffset.X <= 0)
                {
                    TransitionOffset.X = 0;
                    CTMain.bMenuTransitionIn = false;
                    TransitionIn = false;
                    CTMain.MenuTransitioning = false;
                }
            }
            // Clears a leftover offset when no slide runs here or globally, so entries return to
            // their laid-out positions.
            if (!Transitioning && TransitionOffset.X != 0 && !CTMain.MenuTransitioning)
            {
                TransitionOffset.X = 0;
            }

            // No scrolling, bouncing or input while a slide is running.
            if (TransitionIn || TransitionOut)
            {
                return;
            }

            #region FastScroll
            // firstUnbeaten becomes the first enabled entry whose best result is 0, read directly
            // or through SPTrialFetchList when FilterBestResults is set.
            if (ContainsUnlockables)
            {
                checkUpdates = 0;
                for (int i = 0; i < MenuEntryList.Count; i++)
                {
                    if (!FilterBestResults &&
                        MenuEntryList[i].Enabled &&
                        CTMain.PlayerBestResults[i]== 0)
                    {
                        firstUnbeaten = i;
                        break;
                    }
                    if (FilterBestResults && 
                        MenuEntryList[i].Enabled && 
                        CTMain.PlayerBestResults[CTMainMenu.SPTrialFetchList[i]] == 0)
                    {
                        firstUnbeaten = i;
                        break;
                    }
                }
                // An entry with a running bounce outside the window starts a fast scroll toward
                // it; one inside the window moves the selection to whichever of FirstUnlock and
                // firstUnbeaten is lower.
                for (int i = 0; i < MenuEntryList.Count; i++)
                {
                    if (MenuEntryList[i].UpdateBounceAmount > 0)
                    {
                        if (i < dispStart || i >= dispEnd)
                        {
                            FastScrolling = true;
                            scrollTo = i;
                            break;
                        }
                    }
                    if (MenuEntryList[i].UpdateBounceAmount > 0)
                    {
                        if (i >= dispStart && i < dispEnd &&
                            currentSelection != i && !FastScrolling)
                        {
                            BounceTime = 0;
                            if (FirstUnlock <= firstUnbeaten)
                            {
                                currentSelection = FirstUnlock;
                            }
                            else
                            {
                                currentSelection = firstUnbeaten;
                            }
                            break;
                        }
                        else if (MenuEntryList[i].UpdateBounceAmount > 0 &&
                            i >= dispStart && i < dispEnd &&
                            currentSelection != i && !FastScrolling)
                        {
                            if (FirstUnlock <= firstUnbeaten)
                            {
                                currentSelection = FirstUnlock;
                            }
                            else
                            {
                                currentSelection = firstUnbeaten;
                            }
                            BounceTime = 0;
                            break;
                        }
                        
                    }
                }
                for (int i = 0; i < MenuEntryList.Count; i++)
                {
                    if (MenuEntryList[i].UpdateBounceAmount > 0)
                    {
                        checkUpdates++;
                    }
                }
                // With no bounce running, a selection above the window is pulled to dispStart and
                // then stepped back up to its old index by fast scrolling.
                if (checkUpdates == 0)
                {
                    if (currentSelection < dispStart)
                    {
                        FastScrolling = true;
                        scrollTo = currentSelection;
                        currentSelection = dispStart;
                    }
                }
                if (FastScrolling)
                {
                    // Elapsed milliseconds become seconds here, not GT-scaled, so the scroll moves
                    // at most one entry per 0.02 s.
                    FastScrollTimer += gameTime.ElapsedGameTime.Milliseconds * 0.001f;
                    if (FastScrollTimer > 0.02f)
                    {
                        FastScrollTimer = 0;
                        if (currentSelection > scrollTo)
                        {
                            // Upward steps go through MoveUp, which stays silent while
                            // FastScrolling is set and updates the window.
                            MoveUp();
                        }
                        else if (currentSelection < scrollTo)
                        {
                            // Downward steps skip MoveDown: they clamp at the last entry instead
                            // of wrapping and put the selection at the top of the window.
                            currentSelection += 1;
                            if (currentSelection >= MenuEntryList.Count)
                            {
                                currentSelection = MenuEntryList.Count - 1;
                            }
                            MoveSelectionToTop();
                        }
                        else if (currentSelection == scrollTo)
                        {
                            scrollTo = 0;
                            FastScrolling = false;
                        }
                    }
                    // Pulls the window down when the scroll has reached the last entry at its end.
                    if (currentSelection == dispEnd && currentSelection == MenuEntryList.Count - 1)
                    {
                        dispEnd = MenuEntryList.Count;
                        dispStart = MenuEntryList.Count - MaxDisplayEntries;
                    }
                    // Input and bounce animation are skipped on every frame of a fast scroll.
                    return;
                }
            }
            #endregion

            #region Extra Sound Properties           
            if (justPlayedClick)
            {
                justPlayedClickTimer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (justPlayedClickTimer > 0.1f)
                {
                    justPlayedClick = false;
                    justPlayedClickTimer = 0;
                }
            }
            #endregion

            #region Bounce Options
            // sin of BounceTime / 5 degrees completes a half cycle every 900 ms, and the absolute
            // value gives the selected entry a 0 to 32 bob.
            BounceTime += gameTime.ElapsedGameTime.Milliseconds;
            BounceAmount = Math.Abs((float)Math.Sin(MathHelper.ToRadians(BounceTime / 5)) * 32);

            #region Updating Cards
            Updating = false;
            for (int i = 0; i < MenuEntryList.Count; i++)
            {
                if (MenuEntryList[i].UpdateBounceAmount > 0)
                {
                    MenuEntry tempEntry = MenuEntryList[i];
                    // Each entry bounce runs once: when UpdateBounceAmount passes 900 the sine
                    // turns negative, and both values return to 0.
                    tempEntry.UpdateBounceAmount += gameTime.ElapsedGameTime.Milliseconds;
                    tempEntry.BouncePosition = (float)Math.Sin(MathHelper.ToRadians(tempEntry.UpdateBounceAmount / 5)) * 32;
                    // Plays the unlock sound once, on the first frame of the bounce.
                    if (tempEntry.JustUpdated)
                    {
                        tempEntry.JustUpdated = false;
                        CTMain.Audio.PlaySound(AudioManager.sndLevelUnlock);
                    }
                    if (tempEntry.BouncePosition < 0)
                    {
                        tempEntry.BouncePosition = 0;
                        tempEntry.UpdateBounceAmount = 0;
                    }
                    MenuEntryList[i] = tempEntry;
                    // Only bounces inside the window hold back input; ones off-screen do not.
                    if (i >= BoundStart && i < BoundEnd)
                    {
                        Updating = true;
                    }
                }
            }
            // Don't allow processing inputs with Guide open
            if (Updating || Guide.IsVisible)
            {
                return;
            }
            #endregion

            #endregion

            #region Options
            // The second pad is read only on the multiplayer menus listed here; elsewhere pTest
            // stays 1 and only the first pad drives the menu.
            if (CTMain.Player2Active)
            {
                if (CTMultiplayerMenu.menuCustomLevels.Active ||
                    CTMultiplayerMenu.menuMultiplayer.Active ||
                    CTMultiplayerMenu.menuOfficialLevels.Active ||
                    CTMultiplayerMenu.menuPowerups.Active)
                {
                    pTest = 2;
                    padState[1] = CTMain.PadState2;
                    oldPadState[1] = CTMain.OldPadState2;
                }
                else
                {
                    pTest = 1;
                }
            }
            else
            {
                pTest = 1;
            }
            padState[0] = CTMain.PadState;
            oldPadState[0] = CTMain.OldPadState;
            for (int i = 0; i < pTest; i++)
            {
                // Each action fires only while its timer is 0, that is on the first frame held or
                // on the frame after the timer wraps past delayInit.
                if (padState[i].ThumbSticks.Left.Y < -0.25f && JoyDownTime == 0)
                {
                    MoveDown();
                }
                if (padState[i].ThumbSticks.Left.Y > 0.25f && JoyUpTime == 0)
                {
                    MoveUp();
                }
                if (padState[i].IsButtonDown(Buttons.DPadDown) && DPadDownTime == 0)
                {
                    MoveDown();
                }
                if (padState[i].IsButtonDown(Buttons.DPadUp) && DPadUpTime == 0)
                {
                    MoveUp();
                }
                if (padState[i].IsButtonDown(Buttons.RightShoulder) && PDownTime == 0)
                {
                    PageDown();
                }
                if (padState[i].IsButtonDown(Buttons.LeftShoulder) && PUpTime == 0)
                {
                    PageUp();
                }
                if (padState[i].ThumbSticks.Left.Y < -0.25f || padState[i].IsButtonDown(Buttons.DPadDown))
                {
                    // Holding one direction zeroes the other direction's timer, so a reversal
                    // fires at once.
                    JoyDownTime += gameTime.ElapsedGameTime.Milliseconds; JoyUpTime = 0;
                }
                if (padState[i].ThumbSticks.Left.Y > 0.25f || padState[i].IsButtonDown(Buttons.DPadUp))
                {
                    JoyUpTime += gameTime.ElapsedGameTime.Milliseconds; JoyDownTime = 0;
                }
                // Stick timers clear only when both pads' sticks rest at exactly 0.
                if (padState[0].ThumbSticks.Left.Y == 0 && padState[1].ThumbSticks.Left.Y == 0)
                {
                    JoyUpTime = 0; JoyDownTime = 0;
                }
                if (padState[i].IsButtonDown(Buttons.DPadDown))
                {
                    DPadDownTime += gameTime.ElapsedGameTime.Milliseconds;
                }
                if (padState[i].IsButtonDown(Buttons.DPadUp))
                {
                    DPadUpTime += gameTime.ElapsedGameTime.Milliseconds;
                }
                // D-pad and shoulder timers clear when neither pad holds the button, so releasing
                // and pressing again fires immediately.
                if (!padState[0].IsButtonDown(Buttons.DPadUp) && !padState[1].IsButtonDown(Buttons.DPadUp))
                {
                    DPadUpTime = 0;
                }
                if (!padState[0].IsButtonDown(Buttons.DPadDown) && !padState[1].IsButtonDown(Buttons.DPadDown))
                {
                    DPadDownTime = 0;
                }
                if (padState[i].IsButtonDown(Buttons.RightShoulder))
                {
                    PDownTime += gameTime.ElapsedGameTime.Milliseconds;
                }
                if (padState[i].IsButtonDown(Buttons.LeftShoulder))
                {
                    PUpTime += gameTime.ElapsedGameTime.Milliseconds;
                }
                if (!padState[0].IsButtonDown(Buttons.RightShoulder) && !padState[1].IsButtonDown(Buttons.RightShoulder))
                {
                    PDownTime = 0;
                }
                if (!padState[0].IsButtonDown(Buttons.LeftShoulder) && !padState[1].IsButtonDown(Buttons.LeftShoulder))
                {
                    PUpTime = 0;
                }
                // Wrapping each timer back to 0 past delayInit sets up the next repeat on the
                // following frame.
                if (JoyUpTime > delayInit)
                {
                    JoyUpTime = 0;
                }
                if (JoyDownTime > delayInit)
                {
                    JoyDownTime = 0;
                }
                if (DPadUpTime > delayInit)
                {
                    DPadUpTime = 0;
                }
                if (DPadDownTime > delayInit)
                {
                    DPadDownTime = 0;
                }
                if (PDownTime > delayInit)
                {
                    PDownTime = 0;
                }
                if (PUpTime > delayInit)
                {
                    PUpTime = 0;
                }
            }

            // Keyboard moves fire only on the press edge and do not repeat while held; Insert and
            // Delete page up and down.
            if (CTMain.KeyState.IsKeyDown(Keys.Down) && CTMain.OldKeyState.IsKeyUp(Keys.Down))
            {
                MoveDown();
            }
            if (CTMain.KeyState.IsKeyDown(Keys.Up) && CTMain.OldKeyState.IsKeyUp(Keys.Up))
            {
                MoveUp();
            }
            if (CTMain.KeyState.IsKeyDown(Keys.Insert) && CTMain.OldKeyState.IsKeyUp(Keys.Insert))
            {
                PageUp();
            }
            if (CTMain.KeyState.IsKeyDown(Keys.Delete) && CTMain.OldKeyState.IsKeyUp(Keys.Delete))
            {
                PageDown();
            }

            #endregion
        }
        /// <summary>
        /// Row counter within the visible window, reset at the start of each Draw.
        /// </summary>
        int temp2;
        public void Draw()
        {
            temp2 = 0;
            // The Count check covers a dispEnd beyond the list, as after ResetPosition on a short
            // list.
            for (int i = dispStart; i < dispEnd; i++)
            {
                if (i < MenuEntryList.Count)
                {
                    if (i == currentSelection)
                    {
                        // The selected entry uses the shared BounceAmount; the others use their
                        // own unlock bounce, which Update sets back to 0 when it ends.
                        textDrawPos.X = MenuEntryList[i].Position.X + BounceAmount;
                    }
                    else
                    {
                        textDrawPos.X = MenuEntryList[i].Position.X + MenuEntryList[i].BouncePosition;
                    }
                    // Y comes from the row within the window, not from Position.Y, so the first
                    // visible entry sits at OffsetY.
                    textDrawPos.Y = OffsetY + ((TextHeight + TextSpacing) * temp2);
                    temp2++;
                    // Disabled entries get no shadow. The shadow uses layer depth 0.50 and the
                    // text 0.25, which orders them only when the caller's SpriteBatch sorts by
                    // depth.
                    if (DropShadow && MenuEntryList[i].Enabled)
                    {
                        CTMain.SpriteBatch.DrawString(SpriteFont,
                                                      MenuEntryList[i].Text,
                                                      textDrawPos + offset2 + TransitionOffset,
                                                      ColorDropShadow, 0, MenuEntryList[i].Origin,
                                                      MenuEntryList[i].CurrentScale, SpriteEffects.None, 0.50f);
                    }
                    if (MenuEntryList[i].Enabled)
                    {
                        CTMain.SpriteBatch.DrawString(SpriteFont,
                                                      MenuEntryList[i].Text,
                                                      textDrawPos + TransitionOffset,
                                                      i == CurrentSelection ? Color : ColorDim, 0, MenuEntryList[i].Origin,
                                                      MenuEntryList[i].CurrentScale, SpriteEffects.None, 0.25f);
                    }
                    else
                    {
                        CTMain.SpriteBatch.DrawString(SpriteFont,
                                                      MenuEntryList[i].Text,
                                                      textDrawPos + TransitionOffset,
                                                      ColorDisabled, 0, MenuEntryList[i].Origin,
                                                      MenuEntryList[i].CurrentScale, SpriteEffects.None, 0.25f);
                    }
                }
            }

            // The up arrow shows when entries lie above the window and the down arrow when entries
            // lie below it.
            if (!Transitioning)
            {
                if (BoundStart > 0 && MenuEntryList.Count > 0)
                {
                    // Entry 0 and entry MaxDisplayEntries - 1 have laid-out positions on the
                    // window's first and last rows, because both layouts use the same OffsetY and
                    // line step.
                    tempVec.X = MenuEntryList[0].Position.X + 8;
                    tempVec.Y = MenuEntryList[0].Position.Y - 24;
                    CTMain.SpriteBatch.Draw(CTHUD.texArrowUp, tempVec, ColorDim);
                }

                if (MenuEntryList.Count > 0 && BoundEnd < MenuEntryList.Count)
                {
                    // Reads entry MaxDisplayEntries - 1, so the list must hold at least
                    // MaxDisplayEntries entries when this arrow is drawn.
                    tempVec.X = MenuEntryList[MaxDisplayEntries - 1].Position.X + 8;
                    tempVec.Y = MenuEntryList[MaxDisplayEntries - 1].Position.Y + TextHeight + TextSpacing - 8;
                    CTMain.SpriteBatch.Draw(CTHUD.texArrowDown, tempVec, ColorDim);
                }
            }
        }
        /// <summary>
        /// pTest is how many pads Update reads, scrollTo is the fast-scroll target index, and
        /// firstUnbeaten is the first enabled entry with no best result.
        /// </summary>
        int pTest; int scrollTo; int firstUnbeaten;
        /// <summary>
        /// Number of entries with a running bounce, counted again on each Update for menus with
        /// unlockables.
        /// </summary>
        int checkUpdates;
    }
}
