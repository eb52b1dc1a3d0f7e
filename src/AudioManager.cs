/*
 * Loads the game's songs, sound effects and critter voice clips through a private content manager,
 * then plays them as one-shot effects, as per-critter voice instances picked at random from
 * category pools, and as looping ambient instances. Update starts or pauses those loops each frame
 * from the objects in the current level. Update also picks a music category from the game state,
 * fades the music out before switching songs, and schedules idle critter chatter on a randomized
 * timer that waits while any tracked voice clip is still playing. In-game songs don't repeat, so
 * the media player's stopped event steps through the four in-game tracks. Volumes come from the
 * player profile in tenths, with fixed defaults when no profile exists, and
 * UpdateProfanitySettings must fill the about-to-die and ungrabbed pools before PlayVocals draws
 * from them.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Categories of one-shot effects; PlaySound(SoundType) picks a random clip within the chosen
    /// category, and Spatter and TargetFlick have one clip each.
    /// </summary>
    public enum SoundType
    {
        Explosion,
        BullseyeBreak,
        Spatter,
        TargetFlick,
        OilBubbles
    }

    /// <summary>
    /// Events a critter can voice; PlayVocals maps each one to a clip pool, and Falling and OnFire
    /// are played as untracked one-shots instead of through the critter's instance.
    /// </summary>
    public enum VocalsType
    {
        AboutToDie,
        Grabbed,
        Ungrabbed,
        Idle,
        Impact,
        Falling,
        OnFire
    }

    /// <summary>
    /// Music categories chosen in Update from the game state; Stopped makes the media player stop
    /// instead of playing a song.
    /// </summary>
    public enum MusicType
    {
        Ingame,
        Menu,
        Boss,
        Stopped,
        Credits
    }

    /// <summary>
    /// A game component whose Update runs the per-frame audio logic; most clips and pools are
    /// public statics, so other classes can reach them directly or through PlaySound, PlayVocals
    /// and the public looping instances.
    /// </summary>
    public class AudioManager : GameComponent
    {
        /// <summary>
        /// Private content manager built in the constructor; every asset goes through it, and a
        /// repeated Load of the same name returns the already-loaded asset.
        /// </summary>
        private ContentManager Content;

        /// <summary>
        /// Global pitch and pan passed to every Play call in this class; 0 means no pitch shift and
        /// a centered pan.
        /// </summary>
        public static float Pitch = 0f;
        public static float Pan = 0f;
        /// <summary>
        /// Effect volume scaled by one tenth from the profile setting, e.g. a stored 7 gives 0.7;
        /// it falls back to 0.9 while no profile is loaded.
        /// </summary>
        public static decimal VolumeSound
        {
            get
            {
                if (CTMain.PlayerInfo != null)
                    return (decimal)(CTMain.PlayerInfo.VolumeSoundFX / 10f);
                else
                    return 0.9M;
            }
        }
        /// <summary>
        /// Same scaling for music, defaulting to 0.8; Update and NextTrack start no song while this
        /// is 0.
        /// </summary>
        public static decimal VolumeMusic
        {
            get
            {
                if (CTMain.PlayerInfo != null)
                    return (decimal)(CTMain.PlayerInfo.VolumeMusic / 10f);
                else
                    return 0.8M;
            }
        }
        /// <summary>
        /// Same scaling for critter voices, defaulting to 1.0.
        /// </summary>
        public static decimal VolumeVoice
        {
            get
            {
                if (CTMain.PlayerInfo != null)
                    return (decimal)(CTMain.PlayerInfo.VolumeVoice / 10f);
                else
                    return 1.0M;
            }
        }
        /// <summary>
        /// Current music category, recomputed every Update and compared with OldMusicType to start
        /// a fade.
        /// </summary>
        public static MusicType MusicType = MusicType.Menu;
        /// <summary>
        /// Every looping instance made by CreateNewInstance, kept so Update can pause them all when
        /// gameplay ends.
        /// </summary>
        public static List<SoundEffectInstance> InstanceList = new List<SoundEffectInstance>();
        /// <summary>
        /// Scratch random index shared by the Play methods.
        /// </summary>
        private int r;

        /// <summary>
        /// Previous frame's category; it starts at the enum's first member, Ingame.
        /// </summary>
        private MusicType OldMusicType;
        /// <summary>
        /// Index into musIngame of the in-game song to play; NextTrack wraps it to 0 once it passes
        /// TrackTotal, so with TrackTotal 3 the cycle covers indices 0 to 3.
        /// </summary>
        private int Track;
        private int TrackTotal = 3;
        /// <summary>
        /// Game state from the previous Update, used so the loops are paused only on the frame
        /// gameplay is left.
        /// </summary>
        private GameState oldGameState;
        /// <summary>
        /// True while the music fades out before a category switch.
        /// </summary>
        private bool Transitioning = false;
        /// <summary>
        /// Fade multiplier that falls from 1 toward 0; reaching 0 ends the fade.
        /// </summary>
        private float VolumeMusicTransition = 1.0f;
        /// <summary>
        /// Last volume written to MediaPlayer; a new value is written only when it differs by at
        /// least 0.1.
        /// </summary>
        private float VolumeOld = 1.0f;
        private float VolumeTest = 1.0f;
        /// <summary>
        /// Starts true so the very first Update plays a song without waiting for a fade.
        /// </summary>
        private bool JustCompletedTransition = true;

        private Song[] musIngame = new Song[4];
        private Song musMenu;
        private Song musBossBattle;
        private Song musCredits;

        /// <summary>
        /// One instance per registered voice clip, filled by LoadAndRegister; critters that draw
        /// the same clip share a single instance.
        /// </summary>
        public Dictionary<SoundEffect, SoundEffectInstance> VocInstanceDictionary = new Dictionary<SoundEffect, SoundEffectInstance>();

        /// <summary>
        /// Loop index for counting down vocalsBeingSpoken.
        /// </summary>
        private int vocalsTest = 0;
        /// <summary>
        /// Seconds accumulated toward the next idle-chatter attempt.
        /// </summary>
        private float IdleSpeakTimer = 0f;
        /// <summary>
        /// Wait before the next attempt; each attempt resets it to 8, 11 or 14 seconds, or to 2.5
        /// when a voice is still playing.
        /// </summary>
        private float IdleSpeakThreshold = 8f;
        /// <summary>
        /// Remaining seconds of each clip handed out by AssignVocals; idle chatter waits until this
        /// list is empty.
        /// </summary>
        private List<float> vocalsBeingSpoken = new List<float>();

        // Misc sounds
        public static SoundEffect vocUngrabbed_Salty01;
        /// <summary>
        /// Boss voice clips; each one paired with an SE instance gets a looping instance from
        /// CreateNewInstance.
        /// </summary>
        public static SoundEffect vocBossDestroyPinch, vocBossBeepDisappoint;
        public static SoundEffectInstance vocBossDestroyPinchSE, vocBossBeepDisappointSE;
        public static SoundEffect vocBossGoto, vocBossLadyGaga;
        public static SoundEffectInstance vocBossGotoSE, vocBossLadyGagaSE;
        public static SoundEffect vocBossWelcome, vocBossMutilate;
        public static SoundEffectInstance vocBossWelcomeSE, vocBossMutilateSE;
        public static SoundEffect vocBossOw, vocBossDie;

        public static SoundEffect sndMenuClick, sndMenuMove;
        public static SoundEffect sndGhostClick;
        SoundEffect sndTargetFlick1;
        public static SoundEffect sndBeepGreat, sndAchievemint;
        public static SoundEffect sndChimeLevelEnd, sndChimeLevelFail, sndChimeGameEnd;
        public static SoundEffect sndLevelUnlock;
        public static SoundEffect sndDrill;
        public static SoundEffect sndLighter;
        public static SoundEffect sndFireball;
        public static SoundEffect sndShockwave;
        public static SoundEffect sndPowerupAcquired;
        public static SoundEffect sndBubbleCreate;
        public static SoundEffect sndSpring;
        public static SoundEffect sndBubblePop;
        public static SoundEffect sndButtonClickPressure;
        public static SoundEffect sndOildrumGlug;
        public static SoundEffect sndLiveWireSparks;
        public static SoundEffect sndBuzzsaw;
        public static SoundEffect sndObjectTink1;
        public static SoundEffect sndObjectThunk1;
        public static SoundEffect sndElevatorOpen;
        public static SoundEffect sndElevatorClose;
        /// <summary>
        /// Rain is private; only its looping instance is exposed, and Update restarts it on storm
        /// levels.
        /// </summary>
        static SoundEffect sndRain;
        public static SoundEffectInstance sndRainInstance;
        /// <summary>
        /// Looping instances for the zapper buzz and the fans, started and paused in Update from
        /// the level's objects.
        /// </summary>
        SoundEffect sndZapperBuzz;
        SoundEffectInstance sndZapperBuzzSE;
        SoundEffect sndFans;
        SoundEffectInstance sndFansSE;


        SoundEffect sndSplatter1;
        public static SoundEffect sndDeathSplat1;
        public static SoundEffect sndDeathShocked;
        public static SoundEffect sndIgnite;
        public static SoundEffect sndBombFuse;
        /// <summary>
        /// Looping fuse instance, played while a bomb object is in the level.
        /// </summary>
        public static SoundEffectInstance sndBombFuseSE;
        public static SoundEffect sndHiss;
        
        /// <summary>
        /// Private variants chosen at random by PlaySound(SoundType), like the oil-bubble and
        /// explosion clips below.
        /// </summary>
        SoundEffect sndBreak01, sndBreak02;

        SoundEffect sndOilBubbles01, sndOilBubbles02;

        public static SoundEffect sndWaterSplashLg;

        public static SoundEffect sndLaserBlast;
        public static SoundEffect sndLaserImpact;

        public static SoundEffect sndFireCrackle1;
        public static SoundEffectInstance sndFireCrackleInstance;

        SoundEffect sndExplosion1, sndExplosion2, sndExplosion3;

        // Critter vocalizations - about to die
        
        public static SoundEffect[] vocAboutToDie_No = new SoundEffect[14];
        public static SoundEffect[] vocAboutToDie_Low = new SoundEffect[4];
        public static SoundEffect[] vocAboutToDie_Salty = new SoundEffect[8];
        /// <summary>
        /// Pool that PlayVocals draws from for AboutToDie; it stays empty until
        /// UpdateProfanitySettings fills it from the arrays above, based on the profanity setting.
        /// </summary>
        public static List<SoundEffect> VocList_AboutToDie = new List<SoundEffect>();

        // Critter vocalizations - idle
        public static SoundEffect[] vocIdleHappy = new SoundEffect[8];
        public static SoundEffect[] vocIdleMorbid = new SoundEffect[8];
        public static bool CrittersAreMorbid = false;
        public static List<SoundEffect> VocList_Idle = new List<SoundEffect>();

        // Critter vocalizations - grabbed 
        public static SoundEffect[] vocGrabbed = new SoundEffect[8];

        // Critter vocalizations - ungrabbed
        public static SoundEffect[] vocUngrabbed_Sexy = new SoundEffect[10];
        public static SoundEffect[] vocUngrabbed_No = new SoundEffect[6];
        public static SoundEffect[] vocUngrabbed_Low = new SoundEffect[6];
        /// <summary>
        /// Pool used for ungrabbed voices while the critter is blinking, built by
        /// UpdateProfanitySettings.
        /// </summary>
        public static List<SoundEffect> VocList_Ungrabbed = new List<SoundEffect>();

        // Critter vocalizations - impact
        public static SoundEffect[] vocImpact = new SoundEffect[19];
       
        // Critter vocalizations - falling
        public static SoundEffect[] vocFalling = new SoundEffect[4];

        // Critter vocalizations - onfire
        public static SoundEffect[] vocOnFire = new SoundEffect[4];

        /// <summary>
        /// Loads everything at once by calling Initialize from the constructor, so the static clips
        /// are ready as soon as the component exists.
        /// </summary>
        public AudioManager(Game game)
            : base(game)
        {
            Content = new ContentManager((IServiceProvider)Game.Services);
            Content.RootDirectory = "Content";

            Initialize();
        }

        /// <summary>
        /// Loads a voice clip into the caller's field and gives it a dedicated instance in
        /// VocInstanceDictionary, which AssignVocals later looks up; Dictionary.Add throws if the
        /// same clip is registered twice.
        /// </summary>
        private void LoadAndRegister(out SoundEffect se, string str)
        {
            se = Content.Load<SoundEffect>(str);
            VocInstanceDictionary.Add(se, CreateVocalInstance(se));
        }

        /// <summary>
        /// Hooks the song-end event and loads every asset; a name missing under Content makes
        /// Content.Load throw.
        /// </summary>
        public override void Initialize()
        {
            // When a song stops while the game, not the user's own music, controls playback, move
            // on to the next in-game track; in-game songs play with IsRepeating off, so this
            // chains them one after another.
            MediaPlayer.MediaStateChanged += delegate(object sender, EventArgs e)
            {
                if (MediaPlayer.GameHasControl && MediaPlayer.State == MediaState.Stopped)
                    NextTrack();
            };

            // Four in-game songs fill musIngame indices 0 to 3, matching TrackTotal's wrap point.
            musIngame[0] = Content.Load<Song>("Audio\\Music\\track1");
            musIngame[1] = Content.Load<Song>("Audio\\Music\\track2");
            musIngame[2] = Content.Load<Song>("Audio\\Music\\track3");
            musIngame[3] = Content.Load<Song>("Audio\\Music\\track4");
            musMenu = Content.Load<Song>("Audio\\Music\\menuTrack");
            musCredits = Content.Load<Song>("Audio\\Music\\credits");
            musBossBattle = Content.Load<Song>("Audio\\Music\\bossTrack");
            
            // Cleared before registering because the content manager returns the already-loaded
            // clip for a repeated name, which Dictionary.Add would reject as a duplicate key on a
            // second run.
            VocInstanceDictionary.Clear();
            // Critter vocalizations (about to die)
            LoadAndRegister(out vocAboutToDie_Low[0], "Audio\\Critters\\atd_Low01");
            LoadAndRegister(out vocAboutToDie_Low[1], "Audio\\Critters\\atd_Low02");
            LoadAndRegister(out vocAboutToDie_Low[2], "Audio\\Critters\\atd_Low03");
            LoadAndRegister(out vocAboutToDie_Low[3], "Audio\\Critters\\atd_Low04");

            LoadAndRegister(out vocAboutToDie_No[0], "Audio\\Critters\\atd_No01");
            LoadAndRegister(out vocAboutToDie_No[1], "Audio\\Critters\\atd_No02");
            LoadAndRegister(out vocAboutToDie_No[2], "Audio\\Critters\\atd_No03");
            LoadAndRegister(out vocAboutToDie_No[3], "Audio\\Critters\\atd_No04");
            LoadAndRegister(out vocAboutToDie_No[4], "Audio\\Critters\\atd_No05");
            LoadAndRegister(out vocAboutToDie_No[5], "Audio\\Critters\\atd_No06");
            LoadAndRegister(out vocAboutToDie_No[6], "Audio\\Critters\\atd_No07");
            LoadAndRegister(out vocAboutToDie_No[7], "Audio\\Critters\\atd_No08");
            LoadAndRegister(out vocAboutToDie_No[8], "Audio\\Critters\\atd_No09");
            LoadAndRegister(out vocAboutToDie_No[9], "Audio\\Critters\\atd_No10");
            LoadAndRegister(out vocAboutToDie_No[10], "Audio\\Critters\\atd_No11");
            LoadAndRegister(out vocAboutToDie_No[11], "Audio\\Critters\\atd_No12");
            LoadAndRegister(out vocAboutToDie_No[12], "Audio\\Critters\\atd_No13");
            LoadAndRegister(out vocAboutToDie_No[13], "Audio\\Critters\\atd_No14");

            LoadAndRegister(out vocAboutToDie_Salty[0], "Audio\\Critters\\atd_Salty01");
            LoadAndRegister(out vocAboutToDie_Salty[1], "Audio\\Critters\\atd_Salty02");
            LoadAndRegister(out vocAboutToDie_Salty[2], "Audio\\Critters\\atd_Salty03");
            LoadAndRegister(out vocAboutToDie_Salty[3], "Audio\\Critters\\atd_Salty04");
            LoadAndRegister(out vocAboutToDie_Salty[4], "Audio\\Critters\\atd_Salty05");
            LoadAndRegister(out vocAboutToDie_Salty[5], "Audio\\Critters\\atd_Salty06");
            LoadAndRegister(out vocAboutToDie_Salty[6], "Audio\\Critters\\atd_Salty07");
            LoadAndRegister(out vocAboutToDie_Salty[7], "Audio\\Critters\\atd_Salty08");

            // Critter vocalizations (idle)
            LoadAndRegister(out vocIdleHappy[0], "Audio\\Critters\\h01");
            LoadAndRegister(out vocIdleHappy[1], "Audio\\Critters\\h02");
            LoadAndRegister(out vocIdleHappy[2], "Audio\\Critters\\h03");
            LoadAndRegister(out vocIdleHappy[3], "Audio\\Critters\\h04");
            LoadAndRegister(out vocIdleHappy[4], "Audio\\Critters\\h05");
            LoadAndRegister(out vocIdleHappy[5], "Audio\\Critters\\h06");
            LoadAndRegister(out vocIdleHappy[6], "Audio\\Critters\\h07");
            LoadAndRegister(out vocIdleHappy[7], "Audio\\Critters\\h08");

            LoadAndRegister(out vocIdleMorbid[0], "Audio\\Critters\\m01");
            LoadAndRegister(out vocIdleMorbid[1], "Audio\\Critters\\m02");
            LoadAndRegister(out vocIdleMorbid[2], "Audio\\Critters\\m03");
            LoadAndRegister(out vocIdleMorbid[3], "Audio\\Critters\\m04");
            LoadAndRegister(out vocIdleMorbid[4], "Audio\\Critters\\m05");
            LoadAndRegister(out vocIdleMorbid[5], "Audio\\Critters\\m06");
            LoadAndRegister(out vocIdleMorbid[6], "Audio\\Critters\\m07");
            LoadAndRegister(out vocIdleMorbid[7], "Audio\\Critters\\m08");

            // Critter vocalizations (grabbed)
            LoadAndRegister(out vocGrabbed[0], "Audio\\Critters\\grab01");
            LoadAndRegister(out vocGrabbed[1], "Audio\\Critters\\grab02");
            LoadAndRegister(out vocGrabbed[2], "Audio\\Critters\\grab03");
            LoadAndRegister(out vocGrabbed[3], "Audio\\Critters\\grab04");
            LoadAndRegister(out vocGrabbed[4], "Audio\\Critters\\grab05");
            LoadAndRegister(out vocGrabbed[5], "Audio\\Critters\\grab06");
            LoadAndRegister(out vocGrabbed[6], "Audio\\Critters\\grab07");
            LoadAndRegister(out vocGrabbed[7], "Audio\\Critters\\grab08");

            // Critter vocalizations (ungrabbed)
            LoadAndRegister(out vocUngrabbed_Sexy[0], "Audio\\Critters\\s01");
            LoadAndRegister(out vocUngrabbed_Sexy[1], "Audio\\Critters\\s02");
            LoadAndRegister(out vocUngrabbed_Sexy[2], "Audio\\Critters\\s03");
            LoadAndRegister(out vocUngrabbed_Sexy[3], "Audio\\Critters\\s04");
            LoadAndRegister(out vocUngrabbed_Sexy[4], "Audio\\Critters\\s05");
            LoadAndRegister(out vocUngrabbed_Sexy[5], "Audio\\Critters\\s06");
            LoadAndRegister(out vocUngrabbed_Sexy[6], "Audio\\Critters\\s07");
            LoadAndRegister(out vocUngrabbed_Sexy[7], "Audio\\Critters\\s08");
            LoadAndRegister(out vocUngrabbed_Sexy[8], "Audio\\Critters\\s09");
            LoadAndRegister(out vocUngrabbed_Sexy[9], "Audio\\Critters\\s10");
            LoadAndRegister(out vocUngrabbed_No[0], "Audio\\Critters\\w01");
            LoadAndRegister(out vocUngrabbed_No[1], "Audio\\Critters\\w02");
            LoadAndRegister(out vocUngrabbed_No[2], "Audio\\Critters\\w03");
            LoadAndRegister(out vocUngrabbed_No[3], "Audio\\Critters\\w04");
            LoadAndRegister(out vocUngrabbed_No[4], "Audio\\Critters\\w05");
            LoadAndRegister(out vocUngrabbed_No[5], "Audio\\Critters\\w06");
            LoadAndRegister(out vocUngrabbed_Low[0], "Audio\\Critters\\wl01");
            LoadAndRegister(out vocUngrabbed_Low[1], "Audio\\Critters\\wl02");
            LoadAndRegister(out vocUngrabbed_Low[2], "Audio\\Critters\\wl03");
            LoadAndRegister(out vocUngrabbed_Low[3], "Audio\\Critters\\wl04");
            LoadAndRegister(out vocUngrabbed_Low[4], "Audio\\Critters\\wl05");
            LoadAndRegister(out vocUngrabbed_Low[5], "Audio\\Critters\\wl06");
            // The single salty ungrabbed clip joins the pool only at the highest profanity level.
            LoadAndRegister(out vocUngrabbed_Salty01,"Audio\\Critters\\ws01");

            // Critter vocalizations (impact)
            LoadAndRegister(out vocImpact[0], "Audio\\Critters\\imp01");
            LoadAndRegister(out vocImpact[1], "Audio\\Critters\\imp02");
            LoadAndRegister(out vocImpact[2], "Audio\\Critters\\imp03");
            LoadAndRegister(out vocImpact[3], "Audio\\Critters\\imp04");
            LoadAndRegister(out vocImpact[4], "Audio\\Critters\\imp05");
            LoadAndRegister(out vocImpact[5], "Audio\\Critters\\imp06");
            LoadAndRegister(out vocImpact[6], "Audio\\Critters\\imp07");
            LoadAndRegister(out vocImpact[7], "Audio\\Critters\\imp08");
            LoadAndRegister(out vocImpact[8], "Audio\\Critters\\imp09");
            LoadAndRegister(out vocImpact[9], "Audio\\Critters\\imp10");
            LoadAndRegister(out vocImpact[10], "Audio\\Critters\\imp11");
            LoadAndRegister(out vocImpact[11], "Audio\\Critters\\imp12");
            LoadAndRegister(out vocImpact[12], "Audio\\Critters\\imp13");
            LoadAndRegister(out vocImpact[13], "Audio\\Critters\\imp14");
            LoadAndRegister(out vocImpact[14], "Audio\\Critters\\imp15");
            LoadAndRegister(out vocImpact[15], "Audio\\Critters\\imp16");
            LoadAndRegister(out vocImpact[16], "Audio\\Critters\\imp17");
            LoadAndRegister(out vocImpact[17], "Audio\\Critters\\imp18");
            LoadAndRegister(out vocImpact[18], "Audio\\Critters\\imp19");

            // Critter vocalizations (falling)
            LoadAndRegister(out vocFalling[0], "Audio\\Critters\\falling01");
            LoadAndRegister(out vocFalling[1], "Audio\\Critters\\falling02");
            LoadAndRegister(out vocFalling[2], "Audio\\Critters\\falling03");
            LoadAndRegister(out vocFalling[3], "Audio\\Critters\\falling04");

            // Critter vocalizations (onFire)
            LoadAndRegister(out vocOnFire[0], "Audio\\Critters\\fire01");
            LoadAndRegister(out vocOnFire[1], "Audio\\Critters\\fire02");
            LoadAndRegister(out vocOnFire[2], "Audio\\Critters\\fire03");
            LoadAndRegister(out vocOnFire[3], "Audio\\Critters\\fire04");

            // Misc
            //Boss battle voiceovers
            vocBossDestroyPinch = Content.Load<SoundEffect>("Audio\\Bosses\\destroyPinch");
            // Each boss voice instance loops and joins InstanceList, so it is paused when gameplay
            // ends.
            CreateNewInstance(vocBossDestroyPinch, ref vocBossDestroyPinchSE);
            vocBossBeepDisappoint = Content.Load<SoundEffect>("Audio\\Bosses\\disappoint");
            CreateNewInstance(vocBossBeepDisappoint, ref vocBossBeepDisappointSE);
            vocBossGoto = Content.Load<SoundEffect>("Audio\\Bosses\\goto");
            CreateNewInstance(vocBossGoto, ref vocBossGotoSE);
            vocBossLadyGaga = Content.Load<SoundEffect>("Audio\\Bosses\\ladygaga");
            CreateNewInstance(vocBossLadyGaga, ref vocBossLadyGagaSE);
            vocBossMutilate = Content.Load<SoundEffect>("Audio\\Bosses\\mutilate");
            CreateNewInstance(vocBossMutilate, ref vocBossMutilateSE);
            vocBossWelcome = Content.Load<SoundEffect>("Audio\\Bosses\\welcomeToDie");
            CreateNewInstance(vocBossWelcome, ref vocBossWelcomeSE);
            vocBossWelcomeSE.IsLooped = false; //the only one not to loop
            // The ow and shutting-down clips get no instance, so they can only be played as
            // one-shots.
            vocBossOw = Content.Load<SoundEffect>("Audio\\Bosses\\ow");
            vocBossDie = Content.Load<SoundEffect>("Audio\\Bosses\\shuttingDown");

            //Boss battle sound effects
            sndDrill = Content.Load<SoundEffect>("Audio\\Sound\\bossDrill2");
            sndLighter = Content.Load<SoundEffect>("Audio\\Sound\\flamethrowerPrep");

            sndMenuClick = Content.Load<SoundEffect>("Audio\\Sound\\selectClick");
            sndMenuMove = Content.Load<SoundEffect>("Audio\\Sound\\selectMove");
            sndGhostClick = Content.Load<SoundEffect>("Audio\\Sound\\ghostClick");

            sndAchievemint = Content.Load<SoundEffect>("Audio\\Sound\\achievemint");

            sndChimeGameEnd = Content.Load<SoundEffect>("Audio\\Sound\\chimeGameEnd");
            sndChimeLevelEnd = Content.Load<SoundEffect>("Audio\\Sound\\chimeLevelEnd");
            sndChimeLevelFail = Content.Load<SoundEffect>("Audio\\Sound\\chimeLevelFail");
            sndLevelUnlock = Content.Load<SoundEffect>("Audio\\Sound\\levelUnlock");
            sndTargetFlick1 = Content.Load<SoundEffect>("Audio\\Sound\\targetFlick1");

            sndBeepGreat = Content.Load<SoundEffect>("Audio\\Sound\\beepGreat");
            sndBubbleCreate = Content.Load<SoundEffect>("Audio\\Sound\\bubbleCreate");
            sndBubblePop = Content.Load<SoundEffect>("Audio\\Sound\\bubblePop");
            sndSpring = Content.Load<SoundEffect>("Audio\\Sound\\spring");
            sndButtonClickPressure = Content.Load<SoundEffect>("Audio\\Sound\\buttonClick2");
            sndOildrumGlug = Content.Load<SoundEffect>("Audio\\Sound\\oilGlug1");
            sndLiveWireSparks = Content.Load<SoundEffect>("Audio\\Sound\\sparks");

            sndBuzzsaw = Content.Load<SoundEffect>("Audio\\Sound\\buzzsaw");
            sndObjectTink1 = Content.Load<SoundEffect>("Audio\\Sound\\objectTink1");
            sndObjectThunk1 = Content.Load<SoundEffect>("Audio\\Sound\\objectThunk1");

            sndElevatorOpen = Content.Load<SoundEffect>("Audio\\Sound\\elevatorOpen");
            sndElevatorClose = Content.Load<SoundEffect>("Audio\\Sound\\elevatorClose");
            sndFireball = Content.Load<SoundEffect>("Audio\\Sound\\fireballLaunch");
            sndShockwave = Content.Load<SoundEffect>("Audio\\Sound\\shockwave");
            sndPowerupAcquired = Content.Load<SoundEffect>("Audio\\Sound\\powerupAcquired");

            // Rain starts at 0.3, and Update rescales that by the effect volume each time it
            // restarts the loop.
            sndRain = Content.Load<SoundEffect>("Audio\\Sound\\rain");
            CreateNewInstance(sndRain, ref sndRainInstance);
            sndRainInstance.Volume = 0.3f;

            // Update overrides this starting volume with the full effect volume whenever it starts
            // the buzz.
            sndZapperBuzz = Content.Load<SoundEffect>("Audio\\Sound\\zapperBuzz");
            CreateNewInstance(sndZapperBuzz, ref sndZapperBuzzSE);
            sndZapperBuzzSE.Volume = 0.3f;

            // The fan loop keeps the default volume here; Update sets 0.15 times the effect volume
            // when it starts the fan.
            sndFans = Content.Load<SoundEffect>("Audio\\Sound\\fan");
            CreateNewInstance(sndFans, ref sndFansSE);


            sndSplatter1 = Content.Load<SoundEffect>("Audio\\Sound\\spatter1");
            sndDeathSplat1 = Content.Load<SoundEffect>("Audio\\Sound\\splat1");
            sndDeathShocked = Content.Load<SoundEffect>("Audio\\sound\\critDeathShock");
            sndIgnite = Content.Load<SoundEffect>("Audio\\Sound\\fireIgnite");

            sndBreak01 = Content.Load<SoundEffect>("Audio\\Sound\\bullseyeBreak01");
            sndBreak02 = Content.Load<SoundEffect>("Audio\\Sound\\bullseyeBreak02");

            sndBombFuse = Content.Load<SoundEffect>("Audio\\Sound\\fuse");
            CreateNewInstance(sndBombFuse, ref sndBombFuseSE);

            sndHiss = Content.Load<SoundEffect>("Audio\\Sound\\hiss");

            sndOilBubbles01 = Content.Load<SoundEffect>("Audio\\Sound\\oilBubbles01");
            sndOilBubbles02 = Content.Load<SoundEffect>("Audio\\Sound\\oilBubbles02");

            sndWaterSplashLg = Content.Load<SoundEffect>("Audio\\Sound\\waterSplashLg");

            sndLaserBlast = Content.Load<SoundEffect>("Audio\\Sound\\laserBlast");
            sndLaserImpact = Content.Load<SoundEffect>("Audio\\Sound\\laserImpact");

            sndFireCrackle1 = Content.Load<SoundEffect>("Audio\\Sound\\fireCrackle1");
            CreateNewInstance(sndFireCrackle1, ref sndFireCrackleInstance);

            sndExplosion1 = Content.Load<SoundEffect>("Audio\\Sound\\explosion1");
            sndExplosion2 = Content.Load<SoundEffect>("Audio\\Sound\\explosion2");
            sndExplosion3 = Content.Load<SoundEffect>("Audio\\Sound\\explosion3");
        }

        #region Triggerable Methods

        /// <summary>
        /// Fire-and-forget play at the current effect volume; the sound gets no tracked instance
        /// and can't be stopped.
        /// </summary>
        public void PlaySound(SoundEffect sound)
        {
            sound.Play((float)VolumeSound, Pitch, Pan);
        }

        /// <summary>
        /// VolumeMod scales the effect volume, e.g. 0.9 × 0.5 = 0.45; the product is not clamped
        /// here.
        /// </summary>
        public void PlaySound(SoundEffect sound, float VolumeMod)
        {
            sound.Play((float)VolumeSound * VolumeMod, Pitch, Pan);
        }

        /// <summary>
        /// Random.Next has an exclusive upper bound: Next(0, 3) gives 0 to 2 for the three
        /// explosions, Next(0, 2) picks one of two clips, and Next(0, 1) always gives 0 for the
        /// single-clip categories. The ifs are separate, but only one can match a given value.
        /// </summary>
        public void PlaySound(SoundType type)
        {
            if (type == SoundType.Explosion)
            {
                r = CTIngame.Random.Next(0, 3);

                if (r == 0)
                    sndExplosion1.Play((float)VolumeSound, Pitch, Pan);

                else if (r == 1)
                    sndExplosion2.Play((float)VolumeSound, Pitch, Pan);

                else if (r == 2)
                    sndExplosion3.Play((float)VolumeSound, Pitch, Pan);
            }

            if (type == SoundType.BullseyeBreak)
            {
                r = CTIngame.Random.Next(0, 2);

                if (r == 0)
                    sndBreak01.Play((float)VolumeSound, Pitch, Pan);

                else
                    sndBreak02.Play((float)VolumeSound, Pitch, Pan);
            }

            if (type == SoundType.Spatter)
            {
                r = CTIngame.Random.Next(0, 1);

                if (r == 0)
                    sndSplatter1.Play((float)VolumeSound, Pitch, Pan);
            }

            if (type == SoundType.TargetFlick)
            {
                r = CTIngame.Random.Next(0, 1);

                if (r == 0)
                    sndTargetFlick1.Play((float)VolumeSound, Pitch, Pan);
            }

            if (type == SoundType.OilBubbles)
            {
                r = CTIngame.Random.Next(0, 2);

                if (r == 0)
                    sndOilBubbles01.Play((float)VolumeSound, Pitch, Pan);

                else if (r == 1)
                    sndOilBubbles02.Play((float)VolumeSound, Pitch, Pan);
            }
        }

        /// <summary>
        /// Stops the critter's current voice first, so its previous tracked line is cut off, then
        /// picks a clip by type. Tracked types play through the clip's shared instance at voice
        /// volume and pitch 0.25, and AssignVocals adds the clip's length to vocalsBeingSpoken.
        /// Falling and OnFire clear the critter's instance and fire a one-shot at pitch 0.5
        /// instead.
        /// </summary>
        public void PlayVocals(Critter critter, VocalsType type)
        {
            if (critter.Vocalization != null)
                critter.Vocalization.Stop();

            if (type == VocalsType.AboutToDie)
            {
                // Needs UpdateProfanitySettings to have run first: with an empty pool Next(0, 0)
                // returns 0, and reading element 0 then throws.
                r = CTIngame.Random.Next(0, VocList_AboutToDie.Count);
                critter.Vocalization = AssignVocals(VocList_AboutToDie[r]);
            }

            if (type == VocalsType.Grabbed)
            {
                r = CTIngame.Random.Next(0, vocGrabbed.Length);
                critter.Vocalization = AssignVocals(vocGrabbed[r]);
            }

            if (type == VocalsType.Impact)
            {
                r = CTIngame.Random.Next(0, vocImpact.Length);
                critter.Vocalization = AssignVocals(vocImpact[r]);
            }

            if (type == VocalsType.Ungrabbed)
            {
                //Now Blinking plays the high vocals
                if (critter.AnimationCurrent == critter.AnimationList["Blinking"])
                {
                    // Blinking critters draw from the profanity-filtered pool; the else branch
                    // uses the ten clips in vocUngrabbed_Sexy whatever the setting.
                    r = CTIngame.Random.Next(0, VocList_Ungrabbed.Count);
                    critter.Vocalization = AssignVocals(VocList_Ungrabbed[r]);
                }
                else
                {
                    r = CTIngame.Random.Next(0, vocUngrabbed_Sexy.Length);
                    critter.Vocalization = AssignVocals(vocUngrabbed_Sexy[r]);
                }
            }

            if (type == VocalsType.Idle)
            {
                // Counts the level objects whose Type is Critter; more than half of the original
                // count picks the happy idles and anything else picks the morbid ones, e.g. with 6
                // at the start, 4 left is happy and 3 left is morbid.
                int b = 0;
                foreach (var item in CTIngame.LevelCurrent.ListAllObjects)
                {
                    if (item.Type == typeof(Critter))
                        b++;
                }

                if (b > (CTIngame.OriginalCritterCount / 2))
                {
                    r = CTIngame.Random.Next(0, vocIdleHappy.Length);
                    critter.Vocalization = AssignVocals(vocIdleHappy[r]);
                }
                else
                {
                    r = CTIngame.Random.Next(0, vocIdleMorbid.Length);
                    critter.Vocalization = AssignVocals(vocIdleMorbid[r]);
                }
            }

            if (type == VocalsType.Falling)
            {
                r = CTIngame.Random.Next(0, vocFalling.Length);
                // Null, so the final block plays nothing and the critter holds no instance; the
                // one-shot isn't added to vocalsBeingSpoken, so it never delays idle chatter.
                critter.Vocalization = null;
                PlayVocalsOnce(vocFalling[r], 0.5f);
            }

            if (type == VocalsType.OnFire)
            {
                r = CTIngame.Random.Next(0, vocOnFire.Length);
                critter.Vocalization = null;
                PlayVocalsOnce(vocOnFire[r], 0.5f);
            }

            // Volume is set again on every play, so a change to the voice setting applies from the
            // next line spoken.
            if (critter.Vocalization != null)
            {
                critter.Vocalization.Volume = (float)VolumeVoice;
                critter.Vocalization.Pitch = 0.25f;
                critter.Vocalization.Play();
            }
        }

        /// <summary>
        /// Fire-and-forget voice clip at the given pitch; XNA pitch spans -1 to 1 octave, so 0.5
        /// raises it half an octave.
        /// </summary>
        public void PlayVocalsOnce(SoundEffect effect, float pitch)
        {
            effect.Play((float)VolumeVoice, pitch, Pan);
        }

        /// <summary>
        /// Records the clip's length in seconds, e.g. a 1,500 ms clip adds 1.5, then returns its
        /// registered instance; a clip that was never registered makes the lookup throw
        /// KeyNotFoundException.
        /// </summary>
        private SoundEffectInstance AssignVocals(SoundEffect se)
        {
            vocalsBeingSpoken.Add((float)(se.Duration.TotalMilliseconds * 0.001));
            return VocInstanceDictionary[se];
        }
        #endregion

        #region SFX Instance Handling
        /// <summary>
        /// Creates a looping instance into the caller's field and adds it to InstanceList; the
        /// instance stays silent until something calls Play.
        /// </summary>
        public void CreateNewInstance(SoundEffect sfx, ref SoundEffectInstance instance)
        {
            instance = sfx.CreateInstance();
            instance.IsLooped = true;
            InstanceList.Add(instance);
        }

        /// <summary>
        /// Voice instances keep XNA's default non-looping setting and aren't in InstanceList, so
        /// the gameplay-exit pause leaves them alone.
        /// </summary>
        public SoundEffectInstance CreateVocalInstance(SoundEffect sfx)
        {
            SoundEffectInstance instance = sfx.CreateInstance();
            return instance;
        }
        #endregion

        /// <summary>
        /// Does nothing unless in-game music is selected. It advances Track and wraps it past
        /// TrackTotal, e.g. 3 becomes 4 and then 0. The index still advances when the game lacks
        /// control or the music volume is 0, but no song starts.
        /// </summary>
        public void NextTrack()
        {
            if (MusicType == MusicType.Ingame)
            {
                Track++;
                if (Track > TrackTotal)
                    Track = 0;

                if (MediaPlayer.GameHasControl && VolumeMusic > 0)
                    MediaPlayer.Play(musIngame[Track]);
            }
        }

        /// <summary>
        /// Rebuilds both pools from scratch, so repeated calls don't duplicate entries. Level 0
        /// keeps only the "No" clips (14 and 6), above 0 adds the Low clips (18 and 12), and above
        /// 1 adds the salty clips (26 and 13). It reads CTMain.PlayerInfo without a null check, so
        /// a profile must be loaded.
        /// </summary>
        public void UpdateProfanitySettings()
        {
            VocList_AboutToDie.Clear();
            for (int i = 0; i < vocAboutToDie_No.Length; i++)
                VocList_AboutToDie.Add(vocAboutToDie_No[i]);
            if (CTMain.PlayerInfo.Profanity > 0)
                for (int i = 0; i < vocAboutToDie_Low.Length; i++)
                    VocList_AboutToDie.Add(vocAboutToDie_Low[i]);
            if (CTMain.PlayerInfo.Profanity > 1)
                for (int i = 0; i < vocAboutToDie_Salty.Length; i++)
                    VocList_AboutToDie.Add(vocAboutToDie_Salty[i]);

            VocList_Ungrabbed.Clear();
            for (int i = 0; i < vocUngrabbed_No.Length; i++)
                VocList_Ungrabbed.Add(vocUngrabbed_No[i]);
            if (CTMain.PlayerInfo.Profanity > 0)
                for (int i = 0; i < vocUngrabbed_Low.Length; i++)
                    VocList_Ungrabbed.Add(vocUngrabbed_Low[i]);
            if (CTMain.PlayerInfo.Profanity > 1)
                VocList_Ungrabbed.Add(vocUngrabbed_Salty01);
        }

        /// <summary>
        /// Per-frame flags for which ambient loops the current level objects call for.
        /// </summary>
        bool playBombFuse, playZapperBuzz, playFan;

        /// <summary>
        /// Each frame, in order: pause the loops on leaving gameplay, keep the rain going on storm
        /// levels, match the fuse, buzz and fan loops to the level's objects, run idle chatter,
        /// then pick and fade the music. oldGameState and OldMusicType are stored last for the next
        /// frame's comparisons.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Stop looping ambient sound instances when game state is not Ingame
            if (CTMain.GameState != GameState.Ingame && CTMain.GameState != GameState.Preview)
            {
                // Checking the previous state makes the pause happen once, on the frame gameplay
                // ends, not on every menu frame.
                if (oldGameState == GameState.Ingame || oldGameState == GameState.Preview)
                    foreach (SoundEffectInstance sfx in InstanceList)
                        if (sfx.State == SoundState.Playing)
                            sfx.Pause();
            }

            if (CTMain.GameState == GameState.Ingame || CTMain.GameState == GameState.Preview)
            {
                // Rain restarts only while paused or stopped, so its volume is set only at each
                // restart.
                if(CTIngame.LevelCurrent != null)
                    if (CTIngame.LevelCurrent.LevelStyle == LevelStyle.Storm)
                        if (sndRainInstance.State == SoundState.Paused || sndRainInstance.State == SoundState.Stopped)
                        {
                            sndRainInstance.Volume = 0.3f * (float)VolumeSound;
                            sndRainInstance.Play();
                        }
            }

            // Reset every frame, so a loop pauses as soon as its last object is gone or disabled.
            playBombFuse = false;
            playZapperBuzz = false;
            playFan = false;

            if (CTIngame.LevelCurrent != null)
                foreach (var item in CTIngame.LevelCurrent.ListAllObjects)
                {
                    // Bombs sound whether or not they are enabled, zappers and fans only when
                    // enabled, and any boss shield shares the zapper buzz.
                    if (item.Type == typeof(puBomb))
                        playBombFuse = true;

                    if (item.Type == typeof(Zapper))
                        if (item.Enabled == true)
                            playZapperBuzz = true;

                    if (item.Type == typeof(BossBotShield))
                        playZapperBuzz = true;

                    if (item.Type == typeof(Fan))
                        if (item.Enabled == true)
                            playFan = true;
                }

            // Each loop resumes from pause or starts from stopped when it's needed, and is paused
            // rather than stopped when it isn't; its volume is applied only at that start.
            if (playBombFuse == true)
            {
                if (sndBombFuseSE.State == SoundState.Paused || sndBombFuseSE.State == SoundState.Stopped)
                {
                    sndBombFuseSE.Volume = 1.0f * (float)VolumeSound;
                    sndBombFuseSE.Play();
                }
            }
            if (playBombFuse == false && sndBombFuseSE.State == SoundState.Playing)
                sndBombFuseSE.Pause();

            if (playZapperBuzz == true)
            {
                if (sndZapperBuzzSE.State == SoundState.Paused || sndZapperBuzzSE.State == SoundState.Stopped)
                {
                    sndZapperBuzzSE.Volume = 1.0f * (float)VolumeSound;
                    sndZapperBuzzSE.Play();
                }
            }
            if (playZapperBuzz == false && sndZapperBuzzSE.State == SoundState.Playing)
                sndZapperBuzzSE.Pause();

            if (playFan == true)
            {
                if (sndFansSE.State == SoundState.Paused || sndFansSE.State == SoundState.Stopped)
                {
                    sndFansSE.Volume = 0.15f * (float)VolumeSound;
                    sndFansSE.Play();
                }
            }
            if (playFan == false && sndFansSE.State == SoundState.Playing)
                sndFansSE.Pause();

            if (CTMain.GameState == GameState.Ingame || CTMain.GameState == GameState.Preview)
            {
                // Idle chatter runs only in ordinary single-player play with no reset prompt or
                // message box showing; while that is blocked the timer keeps its value, and
                // outside gameplay the else branch below resets it to 0.
                if (CTIngame.LevelCurrent != null && !CTIngame.LevelCurrent.SpecialLevel
                    && !CTIngame.msgResetLevel.Visible && CTIngame.LevelCurrent.RulesetType != RulesetType.Multiplayer &&
                    (CTHUD.CurrentMessageBox == null || !CTHUD.CurrentMessageBox.Visible))
                {
                    // Process all related to the idle vocalizations
                    // Decrement vocalization timers
                    if (vocalsBeingSpoken.Count > 0)
                    {
                        // Walks from the end so RemoveAt doesn't shift entries not yet visited.
                        // ElapsedGameTime.Milliseconds is the millisecond part of the frame's
                        // TimeSpan, which equals the whole frame length for frames under a second.
                        vocalsTest = vocalsBeingSpoken.Count - 1;
                        while (vocalsTest >= 0)
                        {
                            vocalsBeingSpoken[vocalsTest] -= gameTime.ElapsedGameTime.Milliseconds * 0.001f;
                            if (vocalsBeingSpoken[vocalsTest] <= 0)
                                vocalsBeingSpoken.RemoveAt(vocalsTest);
                            vocalsTest--;
                        }
                    }

                    // Counts up in seconds, e.g. a 16 ms frame adds 0.016.
                    IdleSpeakTimer += gameTime.ElapsedGameTime.Milliseconds * 0.001f;
                    // Waits during the end-of-level check and screen transitions; the timer keeps
                    // growing meanwhile, so the attempt fires on the first frame both are clear.
                    if (IdleSpeakTimer >= IdleSpeakThreshold && !CTIngame.EndLevelCheck && !CTMain.bTransitioning)
                    {
                        IdleSpeakTimer = 0f;
                        // This local r hides the field; it picks the next wait of 8, 11 or 14
                        // seconds.
                        int r = CTIngame.Random.Next(0, 3);

                        if (r == 0)
                            IdleSpeakThreshold = 8f;
                        else if (r == 1)
                            IdleSpeakThreshold = 11f;
                        else if (r == 2)
                            IdleSpeakThreshold = 14f;

                        // At most one critter speaks per attempt: the first in list order that is
                        // grounded, alive, not burning and in one of the three idle animations,
                        // and break ends the scan. If none qualifies, nothing plays until the next
                        // threshold. While a voice is still playing, the else branch shortens the
                        // wait to 2.5 seconds so the attempt comes again soon.
                        if (vocalsBeingSpoken.Count == 0)
                        {
                            foreach (LevelObject item in CTIngame.LevelCurrent.ListAllObjects)
                            {
                                if (item.Type == typeof(Critter))
                                {
                                    Critter critter = (Critter)item;

                                    if (critter.isGrounded && !critter.Dead && !critter.IsOnFire)
                                    {
                                        if (critter.AnimationCurrent == critter.AnimationList["Idle01"] 
                                            || critter.AnimationCurrent == critter.AnimationList["Idle02"]
                                            || critter.AnimationCurrent == critter.AnimationList["Idle03"])
                                        {
                                            CTMain.Audio.PlayVocals(critter, VocalsType.Idle);
                                            break;
                                        }
                                    }

                                }
                            }
                        }
                        else
                            IdleSpeakThreshold = 2.5f;
                    }
                }
            }
            else
                IdleSpeakTimer = 0f;

            #region MUSIC HANDLING
            // Because && binds tighter than ||, each state and condition pair is tested as a unit.
            // Non-boss gameplay and the campaign, trial, custom and special level menus share
            // in-game music, boss levels get boss music, and the editor stops music while editing;
            // everything else gets menu music. The gameplay tests read LevelCurrent.BossLevel
            // without a null check, so a level must be set in Ingame and Preview.
            if (CTMain.GameState == GameState.Ingame && !CTIngame.LevelCurrent.BossLevel ||
            CTMain.GameState == GameState.Preview && !CTIngame.LevelCurrent.BossLevel ||
            CTMain.GameState == GameState.MainMenu && CTMainMenu.SPCampaignMenu.Active ||
            CTMain.GameState == GameState.MainMenu && CTMainMenu.SPTrialMenu.Active ||
            CTMain.GameState == GameState.MainMenu && CTMainMenu.menuCustomLevels.Active
            || (CTMain.GameState == GameState.MainMenu) && (CTMainMenu.menuSpecialLevels.Active))
                MusicType = MusicType.Ingame;
            else if (CTMain.GameState == GameState.Ingame && CTIngame.LevelCurrent.BossLevel
                || CTMain.GameState == GameState.Preview && CTIngame.LevelCurrent.BossLevel)
                MusicType = MusicType.Boss;
            else if (CTMain.GameState == GameState.Credits)
                MusicType = MusicType.Credits;
            else if (CTMain.GameState == GameState.LevelEditor && CTLevelEditor.LevelEditorStatus == LevelEditorStatus.Editing)
                MusicType = MusicType.Stopped;
            else
                MusicType = MusicType.Menu;

            // A category change starts the fade; changing back mid-fade doesn't cancel it, and the
            // song chosen at the end follows whatever the category is at that moment.
            if (MusicType != OldMusicType)
                Transitioning = true;

            // Fades at 1.25 per second, so from 1.0 it reaches 0 in about 0.8 s, e.g. 0.02 per 16
            // ms frame, about 50 frames; outside a fade the multiplier stays at 1.
            if (Transitioning)
                VolumeMusicTransition -= 1.25f * gameTime.ElapsedGameTime.Milliseconds * 0.001f;
            else
                VolumeMusicTransition = 1.0f;


            // End of the fade: mark it complete and restore full volume so the next song starts at
            // its normal level.
            if (VolumeMusicTransition <= 0.0f)
            {
                JustCompletedTransition = true;
                VolumeMusicTransition = 1.0f;
            }

            // Non-boss gameplay gets the full music volume, and menus, boss levels and other
            // states get 0.6 of it, e.g. 0.8 × 1.0 × 0.6 = 0.48 in the menu.
            VolumeTest = (float)VolumeMusic * VolumeMusicTransition *
                ((CTMain.GameState == GameState.Ingame || CTMain.GameState == GameState.Preview) && CTIngame.LevelCurrent != null && !CTIngame.LevelCurrent.BossLevel ? 1.0f : 0.6f);

            // Because writes happen only on a change of 0.1 or more, the fade moves in steps: with
            // 0.8 last written, 0.75 is skipped and 0.7 is written. The options flag forces a
            // write after the setting changes and is cleared once used.
            if (Math.Abs(VolumeTest - VolumeOld) >= 0.1f || CTOptions.MusicVolumeUpdated)
            {
                MediaPlayer.Volume = VolumeTest;
                VolumeOld = VolumeTest;

                if (CTOptions.MusicVolumeUpdated)
                    CTOptions.MusicVolumeUpdated = false;
            }

            // Runs once per finished fade and on the first frame. Menu, boss and credits songs
            // repeat, while in-game songs don't, so the stopped handler from Initialize chains to
            // NextTrack. If the game lacks control or the music volume is 0, both flags stay set
            // and the song starts on the first frame that allows it.
            if (JustCompletedTransition && MediaPlayer.GameHasControl && VolumeMusic > 0)
            {
                if (MusicType == MusicType.Menu)
                {
                    MediaPlayer.Play(musMenu);
                    MediaPlayer.IsRepeating = true;
                }
                else if (MusicType == MusicType.Boss)
                {
                    MediaPlayer.Play(musBossBattle);
                    MediaPlayer.IsRepeating = true;
                }
                else if (MusicType == MusicType.Ingame)
                {
                    MediaPlayer.Play(musIngame[Track]);
                    MediaPlayer.IsRepeating = false;
                }
                else if (MusicType == MusicType.Credits)
                {
                    MediaPlayer.Play(musCredits);
                    MediaPlayer.IsRepeating = true;
                }
                else if (MusicType == MusicType.Stopped)
                {
                    MediaPlayer.Stop();
                }

                JustCompletedTransition = false;
                Transitioning = false;
            }
#endregion

            // Saved last, so the next frame can detect leaving gameplay and a change of music
            // category.
            oldGameState = CTMain.GameState;

            OldMusicType = MusicType;
        }
    }
}
