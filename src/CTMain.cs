using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Threading;

namespace CuteThingsDyingViolently
{
    public class CTMain : Game
    {
        //Variables
        public static GraphicsDeviceManager graphics;
        float loadingTimer = 0f;

        public static DepthStencilState DepthStencilState;
        public static BlendState BlendState;

        //Blend and stencil states used for the circle transitions
        public static BlendState BlendStateNoDraw = new BlendState();
        public static BlendState BlendStateNonPremultiplied = new BlendState();
        public static DepthStencilState stDrawToBuffer = new DepthStencilState();
        public static DepthStencilState stReadFromBuffer0 = new DepthStencilState();
        public static DepthStencilState stReadFromBuffer1 = new DepthStencilState();

        public static float gt = .001f;
        public static float gtCustom = .001f;
        public Thread ThreadParticles;

        public static Rectangle TITLESAFEAREA;
        //Needed for fullscreen backgrounds
        public static Rectangle SCREENAREA;

        /// <summary>
        /// In Ingame and Preview the custom rate set through this property is used. Any other state
        /// resets the custom rate to .001 and returns gt. The setter changes only gtCustom, so it
        /// has no effect outside a level. Callers multiply milliseconds by this value, so .001
        /// gives seconds.
        /// </summary>
        public static float GT
        {
            get
            {
                if (GameState == GameState.Ingame || GameState == GameState.Preview)
                {
                    return gtCustom;
                }
                else
                {
                    gtCustom = .001f;
                    return gt;
                }
            }
            set
            {
                gtCustom = value;
            }
        }

        public static GameState GameState
        {
            get { return gameState; }
            // Every state change hides the visible non-persistent HUD messages, rebuilds the
            // best-result strings, and stores the input states. Assigning the same state again
            // still does all of this.
            set
            {
                gameState = value;
                if (CTHUD.MessageList.Count > 0)
                {
                    foreach (Message message in CTHUD.MessageList)
                    {
                        if (message != null)
                        {
                            if (!message.Persistent && message.Visible)
                            {
                                message.ResetVisibility = true;
                            }
                        }
                    }
                }
                // The string list is rebuilt from scratch, so it always matches PlayerBestResults
                // one for one.
                strPlayerBestResults.Clear();
                foreach (int nItem in PlayerBestResults)
                {
                    strPlayerBestResults.Add(nItem.ToString());
                }
                InputManager.StoreInputStates();
            }
        }

        public static int PlayerCrittersSaved
        {
            get { return playerCrittersSaved; }
            // The string is refreshed on every set, so += in a loop also rebuilds it once per
            // step.
            set
            {
                playerCrittersSaved = value;
                strPlayerCrittersSaved = playerCrittersSaved.ToString();
            }
        }

        Rectangle LoadCritterRect = new Rectangle(0, 0, 64, 64);
        int LoadCritterFrame = 0;
        float LoadCritterTimer = 0f;

        float fBriefPause = 0f;

        //Gamer Services
        GamerServicesComponent GamerServices;

        //Class constructs
        public static CTIngame CTIngame;
        public static CTMainMenu CTMainMenu;
        public static CTMultiplayerMenu CTMultiplayerMenu;
        public static CTLevelEditor CTLevelEditor;
        public static CTHUD CTHUD;
        public static CTOptions CTOptions;
        public static InputManager InputManager;
        public static ParticleManager ParticleManager;
        public static AudioManager Audio;

        //Strings
        string strStart = "Press START";
        string strLoading = "Loading...";

        Vector2 vecStart;
        Vector2 vecLoading;

        //Main menu transition stuff
        public static MenuSystem ActiveMenu;
        
        public static PlayerStoredInfo PlayerInfo;
        public static PlayerIndex IndexP1;
        public static PlayerIndex IndexP2;
        public static GamePadState[] GetPlayer = new GamePadState[4];
        public static bool Player2Active = false;

        public static string strPlayerCrittersSaved;
        static int playerCrittersSaved = 0;
        public static List<int> PlayerBestResults = new List<int>();
        public static List<string> strPlayerBestResults = new List<string>();
        public static List<int> PlayerBestPossible = new List<int>();
        //PC settings and store (CTOptionsPC, PCOperations)
        public static PlayerOptionsInfo PlayerOptions = new PlayerOptionsInfo();
        public static GameType GameType;
        public static Point MousePoint
        {
            get { return new Point(MouseState.X, MouseState.Y); }
        }

        //Campaign data
        public static List<string> SPCampaignList = new List<string>();
        public static Level[] SPCampaignLevel = new Level[256];

        //Instance of the spritebatch class
        public static SpriteBatch SpriteBatch;

        //Alpha test effects used for the stencil transitions
        public static AlphaTestEffect AlphaTestEffect;
        public static AlphaTestEffect AlphaTestEffect2;

        //Instances of font
        public static SpriteFont Font18;
        public static SpriteFont Font24;
        public static SpriteFont Font30;
        public static SpriteFont Font36;
        public static SpriteFont Font42;
        public static SpriteFont Font48;

        //Instances of game pad state
        public static GamePadState PadState;
        public static GamePadState OldPadState;
        public static GamePadState PadState2;
        public static GamePadState OldPadState2;

        //Instances of keyboard state
        public static KeyboardState KeyState;
        public static KeyboardState OldKeyState;

        //Instances of mouse state
        public static MouseState MouseState;
        public static MouseState OldMouseState;

        //Texture for the "die rectangle"
        public static Texture2D texDebugShape;
        //Texture for the title safe area for debug mode
        public static Texture2D texTitleSafeArea;
        //Used for the circle transition
        Texture2D texLightCircle512;
        Vector2 vecCenterScreen;
        //Used for the menu screen background
        public static Texture2D texMenuBackground;
        public static List<SpriteFont> FontList = new List<SpriteFont>();

        public static Texture2D[] texMenuBottom = new Texture2D[5];
        public static int MenuBottomIndex = 0;
        public static Vector2 vecMenuBottom;

        public static Texture2D texTitleMain;
        public static Vector2 texTitleMainOrigin = new Vector2(512, 128);

        public static Texture2D[] texDebug = new Texture2D[64];
        public static Texture2D[] texStorm = new Texture2D[64];
        public static Texture2D[] texAutumn = new Texture2D[64];
        public static Texture2D[] texSnowy = new Texture2D[64];
        public static Texture2D[] texDesert = new Texture2D[64];
        public static Texture2D[] texForest = new Texture2D[64];
        public static Texture2D[] texTropics = new Texture2D[64];

        //Placed here so I don't have to re-instance them a lot during game
        Vector2 vec2 = new Vector2(2, 2);
        Vector2 vec256 = new Vector2(256f, 256f);
        Color cWhite = Color.White;

        public static MessageBox mboxLateSignIn;
        public static MessageBox mboxPatched_AimingTools;
        public static MessageBox mboxPatched_AimingToolsFirstUse;
        bool DisableKBM = false;

