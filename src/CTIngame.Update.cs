/*
 * Advances one frame of in-level play and turns pad, keyboard and mouse input into cursor moves,
 * drags, flicks and menu choices. The ruleset, objects, fires, explosions and screen shake are
 * stepped first. Then the win and failure checks run, the object list is sorted by draw order,
 * each player's highlighted object is picked, and objects leaving the level or scheduled for
 * removal are swept out. Input handling comes last and is skipped during transitions and after the
 * level ends. Per-player arrays (highlight, drag, aim samples, arrow scale) carry state between
 * frames, and static PhysObject ghost fields hold the trail of the last flick.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Handles the ingame logic (updating + drawing).
    /// </summary>
    public partial class CTIngame : DrawableGameComponent
    {
        // Loop counters shared by Update's loops.
        int a, b;

        #region Updating
        /// <summary>
        /// Does nothing while a message box or the reset prompt is up, so objects freeze and no
        /// input is read. Several branches return early: an Elevator being triggered, player two's
        /// grab without the trigger, and the mouse sitting on the cursor. Each of these skips
        /// everything after it, including saving the cursor position that the next frame's drag
        /// delta is measured from.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (CTHUD.MessageBoxOpen) return;

            if (msgResetLevel.Visible) return;
            
            ReferenceTime = gameTime;

            // The ruleset and special-unlock checks run before objects move, so they see the state
            // the previous frame left behind.
            LevelCurrent.Ruleset.Update(LevelCurrent, gameTime);
            SpecialLevelUnlocks.Update(gameTime, LevelCurrent);

            // InternalTimer counts seconds of play as ElapsedGameTime.Milliseconds times 0.001, so
            // a 16 ms frame adds 0.016. It stops during screen transitions and once the level has
            // ended; the trial check further down reads it.
            if (CTMain.bTransitioning == false && EndLevelCheck == false)
                LevelCurrent.InternalTimer += gameTime.ElapsedGameTime.Milliseconds * 0.001f;

            // Count is read again on each pass, so objects added to the list during an Update are
            // also updated in this frame.
            for (int c = 0; c < LevelCurrent.ListAllObjects.Count; c++)
                LevelCurrent.ListAllObjects[c].Update(LevelCurrent, gameTime);

            // The automatic end needs at least one critter saved, a level that is neither special
            // nor multiplayer, and an AutoLevelEndDelay other than -1. The value -1 marks that the
            // end has already been started.
            if (LevelCurrent.Ruleset.Tracker_CrittersSaved > 0 && LevelCurrent.SpecialLevel == false && LevelCurrent.RulesetType != RulesetType.Multiplayer && AutoLevelEndDelay != -1)
            {
                // A critter counts as still in danger if it is not captured, not permanent and not
                // yet marked by the dead check. Once none are left, the delay starts to build.
                int CrittersDanger = 0;

                foreach (var o in LevelCurrent.ListAllObjects)
                {
                    if (o.Type == typeof(Critter) &&
                        o.Captured == false &&
                        o.Permanent == false &&
                        o.CritterDeadCheck == false)
                        CrittersDanger++;
                }

                // The delay grows by the frame's milliseconds scaled by CTMain.GT. Nothing here
                // resets it, so it keeps its value even if a critter is in danger again later.
                if (CrittersDanger == 0)
                    AutoLevelEndDelay += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            }

            // At 1.0 the first Elevator in the list is told to end the level. Setting the delay to
            // -1 stops this from firing twice, and the return skips the rest of the frame. With no
            // Elevator in the list, the delay stays at or above 1 and the scan repeats every
            // frame.
            if (AutoLevelEndDelay >= 1.0f && AutoLevelEndDelay != -1)
            {
                for (int c = 0; c < LevelCurrent.ListAllObjects.Count; c++)
                {
                    if (LevelCurrent.ListAllObjects[c].Type == typeof(Elevator))
                    {
                        Elevator e = (Elevator)LevelCurrent.ListAllObjects[c];
                        e.LevelEnding = true;
                        AutoLevelEndDelay = -1;
                        LevelCurrent.Ruleset.sp_IconFadeTimer = 10.0f;
                        return;
                    }
                }
            }
            
            // Failure is only checked in single player with nobody saved, outside special levels,
            // while no failure prompt is pending and the level has not ended. deadCheck counts the
            // critters whose Dead flag is still false.
            if (LevelCurrent.Ruleset.Tracker_CrittersSaved == 0 && LevelCurrent.RulesetType == RulesetType.Singleplayer &&
                !waitForDeadMessage && !EndLevelCheck && !LevelCurrent.SpecialLevel)
            {
                deadCheck = 0;

                foreach (var obj in LevelCurrent.ListAllObjects)
                    if (obj.Type == typeof(Critter))
                    {
                        crit = (Critter)obj;
                        if (crit.Dead == false)
                            deadCheck++;
                    }

                // With no live critter left, the three failure messages appear, and
                // waitForDeadMessage keeps this check from running again until the player answers.
                if (deadCheck == 0)
                {
                    msgEverythingDied.Visible = true;
                    msgFailureRestart.Visible = true;
                    msgFailureQuit.Visible = true;
                    waitForDeadMessage = true;
                }
            }

            // The back-to-level-select input further down hides the quit prompt. Seeing it hidden
            // here turns the failure into a level end and clears the other prompts. The restart
            // input clears waitForDeadMessage first, so it never reaches this branch.
            if (waitForDeadMessage == true && msgFailureQuit.Visible == false)
            {
                msgFailureRestart.Visible = false;
                msgEverythingDied.Visible = false;
                EndLevelCheck = true;
                waitForDeadMessage = false;
            }

            // In multiplayer each of the two players gets two unit vectors, at rotation minus 225
            // degrees and rotation plus 45 degrees, which lie 90 degrees apart. On the level named
            // by strLaser only the first player's pair is computed.
            if (LevelCurrent.RulesetType == RulesetType.Multiplayer || LevelCurrent.Name == strLaser)
            {
                for (a = 0; a < (LevelCurrent.Name == strLaser ? 1 : 2); a++)
                {
                    vecPowerupLeft[a].X = (float)Math.Cos((double)(TargetPlayer[a].Rotation - MathHelper.ToRadians(225f)));
                    vecPowerupLeft[a].Y = (float)Math.Sin((double)(TargetPlayer[a].Rotation - MathHelper.ToRadians(225f)));
                    vecPowerupRight[a].X = (float)Math.Cos((double)(TargetPlayer[a].Rotation + MathHelper.ToRadians(45f)));
                    vecPowerupRight[a].Y = (float)Math.Sin((double)(TargetPlayer[a].Rotation + MathHelper.ToRadians(45f)));
                }
            }

            BubbleManager.Update(LevelCurrent, gameTime);

            // Fires are updated from the end of the list backwards, which keeps the loop valid if
            // an update removes its own entry. The sweep further down drops the fires flagged for
            // removal.
            if (FireManager.Fires.Count > 0)
            {
                for (int c = FireManager.Fires.Count - 1; c >= 0; c--)
                    FireManager.Fires[c].Update(gameTime);
            }

            ExplosionManager.Update(gameTime);

            // Each Buzzsaw turns by 640 degrees per unit of elapsed milliseconds times CTMain.GT,
            // in the direction of decreasing rotation.
            foreach (LevelObject o in LevelCurrent.ListAllObjects)
            {
                if (o.Type == typeof(Buzzsaw))
                    o.Rotation -= MathHelper.ToRadians(640) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            }

            // ShakeLimit is the amount of shake left. It drains by 6 per unit of milliseconds
            // times CTMain.GT, and an offset is produced only while it stays above zero.
            if (ShakeLimit > 0)
            {
                if (ShakeOffset.Length() < 4)
                    ShakeOffset = Vector2.Zero;

                ShakeLimit -= 6.0f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                ShakeOffset += ShakeAngle * (1024 * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);

                if (ShakeOffset.X < shakeBoundaries.X)
                {
                    ShakeOffset.X = shakeBoundaries.X;
                    ShakeAngle.X *= -1.0f;
                }

                if (ShakeOffset.X > shakeBoundaries.Right)
                {
                    ShakeOffset.X = shakeBoundaries.Right;
                    ShakeAngle.X *= -1.0f;
                }

                if (ShakeOffset.Y < shakeBoundaries.Y)
                {
                    ShakeOffset.Y = shakeBoundaries.Y;
                    ShakeAngle.Y *= -1.0f;
                }

                if (ShakeOffset.Y > shakeBoundaries.Y + shakeBoundaries.Height)
                {
                    ShakeOffset.Y = shakeBoundaries.Y + shakeBoundaries.Height;
                    ShakeAngle.Y *= -1.0f;
                }

                // Random.Next excludes its upper bound, so adding 1 lets the offset land on Right
                // and Bottom as well. This random point is the offset the frame keeps.
                ShakeOffset.X = Random.Next(shakeBoundaries.X, shakeBoundaries.Right + 1);
                ShakeOffset.Y = Random.Next(shakeBoundaries.Y, shakeBoundaries.Bottom + 1);

                // Once the limit passes zero it is clamped and the offset cleared, so the view
                // settles and this block stops running.
                if (ShakeLimit < 0)
                {
                    ShakeLimit = 0;
                    ShakeOffset = Vector2.Zero;
                }
            }

            // After a flick, PhysObject.GhostObject holds the flicked object. Its position is
            // copied into GhostVectors each time GhostTimer reaches GhostTimerThreshold, and the
            // timer then starts over.
            if (PhysObject.GhostObject != null)
            {
                PhysObject.GhostTimer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;

                if (PhysObject.GhostTimer >= PhysObject.GhostTimerThreshold)
                {
                    PhysObject.GhostVectors[PhysObject.GhostTimerStep].X = PhysObject.GhostObject.Position.X;
                    PhysObject.GhostVectors[PhysObject.GhostTimerStep].Y = PhysObject.GhostObject.Position.Y;
                    PhysObject.GhostTimer = 0f;
                    PhysObject.GhostTimerStep++;
                }

                // After eight samples the trail is complete. GhostAvailable lets R or the right
                // shoulder show it, and the arrow angle comes from the object's velocity at that
                // moment. Clearing GhostObject stops recording until the next flick. GhostVectors
                // needs at least eight slots for indices 0 to 7.
                if (PhysObject.GhostTimerStep >= 8)
                {
                    PhysObject.GhostAvailable = true;

                    PhysObject.GhostArrowAngle = (float)Math.Atan2(Vector2.Normalize(PhysObject.GhostObject.Velocity).Y,
                        Vector2.Normalize(PhysObject.GhostObject.Velocity).X);

                    PhysObject.GhostTimer = 0f;
                    PhysObject.GhostTimerStep = 0;
                    PhysObject.GhostObject = null;
                }
            }

            FireManager.AdjustVolume(gameTime);

            // In trial mode, once five seconds have passed on the level listed tenth in
            // CTMainMenu.SPCampaignShadowList, the trial-end box becomes the current message box.
            if (Guide.IsTrialMode == true && LevelCurrent.InternalTimer > 5.0f && !EndLevelCheck && LevelCurrent.Name == CTMainMenu.SPCampaignShadowList[9])
                CTHUD.CurrentMessageBox = mboxTrialEnd;

            // Each cursor's centre is stored both as a Vector2, used for movement and dragging,
            // and as a Point, used by the rectangle tests below. A null player leaves its last
            // stored values in place.
            if (LevelCurrent.TargetPlayer1 != null)
            {
                posTargetPlayer[0].X = LevelCurrent.TargetPlayer1.BoundingRectangle.Center.X;
                posTargetPlayer[0].Y = LevelCurrent.TargetPlayer1.BoundingRectangle.Center.Y;

                pntTargetPlayer[0] = LevelCurrent.TargetPlayer1.BoundingRectangle.Center;
            }

            if (LevelCurrent.TargetPlayer2 != null)
            {
                posTargetPlayer[1].X = LevelCurrent.TargetPlayer2.BoundingRectangle.Center.X;
                posTargetPlayer[1].Y = LevelCurrent.TargetPlayer2.BoundingRectangle.Center.Y;

                pntTargetPlayer[1] = LevelCurrent.TargetPlayer2.BoundingRectangle.Center;
            }

            // With no dragged object the highlight is cleared, so the scan below picks it afresh
            // each frame. A dragged critter that has died is dropped together with its highlight.
            for (int c = 0; c < LevelCurrent.Ruleset.NumPlayers; c++)
            {
                if (lvlDragObject[c] == null)
                    lvlHighlightObject[c] = null;

                if (lvlDragObject[c] != null)
                {
                    if (lvlDragObject[c].Type == typeof(Critter))
                    {
                        crit = (Critter)lvlDragObject[c];

                        if (crit.Dead == true)
                        {
                            lvlDragObject[c] = null;
                            lvlHighlightObject[c] = null;
                        }
                    }
                }
            }

            // The record is stored only after the rules have compared the run with the old one and
            // filled in the result text, so a new best is not reported as a tie.
            if (msgSpecialComplete.Visible && msgSpecialComplete.Text != "" && !HasCheckedSpecialScores)
                CheckSpecialLevelScores();

            // Objects with a lower DrawOrder plus DrawOrderModifier come first. List.Sort is not
            // stable, so objects with equal sums have no fixed order between frames. The highlight
            // scan below takes the first match in this order.
            LevelCurrent.ListAllObjects.Sort((o1, o2) =>
                (o1.DrawOrder + o1.DrawOrderModifier).CompareTo(o2.DrawOrder + o2.DrawOrderModifier));

            // For each player who is not dragging, the first physical object under the cursor
            // becomes the highlight if it is not a Target or BossBot, not captured and flickable.
            // A dead critter under the cursor ends the scan with no highlight, even if a live
            // object lies later in the list.
            for (a = 0; a < LevelCurrent.Ruleset.NumPlayers; a++)
            {
                if (lvlDragObject[a] == null)
                {
                    for (b = 0; b < LevelCurrent.ListAllObjects.Count; b++)
                    {
                        if (LevelCurrent.ListAllObjects[b].IsPhysical &&
                            LevelCurrent.ListAllObjects[b].Type != typeof(Target) &&
                            LevelCurrent.ListAllObjects[b].Type != typeof(BossBot) &&
                            LevelCurrent.ListAllObjects[b].Captured == false &&
                            LevelCurrent.ListAllObjects[b].IsNotFlickable == false &&
                            LevelCurrent.ListAllObjects[b].BoundingRectangle.Contains(pntTargetPlayer[a]))
                        {
                            if (LevelCurrent.ListAllObjects[b].Type == typeof(Critter))
                            {
                                crit = (Critter)LevelCurrent.ListAllObjects[b];

                                if (crit.Dead == true)
                                    break;
                            }

                            lvlHighlightObject[a] = LevelCurrent.ListAllObjects[b];
                            break;
                        }
                    }
                }
            }

            // While InitOffset is -1, every object's InitOffsetAmount is set to zero on each
            // frame.
            if (InitOffset == -1)
            {
                foreach (var item in LevelCurrent.ListAllObjects)
                    item.InitOffsetAmount = 0;
            }

            // The list is walked backwards so that RemoveAt below does not skip the next object.
            // Rectangle.Contains with a rectangle needs the whole bounding box inside, so an
            // object is only caught once it has fully entered a border zone.
            for (int c = LevelCurrent.ListAllObjects.Count - 1; c >= 0; c--)
            {
                if (BoundLeft.Contains(LevelCurrent.ListAllObjects[c].BoundingRectangle) ||
                    BoundRight.Contains(LevelCurrent.ListAllObjects[c].BoundingRectangle) ||
                    BoundDown.Contains(LevelCurrent.ListAllObjects[c].BoundingRectangle))
                {
                    // Objects fully inside the left, right or bottom zone are removed, except the
                    // two button-light types. A critter is told it fell before it is removed.
                    if (LevelCurrent.ListAllObjects[c].Type != typeof(ButtonLight) &&
                        LevelCurrent.ListAllObjects[c].Type != typeof(ButtonLightGlow))
                        LevelCurrent.ListAllObjects[c].ScheduleRemoval = true;

                    if (LevelCurrent.ListAllObjects[c].Type == typeof(Critter))
                    {
                        crit = (Critter)LevelCurrent.ListAllObjects[c];
                        crit.NotifyOfFall();
                    }
                }

                // In the top zone, an object carried by a bubble (matched by UniqueID against each
                // bubble's Child) is removed and marked by the dead check, so the auto-end count
                // above no longer treats it as in danger.
                if (BoundUp.Contains(LevelCurrent.ListAllObjects[c].BoundingRectangle))
                {
                    foreach (var bubble in BubbleManager.Bubbles)
                    {
                        if (bubble.Child != null)
                        {
                            if (bubble.Child.UniqueID == LevelCurrent.ListAllObjects[c].UniqueID)
                            {
                                LevelCurrent.ListAllObjects[c].ScheduleRemoval = true;
                                LevelCurrent.ListAllObjects[c].CritterDeadCheck = true;

                                if (LevelCurrent.ListAllObjects[c].Type == typeof(Critter))
                                {
                                    crit = (Critter)LevelCurrent.ListAllObjects[c];
                                    crit.NotifyOfFall();
                                }
                            }
                        }
                    }
                }

                // Physical objects with zero gravity are also removed in the top zone, except
                // BossBot. The cast assumes that an IsPhysical object is a PhysObject, the same
                // assumption the drag and flick code makes.
                if (LevelCurrent.ListAllObjects[c].IsPhysical)
                {
                    if (BoundUp.Contains(LevelCurrent.ListAllObjects[c].BoundingRectangle))
                    {
                        testPhys = (PhysObject)LevelCurrent.ListAllObjects[c];

                        if (testPhys.Gravity == 0 && LevelCurrent.ListAllObjects[c].Type != typeof(BossBot))
                        {
                            testPhys.ScheduleRemoval = true;

                            if (LevelCurrent.ListAllObjects[c].Type == typeof(Critter))
                            {
                                crit = (Critter)LevelCurrent.ListAllObjects[c];
                                crit.NotifyOfFall();
                            }
                        }
                    }
                }

                // Linked objects are flagged or created first, then Destroy, Unsubcribe and
                // RemoveAt run. A burning critter's fire is only flagged here; the fire sweep that
                // follows removes it in this same frame.
                if (LevelCurrent.ListAllObjects[c].ScheduleRemoval)
                {
                    if (LevelCurrent.ListAllObjects[c].Type == typeof(Critter))
                    {
                        crit = (Critter)LevelCurrent.ListAllObjects[c];

                        if (crit.IsOnFire && crit.Fire != null)
                            crit.Fire.ScheduleRemoval = true;
                    }

                    // Removing an Ammo object asks its Parent to create a new child in the level.
                    if (LevelCurrent.ListAllObjects[c].Type == typeof(Ammo))
                    {
                        Ammo ammo = (Ammo)LevelCurrent.ListAllObjects[c];
                        ammo.Parent.CreateChild(LevelCurrent);
                    }

                    // A bomb's Emitter is flagged for removal along with the bomb.
                    if (LevelCurrent.ListAllObjects[c].Type == typeof(puBomb))
                    {
                        puBomb bomb = (puBomb)LevelCurrent.ListAllObjects[c];
                        bomb.Emitter.ScheduleRemoval = true;
                    }

                    // Solid objects are looked up by UniqueID in the particle manager's solid
                    // list. The matching slot is set to null rather than removed, so the other
                    // slots keep their indices, and the null check skips slots emptied earlier.
                    if (LevelCurrent.ListAllObjects[c].IsSolidObject)
                    {
                        for (int a = 0; a < CTMain.ParticleManager.CountOfSolidObjects; a++)
                        {
                            if (CTMain.ParticleManager.ListOfSolidObjects[a] != null)
                            {
                                if (LevelCurrent.ListAllObjects[c].UniqueID == CTMain.ParticleManager.ListOfSolidObjects[a].UniqueID)
                                {
                                    CTMain.ParticleManager.ListOfSolidObjects[a] = null;
                                    break;
                                }
                            }
                        }
                    }

                    // TotalObjects is decremented with each RemoveAt, which keeps it in step with
                    // the list.
                    LevelCurrent.ListAllObjects[c].Destroy();
                    LevelCurrent.ListAllObjects[c].Unsubcribe();
                    LevelCurrent.ListAllObjects.RemoveAt(c);
                    LevelCurrent.TotalObjects--;
                }
            }

            for (int c = FireManager.Fires.Count - 1; c >= 0; c--)
            {
                if (FireManager.Fires[c].ScheduleRemoval)
                    FireManager.Fires.RemoveAt(c);
            }

            // DECALS
            for (int c = DecalManager.TotalDecals - 1; c >= 0; c--)
            {
                // The loop starts at TotalDecals minus 1, so that counter has to match
                // Decals.Count. It is decreased with each removal to keep it that way.
                if (DecalManager.Decals[c].ScheduleRemoval)
                {
                    DecalManager.Decals.RemoveAt(c);
                    DecalManager.TotalDecals--;
                }
            }

            // All of the above still runs during a transition or after the level ends, so objects
            // and effects keep moving. Only the input handling below is skipped.
            if (CTMain.bTransitioning == true || EndLevelCheck == true)
                return;

            // Get some values
            PadState[0] = CTMain.PadState;
            // Both pads' current and previous states are copied into arrays, so the per-player
            // loop can index them by player number and find button edges by comparing the two.
            PadState[1] = CTMain.PadState2;
            OldPadState[0] = CTMain.OldPadState;
            OldPadState[1] = CTMain.OldPadState2;

            // Used for flick power and direction
            if (LevelCurrent.RulesetType == RulesetType.Singleplayer)
            {
                // These release checks read the GhostVisible flags from the previous frame, before
                // they are cleared below. Letting go of R or the shoulder while the trail shows,
                // or of Q or the trigger while the preview shows, plays the click at a lower
                // pitch.
                if (((!CTMain.PadState.IsButtonDown(Buttons.RightShoulder) && CTMain.OldPadState.IsButtonDown(Buttons.RightShoulder)) ||
                    (!CTMain.KeyState.IsKeyDown(Keys.R) && CTMain.OldKeyState.IsKeyDown(Keys.R))) && PhysObject.GhostVisible)
                {
                    // AudioManager.Pitch is shared state that PlaySound reads. It is set only for
                    // this one call and then put back to 0, so later sounds play at normal pitch.
                    AudioManager.Pitch = -0.25f;
                    CTMain.Audio.PlaySound(AudioManager.sndGhostClick);
                    AudioManager.Pitch = 0.00f;
                }
                else if ((CTMain.PadState.Triggers.Right <= 0.2f && CTMain.OldPadState.Triggers.Right > 0.2f) ||
                    (!CTMain.KeyState.IsKeyDown(Keys.Q) && CTMain.OldKeyState.IsKeyDown(Keys.Q)))
                {
                    if (GhostVisible)
                    {
                        AudioManager.Pitch = -0.25f;
                        CTMain.Audio.PlaySound(AudioManager.sndGhostClick);
                        AudioManager.Pitch = 0.00f;
                    }
                }
            }


            // Used for flick power and direction
            PhysObject.GhostVisible = false;


            // The recorded trail shows only while R or the right shoulder is held and a completed
            // trail exists. Showing it sets UsedAimingTools.
            if (LevelCurrent.RulesetType == RulesetType.Singleplayer)
            {
                if (CTMain.PadState.Buttons.RightShoulder == ButtonState.Pressed ||
                    CTMain.KeyState.IsKeyDown(Keys.R))
                {
                    if (PhysObject.GhostAvailable)
                    {
                        PhysObject.GhostVisible = true;
                        UsedAimingTools = true;
                    }
                }
            }

            // The live preview runs in single player while an aim is held (arrow above zero) and
            // dots remain. GhostLastTargetAngle is set to -999 at the end, a value the rotations
            // set in this method cannot reach, so the angle test passes again on the next frame.
            if (LevelCurrent.RulesetType == RulesetType.Singleplayer && fArrowScale[0] > 0.0f &&
                GhostDots > 0 && TargetPlayer[0].Rotation != GhostLastTargetAngle)
            {
                if (CTMain.PadState.Triggers.Right > 0.2f || CTMain.KeyState.IsKeyDown(Keys.Q))
                {
                    // GhostDots starts full at 8. The first dot goes only once GhostCurrentTime
                    // reaches GhostAllowedTime, and after that one more goes every
                    // GhostAllowedDotTime, each with a high click. The longer the preview is held,
                    // the shorter it gets. Nothing here resets GhostCurrentTime.
                    if (GhostDots == 8)
                    {
                        GhostCurrentTime += gameTime.ElapsedGameTime.Milliseconds * 0.001f;

                        if (GhostCurrentTime >= GhostAllowedTime)
                        {
                            GhostDots--;
                            AudioManager.Pitch = 0.25f;
                            CTMain.Audio.PlaySound(AudioManager.sndGhostClick);
                            AudioManager.Pitch = 0.00f;
                        }
                    }
                    else
                    {
                        GhostDotTime += gameTime.ElapsedGameTime.Milliseconds * 0.001f;

                        if (GhostDotTime >= GhostAllowedDotTime)
                        {
                            GhostDotTime = 0f;
                            GhostDots--;

                            if (GhostDots > 0)
                            {
                                AudioManager.Pitch = 0.25f;
                                CTMain.Audio.PlaySound(AudioManager.sndGhostClick);
                                AudioManager.Pitch = 0.00f;
                            }
                        }
                    }

                    // Reaching zero dots plays the low click, and the check after the aiming code
                    // then hides the preview.
                    if (GhostDots == 0)
                    {
                        AudioManager.Pitch = -0.25f;
                        CTMain.Audio.PlaySound(AudioManager.sndGhostClick);
                        AudioManager.Pitch = 0.00f;
                    }

                    GhostVisible = true;
                    UsedAimingTools = true;

                    // With an object highlighted, the simulated copy takes that object's size,
                    // screen position, bounce, gravity and collision rules, and is drawn at full
                    // alpha.
                    if (lvlHighlightObject[0] != null)
                    {
                        lvlGhostObject.BoundingRectangle.Width = lvlHighlightObject[0].BoundingRectangle.Width;
                        lvlGhostObject.BoundingRectangle.Height = lvlHighlightObject[0].BoundingRectangle.Height;
                        lvlGhostObject.Position = lvlHighlightObject[0].ScreenPosition;

                        PhysObject p = (PhysObject)lvlHighlightObject[0];
                        lvlGhostObject.Bounce = p.Bounce;
                        lvlGhostObject.Gravity = p.Gravity;
                        lvlGhostObject.CollisionRules = p.CollisionRules;

                        GhostAlpha = 1.0f;
                    }
                    else
                    {
                        // With nothing highlighted, a 64 pixel intangible square with bounce 0.25
                        // and gravity 900 is thrown from the cursor centre and drawn faintly at
                        // 0.35 alpha.
                        lvlGhostObject.BoundingRectangle.Width = lvlGhostObject.BoundingRectangle.Height = 64;
                        lvlGhostObject.Position = posTargetPlayer[0];
                        lvlGhostObject.Bounce = 0.25f;
                        lvlGhostObject.Gravity = 900;
                        lvlGhostObject.CollisionRules = CollisionRules.Intangible;
                        GhostAlpha = 0.35f;
                    }

                    // lvlGhostObject stays hidden and is flagged as a ghost while its Update runs
                    // in the loop below.
                    lvlGhostObject.Visible = false;
                    lvlGhostObject.IsGhostObject = true;

                    Vector2 toThrow = new Vector2();

                    // The throw is averaged the same way as at release: with more than two samples
                    // the newest two are left out, so 15 samples average the first 13.
                    if (TargetAimList[0].Count > 0)
                    {
                        int max = TargetAimList[0].Count;

                        if (TargetAimList[0].Count > 2)
                            max = TargetAimList[0].Count - 2;

                        for(int e=0;e<max;e++)
                        {
                            toThrow.X += TargetAimList[0][e].X;
                            toThrow.Y += TargetAimList[0][e].Y;
                        }

                        toThrow.X = toThrow.X * 10.0f / 10.0f;
                        toThrow.Y = toThrow.Y * 10.0f / 10.0f;

                        toThrow = toThrow / max;

                        // Mouse/keyboard switches X axis
                        if (!CTMain.KeyState.IsKeyDown(Keys.Q))
                            toThrow.X *= -1f;

                        // Added the inverted axis option
                        if (CTMain.PlayerInfo.Invert == 1 || CTMain.PlayerInfo.Invert == 3)
                            toThrow *= -1f;

                        // Without Q held, X is negated as in the right-stick flick. With Q held, X
                        // is left alone as in the mouse flick. The 1100 factor matches a real
                        // flick, so the preview follows the same path.
                        lvlGhostObject.Velocity = toThrow * 1100f;
                    }

                    // Each pass advances the copy by one frame of the current length and stores
                    // its position in one of eight slots. At 16 ms per frame with 8 dots the loop
                    // makes 63 passes (timer below 62.5), about one second, and the slot index
                    // timer / 62.5 * 8 rises from 0 to 7. With 4 dots it stops after 32 passes and
                    // fills slots 0 to 3.
                    int timer = 0;

                    while (timer < 5f * 25f * (float)GhostDots / gameTime.ElapsedGameTime.Milliseconds)
                    {
                        lvlGhostObject.Update(LevelCurrent, gameTime);
                        GhostPosition[(int)((float)timer / (1000f / (float)gameTime.ElapsedGameTime.Milliseconds) * 8.0f)] = lvlGhostObject.Position;
                        timer++;
                    }

                    // The preview arrow points along the simulated copy's velocity where the
                    // simulation ended.
                    GhostArrowAngle = (float)Math.Atan2(Vector2.Normalize(lvlGhostObject.Velocity).Y,
                        Vector2.Normalize(lvlGhostObject.Velocity).X);

                    GhostLastTargetAngle = -999f;
                }
                else
                    GhostVisible = false;
            }

            // The preview is hidden whenever the aim is released or the dots are spent, even if
            // the block above just turned it on.
            if (fArrowScale[0] == 0.0f || GhostDots <= 0)
                GhostVisible = false;

            // Used for flick power and direction
            if (LevelCurrent.RulesetType == RulesetType.Singleplayer)
            {
                // Pressing R or the shoulder with a trail ready, or starting to hold Q or the
                // trigger with dots left, plays the click at normal pitch.
                if (((CTMain.PadState.IsButtonDown(Buttons.RightShoulder) && !CTMain.OldPadState.IsButtonDown(Buttons.RightShoulder))
                    || (CTMain.KeyState.IsKeyDown(Keys.R) && !CTMain.OldKeyState.IsKeyDown(Keys.R))) && PhysObject.GhostAvailable)
                {
                    CTMain.Audio.PlaySound(AudioManager.sndGhostClick);
                }
                else if ((CTMain.PadState.Triggers.Right > 0.2f && CTMain.OldPadState.Triggers.Right <= 0.2f) ||
                    (CTMain.KeyState.IsKeyDown(Keys.Q) && !CTMain.OldKeyState.IsKeyDown(Keys.Q)))
                {
                    if (GhostDots > 0)
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndGhostClick);
                    }
                }
            }

            // Each player's pad drives that player's own cursor. Keyboard and mouse state is read
            // on every pass, so with two players it applies to both cursors unless a branch limits
            // it to player one.
            for (int currPlayer = 0; currPlayer < LevelCurrent.Ruleset.NumPlayers; currPlayer++)
            {
                // Sensitivity increase button
                if (PadState[currPlayer].IsButtonDown(Buttons.DPadDown) && !OldPadState[currPlayer].IsButtonDown(Buttons.DPadDown))
                {
                    // Sensitivity moves in steps of 0.1 between 0.8 and 1.0: DPad down raises it
                    // and DPad up lowers it.
                    Sensitivity[currPlayer] += 0.1f;

                    if (Sensitivity[currPlayer] > 1.0f)
                        Sensitivity[currPlayer] = 1.0f;
                }

                // Sensitivity decrease button
                if (PadState[currPlayer].IsButtonDown(Buttons.DPadUp) && !OldPadState[currPlayer].IsButtonDown(Buttons.DPadUp))
                {
                    Sensitivity[currPlayer] -= 0.1f;

                    if (Sensitivity[currPlayer] < 0.8f)
                        Sensitivity[currPlayer] = 0.8f;
                }

                // On either press, all three sensitivity messages are hidden and the one for the
                // new value is shown for two seconds. The middle value is compared as a decimal
                // because 0.1 steps in float do not land exactly on 0.9. Converting a float to
                // decimal keeps about seven significant digits, so the value still matches.
                if ((PadState[currPlayer].IsButtonDown(Buttons.DPadDown) && !OldPadState[currPlayer].IsButtonDown(Buttons.DPadDown)) ||
                    (PadState[currPlayer].IsButtonDown(Buttons.DPadUp) && !OldPadState[currPlayer].IsButtonDown(Buttons.DPadUp)))
                {
                    msgSensitivity0.Visible = false;
                    msgSensitivity1.Visible = false;
                    msgSensitivity2.Visible = false;

                    if (Sensitivity[currPlayer] == 1.0f)
                    {
                        CTHUD.AddMessage(msgSensitivity0);
                        msgSensitivity0.Visible = true;
                        msgSensitivity0.DisplayTime = 2.0f;
                        msgSensitivity0.TimerActive = true;
                    }
                    else if ((decimal)Sensitivity[currPlayer] == 0.9m)
                    {
                        CTHUD.AddMessage(msgSensitivity1);
                        msgSensitivity1.Visible = true;
                        msgSensitivity1.DisplayTime = 2.0f;
                        msgSensitivity1.TimerActive = true;
                    }
                    else if (Sensitivity[currPlayer] == 0.8f)
                    {
                        CTHUD.AddMessage(msgSensitivity2);
                        msgSensitivity2.Visible = true;
                        msgSensitivity2.DisplayTime = 2.0f;
                        msgSensitivity2.TimerActive = true;
                    }
                }

                // The left stick, the arrow keys or A/D move the cursor sideways by vecMoveAmount
                // per unit of milliseconds times CTMain.GT. The speed is scaled by how far the
                // stick is pushed unless AtDOL is set, which uses full speed. The move is refused
                // if it would put X at 0 or below, or at the viewport width or beyond.
                if (PadState[currPlayer].ThumbSticks.Left.X < -0.1f || CTMain.KeyState.IsKeyDown(Keys.Left) || CTMain.KeyState.IsKeyDown(Keys.A))
                {
                    if (((TargetPlayer[currPlayer].Position.X - (vecMoveAmount.X * (!AtDOL ? (PadState[currPlayer].ThumbSticks.Left.X * -1) : 1) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT)) > 0))
                    {
                        TargetPlayer[currPlayer].Position -= (vecMoveAmount * (!AtDOL ? (PadState[currPlayer].ThumbSticks.Left.X * -1) : 1) * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);

                        // With AtDOL set, the system mouse is moved to player one's stored point,
                        // which is the centre found earlier in this frame.
                        if (AtDOL)
                            Mouse.SetPosition((int)pntTargetPlayer[0].X, (int)pntTargetPlayer[0].Y);
                    }
                }

                if (PadState[currPlayer].ThumbSticks.Left.X > 0.1f || CTMain.KeyState.IsKeyDown(Keys.Right) || CTMain.KeyState.IsKeyDown(Keys.D))
                {
                    if ((TargetPlayer[currPlayer].Position.X + (vecMoveAmount.X * (!AtDOL ? PadState[currPlayer].ThumbSticks.Left.X : 1) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT) < graphicsDevice.Viewport.Width))
                    {
                        TargetPlayer[currPlayer].Position += (vecMoveAmount * (!AtDOL ? PadState[currPlayer].ThumbSticks.Left.X : 1) * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);

                        if (AtDOL)
                            Mouse.SetPosition((int)pntTargetPlayer[0].X, (int)pntTargetPlayer[0].Y);
                    }
                }

                // In single player with at least one critter saved, holding Y for two seconds ends
                // the level through the first Elevator. Letting go of Y, or any other case, resets
                // the timer.
                if (LevelCurrent.Ruleset.NumPlayers == 1 && LevelCurrent.Ruleset.Tracker_CrittersSaved > 0 && PadState[currPlayer].Buttons.Y == ButtonState.Pressed)
                    YbuttonTimer += (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                else
                    YbuttonTimer = 0;

                if (YbuttonTimer >= 2.0f)
                {
                    YbuttonTimer = 0;
                    CTMain.Audio.PlaySound(AudioManager.sndMenuClick);

                    for (int c = 0; c < LevelCurrent.ListAllObjects.Count; c++)
                    {
                        if (LevelCurrent.ListAllObjects[c].Type == typeof(Elevator))
                        {
                            Elevator e = (Elevator)LevelCurrent.ListAllObjects[c];
                            e.LevelEnding = true;
                            LevelCurrent.Ruleset.sp_IconFadeTimer = 10.0f;
                            return;
                        }
                    }
                }

                // The prompts are cleared on every frame and set again only while player one
                // stands near the object, so walking away hides them.
                if (LevelCurrent.Ruleset.NumPlayers == 1)
                {
                    if (msgResetLevel.Visible == false && msgEverythingDied.Visible == false)
                    {
                        msgEndLevel.Visible = false;
                        msgReadMessage.Visible = false;

                        for (int c = 0; c < LevelCurrent.ListAllObjects.Count; c++)
                        {
                            // Within 28 pixels of a LevelEndButton the end prompt shows. Pressing
                            // A or E ends the level through the first Elevator, flags the button
                            // for removal and returns.
                            if (LevelCurrent.ListAllObjects[c].Type == typeof(LevelEndButton) && Vector2.Distance(LevelCurrent.TargetPlayer1.Position, LevelCurrent.ListAllObjects[c].Position) <= 28)
                            {
                                msgEndLevel.Visible = true;

                                if ((CTMain.PadState.IsButtonDown(Buttons.A) && !CTMain.OldPadState.IsButtonDown(Buttons.A))
                                    || (CTMain.KeyState.IsKeyDown(Keys.E) && !CTMain.OldKeyState.IsKeyDown(Keys.E)))
                                {
                                    CTMain.Audio.PlaySound(AudioManager.sndMenuClick);

                                    for (int d = 0; d < LevelCurrent.ListAllObjects.Count; d++)
                                    {
                                        if (LevelCurrent.ListAllObjects[d].Type == typeof(Elevator))
                                        {
                                            Elevator e = (Elevator)LevelCurrent.ListAllObjects[d];
                                            e.LevelEnding = true;
                                            LevelCurrent.ListAllObjects[c].ScheduleRemoval = true;
                                            LevelCurrent.Ruleset.sp_IconFadeTimer = 10.0f;
                                            return;
                                        }
                                    }
                                }
                            }

                            // An InfoPoint within 32 pixels shows the read prompt only when no
                            // other message is up. The end prompt may already have been set during
                            // this scan, so it hides info prompts for objects later in the list.
                            if (LevelCurrent.ListAllObjects[c].Type == typeof(InfoPoint) && Vector2.Distance(LevelCurrent.TargetPlayer1.Position, LevelCurrent.ListAllObjects[c].Position) <= 32 &&
                                !msgEverythingDied.Visible && !msgResetLevel.Visible && !msgSpecialComplete.Visible && !msgEndLevel.Visible)
                            {
                                msgReadMessage.Visible = true;

                                if ((CTMain.PadState.IsButtonDown(Buttons.A) && !CTMain.OldPadState.IsButtonDown(Buttons.A)) ||
                                    (CTMain.KeyState.IsKeyDown(Keys.E) && !CTMain.OldKeyState.IsKeyDown(Keys.E)))
                                {
                                    msgReadMessage.Visible = false;
                                    CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                                    InfoPoint info = (InfoPoint)LevelCurrent.ListAllObjects[c];
                                    // Pressing A or E opens the InfoPoint's Message in a 640 by
                                    // 480 box with okay and delete choices, marks the point Open,
                                    // and adds buttons to each input of the new box.
                                    MessageBox msg = new MessageBox(info.Message, CTMain.Font48, MessageBoxPrompt.OkayAndDelete, 640, 480);
                                    msg.Visible = true;
                                    info.Open = true;
                                    CTHUD.CurrentMessageBox = msg;

                                    for (int currButton = 0; currButton < CTHUD.CurrentMessageBox.Input.Length; currButton++)
                                        CTHUD.CurrentMessageBox.Input[currButton].AddButtons();
                                }
                            }
                        }
                    }
                }

                // Grab input is the left trigger past 0.2, E, or the right mouse button. E and the
                // mouse are not tied to a pad, so for player two only the trigger counts;
                // otherwise Update returns here and skips the rest of player two's pass.
                if (PadState[currPlayer].Triggers.Left > 0.2f || CTMain.KeyState.IsKeyDown(Keys.E) || CTMain.MouseState.RightButton == ButtonState.Pressed)
                {
                    if ((currPlayer == 1 && PadState[currPlayer].Triggers.Left <= 0.2f))
                        return;

                    if (lvlHighlightObject[currPlayer] != null && lvlDragObject[currPlayer] == null)
                    {
                        // resetDrag allows one grab per hold. It stays set until the grab input is
                        // released, so an object dropped while the input is still held is not
                        // picked up again.
                        if (lvlHighlightObject[currPlayer].IsPhysical && !resetDrag[currPlayer])
                        {
                            lvlDragObject[currPlayer] = (PhysObject)lvlHighlightObject[currPlayer];
                            lvlDragObject[currPlayer].Velocity.X = 0.0f;
                            lvlDragObject[currPlayer].IsBeingDragged = true;
                            resetDrag[currPlayer] = true;
                        }
                    }
                }
                else
                {
                    if (lvlDragObject[currPlayer] != null)
                        lvlDragObject[currPlayer].IsBeingDragged = false;

                    lvlDragObject[currPlayer] = null;
                    resetDrag[currPlayer] = false;
                }

                if (lvlDragObject[currPlayer] != null)
                {
                    // A dragged object moves by the cursor's change since the last frame, taken
                    // from the oldPosTargetPlayer saved at the end of this loop. Its horizontal
                    // velocity is held at zero while it is dragged.
                    lvlDragObject[currPlayer].Position += posTargetPlayer[currPlayer] - oldPosTargetPlayer[currPlayer];
                    lvlDragObject[currPlayer].Velocity.X = 0.0f;
                }

                if (lvlDragObject[currPlayer] != null)
                {
                    // The drag ends once the object no longer contains the cursor point. Because
                    // resetDrag stays set, the object cannot be grabbed again until the button is
                    // released.
                    if (!lvlDragObject[currPlayer].BoundingRectangle.Contains(pntTargetPlayer[currPlayer]))
                        lvlDragObject[currPlayer] = null;
                }

                if (!AtDOL)
                {
                    // The right stick aims once either axis passes 0.25. The rotation is atan2 of
                    // Y and negated X, plus 90 degrees, so stick up (0, 1) gives 180 degrees and
                    // stick right gives 270.
                    if (Math.Abs(PadState[currPlayer].ThumbSticks.Right.X) >= 0.25f || Math.Abs(PadState[currPlayer].ThumbSticks.Right.Y) >= 0.25f)
                    {
                        TargetPlayer[currPlayer].Rotation = (float)Math.Atan2(PadState[currPlayer].ThumbSticks.Right.Y, -PadState[currPlayer].ThumbSticks.Right.X) + MathHelper.ToRadians(90);

                        testVector.X = PadState[currPlayer].ThumbSticks.Right.X;
                        testVector.Y = PadState[currPlayer].ThumbSticks.Right.Y;
                        // Dividing by the sensitivity and capping the length at 1 gives the arrow
                        // scale. A reading of 0.6 at sensitivity 0.8 gives 0.75, while 0.9 gives
                        // 1.125, which is capped to 1. Only the 15 newest samples are kept for the
                        // throw.
                        testVector = testVector / Sensitivity[currPlayer];

                        if (testVector.Length() > 1.0f)
                            testVector = Vector2.Normalize(testVector);

                        fArrowScale[currPlayer] = testVector.Length();
                        TargetAimList[currPlayer].Add(testVector);

                        if (TargetAimList[currPlayer].Count > 15)
                            TargetAimList[currPlayer].RemoveAt(0);
                    }
                    else if (Math.Abs(PadState[currPlayer].ThumbSticks.Right.X) < 0.25f && Math.Abs(PadState[currPlayer].ThumbSticks.Right.Y) < 0.25f)
                    {
                        // When the stick returns inside the dead zone, the samples are averaged,
                        // leaving out the newest two if there are more than two, and then cleared.
                        // For example, 10 samples average the first 8.
                        if (TargetAimList[currPlayer].Count > 0)
                        {
                            Vector2 toThrow = new Vector2();
                            int max = TargetAimList[currPlayer].Count;

                            if (TargetAimList[currPlayer].Count > 2)
                                max = TargetAimList[currPlayer].Count - 2;

                            for (int e = 0; e < max; e++)
                            {
                                toThrow.X += TargetAimList[currPlayer][e].X;
                                toThrow.Y += TargetAimList[currPlayer][e].Y;
                            }

                            toThrow = toThrow / max;

                            TargetAimList[currPlayer].Clear();

                            // Only a highlighted physical object is thrown, but the samples are
                            // dropped either way. Invert settings 1 and 3 flip player one; 2 and 3
                            // flip player two.
                            if (lvlHighlightObject[currPlayer] != null && lvlHighlightObject[currPlayer].IsPhysical)
                            {
                                // Added the inverted axis option
                                if ((currPlayer == 0 && (CTMain.PlayerInfo.Invert == 1 || CTMain.PlayerInfo.Invert == 3)) ||
                                    (currPlayer == 1 && (CTMain.PlayerInfo.Invert == 2 || CTMain.PlayerInfo.Invert == 3)))
                                    toThrow *= -1f;

                                PhysObject p = (PhysObject)lvlHighlightObject[currPlayer];
                                // The throw goes opposite to the stick. The velocity is 1100 times
                                // the average with X negated, and screen Y grows downward. An
                                // average of (0.5, 0.5), stick up and right, gives (-550, 550),
                                // which moves left and down.
                                p.Velocity = toThrow * 1100f;
                                p.Velocity.X *= -1f;

                                // The flicked object becomes the trail recorded at the top of
                                // Update. If it was also being dragged, the drag ends.
                                // FlickHandler subscribers receive the object and the player
                                // index.
                                PhysObject.GhostObject = p;
                                StoreGhostColorAndScale(toThrow * new Vector2(-1f, 1f));

                                if (p == lvlDragObject[currPlayer])
                                    lvlDragObject[currPlayer] = null;

                                CTMain.ParticleManager.CreateFX_TargetFlick(p, TargetPlayer[currPlayer]);
                                CTMain.Audio.PlaySound(SoundType.TargetFlick);

                                if (FlickHandler != null)
                                    FlickHandler(p, currPlayer);
                            }
                        }

                        // Resetting the rotation and arrow scale also makes the preview gate fail
                        // until the player aims again.
                        TargetPlayer[currPlayer].Rotation = 0.0f;
                        fArrowScale[currPlayer] = 0.0f;
                    }
                }

                if (AtDOL && currPlayer == 0)
                {
                    // With AtDOL set, player one aims by holding the left mouse button with the
                    // right button up. The aim vector points from the mouse to the cursor centre,
                    // so pulling the mouse away throws toward the far side. A mouse exactly on the
                    // centre has no direction and returns early, because normalizing a zero vector
                    // gives NaN.
                    if (CTMain.MouseState.LeftButton == ButtonState.Pressed && CTMain.MouseState.RightButton == ButtonState.Released)
                    {
                        Vector2 target = posTargetPlayer[0] - new Vector2(CTMain.MouseState.X, CTMain.MouseState.Y);

                        if (target.X == 0 && target.Y == 0)
                            return;

                        LevelCurrent.TargetPlayer1.Rotation = (float)Math.Atan2(target.Y, target.X) + MathHelper.ToRadians(90);
                        // The arrow scale is the distance divided by 80 and clamped to 0..1, so 40
                        // pixels gives 0.5 and 200 gives 1. Each sample is the unit direction
                        // times that scale.
                        fArrowScale[0] = target.Length() / 80.0f;

                        if (fArrowScale[0] < 0)
                            fArrowScale[0] = 0;

                        if (fArrowScale[0] > 1)
                            fArrowScale[0] = 1;

                        TargetAimList[0].Add(Vector2.Normalize(target) * fArrowScale[0]);

                        if (TargetAimList[0].Count > 15)
                            TargetAimList[0].RemoveAt(0);
                    }
                    else if (CTMain.MouseState.LeftButton == ButtonState.Released)
                    {
                        // Releasing the left button averages and clears the samples as the stick
                        // release does, but without the X flip or the invert settings. It also
                        // clears IsBeingDragged on the thrown object.
                        if (TargetAimList[0].Count > 0)
                        {
                            Vector2 toThrow = new Vector2();
                            int max = TargetAimList[0].Count;

                            if (TargetAimList[0].Count > 2)
                                max = TargetAimList[0].Count - 2;

                            for (int e = 0; e < max; e++)
                            {
                                toThrow.X += TargetAimList[0][e].X;
                                toThrow.Y += TargetAimList[0][e].Y;
                            }

                            toThrow = toThrow / max;

                            TargetAimList[0].Clear();

                            if (lvlHighlightObject[0] != null && lvlHighlightObject[0].IsPhysical)
                            {
                                PhysObject p = (PhysObject)lvlHighlightObject[0];
                                p.Velocity = toThrow * 1100f;

                                p.IsBeingDragged = false;

                                PhysObject.GhostObject = p;
                                StoreGhostColorAndScale(toThrow);

                                if (p == lvlDragObject[0])
                                    lvlDragObject[0] = null;

                                CTMain.ParticleManager.CreateFX_TargetFlick(p, TargetPlayer[0]);
                                CTMain.Audio.PlaySound(SoundType.TargetFlick);

                                if (FlickHandler != null)
                                    FlickHandler(p, currPlayer);
                            }
                        }

                        TargetPlayer[0].Rotation = 0.0f;
                        fArrowScale[0] = 0.0f;
                    }
                }

                // Used for powerups
                if (((PadState[currPlayer].IsButtonDown(Buttons.LeftShoulder) && !OldPadState[currPlayer].IsButtonDown(Buttons.LeftShoulder)) ||
                    (CTMain.KeyState.IsKeyDown(Keys.N) && !CTMain.OldKeyState.IsKeyDown(Keys.N))))
                {
                    // LeftShoulder or N uses powerup slot 0, and RightShoulder or M uses slot 1.
                    // With AtDOL, the direction is rotation minus 90 degrees, which undoes the 90
                    // added when aiming and so points along the mouse aim, scaled by the arrow.
                    // Otherwise the raw right stick with X negated is used.
                    if (AtDOL)
                        Powerup.UsePowerup(currPlayer, 0, TargetPlayer[currPlayer].Position,
                            new Vector2((float)Math.Cos((double)(TargetPlayer[currPlayer].Rotation - MathHelper.ToRadians(90))),
                            (float)Math.Sin((double)(TargetPlayer[currPlayer].Rotation - MathHelper.ToRadians(90))))
                            * fArrowScale[currPlayer]);
                    else
                        Powerup.UsePowerup(currPlayer, 0, TargetPlayer[currPlayer].Position,
                            new Vector2(-PadState[currPlayer].ThumbSticks.Right.X, PadState[currPlayer].ThumbSticks.Right.Y));
                }

                if (((PadState[currPlayer].IsButtonDown(Buttons.RightShoulder) && !OldPadState[currPlayer].IsButtonDown(Buttons.RightShoulder)) ||
                    (CTMain.KeyState.IsKeyDown(Keys.M) && !CTMain.OldKeyState.IsKeyDown(Keys.M))))
                {
                    if (AtDOL)
                        Powerup.UsePowerup(currPlayer, 1, TargetPlayer[currPlayer].Position,
                            new Vector2((float)Math.Cos((double)(TargetPlayer[currPlayer].Rotation - MathHelper.ToRadians(90))),
                            (float)Math.Sin((double)(TargetPlayer[currPlayer].Rotation - MathHelper.ToRadians(90))))
                            * fArrowScale[currPlayer]);
                    else
                        Powerup.UsePowerup(currPlayer, 1, TargetPlayer[currPlayer].Position,
                            new Vector2(-PadState[currPlayer].ThumbSticks.Right.X, PadState[currPlayer].ThumbSticks.Right.Y));
                }

                if (CTMain.KeyState.IsKeyDown(Keys.V) && !CTMain.OldKeyState.IsKeyDown(Keys.V))
                {
                    // V spawns a water balloon at player one's cursor, aimed along the current
                    // player's arrow direction and scaled by that player's arrow length.
                    new puWaterBalloon(TargetPlayer[0].Position, new Vector2((float)Math.Cos((double)(TargetPlayer[currPlayer].Rotation - MathHelper.ToRadians(90))),
                            (float)Math.Sin((double)(TargetPlayer[currPlayer].Rotation - MathHelper.ToRadians(90))))
                            * fArrowScale[currPlayer]);
                }

                // While the failure or special-complete message shows, B or Escape goes back and A
                // or E restarts. Going back sets EndLevelCheck and hides the quit prompt, which
                // the failure block near the top also treats as a level end.
                if (msgEverythingDied.Visible || msgSpecialComplete.Visible)
                {
                    if ((PadState[currPlayer].IsButtonDown(Buttons.B) && !OldPadState[currPlayer].IsButtonDown(Buttons.B)) ||
                        (CTMain.KeyState.IsKeyDown(Keys.Escape) && !CTMain.OldKeyState.IsKeyDown(Keys.Escape)) ||
                        (CTMain.KeyState.IsKeyDown(Keys.B) && !CTMain.OldKeyState.IsKeyDown(Keys.B)))
                    // Back to level select
                    {
                        msgFailureQuit.Visible = false;
                        msgSpecialComplete.Visible = false;
                        msgSpecialQuit.Visible = false;
                        msgSpecialRetry.Visible = false;
                        bVoluntarilyEndedLevel = true;
                        EndLevelCheck = true;
                    }
                    else if ((PadState[currPlayer].IsButtonDown(Buttons.A) && !OldPadState[currPlayer].IsButtonDown(Buttons.A)) ||
                       (CTMain.KeyState.IsKeyDown(Keys.E) && !CTMain.OldKeyState.IsKeyDown(Keys.E)) ||
                       (CTMain.KeyState.IsKeyDown(Keys.A) && !CTMain.OldKeyState.IsKeyDown(Keys.A)))
                    // Restart level
                    {
                        // Restart clears the failure state and every prompt, then shows the reset
                        // message, which pauses Update at the top. It schedules a reload: special
                        // levels as Special, others as Custom when the last active menu was 2, and
                        // as Campaign otherwise.
                        waitForDeadMessage = false;
                        msgFailureQuit.Visible = false;
                        msgFailureRestart.Visible = false;
                        msgEverythingDied.Visible = false;
                        msgSpecialRetry.Visible = false;
                        msgSpecialComplete.Visible = false;
                        msgSpecialQuit.Visible = false;

                        bVoluntarilyEndedLevel = true;
                        CTHUD.ResetTimer = 0;
                        msgResetLevel.Visible = true;

                        if (CTMain.GameState == GameState.Ingame)
                        {
                            if (LevelCurrent.SpecialLevel == false)
                                StorageHandler.ScheduleLoadLevel(LevelCurrent.Name, CTMainMenu.menuLastActive == 2 ? LoadLevelType.Custom : LoadLevelType.Campaign, false);
                            else
                                StorageHandler.ScheduleLoadLevel(LevelCurrent.Name, LoadLevelType.Special, false);
                        }

                        // rectReset sits just below the reset message text. It is 32 pixels high
                        // and as wide as the measured text.
                        CTHUD.rectReset.X = (int)msgResetLevel.Position.X;
                        CTHUD.rectReset.Y = (int)(msgResetLevel.Position.Y + msgResetLevel.Font.MeasureString(msgResetLevel.Text).Y);
                        CTHUD.rectReset.Height = 32;
                        CTHUD.ResetWidth = (int)(msgResetLevel.Font.MeasureString(msgResetLevel.Text).X);
                    }
                }

                // B also toggles bounding-box display, so pressing the B key on the end messages
                // changes it as well.
                if (CTMain.KeyState.IsKeyDown(Keys.B) && !CTMain.OldKeyState.IsKeyDown(Keys.B))
                {
                    ShowBoundingBoxes = !ShowBoundingBoxes;
                }

                // This is saved last so that the next frame's drag delta is measured from here.
                // Passes that return early do not update it.
                oldPosTargetPlayer[currPlayer] = posTargetPlayer[currPlayer];
            }
        }
        #endregion
    }
}
