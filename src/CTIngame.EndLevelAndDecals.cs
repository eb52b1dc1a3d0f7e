/*
 * Drives the circular iris that opens the view during a transition and closes it at a level's end,
 * and builds the stenciled blood-decal layer. PrepareEndLevelStencils runs one of three modes per
 * call, chosen by the shared CTMain.bTransitioning flag and this component's EndLevelCheck flag:
 * growing a circle mask, shrinking one and then routing the player back to a menu, or just
 * resetting the end wait. At level end it also updates singleplayer best results and special-level
 * records and schedules a save of player progress. DrawBloodDecals, when UpdateBloodFX is set,
 * masks level geometry in the stencil buffer, draws blood decals through that mask and shades the
 * result into rtBloodDecals.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CuteThingsDyingViolently
{
    public partial class CTIngame : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Called each frame with the frame's elapsed time, which paces every timer and circle size
        /// here, so skipping calls freezes the iris and the end-of-level routing.
        /// </summary>
        public void PrepareEndLevelStencils(GameTime gameTime)
        {
            if (CTMain.bTransitioning) // Transition in
            {
                // Clears colour and stencil together, so the circle drawn below is the only area
                // marked in the stencil for this frame.
                this.graphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil, CTHUD.cBlack, 0f, 0);

                // Goal and timer are both zero only before the first frame of a transition (they
                // are reset together at the end), so this setup runs once per transition.
                if (fTransitionScaleGoal == 0 && fTransitionTimer == 0)
                {
                    // The half-diagonal of the viewport, divided by the 256-pixel radius of the
                    // circle texture, is the scale at which the circle reaches the corners. For
                    // 1280x720: sqrt(640² + 360²) ≈ 734.3, / 256 ≈ 2.87.
                    fTransitionScaleGoal = (float)Math.Sqrt(Math.Pow(CTMain.graphics.GraphicsDevice.Viewport.Width / 2, 2) + Math.Pow(CTMain.graphics.GraphicsDevice.Viewport.Height / 2, 2));
                    fTransitionScaleGoal /= 256;
                    fTransitionScale = 0f;
                    // The growth rate is twice the goal, so the circle reaches the goal once
                    // elapsed milliseconds times CTMain.GT add up to 0.5, whatever the screen
                    // size.
                    fTransitionDivider = fTransitionScaleGoal * 2;
                    fDelay = 0.5f;
                }

                // Holds the circle at zero for half a second (milliseconds times 0.001) before it
                // starts to grow; the clamp below makes the exact zero that the growth condition
                // tests for.
                if (fDelay > 0f)
                {
                    fDelay -= gameTime.ElapsedGameTime.Milliseconds * 0.001f;
                }

                if (fDelay < 0f)
                {
                    fDelay = 0f;
                }

                // Growth waits until the delay has fully run out, because fDelay must equal
                // exactly zero here.
                if ((fTransitionScaleGoal != 0) && (fTransitionTimer >= 0) && (fDelay == 0f))
                {
                    fTransitionTimer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    fTransitionScale += fTransitionDivider * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    // Draws the circle centred with its origin at the texture middle; alpha
                    // testing lets the texture's alpha shape the marked area rather than its
                    // square bounds.
                    CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, CTMain.BlendStateNoDraw, null, CTMain.stDrawToBuffer, null, CTMain.AlphaTestEffect);
                    CTMain.SpriteBatch.Draw(texLightCircle512, vecCenterScreen, null, CTHUD.cWhite, 0f, new Vector2(256f), fTransitionScale, SpriteEffects.None, 0f);
                    CTMain.SpriteBatch.End();
                }

                // Once the circle covers the corners, the transition ends, hands over to the
                // fade-out stage and zeroes goal, scale and timer so the next transition sets
                // itself up again.
                if (fTransitionScale >= fTransitionScaleGoal)
                {
                    CTMain.bTransitioning = false;
                    CTMain.TransitionStage = TransitionType.FadeOut;
                    fTransitionScale = 0f;
                    fTransitionScaleGoal = 0f;
                    fTransitionTimer = 0f;
                }
            }
            else if (EndLevelCheck)
            {
                // The closing circle shrinks by 5.8 per millisecond times CTMain.GT; the size may
                // go negative, which the draw below clamps to zero.
                EndLevelCircleSize -= 5.8f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (EndLevelCircleSize < 0)
                {
                    EndLevelWait += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                }
                // EndLevelWait only grows after the circle has closed, so routing happens half a
                // unit of that wait after the screen goes fully dark.
                if (EndLevelWait > 0.5f)
                {
                    this.graphicsDevice.Clear(CTHUD.cBlack);
                    EndLevelCheck = false;
                    // Leaving Preview sets the state to LevelEditor, so none of the following
                    // branches, which all require Ingame, run for a preview.
                    if (CTMain.GameState == GameState.Preview)
                    {
                        CTMain.GameState = GameState.LevelEditor;
                    }
                    // menuLastActive picks where a singleplayer level returns to: 0 is the
                    // campaign or trial list, 1 the special levels, 2 the custom levels.
                    if (LevelCurrent.RulesetType == RulesetType.Singleplayer && CTMain.GameState == GameState.Ingame && CTMainMenu.menuLastActive == 0)
                    {
                        CTMain.GameState = GameState.MainMenu;
                        // Trial mode returns to the trial menu instead of the campaign menu; the
                        // same split decides below which best-result slot is updated.
                        if (!Guide.IsTrialMode)
                        {
                            CTMainMenu.SPCampaignMenu.Active = true;
                            CTMainMenu.SPCampaignMenu.MoveSelectionToTop();
                        }
                        else
                        {
                            CTMainMenu.SPTrialMenu.Active = true;
                            CTMainMenu.SPTrialMenu.MoveSelectionToTop();
                        }
                        CTMain.TransitionStage = TransitionType.FadeIn;
                        CTMain.bTransitioning = true;
                        CTMain.fTransitionTimer = 0f;
                        CTMain.fTransitionScale = 0f;
                        // Cleared so the boss behaviour tracked by this flag starts fresh on the
                        // next level.
                        BossBot.ThreatHasLooped = false;

                        // Using aiming tools takes one critter off the saved count before it is
                        // compared with the best result, and flags a one-time notice the first
                        // time it happens.
                        if (UsedAimingTools)
                        {
                            LevelCurrent.Ruleset.Tracker_CrittersSaved--;
                            UsedAimingTools = false;
                            if (!CTMain.PlayerInfo.PatchNotice_AimingToolsFirstUseIngame)
                            {
                                CTMain.PlayerInfo.PatchNotice_AimingToolsFirstUseIngame = true;
                                CTMainMenu.NotifyUsedAimingTools = true;
                            }
                        }

                        if (!Guide.IsTrialMode)
                        {
                            // A best result is replaced only when the new count is higher and the
                            // elevator left; the campaign selection index is the slot in
                            // PlayerBestResults.
                            if (LevelCurrent.Ruleset.Tracker_CrittersSaved > CTMain.PlayerBestResults[CTMainMenu.SPCampaignMenu.CurrentSelection] && LevelCurrent.Ruleset.Tracker_ElevatorDeparted)
                            {
                                // Swaps the old best for the new one in the running total. Best 3,
                                // new 5, total 20: 20 - 3 + 5 = 22.
                                CTMain.PlayerCrittersSaved -= CTMain.PlayerBestResults[CTMainMenu.SPCampaignMenu.CurrentSelection];
                                CTMain.PlayerCrittersSaved += LevelCurrent.Ruleset.Tracker_CrittersSaved;

                                // Saving is scheduled rather than done here, and the saving
                                // message is shown with its timer set to 2.
                                StorageHandler.ScheduleSavePlayerProgress();

                                CTHUD.msgSaving.Visible = true;
                                CTHUD.msgSavingTimer = 2f;

                                CTMain.PlayerBestResults[CTMainMenu.SPCampaignMenu.CurrentSelection] = LevelCurrent.Ruleset.Tracker_CrittersSaved;
                                // Rebuilds the displayed strings from all best results so the
                                // campaign menu shows the new value; the trial branch does not
                                // rebuild them.
                                CTMain.strPlayerBestResults.Clear();
                                foreach (int i in CTMain.PlayerBestResults)
                                {
                                    CTMain.strPlayerBestResults.Add(i.ToString());
                                }
                            }
                        }
                        else
                        {
                            // The trial selection is first mapped through SPTrialFetchList, so
                            // trial levels share the campaign's best-result slots.
                            if (LevelCurrent.Ruleset.Tracker_CrittersSaved > CTMain.PlayerBestResults[CTMainMenu.SPTrialFetchList[CTMainMenu.SPTrialMenu.CurrentSelection]] && LevelCurrent.Ruleset.Tracker_ElevatorDeparted)
                            {
                                CTMain.PlayerCrittersSaved -= CTMain.PlayerBestResults[CTMainMenu.SPTrialFetchList[CTMainMenu.SPTrialMenu.CurrentSelection]];
                                CTMain.PlayerCrittersSaved += LevelCurrent.Ruleset.Tracker_CrittersSaved;

                                StorageHandler.ScheduleSavePlayerProgress();

                                CTHUD.msgSaving.Visible = true;
                                CTHUD.msgSavingTimer = 2f;

                                CTMain.PlayerBestResults[CTMainMenu.SPTrialFetchList[CTMainMenu.SPTrialMenu.CurrentSelection]] = LevelCurrent.Ruleset.Tracker_CrittersSaved;
                            }
                        }

                        // Finishing this named level with the elevator departed goes to the
                        // credits, and the early return skips JunkExistingLevelItems below.
                        if (LevelCurrent.Name == "The F$@! Stops Here" && LevelCurrent.Ruleset.Tracker_ElevatorDeparted)
                        {
                            CTMainMenu.SPCampaignMenu.Active = false;
                            CTMain.GameState = GameState.Credits;
                            return;
                        }
                    }
                    else if (LevelCurrent.RulesetType == RulesetType.Singleplayer && CTMain.GameState == GameState.Ingame && CTMainMenu.menuLastActive == 1)
                    {
                        CTMain.GameState = GameState.MainMenu;
                        CTMainMenu.menuSpecialLevels.Active = true;
                        bool showScoreNote = false;

                        // Special-level records are only considered when the level was ended
                        // voluntarily; each level name maps to its own fixed slot 0 to 5 in
                        // SpecialScores.
                        if (bVoluntarilyEndedLevel)
                        {
                            if (LevelCurrent.Name == "specialPigeons" && LevelCurrent.Ruleset.Special_Score > CTMain.PlayerInfo.Special_FlayPigeonsScore)
                            {
                                CTMain.PlayerInfo.Special_FlayPigeonsScore = LevelCurrent.Ruleset.Special_Score;
                                CTMain.PlayerInfo.SpecialScores[0] = LevelCurrent.Ruleset.Special_strScore;
                                showScoreNote = true;
                            }
                            // Saws is a fastest-time record: fewer seconds wins, and on equal
                            // seconds the smaller Special_Timer times 1000, truncated to int,
                            // wins.
                            if (LevelCurrent.Name == "specialSaws" && (LevelCurrent.Ruleset.Special_TimerSeconds < CTMain.PlayerInfo.Special_SawsSeconds || (LevelCurrent.Ruleset.Special_TimerSeconds == CTMain.PlayerInfo.Special_SawsSeconds && (int)(LevelCurrent.Ruleset.Special_Timer * 1000) < CTMain.PlayerInfo.Special_SawsTenths)))
                            {
                                // A time of zero seconds and zero tenths is never stored as a
                                // record.
                                if (!(LevelCurrent.Ruleset.Special_TimerSeconds == 0 && LevelCurrent.Ruleset.Special_TimerTenths == 0))
                                {
                                    CTMain.PlayerInfo.Special_SawsSeconds = LevelCurrent.Ruleset.Special_TimerSeconds;
                                    CTMain.PlayerInfo.Special_SawsTenths = (int)(LevelCurrent.Ruleset.Special_Timer * 1000);
                                    CTMain.PlayerInfo.SpecialScores[1] = LevelCurrent.Ruleset.Special_strSeconds + ":" + LevelCurrent.Ruleset.Special_strTenths;
                                    showScoreNote = true;
                                }
                            }
                            if (LevelCurrent.Name == "specialMassacre" && LevelCurrent.Ruleset.Special_Score > CTMain.PlayerInfo.Special_MassacreScore)
                            {
                                CTMain.PlayerInfo.Special_MassacreScore = LevelCurrent.Ruleset.Special_Score;
                                CTMain.PlayerInfo.SpecialScores[2] = LevelCurrent.Ruleset.Special_strScore;
                                showScoreNote = true;
                            }
                            if (LevelCurrent.Name == "specialLaser" && LevelCurrent.Ruleset.Special_Score > CTMain.PlayerInfo.Special_LaserScore)
                            {
                                CTMain.PlayerInfo.Special_LaserScore = LevelCurrent.Ruleset.Special_Score;
                                CTMain.PlayerInfo.SpecialScores[3] = LevelCurrent.Ruleset.Special_strScore;
                                showScoreNote = true;
                            }
                            // Arena is a longest-time record, compared in total seconds: 2:05
                            // (125) beats a stored 1:50 (110).
                            if (LevelCurrent.Name == "specialArena" && (LevelCurrent.Ruleset.Special_TimerMinutes * 60 + LevelCurrent.Ruleset.Special_TimerSeconds) > (CTMain.PlayerInfo.Special_RainMinutes * 60 + CTMain.PlayerInfo.Special_RainSeconds))
                            {
                                CTMain.PlayerInfo.Special_RainMinutes = LevelCurrent.Ruleset.Special_TimerMinutes;
                                CTMain.PlayerInfo.Special_RainSeconds = LevelCurrent.Ruleset.Special_TimerSeconds;
                                CTMain.PlayerInfo.SpecialScores[4] = LevelCurrent.Ruleset.Special_strMinutes + ":" + LevelCurrent.Ruleset.Special_strSeconds;
                                showScoreNote = true;
                            }
                            if (LevelCurrent.Name == "specialBoss" && LevelCurrent.Ruleset.Special_Score > CTMain.PlayerInfo.Special_BossScore)
                            {
                                CTMain.PlayerInfo.Special_BossScore = LevelCurrent.Ruleset.Special_Score;
                                CTMain.PlayerInfo.SpecialScores[5] = LevelCurrent.Ruleset.Special_strScore;
                                showScoreNote = true;
                            }
                            // A save is scheduled only if at least one record changed.
                            if (showScoreNote)
                            {
                                StorageHandler.ScheduleSavePlayerProgress();
                            }
                        }

                        CTMain.TransitionStage = TransitionType.FadeIn;
                        CTMain.bTransitioning = true;
                        CTMain.fTransitionTimer = 0f;
                        CTMain.fTransitionScale = 0f;
                    }
                    else if (LevelCurrent.RulesetType == RulesetType.Singleplayer && CTMain.GameState == GameState.Ingame && CTMainMenu.menuLastActive == 2)
                    {
                        CTMain.GameState = GameState.MainMenu;
                        CTMainMenu.menuCustomLevels.Active = true;
                        CTMain.TransitionStage = TransitionType.FadeIn;
                        CTMain.bTransitioning = true;
                        CTMain.fTransitionTimer = 0f;
                        CTMain.fTransitionScale = 0f;
                    }
                    else if (LevelCurrent.RulesetType == RulesetType.Multiplayer && CTMain.GameState == GameState.Ingame)
                    {
                        CTMain.GameState = GameState.MultiplayerMenu;
                        CTMultiplayerMenu.menuMultiplayer.Active = true;
                        CTMain.TransitionStage = TransitionType.FadeIn;
                        CTMain.bTransitioning = true;
                        CTMain.fTransitionTimer = 0f;
                        CTMain.fTransitionScale = 0f;
                    }
                    // Runs for every route except the credits return above.
                    JunkExistingLevelItems();
                }
                else
                {
                    // While the circle is still closing, the stencil is cleared and re-marked each
                    // frame with the current circle, shrinking what stays visible.
                    this.graphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil, CTHUD.cTransparentBlack, 0f, 0);
                    CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, CTMain.BlendStateNoDraw, null, CTMain.stDrawToBuffer, null, CTMain.AlphaTestEffect);
                    CTMain.SpriteBatch.Draw(texLightCircle512, vecCenterScreen, null, CTHUD.cWhite, 0f, vec256, EndLevelCircleSize < 0 ? 0 : EndLevelCircleSize, SpriteEffects.None, 0f);
                    CTMain.SpriteBatch.End();
                }
            }
            else
            {
                // Outside both modes the wait is zeroed, so the next end of level waits the full
                // time again.
                EndLevelWait = 0f;
            }
        }

        /// <summary>
        /// Does nothing unless UpdateBloodFX is set, and clears that flag after one rebuild, so the
        /// blood layer is redrawn only when requested.
        /// </summary>
        public void DrawBloodDecals()
        {
            if (UpdateBloodFX)
            {

                // Works in rtBloodEmboss first; the stencil is cleared with it so the mask holds
                // only this frame's geometry.
                graphicsDevice.SetRenderTarget(rtBloodEmboss);

                graphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil, CTHUD.cTransparentBlack, 0f, 0);

                // BackToFront sorting uses each object's DrawOrder as its layer depth.
                CTMain.SpriteBatch.Begin(SpriteSortMode.BackToFront, CTMain.BlendStateNoDraw, null, CTMain.stDrawToBuffer, null);

                foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                {
                    // Only solid, breakable, spike and coloured objects form the mask, and objects
                    // with the Prison collision rule are left out.
                    if (lo.Type == typeof(LevelSolidObject) || lo.Type == typeof(LevelBreakableObject) || lo.Type == typeof(Spikes) || lo.Type == typeof(LevelColoredObject))
                    {
                        if (lo.CollisionRules != CollisionRules.Prison)
                        {
                            // Coloured objects are skipped during a light pass and otherwise only
                            // drawn while enabled.
                            if (!LightPass || lo.Type != typeof(LevelColoredObject))
                            {
                                if (lo.Type != typeof(LevelColoredObject) || (lo.Type == typeof(LevelColoredObject) && lo.Enabled == true))
                                {
                                    CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lo.TextureID), lo.ScreenPosition + (lo.InitOffsetDir * lo.InitOffsetAmount), null, lo.Color, lo.Rotation, lo.Origin, lo.Scale, SpriteEffects.None, lo.DrawOrder);
                                }
                            }
                        }
                    }
                }
                
                CTMain.SpriteBatch.End();

                // Blood decals are drawn with the stencil-reading state, so they are kept only
                // over the geometry marked above.
                CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateAlphaBlend, null, CTMain.stReadFromBuffer1, null);

                foreach (Decal d in DecalManager.Decals)
                {
                    if (d.DecalType == DecalType.Blood)
                    {
                        CTMain.SpriteBatch.Draw(d.Texture, d.Position, null, CTHUD.cWhite, d.Rotation, d.Origin, d.Scale, SpriteEffects.None, 0);
                    }
                }

                CTMain.SpriteBatch.End();

                // Switching targets and clearing gives the final blood layer an empty start each
                // rebuild.
                graphicsDevice.SetRenderTarget(rtBloodDecals);
                graphicsDevice.Clear(CTHUD.cTransparentBlack);

                // The background texture goes in sampler slot 5, which SpriteBatch leaves alone
                // since it binds the drawn texture to slot 0, so the Blood technique can read
                // both.
                CTMain.graphics.GraphicsDevice.Textures[5] = texBloodBackground;
                fxBloodDecals.CurrentTechnique = fxBloodDecals.Techniques["Blood"];
                fxBloodDecals.CurrentTechnique.Passes[0].Apply();

                // Draws the masked blood from rtBloodEmboss through the Blood effect into
                // rtBloodDecals at the top-left corner.
                CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateAlphaBlend, null, null, null, fxBloodDecals);
                CTMain.SpriteBatch.Draw(rtBloodEmboss, vecZero, CTHUD.cWhite);
                CTMain.SpriteBatch.End();

                // UpdateFirstBlood is set after every rebuild, not only the first.
                UpdateBloodFX = false;
                UpdateFirstBlood = true;

                // rtBloodEmboss is left cleared, and setting null makes the back buffer the render
                // target again for whatever draws next.
                graphicsDevice.SetRenderTarget(rtBloodEmboss);
                graphicsDevice.Clear(CTHUD.cTransparentBlack);
                graphicsDevice.SetRenderTarget(null);
            }
        }
    }
}
