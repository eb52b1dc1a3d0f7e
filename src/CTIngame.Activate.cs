/*
 * Resets the shared per-level state of the ingame screen and prepares the current level's objects
 * before play begins. Activate picks the level style from the last menu selection, shifts and
 * orders objects, resolves player targets and elevators by stored IDs, builds the ruleset and
 * per-player bullseye containers, fills the particle manager's solid-object list, and clears the
 * effect managers. For special levels it then calls ActivateSpecialFeatures, which places score
 * and timer HUD positions and applies per-level style and rule overrides. Nearly everything is
 * written to static fields, so the order of steps matters: some later steps read values that
 * earlier ones set.
 */
#region Using Statements
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
#endregion

namespace CuteThingsDyingViolently
{
    public partial class CTIngame : Microsoft.Xna.Framework.DrawableGameComponent
    {
        #region Initializing the Level

        /// <summary>
        /// Every step after the style selection runs whatever the game state is; only the style
        /// choice and the vertical offset check for GameState.Ingame.
        /// </summary>
        public static void Activate()
        {
            // Resets flags left over from the previous level; both menus' FirstUnlock values are
            // set to 999 here.
            HasCheckedSpecialScores = false;

            UpdateBloodFX = true;
            UpdateFirstBlood = false;

            CTMainMenu.SPCampaignMenu.FirstUnlock = 999;
            CTMainMenu.SPTrialMenu.FirstUnlock = 999;

            Critter.CritterLastFlicked = null;

            // Removes leftover bitmap files from the working directory if they exist.
            if (File.Exists("test.bmp"))
            {
                File.Delete("test.bmp");
            }
            if (File.Exists("test2.bmp"))
            {
                File.Delete("test2.bmp");
            }

            // Empties JunkList from the back, clearing each slot before removing it, so no index
            // shifting occurs during removal.
            for (int t = JunkList.Count - 1; t >= 0; t--)
            {
                JunkList[t] = null;
                JunkList.RemoveAt(t);
            }

            if (CTMain.GameState == GameState.Ingame)
            {
                // Full campaign: each block of ten selections maps to one style, e.g. selection 23
                // falls in 20..29 and gives Tropics; anything above 49 gives Storm.
                if (LevelCurrent.RulesetType == RulesetType.Singleplayer && CTMainMenu.menuLastActive == (int)MenuState.MenuSPCampaign && !Guide.IsTrialMode)
                {   //Forest
                    if (CTMainMenu.SPCampaignMenu.CurrentSelection <= 9)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Forest;
                    }//Desert
                    else if (CTMainMenu.SPCampaignMenu.CurrentSelection >= 10 &&
                        CTMainMenu.SPCampaignMenu.CurrentSelection <= 19)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Desert;
                    }//Tropics
                    else if (CTMainMenu.SPCampaignMenu.CurrentSelection >= 20 &&
                        CTMainMenu.SPCampaignMenu.CurrentSelection <= 29)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Tropics;
                    }//Autumn
                    else if (CTMainMenu.SPCampaignMenu.CurrentSelection >= 30 &&
                        CTMainMenu.SPCampaignMenu.CurrentSelection <= 39)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Autumn;
                    }//Snowy
                    else if (CTMainMenu.SPCampaignMenu.CurrentSelection >= 40 &&
                        CTMainMenu.SPCampaignMenu.CurrentSelection <= 49)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Snowy;
                    }//Storm
                    else
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Storm;
                    }
                }
                else if (LevelCurrent.RulesetType == RulesetType.Singleplayer && CTMainMenu.menuLastActive == (int)MenuState.MenuSPCampaign && Guide.IsTrialMode)
                {   //Forest
                    // Trial menu: pairs of selections share a style up to 7, then 8 and 9 each get
                    // their own; any other selection leaves LevelStyle as it was.
                    if (CTMainMenu.SPTrialMenu.CurrentSelection == 0 ||
                        CTMainMenu.SPTrialMenu.CurrentSelection == 1)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Forest;
                    }//Desert
                    else if (CTMainMenu.SPTrialMenu.CurrentSelection == 2 ||
                        CTMainMenu.SPTrialMenu.CurrentSelection == 3)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Desert;
                    }//Tropics
                    else if (CTMainMenu.SPTrialMenu.CurrentSelection == 4 ||
                        CTMainMenu.SPTrialMenu.CurrentSelection == 5)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Tropics;
                    }//Autumn
                    else if (CTMainMenu.SPTrialMenu.CurrentSelection == 6 ||
                        CTMainMenu.SPTrialMenu.CurrentSelection == 7)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Autumn;
                    }//Snowy
                    else if (CTMainMenu.SPTrialMenu.CurrentSelection == 8)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Snowy;
                    }//Storm
                    else if (CTMainMenu.SPTrialMenu.CurrentSelection == 9)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Storm;
                    }
                }
            }

            Viewport vp = CTMain.graphics.GraphicsDevice.Viewport;

            // On screens taller than 720 pixels, every object is moved down by half the extra
            // height, e.g. a 1080-pixel viewport gives (1080 - 720) / 2 = 180 pixels.
            if (vp.Height > 720 && CTMain.GameState == GameState.Ingame)
            {
                Vector2 vecOffset = new Vector2(0, (CTMain.graphics.GraphicsDevice.Viewport.Height - 720f) / 2f);

                foreach (LevelObject lvlObj in LevelCurrent.ListAllObjects)
                {
                    lvlObj.Position += vecOffset;
                }
            }

            bool bMatch;
            {
                foreach (LevelObject lvlObj in LevelCurrent.ListAllObjects)
                {
                    do
                    {
                        bMatch = true;
                        // Picks a random tiebreaker of 1..511 times 0.0001 (0.0001 to 0.0511) and
                        // retries until no other object with the same DrawOrder has the same
                        // value.
                        lvlObj.DrawOrderModifier = CTLevelEditor.Random.Next(1, 512) * 0.0001f;

                        foreach (LevelObject lvlObj2 in LevelCurrent.ListAllObjects)
                        {
                            if (lvlObj2.DrawOrderModifier == lvlObj.DrawOrderModifier &&
                                lvlObj2.DrawOrder == lvlObj.DrawOrder &&
                                lvlObj2 != lvlObj)
                            {
                                bMatch = false;
                            }
                        }
                    } while (!bMatch);
                }
            
            
            
                // Clears both targets so a previous level's targets cannot remain if this level
                // has none with matching IDs.
                LevelCurrent.TargetPlayer1 = null;
                LevelCurrent.TargetPlayer2 = null;

                foreach (LevelObject lvlObj in LevelCurrent.ListAllObjects)
                {
                    // Targets and elevators are found by comparing each object's UniqueID with the
                    // IDs stored on the level; the target's bounding-rectangle center is recorded
                    // in posTargetPlayer before the rectangle is shrunk further down.
                    if (lvlObj.Type == typeof(Target))
                    {
                        if (LevelCurrent.MP_TargetPlayer1 == lvlObj.UniqueID)
                        {
                            LevelCurrent.TargetPlayer1 = (Target)lvlObj;
                            posTargetPlayer[0] = new Vector2(LevelCurrent.TargetPlayer1.BoundingRectangle.Center.X, LevelCurrent.TargetPlayer1.BoundingRectangle.Center.Y);
                        }
                        else if (LevelCurrent.MP_TargetPlayer2 == lvlObj.UniqueID)
                        {
                            LevelCurrent.TargetPlayer2 = (Target)lvlObj;
                            posTargetPlayer[1] = new Vector2(LevelCurrent.TargetPlayer2.BoundingRectangle.Center.X, LevelCurrent.TargetPlayer2.BoundingRectangle.Center.Y);
                        }
                    }
                    else if (lvlObj.Type == typeof(Elevator))
                    {
                        if (LevelCurrent.MP_Elevator1 == lvlObj.UniqueID)
                        {
                            LevelCurrent.Elevator1 = (Elevator)lvlObj;
                        }
                        else if (LevelCurrent.MP_Elevator2 == lvlObj.UniqueID)
                        {
                            LevelCurrent.Elevator2 = (Elevator)lvlObj;
                        }
                    }
                }

                // With no matching target, a default 64x64 target is created at the title-safe
                // center and placed at vecCenterScreen.
                if (LevelCurrent.TargetPlayer1 == null)
                {
                    LevelCurrent.TargetPlayer1 =
                        new Target(new Rectangle(CTMain.TITLESAFEAREA.Center.X - 32, CTMain.TITLESAFEAREA.Center.Y - 32, 64, 64), 6);
                    LevelCurrent.TargetPlayer1.Position = vecCenterScreen;
                }

                // Multiplayer needs a second target: it goes 128 pixels right of center, and if
                // player 1 still sits at the center it moves 128 left, leaving them 256 pixels
                // apart.
                if (LevelCurrent.RulesetType == RulesetType.Multiplayer && LevelCurrent.TargetPlayer2 == null)
                {
                    LevelCurrent.TargetPlayer2 =
                        new Target(new Rectangle(CTMain.TITLESAFEAREA.Center.X - 32, CTMain.TITLESAFEAREA.Center.Y - 32, 64, 64), 6);
                    LevelCurrent.TargetPlayer2.Position = vecCenterScreen + new Vector2(128, 0);
                    if(LevelCurrent.TargetPlayer1.Position == vecCenterScreen)
                        LevelCurrent.TargetPlayer1.Position -= new Vector2(128, 0);
                }

                

                TargetPlayer[0] = LevelCurrent.TargetPlayer1;
                // Slot 1 is only written when a second target exists; otherwise it keeps its
                // earlier value.
                if (LevelCurrent.TargetPlayer2 != null)
                {
                    TargetPlayer[1] = LevelCurrent.TargetPlayer2;
                }

                // An existing ruleset is kept; one is built from RulesetType only when none is
                // set.
                if (LevelCurrent.Ruleset == null)
                {
                    LevelCurrent.Ruleset = new Ruleset(LevelCurrent.RulesetType);
                }
                
                #region Initialize the Ghost Timer
                // Resets the ghost timer fields here and the static ghost state on PhysObject.
                GhostLastTargetAngle = -999f;
                GhostAllowedTime = 5f;
                GhostCurrentTime = 0;
                GhostAllowedDotTime = 0.5f;
                GhostDotTime = 0;
                GhostDots = 8;
                GhostVisible = false;
                GhostAlpha = 1f;
                GhostArrowAngle = 0;
                PhysObject.GhostObject = null;

                PhysObject.GhostAvailable = false;
                PhysObject.GhostVisible = false;
                PhysObject.GhostTimer = 0;
                PhysObject.GhostTimerStep = 0;
                #endregion
                OriginalCritterCount = 0;
                TotalSaveableCritters = 0;
                AutoLevelEndDelay = 0;
                TotalDeadCritters = 0;
                // OriginalCritterCount counts every critter; TotalSaveableCritters counts only
                // critters whose Enabled flag is false.
                foreach (LevelObject lvlObj in LevelCurrent.ListAllObjects)
                {
                    if (lvlObj.Type == typeof(Critter))
                    {
                        OriginalCritterCount++;
                        if (!lvlObj.Enabled)
                        {
                            TotalSaveableCritters++;
                        }
                    }
                }

                {
                    if (LevelCurrent.RulesetType == RulesetType.Multiplayer)
                    {
                        // Walks the object list backwards so RemoveAt does not skip the next
                        // entry; each bullseye is moved out of the level into P1's container if
                        // disabled or P2's if enabled, and TotalObjects is decremented to stay in
                        // step with the list.
                        for (int x = LevelCurrent.ListAllObjects.Count - 1; x >= 0; x--)
                        {
                            if (LevelCurrent.ListAllObjects[x].Type == typeof(Bullseye))
                            {
                                if (!LevelCurrent.ListAllObjects[x].Enabled)
                                {
                                    LevelCurrent.Ruleset.P1TargetsContainer.Add((Bullseye)LevelCurrent.ListAllObjects[x]);
                                }
                                else
                                {
                                    LevelCurrent.Ruleset.P2TargetsContainer.Add((Bullseye)LevelCurrent.ListAllObjects[x]);
                                }

                                LevelCurrent.ListAllObjects.RemoveAt(x);
                                LevelCurrent.TotalObjects--;
                            }
                        }

                        // After the ruleset fills its containers, up to two active targets per
                        // player are moved back into the level, e.g. three active P1 targets
                        // leaves one in P1TargetsActive.
                        LevelCurrent.Ruleset.mp_FillContainers(LevelCurrent);

                        if (LevelCurrent.Ruleset.P1TargetsActive.Count > 0)
                        {
                            LevelCurrent.ListAllObjects.Add(LevelCurrent.Ruleset.P1TargetsActive[0]);
                            LevelCurrent.Ruleset.P1TargetsActive.RemoveAt(0);

                            if (LevelCurrent.Ruleset.P1TargetsActive.Count > 0)
                            {
                                LevelCurrent.ListAllObjects.Add(LevelCurrent.Ruleset.P1TargetsActive[0]);
                                LevelCurrent.Ruleset.P1TargetsActive.RemoveAt(0);
                            }
                        }
                        if (LevelCurrent.Ruleset.P2TargetsActive.Count > 0)
                        {
                            LevelCurrent.ListAllObjects.Add(LevelCurrent.Ruleset.P2TargetsActive[0]);
                            LevelCurrent.Ruleset.P2TargetsActive.RemoveAt(0);

                            if (LevelCurrent.Ruleset.P2TargetsActive.Count > 0)
                            {
                                LevelCurrent.ListAllObjects.Add(LevelCurrent.Ruleset.P2TargetsActive[0]);
                                LevelCurrent.Ruleset.P2TargetsActive.RemoveAt(0);
                            }
                        }
                    }

                    // Shrinks both targets' bounding rectangles to 16x16; this happens after their
                    // centers were copied into posTargetPlayer above.
                    LevelCurrent.TargetPlayer1.BoundingRectangle.Width = 16;
                    LevelCurrent.TargetPlayer1.BoundingRectangle.Height = 16;
                    if (LevelCurrent.TargetPlayer2 != null)
                    {
                        LevelCurrent.TargetPlayer2.BoundingRectangle.Width = 16;
                        LevelCurrent.TargetPlayer2.BoundingRectangle.Height = 16;
                    }


                    // The solid-object list is rebuilt from scratch after the bullseyes were
                    // re-added, leaving out buttons, buzzsaws, bombs and bullseyes even when they
                    // are solid.
                    CTMain.ParticleManager.Activate(LevelCurrent);
                    CTMain.ParticleManager.RefreshGlobalParticleList();
                    CTMain.ParticleManager.ListOfSolidObjects = new List<LevelObject>();

                    for (int x = 0; x < LevelCurrent.ListAllObjects.Count; x++)
                    {
                        if (LevelCurrent.ListAllObjects[x].IsSolidObject &&
                            LevelCurrent.ListAllObjects[x].Type != typeof(Button) &&
                            LevelCurrent.ListAllObjects[x].Type != typeof(Buzzsaw) &&
                            LevelCurrent.ListAllObjects[x].Type != typeof(Bomb)  &&
                            LevelCurrent.ListAllObjects[x].Type != typeof(Bullseye))
                        {
                            CTMain.ParticleManager.ListOfSolidObjects.Add(LevelCurrent.ListAllObjects[x]);
                        }
                    }
                    // Caches the list size in CountOfSolidObjects alongside the list.
                    CTMain.ParticleManager.CountOfSolidObjects = CTMain.ParticleManager.ListOfSolidObjects.Count;
                    


                    Quadtree = new Quadtree();
                    CTIngame.ShakeLimit = 0.0f;
                    LevelCurrent.BossLevel = false;
                    // BossLevel is set if any BossBot is in the level.
                    foreach (LevelObject i in LevelCurrent.ListAllObjects)
                    {
                        if (i.Type == typeof(BossBot))
                        {
                            LevelCurrent.BossLevel = true;
                        }
                    }

                    // Resets the light mask, end-of-level state and failure messages, giving the
                    // everything-died message a 3-second display time.
                    texLight_Mask = null;

                    EndLevelCircleSize = 0f;
                    EndLevelCheck = false;
                    EndLevelWait = 0f;

                    deadCheck = 0;
                    waitForDeadMessage = false;
                    msgEverythingDied.Visible = false;
                    msgEverythingDied.DisplayTime = 3f;
                    msgFailureQuit.Visible = false;
                    msgFailureRestart.Visible = false;

                    CTIngame.InitOffset = -1;

                    foreach (LevelObject i in LevelCurrent.ListAllObjects)
                    {
                        // Random.Next(-1, 2) returns -1, 0 or 1, so each object gets one of nine
                        // directions on the two axes, including (0, 0), with an offset amount of
                        // 1024.
                        i.InitOffsetDir = new Vector2(Random.Next(-1, 2), Random.Next(-1, 2));
                        i.InitOffsetAmount = 1024;
                    }
                    foreach (LevelObject i in LevelCurrent.ListAllObjects)
                    {
                        if (i.Colorable)
                        {
                            // Colorable objects take their color from ColorList by their stored
                            // ColorIndex.
                            i.Color = ColorList[i.ColorIndex];
                        }
                    }

                    for (int x = LevelCurrent.ListAllObjects.Count - 1; x >= 0; x--)
                    {
                        if (LevelCurrent.ListAllObjects[x].Type == typeof(ButtonLight))
                        {
                            // Each ButtonLight gets two ButtonLightGlow objects, one built with 1
                            // and one with -1; neither is assigned to a variable in this method.
                            new ButtonLightGlow(LevelCurrent.ListAllObjects[x], 1);
                            new ButtonLightGlow(LevelCurrent.ListAllObjects[x], -1);
                        }
                    }
                    foreach (LevelObject i in LevelCurrent.ListAllObjects)
                    {
                        // A DrawOrderOverride of -1 means no override; any other value replaces
                        // DrawOrder.
                        if (i.DrawOrderOverride != -1f)
                        {
                            i.DrawOrder = i.DrawOrderOverride;
                        }
                    }

                    // The out-of-bounds area is twice the viewport in each direction and centered
                    // on the title-safe center, e.g. a 1280x720 viewport gives a 2560x1440 area
                    // with X = center.X - 1280.
                    LevelCurrent.rectOutOfBounds = new Rectangle(0, 0,
                        CTMain.graphics.GraphicsDevice.Viewport.Width * 2,
                        CTMain.graphics.GraphicsDevice.Viewport.Height * 2);
                    LevelCurrent.rectOutOfBounds.X = CTMain.TITLESAFEAREA.Center.X - LevelCurrent.rectOutOfBounds.Width / 2;
                    LevelCurrent.rectOutOfBounds.Y = CTMain.TITLESAFEAREA.Center.Y - LevelCurrent.rectOutOfBounds.Height / 2;

                    // Clears bubbles, decals, fires, explosions, flashes and splashes from the
                    // last level and points the explosion manager at the new level.
                    BubbleManager.Bubbles.Clear();
                    DecalManager.Decals.Clear();
                    DecalManager.TotalDecals = 0;
                    FireManager.Fires.Clear();
                    ExplosionManager.Explosions.Clear();
                    ExplosionManager.Flashes.Clear();
                    ExplosionManager.Splashes.Clear();

                    ExplosionManager.LevelCurrent = LevelCurrent;

                    fireTimer = 0;

                    ShakeOffset = Vector2.Zero;

                    // Drops any object dragged or highlighted by either player in the previous
                    // level.
                    lvlDragObject[0] = null;
                    lvlDragObject[1] = null;

                    lvlHighlightObject[0] = null;
                    lvlHighlightObject[1] = null;

                    // Every object currently in the level builds its animation frames.
                    foreach (LevelObject lvlObj in LevelCurrent.ListAllObjects)
                    {
                        lvlObj.GenerateAnimFrames();
                    }

                    PrepSpecialLevelBackgrounds();

                    // Puts the mouse on player 1's target; this uses TargetPlayer[0], which was
                    // set earlier in this method.
                    Mouse.SetPosition((int)TargetPlayer[0].Position.X, (int)TargetPlayer[0].Position.Y);
                    // Special levels get their overrides last, so their style choices replace the
                    // one picked from the menu selection.
                    if (LevelCurrent.SpecialLevel)
                        ActivateSpecialFeatures();
                }
            }
        }
        /// <summary>
        /// Sets up the HUD and rules for a special level selected by its exact Name. The score and
        /// timer are centered horizontally by measuring sample strings in Font48 and placed 32
        /// pixels below the top of the title-safe area. Each named level sets its own LevelStyle
        /// and Ruleset flags, and a name that matches no branch only gets the HUD positions and the
        /// cleared completion text. PrepSpecialLevelBackgrounds runs again at the end, after any
        /// style change made here.
        /// </summary>
        private static void ActivateSpecialFeatures()
        {
            LevelCurrent.Ruleset.Special_vecScore = new Vector2(
                CTMain.TITLESAFEAREA.Center.X - CTMain.Font48.MeasureString("55").X / 2,
                CTMain.TITLESAFEAREA.Y + 32);
            LevelCurrent.Ruleset.Special_vecTimer = new Vector2(
                CTMain.TITLESAFEAREA.Center.X - CTMain.Font48.MeasureString("5:55").X / 2,
                CTMain.TITLESAFEAREA.Y + 32);
            msgSpecialComplete.Text = "";
            if (LevelCurrent.Name == "specialPigeons")
            {
                LevelCurrent.Ruleset.Special_ScoreEnable = true;
                LevelCurrent.LevelStyle = LevelStyle.Forest;
            }
            if (LevelCurrent.Name == "specialArena")
            {
                LevelCurrent.LevelStyle = LevelStyle.Snowy;
                LevelCurrent.Ruleset.Special_TimerLongEnabled = true;
                LevelCurrent.Ruleset.Special_TimerPaused = false;
                LevelCurrent.Ruleset.Special_strSeconds = "00";
            }
            if (LevelCurrent.Name == "specialSaws")
            {
                LevelCurrent.Ruleset.Special_TimerShortEnabled = true;
                LevelCurrent.Ruleset.Special_TimerPaused = true;
                LevelCurrent.LevelStyle = LevelStyle.Desert;
            }
            if (LevelCurrent.Name == "specialMassacre")
            {
                LevelCurrent.LevelStyle = LevelStyle.Tropics;
                LevelCurrent.Ruleset.Special_ScoreEnable = true;
                LevelCurrent.Ruleset.Special_TimerShortEnabled = true;
                LevelCurrent.Ruleset.Special_TimerPaused = true;
                LevelCurrent.Ruleset.Special_TimerSeconds = 10;
                LevelCurrent.Ruleset.Special_strSeconds = "10";
                LevelCurrent.Ruleset.Special_strTenths = "00";
                // Moves the score below the timer line by the height of the sample text plus 16,
                // and re-centers the timer on "10:00" because this timer starts at ten seconds.
                LevelCurrent.Ruleset.Special_vecScore.Y += CTMain.Font48.MeasureString("55").Y + 16;
                LevelCurrent.Ruleset.Special_vecTimer = new Vector2(
                    CTMain.TITLESAFEAREA.Center.X - CTMain.Font48.MeasureString("10:00").X / 2,
                    CTMain.TITLESAFEAREA.Y + 32);
            }
            if (LevelCurrent.Name == "specialLaser")
            {
                LevelCurrent.LevelStyle = LevelStyle.Autumn;
                Critter i;
                // Each critter has its gravity and velocity set to zero and gets a gravity-glow
                // effect from the particle manager.
                foreach (LevelObject item in LevelCurrent.ListAllObjects)
                {
                    if (item.Type == typeof(Critter))
                    {
                        i = (Critter)item;
                        i.Gravity = 0;
                        i.Velocity = Vector2.Zero;
                        CTMain.ParticleManager.CreateFX_CritterGravityGlow(i);
                    }
                }

                // Puts the laser powerup in player 1's second slot, using the 128x128 frame at x =
                // 128.
                PowerupSlot2[0] = PowerupType.Laser;
                PowerupSlot2Frame[0] = new Rectangle(128, 0, 128, 128);
                LevelCurrent.Ruleset.Special_ScoreEnable = true;
            }
            if (LevelCurrent.Name == "specialBoss")
            {
                LevelCurrent.LevelStyle = LevelStyle.Storm;
                // Creates a 256x256 boss at the title-safe center X, Ruleset.BossHeightBomb below
                // player 1's target in Y, adds it to the level and marks the level as a boss
                // level.
                BossBot boss = new BossBot(new Rectangle(0, 0, 256, 256), 48);
                boss.Position = new Vector2(CTMain.TITLESAFEAREA.Center.X, TargetPlayer[0].Position.Y + Ruleset.BossHeightBomb);
                boss.BossType = BossBotType.Timebombs;
                LevelCurrent.ListAllObjects.Add(boss);
                LevelCurrent.BossLevel = true;
                LevelCurrent.Ruleset.Special_ScoreEnable = true;
            }
            PrepSpecialLevelBackgrounds();
        }
        #endregion
    }
}
