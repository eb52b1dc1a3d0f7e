/*
 * Draws and drives the game's on-screen overlay: score icons and counters for single-player,
 * multiplayer and special levels, floating "+1" notices, timed and persistent text messages, the
 * single current message box, the reset-level progress bar, the scrolling credits and a queue of
 * achievement pop-ups. Most of its state is static, so other screens can post messages, queue
 * achievements or swap the current message box without holding an instance. Each frame Update
 * reads the shared pad and keyboard states kept on CTMain, advances timers and answers the open
 * prompt for one or two controllers. Draw then renders everything in several SpriteBatch passes,
 * and it also counts down message display timers and drops expired messages, so message lifetimes
 * advance only while Draw runs. The constructor builds messages and credits lines from CTMain's
 * fonts, so those fonts must be loaded before this component is created.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System;
#endregion

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Overrides the XNA component hooks Initialize, LoadContent, Update and Draw; Update changes
    /// the shared flags and timers, and Draw reads them in the same frame.
    /// </summary>
    public class CTHUD : DrawableGameComponent
    {
        /// <summary>
        /// Created in Initialize with its root set to "Content"; LoadContent loads every texture
        /// through it, so Initialize has to run before LoadContent.
        /// </summary>
        ContentManager Content; // declare a content manager

        #region Shared information
        // this allows us to know when a message box is open
        public static bool MessageBoxOpen = false;
        #endregion

        #region Flags and Cheater Info
        /// <summary>
        /// Toggled by a fresh press of F inside the controller loop in Update; when it is set, Draw
        /// prints the statistics text in its second pass.
        /// </summary>
        private bool ShowFPS = false;
        /// <summary>
        /// Counts Draw calls inside the current window of about one timer unit; Draw copies it to
        /// ShowFPSframesDisplay and zeroes it when the window closes.
        /// </summary>
        private int ShowFPSframes = 0;
        private int ShowFPSframesDisplay = 0;
        /// <summary>
        /// Refreshed once per window with ParticleManager.Watch.ElapsedMilliseconds, and that is
        /// the number printed after the "FPS: " label.
        /// </summary>
        private string ShowFPSframesString = "";
        /// <summary>
        /// Sums elapsed milliseconds scaled by CTMain.GT; a window closes once it passes 1.
        /// </summary>
        private float ShowFPStimer = 0.0f;
        /// <summary>
        /// Only ever cleared here, whenever the game leaves the Ingame and Preview states.
        /// </summary>
        private int PeakParticles = 0;
        private bool showControls = false;
        /// <summary>
        /// While the pause box is up, Update writes this every frame from whether Y is held, so the
        /// overlay shows only as long as the button stays down.
        /// </summary>
        public bool ShowControls
        {
            get { return showControls; }
            set
            {
                // The click plays only when the value changes, so the per-frame writes do not
                // repeat it.
                if (showControls != value)
                {
                    CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                }

                showControls = value;
            }
        }
        /// <summary>
        /// When set, Draw lays CTMain.texTitleSafeArea over CTMain.TITLESAFEAREA at half alpha.
        /// </summary>
        public static bool ShowTitleSafeArea = false;
        /// <summary>
        /// Turns off the 2-pixel shadows under list messages and message-box text; message-box
        /// input lines keep their black shadow either way.
        /// </summary>
        public static bool MessageDropShadowsEnabled = true;
        /// <summary>
        /// Shadow colour for messages outside Ingame, Preview and LevelEditor; inside those states
        /// the shadow is solid black.
        /// </summary>
        public static Color ColorDropShadow = new Color(0, 0, 0, 48);
        #endregion

        #region Timers for some messages
        /// <summary>
        /// Counts down in Update by elapsed milliseconds times CTMain.GT; when it goes below zero
        /// it is clamped to 0 and msgSaving is hidden. A value of 0 leaves the message alone.
        /// </summary>
        public static float msgSavingTimer = 0.0f;
        /// <summary>
        /// Same countdown as msgSavingTimer, but it hides msgLoading.
        /// </summary>
        public static float msgLoadingTimer = 0.0f;
        #endregion

        #region Mostly Obsolete Fields
        // this is the position where the credits text will appear
        public Vector2 CreditsPos = Vector2.Zero;
        /// <summary>
        /// Row spacing of the credits: entry i is drawn 28 * (i + PosMod) pixels below CreditsPos,
        /// and Update uses the same 28 to decide when the last row has scrolled off.
        /// </summary>
        private Vector2 CreditsOffset = new Vector2(0f, 28f);

        /// <summary>
        /// Moved and faded by Update only while no message box is visible, and drawn by Draw only
        /// during Ingame or Preview while MessageBoxOpen is false.
        /// </summary>
        public static List<PlusOneNotice> PlusOneList = new List<PlusOneNotice>();
        private static string strPlusOne = "+1";
        /// <summary>
        /// Master list of on-screen messages; AddMessage skips entries already present, and Draw
        /// drops timed entries that are not Persistent once their display time runs out.
        /// </summary>
        public static List<Message> MessageList = new List<Message>();
        /// <summary>
        /// Update hides every listed message whenever CTMain.GameState differs from this value.
        /// </summary>
        public static GameState OldState;
        public static Message msgLoading;
        public static Message msgSaving;
        /// <summary>
        /// Backing field for CurrentMessageBox; assigning it directly would skip the visibility and
        /// MessageBoxOpen upkeep done by the setter.
        /// </summary>
        private static MessageBox currentMessageBox;
        // this is my variable to access the message box currently in use
        public static MessageBox CurrentMessageBox
        {
            // Update often hides the current box by setting Visible to false and leaving the
            // reference in place, so callers test Visible as well as null.
            get { return currentMessageBox; }
            set
            {
                // get rid of the old message box first
                if (currentMessageBox != null)
                {
                    // Hiding the outgoing box first means only one box is visible, even when the
                    // same box is assigned again.
                    currentMessageBox.Visible = false;
                }

                // replace it with my new box
                currentMessageBox = value;

                if (currentMessageBox == null)
                {
                    // Clearing the box also clears the gate flag that the input handling in Update
                    // checks before reacting to any prompt.
                    MessageBoxOpen = false;
                }
                else
                {
                    MessageBoxOpen = true;
                    currentMessageBox.Visible = true;
                    // Button images for each input line are rebuilt every time a box becomes
                    // current, since its layout may have changed while it was hidden.
                    for (int i = 0; i < currentMessageBox.Input.Length; i++)
                    {
                        currentMessageBox.Input[i].AddButtons();
                    }
                }
            }
        }

        #region Positional Vectors(ISSA LINE)
        /// <summary>
        /// Fixed title position: x 640 and y 128 pixels below the top of the title-safe area; the
        /// origin below is drawn at this point.
        /// </summary>
        public static Vector2 vecTitlePos = new Vector2(640, CTMain.TITLESAFEAREA.Y + 128);
        /// <summary>
        /// Used as the drawing origin for title textures, so vecTitlePos marks the point this
        /// origin lands on rather than the texture's corner.
        /// </summary>
        public static Vector2 vecTitleOrigin = new Vector2(256, 64);

        /// <summary>
        /// Top corners of the title-safe area, set in LoadContent; every HUD icon and score is
        /// placed relative to them.
        /// </summary>
        private Vector2 vecUpperLeft, vecUpperRight;
        /// <summary>
        /// Offset of the 2-pixel drop shadow drawn under message text.
        /// </summary>
        private Vector2 vec2 = new Vector2(2, 2);
        private Vector2 vec4 = new Vector2(4, 4);
        /// <summary>
        /// Icon offset from the upper-left corner, used by the single-player icon and the
        /// player-one multiplayer icon.
        /// </summary>
        private Vector2 vecMPIcon1 = new Vector2(32, 32);
        /// <summary>
        /// Player-two icon offset from the upper-right corner: 96 pixels left and 32 down, so the
        /// icon sits inside the safe area.
        /// </summary>
        private Vector2 vecMPIcon2 = new Vector2(-96, 32);
        /// <summary>
        /// Set once in LoadContent because the single-player score column has a fixed left edge.
        /// </summary>
        private Vector2 vecSPScore = Vector2.Zero;
        /// <summary>
        /// Recomputed every multiplayer frame in Update, because player two's score is
        /// right-aligned and its width changes with the number.
        /// </summary>
        private Vector2 vecMPScore1 = Vector2.Zero;
        private Vector2 vecMPScore2 = Vector2.Zero;
        /// <summary>
        /// Scratch result of measuring player two's score string in Update.
        /// </summary>
        private Vector2 vecCheckSize;
        // i store an amount of displayed controllers in this variable
        private int players = 1;
        #endregion

        #region Button/Lebal Textures
        // these contain the textures for the button images
        public static Texture2D btnA, btnB, btnX, btnY, btnStart, btnBack;
        public static Texture2D btnLShoulder, btnRShoulder;
        public static Texture2D btnLStick, btnRStick;
        public static Texture2D btnRTrig, btnLTrig;
        public static Texture2D btnDUp, btnDDown, btnDLeft, btnDRight;
        // Drawn only by the PC screens (CTAchievements, CTOptionsPC and their controls), which the
        // game does not construct, so they are not loaded.
        public static Texture2D[] texAchievement, texAchievementIcon;
        /// <summary>
        /// Loaded nowhere in this class, so these stay null here; see the comment above the
        /// achievement arrays.
        /// </summary>
        public static Texture2D texAchievementGlow, texAchievementLock, texDefault, texDefaultGlow, texUnavailable, texTitleAchievements,
            texTitleRemappingControls, texButtonClick, texButtonLight, texExitClick, texExitLight, texDropdownClick;
        public static Texture2D texTitleCampaign, texTitleCustomMP, texTitleCustomSP, texTitleDeleteLevel, texTitleLevelEditor;
        public static Texture2D texTitleCreateLevel, texTitleLoadLevel, texTitleNewLevel, texTitleOptions, texTitleSpecial;
        public static Texture2D texTitlePowerups, texTitleMPcustom, texTitleMPofficial, texTitleMultiplayer;
        public Texture2D texControls;
        public static Texture2D texMboxBackground, texMboxBackShadow;
        public static Texture2D texIconSP;
        public static Texture2D texIconP1, texIconP2, texIconP1mp, texIconP2mp;
        public static Texture2D texGood, texPerfect, texLock;
        public static Texture2D texArrowUp, texArrowDown, texArrowLeft, texArrowRight;
        public static Texture2D texResetBar, texAchieve_Flay, texAchieve_Rain, texAchieve_Mirror, texAchieve_Paint, texAchieve_Youth, texAchieve_Boss;
        public static Texture2D texVolume, texPurple, texFace;
        /// <summary>
        /// Array sizes must match the loads in LoadContent, which fill indexes 0 to 2 here and 0 to
        /// 5 in texInMP.
        /// </summary>
        public static Texture2D[] texInAbout = new Texture2D[3];
        public static Texture2D[] texInMP = new Texture2D[6];
        #endregion

        #region Reset Info
        /// <summary>
        /// Red fill of the reset bar; its position and height are set when a reset starts and its
        /// width grows in Update from 0 up to ResetWidth.
        /// </summary>
        public static Rectangle rectReset = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// Grows by elapsed milliseconds times CTMain.GT while the reset message is showing; the
        /// bar is full once it reaches 1.
        /// </summary>
        public static float ResetTimer = 0f;
        /// <summary>
        /// Target bar width, taken from the measured width of the reset message's text.
        /// </summary>
        public static int ResetWidth = 0;
        #endregion

        #region Color Variables
        // these are the containers for the colors that Xenon uses for fonts and such
        public static Color cWhite, cBlack, cBlue, cRed, cGray, cDarkGray, cTranslucentDim, cTranslucent, cTransparentBlack, cInvisible, cSkyBlue;
        /// <summary>
        /// All of these are assigned in the constructor, so they read as default colours until a
        /// CTHUD has been built.
        /// </summary>
        public static Color cOrange, cGold, cSalmon, cLilac, cGoldenrod, cMaroon, cObscure;
        // Used by the PC screens (CTAchievements, CTOptionsPC and their controls).
        public static Color cPink = Color.HotPink, cGrayMedium = Color.Gray;
        #endregion
        #endregion

        /// <summary>
        /// Scratch vector reused by DrawOutline and the header image in Draw so no new vector is
        /// built each frame.
        /// </summary>
        private Vector2 tempVec = new Vector2();
        /// <summary>
        /// Loop index kept as a field; 0 means player one's pad and 1 means player two's.
        /// </summary>
        private int p = 0;
        /// <summary>
        /// The pad pair examined in the current pass of the controller loop; several prompts read
        /// these, while others read CTMain.PadState or InputManager directly.
        /// </summary>
        private GamePadState gPadState;
        private GamePadState gOldPadState;
        /// <summary>
        /// Achievement pop-ups are centred horizontally in the title-safe area, 80 pixels above its
        /// bottom edge.
        /// </summary>
        Vector2 vecDisplayPos = new Vector2(CTMain.TITLESAFEAREA.Center.X, CTMain.TITLESAFEAREA.Bottom - 80);
        /// <summary>
        /// Origin for scaling the pop-up, so it grows and shrinks around this point instead of its
        /// corner.
        /// </summary>
        Vector2 vecAchievementOrigin = new Vector2(256, 64);

        /// <summary>
        /// First-in first-out list of pop-up textures; the head is the one on screen, and the same
        /// texture may be queued more than once.
        /// </summary>
        private static List<Texture2D> AchievementQueue = new List<Texture2D>();
        private static Texture2D texCurrentAchievement = null;
        /// <summary>
        /// Seconds taken to grow from scale 0 to 1, and later to shrink back down.
        /// </summary>
        private float appearTime = .25f;
        /// <summary>
        /// Seconds the pop-up stays at full scale before it shrinks.
        /// </summary>
        private float displayTime = 4f;
        /// <summary>
        /// Scale passed to Draw for the head of the queue; it stays 0 until stage 1 starts growing
        /// it.
        /// </summary>
        private float AchieveScale = 0f;

        /// <summary>
        /// Seconds into the current stage; it counts up in stages 1 and 2 and down in stage 3.
        /// </summary>
        private float timer = 0;
        /// <summary>
        /// Stage of the pop-up cycle: 0 pick the head, 1 grow, 2 hold, 3 shrink and remove.
        /// </summary>
        private int stage = 0;

        /// <summary>
        /// Scratch colour and divisor used by DrawOutline to thin each copy of a translucent
        /// outline.
        /// </summary>
        private Color testColor;
        private float fTest;

        /// <summary>
        /// Needs CTMain.Font24, CTMain.Font36 and CTMain.graphics to be ready, since it measures
        /// and stores fonts and reads the viewport height.
        /// </summary>
        public CTHUD(Game game)
            : base(game)
        {
            #region Colors
            // initialize those color variables I was talking about earlier
            cWhite = Color.White;
            cBlack = Color.Black;
            cBlue = Color.Blue;
            cRed = Color.Red;
            cGray = Color.LightGray;
            // Colours built from bytes take alpha as the last value, so cTranslucentDim is a
            // quarter alpha white, cTranslucent is half, and cObscure is three-quarter black used
            // to dim the screen behind instructions and the controls overlay.
            cDarkGray = new Color(48, 48, 48, 255);
            cTranslucentDim = new Color(255, 255, 255, 64);
            cTranslucent = new Color(255, 255, 255, 128);
            cTransparentBlack = Color.Transparent;
            cSkyBlue = Color.SkyBlue;
            cOrange = Color.Orange;
            cGold = Color.Gold;
            cSalmon = Color.Salmon;
            cLilac = new Color(255, 102, 251, 255);
            cGoldenrod = Color.LightYellow;
            cMaroon = Color.Maroon;
            cObscure = new Color(0, 0, 0, 192);
            #endregion

            #region Initial Messages

            // Created once and marked Persistent so the pruning loop in Draw never removes them;
            // the quick timers hide them instead.
            msgSaving = new Message("Saving...", CTMain.Font36, cWhite, 1f, HorizontalPosition.Left, VerticalPosition.Bottom);
            msgSaving.Persistent = true;
            // Registered straight away so both are in MessageList before any screen can show them.
            AddMessage(msgSaving);

            msgLoading = new Message("Loading...", CTMain.Font36, cWhite, 1f, HorizontalPosition.Left, VerticalPosition.Bottom);
            msgLoading.Persistent = true;
            AddMessage(msgLoading);

            #endregion

            #region Credits Text

            // The left column of paired credits starts 320 pixels in from the left edge.
            CreditsText.LeftIndent = 320f;
            // The right column is set so that a name as wide as the measured one ends 320 pixels
            // from the right edge; for a screen right edge of 1280 and a name 150 pixels wide,
            // 1280 - 320 - 150 = 810.
            CreditsText.RightIndent = CTMain.SCREENAREA.Right - CreditsText.LeftIndent - CTMain.Font24.MeasureString("Sam Rivers").X;

            // The results are not kept; Draw reads the credits back only through
            // CreditsText.CreditsList, index by index, so the order of these calls is the order on
            // screen.
            new CreditsText("Cute Things Dying Violently", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText("Copyright 2011 Sam Rivers", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText("www.studio.example", HorizontalPosition.Center, CTMain.Font24);
            // The boolean overload is used between groups of named lines, each call taking one row
            // of spacing in the list order.
            new CreditsText(true);

            new CreditsText("Concept and Writing", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Programming", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Critter Design", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Ingame Art and Layout", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Voices", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Box Art", HorizontalPosition.Left, CTMain.Font24);

            // Draw places entry i at row i + PosMod. The six role lines are entries 4 to 9 and
            // these six names entries 10 to 15, so the -6 offset puts each name on the same row as
            // its role, in the right-hand column.
            new CreditsText("Sam Rivers", HorizontalPosition.Right, CTMain.Font24, -6);
            new CreditsText("Sam Rivers", HorizontalPosition.Right, CTMain.Font24, -6);
            new CreditsText("Sam Rivers", HorizontalPosition.Right, CTMain.Font24, -6);
            new CreditsText("Sam Rivers", HorizontalPosition.Right, CTMain.Font24, -6);
            new CreditsText("Sam Rivers", HorizontalPosition.Right, CTMain.Font24, -6);
            new CreditsText("Chris Rivers", HorizontalPosition.Right, CTMain.Font24, -6);

            new CreditsText("Featuring music by Jamie Holt of Lantern Audio", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText("Copyright 2011 Jamie Holt", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText("Check out the rest of his work at: soundcloud.com/jamie-holt", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);

            new CreditsText("Sound Effects purchased from", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText("Sound-Effect.com and SoundDogs.com", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText(true);
            new CreditsText(true);

            new CreditsText("Additional Sound Effects courtesy of:", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText(true);
            new CreditsText("Sound Fox", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Tomas", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Echo Lab Inc.", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("BlueK", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Remy Lane", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Kai Brook", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Tarvelo", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);

            new CreditsText("Xbox 360 Controller and Button imagery is courtesy of", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText("Rob/Pixelite at buttons.example", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText(true);

            new CreditsText("Royalty free fonts courtesy of Fontmaster.com", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText(true);

            new CreditsText("Promo and UI blood designs are thanks to the work of", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText("Noel M. Carter at design.example", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);

            new CreditsText("Alpha and Beta testing thanks to:", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText(true);
            new CreditsText("Chris", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Tess", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Dad", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Ruth", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Pat K.", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Glen", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Owen", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Neil", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Ivo", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Luke", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Meera", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("My fellow XNA developers at the App Hub", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);

            new CreditsText("Special thanks to Mark Ellis and Toni Reyes", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText("for organizing the Indie Games Summer Uprising!", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText(true);
            new CreditsText("A huge shout out to Gabe Norris at reviews.example", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText("for advice, testing, and the idea to make the Special Levels!", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText(true);
            new CreditsText("A ton of thanks to Nina Alvarez and Felix Brandt", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText("for some last minute language and translation assistance!", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);

            new CreditsText("Special mention:", HorizontalPosition.Center, CTMain.Font24);
            new CreditsText(true);
            new CreditsText("Eenie", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Meenie", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Minie", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Moe", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Ray", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Peter", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Egon", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Winston", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Billy Joe", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Mike", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Tre", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Picker", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Grinner", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Lover", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Sinner", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Joker", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Smoker", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Midnight Toker", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("hodor", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Hodor", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("HODOR", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("HODOR!!!", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Death", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("War", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Famine", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Pestilence", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Frank", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Joe", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Hank", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Dean", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Rosencrantz", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Guildenstern", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Vladimir", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Estragon", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Sloth", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Greed", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Envy", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Wrath", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Lust", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Gluttony", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Pride", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Paul", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("John", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("George", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Ringo", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("d'Artagnan", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Athos", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Porthos", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText("Aramis", HorizontalPosition.Left, CTMain.Font24);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);
            new CreditsText(true);

            new CreditsText("Thanks for playing!", HorizontalPosition.Center, CTMain.Font24);

            // The credits start just below the bottom of the viewport, so they scroll up into view
            // instead of appearing on screen.
            CreditsPos.X = 0;
            CreditsPos.Y = CTMain.graphics.GraphicsDevice.Viewport.Height;

            #endregion

            // Called here so the content manager exists before LoadContent runs.
            Initialize();
        }

        public override void Initialize()
        {
            // Uses the game's service container to reach the graphics device service that texture
            // loading needs.
            Content = new ContentManager(Game.Services);
            Content.RootDirectory = "Content";

            base.Initialize();
        }

        protected override void LoadContent()
        {
            // The controls overlay; Draw centres it on screen with an origin of (512, 256).
            texControls = Content.Load<Texture2D>("Textures\\HUD\\controls");


            #region Load Texture2Ds

            btnA = Content.Load<Texture2D>("Textures\\Buttons\\button_a");
            btnB = Content.Load<Texture2D>("Textures\\Buttons\\button_b");
            btnX = Content.Load<Texture2D>("Textures\\Buttons\\button_x");
            btnY = Content.Load<Texture2D>("Textures\\Buttons\\button_y");
            btnStart = Content.Load<Texture2D>("Textures\\Buttons\\button_start");
            btnBack = Content.Load<Texture2D>("Textures\\Buttons\\button_back");

            btnLShoulder = Content.Load<Texture2D>("Textures\\Buttons\\bumper_left");
            btnRShoulder = Content.Load<Texture2D>("Textures\\Buttons\\bumper_right");

            btnLStick = Content.Load<Texture2D>("Textures\\Buttons\\stick_left");
            btnRStick = Content.Load<Texture2D>("Textures\\Buttons\\stick_right");

            btnRTrig = Content.Load<Texture2D>("Textures\\Buttons\\trigger_right");
            btnLTrig = Content.Load<Texture2D>("Textures\\Buttons\\trigger_left");

            btnDUp = Content.Load<Texture2D>("Textures\\Buttons\\dpad_up");
            btnDDown = Content.Load<Texture2D>("Textures\\Buttons\\dpad_down");
            btnDLeft = Content.Load<Texture2D>("Textures\\Buttons\\dpad_left");
            btnDRight = Content.Load<Texture2D>("Textures\\Buttons\\dpad_right");

            texTitleCampaign = Content.Load<Texture2D>("Textures\\HUD\\titleCampaign");
            texTitleCustomMP = Content.Load<Texture2D>("Textures\\HUD\\titleCustomMP");
            texTitleCustomSP = Content.Load<Texture2D>("Textures\\HUD\\titleCustomSP");

            texTitleCreateLevel = Content.Load<Texture2D>("Textures\\HUD\\titleCreateLevel");
            texTitleDeleteLevel = Content.Load<Texture2D>("Textures\\HUD\\titleDeleteLevel");
            texTitleLevelEditor = Content.Load<Texture2D>("Textures\\HUD\\titleLevelEditor");
            texTitleLoadLevel = Content.Load<Texture2D>("Textures\\HUD\\titleLoadLevel");
            texTitleNewLevel = Content.Load<Texture2D>("Textures\\HUD\\titleNewLevel");
            texTitleOptions = Content.Load<Texture2D>("Textures\\HUD\\titleOptions");
            texTitleSpecial = Content.Load<Texture2D>("Textures\\HUD\\titleSpecial");

            texTitlePowerups = Content.Load<Texture2D>("Textures\\HUD\\titlePowerups");
            texTitleMPcustom = Content.Load<Texture2D>("Textures\\HUD\\titleMPcustom");
            texTitleMPofficial = Content.Load<Texture2D>("Textures\\HUD\\titleMPofficialLevels");
            texTitleMultiplayer = Content.Load<Texture2D>("Textures\\HUD\\titleMultiplayer");


            texResetBar = Content.Load<Texture2D>("Textures\\HUD\\resetBar");


            texInAbout[0] = Content.Load<Texture2D>("Textures\\HUD\\iAbout01");
            texInAbout[1] = Content.Load<Texture2D>("Textures\\HUD\\iAbout02");
            texInAbout[2] = Content.Load<Texture2D>("Textures\\HUD\\iAbout03");
            texInMP[0] = Content.Load<Texture2D>("Textures\\HUD\\iMP");
            texInMP[1] = Content.Load<Texture2D>("Textures\\HUD\\iMP02");
            texInMP[2] = Content.Load<Texture2D>("Textures\\HUD\\iMP03");
            texInMP[3] = Content.Load<Texture2D>("Textures\\HUD\\iMP04");
            texInMP[5] = Content.Load<Texture2D>("Textures\\HUD\\iMP05");
            texInMP[4] = Content.Load<Texture2D>("Textures\\HUD\\iMP06");
            texMboxBackground = Content.Load<Texture2D>("Textures\\HUD\\mboxBackground");
            texMboxBackShadow = Content.Load<Texture2D>("Textures\\HUD\\mboxBackgroundShadow");



            texIconSP = Content.Load<Texture2D>("Textures\\HUD\\sp_p1icon");
            texIconP1 = Content.Load<Texture2D>("Textures\\HUD\\mp_p1icon");
            texIconP2 = Content.Load<Texture2D>("Textures\\HUD\\mp_p2icon");
            texIconP1mp = Content.Load<Texture2D>("Textures\\HUD\\p1icon");
            texIconP2mp = Content.Load<Texture2D>("Textures\\HUD\\p2icon");


            texGood = Content.Load<Texture2D>("Textures\\HUD\\sp_Complete");
            texPerfect = Content.Load<Texture2D>("Textures\\HUD\\sp_Perfect");
            texLock = Content.Load<Texture2D>("Textures\\HUD\\sp_Lock");

            texArrowUp = Content.Load<Texture2D>("Textures\\HUD\\arrowUp");
            texArrowDown = Content.Load<Texture2D>("Textures\\HUD\\arrowDown");
            texArrowLeft = Content.Load<Texture2D>("Textures\\HUD\\arrowLeft");
            texArrowRight = Content.Load<Texture2D>("Textures\\HUD\\arrowRight");

            texAchieve_Boss = Content.Load<Texture2D>("Textures\\HUD\\achieve_Boss");
            texAchieve_Flay = Content.Load<Texture2D>("Textures\\HUD\\achieve_Flay");
            texAchieve_Rain = Content.Load<Texture2D>("Textures\\HUD\\achieve_Rain");
            texAchieve_Youth = Content.Load<Texture2D>("Textures\\HUD\\achieve_Youth");
            texAchieve_Mirror = Content.Load<Texture2D>("Textures\\HUD\\achieve_Mirror");
            texAchieve_Paint = Content.Load<Texture2D>("Textures\\HUD\\achieve_Paint");

            texPurple = Content.Load<Texture2D>("Textures\\purple");
            texFace = Content.Load<Texture2D>("Textures\\whiteFace");
            texVolume = Content.Load<Texture2D>("Textures\\volume");

            // Both corners come from the title-safe area, so HUD placement follows whatever
            // CTMain.TITLESAFEAREA holds when content is loaded.
            vecUpperLeft = new Vector2(CTMain.TITLESAFEAREA.X, CTMain.TITLESAFEAREA.Y);
            vecUpperRight = new Vector2(CTMain.TITLESAFEAREA.Right, CTMain.TITLESAFEAREA.Y);

            // The single-player score sits 96 pixels right of the icon offset and is centred
            // vertically on a point 64 pixels below the safe top. With a safe area starting at
            // (64, 36) and a digit 40 pixels tall, the score is drawn at (192, 80).
            vecSPScore = new Vector2(vecUpperLeft.X + vecMPIcon1.X + 96, vecUpperLeft.Y + vecMPIcon1.Y + 32 - CTMain.Font36.MeasureString("0").Y / 2);
            #endregion
            base.LoadContent();
        }

        /// <summary>
        /// A message already on the list is not added again, so a timed message that was taken
        /// off when it expired can be put back each time it shows.
        /// </summary>
        public static void AddMessage(Message msg)
        {
            if (!MessageList.Contains(msg)) MessageList.Add(msg);
        }

        public override void Update(GameTime gameTime)
        {
            // A fresh press of W flips CTIngame.AtDOL; the previous keyboard state keeps a held
            // key from flipping it every frame.
            if (CTMain.KeyState.IsKeyDown(Keys.W) && !CTMain.OldKeyState.IsKeyDown(Keys.W))
            {
                CTIngame.AtDOL = !CTIngame.AtDOL;
            }

            #region Message Box Handling and Message Updates

            #region Saving Indicator Code
            // Runs every frame while the storage handler reports a save in progress.
            if (StorageHandler.IsSaving)
            {
                new Message("Saving...", CTMain.Font24, cWhite, 0, HorizontalPosition.Left, VerticalPosition.Bottom);
            }
            #endregion
            if (CurrentMessageBox != null)
            {
                // Seeing either missing-device box marks that storage was not found, so a later
                // retry from the options screen can report a late detection.
                if (CurrentMessageBox == StorageHandler.mboxDeviceNotDetected || CurrentMessageBox == StorageHandler.mboxDeviceRemoved)
                {
                    StorageHandler.DidntDetectStorage = true;
                }
            }

            if (CTMain.GameState != GameState.Options)
            {
                // A retry flag left over from the options screen is dropped as soon as the game is
                // anywhere else.
                if (StorageHandler.TriedNewDetectStorage)
                {
                    StorageHandler.TriedNewDetectStorage = false;
                }
            }
            if (CTMain.GameState == GameState.Options)
            {
                if (StorageHandler.DidntDetectStorage && StorageHandler.TriedNewDetectStorage)
                {
                    // The late-detection box only takes over when no other box is showing, and
                    // both flags are cleared so it appears once per retry.
                    if (CurrentMessageBox == null || (CurrentMessageBox != null && !CurrentMessageBox.Visible))
                    {
                        CurrentMessageBox = StorageHandler.mboxLateStorageDetect;
                        StorageHandler.DidntDetectStorage = false;
                        StorageHandler.TriedNewDetectStorage = false;
                    }
                }
            }
            #endregion
            #region Achievement Queue
            UpdateAchievementQueue(gameTime);
            #endregion
            #region Credits Text Position

            if (CTMain.GameState == GameState.Credits)
            {
                // Scrolls the credits up 48 pixels per second of game time; a 16-millisecond frame
                // moves them about 0.77 pixels.
                CreditsPos.Y -= 48f * gameTime.ElapsedGameTime.Milliseconds * 0.001f;

                // The credits end once the row after the last entry has passed the top, or on a
                // fresh B or Back press. With 130 entries that bottom lies 28 * 131 = 3668 pixels
                // below CreditsPos, so starting from a 720-pixel viewport the roll takes about
                // (720 + 3668) / 48 ≈ 91 seconds.
                if (CreditsPos.Y + CreditsOffset.Y * (CreditsText.CreditsList.Count + 1) < 0 ||
                    CTMain.PadState.IsButtonDown(Buttons.B) && !CTMain.OldPadState.IsButtonDown(Buttons.B) ||
                    CTMain.PadState.IsButtonDown(Buttons.Back) && !CTMain.OldPadState.IsButtonDown(Buttons.Back))
                {
                    // Returns to the main menu with a fade and puts the credits back below the
                    // screen for next time.
                    CTMainMenu.SPCampaignMenu.Active = true;
                    CTMain.GameState = GameState.MainMenu;
                    CTMain.bTransitioning = true;
                    CTMain.TransitionStage = TransitionType.FadeIn;
                    CreditsPos.X = 0;
                    CreditsPos.Y = CTMain.graphics.GraphicsDevice.Viewport.Height;
                    // Leaving early skips the rest of Update, including base.Update, for this
                    // frame.
                    return;
                }
            }

            #endregion
            #region When in Multiplayer

            if (CTIngame.LevelCurrent != null &&
                CTIngame.LevelCurrent.RulesetType == RulesetType.Multiplayer)
            {
                if (CTMain.GameState == GameState.Preview || CTMain.GameState == GameState.Ingame)
                {
                    // Player one's score uses the same fixed column as the single-player score.
                    vecMPScore1.X = vecUpperLeft.X + vecMPIcon1.X + 96;
                    vecCheckSize = CTMain.Font36.MeasureString(CTIngame.LevelCurrent.Ruleset.Tracker_P2Saves.ToString());
                    // Both scores share one y, centred on a point 64 pixels below the safe top,
                    // using the height of player two's measured score.
                    vecMPScore1.Y = vecMPScore2.Y = vecUpperLeft.Y + vecMPIcon1.Y + 32 - vecCheckSize.Y / 2;
                    // Player two's score is right-aligned so it ends 32 pixels left of the
                    // player-two icon; its measured width is subtracted from that point.
                    vecMPScore2.X = vecUpperRight.X + vecMPIcon2.X - 32 - vecCheckSize.X;
                }
            }
            #endregion
            #region Quick Message Timers
            if (msgSavingTimer > 0)
            {
                // Quick timers count down in the same scaled units used elsewhere, not in plain
                // seconds.
                msgSavingTimer -= gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (msgSavingTimer < 0)
                {
                    msgSavingTimer = 0;
                    msgSaving.Visible = false;
                }
            }
            if (msgLoadingTimer > 0)
            {
                msgLoadingTimer -= gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (msgLoadingTimer < 0)
                {
                    msgLoadingTimer = 0;
                    msgLoading.Visible = false;
                }
            }
            #endregion
            #region Plus One Movement
            // "+1" notices freeze while a message box is visible, and also while the reset message
            // is showing or does not exist.
            if (CurrentMessageBox == null || CurrentMessageBox != null && !CurrentMessageBox.Visible)
            {
                if (CTIngame.msgResetLevel != null && !CTIngame.msgResetLevel.Visible)
                {
                    // Walks backwards so that RemoveAt on an expired notice does not skip the one
                    // after it.
                    for (int i = PlusOneList.Count - 1; i >= 0; i--)
                    {
                        // Each notice drifts by its MovementAmount scaled by the elapsed time, and
                        // its Timer grows the same way.
                        PlusOneList[i].Position += PlusOneList[i].MovementAmount * (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                        PlusOneList[i].Timer += (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                        if (PlusOneList[i].Timer > 1f)
                        {
                            // After one timer unit the alpha falls linearly from 255: at Timer 1.5
                            // it is 127.5, and at 2 the notice is removed.
                            PlusOneList[i].Alpha = (1f - (PlusOneList[i].Timer - 1f)) * 255f;
                        }
                        MathHelper.Clamp(PlusOneList[i].Alpha, 0, 255);
                        if (PlusOneList[i].Timer >= 2f)
                        {
                            PlusOneList[i] = null;
                            PlusOneList.RemoveAt(i);
                        }
                    }
                }
            }
            #endregion
            #region Message Institutions
            // MessageBoxOpen is worked out again each frame, because boxes are often closed
            // through Visible without going through the setter.
            if (CurrentMessageBox == null || (CurrentMessageBox != null && !CurrentMessageBox.Visible))
            {
                MessageBoxOpen = false;
            }
            // While the reset message is up the gate is forced shut, so no prompt reacts to input
            // during the reset countdown.
            if (CTIngame.msgResetLevel != null && CTIngame.msgResetLevel.Visible)
            {
                MessageBoxOpen = false;
            }

            #endregion
            #region Cheaty Information

            // The particle peak is only meaningful during play, so it is zeroed on every other
            // screen.
            if (CTMain.GameState != GameState.Ingame && CTMain.GameState != GameState.Preview)
            {
                if (PeakParticles != 0)
                {
                    PeakParticles = 0;
                }
            }
            // Hiding every message on a state change keeps text from the previous screen from
            // showing on the new one.
            if (CTMain.GameState != OldState)
            {

                foreach (Message msgCheck in MessageList)
                {
                    msgCheck.Visible = false;
                }
            }
            #endregion

            // if we're in multiplayer, then we need to have two controllers to test for input.
            // we'll start off by assuming we're in singleplayer though
            if ((CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.RulesetType == RulesetType.Multiplayer) ||
                CTMultiplayerMenu.menuMultiplayer.Active)
            {
                players = 2;
            }
            else
            {
                players = 1;
            }

            #region For Loop for Controller Checks
            // this loop cycles through the controllers available and checks them for any input
            for (p = 0; p < players; p++)
            {
                #region Check Buttons
                // first we need to define the state of the controller we're checking
                gPadState = (p == 0 ? CTMain.PadState : CTMain.PadState2);
                gOldPadState = (p == 0 ? CTMain.OldPadState : CTMain.OldPadState2);

                // Check to see if the message box is currently open or not
                if (MessageBoxOpen && CurrentMessageBox != null)
                {
                    // is the message box the instructions?
                    if (CurrentMessageBox.Prompt == MessageBoxPrompt.Instructions)
                    {
                        // is the a button pressed?
                        if (InputManager.CheckButtons(Buttons.A, PlayerCheck.OneOrTwo) ||
                            CTMain.KeyState.IsKeyDown(Keys.E) && !CTMain.OldKeyState.IsKeyDown(Keys.E))
                        {
                            // play a button click
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            // Called after each handled press here and in the other prompt
                            // branches.
                            InputManager.StoreInputStates();
                            CurrentMessageBox.TexCurrentImage += 1;

                            // if we've gone PAST the maximum amount of instructions, close the instructions
                            if (CurrentMessageBox.TexCurrentImage >= CurrentMessageBox.TexInstructionsHeader.Length)
                            {
                                CurrentMessageBox.TexCurrentImage = 0;
                                CurrentMessageBox.Visible = false;
                            }
                        }

                        // is the b button pressed?
                        if (InputManager.CheckButtons(Buttons.B, PlayerCheck.OneOrTwo) ||
                            CTMain.KeyState.IsKeyDown(Keys.Escape) && !CTMain.OldKeyState.IsKeyDown(Keys.Escape))
                        {
                            // play a button click
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            InputManager.StoreInputStates();

                            // B pages backwards, and going back from the first page closes the
                            // instructions and leaves the page at 0.
                            CurrentMessageBox.TexCurrentImage -= 1;

                            // if we've gone before the first instruction, close the instructions
                            if (CurrentMessageBox.TexCurrentImage < 0)
                            {
                                CurrentMessageBox.TexCurrentImage = 0;
                                CurrentMessageBox.Visible = false;
                            }
                        }

                        // is the back button pressed?
                        if (InputManager.CheckButtons(Buttons.Back, PlayerCheck.OneOrTwo))
                        {
                            // close the instructions
                            CurrentMessageBox.TexCurrentImage = 0;
                            CurrentMessageBox.Visible = false;

                            // play a button click
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            InputManager.StoreInputStates();
                        }
                    }

                    // is the message box asking if we want to delete something?
                    if (CurrentMessageBox.Prompt == MessageBoxPrompt.OkayAndDelete)
                    {
                        // did the a button get pressed or the 'e' key was pressed?
                        if (gPadState.IsButtonDown(Buttons.A) && !gOldPadState.IsButtonDown(Buttons.A) ||
                            CTMain.KeyState.IsKeyDown(Keys.E) && !CTMain.OldKeyState.IsKeyDown(Keys.E))
                        {
                            // play a button click
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);

                            // A keeps every open InfoPoint in the level and just closes it.
                            CurrentMessageBox.Visible = false;


                            // Finds info points by comparing each object's Type with
                            // typeof(InfoPoint) before casting.
                            for (int i = CTIngame.LevelCurrent.ListAllObjects.Count - 1; i >= 0; i--)
                            {
                                if (CTIngame.LevelCurrent.ListAllObjects[i].Type == typeof(InfoPoint))
                                {
                                    InfoPoint IPcast = (InfoPoint)CTIngame.LevelCurrent.ListAllObjects[i];
                                    if (IPcast.Open)
                                    {
                                        IPcast.Open = false;
                                    }
                                }
                            }
                        }

                        // did the b button get pressed or the 'x' key was pressed?
                        if (gPadState.IsButtonDown(Buttons.B) && !gOldPadState.IsButtonDown(Buttons.B) ||
                            CTMain.KeyState.IsKeyDown(Keys.X) && !CTMain.OldKeyState.IsKeyDown(Keys.X))
                        {
                            // play a button click
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            CurrentMessageBox.Visible = false;

                            // Walks backwards so RemoveAt does not skip the next object.
                            for (int i = CTIngame.LevelCurrent.ListAllObjects.Count - 1; i >= 0; i--)
                            {
                                if (CTIngame.LevelCurrent.ListAllObjects[i].Type == typeof(InfoPoint))
                                {
                                    InfoPoint IPcast = (InfoPoint)CTIngame.LevelCurrent.ListAllObjects[i];
                                    if (IPcast.Open)
                                    {
                                        IPcast.Open = false;

                                        IPcast = null;
                                        // TotalObjects is kept in step with the list by
                                        // decrementing it for each removal.
                                        CTIngame.LevelCurrent.ListAllObjects.RemoveAt(i);
                                        CTIngame.LevelCurrent.TotalObjects--;
                                    }
                                }
                            }
                        }
                    }

                    // is the message box a simple okay prompt?
                    if (CurrentMessageBox.Prompt == MessageBoxPrompt.Okay && CurrentMessageBox != CTLevelEditor.mboxLevelEditorInfo)
                    {
                        // did the a button get pressed or the 'e' key was pressed?
                        if (gPadState.IsButtonDown(Buttons.A) && !gOldPadState.IsButtonDown(Buttons.A) ||
                            CTMain.KeyState.IsKeyDown(Keys.E) && !CTMain.OldKeyState.IsKeyDown(Keys.E))
                        {
                            // play a button click
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            // remove the message so we can continue
                            CurrentMessageBox.Visible = false;
                            // Sets MessageReceived for whatever is waiting on this box.
                            CurrentMessageBox.MessageReceived = true;

                            InputManager.StoreInputStates();
                        }
                    }

                    // The whole branch reads only player one's buttons, and the Guide must be
                    // hidden so a press meant for the system overlay is not taken as an answer.
                    if (CurrentMessageBox.Prompt == MessageBoxPrompt.YesAndNo)
                    {
                        // Only the late sign-in box does the loading below when A is pressed.
                        if (InputManager.CheckButtons(Buttons.A, PlayerCheck.One) && !Guide.IsVisible && CurrentMessageBox == CTMain.mboxLateSignIn)
                        {
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            // The level list is loaded only if none exists yet, so a list already
                            // in memory is kept.
                            if (CTLevelEditor.LLContainer == null)
                            {
                                CTLevelEditor.LLContainer = StorageHandler.LoadLevelList();
                            }

                            CTMain.PlayerInfo = StorageHandler.LoadPlayerInfo();
                            CTMainMenu.NotifySpecialLevelUnlock = CTMain.PlayerInfo.Notice_AchievemintFirstTime;
                            // An empty results list is padded to 60 zero entries so indexes into
                            // it exist.
                            if (CTMain.PlayerInfo.PlayerBestResults.Count == 0)
                            {
                                for (int i = 0; i < 60; i++)
                                {
                                    CTMain.PlayerInfo.PlayerBestResults.Add(0);
                                }
                            }
                            // Special-level scores start as six "N/A" strings when none are
                            // stored.
                            if (CTMain.PlayerInfo.SpecialScores.Count == 0)
                            {
                                for (int i = 0; i < 6; i++)
                                {
                                    CTMain.PlayerInfo.SpecialScores.Add("N/A");
                                }
                            }
                            // Slot 1 reading "N/A" or "0:00" counts as no result: its best time
                            // goes to 99999 seconds so any real run beats it, and its text is
                            // normalised to "N/A".
                            if (CTMain.PlayerInfo.SpecialScores[1] == "N/A" || CTMain.PlayerInfo.SpecialScores[1] == "0:00")
                            {
                                CTMain.PlayerInfo.Special_SawsSeconds = 99999;
                                CTMain.PlayerInfo.SpecialScores[1] = "N/A";
                            }
                            CTMain.PlayerBestResults = CTMain.PlayerInfo.PlayerBestResults;
                            // Adds every stored best result onto CTMain.PlayerCrittersSaved rather
                            // than setting it, so the total includes whatever it already held.
                            for (int i = 0; i < CTMain.PlayerInfo.PlayerBestResults.Count; i++)
                            {
                                CTMain.PlayerCrittersSaved += CTMain.PlayerBestResults[i];
                            }

                            // Multiplayer power-up defaults are written only the first time, and
                            // the flag is set so later loads keep the player's own settings.
                            if (!CTMain.PlayerInfo.MP_ChangedSettings)
                            {
                                CTMain.PlayerInfo.MP_ChangedSettings = true;
                                CTMain.PlayerInfo.MP_Powerups[0] = 1;
                                CTMain.PlayerInfo.MP_Powerups[1] = 3;
                                CTMain.PlayerInfo.MP_Powerups[2] = 3;
                                CTMain.PlayerInfo.MP_Powerups[3] = 2;
                                CTMain.PlayerInfo.MP_Powerups[4] = 3;
                                CTMain.PlayerInfo.MP_Powerups[5] = 2;
                                CTMain.PlayerInfo.MP_Powerups[6] = 3;
                                CTMain.PlayerInfo.MP_Powerups[7] = 2;
                            }


                            // Both menus are told their custom level lists changed so they rebuild
                            // them.
                            CTMainMenu.customLevelsUpdated = true;
                            CTMultiplayerMenu.customLevelsUpdated = true;
                            CurrentMessageBox.Visible = false;
                        }

                        if (InputManager.CheckButtons(Buttons.B, PlayerCheck.One) && !Guide.IsVisible)
                        {
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            CurrentMessageBox.Visible = false;
                        }
                        // Runs every frame this prompt is up, whether or not a button was pressed.
                        InputManager.StoreInputStates();
                    }

                    // Unlike the other prompts this one always reads player one's pad, even on the
                    // second pass of the loop.
                    if (CurrentMessageBox.Prompt == MessageBoxPrompt.BuyAndCancel)
                    {
                        // did the x button get pressed or the 'x' key was pressed?
                        if (CTMain.PadState.IsButtonDown(Buttons.X) && !CTMain.OldPadState.IsButtonDown(Buttons.X) ||
                            CTMain.KeyState.IsKeyDown(Keys.X) && !CTMain.OldKeyState.IsKeyDown(Keys.X))
                        {
                            // play a button click
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);

                            if (!Guide.IsVisible)
                            {
                                // The marketplace opens only for a signed-in player one whose
                                // privileges allow purchases; anyone else is shown the can't-buy
                                // box instead.
                                if (Gamer.SignedInGamers[CTMain.IndexP1] != null &&
                                    Gamer.SignedInGamers[CTMain.IndexP1].Privileges.AllowPurchaseContent)
                                {
                                    Guide.ShowMarketplace(CTMain.IndexP1);
                                    // close the messsage box
                                    CurrentMessageBox.Visible = false;
                                }
                                else
                                {
                                    CurrentMessageBox.Visible = false;
                                    // Going through the setter hides the buy box and shows the new
                                    // one with its buttons.
                                    CurrentMessageBox = StorageHandler.mboxCant_BuyGame;
                                }
                            }

                            InputManager.StoreInputStates();
                        }

                        if (CTMain.PadState.IsButtonDown(Buttons.B) && !CTMain.OldPadState.IsButtonDown(Buttons.B) ||
                            CTMain.KeyState.IsKeyDown(Keys.Escape) && !CTMain.OldKeyState.IsKeyDown(Keys.Escape))
                        {
                            // play a button click
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);

                            CurrentMessageBox.Visible = false;

                            InputManager.StoreInputStates();

                            // Cancelling on the level with this exact name while in trial mode
                            // starts the level-end flow instead of returning to play.
                            if (CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.Name == "Fighty Fighty Boss Pwns")
                                if (Guide.IsTrialMode)
                                {
                                    CTMain.bTransitionFirst = true;
                                    CTIngame.EndLevelCheck = true;
                                }
                        }
                    }

                    // is the message box the pause menu?
                    if (CurrentMessageBox.Prompt == MessageBoxPrompt.Paused)
                    {
                        // is the y button pressed on either controller?
                        if (CTMain.PadState.IsButtonDown(Buttons.Y) ||
                            (CTMain.Player2Active && CTMain.PadState2.IsButtonDown(Buttons.Y)))
                        {
                            // bring up the controls
                            ShowControls = true;
                        }
                        else
                        {
                            // guess not
                            ShowControls = false;
                        }
                    }
                }
                #endregion

                #region Show FPS?

                // A fresh F press flips the statistics display and clears its counters so the
                // first window starts fresh.
                if (CTMain.KeyState.IsKeyDown(Keys.F) && !CTMain.OldKeyState.IsKeyDown(Keys.F))
                {
                    ShowFPS = !ShowFPS;
                    ShowFPSframes = 0;
                    ShowFPStimer = 0;
                    ShowFPSframesDisplay = 0;
                }
                #endregion

                #region Cancelling Buttons
                // has the b button been pushed?

                if (InputManager.CheckButtons(Buttons.B, PlayerCheck.OneOrTwo) && CurrentMessageBox != null && CurrentMessageBox.Visible)
                {
                    if (CurrentMessageBox == CTIngame.mboxPause && !Guide.IsVisible)
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        // get rid of the blockade window
                        CurrentMessageBox = null;

                        // then get rid of the pause message...
                        CTIngame.mboxPause.Visible = false;

                        InputManager.StoreInputStates();
                    }


                }
                #endregion

                #region Start Button / Pause menu
                // Opens or closes the pause box on a fresh Start or Tab press. It opens on its own
                // when the Guide is showing, when pad one disconnects, or when pad two disconnects
                // during a multiplayer level.
                if (gPadState.IsButtonDown(Buttons.Start) && !gOldPadState.IsButtonDown(Buttons.Start) ||
                        CTMain.KeyState.IsKeyDown(Keys.Tab) && !CTMain.OldKeyState.IsKeyDown(Keys.Tab) ||
                        Guide.IsVisible ||
                        !CTMain.PadState.IsConnected && CTMain.OldPadState.IsConnected && !CTIngame.mboxPause.Visible ||
                        !CTMain.PadState2.IsConnected && CTMain.OldPadState2.IsConnected && !CTIngame.mboxPause.Visible && CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.RulesetType == RulesetType.Multiplayer)
                {

                    // Pausing is only possible during play or preview, and not while the level is
                    // ending, the elevator has left, a transition runs, or the everything-died or
                    // special-complete message shows.
                    if (CTMain.GameState == GameState.Preview || CTMain.GameState == GameState.Ingame)
                    {
                        if (!CTIngame.EndLevelCheck && !CTIngame.LevelCurrent.Ruleset.Tracker_ElevatorDeparted && !CTMain.bTransitioning && !CTIngame.msgEverythingDied.Visible && !CTIngame.msgSpecialComplete.Visible)
                        {
                            InputManager.StoreInputStates();

                            // is the pause menu closed?
                            if (!CTIngame.mboxPause.Visible && !CTIngame.msgResetLevel.Visible)
                            {
                                // open the message box plz
                                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                                CurrentMessageBox = CTIngame.mboxPause;
                                CTIngame.mboxPause.Visible = true;
                                // On a boss level the boss's threat voice is paused with the game.
                                if (CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.BossLevel)
                                {
                                    if (BossBot.ActiveBot != null && BossBot.ActiveBot.vocThreat != null)
                                    {
                                        BossBot.ActiveBot.vocThreat.Pause();
                                    }
                                }
                            }
                            // or should we close it?
                            else if (!Guide.IsVisible)
                            {
                                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                                // get rid of the open textbox gate flag
                                CurrentMessageBox = null;

                                // then get rid of the pause message...
                                CTIngame.mboxPause.Visible = false;
                            }
                        }
                    }
                }
                #endregion

                #region Reset Level
                // were both shoulder buttons held or the 'r' key pushed?
                if (gPadState.IsButtonDown(Buttons.LeftShoulder) && gPadState.IsButtonDown(Buttons.RightShoulder) ||
                    CTMain.KeyState.IsKeyDown(Keys.R) && !CTMain.OldKeyState.IsKeyDown(Keys.R))
                {
                    // are we in singleplayer ingame or are we in the test preview mode?
                    if (CTMain.GameState == GameState.Ingame || CTMain.GameState == GameState.Preview)
                    {
                        // is the pause menu already open?
                        if (CurrentMessageBox != null && CurrentMessageBox == CTIngame.mboxPause && !CTIngame.msgResetLevel.Visible)
                        {
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            // Single-player levels are reloaded from the source the player last
                            // picked: 0 the default campaign load, 1 special, 2 custom. Any other
                            // value schedules nothing.
                            if (CTIngame.LevelCurrent.RulesetType == RulesetType.Singleplayer && CTMain.GameState == GameState.Ingame)
                            {
                                if (CTMainMenu.menuLastActive == 0)
                                {
                                    StorageHandler.ScheduleLoadLevel(CTIngame.LevelCurrent.Name);
                                }
                                else if (CTMainMenu.menuLastActive == 1)
                                {
                                    StorageHandler.ScheduleLoadLevel(CTIngame.LevelCurrent.Name, LoadLevelType.Special, false);
                                }
                                else if (CTMainMenu.menuLastActive == 2)
                                {
                                    StorageHandler.ScheduleLoadLevel(CTIngame.LevelCurrent.Name, LoadLevelType.Custom, false);
                                }
                            }
                            // Multiplayer levels reload from the campaign when source 0 was
                            // picked, otherwise from custom levels. Preview schedules nothing
                            // because it is rebuilt from the editor copy later.
                            if (CTIngame.LevelCurrent.RulesetType == RulesetType.Multiplayer && CTMain.GameState == GameState.Ingame)
                            {
                                if (CTMultiplayerMenu.selectedSource == 0)
                                {
                                    StorageHandler.ScheduleLoadLevel(CTIngame.LevelCurrent.Name, LoadLevelType.Campaign, true);
                                }
                                else
                                {
                                    StorageHandler.ScheduleLoadLevel(CTIngame.LevelCurrent.Name, LoadLevelType.Custom, true);
                                }
                            }
                            // The red bar goes just under the reset message's text, 32 pixels
                            // tall, and starts empty.
                            rectReset.X = (int)CTIngame.msgResetLevel.Position.X;
                            rectReset.Y = (int)(CTIngame.msgResetLevel.Position.Y + CTIngame.msgResetLevel.Font.MeasureString(CTIngame.msgResetLevel.Text).Y);
                            rectReset.Height = 32;
                            rectReset.Width = 0;
                            // The bar is full once it reaches the width of the reset message's
                            // text.
                            ResetWidth = (int)CTIngame.msgResetLevel.Font.MeasureString(CTIngame.msgResetLevel.Text).X;
                            CTIngame.msgResetLevel.Visible = true;
                            CTIngame.mboxPause.Visible = false;
                            // The pause box is hidden and the gate dropped so the reset countdown
                            // can run.
                            MessageBoxOpen = false;

                        }
                    }

                }

                #endregion

                #region Back to Main Menu

                // is the escape key or the back button pressed on the controller?
                if (gPadState.IsButtonDown(Buttons.Back) && !gOldPadState.IsButtonDown(Buttons.Back) ||
                    CTMain.KeyState.IsKeyDown(Keys.Escape))
                {
                    if (CTMain.GameState == GameState.Ingame || CTMain.GameState == GameState.Preview)
                    {
                        if (CurrentMessageBox != null && CurrentMessageBox == CTIngame.mboxPause)
                        {
                            // play a button click
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            CTIngame.EndLevelCheck = true;
                            // get rid of the open textbox gate flag
                            CurrentMessageBox = null;

                            // then get rid of the pause message...
                            CTIngame.mboxPause.Visible = false;
                        }

                    }

                }
                #endregion
            }
            #endregion

            #region ResetBar

            if (CTIngame.msgResetLevel != null)
            {
                if (CTIngame.msgResetLevel.Visible)
                {
                    // Advances only while the reset message is visible.
                    ResetTimer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT; // get your normalized real-world time and add it to this timer

                    // The fill is ResetTimer times the full width: with ResetWidth 300 and
                    // ResetTimer 0.5 it is 150 pixels, and it is capped at 300.
                    rectReset.Width = (int)((ResetTimer / 1f) * (float)ResetWidth); // update the fill size for the red bar
                    if (rectReset.Width >= ResetWidth) // if the red bar is filled, reset it to full
                    {
                        rectReset.Width = ResetWidth;
                    }

                    if (rectReset.Width >= ResetWidth)
                    {
                        // A full bar waits until the scheduled level can be taken, or goes ahead
                        // at once in preview; until then it stays full and this test repeats every
                        // frame.
                        if (StorageHandler.ReadyToRetrieveLevel || CTMain.GameState == GameState.Preview)
                        {
                            rectReset.Width = 0; // reset fill size
                            CurrentMessageBox = null; // clear the open messagebox
                            CTIngame.msgResetLevel.Visible = false; // clear the reset message
                            CTIngame.mboxPause.Visible = false;
                            ResetTimer = 0; // clear the timer
                            CTMain.CTIngame.UsedAimingTools = false;
                            if (CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.BossLevel)
                            {
                                if (BossBot.ActiveBot != null && BossBot.ActiveBot.vocThreat != null)
                                {
                                    BossBot.ActiveBot.vocThreat.Stop();
                                }
                            }
                            // Unbinds texture slots 0 to 10 on the device, 11 slots, so none of
                            // the old level's textures stays bound while the level is replaced.
                            for (int i = 0; i <= 10; i++)
                            {
                                CTMain.graphics.GraphicsDevice.Textures[i] = null;
                            }
                            CTIngame.texLight_Mask = null;
                            // The old level's items are cleared before the new level is built.
                            CTIngame.JunkExistingLevelItems();

                            // in the preview, rebuild the level from the editor's copy
                            if (CTMain.GameState == GameState.Preview)
                            {
                                CTIngame.LevelCurrent = new Level();
                                // Preview restarts from a clone of the editor's level, so edits in
                                // the editor are not changed by play.
                                CTIngame.LevelCurrent = CTLevelEditor.LevelCurrent.Clone();
                                CTIngame.Activate();
                            }
                            else if (CTMain.GameState == GameState.Ingame)
                            {
                                // we'll make a new level instance
                                CTIngame.LevelCurrent = new Level();

                                // lets load that stuff in...
                                StorageHandler.RetrieveLevelSP(ref CTIngame.LevelCurrent);

                                // A missing level or one with an empty name counts as a failed
                                // load: every sub-menu is turned off and the game returns to the
                                // main menu.
                                if (CTIngame.LevelCurrent == null || (CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.Name == ""))
                                {
                                    CTMainMenu.menuCustomLevels.Active = false;
                                    CTMainMenu.menuSpecialLevels.Active = false;
                                    CTMainMenu.SPTrialMenu.Active = false;
                                    CTMainMenu.SPCampaignMenu.Active = false;
                                    CTMultiplayerMenu.menuMultiplayer.Active = false;
                                    CTMain.GameState = GameState.MainMenu;
                                    CTMainMenu.MainMenu.Active = true;
                                }
                                else
                                {
                                    CTIngame.Activate();
                                }
                            }
                            CTIngame.texLight_Mask = null;
                        }
                    }
                }
            }
            #endregion

            base.Update(gameTime); // do the update bit that the baseclass does
        }

        /// <summary>
        /// Also sets the player's first-time notice flag; duplicates are queued and shown again.
        /// </summary>
        public static void QueueAchievement(Texture2D texture)
        {
            CTMain.PlayerInfo.Notice_AchievemintFirstTime = true;
            AchievementQueue.Add(texture);
        }

        /// <summary>
        /// Shows one queued achievement at a time. Each entry spends a frame in stage 0, 0.25 s
        /// growing, 4 s holding and 0.25 s shrinking, about 4.5 s in all, before the next one
        /// starts. Timing here uses plain seconds, not CTMain.GT.
        /// </summary>
        private void UpdateAchievementQueue(GameTime gameTime)
        {
            if (AchievementQueue.Count == 0)
            {
                texCurrentAchievement = null;
            }
            if (AchievementQueue.Count > 0)
            {
                if (stage == 0)
                {
                    texCurrentAchievement = AchievementQueue[0];
                    stage = 1;
                }
                else if (stage == 1)
                {
                    timer += (gameTime.ElapsedGameTime.Milliseconds) * .001f;
                    // Scale grows linearly: with 16-millisecond frames, after 8 frames timer is
                    // 0.128 and scale 0.512.
                    AchieveScale = timer / appearTime;
                    if (timer >= appearTime)
                    {
                        timer = 0f;
                        AchieveScale = 1.0f;
                        stage = 2;
                        // The sound plays once, when the pop-up first reaches full size.
                        CTMain.Audio.PlaySound(AudioManager.sndAchievemint);
                    }
                }
                else if (stage == 2)
                {
                    timer += (gameTime.ElapsedGameTime.Milliseconds) * .001f;
                    if (timer >= displayTime)
                    {
                        // Stage 3 counts down from appearTime so timer / appearTime shrinks from 1
                        // back to 0.
                        timer = appearTime;
                        stage = 3;
                    }
                }
                else if (stage == 3)
                {
                    timer -= (gameTime.ElapsedGameTime.Milliseconds) * .001f;
                    AchieveScale = timer / appearTime;
                    if (timer <= 0f)
                    {
                        timer = 0f;
                        AchieveScale = 0f;
                        texCurrentAchievement = null;
                        // Removing the head lets the next queued texture start at stage 0 on the
                        // following frame.
                        AchievementQueue.RemoveAt(0);
                        stage = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Kept as fields so the statistics line reuses strings and only refreshes the numbers once
        /// per window.
        /// </summary>
        private static string strParticlesActive = "0";
        private static string strParticlesMsg = "\nParticles Active: ";
        private static string strFPS = "FPS: ";

        /// <summary>
        /// Draws in several SpriteBatch passes: immediate HUD scores, then messages, boxes,
        /// credits, reset bar and statistics, then separate passes for the saving and loading
        /// indicators and the achievement pop-up, so later passes appear on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            #region Draw Level Ruleset Textures

            if (CTMain.bTransitioning || CTIngame.EndLevelCheck)
            {
                // During a transition or level end the fourth argument, CTMain.stReadFromBuffer1,
                // is used as the depth-stencil state, so HUD sprites are drawn under that stencil
                // setting.
                CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, CTMain.BlendStateNonPremultiplied, null, CTMain.stReadFromBuffer1, null);
            }
            else
            {
                CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, CTMain.BlendStateNonPremultiplied);
            }

            if (CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.RulesetType == RulesetType.Singleplayer)
            {
                // Special levels draw their own score and timers further down instead of the
                // critter count.
                if (!CTIngame.LevelCurrent.SpecialLevel)
                {
                    if (CTMain.GameState == GameState.Preview || CTMain.GameState == GameState.Ingame)
                    {
                        // draw the P1 icon
                        CTMain.SpriteBatch.Draw(texIconSP, vecUpperLeft + vecMPIcon1, Ruleset.sp_IconWhite);
                        // The outline goes down first and the white text over it, so the text
                        // reads on any background.
                        DrawOutline(CTMain.Font36, CTIngame.LevelCurrent.Ruleset.Tracker_strCrittersSaved, vecSPScore, Ruleset.sp_IconBlack, 1);
                        CTMain.SpriteBatch.DrawString(CTMain.Font36, CTIngame.LevelCurrent.Ruleset.Tracker_strCrittersSaved, vecSPScore, Ruleset.sp_IconWhite);
                        // When aiming tools were used, the penalty text is drawn beside the score
                        // in red, offset by the ruleset's penalty vector.
                        if (CTMain.CTIngame.UsedAimingTools)
                        {
                            DrawOutline(CTMain.Font36, CTIngame.LevelCurrent.Ruleset.Tracker_strToolUsePenalty, vecSPScore + CTIngame.LevelCurrent.Ruleset.vecToolUsePenalty, Ruleset.sp_IconBlack, 1);
                            CTMain.SpriteBatch.DrawString(CTMain.Font36, CTIngame.LevelCurrent.Ruleset.Tracker_strToolUsePenalty, vecSPScore + CTIngame.LevelCurrent.Ruleset.vecToolUsePenalty, Ruleset.sp_IconRed);

                        }
                    }
                }
            }

            if (CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.RulesetType == RulesetType.Multiplayer)
            {
                if (CTMain.GameState == GameState.Preview || CTMain.GameState == GameState.Ingame)
                {
                    // draw the P1 icon
                    CTMain.SpriteBatch.Draw(texIconP1mp, vecUpperLeft + vecMPIcon1, Ruleset.mp_P1IconWhite);

                    // draw the P2 icon
                    CTMain.SpriteBatch.Draw(texIconP2, vecUpperRight + vecMPIcon2, Ruleset.mp_P2IconWhite);

                    DrawOutline(CTMain.Font36, CTIngame.LevelCurrent.Ruleset.Tracker_strP1Saves, vecMPScore1, Ruleset.mp_P1IconBlack, 1);
                    CTMain.SpriteBatch.DrawString(CTMain.Font36, CTIngame.LevelCurrent.Ruleset.Tracker_strP1Saves, vecMPScore1, Ruleset.mp_P1IconWhite);

                    DrawOutline(CTMain.Font36, CTIngame.LevelCurrent.Ruleset.Tracker_strP2Saves, vecMPScore2, Ruleset.mp_P2IconBlack, 1);
                    CTMain.SpriteBatch.DrawString(CTMain.Font36, CTIngame.LevelCurrent.Ruleset.Tracker_strP2Saves, vecMPScore2, Ruleset.mp_P2IconWhite);

                    #region This Whole Section Wasn't Even Done Until After The Game Shipped
                    // Levels scored by time show the total time in the larger font as well as both
                    // players' saves.
                    if (CTIngame.LevelCurrent.Ruleset.mp_TimerNotScore)
                    {
                        DrawOutline(CTMain.Font48, CTIngame.LevelCurrent.Ruleset.mp_strTotalTime, CTIngame.LevelCurrent.Ruleset.mp_TimerPosition, cBlack, 1);
                        CTMain.SpriteBatch.DrawString(CTMain.Font48, CTIngame.LevelCurrent.Ruleset.mp_strTotalTime, CTIngame.LevelCurrent.Ruleset.mp_TimerPosition, cWhite);
                    }
                    #endregion
                }
            }

            #region Special Level Interface

            if (CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.SpecialLevel)
            {
                // check for score
                if (CTIngame.LevelCurrent.Ruleset.Special_ScoreEnable)
                {
                    DrawOutline(CTMain.Font48, CTIngame.LevelCurrent.Ruleset.Special_strScore, CTIngame.LevelCurrent.Ruleset.Special_vecScore, cBlack, 1);
                    CTMain.SpriteBatch.DrawString(CTMain.Font48, CTIngame.LevelCurrent.Ruleset.Special_strScore, CTIngame.LevelCurrent.Ruleset.Special_vecScore, cWhite);
                }

                // outline for timers
                if (CTIngame.LevelCurrent.Ruleset.Special_TimerLongEnabled) // is the 0:00? timer enabled
                {
                    // Minutes and seconds joined with the ruleset's colon string.
                    DrawOutline(CTMain.Font48, CTIngame.LevelCurrent.Ruleset.Special_strMinutes + CTIngame.LevelCurrent.Ruleset.mp_strColon + CTIngame.LevelCurrent.Ruleset.Special_strSeconds, CTIngame.LevelCurrent.Ruleset.Special_vecTimer, cBlack, 1);
                    CTMain.SpriteBatch.DrawString(CTMain.Font48, CTIngame.LevelCurrent.Ruleset.Special_strMinutes + CTIngame.LevelCurrent.Ruleset.mp_strColon + CTIngame.LevelCurrent.Ruleset.Special_strSeconds, CTIngame.LevelCurrent.Ruleset.Special_vecTimer, cWhite);
                }
                if (CTIngame.LevelCurrent.Ruleset.Special_TimerShortEnabled) // is the 0:00:00? timer enabled
                {
                    // Seconds and tenths share the same position as the longer timer, so a level
                    // would enable only one of the two.
                    DrawOutline(CTMain.Font48, CTIngame.LevelCurrent.Ruleset.Special_strSeconds + CTIngame.LevelCurrent.Ruleset.mp_strColon + CTIngame.LevelCurrent.Ruleset.Special_strTenths, CTIngame.LevelCurrent.Ruleset.Special_vecTimer, cBlack, 1);
                    CTMain.SpriteBatch.DrawString(CTMain.Font48, CTIngame.LevelCurrent.Ruleset.Special_strSeconds + CTIngame.LevelCurrent.Ruleset.mp_strColon + CTIngame.LevelCurrent.Ruleset.Special_strTenths, CTIngame.LevelCurrent.Ruleset.Special_vecTimer, cWhite);
                }
            }
            #endregion

            if (CTMain.GameState == GameState.Ingame || CTMain.GameState == GameState.Preview)
            {
                // "+1" notices are hidden while a message box is open; they are also frozen then,
                // as Update does not move them.
                if (!MessageBoxOpen)
                {
                    foreach (PlusOneNotice pon in PlusOneList)
                    {
                        // The outline is two pixels out on each diagonal, wider than the one-pixel
                        // outline on scores.
                        DrawOutline(CTMain.Font48, strPlusOne, pon.Position, pon.ColorBack, 2);
                        CTMain.SpriteBatch.DrawString(CTMain.Font48, strPlusOne, pon.Position, pon.ColorFront);
                    }
                }
            }
            #endregion

            CTMain.SpriteBatch.End();




            // check to see if we're in a transition scene or not
            if (CTMain.bTransitioning)
            {
                // The second pass is deferred, and during a transition it uses the same stencil
                // state as the first pass.
                CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, CTIngame.BlendStateAlphaBlend, null, CTMain.stReadFromBuffer1, null);
            }
            else
            {
                CTMain.SpriteBatch.Begin();
            }
            #region Draw Message Boxes
            // The box is hidden while the controls overlay shows, because both use the screen
            // centre.
            if (CurrentMessageBox != null && CurrentMessageBox.Visible && !ShowControls)
            {
                // Instruction pages darken the whole screen behind the box first.
                if (CurrentMessageBox.Prompt == MessageBoxPrompt.Instructions)
                {
                    CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, CTMain.SCREENAREA, CTHUD.cObscure);
                }
                CTMain.SpriteBatch.Draw(CTHUD.texMboxBackShadow, CurrentMessageBox.DrawRectangleBack, CTHUD.cTranslucent);
                CTMain.SpriteBatch.Draw(CTHUD.texMboxBackground, CurrentMessageBox.DrawRectangleFront, CTHUD.cWhite);

                if (CurrentMessageBox.TexInstructionsHeader != null)
                {
                    if (CurrentMessageBox.TexInstructionsHeader.Length > 0)
                    {
                        tempVec.X = CurrentMessageBox.DrawRectangleFront.X;
                        tempVec.Y = CurrentMessageBox.DrawRectangleFront.Y;
                        // Draws the current page at the box's top-left corner; Update keeps
                        // TexCurrentImage inside the array.
                        CTMain.SpriteBatch.Draw(CurrentMessageBox.TexInstructionsHeader[CurrentMessageBox.TexCurrentImage], tempVec, CTHUD.cWhite);
                    }
                }


                // Making the box's messages visible here means they show as soon as the box is
                // drawn, even if they were hidden when the box was set.
                if (CurrentMessageBox.MultipleMessages)
                {
                    for (int m = 0; m < CurrentMessageBox.Messages.Length; m++)
                    {
                        if (!CurrentMessageBox.Messages[m].Visible)
                        {
                            CurrentMessageBox.Messages[m].Visible = true;
                        }
                    }
                }
                else
                {
                    if (!CurrentMessageBox.Message.Visible)
                    {
                        CurrentMessageBox.Message.Visible = true;
                    }
                }

                #region Draw PMB Input Strings
                for (int m = 0; m < CurrentMessageBox.Input.Length; m++)
                {
                    if (!CurrentMessageBox.Input[m].Visible)
                    {
                        CurrentMessageBox.Input[m].Visible = true;
                    }
                }
                #endregion
            }
            #endregion

            #region Draw All Messages Loaded
            // Messages are drawn on every screen except during play while a transition or level
            // end is in progress.
            if ((CTMain.GameState != GameState.Ingame && CTMain.GameState != GameState.Preview) || (!CTMain.bTransitioning && !CTIngame.EndLevelCheck))
            {
                // The message list is hidden behind an open box, during menu transitions and while
                // the controls overlay shows.
                if (CurrentMessageBox == null || CurrentMessageBox != null && !CurrentMessageBox.Visible)
                {
                    if (!CTMain.MenuTransitioning && !showControls)
                    {
                        foreach (Message msg in MessageList)
                        {
                            #region Visibility Check
                            // ResetVisibility is a one-shot request: it hides the message and
                            // clears itself.
                            if (msg.ResetVisibility)
                            {
                                msg.ResetVisibility = false;
                                msg.Visible = false;
                            }
                            #endregion

                            if (msg.Visible)
                            {
                                // Button images are added once per message and the flag keeps it
                                // that way.
                                if (!msg.ButtonsAdded)
                                {
                                    msg.AddButtons();
                                    msg.ButtonsAdded = true;
                                }

                                if (MessageDropShadowsEnabled && !msg.OutlineEnabled)
                                {
                                    // The shadow is drawn 2 pixels down and right, in black during
                                    // play and in the editor and in the faint shadow colour in
                                    // menus.
                                    CTMain.SpriteBatch.DrawString(msg.Font, msg.Text, msg.Position + vec2, ((CTMain.GameState == GameState.Ingame || CTMain.GameState == GameState.Preview || CTMain.GameState == GameState.LevelEditor) ? CTHUD.cBlack : CTHUD.ColorDropShadow));
                                }

                                if (msg.OutlineEnabled)
                                {
                                    DrawOutline(msg);
                                }

                                // Button images are drawn after the text so they sit on top of it.
                                CTMain.SpriteBatch.DrawString(msg.Font, msg.Text, msg.Position, msg.DrawColor);
                                #region This section was actually written after it shipped..
                                foreach (ButtonMsgInfo bmi in msg.ButtonList)
                                {
                                    CTMain.SpriteBatch.Draw(bmi.Texture, bmi.Position, Color.White);
                                }
                                #endregion
                            }
                        }
                    }
                }
                // Box text is drawn after the message list so it appears over any listed message.
                if (CurrentMessageBox != null && CurrentMessageBox.Visible && !ShowControls)
                {
                    if (CurrentMessageBox.MultipleMessages)
                    {
                        for (int i = 0; i < CurrentMessageBox.Messages.Length; i++)
                        {
                            if (MessageDropShadowsEnabled)
                            {
                                CTMain.SpriteBatch.DrawString(CurrentMessageBox.Messages[i].Font, CurrentMessageBox.Messages[i].Text, CurrentMessageBox.Messages[i].Position + vec2, CTHUD.cBlack);
                            }
                            CTMain.SpriteBatch.DrawString(CurrentMessageBox.Messages[i].Font, CurrentMessageBox.Messages[i].Text, CurrentMessageBox.Messages[i].Position, CurrentMessageBox.Messages[i].Color);
                            #region This section was actually written after it shipped..
                            foreach (ButtonMsgInfo bmi in CurrentMessageBox.Messages[i].ButtonList)
                            {
                                CTMain.SpriteBatch.Draw(bmi.Texture, bmi.Position, Color.White);
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        if (MessageDropShadowsEnabled)
                        {
                            CTMain.SpriteBatch.DrawString(CurrentMessageBox.Message.Font, CurrentMessageBox.Message.Text, CurrentMessageBox.Message.Position + vec2, CTHUD.cBlack);
                        }
                        CTMain.SpriteBatch.DrawString(CurrentMessageBox.Message.Font, CurrentMessageBox.Message.Text, CurrentMessageBox.Message.Position, CurrentMessageBox.Message.Color);
                        #region This section was actually written after it shipped..
                        foreach (ButtonMsgInfo bmi in CurrentMessageBox.Message.ButtonList)
                        {
                            CTMain.SpriteBatch.Draw(bmi.Texture, bmi.Position, Color.White);
                        }
                        #endregion
                    }

                    // Input lines always get a black shadow; their button images are added the
                    // first time they are drawn, if the setter has not already done so.
                    for (int i = 0; i < CurrentMessageBox.Input.Length; i++)
                    {
                        CTMain.SpriteBatch.DrawString(CurrentMessageBox.Input[i].Font, CurrentMessageBox.Input[i].Text, CurrentMessageBox.Input[i].Position + vec2, CTHUD.cBlack);
                        CTMain.SpriteBatch.DrawString(CurrentMessageBox.Input[i].Font, CurrentMessageBox.Input[i].Text, CurrentMessageBox.Input[i].Position, CurrentMessageBox.Input[i].Color);
                        if (!CurrentMessageBox.Input[i].ButtonsAdded)
                        {
                            CurrentMessageBox.Input[i].AddButtons();
                            CurrentMessageBox.Input[i].ButtonsAdded = true;
                        }
                        #region This section was actually written after it shipped..
                        foreach (ButtonMsgInfo bmi in CurrentMessageBox.Input[i].ButtonList)
                        {
                            CTMain.SpriteBatch.Draw(bmi.Texture, bmi.Position, Color.White);
                        }
                        #endregion
                    }
                }

                // The controls overlay dims the screen and centres the controls texture, drawn
                // last in this block so it covers the rest.
                if (ShowControls)
                {
                    CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, CTMain.SCREENAREA, CTHUD.cObscure);
                    CTMain.SpriteBatch.Draw(texControls, CTIngame.vecCenterScreen, null, cWhite, 0f, new Vector2(512, 256), 1f, SpriteEffects.None, 0);
                }
            #endregion
            }

            #region Messages which need a display timer
            // Timed messages count down here, so they only expire on frames where Draw runs, even
            // while hidden behind a box.
            foreach (Message msg in MessageList)
            {
                if (msg.Visible && msg.TimerActive)
                {
                    msg.DisplayTime -= (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                    if (msg.DisplayTime <= 0)
                    {
                        msg.Visible = false;
                    }
                }
            }
            #endregion

            if (CTMain.GameState == GameState.Credits)
            {
                for (int i = 0; i < CreditsText.CreditsList.Count; i++)
                {
                    // Each credits line is placed at CreditsPos plus its own position plus 28
                    // pixels per row, with its PosMod added to its index.
                    CTMain.SpriteBatch.DrawString(CTMain.Font24, CreditsText.CreditsList[i].Text, CreditsPos + CreditsText.CreditsList[i].Position + CreditsOffset * (i + CreditsText.CreditsList[i].PosMod), cWhite);
                }
            }

            #region Reset Bar
            if (CTIngame.msgResetLevel != null)
            {
                if (CTIngame.msgResetLevel.Visible)
                {
                    // The red fill goes under the bar texture, which is drawn at the fill's
                    // top-left corner so it frames the growing red area.
                    CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectReset, CTHUD.cRed);
                    CTMain.SpriteBatch.Draw(texResetBar, new Vector2(rectReset.X, rectReset.Y), CTHUD.cWhite);
                }
            }
            #endregion

            #region Removing messages from the master list
            // messages which need a display timer
            if (MessageList.Count > 0)
            {
                // Walks backwards so RemoveAt keeps the remaining indexes valid; only timed
                // messages that are not Persistent and whose time has run out are removed.
                for (int i = MessageList.Count - 1; i >= 0; i--)
                {
                    if (MessageList[i].TimerActive && !MessageList[i].Persistent)
                    {
                        if (MessageList[i].DisplayTime <= 0)
                        {
                            // reset that text!
                            MessageList[i] = null;
                            MessageList.RemoveAt(i);
                        }
                    }
                }
            }
            #endregion

            #region Cheatery
            if (ShowFPS)
            {
                ShowFPSframes++;
                ShowFPStimer += (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                // Once a window passes one timer unit the frame count is stored and the printed
                // numbers are refreshed.
                if (ShowFPStimer > 1f)
                {
                    ShowFPSframesDisplay = ShowFPSframes;
                    ShowFPSframes = 0;
                    ShowFPStimer = 0f;
                    ShowFPSframesString = ParticleManager.Watch.ElapsedMilliseconds.ToString();
                    strParticlesActive = ParticleManager.TotalParticlesActive.ToString();
                }
                // The numbers come from strings refreshed once per window, so they stay the same
                // between refreshes.
                CTMain.SpriteBatch.DrawString(CTMain.Font36, strFPS + ShowFPSframesString + strParticlesMsg + strParticlesActive, CTIngame.vec64, CTHUD.cWhite);
            }
            if (ShowTitleSafeArea)
            {
                CTMain.SpriteBatch.Draw(CTMain.texTitleSafeArea, CTMain.TITLESAFEAREA, CTHUD.cTranslucent);
            }
            #endregion
            CTMain.SpriteBatch.End();

            #region Saving Indicator
            // During transitions the saving and loading indicators get their own default pass so
            // they show even though the message list is skipped during play.
            if (msgSaving.Visible && CTMain.bTransitioning)
            {
                Message msg2 = msgSaving;
                CTMain.SpriteBatch.Begin();
                CTMain.SpriteBatch.DrawString(msg2.Font, msg2.Text, msg2.Position + vec2, CTHUD.cBlack);
                CTMain.SpriteBatch.DrawString(msg2.Font, msg2.Text, msg2.Position, msg2.Color);
                CTMain.SpriteBatch.End();
            }
            if (msgLoading.Visible && CTMain.bTransitioning)
            {
                Message msg2 = msgLoading;
                CTMain.SpriteBatch.Begin();
                CTMain.SpriteBatch.DrawString(msg2.Font, msg2.Text, msg2.Position + vec2, CTHUD.cBlack);
                CTMain.SpriteBatch.DrawString(msg2.Font, msg2.Text, msg2.Position, msg2.Color);
                CTMain.SpriteBatch.End();
            }
            #endregion

            {
                // Only the head of the queue is drawn; in stage 0 its scale is still 0, so nothing
                // shows until it starts growing.
                if (AchievementQueue.Count > 0)
                {
                    if (AchievementQueue[0] != null)
                    {
                        CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, CTMain.BlendStateNonPremultiplied);
                        // Scaled around vecAchievementOrigin at vecDisplayPos, so the pop-up grows
                        // out from its own centre point.
                        CTMain.SpriteBatch.Draw(AchievementQueue[0], vecDisplayPos, null, cWhite, 0, vecAchievementOrigin, AchieveScale, SpriteEffects.None, 0);
                        CTMain.SpriteBatch.End();
                    }
                }
                base.Draw(gameTime);
            }
        }

        #region Ingame HUD (This stuff was all done late)


        /// <summary>
        /// Draws four copies of the text offset diagonally by OutlineOffset, at (-1,-1), (1,-1),
        /// (-1,1) and (1,1) times the offset; the i and j test skips the centre and the four
        /// straight directions.
        /// </summary>
        private void DrawOutline(Message msg)
        {
            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    if ((j != 0) && (i != 0))
                    {
                        tempVec.X = msg.Position.X + j * msg.OutlineOffset;
                        tempVec.Y = msg.Position.Y + i * msg.OutlineOffset;
                        CTMain.SpriteBatch.DrawString(msg.Font, msg.Text, tempVec, msg.OutlineColor);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the same four diagonal copies as the message overload but takes the values
        /// directly. A copy with partial alpha is thinned because the four copies overlap.
        /// </summary>
        public void DrawOutline(SpriteFont font, string str, Vector2 position, Color color, float offset)
        {
            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    if ((j != 0) && (i != 0))
                    {
                        tempVec.X = position.X + j * offset;
                        tempVec.Y = position.Y + i * offset;
                        // Opaque colours are drawn as they are.
                        if (color.A == 255)
                        {
                            CTMain.SpriteBatch.DrawString(font, str, tempVec, color);
                        }
                        else
                        {
                            // The divisor is 1 + 3 * (255 - A) / 255: for A = 128 it is about
                            // 2.49, so each copy is drawn at alpha 51; for A = 0 it is 4 and the
                            // copies stay invisible.
                            fTest = ((255 - color.A) / 255f) + 1f;
                            fTest += 2f * (fTest - 1f);
                            testColor = color;
                            testColor.A = (byte)(color.A / fTest);
                            CTMain.SpriteBatch.DrawString(font, str, tempVec, testColor);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