        static Texture2D retTex;

        private static List<string> RandomTextList = new List<string>();

        public static Vector2 vecTitlePosition;

        public static LoadState LoadState = LoadState.GetPlayer;

        SoundEffect sndClick;
        Message msgPressStart;
        Message msgLoading;

        //Backing field for GameState
        static GameState gameState;

        //This lets us specify which game state we want to move to mid-transition
        public static GameState TransitionState;

#if WINDOWS
        public static bool IsOnPC = true;
#else
        public static bool IsOnPC = false;
#endif

        //Different variables for transitions. First is the current scale of the transition circle
        public static float fTransitionScale = 0;
        public static float fTransitionScaleGoal = 0;
        //Timer for transitions
        public static float fTransitionTimer = 0;
        //Doesn't change its value after settings - this is to fix the "transition overshooting its target" bug
        public static float fTransitionDivider = 0;
        //Determines if we are in the middle of transition or not (Used so the circle and water effect doesn't stop moving in mid draw)
        public static bool bTransitioning = false;
        public static TransitionType TransitionStage = TransitionType.FadeOut;
        public static int bTransitionLevel = 0;
        public static bool bTransitionFirst = false;

        public static float fTransitionTimerGoal = 0;

        //Main menu transition stuff

        public static bool MenuTransitioning = false;
        //Used to skip stage between Simple Menu and Campaign Level Select
        public static bool bAssignNewGameState = false;

        public static bool bMenuTransitionIn = false;

        public static float fTransitionSpeed = 1024f;

