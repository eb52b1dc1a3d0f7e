/*
 * Runs the level editor as a drawable component with two phases, held in LevelEditorStatus. In the
 * startup phase, chained menus create, load or delete singleplayer or multiplayer levels; in the
 * editing phase, a cursor places, drags, rotates, recolors, links and deletes LevelObjects in
 * LevelCurrent. Update reads input and changes state every frame, and Draw renders the menus, the
 * level, link lines, player pointers, tooltips and the icon palette from those same fields. Text
 * entry goes through the Guide keyboard, whose callbacks GetNewLevelName and GetTypedChars pass
 * results back through retval and the NL flags that Update polls on later frames. Level names live
 * in the static LLContainer lists, and the load and delete menus list them in the same order, so a
 * menu index doubles as a list index.
 */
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
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Storage;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Editor state that other components read or switch is kept in static fields: status, current
    /// level, level lists, startup menus and shared textures. Instance fields hold the cursor,
    /// palette, drag, link and tooltip state that Update writes and Draw reads on the same frame.
    /// </summary>
    public class CTLevelEditor : DrawableGameComponent
    {
        #region Variable Fields & Properties

        /// <summary>
        /// Characters that GetNewLevelName replaces with '_' when it builds a level name, because
        /// that name becomes part of a save file name. Each typed character is compared against all
        /// 128 slots of this array.
        /// </summary>
        public static char[] IllegalChars = new char[128];
        public static Random Random = new Random();

        /// <summary>
        /// Holds the names of saved singleplayer levels (SPList) and multiplayer levels (MPList).
        /// The load and delete menus are built from these lists in list order, so a menu's
        /// CurrentSelection is used directly as an index into the matching list when loading or
        /// removing.
        /// </summary>
        public static LevelListContainer LLContainer;

        /// <summary>
        /// Created in Initialize, and used by LoadContent to load every texture this component
        /// owns.
        /// </summary>
        ContentManager Content;

        /// <summary>
        /// Raised together with NLwaitingOnText just before the new-level keyboard opens. Update
        /// creates the new level only when this is still true and GetNewLevelName has already
        /// cleared NLwaitingOnText; it then clears both, so the level is built once.
        /// </summary>
        bool NLstartingNewLevel = false;
        /// <summary>
        /// Stays true while the keyboard for a new level name is open. Only GetNewLevelName clears
        /// it, and it runs when that keyboard closes.
        /// </summary>
        bool NLwaitingOnText = false;

        /// <summary>
        /// Backing field for LevelEditorStatus; outside the setter, the shown code changes the
        /// status only through the property.
        /// </summary>
        static LevelEditorStatus levelEditorStatus;

        // The button an object is linked to, used when drawing link lines
        LevelObject tempActivator;

        // Used when checking links
        bool linkCheck;

        /// <summary>
        /// Changing between Startup and Editing goes through this setter. Besides storing the
        /// value, it marks every visible, non-persistent HUD message for a visibility reset and
        /// calls InputManager.StoreInputStates, and it does so on every assignment, including the
        /// one in the constructor.
        /// </summary>
        public static LevelEditorStatus LevelEditorStatus
        { 
            get { return levelEditorStatus; }
            set
            {
                levelEditorStatus = value;

                // Reset message Visibility
                if (CTHUD.MessageList.Count > 0)
                {
                    // Entries in the HUD message list may be null, so each one is checked before
                    // its flags are read.
                    foreach (Message msg in CTHUD.MessageList)
                    {
                        if (msg != null)
                        {
                            if (!msg.Persistent)
                            {
                                if (msg.Visible)
                                {
                                    msg.ResetVisibility = true;
                                }
                            }
                        }
                    }
                }

                InputManager.StoreInputStates();
            }
        }
        /// <summary>
        /// First startup menu, with New Level, Load Level and Delete Level. The chosen index is
        /// stored in SPMPSelection before the menu hands over to menuSPorMP.
        /// </summary>
        public static MenuSystem menuStartupOptions;
        /// <summary>
        /// Rebuilt each time a Load path is confirmed, from SPList or MPList depending on
        /// menuSPorMP. Update and Draw both read its Active flag.
        /// </summary>
        public static MenuSystem menuLoadLevel;
        MenuSystem menuDeleteLevel;
        /// <summary>
        /// Second startup menu, where selection 0 is Singleplayer and 1 is Multiplayer. Its
        /// CurrentSelection is still read after the transition away from it, to pick the name list
        /// for the load, delete and new-level steps.
        /// </summary>
        public static MenuSystem menuSPorMP;
        /// <summary>
        /// Confirmation box shown over menuDeleteLevel. While it is the current message box, A or
        /// Enter confirms the deletion, and B, Back or Escape closes it without deleting.
        /// </summary>
        MessageBox msgDeleteLevel;
        /// <summary>
        /// Back hint that Update shows only while the status is Startup.
        /// </summary>
        public static Message msgBack;
        /// <summary>
        /// Which startup entry was chosen: 0 for New Level, 1 for Load Level, 2 for Delete Level.
        /// The confirm handler of menuSPorMP branches on it, and Draw uses it to pick the title
        /// texture above menuSPorMP.
        /// </summary>
        int SPMPSelection;
        /// <summary>
        /// Command list opened with Back or Escape during editing. Unlike other boxes, it never
        /// triggers the early return at the top of Update. While it is open, A or E closes it, and
        /// Back or Escape saves and returns to the startup menus.
        /// </summary>
        public static MessageBox mboxLevelEditorInfo;
        /// <summary>
        /// Shown the first time the Editing phase runs while the player's first-time notice flag is
        /// unset. It has an Okay prompt, so the check at the top of Update stops editing while it
        /// is visible.
        /// </summary>
        public MessageBox mboxEditorFirstTime = new MessageBox(@"Welcome to the Level Editor, where you can make and play custom Singleplayer or Multiplayer levels. Hit the Back button to see a list of Commands you can perform. For advanced tips on designing levels, visit my webpage at www.studio.example.", CTMain.Font48,
            MessageBoxPrompt.Okay, 800, 600);

            /// <summary>
            /// Timed warning shown when a placement is refused because the level already holds as
            /// many objects as the editor allows.
            /// </summary>
            Message msgTooMany = new Message(@"You cannot place any more than 120 objects in a custom level.", CTMain.Font24,
                CTHUD.cWhite, 3f, HorizontalPosition.Center, VerticalPosition.Bottom);

            /// <summary>
            /// The texture for an object where a Button object is being Linked.
            /// </summary>
            public static Texture2D texButtonLinkSelect;
            /// <summary>
            /// A Texture2D to use as the LevelEditor's arrow cursor.
            /// </summary>
            public static Texture2D texArrow;
            /// <summary>
            /// A Texture2D of a single, pure white pixel.
            /// </summary>
            public static Texture2D texWhite;
            /// <summary>
            /// A Texture2D to use as a strange pointer on the exterior of a level, representing player 1.
            /// </summary>
            public static Texture2D texP1;
            /// <summary>
            /// A Texture2D to use as a strange pointer on the exterior of a level, representing player 2.
            /// </summary>
            public static Texture2D texP2;
            /// <summary>
            /// A Texture2D to use as a UI shortcut to a Critter object, facing right.
            /// </summary>
            public static Texture2D texCritterRight;
            /// <summary>
            /// A Texture2D to use as a UI shortcut to a Critter object, facing left.
            /// </summary>
            public static Texture2D texCritterLeft;
            /// <summary>
            /// A Texture2D to be used to display what is the title-safe draw area in 720 resolution.
            /// </summary>
            Texture2D texTSA_720p;
            /// <summary>
            /// The rectangle of the 720-resolution title-safe area.
            /// </summary>
            Rectangle rectTSA_720p;

            /// <summary>
            /// The arrow cursor of this Level Editor.
            /// </summary>
            Rectangle rectArrow;
            /// <summary>
            /// The arrow cursor's Vector2 position.
            /// </summary>
            Vector2 posArrow;
            /// <summary>
            /// The arrow's pointer, mostly to avoid collision detection problems.
            /// </summary>
            Rectangle rectArrowPoint;
            /// <summary>
            /// Contains a list of rectangle space where new objects can be placed.
            /// </summary>
            Rectangle[] rectIcon;
            /// <summary>
            /// Snapped or raw cursor position, worked out each frame from posArrow and copied into
            /// whichever object is held or dragged.
            /// </summary>
            Vector2 posArrowTemp = Vector2.Zero;
            /// <summary>
            /// Used for rendering the arrow.
            /// </summary>
            Vector2 posArrowOffset = new Vector2(3, 2);
            /// <summary>
            /// Used to snap object placement to a larger grid.
            /// </summary>
            bool ExactStep = true;

            /// <summary>
            /// Describes whether or not the HUD Icon Window is open.
            /// </summary>
            bool IconWindowOpen = false;
            /// <summary>
            /// A helper vector to move icons from their rectangle definitions to the center.
            /// </summary>
            Vector2 iconWindowCenter = Vector2.Zero;
            /// <summary>
            /// A helper Color for whether an icon in the Icon Window is above or not.
            /// </summary>
            Color iconWindowColor = Color.White;


            /// <summary>
            /// Level being edited. It is set by creating or loading a level, and set to null when a
            /// level is deleted. The Editing blocks of Update and Draw read it without a null
            /// check.
            /// </summary>
            public static Level LevelCurrent;

            /// <summary>
            /// Contains LE_Objects that have not yet been placed within the level.
            /// </summary>
            LevelObject[] iconLvlObject = new LevelObject[28];

            /// <summary>
            /// Palette object held by the cursor. While it is non-null, each A press places another
            /// copy of it, and B drops it. It also blocks dragging, linking and property changes.
            /// </summary>
            LevelObject lvlActiveObject = null;
            /// <summary>
            /// Placed object being dragged. It is kept only while A or the left mouse button stays
            /// down, and is set back to null on the first frame the button is up.
            /// </summary>
            LevelObject lvlMovingObject = null;
            /// <summary>
            /// Object picked for linking while LB or Q is held. On release it gets, as its
            /// Activator, the UniqueID of the Button under the cursor, or 0 if no Button is there.
            /// </summary>
            LevelObject lvlLinkObject = null;
            /// <summary>
            /// InfoPoint whose text is being typed. GetTypedChars writes the result into it and
            /// then sets this back to null.
            /// </summary>
            LevelObject lvlTextObject = null;
            
            /// <summary>
            /// Vector2 to move a player pointer rightwards a little to avoid overlap.
            /// </summary>
            Vector2 MP_PlayerPointer = Vector2.Zero;
            /// <summary>
            /// Origin to surround each player pointer to move it to the side of the screen.
            /// </summary>
            Vector2 MP_PlayerPointerOrigin = new Vector2(0, 32);

            /// <summary>
            /// Name labels for the 28 palette slots, indexed like iconLvlObject and rectIcon.
            /// Update hides every label each frame, and Draw then shows only the label of the cell
            /// under the cursor.
            /// </summary>
            Message[] iconLvlMsg = new Message[28];
            /// <summary>
            /// Reusable tooltip lines. Draw rewrites their text each frame to describe the object
            /// under the cursor.
            /// </summary>
            Message[] msgTooltip = new Message[5];
            /// <summary>
            /// Tooltip lines chosen for this frame, in display order from top to bottom.
            /// </summary>
            List<Message> TooltipList = new List<Message>();
            /// <summary>
            /// Widest line and summed height of the current tooltips. Each line adds its text
            /// height plus 20, and both totals decide on which side of the object the tooltip fits.
            /// </summary>
            float TooltipWidth;
            float TooltipHeight;
            /// <summary>
            /// Object the current tooltips describe. Its bounding rectangle anchors where they are
            /// placed.
            /// </summary>
            LevelObject TooltipObj;
            
            /// <summary>
            /// Draws so that the Line looks centered on the button it's attached to.
            /// </summary>
            Vector2 vecLinkMod = new Vector2(0, -16);
            /// <summary>
            /// The horizontal part of a line between a linked object and its button.
            /// </summary>
            Rectangle xRect = new Rectangle();
            /// <summary>
            /// The vertical part of a line between a linked object and its button.
            /// </summary>
            Rectangle yRect = new Rectangle();

            /// <summary>
            /// Output of the keyboard callbacks. GetNewLevelName leaves the finished name here for
            /// Update to read. GetTypedChars uses it as a working buffer before copying it into the
            /// InfoPoint.
            /// </summary>
            public string retval;
            /// <summary>
            /// Scratch string holding the raw keyboard text and then the output of each filtering
            /// pass.
            /// </summary>
            string testval;
            /// <summary>
            /// Characters that may be typed into level names and info points.
            /// </summary>
            string strAllowed = " ~1234567890-=!@#$%^&*()_+qwertyuiop[]asdfghjkl;'zxcvbnm,./QWERTYUIOP{}|ASDFGHJKL:ZXCVBNM<>?";

            // This is used to draw the level's background properly
            Vector2 backgroundPos;
            /// <summary>
            /// Set each frame to half the background texture's size, so the background is drawn
            /// centred on the centre of the title-safe area.
            /// </summary>
            Vector2 backgroundOrigin;

            #endregion

        /// <summary>
        /// Builds everything the editor reuses, once: palette objects, labels, tooltips, the help
        /// box and the startup menus. Most messages are registered with CTHUD here and are later
        /// shown or hidden only by flipping Visible. Initialize is then called directly.
        /// </summary>
        public CTLevelEditor(Game game)
            : base(game)
        {
            // Goes through the property setter, so the message reset and the input snapshot also
            // run during construction.
            LevelEditorStatus = LevelEditorStatus.Startup;

            // Level Editor Variables

            rectArrow = new Rectangle(CTMain.TITLESAFEAREA.Center.X,
                CTMain.TITLESAFEAREA.Center.Y, 32, 32);
            // A 1x1 hit point at the cursor's top-left corner. Every hit test in Update and Draw
            // uses this point rather than the 32x32 arrow rectangle.
            rectArrowPoint = new Rectangle(rectArrow.X, rectArrow.Y, 1, 1);
            posArrow = new Vector2(rectArrow.X, rectArrow.Y);

            // 28 palette cells, matching the 28 entries of iconLvlObject and iconLvlMsg.
            rectIcon = new Rectangle[28];

            // Strings the List of Objects, and basic information for placement.
            int objectNumber = 0;
            for (int i = 0; i < 4; i++)
            {
                for (int q = 0; q < 7; q++)
                {
                    // Lays out 4 rows of 7 cells, each 128 pixels, centred on the title-safe area.
                    // 7 x 128 = 896 wide, so the first column starts 448 left of centre; 4 x 128 =
                    // 512 tall, so the first row starts 256 above centre. Cells fill row by row,
                    // so index 7 is the first cell of the second row.
                    rectIcon[objectNumber++] = new Rectangle(CTMain.TITLESAFEAREA.Center.X - 448 + 128 * q, CTMain.TITLESAFEAREA.Center.Y - 256 + 128 * i, 128, 128);
                }
            }
            // Palette entries. The Rectangle sets each object's box, and the second argument is
            // passed to its constructor. From slot 10 on, the slot index and that argument no
            // longer match, so code must not use one in place of the other.
            iconLvlObject[0] = new LevelSolidObject(new Rectangle(0, 0, 64, 64), 0);
            iconLvlObject[1] = new LevelSolidObject(new Rectangle(0, 0, 128, 128), 1);
            iconLvlObject[2] = new LevelSolidObject(new Rectangle(0, 0, 128, 64), 2);
            iconLvlObject[3] = new LevelSolidObject(new Rectangle(0, 0, 64, 128), 3);
            iconLvlObject[4] = new LevelBreakableObject(new Rectangle(0, 0, 64, 64), 4);
            iconLvlObject[5] = new Critter(new Rectangle(0, 0, 50, 60), 5);
            iconLvlObject[6] = new Target(new Rectangle(0, 0, 64, 64), 6);
            iconLvlObject[7] = new Spikes(new Rectangle(0, 0, 64, 64), 7);
            iconLvlObject[8] = new Spring(new Rectangle(0, 0, 64, 64), 8);
            // The Spring, Fan, FireStarter and BossBot icons get a one-frame Animation whose frame
            // covers the whole sprite. Draw therefore takes its animated path for them, with that
            // full frame as the source rectangle.
            iconLvlObject[8].AnimationCurrent = new Animation(new Rectangle(0, 0, 64, 128), CTMain.GetTexture(LevelStyle.Debug, 8), 1, 1, 0);
            iconLvlObject[8].AnimationCurrent.animationFrame = new Rectangle(0, 0, 64, 128);
            iconLvlObject[9] = new BubbleMaker(new Rectangle(0, 0, 64, 64), 9);
            iconLvlObject[10] = new Buzzsaw(new Rectangle(0, 0, 128, 128), 10);
            // Same second argument as the large buzzsaw in slot 10, but with a 64x64 box, and both
            // its in-level scale and its palette scale set to 0.5.
            iconLvlObject[11] = new Buzzsaw(new Rectangle(0, 0, 64, 64), 10);
            iconLvlObject[11].Scale = 0.5f;
            iconLvlObject[11].ScaleLevelEditor = 0.5f;
            iconLvlObject[12] = new Oildrum(new Rectangle(0, 0, 64, 96), 11);
            iconLvlObject[13] = new Livewire(new Rectangle(0, 0, 32, 128), 13);
            // ScaleLevelEditor and PositionOffsetLE are read only where the palette draws icons,
            // so they change how an icon sits in its cell and nothing else in this file.
            iconLvlObject[13].ScaleLevelEditor = 0.65f;
            iconLvlObject[13].PositionOffsetLE.Y = -32;
            iconLvlObject[14] = new Fan(new Rectangle(0, 0, 128, 64), 15);
            iconLvlObject[14].AnimationCurrent = new Animation(new Rectangle(0, 0, 128, 64), CTMain.GetTexture(LevelStyle.Debug, 15), 1, 1, 0);
            iconLvlObject[14].AnimationCurrent.animationFrame = new Rectangle(0, 0, 128, 64);
            iconLvlObject[14].PositionOffsetLE = new Vector2(0, 16);
            iconLvlObject[15] = new Button(new Rectangle(0, 0, 64, 32), 16);
            iconLvlObject[15].PositionOffsetLE = new Vector2(0, 16);
            // Both button slots hold Button objects. The OneTouch flags set after the list are
            // what make one a one-touch button and the other a pressure button.
            iconLvlObject[16] = new Button(new Rectangle(0, 0, 64, 32), 22);
            iconLvlObject[16].PositionOffsetLE = new Vector2(0, 16);
            iconLvlObject[17] = new ButtonLight(new Rectangle(0, 0, 64, 64), 17);
            // The indicator light icon starts out red.
            iconLvlObject[17].Color = Color.Red;
            iconLvlObject[18] = new InfoPoint(new Rectangle(0, 0, 64, 64), 18);
            iconLvlObject[19] = new Elevator(new Rectangle(0, 0, 132, 164), 19);
            iconLvlObject[20] = new LevelColoredObject(new Rectangle(0, 0, 64, 32), 23);
            iconLvlObject[21] = new Bomb(new Rectangle(0, 0, 64, 64), 25);
            iconLvlObject[22] = new FireStarter(new Rectangle(0, 0, 128, 128), 26);
            iconLvlObject[22].AnimationCurrent = new Animation(new Rectangle(0, 0, 128, 128), CTMain.GetTexture(LevelStyle.Debug, 26), 1, 1, 0);
            iconLvlObject[22].AnimationCurrent.animationFrame = new Rectangle(0, 0, 128, 128);
            iconLvlObject[22].PositionOffsetLE = new Vector2(0, 32);
            iconLvlObject[23] = new Bullseye(new Rectangle(0, 0, 64, 64), 27);
            iconLvlObject[24] = new AmmoCreator(new Rectangle(0, 0, 64, 64), 28);
            iconLvlObject[25] = new Powerup(new Rectangle(0, 0, 64, 64), 29);
            iconLvlObject[26] = new Zapper(new Rectangle(0, 0, 64, 64), 40);
            iconLvlObject[27] = new BossBot(new Rectangle(0, 0, 256, 256), 48);
            iconLvlObject[27].AnimationCurrent = new Animation(new Rectangle(0, 0, 256, 256), CTMain.GetTexture(LevelStyle.Debug, 48), 1, 1, 0);
            iconLvlObject[27].AnimationCurrent.animationFrame = new Rectangle(0, 0, 256, 256);
            // Half scale lets the 256x256 sprite fit inside a 128-pixel palette cell.
            iconLvlObject[27].ScaleLevelEditor = 0.5f;
            iconLvlObject[27].PositionOffsetLE = new Vector2(0, 0);

            // One button icon places one-touch buttons, the other places pressure buttons.
            Button oneTB = (Button)iconLvlObject[15];
            oneTB.OneTouch = true;
            Button pressureB = (Button)iconLvlObject[16];
            pressureB.OneTouch = false;


            // Messages to be displayed when an object is selected to be placed.
            iconLvlMsg[0] = new Message("Solid Object", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[1] = new Message("Solid Object", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[2] = new Message("Solid Object", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[3] = new Message("Solid Object", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[4] = new Message("Breakable Object", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[5] = new Message("Critter", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[6] = new Message("Target", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[7] = new Message("Spikes", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[8] = new Message("Spring", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[9] = new Message("Bubble Maker", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[10] = new Message("Large Buzzsaw", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[11] = new Message("Small Buzzsaw", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[12] = new Message("Oil Drum", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[13] = new Message("Live Wire", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[14] = new Message("Fan", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[15] = new Message("One-Touch Button", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[16] = new Message("Pressure Button", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[17] = new Message("Button Indicator Light", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[18] = new Message("Info Point", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[19] = new Message("Elevator", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[20] = new Message("Toggleable Solid Object", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[21] = new Message("Bomb", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[22] = new Message("Fire", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[23] = new Message("Multiplayer Target", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[24] = new Message("Multiplayer Ammo Creator", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[25] = new Message("Multiplayer Powerup", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[26] = new Message("Electrical Zapper", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);
            iconLvlMsg[27] = new Message("Hate Bot", CTMain.Font24, CTHUD.cWhite, 0, HorizontalPosition.Center, VerticalPosition.Bottom);

            // Each label gets a 1-pixel black outline and is registered with the HUD once. From
            // then on, Update and Draw only flip its Visible flag.
            for (int i = 0; i < iconLvlMsg.Length; i++)
            {
                iconLvlMsg[i].AddOutline(1, CTHUD.cBlack);
                CTHUD.AddMessage(iconLvlMsg[i]);
            }

            // Tooltip messages
            msgTooltip[0] = new Message("[YB] Change Color", CTMain.Font24, CTHUD.cWhite, 0, Vector2.Zero);
            msgTooltip[1] = new Message("[DU] Rotate", CTMain.Font24, CTHUD.cWhite, 0, Vector2.Zero);
            msgTooltip[2] = new Message("[RB] Toggle", CTMain.Font24, CTHUD.cWhite, 0, Vector2.Zero);
            msgTooltip[3] = new Message("[LB] Link to Button", CTMain.Font24, CTHUD.cWhite, 0, Vector2.Zero);
            msgTooltip[4] = new Message("[RB] Mark as Expendable", CTMain.Font24, CTHUD.cWhite, 0, Vector2.Zero);
            // Tooltips are registered without outlines. Draw adds the outline the first time each
            // tooltip is shown.
            for (int i = 0; i < msgTooltip.Length; i++)
            {
                CTHUD.AddMessage(msgTooltip[i]);
            }

            // Detailed info box for gamers to use while using the Level Editor.
            mboxLevelEditorInfo = new MessageBox(new string[] { "Level Editor Commands:", "[AB] Place Object / Choose Object / Hold to Drag Object", "[BB] Cancel Object Placement / Open or Close Menu",
                "[XB] Delete Level Object", "[YB] Change Object Color", "[DU] Rotate Object", "[LB] Hold to Link Object to Button", "[RB] Change Object Properties", "[RT] or ", "[SB] Preview Level (with Autosave)", "[bB] Quit Level Editor from this Screen (with Autosave)",
                "[LT] Cycle Level Style Up or Down" }
            ,CTMain.Font18,
                MessageBoxPrompt.Okay, 720, 670);
            // Entry 0 is the heading. It gets the larger font and is left out of the offset loop
            // below.
            mboxLevelEditorInfo.Messages[0].Font = CTMain.Font24;
            // Moves entry 11, the trigger line, onto the same row as entry 8 and 96 pixels to its
            // right, so the two read as one line.
            mboxLevelEditorInfo.Messages[11].Position.Y = mboxLevelEditorInfo.Messages[8].Position.Y;
            mboxLevelEditorInfo.Messages[11].Position.X = mboxLevelEditorInfo.Messages[8].Position.X + 96;
            // Every entry except the heading is shifted 16 pixels right and 16 down, and gets its
            // button glyphs added.
            for (int i = 1; i < mboxLevelEditorInfo.Messages.Length; i++)
            {
                mboxLevelEditorInfo.Messages[i].Position += new Vector2(16, 16);
                mboxLevelEditorInfo.Messages[i].AddButtons();
            }
            


            // Starts hidden with a 1-pixel outline. The placement code later re-registers it and
            // turns it on as a 3-second timed message.
            msgTooMany.AddOutline(1, CTHUD.cBlack);
            msgTooMany.Visible = false;
            CTHUD.MessageList.Add(msgTooMany);



            objectNumber = 0;
            // Centres each palette object's bounding box in its cell. Example: a 64x64 block in a
            // cell centred at (x, y) gets its box at (x - 32, y - 32), while the 256x256 BossBot
            // box spills 64 pixels past each side of its 128-pixel cell.
            for (; objectNumber < iconLvlObject.Length; objectNumber++)
            {
                iconLvlObject[objectNumber].BoundingRectangle.X = rectIcon[objectNumber].Center.X - iconLvlObject[objectNumber].BoundingRectangle.Width / 2;
                iconLvlObject[objectNumber].BoundingRectangle.Y = rectIcon[objectNumber].Center.Y - iconLvlObject[objectNumber].BoundingRectangle.Height / 2;
            }

            msgBack = new Message("[BB] Previous Menu", CTMain.Font24,
                CTHUD.cDarkGray, 0, HorizontalPosition.Right, VerticalPosition.Bottom);
            CTHUD.AddMessage(msgBack);

            // TextHeight is the height of a '|' glyph. OffsetX centres the widest entry, 'Delete
            // Level', so all three entries share that left edge.
            menuStartupOptions = new MenuSystem(3);
            menuStartupOptions.MenuEntryList.Add(new MenuEntry("New Level"));
            menuStartupOptions.MenuEntryList.Add(new MenuEntry("Load Level"));
            menuStartupOptions.MenuEntryList.Add(new MenuEntry("Delete Level"));
            menuStartupOptions.SpriteFont = CTMain.Font36;
            menuStartupOptions.TextSpacing = 0;
            menuStartupOptions.TextHeight = CTMain.Font36.MeasureString("|").Y;
            menuStartupOptions.OffsetX = CTMain.TITLESAFEAREA.Center.X - CTMain.Font36.MeasureString("Delete Level").X / 2;
            menuStartupOptions.UpdateEntryPositions();
            // Spreads the entries between 128 pixels below the top of the title-safe area and 64
            // above its bottom. This is the only startup menu that starts active.
            menuStartupOptions.FitToVerticalArea(CTMain.TITLESAFEAREA.Y + 128, CTMain.TITLESAFEAREA.Bottom - 64, false);
            menuStartupOptions.Active = true;

            menuSPorMP = new MenuSystem(2);
            menuSPorMP.MenuEntryList.Add(new MenuEntry("Singleplayer"));
            menuSPorMP.MenuEntryList.Add(new MenuEntry("Multiplayer"));
            menuSPorMP.SpriteFont = CTMain.Font36;
            menuSPorMP.TextSpacing = 0;
            menuSPorMP.TextHeight = CTMain.Font36.MeasureString("|").Y;
            menuSPorMP.OffsetX = CTMain.TITLESAFEAREA.Center.X - menuSPorMP.SpriteFont.MeasureString("Singleplayer").X / 2;
            // Copies the startup menu's vertical offset after FitToVerticalArea has set it, so the
            // second menu appears at the same height. It stays inactive until a startup choice
            // transitions to it.
            menuSPorMP.OffsetY = menuStartupOptions.OffsetY;
            menuSPorMP.UpdateEntryPositions();
            menuSPorMP.Active = false;
            
            // Uses an OkayAndCancel prompt, so the early return at the top of Update, which
            // applies only to Okay boxes, does not stop the delete menu from handling the answer.
            msgDeleteLevel = new MessageBox("Are you sure you wish to delete this level?", CTMain.Font48, MessageBoxPrompt.OkayAndCancel, 640, 480);

            // Creates the ContentManager that LoadContent loads its textures through.
            Initialize();
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        public override void Initialize()
        {
            // A separate ContentManager built on the game's services and rooted at Content; every
            // editor texture is loaded through it.
            Content = new ContentManager(Game.Services);
            Content.RootDirectory = "Content";
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Marker drawn over every Button while the pad's LB is held during a link.
            texButtonLinkSelect = Content.Load<Texture2D>(@"Textures\HUD\buttonLinkSelect");

            texArrow = Content.Load<Texture2D>(@"Textures\arrow");
            texWhite = Content.Load<Texture2D>(@"Textures\white");
            texP1 = Content.Load<Texture2D>(@"Textures\Buttons\P1");
            texP2 = Content.Load<Texture2D>(@"Textures\Buttons\P2");
            texCritterLeft = Content.Load<Texture2D>(@"Textures\HUD\critter_Left");
            texCritterRight = Content.Load<Texture2D>(@"Textures\HUD\critter_Right");

            texTSA_720p = Content.Load<Texture2D>(@"Textures\HUD\tsa_720p");

            // Frame of a 1024x576 area, 80% of 1280x720 in each direction, centred on the
            // title-safe area: 512 pixels either side of centre and 288 above and below.
            rectTSA_720p = new Rectangle(CTMain.TITLESAFEAREA.Center.X - 512, CTMain.TITLESAFEAREA.Center.Y - 288, 1024, 576);

            base.LoadContent();
        }

        /// <summary>
        /// Runs one frame of the editor. It returns early while a blocking box is up, then handles
        /// the startup menus, then finishes a pending new level once its name has arrived. In
        /// Editing, it first repairs links and multiplayer references and then handles cursor and
        /// edit input. Most actions fire on a press edge: the button is down in the current state
        /// and up in the old one.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Any visible box with an Okay prompt, other than the help box, stops the whole
            // update, so nothing underneath reacts while it is up. Boxes with other prompts, such
            // as the delete confirmation, do not stop it.
            if (CTHUD.CurrentMessageBox != null)
            {
                if (CTHUD.CurrentMessageBox != mboxLevelEditorInfo)
                {
                    if (CTHUD.CurrentMessageBox.Visible)
                    {
                        if (CTHUD.CurrentMessageBox.Prompt == MessageBoxPrompt.Okay)
                        {
                            return;
                        }
                    }
                }
            }

            // msgBack is visible only in the Startup phase.
            if (LevelEditorStatus == LevelEditorStatus.Startup)
            {
                msgBack.Visible = true;
            }
            else
            {
                msgBack.Visible = false;
            }
            
            
            // Every menu flagged Active is updated first, and only then is any selection or back
            // input read.
            if (LevelEditorStatus == LevelEditorStatus.Startup)
            {
                if (menuStartupOptions.Active)
                {
                    menuStartupOptions.Update(gameTime);
                }
                if (menuLoadLevel.Active)
                {
                    menuLoadLevel.Update(gameTime);
                }
                if (menuDeleteLevel.Active)
                {
                    menuDeleteLevel.Update(gameTime);
                }
                if (menuSPorMP.Active)
                {
                    menuSPorMP.Update(gameTime);
                }

                if (menuStartupOptions.Active)
                {
                    // Keeps the second menu's entries at their home position while the startup
                    // menu is in use.
                    menuSPorMP.ResetPosition();
                    // SELECTION
                    if (CTMain.PadState.IsButtonDown(Buttons.A) && CTMain.OldPadState.IsButtonUp(Buttons.A) ||
                        CTMain.KeyState.IsKeyDown(Keys.Enter) && CTMain.OldKeyState.IsKeyUp(Keys.Enter))
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        // All three entries lead to the same Singleplayer or Multiplayer menu.
                        // Only SPMPSelection differs, and it decides what the second choice does.
                        if (menuStartupOptions.CurrentSelection == 0)
                        {
                            SPMPSelection = 0;
                            CTMain.StartMenuTransition(ref menuStartupOptions, ref menuSPorMP);
                        }
                        else if (menuStartupOptions.CurrentSelection == 1)
                        {
                            SPMPSelection = 1;
                            CTMain.StartMenuTransition(ref menuStartupOptions, ref menuSPorMP);
                        }
                        else if (menuStartupOptions.CurrentSelection == 2)
                        {
                            SPMPSelection = 2;
                            CTMain.StartMenuTransition(ref menuStartupOptions, ref menuSPorMP);
                        }
                    }

                    if (CTMain.PadState.IsButtonDown(Buttons.B) && CTMain.OldPadState.IsButtonUp(Buttons.B) ||
                        CTMain.PadState.IsButtonDown(Buttons.Back) && CTMain.OldPadState.IsButtonUp(Buttons.Back) ||
                        CTMain.KeyState.IsKeyDown(Keys.Escape) && CTMain.OldKeyState.IsKeyUp(Keys.Escape))
                    {
                        // B, Back or Escape returns to the main menu and switches the game state
                        // to MainMenu.
                        menuStartupOptions.ResetPosition();
                        CTMainMenu.MainMenu.ResetPosition();
                        CTMain.StartMenuTransition(ref menuStartupOptions, ref CTMainMenu.MainMenu, GameState.MainMenu);
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                    }
                    CTMain.InputManager.Update(gameTime);
                }

                if (menuLoadLevel.Active)
                {
                    // SELECTION
                    if (CTMain.PadState.IsButtonDown(Buttons.A) && CTMain.OldPadState.IsButtonUp(Buttons.A) ||
                        CTMain.KeyState.IsKeyDown(Keys.Enter) && CTMain.OldKeyState.IsKeyUp(Keys.Enter))
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        // '(Empty)' is the placeholder entry shown for an empty list, so it cannot
                        // be loaded.
                        if (menuLoadLevel.MenuEntryList[menuLoadLevel.CurrentSelection].Text != "(Empty)")
                        {
                            // The save file name is the menu text plus '.sav'. If a listed name
                            // has no file, nothing happens and the menu stays open.
                            if (StorageHandler.FileExists(menuLoadLevel.MenuEntryList[menuLoadLevel.CurrentSelection].Text + ".sav"))
                            {
                                if (menuSPorMP.CurrentSelection == 0)
                                {
                                    // menuSPorMP still holds the choice that built this menu, so
                                    // the same index reaches the matching name in SPList or
                                    // MPList.
                                    LevelCurrent = StorageHandler.LoadLevel(LLContainer.SPList[menuLoadLevel.CurrentSelection]);
                                }
                                else
                                {
                                    LevelCurrent = StorageHandler.LoadLevel(LLContainer.MPList[menuLoadLevel.CurrentSelection]);
                                }
                                // Levels saved by older versions may have critters that are not toggleable
                                foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                                {
                                    if (lo.Type == typeof(Critter))
                                    {
                                        if (!lo.Toggleable)
                                        {
                                            lo.Toggleable = true;
                                        }
                                    }
                                }
                                
                                // Setting Editing here lets the same Update call continue into the
                                // Editing block, which repairs the loaded level's links before any
                                // edit input is read.
                                LevelEditorStatus = LevelEditorStatus.Editing;
                            }
                        }
                    }

                    if (CTMain.PadState.IsButtonDown(Buttons.Back) && CTMain.OldPadState.IsButtonUp(Buttons.Back) ||
                        CTMain.PadState.IsButtonDown(Buttons.B) && CTMain.OldPadState.IsButtonUp(Buttons.B) ||
                        CTMain.KeyState.IsKeyDown(Keys.Escape) && CTMain.OldKeyState.IsKeyUp(Keys.Escape))
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        menuLoadLevel.ResetPosition();
                        menuSPorMP.ResetPosition();
                        CTMain.StartMenuTransition(ref menuLoadLevel, ref menuSPorMP);
                        // Leaves Update at once, so no later check in this frame handles the same
                        // press.
                        return;
                    }

                    CTMain.InputManager.Update(gameTime);
                }

                if (menuDeleteLevel.Active)
                {
                    // While the confirmation box is current, A and B, Back or Escape answer it.
                    // Otherwise the same inputs act on the delete menu itself.
                    if (CTHUD.MessageBoxOpen && CTHUD.CurrentMessageBox == msgDeleteLevel)
                    {
                        // SELECTION
                        if (CTMain.PadState.IsButtonDown(Buttons.A) && CTMain.OldPadState.IsButtonUp(Buttons.A) ||
                            CTMain.KeyState.IsKeyDown(Keys.Enter) && CTMain.OldKeyState.IsKeyUp(Keys.Enter))
                        {
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            msgDeleteLevel.Visible = false;
                            CTHUD.CurrentMessageBox = null;
                            // SaveLevelList below adds the level last edited to the list, which
                            // would bring a deleted level's name back.
                            LevelCurrent = null;
                            // Copying the current input states into the old ones uses up this
                            // press, so later edge checks see no new press.
                            CTMain.OldPadState = CTMain.PadState;
                            CTMain.OldKeyState = CTMain.KeyState;

                            // The menu entry, the name list and the save file are kept in step. An
                            // existing file is deleted first. The name is then removed from SPList
                            // or MPList at the menu's index, the list is saved, and the menu entry
                            // is removed last.
                            if (menuDeleteLevel.MenuEntryList[menuDeleteLevel.CurrentSelection].Text != "(Empty)")
                            {
                                if (StorageHandler.FileExists(menuDeleteLevel.MenuEntryList[menuDeleteLevel.CurrentSelection].Text + ".sav"))
                                {
                                    StorageHandler.DeleteFiles(menuDeleteLevel.MenuEntryList[menuDeleteLevel.CurrentSelection].Text + ".sav");
                                    if (menuSPorMP.CurrentSelection == 0)
                                    {
                                        LLContainer.SPList.RemoveAt(menuDeleteLevel.CurrentSelection);
                                    }
                                    else
                                    {
                                        LLContainer.MPList.RemoveAt(menuDeleteLevel.CurrentSelection);
                                    }
                                    StorageHandler.SaveLevelList(LLContainer);
                                    menuDeleteLevel.MenuEntryList.RemoveAt(menuDeleteLevel.CurrentSelection);
                                    // When the last name goes, the '(Empty)' placeholder is put
                                    // back, so the menu never ends up with no entries.
                                    if (menuDeleteLevel.MenuEntryList.Count >= 1)
                                    {
                                        menuDeleteLevel.ResetPosition();
                                    }
                                    else
                                    {
                                        menuDeleteLevel.MenuEntryList.Add(new MenuEntry("(Empty)"));
                                        menuDeleteLevel.UpdateEntryPositions();
                                        menuDeleteLevel.ResetPosition();
                                    }
                                }
                                else
                                {
                                    // If the name is listed but has no save file, only the menu
                                    // entry and the list entry are removed, and the list is saved.
                                    menuDeleteLevel.MenuEntryList.RemoveAt(menuDeleteLevel.CurrentSelection);
                                    if (menuSPorMP.CurrentSelection == 0)
                                    {
                                        LLContainer.SPList.RemoveAt(menuDeleteLevel.CurrentSelection);
                                    }
                                    else
                                    {
                                        LLContainer.MPList.RemoveAt(menuDeleteLevel.CurrentSelection);
                                    }
                                    StorageHandler.SaveLevelList(LLContainer);
                                    if (menuDeleteLevel.MenuEntryList.Count >= 1)
                                    {
                                        menuDeleteLevel.ResetPosition();
                                    }
                                    else
                                    {
                                        menuDeleteLevel.MenuEntryList.Add(new MenuEntry("(Empty)"));
                                        menuDeleteLevel.UpdateEntryPositions();
                                        menuDeleteLevel.ResetPosition();
                                    }
                                }
                            }
                        }

                        if (CTMain.PadState.IsButtonDown(Buttons.Back) && CTMain.OldPadState.IsButtonUp(Buttons.Back) ||
                            CTMain.PadState.IsButtonDown(Buttons.B) && CTMain.OldPadState.IsButtonUp(Buttons.B) ||
                            CTMain.KeyState.IsKeyDown(Keys.Escape) && CTMain.OldKeyState.IsKeyUp(Keys.Escape))
                        {
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            msgDeleteLevel.Visible = false;
                            CTHUD.CurrentMessageBox = null;
                        }
                    }
                    else
                    {
                        // SELECTION
                        if (CTMain.PadState.IsButtonDown(Buttons.A) && CTMain.OldPadState.IsButtonUp(Buttons.A) ||
                            CTMain.KeyState.IsKeyDown(Keys.Enter) && CTMain.OldKeyState.IsKeyUp(Keys.Enter))
                        {
                            // The placeholder entry cannot be deleted, so the confirmation box is
                            // not opened for it.
                            if (menuDeleteLevel.MenuEntryList[menuDeleteLevel.CurrentSelection].Text != "(Empty)")
                            {
                                CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                                msgDeleteLevel.Visible = true;
                                CTHUD.CurrentMessageBox = msgDeleteLevel;
                            }
                        }

                        if (CTMain.PadState.IsButtonDown(Buttons.Back) && CTMain.OldPadState.IsButtonUp(Buttons.Back) ||
                            CTMain.PadState.IsButtonDown(Buttons.B) && CTMain.OldPadState.IsButtonUp(Buttons.B) ||
                            CTMain.KeyState.IsKeyDown(Keys.Escape) && CTMain.OldKeyState.IsKeyUp(Keys.Escape))
                        {
                            CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                            menuDeleteLevel.ResetPosition();
                            menuSPorMP.ResetPosition();
                            CTMain.StartMenuTransition(ref menuDeleteLevel, ref menuSPorMP);
                            return;
                        }
                    }
                }

                if (menuSPorMP.Active)
                {
                    // SELECTION
                    if (CTMain.PadState.IsButtonDown(Buttons.A) && CTMain.OldPadState.IsButtonUp(Buttons.A) ||
                        CTMain.KeyState.IsKeyDown(Keys.Enter) && CTMain.OldKeyState.IsKeyUp(Keys.Enter))
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        // Selection 0 is Singleplayer and uses SPList. The Multiplayer branch
                        // below repeats the same three paths with MPList.
                        if (menuSPorMP.CurrentSelection == 0)
                        {
                            if (SPMPSelection == 0)
                            {
                                // Choosing a new level to create.
                                if (!Guide.IsVisible)
                                {
                                    try
                                    {
                                        NLstartingNewLevel = true;
                                        NLwaitingOnText = true;

                                        SPMPSelection = 0;
                                        Guide.BeginShowKeyboardInput(CTMain.IndexP1, "New Level", "Enter New Level name", CTMain.ReturnRandomString(), GetNewLevelName, null);
                                    }
                                    catch
                                    {
                                    }

                                }
                            }

                            if (SPMPSelection == 1)
                            {
                                // Choosing a level to load
                                menuLoadLevel = new MenuSystem(6);
                                string LoggestNameHereInTheWoods = "";
                                if (LLContainer.SPList.Count > 0)
                                {
                                    foreach (string s in LLContainer.SPList)
                                    {
                                        menuLoadLevel.MenuEntryList.Add(new MenuEntry(s));
                                        if (s.Length > LoggestNameHereInTheWoods.Length)
                                        {
                                            LoggestNameHereInTheWoods = s;
                                        }
                                    }
                                }
                                else
                                {
                                    menuLoadLevel.MenuEntryList.Add(new MenuEntry("(Empty)"));
                                }
                                
                                menuLoadLevel.SpriteFont = CTMain.Font36;
                                menuLoadLevel.TextHeight = CTMain.Font36.MeasureString("|").Y;
                                menuLoadLevel.TextSpacing = 0;
                                menuLoadLevel.OffsetX = CTMain.TITLESAFEAREA.X + 32;
                                menuLoadLevel.UpdateEntryPositions();
                                menuLoadLevel.OffsetY = CTMain.TITLESAFEAREA.Y + 32;
                                menuLoadLevel.UpdateEntryPositions();
                                // Fits as many rows as the title-safe area allows with 128 pixels
                                // spare, minus one. Example: a 648-pixel-tall area with 40-pixel
                                // rows gives (520 / 40) - 1 = 12 entries. OffsetY then puts the
                                // top row 13 row heights, 520 pixels, above the area's bottom.
                                menuLoadLevel.MaxDisplayEntries = (int)((CTMain.TITLESAFEAREA.Height - 128) /
                                    (menuLoadLevel.TextHeight + menuLoadLevel.TextSpacing)) - 1;
                                menuLoadLevel.OffsetY = CTMain.TITLESAFEAREA.Bottom - (menuLoadLevel.TextHeight + menuLoadLevel.TextSpacing) * (menuLoadLevel.MaxDisplayEntries + 1);
                                menuLoadLevel.UpdateEntryPositions();
                                menuLoadLevel.ResetPosition();

                                CTMain.StartMenuTransition(ref menuSPorMP, ref menuLoadLevel);
                            }

                            if (SPMPSelection == 2)
                            {
                                // Choosing a level to delete
                                menuDeleteLevel = new MenuSystem(6);
                                string LoggestNameHereInCenterPark = "";
                                if (LLContainer.SPList.Count > 0)
                                {
                                    foreach (string s in LLContainer.SPList)
                                    {
                                        menuDeleteLevel.MenuEntryList.Add(new MenuEntry(s));
                                        if (s.Length > LoggestNameHereInCenterPark.Length)
                                        {
                                            LoggestNameHereInCenterPark = s;
                                        }
                                    }
                                }
                                else
                                {
                                    menuDeleteLevel.MenuEntryList.Add(new MenuEntry("(Empty)"));
                                }
                                
                                menuDeleteLevel.SpriteFont = CTMain.Font36;
                                menuDeleteLevel.TextSpacing = 0;
                                menuDeleteLevel.TextHeight = CTMain.Font36.MeasureString("|").Y;
                                menuDeleteLevel.OffsetX = CTMain.TITLESAFEAREA.X + 32;
                                menuDeleteLevel.UpdateEntryPositions();
                                menuDeleteLevel.OffsetY = CTMain.TITLESAFEAREA.Y + 32;
                                menuDeleteLevel.MaxDisplayEntries = (int)((CTMain.TITLESAFEAREA.Height - 128) /
                                    (menuDeleteLevel.TextHeight + menuDeleteLevel.TextSpacing)) - 1;
                                menuDeleteLevel.OffsetY = CTMain.TITLESAFEAREA.Bottom - (menuDeleteLevel.TextHeight + menuDeleteLevel.TextSpacing) * (menuDeleteLevel.MaxDisplayEntries + 1);
                                menuDeleteLevel.UpdateEntryPositions();
                                menuDeleteLevel.ResetPosition();


                                CTMain.StartMenuTransition(ref menuSPorMP, ref menuDeleteLevel);
                            }

                        }
                        else if (menuSPorMP.CurrentSelection == 1)
                        {
                            // Same as the Singleplayer branch, except that names come from, and
                            // are added to, MPList.
                            if (SPMPSelection == 0)
                            {
                                // Choosing a new level to create.
                                if (!Guide.IsVisible)
                                {
                                    try
                                    {
                                        NLstartingNewLevel = true;
                                        NLwaitingOnText = true;

                                        SPMPSelection = 0;
                                        Guide.BeginShowKeyboardInput(CTMain.IndexP1, "New Level", "Enter New Level name", CTMain.ReturnRandomString(), GetNewLevelName, null);
                                    }
                                    catch
                                    {
                                    }

                                }
                            }

                            if (SPMPSelection == 1)
                            {
                                // Choosing a level to load
                                menuLoadLevel = new MenuSystem(6);
                                string LoggestNameHereInTheWoods = "";
                                if (LLContainer.MPList.Count > 0)
                                {
                                    foreach (string s in LLContainer.MPList)
                                    {
                                        menuLoadLevel.MenuEntryList.Add(new MenuEntry(s));
                                        if (s.Length > LoggestNameHereInTheWoods.Length)
                                        {
                                            LoggestNameHereInTheWoods = s;
                                        }
                                    }
                                }
                                else
                                {
                                    menuLoadLevel.MenuEntryList.Add(new MenuEntry("(Empty)"));
                                }
                                
                                menuLoadLevel.SpriteFont = CTMain.Font36;
                                menuLoadLevel.TextSpacing = 0;
                                menuLoadLevel.TextHeight = CTMain.Font36.MeasureString("|").Y;
                                menuLoadLevel.OffsetX = CTMain.TITLESAFEAREA.X + 32;
                                menuLoadLevel.UpdateEntryPositions();
                                menuLoadLevel.OffsetY = CTMain.TITLESAFEAREA.Y + 32;
                                menuLoadLevel.UpdateEntryPositions();
                                menuLoadLevel.MaxDisplayEntries = (int)((CTMain.TITLESAFEAREA.Height - 128) /
                                    (menuLoadLevel.TextHeight + menuLoadLevel.TextSpacing)) - 1;
                                menuLoadLevel.OffsetY = CTMain.TITLESAFEAREA.Bottom - (menuLoadLevel.TextHeight + menuLoadLevel.TextSpacing) * (menuLoadLevel.MaxDisplayEntries + 1);
                                menuLoadLevel.UpdateEntryPositions();
                                menuLoadLevel.ResetPosition();
                                CTMain.StartMenuTransition(ref menuSPorMP, ref menuLoadLevel);
                            }

                            if (SPMPSelection == 2)
                            {
                                // Choosing a level to delete
                                menuDeleteLevel = new MenuSystem(6);
                                string LoggestNameHereInTheWoods = "";
                                if (LLContainer.MPList.Count > 0)
                                {
                                    foreach (string s in LLContainer.MPList)
                                    {
                                        menuDeleteLevel.MenuEntryList.Add(new MenuEntry(s));
                                        if (s.Length > LoggestNameHereInTheWoods.Length)
                                        {
                                            LoggestNameHereInTheWoods = s;
                                        }
                                    }
                                }
                                else
                                {
                                    menuDeleteLevel.MenuEntryList.Add(new MenuEntry("(Empty)"));
                                }
                                
                                menuDeleteLevel.SpriteFont = CTMain.Font36;
                                menuDeleteLevel.TextSpacing = 0;
                                menuDeleteLevel.TextHeight = CTMain.Font36.MeasureString("|").Y;
                                menuDeleteLevel.OffsetX = CTMain.TITLESAFEAREA.X + 32;
                                menuDeleteLevel.UpdateEntryPositions();
                                menuDeleteLevel.OffsetY = CTMain.TITLESAFEAREA.Y + 32;
                                menuDeleteLevel.MaxDisplayEntries = (int)((CTMain.TITLESAFEAREA.Height - 128) /
                                    (menuDeleteLevel.TextHeight + menuDeleteLevel.TextSpacing)) - 1;
                                menuDeleteLevel.OffsetY = CTMain.TITLESAFEAREA.Bottom - (menuDeleteLevel.TextHeight + menuDeleteLevel.TextSpacing) * (menuDeleteLevel.MaxDisplayEntries + 1);
                                menuDeleteLevel.UpdateEntryPositions();
                                menuDeleteLevel.ResetPosition();
                                CTMain.StartMenuTransition(ref menuSPorMP, ref menuDeleteLevel);
                            }
                        }
                    }

                    // Back from the second menu returns to the startup menu, and the position of
                    // every menu is reset first.
                    if (CTMain.PadState.IsButtonDown(Buttons.Back) && CTMain.OldPadState.IsButtonUp(Buttons.Back) ||
                        CTMain.PadState.IsButtonDown(Buttons.B) && CTMain.OldPadState.IsButtonUp(Buttons.B) ||
                        CTMain.KeyState.IsKeyDown(Keys.Escape) && CTMain.OldKeyState.IsKeyUp(Keys.Escape))
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        menuDeleteLevel.ResetPosition();
                        menuLoadLevel.ResetPosition();
                        menuStartupOptions.ResetPosition();
                        menuSPorMP.ResetPosition();
                        CTMain.StartMenuTransition(ref menuSPorMP, ref menuStartupOptions);
                    }
                }
            }
                
            // Runs once GetNewLevelName has cleared NLwaitingOnText. Both flags are cleared first,
            // so the level is created only once.
            if (!NLwaitingOnText && NLstartingNewLevel)
            {
                NLstartingNewLevel = false;
                NLwaitingOnText = false;
                // Avoid overlapping level names
                bool notInUse = true;
                int cuteObjectiveDanger = 1;
                string newLevelNameSample = retval;
                do
                {
                    // The list is chosen from menuSPorMP's current selection, the same one used
                    // below when the name is added.
                    List<string> dymensionalArray = menuSPorMP.CurrentSelection == 0 ? LLContainer.SPList : LLContainer.MPList;

                    foreach (string s in dymensionalArray)
                    {
                        if (s == newLevelNameSample)
                        {
                            notInUse = false;
                            newLevelNameSample = retval + " (" + cuteObjectiveDanger.ToString() + ")";
                            cuteObjectiveDanger++;
                            break;
                        }
                        notInUse = true;
                    }
                } while (!notInUse);
                // Add new level to the level list container
                if (menuSPorMP.CurrentSelection == 0)
                {
                    // The name is added to the list only if a storage container opens; the level
                    // is created either way.
                    StorageContainer container = StorageHandler.OpenContainer(StorageHandler.Device);
                    if (container != null)
                    {
                        LLContainer.SPList.Add(newLevelNameSample);
                        container.Dispose();
                    }
                    LevelCurrent = new Level(RulesetType.Singleplayer);
                }
                else if (menuSPorMP.CurrentSelection == 1)
                {
                    StorageContainer container = StorageHandler.OpenContainer(StorageHandler.Device);
                    if (container != null)
                    {
                        LLContainer.MPList.Add(newLevelNameSample);
                        container.Dispose();
                    }
                    LevelCurrent = new Level(RulesetType.Multiplayer);
                }

                // LevelCurrent gets the numbered name, which may differ from what was typed.
                LevelCurrent.Name = newLevelNameSample;

                LevelEditorStatus = LevelEditorStatus.Editing;
            }


            if (LevelEditorStatus == LevelEditorStatus.Editing)
            {
                // On the first edit, the notice flag is set, a save of player progress is
                // scheduled at once, and the welcome box becomes the current message box.
                if (!CTMain.PlayerInfo.Notice_LevelEditorFirstTime)
                {
                    CTMain.PlayerInfo.Notice_LevelEditorFirstTime = true;
                    StorageHandler.ScheduleSavePlayerProgress();
                    CTHUD.CurrentMessageBox = mboxEditorFirstTime;
                }
                
                // First; organize the list in order from Draw Depths specified by each object.
                LevelCurrent.ListAllObjects.Sort(delegate(LevelObject o1, LevelObject o2)
                {
                    return (o1.DrawOrder + o1.DrawOrderModifier).CompareTo(o2.DrawOrder + o2.DrawOrderModifier);
               });
                // Next; make sure Linked buttons actually exist, and that level variables point towards objects that really exist.
                foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                {
                    if (lo.Activator != 0)
                    {
                        linkCheck = false;
                        foreach (LevelObject lo2 in LevelCurrent.ListAllObjects)
                        {
                            if (lo2.UniqueID == lo.Activator)
                            {
                                linkCheck = true;
                            }
                        }

                        if (!linkCheck)
                        {
                            lo.Activator = 0;
                        }
                    }
                }

                // The multiplayer slots store UniqueIDs, with -1 meaning empty. Any slot pointing
                // at an object that no longer exists is reset to -1.
                if (LevelCurrent.MP_TargetPlayer1 >= 0)
                {
                    if (!Exists(LevelCurrent.MP_TargetPlayer1))
                    {
                        LevelCurrent.MP_TargetPlayer1 = -1;
                    }
                }
                if (LevelCurrent.MP_TargetPlayer2 >= 0)
                {
                    if (!Exists(LevelCurrent.MP_TargetPlayer2))
                    {
                        LevelCurrent.MP_TargetPlayer2 = -1;
                    }
                }
                if (LevelCurrent.MP_Elevator1 >= 0)
                {
                    if (!Exists(LevelCurrent.MP_Elevator1))
                    {
                        LevelCurrent.MP_Elevator1 = -1;
                    }
                }
                if (LevelCurrent.MP_Elevator2 >= 0)
                {
                    if (!Exists(LevelCurrent.MP_Elevator2))
                    {
                        LevelCurrent.MP_Elevator2 = -1;
                    }
                }

                // Finally, if the ruleset is multiplayer but the level creator was lazy with the setup, autocorrect them.
                if (LevelCurrent.RulesetType == RulesetType.Multiplayer)
                {
                    // When slot 1 is empty and slot 2 is not, slot 2 moves into slot 1, so a
                    // single chosen target or elevator always sits in slot 1.
                    if (LevelCurrent.MP_TargetPlayer1 < 0 && LevelCurrent.MP_TargetPlayer2 >= 0)
                    {
                        LevelCurrent.MP_TargetPlayer1 = LevelCurrent.MP_TargetPlayer2;
                        LevelCurrent.MP_TargetPlayer2 = -1;
                    }
                    if (LevelCurrent.MP_Elevator1 < 0 && LevelCurrent.MP_Elevator2 >= 0)
                    {
                        LevelCurrent.MP_Elevator1 = LevelCurrent.MP_Elevator2;
                        LevelCurrent.MP_Elevator2 = -1;
                    }
                }

                // While the help box is up, all editing input is skipped, and this branch always
                // ends in return.
                if (mboxLevelEditorInfo.Visible && CTHUD.CurrentMessageBox == mboxLevelEditorInfo)
                {
                    // A or E closes the box and marks the press as seen.
                    if (CTMain.PadState.IsButtonDown(Buttons.A) && CTMain.OldPadState.IsButtonUp(Buttons.A) ||
                        CTMain.KeyState.IsKeyDown(Keys.E) && CTMain.OldKeyState.IsKeyUp(Keys.E))
                    {
                        mboxLevelEditorInfo.Visible = false;
                        CTHUD.CurrentMessageBox = null;
                        CTMain.OldPadState = CTMain.PadState;
                        CTMain.OldKeyState = CTMain.KeyState;
                    }
                    if (CTMain.PadState.IsButtonDown(Buttons.Back) && CTMain.OldPadState.IsButtonUp(Buttons.Back) ||
                        CTMain.KeyState.IsKeyDown(Keys.Escape) && CTMain.OldKeyState.IsKeyUp(Keys.Escape))
                    {
                        // Back or Escape with the help box open saves the name list, schedules a
                        // save of the level and goes back to the startup menus. The setter call
                        // also stores input states.
                        StorageHandler.SaveLevelList(LLContainer);
                        StorageHandler.ScheduleSaveLevel(LevelCurrent);
                        System.Console.WriteLine("Saving level...");
                        menuStartupOptions.ResetPosition();
                        LevelEditorStatus = LevelEditorStatus.Startup;
                        mboxLevelEditorInfo.Visible = false;
                        CTHUD.CurrentMessageBox = null;
                        CTMain.OldPadState = CTMain.PadState;
                        CTMain.OldKeyState = CTMain.KeyState;
                    }
                    return;
                }
                else
                {
                    // Level editor Icon Window overhaul

                    // CLOSE / OPEN Icon Window
                    if (CTMain.PadState.IsButtonDown(Buttons.B) && CTMain.OldPadState.IsButtonUp(Buttons.B) ||
                        CTMain.MouseState.RightButton == ButtonState.Pressed && CTMain.OldMouseState.RightButton != ButtonState.Pressed)
                    {
                        if (!Guide.IsVisible)
                        {
                            if (lvlActiveObject == null)
                            {
                                IconWindowOpen = !IconWindowOpen;
                            }
                            else
                            {
                                lvlActiveObject = null;
                            }
                        }
                    }

                    // Make all of the Icon Windows message descriptions disappear, later to be reset accordingly by a selection.
                    for (int i = 0; i < iconLvlMsg.Length; i++)
                    {
                        iconLvlMsg[i].Visible = false;
                    }

                    if (IconWindowOpen)
                    {
                        // Place an icon down
                        if (CTMain.PadState.IsButtonDown(Buttons.A) && CTMain.OldPadState.IsButtonUp(Buttons.A) ||
                            (CTMain.MouseState.LeftButton == ButtonState.Pressed && CTMain.OldMouseState.RightButton == ButtonState.Released))
                        {
                            for (int i = 0; i < rectIcon.Length; i++)
                            {
                                if (rectIcon[i].Contains(rectArrowPoint))
                                {
                                    lvlActiveObject = iconLvlObject[i].Clone();
                                    lvlActiveObject.Position = posArrow;
                                }
                            }
                            IconWindowOpen = false;
                            return;
                        }
                    }

                    //MOVE CURSOR
                    if (CTMain.PadState.IsConnected)
                    {
                        // The left stick moves the cursor up to 10 pixels per frame. Y is
                        // subtracted because pushing the stick up gives a positive value while
                        // screen Y grows downward.
                        posArrow.X += CTMain.PadState.ThumbSticks.Left.X * 10;
                        posArrow.Y -= CTMain.PadState.ThumbSticks.Left.Y * 10;
                    }
                    // Any change in mouse state, even a click without movement, moves the cursor
                    // to the mouse position, overriding the stick for this frame.
                    if (CTMain.MouseState != CTMain.OldMouseState)
                    {
                        posArrow.X = CTMain.MouseState.X;
                        posArrow.Y = CTMain.MouseState.Y;
                    }


                    // Keep the cursor on the screen.
                    if (posArrow.X < 0)
                    {
                        posArrow.X = 0;
                    }
                    if (posArrow.X > CTMain.graphics.GraphicsDevice.Viewport.Width)
                    {
                        posArrow.X = CTMain.graphics.GraphicsDevice.Viewport.Width;
                    }
                    if (posArrow.Y < 0)
                    {
                        posArrow.Y = 0;
                    }
                    if (posArrow.Y > CTMain.graphics.GraphicsDevice.Viewport.Height)
                    {
                        posArrow.Y = CTMain.graphics.GraphicsDevice.Viewport.Height;
                    }
                    // The arrow rectangle and its 1x1 hit point follow the clamped position.
                    rectArrow.X = (int)posArrow.X;
                    rectArrow.Y = (int)posArrow.Y;
                    rectArrowPoint.X = rectArrow.X;
                    rectArrowPoint.Y = rectArrow.Y;

                    // Object follows cursor
                    if (ExactStep)
                    {
                        posArrowTemp.X = (int)(posArrow.X / 16) * 16;
                        posArrowTemp.Y = (int)(posArrow.Y / 16) * 16;
                    }
                    else
                    {
                        posArrowTemp.X = posArrow.X;
                        posArrowTemp.Y = posArrow.Y;
                    }
                    if (lvlActiveObject != null)
                    {
                        lvlActiveObject.Position = posArrowTemp;
                    }

                    // Place down an object
                    if (!IconWindowOpen && lvlActiveObject != null)
                    {
                        if (CTMain.PadState.IsButtonDown(Buttons.A) && CTMain.OldPadState.IsButtonUp(Buttons.A) ||
                            (CTMain.MouseState.LeftButton == ButtonState.Pressed && CTMain.OldMouseState.LeftButton == ButtonState.Released))
                        {
                            // The held object is cloned into the level and stays held, so every
                            // further press places another copy. Once the level holds too many
                            // objects, msgTooMany shows for 3 seconds instead.
                            if (LevelCurrent.ListAllObjects.Count <= 120)
                            {
                                lvlActiveObject.Clone(LevelCurrent);
                            }
                            else
                            {
                                // An expired timed message is taken off the HUD's list, so it
                                // is put back before it shows again.
                                CTHUD.AddMessage(msgTooMany);
                                msgTooMany.Visible = true;
                                msgTooMany.TimerActive = true;
                                msgTooMany.DisplayTime = 3;
                            }
                        }
                    }

                    // RecentChange is cleared once A is up or the mouse button is pressed. While
                    // it stays set, holding A does not start a drag.
                    if (InputManager.RecentChange)
                    {
                        if (CTMain.PadState.IsButtonUp(Buttons.A) || CTMain.MouseState.LeftButton == ButtonState.Pressed)
                        {
                            InputManager.RecentChange = false;
                        }
                    }

                    // Grab an object to move
                    if (!IconWindowOpen && lvlActiveObject == null)
                    {
                        // A drag needs A or the left mouse button held, not newly pressed. The
                        // first object in list order under the cursor is taken and kept until
                        // release. Nothing is grabbed while an object is held or the palette is
                        // open.
                        if (CTMain.PadState.IsButtonDown(Buttons.A) || CTMain.MouseState.LeftButton == ButtonState.Pressed)
                        {
                            if (!InputManager.RecentChange)
                            {
                                foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                                {
                                    if (lo.BoundingRectangle.Contains(rectArrowPoint))
                                    {
                                        if (lvlMovingObject == null)
                                        {
                                            lvlMovingObject = lo;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                lvlMovingObject = null;
                            }
                        }
                        else
                        {
                            lvlMovingObject = null;
                        }
                    }
                    else
                    {
                        lvlMovingObject = null;
                    }

                    // Move an object
                    if (lvlMovingObject != null)
                    {
                        // Dragged objects always snap to the 16-pixel grid, whatever ExactStep is
                        // set to.
                        posArrowTemp = posArrow;
                        posArrowTemp.X = (int)(posArrow.X / 16) * 16;
                        posArrowTemp.Y = (int)(posArrow.Y / 16) * 16;
                        lvlMovingObject.Position = posArrowTemp;
                    }

                    // Rotate an object
                    if (!IconWindowOpen)
                    {
                        // Any D-pad direction or R rotates every rotatable object under the cursor
                        // by 90 degrees, rotating its bounding box too; at 360 degrees the angle
                        // wraps to 0. Critters cannot rotate, so their sprite is flipped between
                        // facing right and facing left instead.
                        if (CTMain.PadState.IsButtonDown(Buttons.DPadUp) && CTMain.OldPadState.IsButtonUp(Buttons.DPadUp) ||
                            CTMain.PadState.IsButtonDown(Buttons.DPadRight) && CTMain.OldPadState.IsButtonUp(Buttons.DPadRight) ||
                            CTMain.PadState.IsButtonDown(Buttons.DPadDown) && CTMain.OldPadState.IsButtonUp(Buttons.DPadDown) ||
                            CTMain.PadState.IsButtonDown(Buttons.DPadLeft) && CTMain.OldPadState.IsButtonUp(Buttons.DPadLeft) ||
                            CTMain.KeyState.IsKeyDown(Keys.R) && CTMain.OldKeyState.IsKeyUp(Keys.R))
                        {
                                for (int i = LevelCurrent.ListAllObjects.Count - 1; i >= 0; i--)
                                {
                                    if (LevelCurrent.ListAllObjects[i].BoundingRectangle.Contains(rectArrowPoint))
                                    {
                                        if (LevelCurrent.ListAllObjects[i].Rotatable)
                                        {
                                            LevelCurrent.ListAllObjects[i].RotateBoundingBox();
                                            LevelCurrent.ListAllObjects[i].Rotation += MathHelper.ToRadians(90);
                                            if (LevelCurrent.ListAllObjects[i].Rotation >= MathHelper.ToRadians(360))
                                            {
                                                LevelCurrent.ListAllObjects[i].Rotation = 0;
                                            }
                                        }
                                        else if (LevelCurrent.ListAllObjects[i].Type == typeof(Critter))
                                        {
                                            LevelCurrent.ListAllObjects[i].SpriteEffects = LevelCurrent.ListAllObjects[i].SpriteEffects == SpriteEffects.None ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                                        }
                                    }
                                }

                        }
                    }

                    // Change an object property
                    if (!IconWindowOpen && lvlActiveObject == null)
                    {
                        if (CTMain.PadState.IsButtonDown(Buttons.RightShoulder) && CTMain.OldPadState.IsButtonUp(Buttons.RightShoulder) ||
                            CTMain.KeyState.IsKeyDown(Keys.Z) && CTMain.OldKeyState.IsKeyUp(Keys.Z))
                        {
                            // RB or Z changes a property of an object under the cursor. A
                            // toggleable object other than a Bomb, BossBot or Critter flips
                            // Enabled and ends the loop. Critters, boss bots, lights and info
                            // points are handled by type and do not stop the loop.
                            foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                            {
                                if (lo.Toggleable)
                                {
                                    if (lo.Type != typeof(Bomb) && lo.Type != typeof(BossBot) && lo.Type != typeof(Critter))
                                    {
                                        if (lo.BoundingRectangle.Contains(rectArrowPoint))
                                        {
                                            lo.Enabled = !lo.Enabled;
                                            break;
                                        }
                                    }
                                }
                                if (lo.Type == typeof(Critter))
                                {
                                    if (lo.BoundingRectangle.Contains(rectArrowPoint))
                                    {
                                        // A critter cycles through three states: disabled (tooltip
                                        // 'Save-able'), enabled (tooltip 'Expendable'), and
                                        // enabled plus permanent (tooltip 'Permanent'). The next
                                        // press returns it to disabled.
                                        if (!lo.Enabled && !lo.Permanent)
                                        {
                                            lo.Enabled = true;
                                        }
                                        else if (lo.Enabled && !lo.Permanent)
                                        {
                                            lo.Permanent = true;
                                        }
                                        else if (lo.Permanent && lo.Enabled)
                                        {
                                            lo.Enabled = false;
                                            lo.Permanent = false;
                                        }
                                    }
                                }
                                else if (lo.Type == typeof(BossBot))
                                {
                                    if (lo.BoundingRectangle.Contains(rectArrowPoint))
                                    {
                                        BossBot bb = (BossBot)lo;
                                        // Moves to the next boss type, and wraps to Timebombs once
                                        // the value reaches BossBot.NumberOfTypes.
                                        bb.BossType = (BossBotType)((int)bb.BossType + 1);
                                        if ((int)bb.BossType >= BossBot.NumberOfTypes)
                                        {
                                            bb.BossType = BossBotType.Timebombs;
                                        }
                                    }
                                }
                                else if (lo.Type == typeof(ButtonLight))
                                {
                                    if (lo.BoundingRectangle.Contains(rectArrowPoint))
                                    {
                                        lo.Enabled = !lo.Enabled;
                                    }
                                }
                                else if (lo.Type == typeof(InfoPoint))
                                {
                                    if (lo.BoundingRectangle.Contains(rectArrowPoint))
                                    {
                                        if (!Guide.IsVisible)
                                        {
                                            try
                                            {
                                                // Remembers the InfoPoint so GetTypedChars can write
                                                // to it. The keyboard opens with the current
                                                // message, or with a random string if the message is
                                                // empty or null.
                                                lvlTextObject = lo;
                                                string tmpString = "";
                                                InfoPoint tmpInfo = (InfoPoint)lo;
                                                if (tmpInfo.Message == "" || tmpInfo.Message == null)
                                                    tmpString = CTMain.ReturnRandomString();
                                                else
                                                    tmpString = tmpInfo.Message;

                                                Guide.BeginShowKeyboardInput(CTMain.IndexP1, "Info Point", "Enter instructional information", tmpString, GetTypedChars, null);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Link a Button
                    if (!IconWindowOpen && lvlActiveObject == null)
                    {
                        // Holding LB or Q (checked as held, not as an edge) picks the first
                        // eligible object under the cursor and keeps it while held. Critters,
                        // BossBots and Bullseyes are never picked.
                        if (CTMain.PadState.IsButtonDown(Buttons.LeftShoulder) || CTMain.KeyState.IsKeyDown(Keys.Q))
                        {
                            foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                            {
                                if (lo.BoundingRectangle.Contains(rectArrowPoint) && lo.Toggleable && lvlLinkObject == null && lo.Type != typeof(Critter) && lo.Type != typeof(BossBot) && lo.Type != typeof(Bullseye))
                                {
                                    lvlLinkObject = lo;
                                    break;
                                }
                            }

                        }
                        else if (lvlLinkObject != null)
                        {
                            // On release, a Button under the cursor becomes the object's Activator
                            // through its UniqueID. Releasing anywhere else clears the link by
                            // setting Activator to 0.
                            bool linkToNull = false;
                            foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                            {
                                if (lo.Type == typeof(Button) && lo.BoundingRectangle.Contains(rectArrowPoint))
                                {
                                    lvlLinkObject.Activator = lo.UniqueID;
                                    lvlLinkObject = null;
                                    linkToNull = true;
                                    break;
                                }
                            }

                            if (!linkToNull)
                            {
                                lvlLinkObject.Activator = 0;
                                lvlLinkObject = null;
                            }
                        }
                    }

                    // Change Color
                    if (!IconWindowOpen)
                    {
                        if (CTMain.PadState.IsButtonDown(Buttons.Y) && CTMain.OldPadState.IsButtonUp(Buttons.Y) ||
                            CTMain.KeyState.IsKeyDown(Keys.C) && CTMain.OldKeyState.IsKeyUp(Keys.C))
                        {
                            // Y or C moves the color index of every colorable object under the
                            // cursor forward and wraps it at the end of CTIngame.ColorList.
                            // Example: with 4 colors, index 3 becomes 4, which equals the count,
                            // so it is set to 0.
                            for (int i = LevelCurrent.ListAllObjects.Count - 1; i >= 0; i--)
                            {
                                if (LevelCurrent.ListAllObjects[i].BoundingRectangle.Contains(rectArrowPoint) && LevelCurrent.ListAllObjects[i].Colorable)
                                {
                                    LevelCurrent.ListAllObjects[i].ColorIndex++;
                                    if (LevelCurrent.ListAllObjects[i].ColorIndex == CTIngame.ColorList.Count)
                                    {
                                        LevelCurrent.ListAllObjects[i].ColorIndex = 0;
                                    }
                                    LevelCurrent.ListAllObjects[i].Color = CTIngame.ColorList[LevelCurrent.ListAllObjects[i].ColorIndex];
                                }
                            }
                        }
                    }

                    // Delete an object
                    if (!IconWindowOpen)
                    {
                        if (CTMain.PadState.IsButtonDown(Buttons.X) && CTMain.OldPadState.IsButtonUp(Buttons.X) ||
                            CTMain.KeyState.IsKeyDown(Keys.Delete) && CTMain.OldKeyState.IsKeyUp(Keys.Delete))
                        {
                            // X or Delete removes only the first object in list order under the
                            // cursor. If it was target 1 and a target 2 exists, target 2 moves up
                            // into slot 1.
                            for (int i = 0; i < LevelCurrent.ListAllObjects.Count; i++)
                            {
                                if (LevelCurrent.ListAllObjects[i].BoundingRectangle.Contains(rectArrowPoint))
                                {
                                    if (LevelCurrent.ListAllObjects[i] == LevelCurrent.TargetPlayer1)
                                    {
                                        if (LevelCurrent.TargetPlayer2 == null)
                                        {
                                            LevelCurrent.TargetPlayer1 = null;
                                        }
                                        else
                                        {
                                            LevelCurrent.TargetPlayer1 = LevelCurrent.TargetPlayer2;
                                            LevelCurrent.TargetPlayer2 = null;
                                        }
                                    }
                                    if (LevelCurrent.ListAllObjects[i] == LevelCurrent.TargetPlayer2)
                                    {
                                        LevelCurrent.TargetPlayer2 = null;
                                    }
                                    LevelCurrent.ListAllObjects.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                    }

                    // Back or Escape opens the help box. From the next frame on, the help-box
                    // branch above takes over all input.
                    if (CTMain.PadState.IsButtonDown(Buttons.Back) && CTMain.OldPadState.IsButtonUp(Buttons.Back) ||
                        CTMain.KeyState.IsKeyDown(Keys.Escape) && CTMain.OldKeyState.IsKeyUp(Keys.Escape))
                    {
                        mboxLevelEditorInfo.Visible = true;
                        CTHUD.CurrentMessageBox = mboxLevelEditorInfo;
                    }

                    // Debug style is not offered while editing. A level in Debug style is moved to
                    // Forest, and cycling onto Debug wraps to Forest.
                    if (LevelCurrent.LevelStyle == LevelStyle.Debug)
                    {
                        LevelCurrent.LevelStyle = LevelStyle.Forest;
                    }

                    if (CTMain.PadState.Triggers.Right > 0.1f && CTMain.OldPadState.Triggers.Right <= 0.1f ||
                        CTMain.KeyState.IsKeyDown(Keys.PageDown) && CTMain.OldKeyState.IsKeyUp(Keys.PageDown))
                    {
                        // Right trigger or PageDown moves to the next style.
                        LevelCurrent.LevelStyle++;
                            if (LevelCurrent.LevelStyle == LevelStyle.Debug)
                            {
                                LevelCurrent.LevelStyle = LevelStyle.Forest;
                            }
                    }

                    if (CTMain.PadState.Triggers.Left > 0.1f && CTMain.OldPadState.Triggers.Left <= 0.1f ||
                        CTMain.KeyState.IsKeyDown(Keys.PageUp) && CTMain.OldKeyState.IsKeyUp(Keys.PageUp))
                    {
                        // Left trigger or PageUp moves to the previous style, and stepping below
                        // the lowest value wraps to Storm.
                        LevelCurrent.LevelStyle--;
                        if (LevelCurrent.LevelStyle == (LevelStyle)(-1))
                        {
                            LevelCurrent.LevelStyle = LevelStyle.Storm;
                        }
                    }

                    // The Preview Mode
                    if (!Guide.IsVisible)
                    {
                        // F5 or Start saves the name list, schedules a save of a Clone of the
                        // level, and switches to Preview. CTIngame gets another Clone result
                        // rather than LevelCurrent itself.
                        if (CTMain.KeyState.IsKeyDown(Keys.F5) && CTMain.OldKeyState.IsKeyUp(Keys.F5) || CTMain.PadState.IsButtonDown(Buttons.Start) && CTMain.OldPadState.IsButtonUp(Buttons.Start))
                        {
                            StorageHandler.SaveLevelList(LLContainer);
                            StorageHandler.ScheduleSaveLevel(LevelCurrent.Clone());
                            CTMain.GameState = GameState.Preview;
                            CTIngame.LevelCurrent = new Level();
                            CTIngame.LevelCurrent = LevelCurrent.Clone();
                            CTIngame.Activate();
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Keyboard callback for an InfoPoint. Null or empty input keeps the existing message.
        /// Otherwise, characters Font24 cannot draw become '!', and characters not in strAllowed
        /// then become '-'. Since '!' is in strAllowed, a character the font lacks ends as '!',
        /// while one the font has but strAllowed lacks ends as '-'.
        /// </summary>
        public void GetTypedChars(IAsyncResult result)
        {
            InfoPoint iPointer = (InfoPoint)lvlTextObject;

            testval = Guide.EndShowKeyboardInput(result);
            retval = "";
            if (testval == null || testval == "")
            {
                if (iPointer.Message != "")
                {
                    retval = iPointer.Message;
                }
                else
                {
                    retval = "";
                }
            }
            else
            {
                for (int i = 0; i < testval.Length; i++)
                {
                    if (CTMain.Font24.Characters.Contains(testval[i]))
                    {
                        retval += testval[i];
                    }
                    else
                    {
                        retval += '!';
                    }
                }
                // The font pass's output becomes the input of the allowed-character pass.
                testval = retval;
                retval = "";

                bool noWrite = true;
                for (int i = 0; i < testval.Length; i++)
                {
                    noWrite = true;
                    for (int q = 0; q < strAllowed.Length; q++)
                    {
                        if (testval[i].ToString() == strAllowed[q].ToString())
                        {
                            retval += testval[i];
                            noWrite = false;
                            break;
                        }
                    }
                    if (noWrite)
                    {
                        retval += '-';
                    }
                }
            }
            // Stores the filtered text and releases the InfoPoint reference.
            iPointer.Message = retval;
            lvlTextObject = null;
        }

        /// <summary>
        /// Keyboard callback for a new level name, run when the keyboard closes. Null or empty
        /// input becomes 'Blank'. Otherwise three passes run in order: characters not in strAllowed
        /// become '-', characters Font24 cannot draw become '!', and characters listed in
        /// IllegalChars become '_'. The result is then cut to 36 characters.
        /// </summary>
        public void GetNewLevelName(IAsyncResult result)
        {
            testval = Guide.EndShowKeyboardInput(result);
            retval = "";
            if (testval == null || testval == "")
            {
                retval = "Blank";
            }
            else
            {
                // Only keep allowed characters
                bool noWrite = true;
                for (int i = 0; i < testval.Length; i++)
                {
                    noWrite = true;
                    for (int q = 0; q < strAllowed.Length; q++)
                    {
                        if (testval[i].ToString() == strAllowed[q].ToString())
                        {
                            retval += testval[i];
                            noWrite = false;
                            break;
                        }
                    }
                    if (noWrite)
                    {
                        retval += '-';
                    }
                }
                // Each pass reads the previous pass's output from testval and builds a new retval.
                testval = retval;
                // Prevent the addition of non-existant characters
                retval = "";
                for (int i = 0; i < testval.Length; i++)
                {
                    if (CTMain.Font24.Characters.Contains(testval[i]))
                    {
                        retval += testval[i];
                    }
                    else
                    {
                        retval += '!';
                    }
                }
                testval = retval;
                // Make sure no characters, even allowed ones, break file naming conventions
                retval = "";
                for (int i = 0; i < testval.Length; i++)
                {
                    bool illegalChar = false;
                    // Each character is checked against every slot of IllegalChars, and the first
                    // match replaces it with '_'.
                    for (int q = 0; q < IllegalChars.Length; q++)
                    {
                        if (testval[i] == IllegalChars[q])
                        {
                            retval += '_';
                            illegalChar = true;
                            break;
                        }
                    }
                    if (!illegalChar)
                    {
                        retval += testval[i];
                    }
                }
                // Prevent a massive massive level name; this should be good
                if (retval.Length > 36)
                {
                    testval = "";
                    for (int i = 0; i < 36; i++)
                    {
                        testval += retval[i];
                    }
                    retval = testval;
                }
            }
            // Clearing this last hands the finished name in retval to the next Update.
            NLwaitingOnText = false;
        }

        /// <summary>
        /// Draws the startup menus and their titles every frame, then, in Editing, the level in
        /// several SpriteBatch passes. The passes are: background, objects by depth, then a
        /// deferred pass for the held object, link markers and lines, multiplayer pointers,
        /// palette, the 1280x720 frame and the cursor. Tooltip text and positions are also worked
        /// out here.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            CTMain.SpriteBatch.Begin();
            if (menuStartupOptions.Active)
            {
                    // The startup title is left out while menuSPorMP is transitioning out.
                    if (!menuSPorMP.TransitionOut)
                    {
                        CTMain.SpriteBatch.Draw(CTHUD.texTitleLevelEditor, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0, CTHUD.vecTitleOrigin, 1, SpriteEffects.None, 1);
                    }
                    menuStartupOptions.Draw();
            }
            if (menuLoadLevel.Active)
            {
                CTMain.SpriteBatch.Draw(CTHUD.texTitleLoadLevel, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0, CTHUD.vecTitleOrigin, 1, SpriteEffects.None, 1);
                menuLoadLevel.Draw();
            }
            if (menuDeleteLevel.Active)
            {
                CTMain.SpriteBatch.Draw(CTHUD.texTitleDeleteLevel, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0, CTHUD.vecTitleOrigin, 1, SpriteEffects.None, 1);
                menuDeleteLevel.Draw();
            }
            if (menuSPorMP.Active)
            {
                    // The title follows SPMPSelection: the create title for 0, load for 1, delete
                    // for 2. None is drawn while the startup menu is transitioning out.
                    if (SPMPSelection == 0 && !menuStartupOptions.TransitionOut)
                    {
                        CTMain.SpriteBatch.Draw(CTHUD.texTitleCreateLevel, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0, CTHUD.vecTitleOrigin, 1, SpriteEffects.None, 1);
                    }
                    else if (SPMPSelection == 1 && !menuStartupOptions.TransitionOut)
                    {
                        CTMain.SpriteBatch.Draw(CTHUD.texTitleLoadLevel, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0, CTHUD.vecTitleOrigin, 1, SpriteEffects.None, 1);
                    }
                    else if (SPMPSelection == 2 && !menuStartupOptions.TransitionOut)
                    {
                        CTMain.SpriteBatch.Draw(CTHUD.texTitleDeleteLevel, CTHUD.vecTitlePos, null, CTHUD.cWhite, 0, CTHUD.vecTitleOrigin, 1, SpriteEffects.None, 1);
                    }
                    menuSPorMP.Draw();
            }
            CTMain.SpriteBatch.End();

            if (LevelEditorStatus == LevelEditorStatus.Editing)
            {
                CTMain.graphics.GraphicsDevice.Clear(CTHUD.cGray);

                // Level Background
                CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                backgroundPos.X = CTMain.TITLESAFEAREA.Center.X;
                backgroundPos.Y = CTMain.TITLESAFEAREA.Center.Y;
                backgroundOrigin.X = CTMain.GetTexture(LevelCurrent.LevelStyle, 63).Width / 2f;
                backgroundOrigin.Y = CTMain.GetTexture(LevelCurrent.LevelStyle, 63).Height / 2f;
                CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, 63), backgroundPos, null, CTHUD.cTranslucentDim, 0f, backgroundOrigin, 1, SpriteEffects.None, 0);
                CTMain.SpriteBatch.End();


                // Level Sprites
                CTMain.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);

                // Draws each LevelObject according to the draw order; back to front
                foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                {
                    if (lo.AnimationCurrent != null)
                    {
                        // Only critters pass their SpriteEffects, so the left or right flip set by
                        // rotation shows only for them.
                        if (lo.Type != typeof(Critter))
                        {
                            CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lo.TextureID), lo.ScreenPosition,
                                new Rectangle?(lo.AnimationCurrent.animationFrame), lvlLinkObject != null ? lo.Type != typeof(Button) ? CTHUD.cTranslucent : lo.Color : lo.Color, lo.Rotation, lo.Origin, lo.Scale,
                                SpriteEffects.None, lo.DrawOrder + lo.DrawOrderModifier);
                        }
                        else
                        {
                            CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lo.TextureID), lo.ScreenPosition,
                                new Rectangle?(lo.AnimationCurrent.animationFrame), lvlLinkObject != null ? lo.Type != typeof(Button) ? CTHUD.cTranslucent : lo.Color : lo.Color, lo.Rotation,
                                lo.Origin, lo.Scale,
                                lo.SpriteEffects, lo.DrawOrder + lo.DrawOrderModifier);
                        }
                    }
                    else
                    {
                        CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lo.TextureID), lo.ScreenPosition,
                            null, lvlLinkObject != null ? lo.Type != typeof(Button) ? CTHUD.cTranslucent : lo.Color : lo.Color, lo.Rotation, lo.Origin, lo.Scale,
                                SpriteEffects.None, lo.DrawOrder + lo.DrawOrderModifier);
                    }
                }
                CTMain.SpriteBatch.End();


                // Every tooltip is hidden and loses its button glyphs each frame. Only the ones
                // chosen for this frame are shown again.
                for (int i = 0; i < msgTooltip.Length; i++)
                {
                    msgTooltip[i].Visible = false;
                    msgTooltip[i].ButtonList.Clear();
                }
                TooltipList.Clear();
                // Tooltips appear only when nothing is held, the palette is closed and A is
                // released, and only for the first object in list order under the cursor.
                if (lvlActiveObject == null && !IconWindowOpen)
                {
                    if (CTMain.PadState.Buttons.A == ButtonState.Released)
                    {
                        foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                        {
                            if (lo.BoundingRectangle.Contains(rectArrowPoint))
                            {
                                // Without the pad's LB held, the lines list this object's actions.
                                // With LB held, a line appears only for a Button under the cursor,
                                // and only while a link is in progress.
                                if (!CTMain.PadState.IsButtonDown(Buttons.LeftShoulder))
                                {
                                    if (lo.Colorable)
                                    {
                                        msgTooltip[0].Text = "[YB] Change Color";
                                        TooltipList.Add(msgTooltip[0]);
                                    }
                                    if (lo.Rotatable)
                                    {
                                        msgTooltip[1].Text = "[DU] Rotate";
                                        TooltipList.Add(msgTooltip[1]);
                                    }
                                    // msgTooltip[3] gets link text here, but only the final else
                                    // lists it with that text; the Critter branch overwrites it
                                    // with rotate text.
                                    if (lo.Toggleable || lo.Type == typeof(InfoPoint) || lo.Type == typeof(ButtonLight))
                                    {
                                        msgTooltip[3].Text = "[LB] Link to Button";
                                        if (lo.Type == typeof(InfoPoint))
                                        {
                                            msgTooltip[2].Text = "[RB] Enter Text";
                                            TooltipList.Add(msgTooltip[2]);
                                        }
                                        else if (lo.Type == typeof(ButtonLight))
                                        {
                                            msgTooltip[2].Text = "[RB] Toggle, Currently: ";
                                            msgTooltip[2].Text += lo.Enabled ? "On" : "Off";
                                            TooltipList.Add(msgTooltip[2]);
                                        }
                                        else if (lo.Type == typeof(Critter))
                                        {
                                            msgTooltip[2].Text = "[RB] Toggle, Currently: ";
                                            if (!lo.Enabled)
                                            {
                                                msgTooltip[2].Text += "Save-able";
                                            }
                                            else if (lo.Enabled && !lo.Permanent)
                                            {
                                                msgTooltip[2].Text += "Expendable";
                                            }
                                            else if (lo.Enabled && lo.Permanent)
                                            {
                                                msgTooltip[2].Text += "Permanent";
                                            }
                                            msgTooltip[3].Text = "[DU] Rotate, Currently facing: ";
                                            msgTooltip[3].Text += lo.SpriteEffects == SpriteEffects.None ? "Right" : "Left";
                                            TooltipList.Add(msgTooltip[2]);
                                            TooltipList.Add(msgTooltip[3]);
                                        }
                                        else if (lo.Type == typeof(BossBot))
                                        {
                                            BossBot bb = (BossBot)lo;
                                            msgTooltip[2].Text = "[RB] Toggle Type, Currently: ";
                                            msgTooltip[2].Text += bb.BossType.ToString();
                                            TooltipList.Add(msgTooltip[2]);
                                        }
                                        else if (lo.Type == typeof(Bullseye) || lo.Type == typeof(AmmoCreator))
                                        {
                                            msgTooltip[2].Text = "[RB] Toggle, Currently: ";
                                            // For Bullseye and AmmoCreator, Enabled means Player 2
                                            // and disabled means Player 1, matching the texP2 or
                                            // texP1 pointer drawn for them below.
                                            msgTooltip[2].Text += lo.Enabled ? "Player 2" : "Player 1";
                                            TooltipList.Add(msgTooltip[2]);
                                        }
                                        else if (lo.Type == typeof(Bomb))
                                        {
                                            msgTooltip[2].Text = "[LB] Link to Button";
                                            TooltipList.Add(msgTooltip[2]);
                                        }
                                        else
                                        {
                                            msgTooltip[2].Text = "[RB] Toggle, Currently: ";
                                            msgTooltip[2].Text += lo.Enabled ? "Enabled" : "Disabled";
                                            TooltipList.Add(msgTooltip[2]);
                                            TooltipList.Add(msgTooltip[3]);
                                        }
                                    }
                                    TooltipObj = lo;
                                    break;
                                }
                                else
                                {
                                    if (lo.Type == typeof(Button))
                                    {
                                        if (lvlLinkObject != null)
                                        {
                                            msgTooltip[2].Text = "[LB] Release to confirm Button link";
                                            TooltipList.Add(msgTooltip[2]);
                                        }
                                    }
                                    TooltipObj = lo;
                                    break;
                                }
                            }
                        }
                        if (TooltipList.Count > 0)
                        {
                            TooltipWidth = 0;
                            TooltipHeight = 0;
                            // Lines are hidden while a visible message box is up. Each visible
                            // line adds its text height plus 20. Example: two lines each 30 pixels
                            // tall give a height of 100, so the lines sit 50 apart.
                            for (int i = 0; i < TooltipList.Count; i++)
                            {
                                if (CTHUD.CurrentMessageBox == null || !CTHUD.CurrentMessageBox.Visible)
                                {
                                    TooltipList[i].Visible = true;
                                    if (TooltipList[i].Font.MeasureString(TooltipList[i].Text).X > TooltipWidth)
                                    {
                                        TooltipWidth = TooltipList[i].Font.MeasureString(TooltipList[i].Text).X;
                                    }
                                    TooltipHeight += TooltipList[i].Font.MeasureString(TooltipList[i].Text).Y + 20;
                                }
                                else
                                {
                                    TooltipList[i].Visible = false;
                                }
                                if (!TooltipList[i].OutlineEnabled)
                                {
                                    TooltipList[i].AddOutline(1, CTHUD.cBlack);
                                }
                            }

                            float xPos = 0;
                            float yPos = 0;
                            // Get tooltips to always fit on the screen
                            if (TooltipObj.BoundingRectangle.Bottom + TooltipHeight + 8 < CTMain.graphics.GraphicsDevice.Viewport.Height)
                            {
                                yPos = TooltipObj.BoundingRectangle.Bottom + 8;
                            }
                            else
                            {
                                yPos = TooltipObj.BoundingRectangle.Y - 8 - TooltipHeight;
                            }
                            if (TooltipObj.BoundingRectangle.Right + TooltipWidth + 8 < CTMain.graphics.GraphicsDevice.Viewport.Width)
                            {
                                xPos = TooltipObj.BoundingRectangle.Right + 8;
                            }
                            else
                            {
                                xPos = TooltipObj.BoundingRectangle.X - 8 - TooltipWidth;
                            }
                            // Setting the position(s).
                            for (int i = 0; i < TooltipList.Count; i++)
                            {
                                TooltipList[i].Position.X = xPos;
                                TooltipList[i].Position.Y = yPos + i * (TooltipHeight / (float)TooltipList.Count);
                                TooltipList[i].ButtonsAdded = false;
                            }
                        }
                    }
                }

                CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Draw the object that is about to be placed
                if (lvlActiveObject != null)
                {
                    // The held object is drawn translucent at its snapped position, at depth 1.
                    if (lvlActiveObject.AnimationCurrent == null)
                    {
                        CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lvlActiveObject.TextureID), lvlActiveObject.Position,
                            null, CTHUD.cTranslucent, 0, lvlActiveObject.Origin, lvlActiveObject.Scale, SpriteEffects.None, 1f);
                    }
                    else
                    {
                        CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lvlActiveObject.TextureID), lvlActiveObject.Position,
                            new Rectangle?(lvlActiveObject.AnimationCurrent.animationFrame), CTHUD.cTranslucent, 0, lvlActiveObject.Origin, lvlActiveObject.Scale, SpriteEffects.None, 1f);
                    }
                }

                if (lvlLinkObject != null)
                {
                    // The markers show only while the pad's LB is held.
                    if (CTMain.PadState.IsButtonDown(Buttons.LeftShoulder))
                    {
                        // Draw textures to show which buttons will activate the object.
                        foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                        {
                            if (lo.Type == typeof(Button))
                            {
                                CTMain.SpriteBatch.Draw(texButtonLinkSelect, lo.Position + vecLinkMod, null, CTHUD.cWhite, 0f, CTIngame.vec64, 1, SpriteEffects.None, 0.9f);
                            }
                        }
                    }
                }

                // Draw lines in between Linked buttons.
                foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                {
                    // For each linked object, its button is found by UniqueID, and a red elbow
                    // line is drawn. It runs horizontally at the object's Y across both X
                    // positions, then vertically at the button's X across both Y positions. This
                    // relies on Update having reset every Activator with no matching UniqueID.
                    if (lo.Activator != 0)
                    {
                        foreach (LevelObject lo2 in LevelCurrent.ListAllObjects)
                        {
                            if (lo2.UniqueID == lo.Activator)
                            {
                                tempActivator = lo2;
                            }
                        }

                        // Horizontal line
                        xRect.Width = 0;
                        if (lo.Position.X != tempActivator.Position.X)
                        {
                            xRect.X = lo.Position.X < tempActivator.Position.X ? (int)lo.Position.X : (int)tempActivator.Position.X;
                            xRect.Y = (int)lo.Position.Y;
                            xRect.Height = 2;
                            xRect.Width = (int)Math.Abs((int)(tempActivator.Position.X - lo.Position.X));

                        }
                        else
                        {
                            xRect.X = (int)lo.Position.X;
                            xRect.Y = (int)lo.Position.Y;
                            // When both share an X position, a 1x1 dot is drawn at the object
                            // instead of a horizontal line.
                            xRect.Width = xRect.Height = 1;
                        }
                        // To avoid drawing a dinky invisible box of death
                        if (xRect.Width != 0)
                        CTMain.SpriteBatch.Draw(texWhite, xRect, CTHUD.cRed);

                        // Vertical line
                        yRect.Height = 0;
                        if (lo.Position.Y != tempActivator.Position.Y)
                        {
                            yRect.Width = 2;
                            yRect.Height = (int)Math.Abs((int)(lo.Position.Y - tempActivator.Position.Y));
                            // Horizontal Line is invisible
                            if (xRect.Width != 0)
                            yRect.X = lo.Position.X < tempActivator.Position.X ? xRect.Right : xRect.X;
                            // The vertical segment starts at the smaller of the two Y positions
                            // and is 2 pixels wide.
                            yRect.Y = lo.Position.Y < tempActivator.Position.Y ? (int)lo.Position.Y : (int)tempActivator.Position.Y;
                        }
                        // To avoid drawing a dinky invisible box of death
                        if (yRect.Height != 0)
                        CTMain.SpriteBatch.Draw(texWhite, yRect, CTHUD.cRed);
                    }
                }

                // In multiplayer, a pointer is drawn at the right edge of each filled target and
                // elevator slot: P1 for slot 1, P2 for slot 2. The 32-pixel origin shifts each
                // pointer up.
                if (LevelCurrent.RulesetType == RulesetType.Multiplayer)
                {
                    // Draws player 1 & 2 pointers.
                    if (LevelCurrent.MP_TargetPlayer1 >= 0)
                    {
                        if (Fetch(LevelCurrent.MP_TargetPlayer1) != null)
                        {
                            MP_PlayerPointer.X = Fetch(LevelCurrent.MP_TargetPlayer1).BoundingRectangle.Right;
                            MP_PlayerPointer.Y = Fetch(LevelCurrent.MP_TargetPlayer1).BoundingRectangle.Center.Y;
                            CTMain.SpriteBatch.Draw(texP1, MP_PlayerPointer, null, CTHUD.cWhite, 0f, MP_PlayerPointerOrigin, 1, SpriteEffects.None, 1f);
                        }
                    }
                    if (LevelCurrent.MP_TargetPlayer2 >= 0)
                    {
                        if (Fetch(LevelCurrent.MP_TargetPlayer2) != null)
                        {
                            MP_PlayerPointer.X = Fetch(LevelCurrent.MP_TargetPlayer2).BoundingRectangle.Right;
                            MP_PlayerPointer.Y = Fetch(LevelCurrent.MP_TargetPlayer2).BoundingRectangle.Center.Y;
                            CTMain.SpriteBatch.Draw(texP2, MP_PlayerPointer, null, CTHUD.cWhite, 0f, MP_PlayerPointerOrigin, 1, SpriteEffects.None, 1f);
                        }
                    }
                    if (LevelCurrent.MP_Elevator1 >= 0)
                    {
                        if (Fetch(LevelCurrent.MP_Elevator1) != null)
                        {
                            MP_PlayerPointer.X = Fetch(LevelCurrent.MP_Elevator1).BoundingRectangle.Right;
                            MP_PlayerPointer.Y = Fetch(LevelCurrent.MP_Elevator1).BoundingRectangle.Center.Y;
                            CTMain.SpriteBatch.Draw(texP1, MP_PlayerPointer, null, CTHUD.cWhite, 0f, MP_PlayerPointerOrigin, 1, SpriteEffects.None, 1f);
                        }
                    }
                    if (LevelCurrent.MP_Elevator2 >= 0)
                    {
                        if (Fetch(LevelCurrent.MP_Elevator2) != null)
                        {
                            MP_PlayerPointer.X = Fetch(LevelCurrent.MP_Elevator2).BoundingRectangle.Right;
                            MP_PlayerPointer.Y = Fetch(LevelCurrent.MP_Elevator2).BoundingRectangle.Center.Y;
                            CTMain.SpriteBatch.Draw(texP2, MP_PlayerPointer, null, CTHUD.cWhite, 0f, MP_PlayerPointerOrigin, 1, SpriteEffects.None, 1f);
                        }
                    }
                    // Each Bullseye and AmmoCreator also gets a pointer showing which player it
                    // belongs to.
                    foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                    {
                        if (lo.Type == typeof(Bullseye) || lo.Type == typeof(AmmoCreator))
                        {
                            MP_PlayerPointer.X = lo.BoundingRectangle.Right;
                            MP_PlayerPointer.Y = lo.BoundingRectangle.Center.Y;
                            CTMain.SpriteBatch.Draw(lo.Enabled ? texP2 : texP1, MP_PlayerPointer, null, CTHUD.cWhite, 0f, MP_PlayerPointerOrigin, 1, SpriteEffects.None, 1f);
                        }
                    }
                }

                // Level Editor Icon Window
                if (IconWindowOpen)
                {
                    // Draw outlines for the Icon Window
                    for (int i = 0; i < rectIcon.Length; i++)
                    {
                        if (rectIcon[i].Contains(rectArrowPoint))
                        {
                            CTMain.SpriteBatch.Draw(CTMain.texDebugShape, rectIcon[i], CTHUD.cWhite);
                        }
                        else
                        {
                            CTMain.SpriteBatch.Draw(CTMain.texDebugShape, rectIcon[i], CTHUD.cGray);
                        }
                    }
                    for (int i = 0; i < iconLvlObject.Length; i++)
                    {
                        iconWindowCenter.X = rectIcon[i].Center.X;
                        iconWindowCenter.Y = rectIcon[i].Center.Y;
                        // The icon under the cursor is drawn opaque and its label shown; the
                        // others are drawn translucent. Each icon uses its palette scale and its
                        // offset from the cell centre.
                        if (rectIcon[i].Contains(rectArrowPoint))
                        {
                            iconWindowColor = CTHUD.cWhite;
                            iconLvlMsg[i].Visible = true;
                        }
                        else
                        {
                            iconWindowColor = CTHUD.cTranslucent;
                        }
                        if (iconLvlObject[i].AnimationCurrent == null)
                        {
                            CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, iconLvlObject[i].TextureID), iconWindowCenter + iconLvlObject[i].PositionOffsetLE,
                                null, iconWindowColor, 0, iconLvlObject[i].Origin, iconLvlObject[i].ScaleLevelEditor, SpriteEffects.None, 1f);
                        }
                        else
                        {
                            CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, iconLvlObject[i].TextureID), iconWindowCenter + iconLvlObject[i].PositionOffsetLE,
                                new Rectangle?(iconLvlObject[i].AnimationCurrent.animationFrame), iconWindowColor, 0, iconLvlObject[i].Origin, iconLvlObject[i].ScaleLevelEditor, SpriteEffects.None, 1f);
                        }
                    }
                }

                // Draw the 1280x720 resolution as a normal safe area for TV.
                CTMain.SpriteBatch.Draw(texTSA_720p, rectTSA_720p, CTHUD.cWhite);

                // Draw the arrow cursor.
                CTMain.SpriteBatch.Draw(texArrow, posArrow + posArrowOffset, CTHUD.cBlack);
                CTMain.SpriteBatch.Draw(texArrow, rectArrow, CTHUD.cWhite);
                CTMain.SpriteBatch.End();
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Scans the whole level for an object with this UniqueID. Update uses it to check the
        /// multiplayer slots.
        /// </summary>
        public bool Exists(int i)
        {
            bool returnVal = false;
            foreach (LevelObject lo in LevelCurrent.ListAllObjects)
            {
                if (lo.UniqueID == i)
                {
                    returnVal = true;
                }
            }
            return returnVal;
        }
        /// <summary>
        /// Returns the first object with this UniqueID, or null if none has it. Draw calls it up to
        /// three times per filled slot each frame, and each call is a linear scan.
        /// </summary>
        public LevelObject Fetch(int i)
        {
            foreach (LevelObject lo in LevelCurrent.ListAllObjects)
            {
                if (lo.UniqueID == i)
                {
                    return lo;
                }
            }
            return null;
        }
    }
}
