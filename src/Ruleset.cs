/*
 * Holds the rules and per-level state for three modes and advances them each frame: a
 * single-player level that ends when the elevator departs, a two-player match won by a score goal
 * or a countdown, and six special levels chosen by name, each with its own hazards, clock and
 * score. The constructor sets up by RulesetType. Update routes each frame to UpdateSP,
 * UpdateSpecial or UpdateMP. Special levels hook critter-death and button events on their first
 * frame, and Unsubscribe removes those stored delegates by level name. The icon colours, fade
 * values and powerup table are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CuteThingsDyingViolently
{
    public class Ruleset
    {
        /// <summary>
        /// Kept between 1 and 2 by the NumPlayers setter. The constructor writes this field
        /// directly, and Update uses the count to choose which per-mode update runs.
        /// </summary>
        private int numPlayers;
        /// <summary>
        /// Backing store for Tracker_CrittersSaved. Write it through the property so the sound, the
        /// cached string and the measured width stay in step.
        /// </summary>
        private int crittersSaved;
        /// <summary>
        /// Set by UpdateSP on the first frame the saved count is above zero. Nothing in this class
        /// clears it again.
        /// </summary>
        public bool Tracker_FirstCritterSaved;
        /// <summary>
        /// One-shot guard in sp_ElevatorDone, so the end-of-level chime and message fire only on
        /// the first elevator event for this ruleset.
        /// </summary>
        public bool Tracker_ElevatorDeparted;
        /// <summary>
        /// Scratch reference reused by the mp_ElevatorUpdate loop to point at Elevator1, then
        /// Elevator2.
        /// </summary>
        private Elevator elevator;
        /// <summary>
        /// Adds up milliseconds scaled by CTMain.GT while Elevator1 sits enabled at its default
        /// height. Once it passes 4, both elevators are disabled so their doors close and they lift
        /// off together.
        /// </summary>
        private float mp_doorTimer;
        private int p1saves;
        private int p2saves;

        /// <summary>
        /// Cached text of the saved count, rebuilt only when the count changes. Its starting value
        /// "0" matches the width the constructor measures.
        /// </summary>
        private string strCrittersSaved = "0";

        /// <summary>
        /// Clamps on assignment. For example, 3 is stored as 2 and 0 is stored as 1, so Update's
        /// branches for one and two players cover every value.
        /// </summary>
        public int NumPlayers
        {
            get { return numPlayers; }
            set
            {
                numPlayers = value;
                if (numPlayers > 2)
                    numPlayers = 2;
                if (numPlayers < 1)
                    numPlayers = 1;
            }
        }

        /// <summary>
        /// Setting a higher value than the current one plays the success beep. Setting it lower or
        /// to the same value stays silent. Either way the string and its pixel width are refreshed.
        /// </summary>
        public int Tracker_CrittersSaved
        {
            get { return crittersSaved; }
            set
            {
                if (value > crittersSaved)
                    CTMain.Audio.PlaySound(AudioManager.sndBeepGreat);
                crittersSaved = value;
                strCrittersSaved = crittersSaved.ToString();
                // Stores the Font36 width of the new count. Going from 9 to 10 saves changes the
                // measured text from "9" to "10", so X grows by one digit's width.
                vecToolUsePenalty.X = CTMain.Font36.MeasureString(strCrittersSaved).X;
            }
        }
        public string Tracker_strCrittersSaved { get { return strCrittersSaved; } }

        /// <summary>
        /// Each write also regenerates Tracker_strP1Saves, so the drawn score never lags behind the
        /// number that mp_DetermineVictory compares.
        /// </summary>
        public int Tracker_P1Saves
        {
            get { return p1saves; }
            set
            {
                p1saves = value;
                Tracker_strP1Saves = p1saves.ToString();
            }
        }

        /// <summary>
        /// Mirrors Tracker_P1Saves for player two, keeping Tracker_strP2Saves in sync with every
        /// assignment.
        /// </summary>
        public int Tracker_P2Saves
        {
            get { return p2saves; }
            set
            {
                p2saves = value;
                Tracker_strP2Saves = p2saves.ToString();
            }
        }
        
        /// <summary>
        /// Only X is written here: it holds the Font36 width of the current saved-count string. The
        /// constructor seeds it with the width of "0".
        /// </summary>
        public Vector2 vecToolUsePenalty = new Vector2(0f, 0f);
        public string Tracker_strToolUsePenalty = "";
        
        /// <summary>
        /// While this is positive, UpdateSP pins sp_IconFade at full opacity and counts it down.
        /// The icons start fading only after it runs out.
        /// </summary>
        public float sp_IconFadeTimer = 1f;
        
        /// <summary>
        /// Shown by sp_ElevatorDone with either the normal or the perfect-run text. Once its timer
        /// is active and it has hidden itself, UpdateSP sets CTIngame.EndLevelCheck.
        /// </summary>
        public Message spEndMessage = new Message("Yay! You beat the level!", CTMain.Font48,
            CTHUD.cWhite, 1.75f, HorizontalPosition.Center, VerticalPosition.Center);
        /// <summary>
        /// Used in place of spEndMessage when the level with the final name ends. It ends the level
        /// through the same timer-then-hidden check in UpdateSP.
        /// </summary>
        public Message spEndGame = new Message("Huzzah! You beat the game!", CTMain.Font48,
            CTHUD.cWhite, 3f, HorizontalPosition.Center, VerticalPosition.Center);
        
        public string Tracker_strP1Saves = "";
        public string Tracker_strP2Saves = "";

        /// <summary>
        /// Cleared when the countdown reaches 0:00. This stops further ticking and prevents
        /// repeated calls to mp_DetermineVictory from the timer path.
        /// </summary>
        private bool mp_TimerEnabled = true;
        
        /// <summary>
        /// Separator for the match clock. The Case of the Jitters display also borrows it when
        /// measuring its seconds-and-tenths text.
        /// </summary>
        public string mp_strColon = ":";
        /// <summary>
        /// Set to "0" when fewer than ten seconds remain, so five seconds left reads "2:05" instead
        /// of "2:5".
        /// </summary>
        public string mp_strExtraZero = "";
        /// <summary>
        /// An empty value forces UpdateMP to build the clock text on its first timed frame, before
        /// a full second has passed.
        /// </summary>
        public string mp_strTotalTime = "";

        /// <summary>
        /// (0,0) means "not yet placed". UpdateMP centres the clock once, using the width of the
        /// first string it builds.
        /// </summary>
        public Vector2 mp_TimerPosition = Vector2.Zero;

        /// <summary>
        /// Built in the constructor for score matches. With a goal of 50 it reads "Goal: 50 Saves".
        /// </summary>
        public string mp_strScoreGoal = "";

        public Vector2 mp_ScorePosition = Vector2.Zero;

        /// <summary>
        /// Every Powerup object present in the level when the constructor ran. UpdateMP triggers a
        /// randomly chosen one each respawn period.
        /// </summary>
        private List<Powerup> mpPowerupList = new List<Powerup>();

        /// <summary>
        /// Respawn period for each of the four menu settings, indexed by MP_Powerups[0]. Setting 0
        /// gives 3 and setting 3 gives 15, in the same units UpdateMP uses with CTMain.GT.
        /// </summary>
        public int[] PowerupOdds_MPMenuFrequency = new int[4];
        /// <summary>
        /// Weight for each of the four rarity settings. A weight is the number of copies of that
        /// powerup type placed in PowerupOdds_AvailableTypes, so setting 0 removes the type
        /// entirely.
        /// </summary>
        public int[] PowerupOdds_MPMenuRarity = new int[4];

        /// <summary>
        /// These defaults of 6 apply only in Preview mode. Otherwise the constructor replaces each
        /// one with a rarity-table value from the player's menu choices.
        /// </summary>
        public int PowerupOdds_Fireball = 6;
        public int PowerupOdds_Shockwave = 6;
        public int PowerupOdds_Laser = 6;
        public int PowerupOdds_Gravity = 6;
        public int PowerupOdds_Bomb = 6;
        public int PowerupOdds_Oil = 6;
        public int PowerupOdds_Water = 6;
        public static int PowerupOdds_Types = 8;

        /// <summary>
        /// Its text is replaced with the winner's name by mp_DetermineVictory. The constructor
        /// outlines it and registers it with CTHUD, along with the other three result messages.
        /// </summary>
        public Message mp_msgVictory = new Message("win!", CTMain.Font48,
            CTHUD.cWhite, 0f, HorizontalPosition.Center, VerticalPosition.Center);
        public Message mp_msgDefeat = new Message("lose!", CTMain.Font36,
            CTHUD.cWhite, 0f, HorizontalPosition.Center, VerticalPosition.Center);
        /// <summary>
        /// Shown with mp_msgTie2 when both players finish with equal saves. mp_DetermineVictory
        /// only changes the second line's text.
        /// </summary>
        public Message mp_msgTie1 = new Message("It's a Tie!", CTMain.Font48,
            CTHUD.cWhite, 0f, HorizontalPosition.Center, VerticalPosition.Center);
        public Message mp_msgTie2 = new Message("Tie", CTMain.Font36,
            CTHUD.cWhite, 0f, HorizontalPosition.Center, VerticalPosition.Center);

        /// <summary>
        /// Each player's targets are split into an active list and a reserve container. When a
        /// player's active list empties, mp_FillContainers moves the whole container into it in
        /// random order.
        /// </summary>
        public List<Bullseye> P1TargetsActive = new List<Bullseye>();
        public List<Bullseye> P2TargetsActive = new List<Bullseye>();
        public List<Bullseye> P1TargetsContainer = new List<Bullseye>();
        public List<Bullseye> P2TargetsContainer = new List<Bullseye>();

        /// <summary>
        /// Static colours whose alpha UpdateMP sets from the fade values below each frame. Drawing
        /// code can use them directly without holding a Ruleset.
        /// </summary>
        public static Color mp_P1IconWhite = Color.White;
        public static Color mp_P2IconWhite = Color.White;
        public static Color mp_P1IconBlack = Color.Black;
        public static Color mp_P2IconBlack = Color.Black;
        public static float mp_P1IconFade = 255;
        public static float mp_P2IconFade = 255;
        /// <summary>
        /// While positive, the matching fade value is held at 255. mp_DetermineVictory raises both
        /// timers to 12 when a match ends.
        /// </summary>
        public float mp_P1IconFadeTimer = 1f;
        public float mp_P2IconFadeTimer = 1f;

        /// <summary>
        /// One flag per elevator. True while the elevator may rise after its doors close. It
        /// becomes false once the elevator is above the screen, which sends it back down, and is
        /// set true again on landing.
        /// </summary>
        private bool[] mp_liftOff = new bool[2];
        
        public PowerupType[] PlayerPowerupL = new PowerupType[2];
        public PowerupType[] PlayerPowerupR = new PowerupType[2];
        
        /// <summary>
        /// Selects the match's win condition: true means the player ahead when the countdown ends
        /// wins, false means the first to reach mp_ScoreToGet saves ends the match.
        /// </summary>
        public bool mp_TimerNotScore;
        /// <summary>
        /// Adds up real seconds (milliseconds × 0.001) between ticks of the match clock. It is
        /// reset only on the frame the clock text is rebuilt.
        /// </summary>
        public float mp_SecondTimer;
        public int mp_RemainingMinutes;
        public int mp_RemainingSeconds;
        public int mp_ScoreToGet;
        /// <summary>
        /// Adds up milliseconds scaled by CTMain.GT, which is the same scale that mp_PowerupRespawn
        /// is compared against.
        /// </summary>
        private float mpPowerupTimer;
        public float mp_PowerupRespawn;
        
        /// <summary>
        /// Weighted list of powerup types built by the constructor; each type appears as many times
        /// as its weight. A single None entry means every weight was zero, and UpdateMP then skips
        /// spawning.
        /// </summary>
        public static PowerupType[] PowerupOdds_AvailableTypes;
        
        /// <summary>
        /// Seconds the victory or tie message has been on screen. At 4.5, UpdateMP hides all four
        /// result messages and ends the level.
        /// </summary>
        private float mp_EndLevelDisplay;
        
        /// <summary>
        /// Display strings for the special-level clock and score. They are rebuilt from the integer
        /// fields whenever those change, not every frame.
        /// </summary>
        public string Special_strMinutes = "0";
        public string Special_strSeconds = "0";
        public string Special_strTenths = "0";
        public string Special_strHundreds = "0";
        public string Special_strScore = "0";

        /// <summary>
        /// Chooses which clock the end of UpdateSpecial advances. If both are set, only the short
        /// clock runs, because it is tested first.
        /// </summary>
        public bool Special_TimerShortEnabled;
        public bool Special_TimerLongEnabled;
        public bool Special_ScoreEnable;
        
        /// <summary>
        /// Stops whichever special clock is running. Level-end checks and
        /// CountDeathsSaw/CountDeaths set or clear it.
        /// </summary>
        public bool Special_TimerPaused;
        
        public int Special_TimerMinutes;
        public int Special_TimerSeconds;
        public int Special_TimerTenths;
        public int Special_TimerHundreds;
        /// <summary>
        /// Fraction of the current second. It counts up for the short and long clocks, but counts
        /// down from 1 in Case of the Jitters.
        /// </summary>
        public float Special_Timer;
        private int special_score;
        
        /// <summary>
        /// Assigning it also rebuilds Special_strScore. Increments from death handlers and NextBoss
        /// therefore show up straight away.
        /// </summary>
        public int Special_Score
        {
            get { return special_score; }
            set
            {
                special_score = value;
                Special_strScore = special_score.ToString();
            }
        }

        public Vector2 Special_vecScore;
        public Vector2 Special_vecTimer;

        /// <summary>
        /// Kept so that Unsubscribe can remove the exact delegate instance that was added to
        /// Elevator.ElevatorHandler.
        /// </summary>
        private ElevatorEventHandler eRulesetElevator;

        /// <summary>
        /// The laser-beam object for Trial by Fire. It is searched for only while null, and the
        /// level ends once it is gone or scheduled for removal.
        /// </summary>
        private LevelObject testObj;

        private string str00 = "00";
        private string strEmpty = "";
        /// <summary>
        /// One-time setup gate shared by all special-level branches. Each level name matches only
        /// one branch, so each level's setup runs once per Ruleset.
        /// </summary>
        private bool bFirstRun;
        /// <summary>
        /// Loop index reused by the backward scan over Tracker_ListofSaws.
        /// </summary>
        private int test;

        /// <summary>
        /// Level names that UpdateSpecial, CountDeaths and Unsubscribe compare against to choose a
        /// level's rules. The result block in UpdateSpecial repeats the same names as literals, so
        /// a rename must change both.
        /// </summary>
        private string strNamePigeons = "specialPigeons";
        private string strNameSaws = "specialSaws";
        private string strNameMass = "specialMassacre";
        private string strNameLaser = "specialLaser";
        private string strNameBoss = "specialBoss";
        private string strNameArena = "specialArena";
        
        /// <summary>
        /// Index of the next boss type, cycling 0 to 4. Tracker_BossRound counts completed cycles.
        /// </summary>
        private int Tracker_BossNumber;
        private int Tracker_BossRound;

        /// <summary>
        /// Seconds since a button dropped a bomb on the boss level. At 1, the cooldown ends and
        /// CreateBomb accepts presses again.
        /// </summary>
        private float Tracker_BombReset;
        /// <summary>
        /// Saws still to be finished on the saws level. Entries are removed as each saw's TextureID
        /// changes to 44, and the level is complete when the list is empty.
        /// </summary>
        private List<LevelObject> Tracker_ListofSaws;

        /// <summary>
        /// Vertical offsets from TargetPlayer[0]'s Y used when NextBoss spawns each boss. Screen Y
        /// grows downward, so these negative values place bosses above the player. Drill and Zapper
        /// share one offset.
        /// </summary>
        public static float BossHeightBomb = -448f;
        public static float BossHeightSaw = -96f;
        public static float BossHeightFlame = -160f;
        public static float BossHeightDrillZap = -384f;

        /// <summary>
        /// True from a bomb drop until Tracker_BombReset reaches 1. It rate-limits CreateBomb to
        /// one bomb per second.
        /// </summary>
        private bool bBombCalled;

        /// <summary>
        /// Unit direction for the arena saw's fall, straight down the screen.
        /// </summary>
        private Vector2 arenaVecSaw = new Vector2(0f, 1f);
        /// <summary>
        /// Fall speed in pixels per second. It grows by 16 on each pass, so the third drop moves at
        /// 288.
        /// </summary>
        private float arenaSawSpeed = 256f;
        private LevelObject arenaCrit;
        private LevelObject arenaSaw;
        /// <summary>
        /// Two warning lights for each colour index, stored as [0,1] for colour 1, [2,3] for colour
        /// 3, [4,5] for colour 4 and [6,7] for colour 5. The zap countdown turns them on in that
        /// pairing.
        /// </summary>
        private LevelObject[] arenaLight = new LevelObject[8];
        /// <summary>
        /// Seconds before the arena saw starts moving. It stops counting once it passes 5.
        /// </summary>
        private float arenaTimerSaw;
        private float arenaTimerFire;
        private float arenaTimerBomb;
        private float arenaTimerZap;
        /// <summary>
        /// Seconds between fireballs. The gap shrinks by 10% after each drop: 30, then 27, then
        /// 24.3.
        /// </summary>
        private float arenaTimerFireThreshold = 30f;
        private float arenaTimerBombThreshold = 40f;
        /// <summary>
        /// Seconds between zaps. It is rerolled to 20, 33 or 42 after each zap, and the warning
        /// lights count down to it.
        /// </summary>
        private float arenaTimerZapThreshold = 20f;
        /// <summary>
        /// How long the zapper stays on, in seconds, before all lights and the zapper switch off.
        /// </summary>
        private float arenaTimerZapLength = 0.5f;
        private LevelObject arenaZapper;

        /// <summary>
        /// Three lights that spiral in on flayTarget from 1024 pixels away. They explode the target
        /// when they meet.
        /// </summary>
        private LevelObject[] flayLights = new LevelObject[3];
        private float flayTimer;
        /// <summary>
        /// Wait before each converging sweep. It starts at 3 and later rounds shorten it.
        /// </summary>
        private float flayTimerPause = 3f;
        /// <summary>
        /// Duration of one sweep. Over this time a light's scale grows from 0 to 1 and its radius
        /// shrinks from 1024 to 0.
        /// </summary>
        private float flayTimerLength = 5f;
        private float flayAngle;
        private Vector2 flayVector = Vector2.Zero;
        private Vector2 flayTarget = Vector2.Zero;
        /// <summary>
        /// Angular spacing of the three lights: 0°, 120° and 240° around the target.
        /// </summary>
        private float[] flayOffset = new float[3];
        private bool flayPaused = true;
        /// <summary>
        /// Starts at 1 and grows by one per explosion. The sweeps stop when it reaches 11, after
        /// ten explosions.
        /// </summary>
        private int flayCounter = 1;
        /// <summary>
        /// Box spanned by the two Powerup markers. Each new target point is drawn uniformly inside
        /// it.
        /// </summary>
        private Rectangle flayRect;
        /// <summary>
        /// Seconds since the tenth explosion. After half a second the completion messages appear.
        /// </summary>
        private float flayEndTimer;

        /// <summary>
        /// Stored handlers so that Unsubscribe can remove the same delegate instances it added.
        /// </summary>
        private Critter.DeathEventHandler eSawDeath;
        private Critter.DeathEventHandler eLaserDeath;
        private Critter.DeathEventHandler eBossDeath;
        private ButtonEventHandler eBossButton;

        public Ruleset(RulesetType type)
        {
            // Matches the initial "0" in strCrittersSaved, so the measured width is right before
            // any critter is saved.
            vecToolUsePenalty.X = CTMain.Font36.MeasureString("0").X;

            // All four match-result messages are outlined and registered with the HUD in every
            // mode. They stay hidden until mp_DetermineVictory makes them visible.
            mp_msgDefeat.AddOutline(1, CTHUD.cBlack);
            mp_msgVictory.AddOutline(2, CTHUD.cBlack);
            mp_msgTie1.AddOutline(2, CTHUD.cBlack);
            mp_msgTie2.AddOutline(1, CTHUD.cBlack);
            
            CTHUD.AddMessage(mp_msgVictory);
            CTHUD.AddMessage(mp_msgDefeat);
            CTHUD.AddMessage(mp_msgTie1);
            CTHUD.AddMessage(mp_msgTie2);
            
            // Lookup tables that turn menu setting indices 0 to 3 into a respawn period and a
            // weight for each type.
            PowerupOdds_MPMenuFrequency[0] = 3;
            PowerupOdds_MPMenuFrequency[1] = 6;
            PowerupOdds_MPMenuFrequency[2] = 10;
            PowerupOdds_MPMenuFrequency[3] = 15;
            PowerupOdds_MPMenuRarity[0] = 0;
            PowerupOdds_MPMenuRarity[1] = 2;
            PowerupOdds_MPMenuRarity[2] = 4;
            PowerupOdds_MPMenuRarity[3] = 6;
            
            if (type == RulesetType.Singleplayer)
            {
                numPlayers = 1;
                // Stores the delegate before subscribing, so that Unsubscribe can later remove
                // this same instance.
                eRulesetElevator = new ElevatorEventHandler(sp_ElevatorDone);
                Elevator.ElevatorHandler += eRulesetElevator;
            }
            if (type == RulesetType.Multiplayer)
            {
                numPlayers = 2;
                // Both elevators start out allowed to lift off after their doors close.
                mp_liftOff[0] = mp_liftOff[1] = true;
                mpPowerupList.Clear();
                // Only objects whose Type is exactly Powerup are collected. Re-running this
                // replaces the list, because it is cleared first.
                foreach (LevelObject obj in CTIngame.LevelCurrent.ListAllObjects)
                {
                    if (obj.Type == typeof(Powerup))
                        mpPowerupList.Add((Powerup)obj);
                }
                // Both players start the match with empty powerup slots.
                CTIngame.PowerupSlot1[0] = CTIngame.PowerupSlot1[1] = PowerupType.None;
                CTIngame.PowerupSlot2[0] = CTIngame.PowerupSlot2[1] = PowerupType.None;
                
                // Preview mode ignores the menu and uses a fixed 2:00 countdown, a respawn period
                // of 6 and the default weight of 6 for each type, which gives a 42-entry table.
                if (CTMain.GameState == GameState.Preview)
                {
                    mp_TimerNotScore = true;
                    mp_RemainingMinutes = 2;
                    mp_RemainingSeconds = 0;
                    mp_PowerupRespawn = 6f;
                }

                else
                {
                    // MP_Powerups[0] selects the frequency. Entries 1 to 7 select each type's
                    // rarity in the order Fireball, Laser, Gravity, Bomb, Oil, Shockwave, Water,
                    // which differs from the order used to fill the table.
                    mp_PowerupRespawn = PowerupOdds_MPMenuFrequency[CTMain.PlayerInfo.MP_Powerups[0]];
                    
                    PowerupOdds_Fireball = PowerupOdds_MPMenuRarity[CTMain.PlayerInfo.MP_Powerups[1]];
                    PowerupOdds_Laser = PowerupOdds_MPMenuRarity[CTMain.PlayerInfo.MP_Powerups[2]];
                    PowerupOdds_Gravity = PowerupOdds_MPMenuRarity[CTMain.PlayerInfo.MP_Powerups[3]];
                    PowerupOdds_Bomb = PowerupOdds_MPMenuRarity[CTMain.PlayerInfo.MP_Powerups[4]];
                    PowerupOdds_Oil = PowerupOdds_MPMenuRarity[CTMain.PlayerInfo.MP_Powerups[5]];
                    PowerupOdds_Shockwave = PowerupOdds_MPMenuRarity[CTMain.PlayerInfo.MP_Powerups[6]];
                    PowerupOdds_Water = PowerupOdds_MPMenuRarity[CTMain.PlayerInfo.MP_Powerups[7]];

                    if (CTMultiplayerMenu.bTimerNotScore)
                    {
                        mp_TimerNotScore = true;
                        
                        // Selections 0, 1 and 2 give 2, 4 and 6 minutes. Seconds start at 0, so
                        // the first tick shows one minute less with 59 seconds.
                        if (CTMultiplayerMenu.TimerSelection == 0)
                        {
                            mp_RemainingMinutes = 2;
                            mp_RemainingSeconds = 0;
                        }
                        else if (CTMultiplayerMenu.TimerSelection == 1)
                        {
                            mp_RemainingMinutes = 4;
                            mp_RemainingSeconds = 0;
                        }
                        else if (CTMultiplayerMenu.TimerSelection == 2)
                        {
                            mp_RemainingMinutes = 6;
                            mp_RemainingSeconds = 0;
                        }
                    }
                    else
                    {
                        mp_TimerNotScore = false;
                        // Each step of the score selection adds 25 to the goal: 0 gives 25, 1
                        // gives 50, 2 gives 75.
                        mp_ScoreToGet = 25 + (25 * CTMultiplayerMenu.ScoreSelection);
                        mp_strScoreGoal = "Goal: " + mp_ScoreToGet.ToString() + " Saves";
                        mp_ScorePosition.Y = CTMain.TITLESAFEAREA.Y + 32;
                        // Centres the goal text horizontally in the title-safe area, 32 pixels
                        // below its top edge.
                        mp_ScorePosition.X = CTMain.TITLESAFEAREA.Center.X - CTMain.Font48.MeasureString(mp_strScoreGoal).X / 2f;
                    }
                    // Speed selection s gives (1 + 0.25·s) × 0.001. For example, s = 2 stores
                    // 0.0015.
                    CTMain.gtCustom = (1f + (0.25f * CTMultiplayerMenu.SpeedSelection));
                    CTMain.gtCustom *= 0.001f;
                }
                
                // The table length is the sum of the seven weights. With Bomb 6 and the others 2
                // it holds 18 entries, so a uniformly chosen index yields Bomb with probability
                // 6/18.
                if (PowerupOdds_Bomb + PowerupOdds_Fireball + PowerupOdds_Gravity + PowerupOdds_Laser +
                    PowerupOdds_Shockwave + PowerupOdds_Oil  + PowerupOdds_Water > 0)
                    PowerupOdds_AvailableTypes = new PowerupType[PowerupOdds_Bomb + PowerupOdds_Fireball +
                        PowerupOdds_Gravity + PowerupOdds_Laser + PowerupOdds_Shockwave + PowerupOdds_Oil +
                        PowerupOdds_Water];
                else
                {
                    // When every weight is zero, the table holds only None. UpdateMP reads None at
                    // index 0 as powerup spawning turned off.
                    PowerupOdds_AvailableTypes = new PowerupType[1];
                    PowerupOdds_AvailableTypes[0] = PowerupType.None;
                }
                // Write position in the table. Each loop below appends a contiguous block for one
                // type, filling from index 0, so index 0 is None only when every weight is zero.
                int tracker = 0;
                
                for (int i = 0; i < PowerupOdds_Bomb; i++)
                {
                    PowerupOdds_AvailableTypes[tracker] = PowerupType.Bomb;
                    tracker++;
                }
                for (int i = 0; i < PowerupOdds_Fireball; i++)
                {
                    PowerupOdds_AvailableTypes[tracker] = PowerupType.Fireball;
                    tracker++;
                }
                for (int i = 0; i < PowerupOdds_Gravity; i++)
                {
                    PowerupOdds_AvailableTypes[tracker] = PowerupType.Gravity;
                    tracker++;
                }
                for (int i = 0; i < PowerupOdds_Laser; i++)
                {
                    PowerupOdds_AvailableTypes[tracker] = PowerupType.Laser;
                    tracker++;
                }
                for (int i = 0; i < PowerupOdds_Shockwave; i++)
                {
                    PowerupOdds_AvailableTypes[tracker] = PowerupType.Shockwave;
                    tracker++;
                }
                for (int i = 0; i < PowerupOdds_Oil; i++)
                {
                    PowerupOdds_AvailableTypes[tracker] = PowerupType.Oilspray;
                    tracker++;
                }
                for (int i = 0; i < PowerupOdds_Water; i++)
                {
                    PowerupOdds_AvailableTypes[tracker] = PowerupType.WaterBalloon;
                    tracker++;
                }
            }
        }

        /// <summary>
        /// Called once per frame. NumPlayers is clamped to 1 or 2, so one of the three branches
        /// handles every call.
        /// </summary>
        public void Update(Level level, GameTime gameTime)
        {
            #region Update Code
            if (NumPlayers == 1 && !level.SpecialLevel)
            {
                UpdateSP(level, gameTime);
                return;
            }
            else if (NumPlayers == 1 && level.SpecialLevel)
            {
                UpdateSpecial(level, gameTime);
                return;
            }
            else if (NumPlayers == 2)
            {
                UpdateMP(level, gameTime);
                return;
            }
            #endregion
        }

        #region Special Level updating
        /// <summary>
        /// Runs the rules of whichever special level is current, matched by name, then handles the
        /// shared work: choosing the end-of-level verdict and advancing the short or long clock.
        /// </summary>
        public void UpdateSpecial(Level level, GameTime gameTime)
        {
            #region Flay the Pigeons
            // Flay the Pigeons: ten rounds of three lights converging on a random point.
            // CountDeaths scores each critter that explodes.
            if (level.Name == strNamePigeons) 
            {
                // First-frame setup: hook CountDeaths, find the three lights by colour index, and
                // find the two Powerup markers on either side of the screen centre. Where several
                // qualify, the last one found wins.
                if (!bFirstRun)
                {
                    eLaserDeath = new Critter.DeathEventHandler(CountDeaths);
                    Critter.DeathHandler += eLaserDeath;
                    LevelObject start = null;
                    LevelObject end = null;
                    foreach (LevelObject obj in level.ListAllObjects)
                    {
                        if (obj.Type == typeof(ButtonLight) && obj.ColorIndex == 1)
                            flayLights[0] = obj;
                        else if (obj.Type == typeof(ButtonLight) && obj.ColorIndex == 3)
                            flayLights[1] = obj;
                        else if (obj.Type == typeof(ButtonLight) && obj.ColorIndex == 5)
                            flayLights[2] = obj;

                        if (obj.Type == typeof(Powerup) && obj.Position.X < CTMain.TITLESAFEAREA.Center.X)
                            start = obj;
                        else if (obj.Type == typeof(Powerup) && obj.Position.X > CTMain.TITLESAFEAREA.Center.X)
                            end = obj;
                    }
                    // Random.Next throws when its upper bound is below its lower bound. The end
                    // marker must therefore lie to the right of and below the start marker.
                    flayRect = new Rectangle((int)start.Position.X, (int)start.Position.Y,
                        (int)(end.Position.X - start.Position.X), (int)(end.Position.Y - start.Position.Y));
                    flayTarget.X = CTIngame.Random.Next(flayRect.X, flayRect.Right);
                    flayTarget.Y = CTIngame.Random.Next(flayRect.Y, flayRect.Bottom);
                    // Places each hidden light 1024 pixels from the target at its 120° offset,
                    // ready for the first sweep.
                    flayOffset[0] = 0f;
                    flayOffset[1] = MathHelper.ToRadians(120f);
                    flayOffset[2] = MathHelper.ToRadians(240f);
                    for (int i = 0; i < 3; i++)
                    {
                        flayLights[i].Scale = 0f;
                        flayLights[i].Visible = false;
                        flayVector.X = (float)Math.Cos(flayAngle + flayOffset[i]);
                        flayVector.Y = (float)Math.Sin(flayAngle + flayOffset[i]);
                        flayLights[i].Position = flayTarget + (flayVector * 1024f);
                    }
                    bFirstRun = true;
                }
                flayTimer += (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                // Pause phase: once the pause has run its length, sweeping starts and the timer
                // restarts from 0.
                if (flayPaused)
                {
                    if (flayTimer >= flayTimerPause)
                    {
                        flayPaused = false;
                        flayTimer = 0f;
                    }
                }
                else if (!flayPaused && flayCounter < 11)
                {
                    // The lights turn about the target at 180° per second while closing in.
                    flayAngle += MathHelper.ToRadians(180f) * gameTime.ElapsedGameTime.Milliseconds * 0.001f;
                    for (int i = 0; i < 3; i++)
                    {
                        // Scale and radius follow the same fraction t/length. With a length of 5
                        // at t = 2.5, scale is 0.5 and the radius is 512.
                        flayLights[i].Scale = (flayTimer / flayTimerLength);
                        flayVector.X = (float)Math.Cos(flayAngle + flayOffset[i]);
                        flayVector.Y = (float)Math.Sin(flayAngle + flayOffset[i]);
                        flayLights[i].Position = flayTarget + (flayVector * ((1f - (flayTimer / flayTimerLength)) * 1024f));
                    }

                    // Lights at radius r that are 120° apart are r·√3 apart. The 5-pixel test
                    // therefore fires once r is about 2.9 or less, just before the sweep would
                    // reach zero.
                    if (Vector2.Distance(flayLights[0].Position, flayLights[1].Position) <= 5)
                    {
                        CTMain.ParticleManager.CreateFX_Explosion(flayTarget);
                        flayTarget.X = CTIngame.Random.Next(flayRect.X, flayRect.Right);
                        flayTarget.Y = CTIngame.Random.Next(flayRect.Y, flayRect.Bottom);
                        for (int i = 0; i < 3; i++)
                        {
                            flayLights[i].Scale = 0f;
                            flayLights[i].Visible = false;
                            flayVector.X = (float)Math.Cos(flayAngle + flayOffset[i]);
                            flayVector.Y = (float)Math.Sin(flayAngle + flayOffset[i]);
                            flayLights[i].Position = flayTarget + (flayVector * 1024f);
                        }
                        flayPaused = true;
                        flayTimer = 0f;
                        // Harder rounds follow as the counter grows. Rounds after explosions 1 to
                        // 3 use a length of 5 and a pause of 1, after 4 to 6 they use 3.5 and 0.5,
                        // and from 7 onward 2 and 0.
                        if (flayCounter < 4)
                        {
                            flayTimerLength = 5f;
                            flayTimerPause = 1f;
                        }
                        else if (flayCounter >= 4 && flayCounter < 7)
                        {
                            flayTimerLength = 3.5f;
                            flayTimerPause = 0.5f;
                        }
                        else if (flayCounter >= 7)
                        {
                            flayTimerLength = 2f;
                            flayTimerPause = 0f;
                        }
                        flayCounter++;
                    }
                }
                if (flayCounter >= 11)
                    flayEndTimer += gameTime.ElapsedGameTime.Milliseconds * 0.001f;
                // The end messages are shown only while the level is not already ending. The empty
                // text of msgSpecialComplete triggers the verdict block below.
                if (flayEndTimer >= 0.5f && !CTIngame.EndLevelCheck)
                {
                    CTIngame.msgSpecialComplete.Visible = true;
                    CTIngame.msgSpecialRetry.Visible = true;
                    CTIngame.msgSpecialQuit.Visible = true;
                }
            }
            #endregion
            #region The Cut Brothers
            // The Cut Brothers: the clock runs until every buzzsaw is finished. CountDeathsSaw
            // restarts the clock and adds a replacement critter after each death.
            if (level.Name == strNameSaws)
            {
                if (!bFirstRun)
                {
                    Tracker_ListofSaws = new List<LevelObject>();

                    for (int i = 0; i < CTIngame.LevelCurrent.ListAllObjects.Count; i++)
                    {
                        if (CTIngame.LevelCurrent.ListAllObjects[i].Type == typeof(Buzzsaw))
                            Tracker_ListofSaws.Add(CTIngame.LevelCurrent.ListAllObjects[i]);
                    }
                    Special_strTenths = str00;
                    eSawDeath = new Critter.DeathEventHandler(CountDeathsSaw);
                    Critter.DeathHandler += eSawDeath;
                    bFirstRun = true;
                }
                // Scans backwards, so RemoveAt does not shift entries that are still to be
                // checked. Each saw found with TextureID 44 leaves the list with a beep.
                test = Tracker_ListofSaws.Count - 1;
                while (test >= 0)
                {
                    if (Tracker_ListofSaws[test].TextureID == 44)
                    {
                        Tracker_ListofSaws.RemoveAt(test);
                        CTMain.Audio.PlaySound(AudioManager.sndBeepGreat);
                    }
                    test--;
                }

                // No saws left: freeze the clock so the elapsed time becomes the result, then show
                // the end options.
                if (Tracker_ListofSaws.Count == 0 && !CTIngame.EndLevelCheck)
                {
                    Special_TimerPaused = true;
                    CTIngame.msgSpecialComplete.Visible = true;
                    CTIngame.msgSpecialRetry.Visible = true;
                    CTIngame.msgSpecialQuit.Visible = true;
                }
            }
            #endregion
            #region Arena of the Insane
            // Arena of the Insane: survive a falling saw, fireballs, bombs and zaps. The first
            // critter death ends the run in CountDeaths.
            if (level.Name == strNameArena)
            {
                if (!bFirstRun)
                {
                    eLaserDeath = new Critter.DeathEventHandler(CountDeaths);
                    Critter.DeathHandler += eLaserDeath;
                    // Creates the arena's own saw 96 pixels above the screen, at a random X at
                    // least 64 pixels inside the title-safe edges, and adds it to the level.
                    arenaSaw = new Buzzsaw(new Rectangle(0, 0, 128, 128), 10);
                    arenaSaw.Position = new Vector2(CTIngame.Random.Next(CTMain.TITLESAFEAREA.X + 64,
                        CTMain.TITLESAFEAREA.Right - 64), -96f);
                    level.ListAllObjects.Add(arenaSaw);
                    foreach (LevelObject obj in level.ListAllObjects)
                    {
                        if (obj.Type == typeof(Critter))
                            arenaCrit = obj;
                        if (obj.Type == typeof(Zapper))
                            arenaZapper = obj;
                        if (obj.Type == typeof(ButtonLight) && obj.ColorIndex == 1)
                        {
                            // The first light found with a colour takes the even slot and any
                            // later one the odd slot. A third light of the same colour overwrites
                            // the odd slot.
                            if (arenaLight[0] == null)
                                arenaLight[0] = obj;
                            else
                                arenaLight[1] = obj;
                        }
                        if (obj.Type == typeof(ButtonLight) && obj.ColorIndex == 3)
                        {
                            if (arenaLight[2] == null)
                                arenaLight[2] = obj;
                            else
                                arenaLight[3] = obj;
                        }
                        if (obj.Type == typeof(ButtonLight) && obj.ColorIndex == 4)
                        {
                            if (arenaLight[4] == null)
                                arenaLight[4] = obj;
                            else
                                arenaLight[5] = obj;
                        }
                        if (obj.Type == typeof(ButtonLight) && obj.ColorIndex == 5)
                        {
                            if (arenaLight[6] == null)
                                arenaLight[6] = obj;
                            else
                                arenaLight[7] = obj;
                        }
                    }
                    bFirstRun = true;
                }
                // The saw waits about 5 seconds, then falls. Once it passes 96 pixels below the
                // viewport it respawns above the screen, 16 pixels per second faster, with its
                // texture reset to 10.
                if (arenaTimerSaw <= 5f)
                    arenaTimerSaw += (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                else
                {
                    arenaSaw.Position = (arenaSaw.Position + arenaVecSaw * arenaSawSpeed * gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                    if (arenaSaw.Position.Y > CTMain.graphics.GraphicsDevice.Viewport.Height + 96f)
                    {
                        arenaSaw.Position = new Vector2(CTIngame.Random.Next(CTMain.TITLESAFEAREA.X + 64,
                            CTMain.TITLESAFEAREA.Right - 64), -96f);
                        arenaSawSpeed += 16f;
                        arenaSaw.TextureID = 10;
                    }
                }
                arenaTimerFire += (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                // On each fireball drop the timer resets and the next gap shrinks. The fireball's
                // X is rerolled until it is at least 256 pixels from the saw, so the two hazards
                // do not stack.
                if (arenaTimerFire >= arenaTimerFireThreshold)
                {
                    arenaTimerFire = 0f;
                    arenaTimerFireThreshold = (arenaTimerFireThreshold * 0.9f);
                    puFireball fire = new puFireball(new Vector2(0f, -96f), Vector2.Zero);
                    fire.Gravity = 550f;
                    do
                    {
                        fire.Position = new Vector2(CTIngame.Random.Next(CTMain.TITLESAFEAREA.X + 32, CTMain.TITLESAFEAREA.Right - 32), -96f);
                    }
                    while (Math.Abs(fire.Position.X - arenaSaw.Position.X) < 256f);
                }
                arenaTimerBomb += (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                if (arenaTimerBomb >= arenaTimerBombThreshold)
                {
                    arenaTimerBomb = 0f;
                    arenaTimerBombThreshold = (arenaTimerBombThreshold * 0.9f);
                    // Each bomb starts at a random X above the screen and travels straight at the
                    // arena critter at 256 pixels per second.
                    puBomb bomb = new puBomb(new Vector2(CTIngame.Random.Next(CTMain.TITLESAFEAREA.X + 32, CTMain.TITLESAFEAREA.Right - 32), -96f), Vector2.Zero);
                    bomb.Velocity = (Vector2.Normalize(arenaCrit.Position - bomb.Position) * 256f);
                }
                arenaTimerZap += (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                // The four light pairs switch on one second apart before a zap. With a threshold
                // of 20, they light at 17, 18, 19 and 20, and the zapper runs from 20 to 20.5.
                if (arenaTimerZap >= (arenaTimerZapThreshold - 3))
                    arenaLight[6].Enabled = arenaLight[7].Enabled = true;
                if (arenaTimerZap >= (arenaTimerZapThreshold - 2))
                    arenaLight[4].Enabled = arenaLight[5].Enabled = true;
                if (arenaTimerZap >= (arenaTimerZapThreshold - 1))
                    arenaLight[2].Enabled = arenaLight[3].Enabled = true;
                if (arenaTimerZap >= arenaTimerZapThreshold)
                {
                    arenaLight[0].Enabled = arenaLight[1].Enabled = true;
                    arenaZapper.Enabled = true;
                }
                // After the zap, everything switches off, the timer restarts and the next gap is
                // picked at random from three values.
                if (arenaTimerZap >= (arenaTimerZapThreshold + arenaTimerZapLength))
                {
                    arenaZapper.Enabled = false;
                    for (int i = 0; i < arenaLight.Length; i++)
                        arenaLight[i].Enabled = false;
                    arenaTimerZap = 0f;
                    int worst = CTIngame.Random.Next(0, 3);
                    if (worst == 0)
                        arenaTimerZapThreshold = 20f;
                    else if (worst == 1)
                        arenaTimerZapThreshold = 33f;
                    else if (worst == 2)
                        arenaTimerZapThreshold = 42f;
                }
            }
            #endregion
            #region Case of the Jitters
            // Case of the Jitters: a countdown of whole seconds plus a draining fraction.
            // CountDeaths scores chopped or zapped critters while the countdown runs.
            if (level.Name == strNameMass)
            {
                if (!bFirstRun)
                {
                    eLaserDeath = new Critter.DeathEventHandler(CountDeaths);
                    Critter.DeathHandler += eLaserDeath;
                    Special_Timer = 1f;
                    bFirstRun = true;
                }
                if (!Special_TimerPaused)
                {
                    Special_Timer -= (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                    // Shows the first two characters of the millisecond value. For example, 0.4567
                    // becomes "456.7", which is then cut to "45".
                    Special_strTenths = (Special_Timer * 1000f).ToString();
                    if (Special_strTenths.Length > 2)
                        Special_strTenths = strEmpty + Special_strTenths[0] + Special_strTenths[1];

                    if (Special_Timer <= 0f)
                    {
                        // Out of time with no whole seconds left, the clock freezes at "00" and
                        // the end options appear. Otherwise one second is borrowed and the display
                        // is re-centred.
                        if (Special_TimerSeconds == 0 && !CTIngame.EndLevelCheck)
                        {
                            Special_strTenths = str00;
                            Special_TimerPaused = true;
                            CTIngame.msgSpecialComplete.Visible = true;
                            CTIngame.msgSpecialRetry.Visible = true;
                            CTIngame.msgSpecialQuit.Visible = true;
                        }
                        else
                        {
                            Special_TimerSeconds--;
                            Special_Timer = 1f;
                            Special_strSeconds = Special_TimerSeconds.ToString();
                            Special_vecTimer.X = CTMain.TITLESAFEAREA.Center.X - CTMain.Font48.MeasureString(Special_strSeconds + mp_strColon + Special_strTenths).X / 2f;
                        }
                    }
                }
            }
            #endregion
            #region Trial by Fire
            // Trial by Fire: CountDeaths scores zapped critters. The level ends once the laser
            // beam is gone and player one's second slot is empty.
            if (level.Name == strNameLaser)
            {
                if (!bFirstRun)
                {
                    eLaserDeath = new Critter.DeathEventHandler(CountDeaths);
                    Critter.DeathHandler += eLaserDeath;
                    bFirstRun = true;
                }
                if (testObj == null)
                {
                    foreach (LevelObject obj in level.ListAllObjects)
                    {
                        if (obj.Type == typeof(puLaserBeam))
                            testObj = obj;
                    }
                }
                // The end check also waits out screen transitions and does nothing if the level is
                // already ending.
                if (testObj == null || testObj.ScheduleRemoval)
                {
                    if (CTIngame.PowerupSlot2[0] == PowerupType.None && !CTMain.bTransitioning && !CTIngame.EndLevelCheck)
                    {
                        CTIngame.msgSpecialComplete.Visible = true;
                        CTIngame.msgSpecialRetry.Visible = true;
                        CTIngame.msgSpecialQuit.Visible = true;
                    }
                }
            }
            #endregion
            #region Special Arena
            // Boss level: coloured buttons drop bombs through CreateBomb, NextBoss spawns the next
            // boss, and any critter death ends the run.
            if (level.Name == strNameBoss)
            {
                if (!bFirstRun)
                {
                    eBossButton = new ButtonEventHandler(CreateBomb);
                    Button.ButtonHandler += eBossButton;
                    eBossDeath = new Critter.DeathEventHandler(CountDeaths);
                    Critter.DeathHandler += eBossDeath;
                    bFirstRun = true;
                }
                // Counts the one-second bomb cooldown, then clears bBombCalled so CreateBomb
                // accepts the next press.
                if (bBombCalled)
                    Tracker_BombReset += gameTime.ElapsedGameTime.Milliseconds * 0.001f;
                if (Tracker_BombReset >= 1)
                {
                    Tracker_BombReset = 0f;
                    bBombCalled = false;
                }
            }
            #endregion
            #region Miscellaneous Section, end guessing game
            SpecialResult result;
            // Runs once per result: setting the message text below makes the empty-text test fail
            // on later frames.
            if (CTIngame.msgSpecialComplete.Visible && CTIngame.msgSpecialComplete.Text == strEmpty)
            {
                result = SpecialResult.Neither;
                if (level.Name == "specialPigeons")
                {
                    if (level.Ruleset.Special_Score > CTMain.PlayerInfo.Special_FlayPigeonsScore)
                        result = SpecialResult.BestScore;
                    else if (level.Ruleset.Special_Score == CTMain.PlayerInfo.Special_FlayPigeonsScore)
                        result = SpecialResult.Tied;
                }
                else if (level.Name == "specialSaws")
                {
                    // On the saws level a lower time is better, seconds first and tenths as
                    // tie-breaker. This level has no tied verdict.
                    if (level.Ruleset.Special_TimerSeconds < CTMain.PlayerInfo.Special_SawsSeconds ||
                        (level.Ruleset.Special_TimerSeconds == CTMain.PlayerInfo.Special_SawsSeconds &&
                        level.Ruleset.Special_TimerTenths < CTMain.PlayerInfo.Special_SawsTenths))
                        result = SpecialResult.BestScore;
                }
                else if (level.Name == "specialMassacre")
                {
                    if (level.Ruleset.Special_Score > CTMain.PlayerInfo.Special_MassacreScore)
                        result = SpecialResult.BestScore;
                    else if (level.Ruleset.Special_Score == CTMain.PlayerInfo.Special_MassacreScore)
                        result = SpecialResult.Tied;
                }
                else if (level.Name == "specialLaser")
                {
                    if (level.Ruleset.Special_Score > CTMain.PlayerInfo.Special_LaserScore)
                        result = SpecialResult.BestScore;
                    else if (level.Ruleset.Special_Score == CTMain.PlayerInfo.Special_LaserScore)
                        result = SpecialResult.Tied;
                }
                else if (level.Name == "specialArena")
                {
                    // On the arena level a longer survival is better, compared in total seconds.
                    // For example, 1:05 is 65 and beats 0:58, which is 58.
                    if ((level.Ruleset.Special_TimerMinutes * 60 + level.Ruleset.Special_TimerSeconds) >
                        (CTMain.PlayerInfo.Special_RainMinutes * 60 + CTMain.PlayerInfo.Special_RainSeconds))
                        result = SpecialResult.BestScore;
                    else if ((level.Ruleset.Special_TimerMinutes * 60 + level.Ruleset.Special_TimerSeconds) ==
                        (CTMain.PlayerInfo.Special_RainMinutes * 60 + CTMain.PlayerInfo.Special_RainSeconds))
                        result = SpecialResult.Tied;
                }
                else if (level.Name == "specialBoss")
                {
                    if (level.Ruleset.Special_Score > CTMain.PlayerInfo.Special_BossScore)
                        result = SpecialResult.BestScore;
                    else if (level.Ruleset.Special_Score == CTMain.PlayerInfo.Special_BossScore)
                        result = SpecialResult.Tied;
                }
                if (result == SpecialResult.BestScore)
                    CTIngame.msgSpecialComplete.Text = "Woooo, a new personal best!";
                else if (result == SpecialResult.Tied)
                    CTIngame.msgSpecialComplete.Text = "You tied your own personal best!";
                else
                    CTIngame.msgSpecialComplete.Text = "Not bad, but also not your best.";

                // Re-centres the completion message for whichever verdict text was chosen.
                CTIngame.msgSpecialComplete.Position.X = CTMain.TITLESAFEAREA.Center.X -
                    CTIngame.msgSpecialComplete.Font.MeasureString(CTIngame.msgSpecialComplete.Text).X / 2f;
            }
            
            if (Special_TimerShortEnabled)
            {
                if (!Special_TimerPaused)
                {
                    // Case of the Jitters runs its own countdown above, so this upward clock skips
                    // it.
                    if (level.Name != strNameMass)
                    {
                        Special_Timer += (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                        // Uses the same two-character display as the countdown.
                        Special_strTenths = (Special_Timer * 1000f).ToString();
                        if (Special_strTenths.Length > 2)
                            Special_strTenths = strEmpty + Special_strTenths[0] + Special_strTenths[1];
                        if (Special_Timer >= 1f)
                        {
                            Special_TimerSeconds++;
                            Special_Timer = 0;
                            Special_strSeconds = Special_TimerSeconds.ToString();
                            // Returns straight after a whole second ticks. Nothing else follows in
                            // this method.
                            return;
                        }
                    }
                }
            }
            else if (Special_TimerLongEnabled)
            {
                if (!Special_TimerPaused)
                {
                    Special_Timer += gameTime.ElapsedGameTime.Milliseconds * 0.001f;
                    if (Special_Timer >= 1f)
                    {
                        Special_TimerSeconds++;
                        // Pads seconds to two digits, so 9 shows as "09".
                        if (Special_TimerSeconds < 10)
                            Special_strSeconds = "0" + Special_TimerSeconds.ToString();
                        else
                            Special_strSeconds = Special_TimerSeconds.ToString();
                        Special_Timer = 0;
                    }
                    // Rolls 60 seconds into a minute. After 1:59 the display reads 2 and "00".
                    if (Special_TimerSeconds >= 60)
                    {
                        Special_TimerSeconds = 0;
                        Special_strSeconds = str00;
                        Special_TimerMinutes++;
                        Special_strMinutes = Special_TimerMinutes.ToString();
                    }
                }
            }
            #endregion
        }
        #endregion
        #region Special Level helper methods
        /// <summary>
        /// Death handler for the saws level. Decoy and ghost critters are ignored. While saws
        /// remain, a death restarts the clock and a new critter appears at the centre of the
        /// title-safe area to replace it.
        /// </summary>
        void CountDeathsSaw(Critter critter, DeathType deathType)
        {
            if (critter.IsDecoyCritter || critter.IsGhostObject)
                return;

            if (Tracker_ListofSaws.Count > 0)
                Special_TimerPaused = false;

            Critter cr = new Critter(new Rectangle(0, 0, 50, 60), 30);
            cr.Position = new Vector2(CTMain.TITLESAFEAREA.Center.X, CTMain.TITLESAFEAREA.Center.Y);
            CTIngame.LevelCurrent.ListAllObjects.Add(cr);
        }

        /// <summary>
        /// Shared death handler for the pigeons, jitters, arena, laser and boss levels. It acts by
        /// current level name, so one subscription serves whichever of them is loaded.
        /// </summary>
        void CountDeaths(Critter critter, DeathType deathType)
        {
            if (critter.IsDecoyCritter || critter.IsGhostObject)
                return;

            if (CTIngame.LevelCurrent.Name == strNamePigeons && deathType == DeathType.Exploded)
            {
                Special_Score += 1;
                CTMain.Audio.PlaySound(AudioManager.sndBeepGreat);
            }

            if (CTIngame.LevelCurrent.Name == strNameMass)
            {
                // A death restarts the countdown unless it has fully run out at 0 seconds and
                // "00".
                if (Special_TimerSeconds == 0 && Special_strTenths == str00)
                    Special_TimerPaused = true;
                else
                    Special_TimerPaused = false;

                if (!Special_TimerPaused)
                {
                    if (deathType == DeathType.Chopped || deathType == DeathType.Zapped)
                    {
                        Special_Score += 1;
                        Special_vecScore.X = CTMain.TITLESAFEAREA.Center.X - CTMain.Font48.MeasureString(Special_strScore).X / 2f;
                        CTMain.Audio.PlaySound(AudioManager.sndBeepGreat);
                    }
                }
            }

            if (CTIngame.LevelCurrent.Name == strNameArena)
            {
                // In the arena and on the boss level, any counted death ends the run and freezes
                // the clock.
                CTIngame.msgSpecialComplete.Visible = true;
                CTIngame.msgSpecialRetry.Visible = true;
                CTIngame.msgSpecialQuit.Visible = true;
                Special_TimerPaused = true;
            }

            if (CTIngame.LevelCurrent.Name == strNameLaser && deathType == DeathType.Zapped)
            {
                Special_Score += 1;
                CTMain.Audio.PlaySound(AudioManager.sndBeepGreat);
            }

            if (CTIngame.LevelCurrent.Name == strNameBoss)
            {
                CTIngame.msgSpecialComplete.Visible = true;
                CTIngame.msgSpecialRetry.Visible = true;
                CTIngame.msgSpecialQuit.Visible = true;
            }
        }

        /// <summary>
        /// Button handler for the boss level. When a button goes down outside the cooldown, it
        /// drops one bomb 64 pixels above the screen, at the X of the last-listed ButtonLight that
        /// shares the button's colour, and starts the cooldown.
        /// </summary>
        public void CreateBomb(Button button, ButtonAlert alert)
        {
            if (alert == ButtonAlert.Down && !bBombCalled)
            {
                for (int i = CTIngame.LevelCurrent.ListAllObjects.Count - 1; i >= 0; i--)
                {
                    if (CTIngame.LevelCurrent.ListAllObjects[i].Type == typeof(ButtonLight) &&
                        button.ColorIndex == CTIngame.LevelCurrent.ListAllObjects[i].ColorIndex)
                    {
                        puBomb b = new puBomb(new Vector2(CTIngame.LevelCurrent.ListAllObjects[i].Position.X, -64f), Vector2.Zero);
                        bBombCalled = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Awards a point and spawns the next boss centred above player one. The number is
        /// incremented before spawning, so the order runs Buzzsaw, Drill, Flamethrower, Zapper,
        /// Timebombs and then repeats. Calls after the level has ended do nothing.
        /// </summary>
        public void NextBoss()
        {
            if (CTIngame.msgSpecialComplete.Visible)
                return;
            Special_Score += 1;
            CTMain.Audio.PlaySound(AudioManager.sndBeepGreat);
            Tracker_BossNumber++;
            // After number 4 the index wraps to 0 and a new round is counted, so the fifth call
            // spawns Timebombs.
            if (Tracker_BossNumber == 5)
            {
                Tracker_BossNumber = 0;
                Tracker_BossRound++;
            }
            if (Tracker_BossNumber == 0)
            {
                BossBot Bot1 = new BossBot(new Rectangle(0, 0, 256, 256), 48);
                Bot1.Position = new Vector2(CTMain.TITLESAFEAREA.Center.X, CTIngame.TargetPlayer[0].Position.Y + BossHeightBomb);
                Bot1.BossType = BossBotType.Timebombs;
                CTIngame.LevelCurrent.ListAllObjects.Add(Bot1);
                return;
            }
            else if (Tracker_BossNumber == 1)
            {
                BossBot Bot2 = new BossBot(new Rectangle(0, 0, 256, 256), 48);
                Bot2.Position = new Vector2(CTMain.TITLESAFEAREA.Center.X, CTIngame.TargetPlayer[0].Position.Y + BossHeightSaw);
                Bot2.BossType = BossBotType.Buzzsaw;
                CTIngame.LevelCurrent.ListAllObjects.Add(Bot2);
                return;
            }
            else if (Tracker_BossNumber == 2)
            {
                BossBot Bot3 = new BossBot(new Rectangle(0, 0, 256, 256), 48);
                Bot3.Position = new Vector2(CTMain.TITLESAFEAREA.Center.X, CTIngame.TargetPlayer[0].Position.Y + BossHeightDrillZap);
                Bot3.BossType = BossBotType.Drill;
                CTIngame.LevelCurrent.ListAllObjects.Add(Bot3);
                return;
            }
            else if (Tracker_BossNumber == 3)
            {
                BossBot Bot4 = new BossBot(new Rectangle(0, 0, 256, 256), 48);
                Bot4.Position = new Vector2(CTMain.TITLESAFEAREA.Center.X, CTIngame.TargetPlayer[0].Position.Y + BossHeightFlame);
                Bot4.BossType = BossBotType.Flamethrower;
                CTIngame.LevelCurrent.ListAllObjects.Add(Bot4);
                return;
            }
            else if (Tracker_BossNumber == 4)
            {
                BossBot Bot5 = new BossBot(new Rectangle(0, 0, 256, 256), 48);
                Bot5.Position = new Vector2(CTMain.TITLESAFEAREA.Center.X, CTIngame.TargetPlayer[0].Position.Y + BossHeightDrillZap);
                Bot5.BossType = BossBotType.Zapper;
                CTIngame.LevelCurrent.ListAllObjects.Add(Bot5);
                return;
            }
        }
        #endregion
        #region SP-specific updates

        //ruleset tracker updates
        public void UpdateSP(Level level, GameTime gameTime)
        {
            // Latches on the first save and stays set for the rest of the level.
            if (!Tracker_FirstCritterSaved && Tracker_CrittersSaved > 0)
                Tracker_FirstCritterSaved = true;
                
            //end the level once an end message has timed out
            if (spEndMessage.TimerActive && !spEndMessage.Visible && !CTIngame.EndLevelCheck || spEndGame.TimerActive && !spEndGame.Visible && !CTIngame.EndLevelCheck)
                CTIngame.EndLevelCheck = true;

            //icon fading
            if (sp_IconFade > 32f)
                sp_IconFade -= (128f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
            // Floors the faded icons at alpha 32, so they dim but stay visible.
            if (sp_IconFade < 32f)
                sp_IconFade = 32f;
            // Runs after the decay step, so while the hold timer is positive it overrides that
            // frame's decay and keeps the icons fully opaque.
            if (sp_IconFadeTimer > 0f)
            {
                sp_IconFade = 255f;
                sp_IconFadeTimer -= (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
            }
            // The fade value lies between 32 and 255, so the cast to byte cannot wrap.
            sp_IconRed.A = sp_IconWhite.A = sp_IconBlack.A = (byte)sp_IconFade;
        }

        /// <summary>
        /// Static icon colours whose alpha UpdateSP rewrites every frame. Renderers read them
        /// without needing the Ruleset instance.
        /// </summary>
        public static Color sp_IconWhite = Color.White;
        public static Color sp_IconBlack = Color.Black;
        public static Color sp_IconRed = CTHUD.cMaroon;
        public static float sp_IconFade = 255f;
        #endregion
        #region mp-specific updates

        /// <summary>
        /// Per-frame match logic, in order: animate the elevators, refill target lists, fade player
        /// icons, spawn powerups, check the win condition, then end the level once the result has
        /// been on screen long enough.
        /// </summary>
        public void UpdateMP(Level level, GameTime gameTime)
        {
            mp_ElevatorUpdate(level, gameTime);
            
            mp_FillContainers(level);

            //fading uses a timer first so they don't immediately disappear
            mp_P1IconFadeTimer = 5f;
            mp_P2IconFadeTimer = 5f;
            // Each fade drops by 128 × milliseconds × CTMain.GT per frame and is floored at 32.
            if (mp_P1IconFade > 32f)
                mp_P1IconFade -= (128f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
            if (mp_P1IconFade < 32f)
                mp_P1IconFade = 32f;
            if (mp_P2IconFade > 32f)
                mp_P2IconFade -= (128f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
            if (mp_P2IconFade < 32f)
                mp_P2IconFade = 32f;
            // While a player's hold timer is positive, that player's fade is pinned at 255 and the
            // timer counts down.
            if (mp_P1IconFadeTimer > 0f)
            {
                mp_P1IconFade = 255f;
                mp_P1IconFadeTimer -= (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
            }
            if (mp_P2IconFadeTimer > 0f)
            {
                mp_P2IconFade = 255f;
                mp_P2IconFadeTimer -= (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
            }
            mp_P1IconWhite.A = mp_P1IconBlack.A = (byte)mp_P1IconFade;
            mp_P2IconWhite.A = mp_P2IconBlack.A = (byte)mp_P2IconFade;
            
            //powerups spawn regularly, if this option was selected at menu
            if (PowerupOdds_AvailableTypes[0] != PowerupType.None)
            {
                mpPowerupTimer += (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                if (mpPowerupTimer >= mp_PowerupRespawn)
                {
                    mpPowerupTimer = 0f;
                    if (mpPowerupList.Count > 0)
                    {
                        // Random.Next excludes its upper bound, so every listed powerup can be
                        // picked and the index cannot run past the end.
                        int i = CTIngame.Random.Next(0, mpPowerupList.Count);
                        mpPowerupList[i].Trigger();
                    }
                }
            }

            if (!mp_TimerNotScore)
            {
                // Either player reaching the goal settles the match. mp_DetermineVictory ignores
                // later calls once a result is showing.
                if (Tracker_P1Saves >= mp_ScoreToGet || Tracker_P2Saves >= mp_ScoreToGet)
                {
                    mp_DetermineVictory();
                }
            }
            else if (mp_TimerNotScore && mp_TimerEnabled)
            {
                mp_SecondTimer += (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                // On a tick frame a second is removed here, and the same frame resets
                // mp_SecondTimer below. The clock therefore drops exactly one second per tick.
                if (mp_SecondTimer >= 1f)
                {
                    mp_RemainingSeconds--;
                }
                // Borrows a minute when the seconds go below zero. For example, 2:00 ticks to
                // 1:59.
                if (mp_RemainingSeconds < 0 && mp_RemainingMinutes != 0)
                {
                    mp_RemainingSeconds = 59;
                    mp_RemainingMinutes--;
                }
                if (mp_RemainingSeconds < 10)
                    mp_strExtraZero = "0";
                else
                    mp_strExtraZero = "";

                // At 0:00 the clock stops and the player with more saves wins, or the match is a
                // tie.
                if (mp_RemainingMinutes == 0 && mp_RemainingSeconds == 0)
                {
                    mp_TimerEnabled = false;
                    mp_DetermineVictory();
                }
                if (mp_SecondTimer >= 1f || mp_strTotalTime == "")
                {
                    mp_SecondTimer = 0f;
                    // Builds the text as minutes, colon and padded seconds, for example "1:05".
                    mp_strTotalTime = mp_RemainingMinutes.ToString() + mp_strColon + mp_strExtraZero + mp_RemainingSeconds.ToString();
                }
                if (mp_TimerPosition.X == 0f && mp_TimerPosition.Y == 0f)
                {
                    mp_TimerPosition.Y = CTMain.TITLESAFEAREA.Y + 32f;
                    mp_TimerPosition.X = CTMain.TITLESAFEAREA.Center.X - CTMain.Font48.MeasureString(mp_strTotalTime).X / 2f;
                }
            }
            // Only the first line of each result is checked, because the second line is always
            // shown alongside it.
            if (mp_msgVictory.Visible || mp_msgTie1.Visible)
            {
                mp_EndLevelDisplay += (gameTime.ElapsedGameTime.Milliseconds * 0.001f);
                if (mp_EndLevelDisplay >= 4.5f)
                {
                    mp_msgVictory.Visible = false;
                    mp_msgDefeat.Visible = false;
                    mp_msgTie1.Visible = false;
                    mp_msgTie2.Visible = false;
                    CTIngame.EndLevelCheck = true;
                }
            }
        }

        /// <summary>
        /// Decides the winner by comparing saves and lays out a two-line result message centred in
        /// the title-safe area. It does nothing if the level is already ending or a result is
        /// showing, so repeated calls are harmless.
        /// </summary>
        public void mp_DetermineVictory()
        {
            if (CTIngame.EndLevelCheck || mp_msgVictory.Visible || mp_msgTie1.Visible)
                return;

            int whoWon = 0;
            // Holds both players' icons at full opacity for 12 timer units so they stay bright
            // with the result.
            mp_P1IconFadeTimer = 12f;
            mp_P2IconFadeTimer = 12f;
            if (Tracker_P1Saves > Tracker_P2Saves)
                whoWon = 0;
            else if (Tracker_P1Saves < Tracker_P2Saves)
                whoWon = 1;
            else if (Tracker_P1Saves == Tracker_P2Saves)
                whoWon = 2;

            CTMain.Audio.PlaySound(AudioManager.sndChimeLevelEnd);

            if (whoWon != 2)
            {
                string winner;
                string loser;
                // In normal play the names come from the multiplayer menu. Otherwise they are the
                // signed-in gamertags, falling back to "Player 1" or "Player 2" when no gamer is
                // signed in at that index or player two is inactive.
                if (CTMain.GameState == GameState.Ingame)
                {
                    winner = (whoWon == 0) ? CTMultiplayerMenu.msgPlayer1Name.Text : CTMultiplayerMenu.msgPlayer2Name.Text;
                    loser = (whoWon == 0) ? CTMultiplayerMenu.msgPlayer2Name.Text : CTMultiplayerMenu.msgPlayer1Name.Text;
                }
                else
                {
                    SignedInGamer p1 = Gamer.SignedInGamers[CTMain.IndexP1];
                    SignedInGamer p2;
                    if (CTMain.Player2Active)
                        p2 = Gamer.SignedInGamers[CTMain.IndexP2];
                    else
                        p2 = null;

                    string name1;
                    string name2;
                    if (p1 == null)
                        name1 = "Player 1";
                    else
                        name1 = p1.Gamertag;
                    if (p2 == null)
                        name2 = "Player 2";
                    else
                        name2 = p2.Gamertag;

                    winner = (whoWon == 0) ? name1 : name2;
                    loser = (whoWon == 0) ? name2 : name1;
                }
                mp_msgVictory.Text = winner + " is the winner!";
                // Insult lines begin with a space, so they read on directly after the loser's
                // name.
                mp_msgDefeat.Text = loser + mp_ReturnRandomInsult(false);
                mp_msgVictory.Visible = mp_msgDefeat.Visible = true;

                Vector2 vecOne = mp_msgVictory.Font.MeasureString(mp_msgVictory.Text);
                Vector2 vecTwo = mp_msgDefeat.Font.MeasureString(mp_msgDefeat.Text);

                mp_msgVictory.Position.X = CTMain.TITLESAFEAREA.Center.X - vecOne.X / 2f;
                mp_msgDefeat.Position.X = CTMain.TITLESAFEAREA.Center.X - vecTwo.X / 2f;
                // Stacks the two lines with a 16-pixel gap and centres the block vertically. With
                // heights of 60 and 45 the block is 121 tall, the top line starts 60.5 above
                // centre, and the second line starts 76 below the first.
                mp_msgVictory.Position.Y = CTMain.TITLESAFEAREA.Center.Y - ((vecOne.Y + vecTwo.Y + 16f) / 2f);
                mp_msgDefeat.Position.Y = mp_msgVictory.Position.Y + vecOne.Y + 16f;
            }
            else if (whoWon == 2)
            {
                mp_msgTie2.Text = mp_ReturnRandomInsult(true);
                mp_msgTie1.Visible = mp_msgTie2.Visible = true;

                Vector2 vecOne = mp_msgTie1.Font.MeasureString(mp_msgTie1.Text);
                Vector2 vecTwo = mp_msgTie2.Font.MeasureString(mp_msgTie2.Text);

                mp_msgTie1.Position.X = CTMain.TITLESAFEAREA.Center.X - vecOne.X / 2f;
                mp_msgTie2.Position.X = CTMain.TITLESAFEAREA.Center.X - vecTwo.X / 2f;
                mp_msgTie1.Position.Y = CTMain.TITLESAFEAREA.Center.Y - ((vecOne.Y + vecTwo.Y + 16f) / 2f);
                mp_msgTie2.Position.Y = mp_msgTie1.Position.Y + vecOne.Y + 16f;
            }
        }

        public string mp_ReturnRandomInsult(bool isTie)
        {
            string[] str = new string[16];
            int choice = 0;

            if (!isTie)
                choice = CTIngame.Random.Next(0, 8);
            else
                choice = CTIngame.Random.Next(8, 16);

            str[0] = " is, um, not.";
            str[1] = " gets a Silver 'Meh' -dal.";
            str[2] = " should aspire to suck less.";
            str[3] = " might try having a nice, long cry.";
            str[4] = " is a smelly pirate hooker.";
            str[5] = " is hopefully good at something else.";
            str[6] = " is now dead to us. Treat them accordingly.";
            str[7] = " must now dance for food.";
            str[8] = "Like in a great gamer of soccer...";
            str[9] = "Oh, how special and egalitarian of you.";
            str[10] = "You're both equally terribad.";
            str[11] = "Stop making out and play the damn game!";
            str[12] = "... is there a gas leak or something?";
            str[13] = "Wow. Super exciting game, folks. Really.";
            str[14] = "Now: grab shivs and finish this in real life!";
            str[15] = "Did you stroke off for a bit there, you two?";
            return str[choice];
        }
        #endregion
        #region SP-specific handlers

        /// <summary>
        /// Elevator event handler for single-player levels. On the first departure it chimes and
        /// shows a timed end message: the game-end one for the level with the final name, otherwise
        /// a perfect or normal level message. UpdateSP ends the level once that message hides.
        /// </summary>
        public void sp_ElevatorDone(Elevator elevator)
        {
            if (!Tracker_ElevatorDeparted)
            {
                Tracker_ElevatorDeparted = true;
                if (CTIngame.LevelCurrent.Name != "The F$@! Stops Here")
                {
                    CTMain.Audio.PlaySound(AudioManager.sndChimeLevelEnd);
                    // A run is perfect when the saved count reaches the level's total of saveable
                    // critters, which also covers going over it.
                    if (Tracker_CrittersSaved >= CTIngame.TotalSaveableCritters)
                    {
                        spEndMessage.Text = "Perfect! All Critters saved!";
                        spEndMessage.Position.X = CTMain.TITLESAFEAREA.Center.X - (spEndMessage.Font.MeasureString(spEndMessage.Text).X / 2f);
                    }
                    else
                    {
                        spEndMessage.Text = "Yay! You beat the level!";
                        spEndMessage.Position.X = CTMain.TITLESAFEAREA.Center.X - (spEndMessage.Font.MeasureString(spEndMessage.Text).X / 2f);
                    }
                    spEndMessage.Visible = true;
                    spEndMessage.TimerActive = true;
                    // The outline is added and the message registered with the HUD at this point,
                    // because the constructor registers only the multiplayer messages.
                    spEndMessage.AddOutline(2f, CTHUD.cBlack);
                    CTHUD.AddMessage(spEndMessage);
                }
                else
                {
                    CTMain.Audio.PlaySound(AudioManager.sndChimeGameEnd);
                    spEndGame.Visible = true;
                    spEndGame.TimerActive = true;
                    spEndGame.AddOutline(2f, CTHUD.cBlack);
                    CTHUD.AddMessage(spEndGame);
                }
            }
        }
        #endregion
        #region mp-specific methods

        /// <summary>
        /// When a player's active list is empty, moves that player's entire container into it in
        /// random order. Removing a random element each pass shuffles the list. An empty container
        /// leaves the active list empty until targets return.
        /// </summary>
        public void mp_FillContainers(Level level)
        {
            if (P1TargetsActive.Count == 0)
            {
                int i = 0;

                // The loop runs once per element present at the start. Each pass draws an index
                // from the current, shrinking count, so it stays in range.
                for (int j = P1TargetsContainer.Count - 1; j >= 0; j--)
                {
                    i = CTIngame.Random.Next(0, P1TargetsContainer.Count);
                    P1TargetsActive.Add(P1TargetsContainer[i]);
                    P1TargetsContainer.RemoveAt(i);
                }
            }
            if (P2TargetsActive.Count == 0)
            {
                int i = 0;

                for (int j = P2TargetsContainer.Count - 1; j >= 0; j--)
                {
                    i = CTIngame.Random.Next(0, P2TargetsContainer.Count);
                    P2TargetsActive.Add(P2TargetsContainer[i]);
                    P2TargetsContainer.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Animates both elevators through a cycle: open the doors, close them after the idle
        /// timer, remove captured objects inside, rise above the screen, come back down, then
        /// re-enable. Both elevators must exist for anything to happen.
        /// </summary>
        public void mp_ElevatorUpdate(Level level, GameTime gameTime)
        {
            // Any level without both elevators skips this update.
            if (level.Elevator1 == null || level.Elevator2 == null)
                return;

            // Only elevator 1 drives the idle timer, but reaching the limit disables both, so the
            // two close and lift together.
            if (level.Elevator1.Position.Y == level.Elevator1.DefaultHeight && level.Elevator1.Enabled)
                mp_doorTimer += (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
            else
                mp_doorTimer = 0f;
            if (mp_doorTimer > 4f)
            {
                mp_doorTimer = 0f;
                level.Elevator1.Enabled = level.Elevator2.Enabled = false;
            }

            for (int e = 0; e < 2; e++)
            {
                elevator = (e == 0) ? level.Elevator1 : level.Elevator2;
                // Without doors the rest of the update is skipped for this elevator and for any
                // after it.
                if (elevator.DoorL == null)
                    return;

                //door opening
                if (elevator.Position.Y == elevator.DefaultHeight && elevator.Enabled &&
                    elevator.Enabled && Vector2.Distance(elevator.DoorL.Position, elevator.Position) < 88)
                {
                    // The sounds play only for the first elevator, so the two do not double up.
                    // Opening plays while the doors are still within 32 pixels of the centre.
                    if (Vector2.Distance(elevator.DoorL.Position, elevator.Position) <= 32f && e != 1)
                        CTMain.Audio.PlaySound(AudioManager.sndElevatorOpen);
                    // The doors slide apart along vecMove until they are 88 pixels from the
                    // centre.
                    elevator.DoorL.Position -= (elevator.vecMove * 64f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                    elevator.DoorR.Position += (elevator.vecMove * 64f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                }
                //door closing
                if (!elevator.Enabled && Vector2.Distance(elevator.DoorL.Position, elevator.Position) > 32)
                {
                    if (Vector2.Distance(elevator.DoorL.Position, elevator.Position) >= 88f && e != 1)
                        CTMain.Audio.PlaySound(AudioManager.sndElevatorClose);
                    elevator.DoorL.Position += (elevator.vecMove * 64f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                    elevator.DoorR.Position -= (elevator.vecMove * 64f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                    // Snaps the doors to exactly ±vec32 once they pass 32 pixels. The exact
                    // position test for riding below depends on this.
                    if (Vector2.Distance(elevator.DoorL.Position, elevator.Position) <= 32)
                    {
                        elevator.DoorL.Position = elevator.Position - elevator.vec32;
                        elevator.DoorR.Position = elevator.Position + elevator.vec32;
                    }
                }
                //target riding
                if (!elevator.Enabled && elevator.DoorL.Position == elevator.Position - elevator.vec32)
                {
                    // With the doors shut, every captured object overlapping the elevator is
                    // scheduled for removal.
                    foreach (LevelObject obj in level.ListAllObjects)
                    {
                        if (obj.Captured && elevator.BoundingRectangle.Intersects(obj.BoundingRectangle))
                            obj.ScheduleRemoval = true;
                    }
                    // Rises opposite to vecLiftoff at 128 units per step, carrying the doors and
                    // every rope segment, until it is above the top of the screen, past its own
                    // origin offset.
                    if (elevator.Position.Y >= -elevator.Origin.Y && mp_liftOff[e])
                    {
                        elevator.Position += (elevator.vecLiftoff * -128f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                        elevator.DoorL.Position += (elevator.vecLiftoff * -128f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                        elevator.DoorR.Position += (elevator.vecLiftoff * -128f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                        for (int j = 0; j < elevator.Rope.Length; j++)
                            elevator.Rope[j].Position += (elevator.vecLiftoff * -128f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                    }
                    // Once off-screen the flag flips, and from the next step the elevator descends
                    // instead.
                    if (elevator.Position.Y < -elevator.Origin.Y && !elevator.Enabled)
                        mp_liftOff[e] = false;
                    if (!mp_liftOff[e] && elevator.Position.Y < elevator.DefaultHeight)
                    {
                        elevator.Position += (elevator.vecLiftoff * 128f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                        elevator.DoorL.Position += (elevator.vecLiftoff * 128f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                        elevator.DoorR.Position += (elevator.vecLiftoff * 128f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                        for (int j = 0; j < elevator.Rope.Length; j++)
                            elevator.Rope[j].Position += (elevator.vecLiftoff * 128f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                        // On reaching its default height the elevator is snapped exactly to it.
                        // The door-opening and idle-timer checks need equality, so this snap makes
                        // them work. The elevator is then re-enabled, which reopens the doors and
                        // restarts the cycle.
                        if (elevator.Position.Y >= elevator.DefaultHeight)
                        {
                            elevator.Position = new Vector2(elevator.Position.X, elevator.DefaultHeight);
                            elevator.Enabled = true;
                            mp_liftOff[e] = true;
                        }
                    }
                }
            }
        }
        #endregion
        #region Unsubscribe all events, called by Level and the ruleset itself
        /// <summary>
        /// Removes the event handlers this ruleset added. The name passed in chooses which
        /// special-level handlers to remove, and the stored delegate instances guarantee the same
        /// handlers are removed. The pigeons, laser, jitters and arena levels share one death
        /// handler.
        /// </summary>
        public void Unsubscribe(string str)
        {
            if (CTIngame.LevelCurrent.RulesetType == RulesetType.Singleplayer)
                Elevator.ElevatorHandler -= eRulesetElevator;

            if (str == strNameSaws)
                Critter.DeathHandler -= eSawDeath;
            else if (str == strNameLaser || str == strNameMass || str == strNameArena || str == strNamePigeons)
                Critter.DeathHandler -= eLaserDeath;
            else if (str == strNameBoss)
            {
                Critter.DeathHandler -= eBossDeath;
                Button.ButtonHandler -= eBossButton;
            }
        }
        #endregion
    }
}
