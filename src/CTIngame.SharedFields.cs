/*
 * Static state shared by the in-game component's partial class: flags, timers, two-slot arrays,
 * power-up sprite cells, draw-depth constants, cached vectors and a prebuilt trial-end message
 * box. Because every field is static, all code in the class, and any outside code using the public
 * fields, reads and writes one copy, and values last for the life of the process unless code
 * resets them. The two-element arrays hold one entry per index, matching the player index carried
 * by the flick delegate.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;


namespace CuteThingsDyingViolently
{
    public partial class CTIngame : Microsoft.Xna.Framework.DrawableGameComponent
    {

        #region Tag and Update methods
        /// <summary>
        /// Handlers receive the flicked object and the index of the player who flicked it.
        /// </summary>
        public delegate void FlickEventHandler(PhysObject PhysObj, int Player);

        public static bool IsDrawing = false;
        public static bool AtDOL = false;
        public static bool LoggingCollisions = false;

        public static bool HasCheckedSpecialScores = false;

        public static GameTime ReferenceTime = new GameTime();

        public static float[] Sensitivity = new float[2];

        public static List<object> JunkList = new List<object>();

        public static int OriginalCritterCount = 0;


        public static Target[] TargetPlayer = new Target[2];

        public static Vector2[] posTargetPlayer = new Vector2[2];
        public static Point[] pntTargetPlayer = new Point[2];


        /// <summary>
        /// Holds the same instance as BlendState.AlphaBlend, so passing it selects standard alpha
        /// blending without building a new state object.
        /// </summary>
        public static BlendState BlendStateAlphaBlend = BlendState.AlphaBlend;

        private static float shakeLimit = 0;

        private static Vector2 ShakeOffset = Vector2.Zero;

        /// <summary>
        /// Spans -4 to +4 pixels on each axis: X and Y start at -4 and the width and height are 8.
        /// </summary>
        private static Rectangle shakeBoundaries = new Rectangle(-4, -4, 8, 8);

        private static int InitOffset = -1;

        private static float EndLevelCircleSize = 0;
        private static float EndLevelWait = 0;

        public static int TotalSaveableCritters = 0,
                          TotalDeadCritters = 0;

        private static float AutoLevelEndDelay = 0.0f;
        #endregion

        #region Power-up Stuff

        /// <summary>
        /// Each slot array has two entries, one per player index, as do the matching frame
        /// rectangles below.
        /// </summary>
        public static PowerupType[] PowerupSlot1 = new PowerupType[2];
        public static PowerupType[] PowerupSlot2 = new PowerupType[2];

        public static Rectangle[] PowerupSlot1Frame = new Rectangle[2];
        public static Rectangle[] PowerupSlot2Frame = new Rectangle[2];
        /// <summary>
        /// Power-up icons sit on a sheet of 128-pixel square cells, and each rectangle is its
        /// column times 128 by its row times 128. Shockwave is column 0 of row 1 at (0, 128), and
        /// Water is column 2 of that row at (256, 128).
        /// </summary>
        const int PU_WIDTH = 128, PU_HEIGHT = 128;
        public static Rectangle rectPU_Fireball = new Rectangle(0, 0, PU_WIDTH, PU_HEIGHT);
        public static Rectangle rectPU_Laser = new Rectangle(PU_WIDTH * 1, 0, PU_WIDTH, PU_HEIGHT);
        public static Rectangle rectPU_Gravity = new Rectangle(PU_WIDTH * 2, 0, PU_WIDTH, PU_HEIGHT);
        public static Rectangle rectPU_Bomb = new Rectangle(PU_WIDTH * 3, 0, PU_WIDTH, PU_HEIGHT);
        public static Rectangle rectPU_Shockwave = new Rectangle(0, PU_HEIGHT * 1, PU_WIDTH, PU_HEIGHT);
        public static Rectangle rectPU_Oil = new Rectangle(PU_WIDTH * 1, PU_HEIGHT * 1, PU_WIDTH, PU_HEIGHT);
        public static Rectangle rectPU_Water = new Rectangle(PU_WIDTH * 2, PU_HEIGHT * 1, PU_WIDTH, PU_HEIGHT);

        #endregion

        #region Aiming-type-related stuff

        private static LevelObject[] lvlHighlightObject = new LevelObject[2];

        public static PhysObject[] lvlDragObject = new PhysObject[2];

        #endregion

        #region Reticle-related stuff

        private static float GhostLastTargetAngle = -999;
        private static float GhostAllowedTime = 5.00f;
        private static float GhostCurrentTime = 0;
        private static float GhostAllowedDotTime = 0.50f;
        private static float GhostDotTime = 0;
        private static int GhostDots = 8;

        private static bool GhostVisible = false;
        private static float GhostAlpha = 1.0f;
        private static float GhostArrowAngle = 0;

        #endregion

        #region BG Colors
        public static List<Color> ColorList = new List<Color>();
        #endregion

        /// <summary>
        /// One shared generator, so all callers draw from a single sequence instead of each
        /// creating its own.
        /// </summary>
        public static Random Random = new Random();

        #region Sort Depth

        //The higher the sort, the further in you get.
        public static float sortBackgroundDeep = 1.00f;
        /// <summary>
        /// The background layers take the deepest values, 0.95 and 1.00, and solid level objects
        /// sit just in front of them at 0.91 and 0.90.
        /// </summary>
        public static float sortBackgroundNear = 0.95f;

        public static float sortSolidObjectsBackground = 0.91f; //Items that are equal to or belong to the background
        public static float sortSolidObjects = 0.90f; //Items that look like they belong to the level

        
        public static float sortDecalsBack = 0.87f;
        public static float sortDecalsFront = 0.85f;


        public static float sortElevators = 0.84f;
        public static float sortElevatorDoors = 0.82f;

        public static float sortSolidItems = 0.8f; //Physical items on level

        public static float sortDeadCritters = 0.50f;

        /// <summary>
        /// At 0.17, physical items are layered in front of critters at 0.20 even though critters
        /// are listed after them. Springs at 0.15 come in front of both.
        /// </summary>
        public static float sortPhysItems = 0.17f; //Stuff falling on top of your pet
        public static float sortCritters = 0.20f;  //Your pets

        public static float sortSprings = 0.15f;
        /// <summary>
        /// Shares 0.8 with sortSolidItems, so stop blocks and solid items are on one layer and
        /// depth does not decide their order.
        /// </summary>
        public static float sortStopBlocks = 0.8f; //Stop signs, with the physical items

        public static float sortParticleFX = 0.10f;

        public static float sortSubHUD = 0.05f;
        /// <summary>
        /// The HUD at 0 is the nearest layer, in front of sub-HUD elements at 0.05.
        /// </summary>
        public static float sortHUD = 0;


        #endregion

        private static int deadCheck = 0;

        private static bool waitForDeadMessage = false;

        #region Stuff related to running out of time in the trial

        /// <summary>
        /// Built when CTIngame's static fields are first initialised. CTMain.Font36, CTMain.Font24,
        /// CTMain.TITLESAFEAREA and the HUD's colours and message list must already be set up by
        /// then, because the box measures, centres and registers its text during construction. The
        /// BuyAndCancel prompt gives it two input lines beneath the wrapped body.
        /// </summary>
        public static MessageBox mboxTrialEnd = new MessageBox("What is this bucket-headed cardboard box robot? Does it pose a dire threat to that Critter? How will you destroy it? And is it capable of love? (Hint: no, don't be stupid.) These questions will be answered if you buy the full game!", CTMain.Font36, MessageBoxPrompt.BuyAndCancel, 800, 600);

        public static float CritterFadeTime = 2.5f;

        #endregion

        #region Vectors stored to avoid useless processing power wasting

        public static Vector2 vec2 = new Vector2(2, 2);
        public static Vector2 vec32 = new Vector2(32, 32);
        public static Vector2 vec64 = new Vector2(64, 64);
        public static Vector2 vec256 = new Vector2(256, 256);

        public static Vector2 vecBackgroundOrigin = new Vector2(640, 360);

        /// <summary>
        /// Starts at zero and holds no screen centre until code assigns one.
        /// </summary>
        public static Vector2 vecCenterScreen = new Vector2();

        public static Vector2 vecBackgroundPos = new Vector2();

        public static Vector2 vecFireOffset = new Vector2(0, -128); //Use to offset the fire images

        #endregion

        #region Timers

        public static float fireTimer = 0;

        #endregion

        public static float[] fArrowScale = new float[2];

        public static bool UpdateBloodFX = false;
        public static bool UpdateFirstBlood = false;
    }
}
