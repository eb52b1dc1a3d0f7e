/*
 * Declares the state of a drawable game component that runs in-game play: input slots for two
 * pads, render targets and textures for a layered draw pipeline, effects, messages, lighting
 * presets and aiming-tool layout values. Most of these are assigned elsewhere. Many members are
 * static, so the current level, quadtree, effects, textures and end-level flag are reached through
 * the type rather than an instance. Field initializers run before the constructor and read
 * CTMain.graphics.GraphicsDevice and CTMain.Font36, so both must exist before the component is
 * built. The constructor calls Initialize at once, and three property setters derive dependent
 * state whenever they are assigned.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

#endregion

namespace CuteThingsDyingViolently
{
    //scenes are designed to have their own update calls, similar to another gameState
    //but also need to be aware of and cooperative with the gamestate
    //controlling the game
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public partial class CTIngame : DrawableGameComponent
    {
        public PhysObject lvlGhostObject = new PhysObject();
        /// <summary>
        /// Eight slots; each starts as Vector2.Zero until written.
        /// </summary>
        Vector2[] GhostPosition = new Vector2[8];
        /// <summary>
        /// Current and previous states, two slots each; they hold default GamePadState values until
        /// something stores polled input in them.
        /// </summary>
        public GamePadState[] PadState = new GamePadState[2];
        public GamePadState[] OldPadState = new GamePadState[2];
        /// <summary>
        /// Built in a field initializer, so constructing the component needs a live graphics device
        /// on CTMain.graphics.
        /// </summary>
        public SpriteBatch SpriteBatchHL = new SpriteBatch(CTMain.graphics.GraphicsDevice);
        GraphicsDevice graphicsDevice = CTMain.graphics.GraphicsDevice;

        #region boolean declarations

        private bool usedAimingTools;
        public bool UsedAimingTools
        {
            get { return usedAimingTools; }
            set
            {
                usedAimingTools = value;
                // The penalty text is only written when the flag turns on and a level is loaded.
                // Setting the flag back to false leaves the tracker string as it was.
                if (usedAimingTools && LevelCurrent != null)
                {
                    LevelCurrent.Ruleset.Tracker_strToolUsePenalty = " - 1";
                }
            }
        }
        public bool ShowBoundingBoxes = false;
        bool LightPass;
        #endregion
        #region Targetting Declarations

        
        /// <summary>
        /// Two slots, both starting at Vector2.Zero.
        /// </summary>
        private Vector2[] oldPosTargetPlayer = new Vector2[2];
        /// <summary>
        /// Static, so one quadtree is shared by every instance and by any code that reaches it
        /// through the type.
        /// </summary>
        public static Quadtree Quadtree;
        #endregion
        #region RenderTarget Declarations

        ContentManager Content;
        Rectangle[] rectPhysSelectFrame = new Rectangle[2];
        #region World Texture Swap Targets
        RenderTarget2D rtBloodDecals;
        RenderTarget2D rtBloodEmboss;
        #endregion

        /// <summary>
        /// Static and shared; UsedAimingTools checks it for null before touching its Ruleset.
        /// </summary>
        public static Level LevelCurrent;

        #region Render States
        /// <summary>
        /// Unlike the states below it, this one is not assigned here and stays null until set
        /// elsewhere.
        /// </summary>
        BlendState BlendStateDecals;
        /// <summary>
        /// The built-in states are shared static objects, so these fields only hold references to
        /// them and create no new state objects.
        /// </summary>
        BlendState BlendStateOpaque = BlendState.Opaque;
        BlendState BlendStateNonPre = BlendState.NonPremultiplied;
        BlendState BlendStateAdditive = BlendState.Additive;
        DepthStencilState DepthStencilDefault = DepthStencilState.Default;
        DepthStencilState DepthStencilRead = DepthStencilState.DepthRead;
        DepthStencilState DepthStencilNone = DepthStencilState.None;
        #endregion

        //This region is designated for render targets
        #region Render Targets
        #region Render Targets - GameWorld

        RenderTarget2D[] rtPhysSelection = new RenderTarget2D[2];
        /// <summary>
        /// These arrays start with null elements; each target must be created before it is used.
        /// </summary>
        RenderTarget2D[] rtPhysSelectionFinal = new RenderTarget2D[2];
        RenderTarget2D[] rtGbSelection1 = new RenderTarget2D[2];
        RenderTarget2D[] rtGbSelection2 = new RenderTarget2D[2];

        RenderTarget2D rtMask;
        RenderTarget2D rtDecals;
        
        #endregion
        #region Render Targets - End Of Pipeline

        RenderTarget2D rtLightMaskOriginal;
        RenderTarget2D rtLightMaskEditable;
        RenderTarget2D rtLightMaskNormal;
        RenderTarget2D rtLightCompile;

        RenderTarget2D rtPhysSelect;
        RenderTarget2D rtPhysSelectFinal;

        /// <summary>
        /// Renders Everything, Level, PhysObjects, Non-interactives. Perform pixel Post 
        /// processing effects that the player can experience.
        /// </summary>
        RenderTarget2D rtFinalComposite;    //everything but the lightmask
        RenderTarget2D rtFinalCompositeNoAlpha; //everything but the alpha channel
        RenderTarget2D rtFireHeat;          //heat
        RenderTarget2D rtFinalFX;           //xtra renders

        RenderTarget2D rtGb1;
        RenderTarget2D rtGb2;
        GaussianBlur gaussianBlur;
        GaussianBlur gaussianBlur8;

        Texture2D texPhysSelectFinal;
        Texture2D texTarget_Mask;
        Texture2D texFinalComposite;
        Texture2D texFinalFX;
        Texture2D texTarget_HeatMask;

        #endregion
        /// <summary>
        /// Both arrays start with null entries until textures are assigned.
        /// </summary>
        Texture2D[] texTarget_PhysSelection = new Texture2D[2];
        Texture2D[] texTarget_PhysSelectionFinal = new Texture2D[2];
        public static Texture2D texLight_Mask;
        public static Texture2D texLight_MaskBackup;
        #endregion

        // Whomever informs the gamestate that the level has ended
        // Whomever calls the endlevelcheck as true
        #region End of Level Declarations

        public bool bVoluntarilyEndedLevel = false;
        /// <summary>
        /// Static backing field, so the end-level flag is shared across all instances.
        /// </summary>
        static bool endLevelCheck = false;
        public static bool EndLevelCheck
        {
            get { return endLevelCheck; }
            set
            {
                endLevelCheck = value;
                // EndLevelCircleSize is only recalculated on a true assignment; setting false
                // keeps the last size.
                if (endLevelCheck)
                {
                    // Half the viewport width measured in 256-pixel units, plus 0.5. For example,
                    // a width of 1280 gives 1280 / 2 / 256 + 0.5 = 3.0.
                    EndLevelCircleSize = CTMain.graphics.GraphicsDevice.Viewport.Width / 2f / 256f + 0.5f;
                }
            }
        }
        Message msgEndLevel;
        /// <summary>
        /// Static messages can be reached without an instance; the non-static ones belong to a
        /// single component.
        /// </summary>
        public static Message msgEverythingDied;
        Message msgReadMessage;
        public static Message msgResetLevel;
        public static MessageBox mboxPause;
        static Message msgFailureRestart;
        static Message msgFailureQuit;
        //boss
        public static Message msgSpecialComplete;
        public static Message msgSpecialRetry;
        public static Message msgSpecialQuit;
        #endregion

        // Line of Sight Raycast Control
        #region Line of Sight Raycast Collision Declarations

        Rectangle BoundLeft, BoundRight, BoundDown, BoundUp;
        
        #endregion

        // This region is designated for effects, used during the drawing process
        #region Effects
        #region Game World Effects

        public static Effect fxSceneMask;
        // Drawn with only by CTAchievements, which the game does not construct, so it is not loaded.
        public static Effect fxGrayscale;
        public static Effect fxDecal;
        public static Effect fxSelection;
        public static Effect fxBlur;

        public static Effect fxNormalMap;
        public static Effect fxLighting;

        public static Effect fxGaussianBlur;
        public static Effect fxHeat;
        public static Effect fxBubble;

        #endregion
        #region Particles

        public static Effect fxBloodDecals;
        public static Effect fxZapper;

        Fire fire;
        ExplosionFlash flash;
        Zapper zapper;
        string strLaser = "specialLaser";
        #endregion
        #region Initialized Drawing Effects
        #endregion
        #endregion

        //This region is designated for textures    
        #region Textures
        #region Textures - End of pipeline
        #endregion
        #region Textures - Asthetic [In-Game]
        Texture2D texButtonLightOverlay;
        Texture2D texPowerupSlot;
        public static Texture2D texPowerupBubble;
        Texture2D texLightCircle256;
        public static Texture2D texLightCircle512;
        public static Texture2D texBomb;
        public static Texture2D texFXbubble;
        public static Texture2D texFXbubbleEffect;
        public static Texture2D texFXstar;
        #endregion

        #region Textures - Particles [In-Game]
        public static Texture2D texBloodPart01;
        public static Texture2D texBloodPart02;
        public static Texture2D texBloodSpray01;
        public static Texture2D texBonePart01;
        public static Texture2D texOilPart01;
        public static Texture2D texSparkPart01;
        public static Texture2D texFirePart01;
        public static Texture2D texSmokePartSm;
        public static Texture2D texSmokePartLg;
        public static Texture2D texSmokePart01a;
        public static Texture2D texSmokePart01b;

        public static Texture2D texWindPart01;
        public static Texture2D texWindPart02;

        public static Texture2D texCritterPart01;
        public static Texture2D texCritterPart02;

        public static Texture2D texRainPart01;
        public static Texture2D texWaterPart01;

        public static Texture2D texMachinePart01;
        public static Texture2D texMachinePart02;
        public static Texture2D texGravityPart01;
        public static Texture2D texPowerupPart01;

        public static Texture2D texBullseyePart01;

        public static Texture2D texSnowPart01;

        public static Texture2D texLeafPart01;
        public static Texture2D texLeafPart02;
        #endregion

        #region Textures - Particles {Blood Effects} Cache [In-Game]
        static Texture2D texBloodBackground;
        public static Texture2D texBloodSpatter01;
        public static Texture2D texBloodSpatter02;
        public static Texture2D texBloodSpatter03;
        public static Texture2D texBloodSpatter04;

        public static Texture2D texOilSpatter01;
        public static Texture2D texCharMark01;

        public static Texture2D texWaterSpatter01;
        public static Texture2D texWaterSpray01;

        public static Texture2D texLaserImpact01;
        public static Texture2D texGravityImpact01;
        public static Texture2D texExplosionFlash;
        public static Texture2D texColoredBlockPop;
        public static Texture2D texFire;
        public static Texture2D texHeat;
        public static Texture2D texElectricity;
        public static Texture2D texSplash01;
        public static Texture2D texSplash01Normal;

        public static Texture2D texShockwave;
        public static Texture2D texShockwaveFX;
        #endregion
        #region Textures - Level [In-Game]

        #region UTILS

        public static Texture2D texBossShieldSpectrum;
        Texture2D texElevatorMask;
        #endregion

        #endregion
        #region Textures - Ignore

        Texture2D texTargetFillColor, texDebugVert;
        #endregion

        #region Textures - Aiming Tool
        public static Texture2D texTarget;
        public static Texture2D texTargetFillBar;
        public static Texture2D texTargetFillRed;
        public static Texture2D texTargetArrow;

        /// <summary>
        /// A single-pixel source rectangle at the origin.
        /// </summary>
        Rectangle rectTargetFillColor = new Rectangle(0, 0, 1, 1);
        Color[] arrowColor = new Color[2];
        Rectangle[] rectFillBar = new Rectangle[2];
        #endregion
        #region Draw Positioning and Color [In-Game]
        /// <summary>
        /// Three fixed origins used when positioning the debug vertex, the fill bar and the arrow.
        /// </summary>
        Vector2 posDebugVertOrigin = new Vector2(4f, 512f), posFillBarOrigin = new Vector2(0f, 16f), posArrowOrigin = new Vector2(128f, 128f);
        /// <summary>
        /// 90 degrees expressed in radians, about 1.5708.
        /// </summary>
        float fFillBarRotation = MathHelper.ToRadians(90f);
        Vector2 vecMoveAmount = new Vector2(384f, 0f);
        Rectangle tempRect = default(Rectangle);
        #endregion
        #region Textures - Preview Aiming Tool
        Texture2D texPreviewArrow, texPreviewDot;
        Vector2 vecUp = new Vector2(0f, -1), vecZero = Vector2.Zero, vecOne = Vector2.One;

        Vector2 vec128 = new Vector2(128, 128), vec192 = new Vector2(192, 64), vec384 = new Vector2(384, 128);
        #endregion

        #endregion

        PhysObject testPhys;

        Critter crit;

        int indexA, indexB;

        #endregion
        #region Fx Lighting Colors

        public LightGlobal lgDebug = new LightGlobal(new Vector3(-1, 1, -0.35f), Color.Purple, Color.Pink);
        public LightGlobal lgStorm = new LightGlobal(new Vector3(0.35f, -1f, -0.35f), Color.Black, Color.DarkGray);
        public LightGlobal lgAutumn = new LightGlobal(new Vector3(-0.25f, 1f, -0.35f), Color.Orange, Color.Brown);

        #endregion
        #region Pause and Transition Declarations & Methods

        float fTransitionScaleGoal, fTransitionTimer, fTransitionScale, fTransitionDivider;
        float fDelay;

        #endregion
        #region TargetRetical Methods

        /// <summary>
        /// The array holds two list references that start as null; each list must be created before
        /// points are added.
        /// </summary>
        List<Vector2>[] TargetAimList = new List<Vector2>[2];

        private int temp;
        
        float YbuttonTimer;
        /// <summary>
        /// The event is static, so its subscribers stay attached to the type rather than to any one
        /// instance.
        /// </summary>
        public static event FlickEventHandler FlickHandler;
        #endregion

        #region people
        #region Player Controlled Force Feedback Shake

        public static float ShakeLimit
        {
            get { return shakeLimit; }
            set
            {
                shakeLimit = value;
                // Only the upper bound is enforced: values above 16 are cut to 16, and values at
                // or below 16, including negative ones, pass through unchanged.
                if (shakeLimit > 16f)
                {
                    shakeLimit = 16f;
                }

                // The cast applies before the doubling and truncates the limit. A value of 5.7
                // gives (int)5.7 = 5, so width and height become 10. A value of 20 is clamped to
                // 16 and gives 32.
                shakeBoundaries.Width = shakeBoundaries.Height = (int)shakeLimit * 2;
                // Offsetting X and Y by minus the limit centres the square on the origin. With a
                // limit of 16 it spans -16 to 16 on both axes.
                shakeBoundaries.X = shakeBoundaries.Y = -(int)shakeLimit;
            }
        }
        #endregion
        #region Physical Selection Tool

        bool[] resetDrag = new bool[2];
        Vector2[] vecPowerupLeft = new Vector2[2];
        Vector2[] vecPowerupRight = new Vector2[2];
        #endregion
        #region Debug

        Vector3 test = Vector3.Zero;
        Vector2 testVector;
        #endregion
        #endregion

        #region Constructor

        // Constructs the object
        public CTIngame(Game game)
            : base(game)
        {
            // Both orders are 1; draw and update order only matter relative to the other
            // components the game holds.
            DrawOrder = 1;
            this.UpdateOrder = 1;

            // Initialize runs inside the constructor, so Content and the sensitivity slots are
            // ready as soon as construction returns.
            this.Initialize();
        }

        public override void Initialize()
        {
            // A separate ContentManager over the game's services, so the assets it loads can be
            // unloaded as a group, apart from the game's main content.
            Content = new ContentManager(Game.Services);
            Content.RootDirectory = "Content";

            // Both sensitivity slots start at 1.0.
            Sensitivity[0] = 1.0f;
            Sensitivity[1] = 1.0f;
            
            base.Initialize();
        }

        #endregion


        #region End of Level Handling

        /// <summary>
        /// Three centred labels, one for each sensitivity step. They are built during field
        /// initialization, so CTMain.Font36 must already be loaded.
        /// </summary>
        Message msgSensitivity0 = new Message("Normal Sensitivity", CTMain.Font36, CTHUD.cWhite, 2f, HorizontalPosition.Center, VerticalPosition.Center);
        Message msgSensitivity1 = new Message("Higher Sensitivity", CTMain.Font36, CTHUD.cWhite, 2f, HorizontalPosition.Center, VerticalPosition.Center);
        Message msgSensitivity2 = new Message("Highest Sensitivity", CTMain.Font36, CTHUD.cWhite, 2f, HorizontalPosition.Center, VerticalPosition.Center);

        #endregion

        #region Involves Effects

        #region Special Effect Triggers
        /// <summary>
        /// A fixed pair of factors with unequal X and Y values.
        /// </summary>
        Vector2 ShakeAngle = new Vector2(0.95f, 0.7f);
        #endregion

        #endregion
    }
}
