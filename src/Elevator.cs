/*
 * Implements the level exit elevator together with its two doors and six rope segments. On the
 * first Update the elevator creates its doors, ropes and four Prison-rule strips around its
 * bounds, adds them to the current level and subscribes to the global button event, whose matching
 * button keeps it enabled while held. Outside Multiplayer rulesets each update slides the doors
 * between closed (32 units from center) and open (88 units). When LevelEnding is set, the doors
 * close, captured objects are removed in singleplayer, and the whole assembly rises until its Y
 * falls below minus Origin.Y, where the static ElevatorHandler event is raised once.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    #region Delegates

    /// <summary>
    /// Signature of ElevatorHandler, which passes the elevator that finished lifting off.
    /// </summary>
    public delegate void ElevatorEventHandler(Elevator elevator);

    #endregion

    // An elevator. Opens its doors when enabled and flies away when the level ends.
    public class Elevator : LevelObject
    {
        #region Event Handlers

        /// <summary>
        /// Static, so a single subscription hears every elevator's liftoff; it is raised only when
        /// a handler is attached.
        /// </summary>
        public static event ElevatorEventHandler ElevatorHandler;

        #endregion

        [XmlIgnoreAttribute]
        public ElevatorDoor DoorL;

        [XmlIgnoreAttribute]
        public ElevatorDoor DoorR;

        /// <summary>
        /// Six rope segments created in the first Update, stacked upward 128 units apart.
        /// </summary>
        [XmlIgnoreAttribute]
        public ElevatorRope[] Rope = new ElevatorRope[6];

        [XmlIgnoreAttribute]
        private LevelSolidObject boundUp;

        [XmlIgnoreAttribute]
        private LevelSolidObject boundDown;

        [XmlIgnoreAttribute]
        private LevelSolidObject boundLeft;

        [XmlIgnoreAttribute]
        private LevelSolidObject boundRight;

        /// <summary>
        /// Starts the close-and-lift sequence when set; cleared once ElevatorHandler has been
        /// raised.
        /// </summary>
        [XmlIgnoreAttribute]
        public bool LevelEnding = false;

        /// <summary>
        /// Y position recorded at setup, before any liftoff movement.
        /// </summary>
        [XmlIgnoreAttribute]
        public float DefaultHeight;

        [XmlIgnoreAttribute]
        private ButtonEventHandler eElevatorButton;

        /// <summary>
        /// Records that the elevator began enabled, which silences the opening sound for doors that
        /// open right at load.
        /// </summary>
        [XmlIgnoreAttribute]
        private bool StartsEnabled;

        /// <summary>
        /// Horizontal unit direction for door motion.
        /// </summary>
        [XmlIgnoreAttribute]
        public Vector2 vecMove = new Vector2(1, 0);

        /// <summary>
        /// Offset of each closed door from the center; a door at distance 32 counts as closed, at
        /// 88 as open.
        /// </summary>
        [XmlIgnoreAttribute]
        public Vector2 vec32 = new Vector2(32, 0);

        /// <summary>
        /// Points down and is negated in use, so liftoff moves the assembly up.
        /// </summary>
        [XmlIgnoreAttribute]
        public Vector2 vecLiftoff = new Vector2(0, 1);

        public Elevator() : base()
        {
            BoundingRectangle = new Rectangle();

            Type = base.GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortElevators;

            ScaleLevelEditor = 0.45f;
            Origin = new Vector2(128, 128);
            Toggleable = true;
        }

        public Elevator(Rectangle boundingRectangle, int texID) : base()
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;

            Type = base.GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortElevators;

            ScaleLevelEditor = 0.45f;
            Origin = new Vector2(128, 128);
            Toggleable = true;
        }

        public override LevelObject Clone()
        {
            return new Elevator(BoundingRectangle, TextureID);
        }

        /// <summary>
        /// Enforces elevator slots: non-singleplayer levels fill MP_Elevator1 then MP_Elevator2,
        /// singleplayer only MP_Elevator1, with a negative ID meaning an empty slot. The slot takes
        /// newObject.UniqueID as it stands after CloneType; when no slot is free a HUD message is
        /// shown and nothing is added.
        /// </summary>
        public override void Clone(Level level)
        {
            if (level.RulesetType != RulesetType.Singleplayer)
            {
                if (level.MP_Elevator1 < 0)
                {
                    Elevator newObject = new Elevator();
                    CloneType(newObject, level);
                    level.MP_Elevator1 = newObject.UniqueID;
                    return;
                }

                else if (level.MP_Elevator2 < 0)
                {
                    Elevator newObject = new Elevator();
                    CloneType(newObject, level);
                    level.MP_Elevator2 = newObject.UniqueID;
                    return;
                }
            }
            else
            {
                if (level.MP_Elevator1 < 0)
                {
                    Elevator newObject = new Elevator();
                    CloneType(newObject, level);
                    level.MP_Elevator1 = newObject.UniqueID;
                    return;
                }
            }

            Message text = new Message("You must delete an old Elevator before adding a new one.", CTMain.Font24,
                CTHUD.cWhite, 2.5f, HorizontalPosition.Center, VerticalPosition.Bottom);
            text.TimerActive = text.Visible = true;
            CTHUD.AddMessage(text);
        }

        public override void Unsubcribe()
        {
            Button.ButtonHandler -= eElevatorButton;
        }

        // Handle the updating of the elevator here.
        public override void Update(Level level, GameTime gameTime)
        {
            int i;

            // Create bounding boxes around the elevator so the critters respond as if colliding with an object, create the doors and ropes and such.
            if (DoorL == null && DoorR == null)
            {
                // Null doors mark the first update; StartsEnabled snapshots Enabled here, before
                // any button alert can change it.
                if (Enabled)
                    StartsEnabled = true;

                DoorL = new ElevatorDoor(this);
                DoorR = new ElevatorDoor(this);
                DoorL.Position = this.Position - vec32;
                DoorR.Position = this.Position + vec32;

                // Subscribed here rather than in a constructor; Unsubcribe removes this same
                // delegate.
                eElevatorButton = new ButtonEventHandler(OnButtonClick);
                Button.ButtonHandler += eElevatorButton;

                boundUp = new LevelSolidObject();
                boundDown = new LevelSolidObject();
                boundLeft = new LevelSolidObject();
                boundRight = new LevelSolidObject();
                // Four 16-unit Prison strips frame the elevator, so critters bump off its
                // sides while other objects pass through.
                boundUp.BoundingRectangle = new Rectangle(BoundingRectangle.X, BoundingRectangle.Y - 16,
                    this.BoundingRectangle.Width, 16);
                boundDown.BoundingRectangle = new Rectangle(BoundingRectangle.X, BoundingRectangle.Bottom,
                    this.BoundingRectangle.Width, 16);
                boundLeft.BoundingRectangle = new Rectangle(BoundingRectangle.X - 16, BoundingRectangle.Y,
                    16, this.BoundingRectangle.Height);
                boundRight.BoundingRectangle = new Rectangle(BoundingRectangle.Right, BoundingRectangle.Y,
                    16, this.BoundingRectangle.Height);

                boundUp.CollisionRules = boundDown.CollisionRules = boundLeft.CollisionRules = boundRight.CollisionRules = 
                    CollisionRules.Prison;

                CTIngame.LevelCurrent.ListAllObjects.Add(boundUp);
                CTIngame.LevelCurrent.ListAllObjects.Add(boundDown);
                CTIngame.LevelCurrent.ListAllObjects.Add(boundLeft);
                CTIngame.LevelCurrent.ListAllObjects.Add(boundRight);

                // Taken before the rectangle is shrunk and before any liftoff.
                DefaultHeight = Position.Y;

                // Shrinks the elevator's own rectangle by one unit per side after the strips were
                // placed from the full size, leaving a one-unit gap: a 256-wide rectangle at X 100
                // becomes 254 wide at X 101.
                BoundingRectangle.X += 1;
                BoundingRectangle.Y += 1;
                BoundingRectangle.Width -= 2;
                BoundingRectangle.Height -= 2;

                for (i = 0; i < Rope.Length; i++)
                {
                    Rope[i] = new ElevatorRope(this);
                    // Segment 0 hangs 126 units above the center and segment 5 at 766 (126 + 128 *
                    // 5).
                    Rope[i].Position = new Vector2(Position.X, Position.Y - (126 + (128 * i)));
                }
            }

            // Multiplayer levels skip door motion, liftoff and base.Update entirely.
            if (level.RulesetType == RulesetType.Multiplayer)
                return;

            // Controlling the doors!
            if (!LevelEnding)
            {
                // Opening: while enabled and under 88 apart, each door moves outward 64 units
                // times milliseconds times GT per update; the open sound plays only on an update
                // that starts from the closed position, and never for an elevator that began
                // enabled.
                if (Enabled && Vector2.Distance(DoorL.Position, Position) < 88)
                {
                    if (Vector2.Distance(DoorL.Position, Position) <= 32 && !StartsEnabled)
                        CTMain.Audio.PlaySound(AudioManager.sndElevatorOpen);

                    DoorL.Position -= vecMove * 64f * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    DoorR.Position += vecMove * 64f * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                }
                
                // Closing mirrors opening; the close sound plays only from the fully open
                // position, and an overshoot past 32 snaps both doors back to their exact closed
                // offsets.
                if (!Enabled && Vector2.Distance(DoorL.Position, Position) > 32)
                {
                    if (Vector2.Distance(DoorL.Position, Position) >= 88)
                        CTMain.Audio.PlaySound(AudioManager.sndElevatorClose);

                    DoorL.Position += vecMove * 64f * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    DoorR.Position -= vecMove * 64f * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    if (Vector2.Distance(DoorL.Position, Position) <= 32)
                    {
                        DoorL.Position = this.Position - vec32;
                        DoorR.Position = this.Position + vec32;
                    }
                }
            }

            // Flying away!
            if (LevelEnding)
            {
                // During ending the doors close even while Enabled, using the same snap as the
                // normal closing path.
                if (Enabled && Vector2.Distance(DoorL.Position, Position) > 32)
                {
                    if (Vector2.Distance(DoorL.Position, Position) >= 88)
                        CTMain.Audio.PlaySound(AudioManager.sndElevatorClose);

                    DoorL.Position += vecMove * 64f * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    DoorR.Position -= vecMove * 64f * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    if (Vector2.Distance(DoorL.Position, Position) <= 32)
                    {
                        DoorL.Position = this.Position - vec32;
                        DoorR.Position = this.Position + vec32;
                    }
                }

                // Once the doors are closed, every captured object is scheduled for removal in
                // singleplayer and Enabled is cleared, which is what lets the liftoff block below
                // run.
                if (Enabled && Vector2.Distance(DoorL.Position, Position) <= 32)
                {
                    foreach (LevelObject o in level.ListAllObjects)
                        if (o.Captured == true && level.RulesetType == RulesetType.Singleplayer)
                            o.ScheduleRemoval = true;

                    Enabled = false;
                }

                // Rises at 256 units times milliseconds times GT, moving doors and ropes by the
                // same step so they stay attached; movement stops once Y falls below minus
                // Origin.Y, which is minus 128.
                if (!Enabled && Vector2.Distance(DoorL.Position, Position) <= 32 && Position.Y >= -Origin.Y)
                {
                    Position += (vecLiftoff * -256f) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    DoorL.Position += (vecLiftoff * -256f) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    DoorR.Position += (vecLiftoff * -256f) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    for (i = 0; i < Rope.Length; i++)
                        Rope[i].Position += (vecLiftoff * -256f) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;

                    // Raised once, then LevelEnding is cleared; with no subscriber the flag stays
                    // set and the elevator simply remains at that height.
                    if (Position.Y < -Origin.Y && ElevatorHandler != null)
                    {
                        ElevatorHandler(this);

                        LevelEnding = false;
                    }
                }
            }

            base.Update(level, gameTime);
        }

        /// <summary>
        /// Holding the activator button keeps the elevator enabled: Down enables, Up disables, and
        /// alerts from other buttons are ignored.
        /// </summary>
        private void OnButtonClick(Button button, ButtonAlert alert)
        {
            if (button.UniqueID == Activator)
            {
                if (alert == ButtonAlert.Down)
                    Enabled = true;

                else if (alert == ButtonAlert.Up)
                    Enabled = false;
            }
        }
    }

    // All that fancy doors up in here!
    public class ElevatorDoor : LevelObject
    {
        /// <summary>
        /// Draws 0.002 below the elevator's DrawOrderModifier and adds itself to the current level;
        /// the elevator then sets its real offset.
        /// </summary>
        public ElevatorDoor(Elevator elevator) : base()
        {
            DrawOrder = CTIngame.sortElevatorDoors;
            DrawOrderModifier = elevator.DrawOrderModifier - 0.002f;
            Origin = new Vector2(32, 80);
            Position = elevator.Position;
            TextureID = 20;
            CollisionRules = CollisionRules.Intangible;

            Type = base.GetType();

            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }
    }

    // The rope the elevator hangs from.
    public class ElevatorRope : LevelObject
    {
        /// <summary>
        /// Same layering as the doors; the elevator positions each segment after construction.
        /// </summary>
        public ElevatorRope(Elevator elevator) : base()
        {
            DrawOrder = CTIngame.sortElevators;
            DrawOrderModifier = elevator.DrawOrderModifier - 0.002f;
            Origin = new Vector2(4, 128);
            Position = elevator.Position;
            TextureID = 24;
            CollisionRules = CollisionRules.Intangible;

            Type = base.GetType();

            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }
    }
}