        //Bulk load thread (loads stuff not needed to see start menu)
        void BulkLoad(object obj)
        {
            mboxLateSignIn = new MessageBox("You have just signed in late. Please restart the game with this account still signed in to access your saved game and custom levels.", CTMain.Font36, MessageBoxPrompt.Okay, 800, 600);
            mboxPatched_AimingTools = new MessageBox("New in Version 1.1: Use the Right Trigger in-game to preview and line up a flick, or use the Right Bumper to see your previous shot. Using either subtracts 1 Critter from your level score. Further details can be found in the last Info Point of Level 1-4.", CTMain.Font36, MessageBoxPrompt.Okay, 800, 600);
            mboxPatched_AimingToolsFirstUse = new MessageBox("Okay, so, you used aiming tools in the previous level. " +
                "Using either the Preview tool or the Ghost tool adds a -1 Critter penalty to that level. " +
                "Don't worry, restarting or replaying the level removes the penalty. " +
                "Also, the Preview tool lasts for 5 seconds before it starts shrinking, so use it wisely.", CTMain.Font36, MessageBoxPrompt.Okay, 800, 600);

            texMenuBottom[0] = Content.Load<Texture2D>("Textures\\HUD\\menuBottom01");
            texMenuBottom[1] = Content.Load<Texture2D>("Textures\\HUD\\menuBottom02");
            texMenuBottom[2] = Content.Load<Texture2D>("Textures\\HUD\\menuBottom03");
            texMenuBottom[3] = Content.Load<Texture2D>("Textures\\HUD\\menuBottom04");
            texMenuBottom[4] = Content.Load<Texture2D>("Textures\\HUD\\menuBottom00");
            vecMenuBottom = new Vector2(0, SCREENAREA.Bottom);

            //Loads the textures for the debug mode shape and title safe area
            texDebugShape = Content.Load<Texture2D>("Textures\\debugShape");
            texTitleSafeArea = Content.Load<Texture2D>("Textures\\titleSafeArea");

            texDebug[(int)TextureDebug.FrogTongue64] = Content.Load<Texture2D>("Textures\\tdDebug\\64x64");
            texDebug[(int)TextureDebug.FrogTongue128] = Content.Load<Texture2D>("Textures\\tdDebug\\128x128");
            texDebug[(int)TextureDebug.FrogTongue128x64] = Content.Load<Texture2D>("Textures\\tdDebug\\128x64");
            texDebug[(int)TextureDebug.FrogTongue64x128] = Content.Load<Texture2D>("Textures\\tdDebug\\64x128");
            texDebug[(int)TextureDebug.FrogTongueBreak] = Content.Load<Texture2D>("Textures\\tdDebug\\broken");
            texDebug[(int)TextureDebug.CritterDebug] = Content.Load<Texture2D>("Textures\\tdDebug\\debugCritter");
            texDebug[(int)TextureDebug.Target] = Content.Load<Texture2D>("Textures\\tdDebug\\target");
            texDebug[(int)TextureDebug.Spikes] = Content.Load<Texture2D>("Textures\\tdDebug\\spikes");
            texDebug[(int)TextureDebug.SpringBoard] = Content.Load<Texture2D>("Textures\\tdDebug\\spring");
            texDebug[(int)TextureDebug.BubbleMaker] = Content.Load<Texture2D>("Textures\\tdDebug\\bubblemaker");
            texDebug[(int)TextureDebug.Buzzsaw] = Content.Load<Texture2D>("Textures\\tdDebug\\buzzsaw");
            texDebug[(int)TextureDebug.OilDrum] = Content.Load<Texture2D>("Textures\\tdDebug\\oildrum");
            texDebug[(int)TextureDebug.DestroyedBody] = Content.Load<Texture2D>("Textures\\tdDebug\\brokenPart01");
            texDebug[(int)TextureDebug.LivewireSm] = Content.Load<Texture2D>("Textures\\tdDebug\\livewireSm");
            texDebug[(int)TextureDebug.LivewireLg] = Content.Load<Texture2D>("Textures\\tdDebug\\livewireLg");
            texDebug[(int)TextureDebug.BlowFan] = Content.Load<Texture2D>("Textures\\tdDebug\\fan");
            texDebug[(int)TextureDebug.ButtonScreen] = Content.Load<Texture2D>("Textures\\tdDebug\\button");
            texDebug[(int)TextureDebug.ButtonScreenLight] = Content.Load<Texture2D>("Textures\\tdDebug\\buttonLight");
            texDebug[(int)TextureDebug.Info] = Content.Load<Texture2D>("Textures\\tdDebug\\info");
            texDebug[(int)TextureDebug.Elevator] = Content.Load<Texture2D>("Textures\\tdDebug\\elevator");
            texDebug[(int)TextureDebug.ElevatorDoor] = Content.Load<Texture2D>("Textures\\tdDebug\\elevatorDoor");
            texDebug[(int)TextureDebug.LevelEnd] = Content.Load<Texture2D>("Textures\\tdDebug\\levelEnd");
            texDebug[(int)TextureDebug.ButtonSpring] = Content.Load<Texture2D>("Textures\\tdDebug\\buttonSpring");
            texDebug[(int)TextureDebug.BrickColored] = Content.Load<Texture2D>("Textures\\tdDebug\\colored");
            texDebug[(int)TextureDebug.ElevatorRope] = Content.Load<Texture2D>("Textures\\tdDebug\\elevatorRope");
            texDebug[(int)TextureDebug.BulletBill] = Content.Load<Texture2D>("Textures\\tdDebug\\bomb");
            texDebug[(int)TextureDebug.FlameTempDebug] = Content.Load<Texture2D>("Textures\\FX\\firetest2");
            texDebug[(int)TextureDebug.Target2] = Content.Load<Texture2D>("Textures\\tdDebug\\bullseye");
            texDebug[(int)TextureDebug.Ammo] = Content.Load<Texture2D>("Textures\\tdDebug\\mpAmmo");
            texDebug[(int)TextureDebug.ButtonTypes] = Content.Load<Texture2D>("Textures\\tdDebug\\powerup");
            texDebug[(int)TextureDebug.CritterFire] = Content.Load<Texture2D>("Textures\\FX\\critterFire");
            texDebug[(int)TextureDebug.CritterFireDead] = Content.Load<Texture2D>("Textures\\FX\\critterFireDead");
            texDebug[(int)TextureDebug.CritterShock] = Content.Load<Texture2D>("Textures\\FX\\critterShock");
            texDebug[(int)TextureDebug.EnemyShocker] = Content.Load<Texture2D>("Textures\\tdDebug\\shocker");
            texDebug[(int)TextureDebug.FireLaser] = Content.Load<Texture2D>("Textures\\FX\\laser");
            texDebug[(int)TextureDebug.BuzzsawBlood] = Content.Load<Texture2D>("Textures\\tdDebug\\buzzsawBloody");
            texDebug[(int)TextureDebug.ButtonGlow] = Content.Load<Texture2D>("Textures\\tdDebug\\buttonGlow");
            texDebug[(int)TextureDebug.BotNormal] = Content.Load<Texture2D>("Textures\\tdDebug\\angryBotTemp01");
            texDebug[(int)TextureDebug.BotDrill] = Content.Load<Texture2D>("Textures\\tdDebug\\angryBotDrill");
            texDebug[(int)TextureDebug.BotSpark] = Content.Load<Texture2D>("Textures\\tdDebug\\angryBotTemp02");
            texDebug[(int)TextureDebug.BotFlame] = Content.Load<Texture2D>("Textures\\tdDebug\\angryBotFlamethrower");
            texDebug[(int)TextureDebug.BotShield] = Content.Load<Texture2D>("Textures\\tdDebug\\angryBotShield");
            texDebug[(int)TextureDebug.ParticleGravity] = Content.Load<Texture2D>("Textures\\FX\\gravity");
            texDebug[(int)TextureDebug.WaterBalloon] = Content.Load<Texture2D>("Textures\\tdDebug\\waterBalloon");
            texDebug[(int)TextureDebug.PowerupSprites] = Content.Load<Texture2D>("Textures\\FX\\powerupsAll");
            texDebug[(int)TextureDebug.BrickInvisible] = Content.Load<Texture2D>("Textures\\tdDebug\\coloredInvisible");
            texDebug[(int)TextureDebug.BulletBillBoss] = Content.Load<Texture2D>("Textures\\tdDebug\\bombBoss");
            texDebug[(int)TextureDebug.AmmoCreator] = Content.Load<Texture2D>("Textures\\tdDebug\\mpAmmoCreator");
            texDebug[(int)TextureDebug.BG] = Content.Load<Texture2D>("Textures\\tdDebug\\background");

            //Textures are specified and iterated here for quick setup, since they follow a similar file format
            Texture2D[] texLevel1;
            string fileName = "";
            string fileFolder = "";
            // Each of the six styles loads its background into the BG slot and five shared sizes
            // into slots 0–4. Those slots are the same in every style array.
            for (int j = 0; j < 6; j++)
            {
                if (j == 0)
                {
                    texLevel1 = texSnowy;
                    fileName = "tdSnowy";
                }
                else if (j == 1)
                {
                    texLevel1 = texDesert;
                    fileName = "tdDesert";
                }
                else if (j == 2)
                {
                    texLevel1 = texAutumn;
                    fileName = "tdAutumn";
                }
                else if (j == 3)
                {
                    texLevel1 = texForest;
                    fileName = "tdForest";
                }
                else if (j == 4)
                {
                    texLevel1 = texTropics;
                    fileName = "tdTropics";
                }
                else if (j == 5)
                {
                    texLevel1 = texStorm;
                    fileName = "tdStorm";
                }
                else
                {
                    texLevel1 = texDebug;
                    fileName = "tdDebug";
                }
                texLevel1[(int)TextureDebug.BG] = Content.Load<Texture2D>("Textures\\" + fileName + "\\background");
                for (int i = 0; i < 5; i++)
                {
                    if (i == 0)
                        fileFolder = "\\64x64";
                    else if (i == 1)
                        fileFolder = "\\128x128";
                    else if (i == 2)
                        fileFolder = "\\128x64";
                    else if (i == 3)
                        fileFolder = "\\64x128";
                    else if (i == 4)
                        fileFolder = "\\broken";
                    texLevel1[i] = Content.Load<Texture2D>("Textures\\"+fileName+fileFolder);
                }
            }
            
            //The class constructors for the menus/HUD
            CTIngame = new CTIngame(this);
            CTIngame.UpdateOrder = 3;
            CTIngame.DrawOrder = 3;
            CTIngame.Enabled = false;
            CTIngame.Visible = false;

            //The class constructors for the menus (1 of 2)
            CTMainMenu = new CTMainMenu(this);
            CTMainMenu.UpdateOrder = 2;
            CTMainMenu.DrawOrder = 2;
            CTMainMenu.Visible = false;
            CTMainMenu.Enabled = false;
            
            //Multiplayer and custom levels
            CTMultiplayerMenu = new CTMultiplayerMenu(this);
            CTMultiplayerMenu.UpdateOrder = 2;
            CTMultiplayerMenu.DrawOrder = 2;
            CTMultiplayerMenu.Visible = false;
            CTMultiplayerMenu.Enabled = false;
            
            //Level editor
            CTLevelEditor = new CTLevelEditor(this);
            CTLevelEditor.UpdateOrder = 1;
            CTLevelEditor.DrawOrder = 1;
            CTLevelEditor.Visible = false;
            CTLevelEditor.Enabled = false;

            //Options
            CTOptions = new CTOptions(this);
            CTOptions.UpdateOrder = 2;
            CTOptions.DrawOrder = 2;
            CTOptions.Visible = false;
            CTOptions.Enabled = false;

            //Particle effects
            ParticleManager = new ParticleManager(this);
            ParticleManager.UpdateOrder = 2;
            InputManager = new InputManager(this);
            // The InputManager gets the highest UpdateOrder so it updates after the menus and the
            // level in each frame.
            InputManager.UpdateOrder = 10;

            // This is set only after all components are created. Update waits for it before adding
            // them and reading the save.
            finishedBulkLoad = true;
        }

