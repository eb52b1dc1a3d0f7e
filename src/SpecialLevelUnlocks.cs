/*
 * Checks six special unlocks during single-player campaign play, about once per second of game
 * time. Each unlock is guarded by a PlayerInfo.SpecialUnlocked flag, so once set it is never
 * checked again. When a condition holds, the flag is set, a progress save is scheduled and the
 * matching HUD achievement is queued. The checks read the level's name, ruleset trackers, timer,
 * fires and blood decals, so the level passed in needs a non-null Ruleset whenever a check reaches
 * it.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace CuteThingsDyingViolently
{
    public static class SpecialLevelUnlocks
    {
        /// <summary>
        /// Game time in seconds accumulated since the last check.
        /// </summary>
        public static float CheckTime = 0f;
        /// <summary>
        /// Public scratch counters, reset at the start of the checks that use them.
        /// </summary>
        public static int Stage1PerfectCheck = 0;
        public static int BloodCheckSolid = 0;
        public static int BloodCheckBlood = 0;

        /// <summary>
        /// Returns at once in Preview, and in Ingame unless the last active menu was the
        /// single-player campaign; all other game states go on to the checks.
        /// </summary>
        public static void Update(GameTime gameTime, Level curLevel)
        {
            // SINGLE PLAYER
            if (CTMain.GameState == GameState.Preview ||
               (CTMain.GameState == GameState.Ingame &&
               CTMainMenu.menuLastActive != (int)MenuState.MenuSPCampaign))
                    return;

            // Adds only the Milliseconds component (0 to 999) of each frame, for example 0.016 for
            // a 16 ms frame. The timer then resets to zero rather than subtracting, so an
            // overshoot such as 1.010 loses its extra 0.010.
            CheckTime += (float)gameTime.ElapsedGameTime.Milliseconds * 0.001f;
            if (CheckTime >= 1.0f)
            {
                CheckTime = 0f;

                // Unlock Flay's Screen info achievement
                if (!CTMain.PlayerInfo.SpecialUnlocked[0])
                {
                    // The full game checks campaign levels 0 to 9. For the level being played,
                    // live trackers replace the stored best, so the unlock can fire mid-level once
                    // the elevator has left with the best possible critter count. Example: nine
                    // stored perfect results plus a perfect current run reach 10.
                    if (!Guide.IsTrialMode)
                    {
                        Stage1PerfectCheck = 0;

                        for (int i = 0; i < 10; i++)
                        {
                            if (curLevel.Name != CTMainMenu.SPCampaignShadowList[i])
                            {
                                if (CTMain.PlayerBestResults[i] == CTMain.PlayerBestPossible[i])
                                    Stage1PerfectCheck++;
                            }
                            else
                            {
                                if (curLevel.Ruleset.Tracker_ElevatorDeparted &&
                                        curLevel.Ruleset.Tracker_CrittersSaved == CTMain.PlayerBestPossible[i])
                                    Stage1PerfectCheck++;
                            }
                        }
                    }
                    else
                    {
                        // The trial checks nine levels, mapped to campaign indices through
                        // SPTrialFetchList.
                        Stage1PerfectCheck = 0;

                        for (int i = 0; i < 9; i++)
                        {
                            if (curLevel.Name != CTMainMenu.SPCampaignShadowList[CTMainMenu.SPTrialFetchList[i]])
                            {
                                if (CTMain.PlayerBestResults[CTMainMenu.SPTrialFetchList[i]] == CTMain.PlayerBestPossible[CTMainMenu.SPTrialFetchList[i]])
                                    Stage1PerfectCheck++;
                            }
                            else
                            {
                                if (curLevel.Ruleset.Tracker_ElevatorDeparted &&
                                        curLevel.Ruleset.Tracker_CrittersSaved == CTMain.PlayerBestPossible[CTMainMenu.SPTrialFetchList[i]])
                                    Stage1PerfectCheck++;
                            }
                        }
                    }

                    if (Stage1PerfectCheck >= ((!Guide.IsTrialMode) ? 10 : 9))
                    {
                        CTMain.PlayerInfo.SpecialUnlocked[0] = true;
                        StorageHandler.ScheduleSavePlayerProgress();
                        CTHUD.QueueAchievement(CTHUD.texAchieve_Flay);
                    }
                }



                // Unlock Bloody Messes achievement
                if (!CTMain.PlayerInfo.SpecialUnlocked[1])
                {
                    // Needed for initial solid object count
                    BloodCheckSolid = 0;
                    BloodCheckBlood = 0;

                    // Counts walls of exact type LevelSolidObject whose rules are not Prison;
                    // breakable walls and subclasses do not count.
                    foreach (LevelObject liji in curLevel.ListAllObjects)
                    {
                        if (liji.Type == typeof(LevelSolidObject) &&
                                liji.CollisionRules != CollisionRules.Prison)
                        {
                            BloodCheckSolid++;

                            // The break counts each wall at most once, however many blood decals
                            // overlap it.
                            foreach (Decal decji in DecalManager.Decals)
                            {
                                if (decji.DecalType == DecalType.Blood &&
                                        decji.BoundingRectangle.Intersects(liji.BoundingRectangle))
                                {
                                    BloodCheckBlood++;
                                    break;
                                }
                            }
                        }
                    }

                    // Unlocks when every counted wall touches blood; a level with no counted walls
                    // gives 0 == 0 and also passes.
                    if (BloodCheckBlood == BloodCheckSolid)
                    {
                        CTMain.PlayerInfo.SpecialUnlocked[1] = true;
                        StorageHandler.ScheduleSavePlayerProgress();
                        CTHUD.QueueAchievement(CTHUD.texAchieve_Paint);
                    }                     
                }

                // The remaining four unlocks apply only outside trial mode, each tied to one level
                // name.
                if (!Guide.IsTrialMode)
                {
                    // Unlock Why Did This Have To Happen achievement
                    if (!CTMain.PlayerInfo.SpecialUnlocked[2])
                    {
                        // Requires exactly 4 critters saved while InternalTimer is at most 30.
                        if (curLevel.Name == "Gone With The Wind" && curLevel.Ruleset.Tracker_CrittersSaved == 4 && curLevel.InternalTimer <= 30f)
                        {
                            CTMain.PlayerInfo.SpecialUnlocked[2] = true;
                            StorageHandler.ScheduleSavePlayerProgress();
                            CTHUD.QueueAchievement(CTHUD.texAchieve_Youth);
                        }
                    }

                    // Unlock Dark Flay achievement
                    if (!CTMain.PlayerInfo.SpecialUnlocked[3])
                    {
                        // Requires exactly 5 critters saved and the elevator already departed.
                        if (curLevel.Name == "Split Second" && curLevel.Ruleset.Tracker_CrittersSaved == 5 && curLevel.Ruleset.Tracker_ElevatorDeparted)
                        {
                            CTMain.PlayerInfo.SpecialUnlocked[3] = true;
                            StorageHandler.ScheduleSavePlayerProgress();
                            CTHUD.QueueAchievement(CTHUD.texAchieve_Mirror);
                        }
                    }

                    // Unlock Limited To Rain Test achievement
                    if (!CTMain.PlayerInfo.SpecialUnlocked[4])
                    {
                        // Passes when at least 40 fires are active at the moment of a check.
                        if (curLevel.Name == "Oil Drumbeat" && FireManager.Fires.Count >= 40)
                        {
                            CTMain.PlayerInfo.SpecialUnlocked[4] = true;
                            StorageHandler.ScheduleSavePlayerProgress();
                            CTHUD.QueueAchievement(CTHUD.texAchieve_Rain);
                        }
                    }

                    // Unlock Bosses Can SUCK achievement
                    if (!CTMain.PlayerInfo.SpecialUnlocked[5])
                    {
                        // Requires exactly one critter saved and the elevator already departed.
                        if(curLevel.Name == "Boss Pun-ishment V" && curLevel.Ruleset.Tracker_CrittersSaved == 1 && curLevel.Ruleset.Tracker_ElevatorDeparted)
                        {
                            CTMain.PlayerInfo.SpecialUnlocked[5] = true;
                            StorageHandler.ScheduleSavePlayerProgress();
                            CTHUD.QueueAchievement(CTHUD.texAchieve_Boss);
                        }
                    }
                }
            }
        }
    }
}
