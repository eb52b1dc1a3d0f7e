/*
 * Polls the game state about once per second of game time and unlocks special achievements whose
 * conditions are now met. Each unlock sets a flag in the player's SpecialUnlocked array, schedules
 * a progress save and queues a HUD notice. CheckForEarnedAchievements is meant to be called every
 * frame with the active level, and it runs only the checks whose flag is still false. Demo builds
 * stop after the first three checks. The checks read live trackers on the level (critters saved,
 * elevator departed) and counters kept on PlayerInfo, and CheckResetAchievements sets the two
 * Despair markers that are still at 1 back to 0.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public static class AchievementManager
    {
        /// <summary>
        /// Seconds of game time gathered since the last full pass; once it reaches one second it is
        /// set back to zero, so the checks run at most once per second.
        /// </summary>
        private static float CheckTime;
        /// <summary>
        /// Scratch counter shared by both perfect-score checks; each check clears it before
        /// counting, so its value between calls means nothing.
        /// </summary>
        private static Int32 Stage1PerfectCheck;
        /// <summary>
        /// Scratch counts for the wall check: the qualifying solid objects seen, and how many of
        /// those overlap a splatter decal.
        /// </summary>
        private static int BloodCheckSolid, BloodCheckBlood;

        //
        // Note: Do not check achievements in Preview
        //

        public static void CheckForEarnedAchievements(GameTime gameTime, Level curLevel)
        {
            // Returns before adding any time in preview, or in game while the menu's last active
            // entry is 2, so those frames never move the next pass closer.
            if (CTMain.GameState == GameState.Preview || (CTMain.GameState == GameState.Ingame && CTMainMenu.menuLastActive == 2))
                return;

            // Turns the frame's milliseconds into seconds; at about 16 ms a frame, 0.016 per frame
            // needs roughly 63 frames to reach 1.
            CheckTime += gameTime.ElapsedGameTime.Milliseconds * 0.001f;
            if (CheckTime < 1f)
                return;
            // Sets the total to zero instead of subtracting one second, so any time past the
            // second is dropped.
            CheckTime = 0f;

            // Check for card completion achievements
            if (!CTMain.PlayerInfo.SpecialUnlocked[0])
            {
                // Full game: counts perfect results over the first ten entries of the campaign
                // shadow list.
                if (!GuideLink.IsTrialMode)
                {
                    Stage1PerfectCheck = 0;
                    for (int i = 0; i < 10; i++)
                    {
                        //if the current level isn't this card, and the player has the max possible score in it
                        if (curLevel.Name != CTMainMenu.SPCampaignShadowList[i])
                        {
                            // For any other level the stored best must equal the best possible
                            // exactly; the current level is judged from its live trackers instead,
                            // so a perfect finish counts before its result is stored.
                            if (CTMain.PlayerBestResults[i] == CTMain.PlayerBestPossible[i])
                                Stage1PerfectCheck++;
                        }
                        //if the current level is this card and the player qualified the level perfectly, count its score as perfect
                        else if (curLevel.Ruleset.Tracker_ElevatorDeparted && curLevel.Ruleset.Tracker_CrittersSaved == CTMain.PlayerBestPossible[i])
                            Stage1PerfectCheck++;
                    }
                }
                else
                {
                    //Trial check
                    Stage1PerfectCheck = 0;
                    // Trial: counts nine levels, mapped through SPTrialFetchList to their campaign
                    // indices.
                    for (int i = 0; i < 9; i++)
                    {
                        //if the current level isn't this card, and the player has the max possible score in it
                        if (curLevel.Name != CTMainMenu.SPCampaignShadowList[CTMainMenu.SPTrialFetchList[i]])
                        {
                            if (CTMain.PlayerBestResults[CTMainMenu.SPTrialFetchList[i]] == CTMain.PlayerBestPossible[CTMainMenu.SPTrialFetchList[i]])
                                Stage1PerfectCheck++;
                        }
                        //if the current level is this card and the player qualified the level perfectly, count its score as perfect
                        else if (curLevel.Ruleset.Tracker_ElevatorDeparted && curLevel.Ruleset.Tracker_CrittersSaved == CTMain.PlayerBestPossible[CTMainMenu.SPTrialFetchList[i]])
                            Stage1PerfectCheck++;
                    }
                }

                // Needs every counted level perfect, ten in the full game or nine in trial; for
                // example, nine perfect levels in the full game leave the flag unset.
                if (Stage1PerfectCheck >= (!GuideLink.IsTrialMode ? 10 : 9))
                {
                    // Setting the flag makes every later pass skip this block, so the save and the
                    // HUD notice happen once; every unlock below follows the same three steps.
                    CTMain.PlayerInfo.SpecialUnlocked[0] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[12], 668, true);
                }
            }

            // Check If All Walls are Painted
            if (!CTMain.PlayerInfo.SpecialUnlocked[1])
            {
                // Both counts are rebuilt from scratch on each pass from the decals present right
                // now.
                BloodCheckSolid = 0;
                BloodCheckBlood = 0;
                foreach (LevelObject obj in curLevel.ListAllObjects)
                {
                    // Only objects whose stored Type is exactly LevelSolidObject count, and solids
                    // with prison collision are left out.
                    if (obj.Type == typeof(LevelSolidObject) && obj.CollisionRules != CollisionRules.Prison)
                    {
                        BloodCheckSolid++;
                        // Scans every decal for each wall, so the cost grows with walls times
                        // decals.
                        foreach (Decal d in DecalManager.Decals)
                        {
                            if (d.DecalType == DecalType.Splatter && d.BoundingRectangle.Intersects(obj.BoundingRectangle))
                            {
                                BloodCheckBlood++;
                                // Stops at the first overlapping splatter, so a wall counts once
                                // however many splatters cover it.
                                break;
                            }
                        }
                    }
                }
                // Passes when every counted wall has a splatter; with no qualifying walls both
                // counts are zero and the test also passes.
                if (BloodCheckBlood == BloodCheckSolid)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[1] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[13], 669, true);
                }
            }

            // Check whether a critter is being dragged
            if (!CTMain.PlayerInfo.SpecialUnlocked[7] && CTIngame.lvlDragObject[0] != null && CTIngame.lvlDragObject[0].Type == typeof(Critter))
            {
                // Unlocks on any pass that finds a critter in the first drag slot.
                CTMain.PlayerInfo.SpecialUnlocked[7] = true;
                StorageHandler.ScheduleSavePlayerProgress();
                CTHUD.QueueAchievement(CTHUD.texAchievement[1], 659);
            }

            // Demo builds get only the three checks above and skip everything below.
            if (GuideLink.IsDemo)
                return;

            // Check If First In First Out
            if (!CTMain.PlayerInfo.SpecialUnlocked[2])
            {
                // The named level with exactly four critters saved.
                if (curLevel.Name == "Gone With The Wind" && curLevel.Ruleset.Tracker_CrittersSaved == 4)
                {
                    // The time limit is 45 seconds on PC and 30 elsewhere, and the level's
                    // InternalTimer must be at or below it.
                    if (curLevel.InternalTimer <= (CTMain.IsOnPC ? 45f : 30f))
                    {
                        CTMain.PlayerInfo.SpecialUnlocked[2] = true;
                        StorageHandler.ScheduleSavePlayerProgress();
                        CTHUD.QueueAchievement(CTHUD.texAchievement[14], 670, true);
                    }
                }
            }

            // Check If Fast Fingers
            if (!CTMain.PlayerInfo.SpecialUnlocked[3])
            {
                // Exactly five saved and the elevator gone in the named level.
                if (curLevel.Name == "Split Second" && curLevel.Ruleset.Tracker_CrittersSaved == 5 && curLevel.Ruleset.Tracker_ElevatorDeparted)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[3] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[15], 671, true);
                }
            }

            // Check If Super Shredder
            if (!CTMain.PlayerInfo.SpecialUnlocked[4])
            {
                // Unlocks when at least 40 fires are active at once while the named level is
                // loaded.
                if (curLevel.Name == "Oil Drumbeat" && FireManager.Fires.Count >= 40)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[4] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[16], 672, true);
                }
            }

            // Check If More Than Just Shreds
            if (!CTMain.PlayerInfo.SpecialUnlocked[5])
            {
                // Exactly one critter saved and the elevator departed; the other named-level
                // checks below test the same pair.
                if (curLevel.Name == "Boss Pun-ishment V" && curLevel.Ruleset.Tracker_CrittersSaved == 1 && curLevel.Ruleset.Tracker_ElevatorDeparted)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[5] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[17], 673, true);
                }
            }

            // Check If The Shred Must Be Silenced
            if (!CTMain.PlayerInfo.SpecialUnlocked[6])
            {
                if (curLevel.Name == "The F$@! Stops Here" && curLevel.Ruleset.Tracker_CrittersSaved == 1 && curLevel.Ruleset.Tracker_ElevatorDeparted)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[6] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[0], 658);
                }
            }

            // Check If All That and a Bag of Restarts
            if (!CTMain.PlayerInfo.SpecialUnlocked[8])
            {
                // LevelRestarts is a stored total across levels, and reaching 30 unlocks.
                if (CTMain.PlayerInfo.LevelRestarts >= 30)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[8] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[2], 661);
                }
            }

            // Check Despair Mail
            if (!CTMain.PlayerInfo.SpecialUnlocked[10])
            {
                // Finishing the named level with a critter saved and the elevator gone moves any
                // marker already at 1 up to 2; CheckResetAchievements sets markers still at 1 back
                // to 0.
                if ((curLevel.Name == "Despair Mail") &&
                    (curLevel.Ruleset.Tracker_CrittersSaved >= 1 && curLevel.Ruleset.Tracker_ElevatorDeparted))
                {
                    if (CTMain.PlayerInfo.Ac_Despair01 == 1)
                    {
                        CTMain.PlayerInfo.Ac_Despair01 = 2;
                        // A save is scheduled for each marker moved, so both markers moving in one
                        // pass schedule two saves.
                        StorageHandler.ScheduleSavePlayerProgress();
                    }
                    if (CTMain.PlayerInfo.Ac_Despair02 == 1)
                    {
                        CTMain.PlayerInfo.Ac_Despair02 = 2;
                        StorageHandler.ScheduleSavePlayerProgress();
                    }
                }

                // Both markers at 2 unlock the achievement, whether or not this pass moved them.
                if (CTMain.PlayerInfo.Ac_Despair01 == 2 && CTMain.PlayerInfo.Ac_Despair02 == 2)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[10] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[4], 662);
                }
            }

            // Check If A Drop of Brown in the Sea
            if (!CTMain.PlayerInfo.SpecialUnlocked[11])
            {
                // Reads CTIngame.LevelCurrent rather than curLevel, and guards it for null.
                if (CTIngame.LevelCurrent != null)
                {
                    // Looks for a captured critter whose blue is below 96 and below its red; for
                    // example R=150, B=80 qualifies, while B=100 does not.
                    foreach (LevelObject c in CTIngame.LevelCurrent.ListAllObjects)
                        if (c.Captured && c.Type == typeof(Critter) && c.Color.B < 96 && c.Color.B < c.Color.R)
                        {
                            CTMain.PlayerInfo.SpecialUnlocked[11] = true;
                            StorageHandler.ScheduleSavePlayerProgress();
                            CTHUD.QueueAchievement(CTHUD.texAchievement[5], 663);
                        }
                }
            }

            // Check If To Wield the Tiller
            if (!CTMain.PlayerInfo.SpecialUnlocked[12])
            {
                // Also requires the level's testBool to be false.
                if (curLevel.Name == "Dead Drop" && curLevel.Ruleset.Tracker_CrittersSaved >= 1
                    && curLevel.Ruleset.Tracker_ElevatorDeparted && !curLevel.testBool)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[12] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[6], 664);
                }
            }

            // Check If To The Hilt
            if (!CTMain.PlayerInfo.SpecialUnlocked[13])
            {
                // All six kill-type flags must be set.
                if (CTMain.PlayerInfo.Ac_KillTypes[0] && CTMain.PlayerInfo.Ac_KillTypes[1] && CTMain.PlayerInfo.Ac_KillTypes[2] &&
                    CTMain.PlayerInfo.Ac_KillTypes[3] && CTMain.PlayerInfo.Ac_KillTypes[4] && CTMain.PlayerInfo.Ac_KillTypes[5])
                {
                    CTMain.PlayerInfo.SpecialUnlocked[13] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[7], 665);
                }
            }

            // Check If Federal Corpses
            if (!CTMain.PlayerInfo.SpecialUnlocked[14])
            {
                // Three tiers test the same stored kill total at 100, 250 and 500; a total that
                // passes 500 unlocks all three in one pass.
                if (CTMain.PlayerInfo.Ac_TotalKills >= 100)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[14] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[8], 1155);
                }
            }

            // Check If Cool And Casper's
            if (!CTMain.PlayerInfo.SpecialUnlocked[15])
            {
                if (CTMain.PlayerInfo.Ac_TotalKills >= 250)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[15] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[9], 1161);
                }
            }

            // Check If Autocide Bomber
            if (!CTMain.PlayerInfo.SpecialUnlocked[16])
            {
                if (CTMain.PlayerInfo.Ac_TotalKills >= 500)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[16] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[10], 666);
                }
            }

            // Check "Fighty Fighty Boss Pwns"
            if (!CTMain.PlayerInfo.SpecialUnlocked[17])
            {
                // Same test as the other named-level checks: exactly one saved and the elevator
                // departed.
                if (curLevel.Name == "Fighty Fighty Boss Pwns" && curLevel.Ruleset.Tracker_CrittersSaved == 1 && curLevel.Ruleset.Tracker_ElevatorDeparted)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[17] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[18], 1156);
                }
            }

            // Check "Hate Floats"
            if (!CTMain.PlayerInfo.SpecialUnlocked[18])
            {
                if (curLevel.Name == "Hate Floats" && curLevel.Ruleset.Tracker_CrittersSaved == 1 && curLevel.Ruleset.Tracker_ElevatorDeparted)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[18] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[19], 1157);
                }
            }

            // Check "Drill Crazy Drill"
            if (!CTMain.PlayerInfo.SpecialUnlocked[19])
            {
                if (curLevel.Name == "Drill Crazy Drill" && curLevel.Ruleset.Tracker_CrittersSaved == 1 && curLevel.Ruleset.Tracker_ElevatorDeparted)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[19] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[20], 1158);
                }
            }

            // Check "Hot Hot (Too Much) Heat"
            if (!CTMain.PlayerInfo.SpecialUnlocked[20])
            {
                if (curLevel.Name == "Hot Hot (Too Much) Heat" && curLevel.Ruleset.Tracker_CrittersSaved == 1 && curLevel.Ruleset.Tracker_ElevatorDeparted)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[20] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[21], 1159);
                }
            }

            // Check If 303 Masters
            if (!CTMain.PlayerInfo.SpecialUnlocked[21])
            {
                // Counts all 60 campaign entries; unlike the first-card check it uses >=, so a
                // stored best above the listed maximum still counts.
                Stage1PerfectCheck = 0;
                for (int i = 0; i < 60; i++)
                {
                    if (curLevel.Name != CTMainMenu.SPCampaignShadowList[i])
                    {
                        if (CTMain.PlayerBestResults[i] >= CTMain.PlayerBestPossible[i])
                            Stage1PerfectCheck++;
                    }
                    else if (curLevel.Ruleset.Tracker_ElevatorDeparted && curLevel.Ruleset.Tracker_CrittersSaved >= CTMain.PlayerBestPossible[i])
                        Stage1PerfectCheck++;
                }

                // Every one of the 60 entries must count.
                if (Stage1PerfectCheck >= 60)
                {
                    CTMain.PlayerInfo.SpecialUnlocked[21] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[22], 1160);
                }
            }

            // Check If Can't Touch Death
            if (!CTMain.PlayerInfo.SpecialUnlocked[22])
            {
                // Needs the everything-died message showing, more than one critter at level start,
                // a testTimer of at most one second, and a current level other than the one
                // excluded by name.
                if (CTIngame.msgEverythingDied.Visible && CTIngame.OriginalCritterCount > 1 && curLevel.testTimer <= 1f && CTIngame.LevelCurrent.Name != "Juggling")
                {
                    CTMain.PlayerInfo.SpecialUnlocked[22] = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.QueueAchievement(CTHUD.texAchievement[11], 667);
                }
            }

            // Check If Just In Time
            if (!CTMain.PlayerInfo.SpecialUnlocked[23])
            {
                if (curLevel.Name == "Hang Time")
                {
                    // Any critter whose bounds fall fully outside SCREENAREA sets testVar to 1,
                    // and nothing here sets it back to 0.
                    foreach (LevelObject obj in curLevel.ListAllObjects)
                        if (obj.Type == typeof(Critter) && !CTMain.SCREENAREA.Intersects(obj.BoundingRectangle))
                            curLevel.testVar = 1;

                    // Unlocks only if testVar is still 0 when one critter has been saved and the
                    // elevator has left.
                    if (curLevel.Ruleset.Tracker_CrittersSaved == 1 && curLevel.Ruleset.Tracker_ElevatorDeparted && curLevel.testVar == 0)
                    {
                        CTMain.PlayerInfo.SpecialUnlocked[23] = true;
                        StorageHandler.ScheduleSavePlayerProgress();
                        CTHUD.QueueAchievement(CTHUD.texAchievement[23], 1162);
                    }
                }
            }
        }

        /// <summary>
        /// Markers already at 2 are kept; only markers at 1 are cleared.
        /// </summary>
        public static void CheckResetAchievements()
        {
            // Reset any countdowns
            if (CTMain.PlayerInfo.Ac_Despair01 == 1)
                CTMain.PlayerInfo.Ac_Despair01 = 0;
            if (CTMain.PlayerInfo.Ac_Despair02 == 1)
                CTMain.PlayerInfo.Ac_Despair02 = 0;
        }
    }
}