        private volatile bool finishedBulkLoad = false;
        private bool startedBulkLoad = false;

        public CTMain()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            
            GamerServices = new GamerServicesComponent(this);
            
            Components.Add(GamerServices);

            //Hook up to the SignedIn event to catch late sign-ins
            SignedInGamer.SignedIn += (s, e) =>
            {
                if (GameState == GameState.Setup || CTMain.IsOnPC)
                    return;
                if(e.Gamer.PlayerIndex == IndexP1)
                {
                    CTHUD.CurrentMessageBox = mboxLateSignIn;
                }
            };
        }

        protected override void Initialize()
        {
            DisplayMode dispMode = graphics.GraphicsDevice.DisplayMode;

            int screenWidth = dispMode.Width;
            int screenHeight = dispMode.Height;

            float modelessScreenRatio = 1280;

            // The back buffer is 1280 wide, with the height taken from the display's aspect ratio.
            // A 1920x1080 display gives 1280 × 1080 / 1920 = 720. The multiplication comes before
            // the integer division, so precision is kept until the final divide.
            graphics.PreferredBackBufferHeight = (int)modelessScreenRatio * graphics.GraphicsDevice.DisplayMode.Height / graphics.GraphicsDevice.DisplayMode.Width;

            graphics.PreferredBackBufferWidth = (int)modelessScreenRatio;

            //Required for the stencil transitions
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

            //The above settings take effect
            graphics.ApplyChanges();

            //Set it up for fullscreen items
            SCREENAREA = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);
            
            //Default depth stencil and blend states
            DepthStencilState = new DepthStencilState();
            BlendState = new BlendState();

            //The game state is set to the intro
            GameState = GameState.Setup;

            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            SpriteBatch = new SpriteBatch(GraphicsDevice);

            //Creates the title safe rectangle and its modifications
            TITLESAFEAREA = new Rectangle(0, 0, (int)(graphics.GraphicsDevice.Viewport.Width * .80), (int)(graphics.GraphicsDevice.Viewport.Height * .80));
            TITLESAFEAREA.X = TITLESAFEAREA.X + (graphics.GraphicsDevice.Viewport.Width - TITLESAFEAREA.Width) / 2;
            TITLESAFEAREA.Y = TITLESAFEAREA.Y + (graphics.GraphicsDevice.Viewport.Height - TITLESAFEAREA.Height) / 2;

            //Used for the circle transition
            vecCenterScreen.X = (float)TITLESAFEAREA.Center.X;
            vecCenterScreen.Y = (float)TITLESAFEAREA.Center.Y;
            texLightCircle512 = Content.Load<Texture2D>("Textures\\Light\\light_circle512");

            texDebug[(int)TextureDebug.CritterTemp] = Content.Load<Texture2D>("Textures\\tdDebug\\critterTemp");

            Font18 = Content.Load<SpriteFont>("Fonts\\bigtruck18");
            FontList.Add(Font18);

            Font24 = Content.Load<SpriteFont>("Fonts\\bigtruck24");
            FontList.Add(Font24);

            Font30 = Content.Load<SpriteFont>("Fonts\\bigtruck30");
            FontList.Add(Font30);
            
            Font36 = Content.Load<SpriteFont>("Fonts\\bigtruck36");
            FontList.Add(Font36);

            Font42 = Content.Load<SpriteFont>("Fonts\\bigtruck42");
            FontList.Add(Font42);           
            
            Font48 = Content.Load<SpriteFont>("Fonts\\bigtruck48");
            FontList.Add(Font48);

            //Instantiates and centers the startup text
            vecStart = new Vector2(TITLESAFEAREA.Center.X, TITLESAFEAREA.Center.Y) - (Font36.MeasureString(strStart) / 2);

            //Begins Loading at bottom left of title safe area
            vecLoading.X = TITLESAFEAREA.X;
            vecLoading.Y = TITLESAFEAREA.Bottom - (Font36.MeasureString(strLoading).Y);

            sndClick = (Content.Load<SoundEffect>("Audio\\Sound\\selectClick2"));
            
            //Used as the menu background
            texMenuBackground = Content.Load<Texture2D>("Textures\\menuBackground");
            texTitleMain = Content.Load<Texture2D>("Textures\\titleMain");
            
            //Populates the random string array list
            PopulateRandomStrings();
            
            //Populates all string cultures
            CultureManager.PopulateStrings();

            //Creates an instance of the audio manager class
            Audio = new AudioManager(this);
            Components.Add(Audio);

            //We start by instantiating the hud. It's not an actual game component, but still accessed by
            //static variables, so we treat it like one to avoid pummeling the garbage collector when we construct a new
            //instance of it every time the player enters a level
            CTHUD = new CTHUD(this);
            CTHUD.DrawOrder = 5;
            CTHUD.Visible = CTHUD.Enabled = false;//Starts disabled and only becomes enabled when transitioning out of the "press start" menu
            Components.Add(CTHUD);

            //Creates the message instance for the "loading" screen
            msgPressStart = new Message("Press Start", Font48, CTHUD.cMaroon, 0, HorizontalPosition.Center, VerticalPosition.Center);
            msgLoading = new Message("Loading...", Font36, CTHUD.cMaroon, 0, HorizontalPosition.Left, VerticalPosition.Bottom);
            msgLoading.Persistent = true; //Messages will always be displayed unless told otherwise

            msgPressStart.Visible = true;
            CTHUD.AddMessage(msgPressStart);
            CTHUD.AddMessage(msgLoading);

            //We have to re-set this because the other threads might have messed it up
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

            graphics.ApplyChanges();
            
            //The following relate to the stencil buffer effects
            BlendStateNoDraw.ColorWriteChannels = ColorWriteChannels.None;
            BlendStateNonPremultiplied.ColorSourceBlend = Blend.SourceAlpha;
            BlendStateNonPremultiplied.ColorDestinationBlend = Blend.InverseSourceAlpha;

            Matrix projection = Matrix.CreateOrthographicOffCenter(0, graphics.GraphicsDevice.Viewport.Width,
                                    graphics.GraphicsDevice.Viewport.Height, 0, 0, 1);
            Matrix halfPixelOffset = Matrix.CreateTranslation(-.5f, -.5f, 0);


            AlphaTestEffect = new AlphaTestEffect(GraphicsDevice);
            AlphaTestEffect.VertexColorEnabled = true;
            AlphaTestEffect.DiffuseColor = Color.White.ToVector3();
            // With NotEqual against alpha 0, fully transparent texels are discarded and never
            // write to the stencil. Only the visible part of the circle texture marks the stencil.
            AlphaTestEffect.AlphaFunction = CompareFunction.NotEqual;
            AlphaTestEffect.ReferenceAlpha = 0;
            AlphaTestEffect.World = Matrix.Identity;
            AlphaTestEffect.View = Matrix.Identity;
            // The -0.5 translation lines texels up with pixels on the Direct3D 9 rasterisation
            // used by XNA. The orthographic matrix maps viewport pixels with y pointing down.
            AlphaTestEffect.Projection = halfPixelOffset * projection;


            AlphaTestEffect2 = new AlphaTestEffect(GraphicsDevice);
            AlphaTestEffect2.VertexColorEnabled = true;
            AlphaTestEffect2.DiffuseColor = Color.White.ToVector3();
            AlphaTestEffect2.AlphaFunction = CompareFunction.NotEqual;
            // This one discards texels whose alpha is exactly 1 rather than 0.
            AlphaTestEffect2.ReferenceAlpha = 1;
            AlphaTestEffect2.World = Matrix.Identity;
            AlphaTestEffect2.View = Matrix.Identity;
            AlphaTestEffect2.Projection = halfPixelOffset * projection;

            //SetUp Stencil Buffer
            
            stDrawToBuffer.StencilEnable = true;
            stDrawToBuffer.StencilFunction = CompareFunction.Always;
            stDrawToBuffer.ReferenceStencil = 1;
            stDrawToBuffer.StencilPass = StencilOperation.Replace;
            stDrawToBuffer.DepthBufferEnable = false;
            
            // This state passes only where the stencil is 1, meaning inside the circle.
            // stReadFromBuffer0 passes only where it is 0, meaning outside.
            stReadFromBuffer1.StencilEnable = true;
            stReadFromBuffer1.StencilFunction = CompareFunction.Equal;
            stReadFromBuffer1.StencilPass = StencilOperation.Keep;
            stReadFromBuffer1.ReferenceStencil = 1;
            stReadFromBuffer1.DepthBufferEnable = false;

            stReadFromBuffer0.StencilEnable = true;
            stReadFromBuffer0.StencilFunction = CompareFunction.Equal;
            stReadFromBuffer0.StencilPass = StencilOperation.Keep;
            stReadFromBuffer0.ReferenceStencil = 0;
            stReadFromBuffer0.DepthBufferEnable = false;
        }

        protected override void UnloadContent()
        {
            
        }

        protected override void Update(GameTime gameTime)
        {
            // The keyboard and mouse are polled only on PC. Elsewhere KeyState keeps its default
            // state, and no keys read as down.
            if (IsOnPC && !DisableKBM)
            {
                KeyState = Keyboard.GetState();
                MouseState = Mouse.GetState();
            }

            StorageHandler.Update();
            Rumble.Update(gameTime);
            //Animates the loading critter while the save is being acquired
            if (GameState == GameState.Setup && LoadState == LoadState.InitialLoad)
            {
                // Eight 64-pixel frames at 0.125 s each loop once per second. The frame sets the
                // source rectangle X to 0, 64, …, 448.
                LoadCritterTimer += (gameTime.ElapsedGameTime.Milliseconds * .001f);
                if (LoadCritterTimer >= .125f)
                {
                    LoadCritterFrame++;
                    LoadCritterTimer = 0;
                }
                if (LoadCritterFrame >= 8)
                {
                    LoadCritterFrame = 0;
                }
                LoadCritterRect.X = LoadCritterFrame * 64;
            }
            //Game Pad States
            if (GameState != GameState.Setup)
            {
                PadState = GamePad.GetState(CTMain.IndexP1);
                if (Player2Active)
                {
                    PadState2 = GamePad.GetState(CTMain.IndexP2);
                }
                //While the menu transitions, we override the old pad state
                //This fixes buttons pushed on the load screen sticking around
                if (MenuTransitioning)
                {
                    if (CTHUD.CurrentMessageBox == null || (CTHUD.CurrentMessageBox != null && !CTHUD.CurrentMessageBox.Visible))
                    {
                        OldPadState = PadState;

                        if (Player2Active)
                        {
                            OldPadState2 = PadState2;
                        }
                    }
                }
                
                //Checks for the pre or ingame state, if false, we remove the render targets and disable the ingame components
                if (GameState == GameState.Ingame || GameState == GameState.Preview)
                {
                    CTIngame.Enabled = CTIngame.Visible = true;
                    
                    if (CTIngame.AtDOL)
                    {
                        IsMouseVisible = true;
                    }
                    else{
                        IsMouseVisible = false;
                    }
                }
                else
                {
                    // The render target is released only on the frame the level switches off.
                    if (CTIngame.Enabled)
                    {
                        graphics.GraphicsDevice.SetRenderTarget(null);
                    }
                    CTIngame.Enabled = CTIngame.Visible = false;
                    // Leaving the level states always drops the current level.
                    CTIngame.LevelCurrent = null;
                }
                
                //Checks for the (main) menu state
                if (GameState == GameState.MainMenu)
                {                    
                    CTMainMenu.Enabled = CTMainMenu.Visible = true;
                }
                else
                {
                    CTMainMenu.Enabled = CTMainMenu.Visible = false;
                }
                
                if (GameState == GameState.MultiplayerMenu)
                {
                    CTMultiplayerMenu.Enabled = CTMultiplayerMenu.Visible = true;
                }
                else
                {
                    CTMultiplayerMenu.Enabled = CTMultiplayerMenu.Visible = false;
                }

                if (GameState == GameState.Options)
                {
                    CTOptions.Enabled = CTOptions.Visible = true;
                }
                else
                {
                    CTOptions.Enabled = CTOptions.Visible = false;
                }

                if (GameState == GameState.LevelEditor)
                {
                    CTLevelEditor.Enabled = CTLevelEditor.Visible = true;
                }
                else
                {
                    CTLevelEditor.Enabled = CTLevelEditor.Visible = false;
                }

                if (GameState == GameState.Exiting)
                {
                    // Abort is called only if the particle thread was started.
                    if (ThreadParticles != null)
                        ThreadParticles.Abort();
                    Exit();
                }
                //Once everything is loaded and the state changed, we update the presence mode
                if (LoadState == LoadState.Ready && CTHUD.OldState != GameState)
                {
                    foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
                    {
                        if (GameState == GameState.Ingame || GameState == GameState.Preview)
                        {
                            // A null level or a non-Standard ruleset is shown as local versus.
                            if (CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.RulesetType == RulesetType.Singleplayer)
                            {
                                if (CTIngame.LevelCurrent.SpecialLevel)
                                {
                                    signedInGamer.Presence.PresenceMode = GamerPresenceMode.ChallengeMode;
                                }
                                else
                                {
                                    signedInGamer.Presence.PresenceMode = GamerPresenceMode.SinglePlayer;
                                }
                            }
                            else
                            {
                                signedInGamer.Presence.PresenceMode = GamerPresenceMode.LocalVersus;
                            }
                        }
                        else if (GameState == global::CuteThingsDyingViolently.GameState.LevelEditor)
                        {
                            signedInGamer.Presence.PresenceMode = GamerPresenceMode.EditingLevel;
                        }
                        else
                        {
                            signedInGamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
                        }
                    }
                }
            }

            if (GameState == GameState.Setup)//Checks for the loading state
            {
                //Setup - Initial variable and list declarations
                if (msgLoading.Visible)
                {
                    // This timer runs only while "Loading..." is visible, which starts after Start
                    // is pressed.
                    loadingTimer += (gameTime.ElapsedGameTime.Milliseconds * .001f);
                }
                // The bulk load is queued once, one second into the loading screen.
                // startedBulkLoad stops it from being queued again.
                if (LoadState == LoadState.InitialLoad && loadingTimer >= 1f && !startedBulkLoad)
                {
                    startedBulkLoad = true;
                    ThreadPool.QueueUserWorkItem(BulkLoad);
                }

                // The save is read only after the bulk load thread finishes. Because of the start
                // condition above, this is at least one second into loading.
                if (LoadState == LoadState.InitialLoad && loadingTimer >= .5f && finishedBulkLoad)
                {
                    //Adds every game component (Menus, Options, InputManager, and ParticleManager)
                    Components.Add(CTIngame);
                    Components.Add(CTMainMenu);
                    Components.Add(CTMultiplayerMenu);
                    Components.Add(CTLevelEditor);
                    Components.Add(CTOptions);
                    Components.Add(InputManager);
                    Components.Add(ParticleManager);

                    if (CTLevelEditor.LLContainer == null)
                        CTLevelEditor.LLContainer = StorageHandler.LoadLevelList();
                    //Load the save, if they have one
                    //This one should load first, as it has the player's menu settings
                    PlayerInfo = StorageHandler.LoadPlayerInfo();
                    // The player info is read first, because it holds the settings used by
                    // everything after it.
                    CTMainMenu.NotifySpecialLevelUnlock = PlayerInfo.Notice_AchievemintFirstTime;

                    //Best Results list (critters saved per level)
                    if (PlayerInfo.PlayerBestResults.Count == 0)
                    {
                        for (int i = 0; i < 60; i++)
                        {
                            PlayerInfo.PlayerBestResults.Add(0);
                        }
                    }
                    if (PlayerInfo.SpecialScores.Count == 0)
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            PlayerInfo.SpecialScores.Add("N/A");
                        }
                    }
                    // 99999 seconds is stored as the no-result value for this special score. A
                    // "0:00" entry is treated the same as "N/A".
                    if (PlayerInfo.SpecialScores[1] == "N/A" || PlayerInfo.SpecialScores[1] == "0:00")
                    {
                        PlayerInfo.Special_SawsSeconds = 99999;
                        PlayerInfo.SpecialScores[1] = "N/A";
                    }
                    
                    // This assigns the same list, not a copy, so changes to PlayerBestResults also
                    // change PlayerInfo.
                    PlayerBestResults = PlayerInfo.PlayerBestResults;

                    for (int i = 0; i < PlayerInfo.PlayerBestResults.Count; i++)
                    {
                        // The total adds to whatever PlayerCrittersSaved already holds, so it is
                        // correct only when the load runs once from 0.
                        PlayerCrittersSaved += PlayerBestResults[i];
                    }

                    // The default powerup counts are written only on the first run. The flag is
                    // set so later changes in the saved settings are kept.
                    if(!PlayerInfo.MP_ChangedSettings)
                    {
                        //Default multiplayer powerup settings
                        PlayerInfo.MP_ChangedSettings = true;
                        PlayerInfo.MP_Powerups[0] = 1;
                        PlayerInfo.MP_Powerups[1] = 3;
                        PlayerInfo.MP_Powerups[2] = 3;
                        PlayerInfo.MP_Powerups[3] = 2;
                        PlayerInfo.MP_Powerups[4] = 3;
                        PlayerInfo.MP_Powerups[5] = 2;
                        PlayerInfo.MP_Powerups[6] = 3;
                        PlayerInfo.MP_Powerups[7] = 2;
                    }
                    
                    SPCampaignList = StorageHandler.LoadCampaign();
                    StorageHandler.LoadIllegalChars();

                    //Update to current profanity settings
                    Audio.UpdateProfanitySettings();
                    
                    // LoadState advances in enum order: GetPlayer, then InitialLoad, then
                    // BriefPause, then the next value. Reordering the enum changes this flow.
                    LoadState++;
                }

                if (LoadState == LoadState.BriefPause)
                {
                    // A pause of 0.5 s of game time lets the loading text show before the menu
                    // slides in.
                    fBriefPause += gameTime.ElapsedGameTime.Milliseconds * GT;

                    if (fBriefPause > .5f)
                    {
                        msgLoading.Visible = false;
                        LoadState++;
                        CTHUD.Visible = CTHUD.Enabled = true;
                        // The menu transition is started before the state changes, so the state
                        // setter's input snapshot happens with the menu already active.
                        StartMenuTransition(ref CTMainMenu.MainMenu);//Starts the main menu transition code
                        GameState = GameState.MainMenu;
                    }
                }

                //Waits for a player to press start - this ensures "press start" gets drawn
                if (LoadState == LoadState.GetPlayer)
                {
                    // Whichever pad presses Start becomes player one, and the game's pad reads use
                    // that index from then on.
                    for (int i = (int)PlayerIndex.One; i <= (int)PlayerIndex.Four; i++)
                    {
                        GetPlayer[i] = GamePad.GetState((PlayerIndex)i);
                        if (GetPlayer[i].IsButtonDown(Buttons.Start))
                        {
                            IndexP1 = (PlayerIndex)i;
                            Audio.PlaySound(AudioManager.sndMenuClick);
                            if (GamerServices != null)
                                StorageHandler.AcquireStorage = true;
                            msgPressStart.Visible = false;
                            msgLoading.Visible = true;
                            LoadState++;
                        }
                    }
                    // Enter works as Start for player one. It plays the click directly, because
                    // the pad path uses the AudioManager.
                    if (KeyState.IsKeyDown(Keys.Enter))
                    {
                        IndexP1 = PlayerIndex.One;
                        sndClick.Play(.66f, 0, 0);
                        if (GamerServices != null)
                            StorageHandler.AcquireStorage = true;
                        msgPressStart.Visible = false;
                        msgLoading.Visible = true;
                        LoadState++;
                    }
                }
            }

            base.Update(gameTime);
        }

        public static Texture2D GetTexture(LevelStyle style, int texID)
        {
            // Debug style returns the debug array directly. Other styles fall back to the debug
            // texture when their slot is empty, and so does an unmatched style.
            if (style == LevelStyle.Debug)
            {
                return texDebug[texID];
            }
            if (style == LevelStyle.Storm)
            {
                retTex = texStorm[texID];
            }                
            else if (style == LevelStyle.Snowy)
            {
                retTex = texSnowy[texID];
            }
            else if (style == LevelStyle.Desert)
            {
                retTex = texDesert[texID];
            }
            else if (style == LevelStyle.Autumn)
            {
                retTex = texAutumn[texID];
            }
            else if (style == LevelStyle.Forest)
            {
                retTex = texForest[texID];
            }
            else if (style == LevelStyle.Tropics)
            {
                retTex = texTropics[texID];
            }
            else
            {
                retTex = null;
            }
            //Falls back to the debug texture when a style lacks one
            if (retTex == null)
            {
                return texDebug[texID];
            }
            return retTex;
        }

        protected override void Draw(GameTime gameTime)
        {
            // The stencil is cleared to 0 every frame, so the transition circle must be drawn into
            // it again each frame; anything drawn with stReadFromBuffer1 shows only where this
            // frame's circle wrote a 1.
            GraphicsDevice.Clear(ClearOptions.Target|ClearOptions.Stencil, CTHUD.cTransparentBlack, 0f, 0);
            if (!bTransitioning && GameState != GameState.Ingame && GameState != GameState.Preview)
            {
                SpriteBatch.Begin(SpriteSortMode.Immediate, CTMain.BlendStateNoDraw, null,
                    CTMain.stDrawToBuffer, null);

                // When no transition is running, a full circle is stamped into the stencil so menu
                // backgrounds show everywhere. At 1280x720 the half-diagonal is sqrt(640² + 360²)
                // ≈ 734.3, and 734.3 / 192 ≈ 3.82. That scales the 256-pixel texture radius to
                // about 979 pixels, which is past the screen corners. Width / 2 and Height / 2 are
                // integer divisions.
                SpriteBatch.Draw(texLightCircle512, vecCenterScreen, null, cWhite, 0, vec256,
                    ((float)Math.Sqrt(Math.Pow(graphics.GraphicsDevice.Viewport.Width / 2, 2) + Math.Pow(graphics.GraphicsDevice.Viewport.Height / 2, 2)))/192f, SpriteEffects.None, 0f);

                SpriteBatch.End();
            }

            //Checks for the pre or ingame state
            if (bTransitioning && GameState != GameState.Ingame && GameState != GameState.Preview)
            {
                if (TransitionStage == TransitionType.FadeOut)
                {
                    if (fTransitionScale == 0 && fTransitionTimer == 0)
                    {
                        // Fade out starts at the scale where the circle's 256-pixel radius reaches
                        // the screen corner: 734.3 / 256 ≈ 2.87 at 1280x720.
                        fTransitionScale = (float)(Math.Sqrt(Math.Pow(graphics.GraphicsDevice.Viewport.Width / 2, 2) + Math.Pow(graphics.GraphicsDevice.Viewport.Height / 2, 2)));
                        fTransitionScale /= 256f;
                        // The divider is fixed once here, so the shrink rate stays constant while
                        // the scale changes. At 2 × scale per second, the circle closes in 0.5 s
                        // whatever the screen size.
                        fTransitionDivider = fTransitionScale * 2f;
                    }
                    if (fTransitionScale != 0 && fTransitionTimer >= 0)
                    {
                        fTransitionTimer += (gameTime.ElapsedGameTime.Milliseconds * GT);
                        // Milliseconds × GT turns the frame time into seconds while GT is .001. A
                        // 16 ms frame takes 2 × 2.87 × 0.016 ≈ 0.092 off the scale.
                        fTransitionScale -= ((fTransitionDivider) * (gameTime.ElapsedGameTime.Milliseconds)*GT);
                        SpriteBatch.Begin(SpriteSortMode.Deferred, CTMain.BlendStateNoDraw, null, CTMain.stDrawToBuffer, null, CTMain.AlphaTestEffect);
                        SpriteBatch.Draw(CTIngame.texLightCircle512, CTIngame.vecCenterScreen, null, CTHUD.cWhite, 0, CTIngame.vec256,
                            fTransitionScale, SpriteEffects.None, 0f);
                        SpriteBatch.End();
                    }
                    // The circle is held closed at 0 until the storage side reports a level ready.
                    // Until then the screen stays covered and the state does not change.
                    if (fTransitionScale <= 0 && !StorageHandler.ReadyToRetrieveLevel)
                    {
                        fTransitionScale = 0;
                    }
                    if (fTransitionScale <= 0 && StorageHandler.ReadyToRetrieveLevel)
                    {
                        GameState = GameState.Ingame;
                        CTMainMenu.SPCampaignMenu.Active = false;
                        CTMainMenu.menuCustomLevels.Active = false;
                        CTMainMenu.menuSpecialLevels.Active = false;
                        CTMultiplayerMenu.menuMultiplayer.Active = false;
                        CTIngame.LevelCurrent = new Level();
                        StorageHandler.RetrieveLevelSP(ref CTIngame.LevelCurrent);
                        // The level counts as failed to load if it is null or has an empty name.
                        // In that case every level menu is closed and the game goes back to the
                        // main menu instead of going ingame.
                        if (CTIngame.LevelCurrent == null || (CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.Name == ""))
                        {
                            CTMainMenu.menuCustomLevels.Active = false;
                            CTMainMenu.menuSpecialLevels.Active = false;
                            CTMainMenu.SPTrialMenu.Active = false;
                            CTMainMenu.SPCampaignMenu.Active = false;
                            CTMultiplayerMenu.menuMultiplayer.Active = false;
                            GameState = GameState.MainMenu;
                            CTMainMenu.MainMenu.Active = true;
                        }
                        else
                        {
                            CTIngame.Activate();
                        }
                        // The timer is set to 1 so that the fade-in setup check (scale goal 0 and
                        // timer 0) does not fire while the state is Ingame. The early return skips
                        // the rest of this frame's drawing after the state switch.
                        fTransitionTimer = 1;
                        fTransitionScale = 0;
                        fTransitionTimerGoal = 0;
                        TransitionStage = TransitionType.FadeIn;
                        return;
                    }
                }
                else
                {
                    if (fTransitionScaleGoal == 0 && fTransitionTimer == 0)
                    {
                        // Fade in grows the circle from 0 to the corner-reaching scale at the same
                        // 2 × goal per second, taking about 0.5 s.
                        fTransitionScaleGoal = (float)(Math.Sqrt(Math.Pow(graphics.GraphicsDevice.Viewport.Width / 2, 2) + Math.Pow(graphics.GraphicsDevice.Viewport.Height / 2, 2)));
                        fTransitionScaleGoal /= 256f;

                        fTransitionScale = 0;

                        fTransitionDivider = fTransitionScaleGoal * 2f;
                    }
                    if (fTransitionScaleGoal != 0 && fTransitionTimer >= 0)
                    {
                        fTransitionTimer += (gameTime.ElapsedGameTime.Milliseconds * GT);
                        fTransitionScale += ((fTransitionDivider) * (gameTime.ElapsedGameTime.Milliseconds)*GT);
                        SpriteBatch.Begin(SpriteSortMode.Immediate, CTMain.BlendStateNoDraw, null, CTMain.stDrawToBuffer, null, CTMain.AlphaTestEffect);
                        SpriteBatch.Draw(CTIngame.texLightCircle512, CTIngame.vecCenterScreen, null, CTHUD.cWhite, 0, new Vector2(256f, 256f),
                            fTransitionScale, SpriteEffects.None, 0f);
                        SpriteBatch.End();
                    }
                    // Reaching the goal ends the transition and zeroes all values. The next
                    // transition then recomputes its scale from the "both zero" checks.
                    if (fTransitionScale >= fTransitionScaleGoal)
                    {
                        bTransitioning = false;
                        TransitionStage = TransitionType.FadeOut;
                        fTransitionScale = 0; fTransitionScaleGoal = 0;
                        fTransitionTimer = 0;
                    }
                }
            }

            if (GameState != GameState.Ingame && GameState != GameState.Preview && GameState != GameState.Credits)
            {
                if (GameState != GameState.LevelEditor || (GameState == GameState.LevelEditor && CTLevelEditor.LevelEditorStatus != LevelEditorStatus.Editing))
                {
                    // The menu background is drawn only where the stencil holds 1, which is inside
                    // the transition circle.
                    SpriteBatch.Begin(SpriteSortMode.Deferred, CTMain.BlendStateNonPremultiplied, null, CTMain.stReadFromBuffer1, null);
                    SpriteBatch.Draw(texMenuBackground, SCREENAREA, CTHUD.cWhite);
                    // texMenuBottom is filled by the bulk load thread, so it can still be null
                    // while the start and loading screens are drawn.
                    if (texMenuBottom[0] != null && GameState != GameState.Setup)
                    {
                        SpriteBatch.Draw(texMenuBottom[MenuBottomIndex], vecMenuBottom, CTHUD.cWhite);
                    }
                    SpriteBatch.End();
                }
            }

            //If state = loading...
            if (GameState == GameState.Setup)
            {
                SpriteBatch.Begin();
                if (LoadState == LoadState.GetPlayer)
                {
                    SpriteBatch.DrawString(Font36, strStart, vecStart + vec2, CTHUD.ColorDropShadow);
                    SpriteBatch.DrawString(Font36, strStart, vecStart, CTHUD.cMaroon);
                }
                else if (LoadState == LoadState.InitialLoad || LoadState == LoadState.BriefPause)
                {
                    SpriteBatch.DrawString(Font36, strLoading, vecLoading + vec2, CTHUD.ColorDropShadow);
                    SpriteBatch.DrawString(Font36, strLoading, vecLoading, CTHUD.cMaroon);
                }
                SpriteBatch.End();
            }

            //Draw critter loading
            if (GameState == GameState.Setup && LoadState == LoadState.InitialLoad && msgLoading.Visible)
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateNonPremultiplied);
                // The critter is drawn from the 64x64 frame that Update selects through
                // LoadCritterRect.
                SpriteBatch.Draw(texDebug[(int)TextureDebug.CritterTemp],
                    new Vector2(msgLoading.Position.X + 224, msgLoading.Position.Y - 16),
                    new Rectangle?(LoadCritterRect), Color.White);
                SpriteBatch.End();
            }
            base.Draw(gameTime);
        }

        //Used to set the random strings
        private static void PopulateRandomStrings()
        {
            RandomTextList.Add("I'm a lead farmer!");
            RandomTextList.Add("They took the bar!");
            RandomTextList.Add("A deadly game of cat and also cat.");
            RandomTextList.Add("You're a doctor. Deal with it.");
            RandomTextList.Add("Blue. No! Yellow!");
            RandomTextList.Add("Our pets' heads are falling off!");
            RandomTextList.Add("You suck! Surprising nobody!");
            
        }
        
        //Returns one of the random strings
        public static string ReturnRandomString()
        {
            string str = "";
            // Next(0, Count) gives an index from 0 to Count - 1. The list is filled in
            // LoadContent, so this must not be called before that.
            int rndInt =  CTLevelEditor.Random.Next(0,RandomTextList.Count);

            str = RandomTextList[rndInt];
            
            return str;
        }

        //Used to set the textures for the "storm" level to specified debug textures
        public static void SetupTextureInheritence()
        {
            // Storm slots become the debug textures, replacing any Storm texture loaded earlier.
            for (int i = 0; i <texStorm.Length; i++)
            {
                texStorm[i] = texDebug[i];
            }
        }

        public static void StartMenuTransition(ref MenuSystem newSystem)
        {
            newSystem.TransitionOut = false;
            newSystem.TransitionIn = true;
            newSystem.Active = true;
            bMenuTransitionIn = true;

            // The incoming menu starts 16 pixels past the right edge, less its own X offset. With
            // Right = 1280 and OffsetX = 100, that gives 1196.
            newSystem.TransitionOffset.X = SCREENAREA.Right - newSystem.OffsetX + 16;

            MenuTransitioning = true;
        }

        /// <summary>
        /// Without a target state, bAssignNewGameState is cleared, so finishing this transition
        /// keeps the current GameState.
        /// </summary>
        public static void StartMenuTransition(ref MenuSystem oldSystem, ref MenuSystem newSystem)
        {
            //Makes sure the old menu isn't both active AND transitioning at the same time
            oldSystem.TransitionIn = false;
            oldSystem.TransitionOut = true;

            newSystem.TransitionOffset.X = SCREENAREA.Right - newSystem.OffsetX + 16;

            newSystem.Active = true;
            newSystem.TransitionIn = true;
            newSystem.TransitionOut = false;
            MenuTransitioning = true;
            bAssignNewGameState = false;
        }

        public static void StartMenuTransition(ref MenuSystem oldSystem, ref MenuSystem newSystem, GameState state)
        {
            //Makes sure the old menu isn't both active AND transitioning at the same time
            oldSystem.TransitionOut = true;
            oldSystem.TransitionIn = false;

            newSystem.TransitionOffset.X = SCREENAREA.Right - newSystem.OffsetX + 16;

            newSystem.Active = true;
            newSystem.TransitionIn = true;
            newSystem.TransitionOut = false;
            MenuTransitioning = true;

            // TransitionState is applied mid-transition only because bAssignNewGameState is set.
            TransitionState = state;
            bAssignNewGameState = true;
        }

        public void UpdateBestResultStrings()
        {
            strPlayerBestResults.Clear();

            foreach (int nItem in PlayerBestResults)
            {
                strPlayerBestResults.Add(nItem.ToString());
            }
        }
    }
}
