/*
 * Defines the base object that every placeable thing in a level derives from, two wall subclasses,
 * and the Level container that XmlSerializer saves and loads. A LevelObject keeps its bounding
 * rectangle centred on Position plus an offset, and picks a small random draw-order tie-breaker
 * when it is built. During play or preview each new object also adds one to the current level's
 * object count. Subclass Clone(Level) overrides build a fresh instance and pass it to CloneType,
 * which copies geometry, gives it a UniqueID not yet used in that level and appends it to the
 * level's list. Level.Clone deep-copies through an XML round trip, so fields marked XmlIgnore come
 * back at their constructor defaults.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Names every derived type so XmlSerializer can write and read a ListAllObjects holding
    /// subclasses; a new subclass stored in a level must be added here, or serializing it throws.
    /// </summary>
    [XmlInclude(typeof(AmmoCreator)), XmlInclude(typeof(Target)),
        XmlInclude(typeof(Critter)), XmlInclude(typeof(BubbleMaker)),XmlInclude(typeof(Buzzsaw)),
        XmlInclude(typeof(Oildrum)), XmlInclude(typeof(Livewire)), XmlInclude(typeof(Fan)),
        XmlInclude(typeof(Button)), XmlInclude(typeof(ButtonLight)), XmlInclude(typeof(InfoPoint)),
        XmlInclude(typeof(Elevator)), XmlInclude(typeof(LevelColoredObject)), XmlInclude(typeof(Bomb)),
        XmlInclude(typeof(FireStarter)), XmlInclude(typeof(Bullseye)), XmlInclude(typeof(Ammo)), XmlInclude(typeof(Spikes)),
        XmlInclude(typeof(PhysObject)), XmlInclude(typeof(Zapper)), XmlInclude(typeof(BossBot)), XmlInclude(typeof(Spring)),
        XmlInclude(typeof(Powerup)),
        XmlInclude(typeof(LevelSolidObject)), XmlInclude(typeof(LevelBreakableObject))]
    public class LevelObject
    {
        /// <summary>
        /// Width and Height are set directly, while X and Y are recomputed by the Position setter
        /// so the rectangle stays centred on Position.
        /// </summary>
        public Rectangle BoundingRectangle;
        /// <summary>
        /// Backing field for Position; writing it directly skips the rectangle update done in the
        /// setter.
        /// </summary>
        Vector2 position = new Vector2(0, 0);
        [XmlIgnore]
        public bool Captured = false;
        public bool Permanent = false;
        [XmlIgnore]
        public bool CritterDeadCheck = false;
        public int TextureID;
        [XmlIgnore]
        public float DrawOrderOverride = -1;
        public float DrawOrder;
        /// <summary>
        /// Random tie-breaker chosen in the constructor; not saved, so it is re-rolled on every
        /// load or clone.
        /// </summary>
        [XmlIgnore]
        public float DrawOrderModifier;
        public Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;

                // Width/2 is integer division before the subtraction. Example: Position (100,50),
                // a 40x20 rectangle and offset (0,5) give X = 80 and Y = 45; a width of 41 still
                // halves to 20.
                BoundingRectangle.X = (int)(position.X - (BoundingRectangle.Width / 2)) + BoundingRectangleOffset.X;
                BoundingRectangle.Y = (int)(position.Y - (BoundingRectangle.Height / 2)) + BoundingRectangleOffset.Y;
            }
        }
        public Vector2 PositionOffsetLE = Vector2.Zero;
        Vector2 screenPosition = new Vector2();
        public Vector2 ScreenPosition
        {
            get
            {
                // The cast truncates toward zero, so (12.7, -3.2) becomes (12, -3). One shared
                // field is reused, so each get overwrites the value the previous caller received.
                screenPosition.X = (int)Position.X;
                screenPosition.Y = (int)Position.Y;
                return screenPosition;
            }
        }
        /// <summary>
        /// Subclass constructors set this to GetType(), and callers compare it against exact types,
        /// so a subclass of LevelSolidObject would not match typeof(LevelSolidObject).
        /// </summary>
        [XmlIgnore]
        public Type Type;
        public bool Visible = true;
        public bool ScheduleRemoval = false;
        public int Activator = 0;
        public int UniqueID;
        public bool IsPhysical;
        public bool IsSolidObject = false;
        public bool IsExplosive = false;
        public float HP;
        public bool Rotatable = false;
        public bool Toggleable = false;
        public bool EventSubscribed = false;
        public bool Enabled = false;
        public bool Colorable = false;
        public int ColorIndex = 0;
        public Color Color = Color.White;
        public SpriteEffects SpriteEffects = SpriteEffects.None ;
        [XmlIgnore]
        public Rectangle AnimationFrame = new Rectangle();
        [XmlIgnore]
        public Dictionary<string, Animation> AnimationList = new Dictionary<string, Animation>();
        public CollisionRules CollisionRules;
        [XmlIgnore]
        public float PreviousCollisionDepth = 0;
        Point brOffset = new Point(0, 0), brReturn = new Point(0, 0);
        public Point BoundingRectangleOffset = new Point(0, 0);
        [XmlIgnore]
        public Animation AnimationCurrent = null;

        [XmlIgnore]
        public Vector2 InitOffsetDir = Vector2.Zero;
        [XmlIgnore]
        public float InitOffsetAmount = 0;
        public float Scale = 1f;
        /// <summary>
        /// Glow opacity, 0 to 1, faded by LightGlow.
        /// </summary>
        [XmlIgnore]
        public float Alpha = 1f;
        public float ScaleLevelEditor = 1f;
        public Vector2 Origin = new Vector2();
        public float Rotation = 0;

        [XmlIgnore]
        public int PlayerLastFlicked = -1;
        [XmlIgnore]
        public bool IsNotFlickable=false;
        [XmlIgnore]
        public bool IsDecoyCritter = false;

        /// <summary>
        /// XmlSerializer also calls this constructor when it reads a level, so everything below
        /// runs for loaded and cloned objects too.
        /// </summary>
        public LevelObject()
        {
            // This runs before any subclass constructor body, so TextureID is still 0 and
            // BoundingRectangle is still empty here; the two-argument solid constructor replaces
            // Origin afterwards.
            Origin.X = CTMain.GetTexture(LevelStyle.Debug, TextureID).Width / 2f;
            Origin.Y = CTMain.GetTexture(LevelStyle.Debug, TextureID).Height / 2f;
            BoundingRectangle.X = (int)(position.X - (BoundingRectangle.Width / 2f));
            BoundingRectangle.Y = (int)(position.Y - (BoundingRectangle.Height / 2f));

            // Next(1,128) yields 1 to 127, giving a modifier from 0.0001 to 0.0127; this value is
            // kept only when no level is current.
            DrawOrderModifier = CTIngame.Random.Next(1, 128)*0.0001f;

            if (CTIngame.LevelCurrent != null)
            {
                bool validnumber;

                // With a level loaded, the modifier is re-rolled in 1 to 511 (0.0001 to 0.0511)
                // until no existing object has both the same modifier and the same DrawOrder as
                // this one.
                do
                {
                    validnumber = true;
                    DrawOrderModifier = CTLevelEditor.Random.Next(1, 512) * 0.0001f;

                    foreach (LevelObject obji in CTIngame.LevelCurrent.ListAllObjects)
                    {
                        if (obji.DrawOrderModifier == DrawOrderModifier &&
                                obji.DrawOrder == DrawOrder)
                        {
                            validnumber = false;
                        }
                    }
                } while (!validnumber);
            }

            // Only objects built during play or preview are counted; those built in other states,
            // such as the editor, are not. Loading or cloning a level while in game also raises
            // the count of whatever level is current.
            if (CTMain.GameState == GameState.Ingame ||
                CTMain.GameState == GameState.Preview)
            {
                if (CTIngame.LevelCurrent != null)
                    CTIngame.LevelCurrent.TotalObjects++;
            }
        }

        /// <summary>
        /// The base version returns a blank LevelObject; subclass overrides return their own type,
        /// and the copy is not added to any level.
        /// </summary>
        public virtual LevelObject Clone() { return new LevelObject(); }

        /// <summary>
        /// The base version does nothing; subclass overrides create a new instance and pass it to
        /// CloneType.
        /// </summary>
        public virtual void Clone(Level level) { }

        public virtual void Update(Level level, GameTime gameTime) { }

        public virtual void Unsubcribe() 
        {
        }

        /// <summary>
        /// BoundingRectangle is copied before Position so that the Position setter recentres the
        /// copied rectangle, using the copy's own BoundingRectangleOffset, which is not copied.
        /// </summary>
        public void CloneType(LevelObject tempObj, Level level)
        {
            tempObj.BoundingRectangle = BoundingRectangle;
            tempObj.TextureID = TextureID;
            tempObj.Position = Position;
            tempObj.Rotation = Rotation;
            tempObj.Scale = Scale;
            tempObj.Origin = Origin;
            tempObj.ColorIndex = ColorIndex;

            bool validnumber;

            do
            {
                validnumber = true;
                // IDs range from 1 to 8095. The new object is not in the list yet, so it cannot
                // collide with itself.
                tempObj.UniqueID = CTLevelEditor.Random.Next(1, 8096);

                foreach (LevelObject obji in level.ListAllObjects)
                {
                    if (obji.UniqueID == tempObj.UniqueID)
                    {
                        validnumber = false;
                    }
                }
            } while (!validnumber);

            // Nothing is returned; the copy can only be reached through the end of the level's
            // list.
            level.ListAllObjects.Add(tempObj);
        }

        public void GenerateAnimFrames()
        {
            // Gives the unscaled source-frame size; for example, a 64x32 rectangle at Scale 2
            // gives a 32x16 frame.
            AnimationFrame.Width = (int)(BoundingRectangle.Width * (1f / Scale));
            AnimationFrame.Height = (int)(BoundingRectangle.Height * (1f / Scale));
        }

        /// <summary>
        /// Performs a quarter turn. Width and height swap and the rectangle is recentred on
        /// Position without the offset, so a 40x20 rectangle at (100,50) becomes 20x40 at (90,30).
        /// </summary>
        public void RotateBoundingBox()
        {
            Rectangle test = BoundingRectangle;

            Rectangle temp = new Rectangle();
            temp.Width = test.Height;
            temp.Height = test.Width;

            temp.X = (int)Position.X - temp.Width / 2;
            temp.Y = (int)Position.Y - temp.Height / 2;

            BoundingRectangle = temp;

            // The offset (x,y) becomes (-y,x); for example, (3,5) becomes (-5,3) and (4,0) becomes
            // (0,4).
            Vector2 tempo = new Vector2(BoundingRectangleOffset.Y, BoundingRectangleOffset.X);

            if (BoundingRectangleOffset.Y != 0)
                tempo.X *= -1;

            BoundingRectangleOffset.X = (int)tempo.X;
            BoundingRectangleOffset.Y = (int)tempo.Y;
        }

        //Object behaviour stuff
        public virtual void Destroy() { }
    }

    //Solid Object
    public class LevelSolidObject : LevelObject
    {
        /// <summary>
        /// Walls collide as Solid and use the solid-object draw layer.
        /// </summary>
        public LevelSolidObject()
        {
            BoundingRectangle = new Rectangle();
            Type = this.GetType();
            this.CollisionRules = CuteThingsDyingViolently.CollisionRules.Solid;
            this.DrawOrder = CTIngame.sortSolidObjects;
            IsSolidObject = true;
        }

        public LevelSolidObject(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = this.GetType();
            this.CollisionRules = CuteThingsDyingViolently.CollisionRules.Solid;
            this.DrawOrder = CTIngame.sortSolidObjects;
            // Centres the origin on the rectangle instead of the texture; integer halves mean a
            // width of 41 gives 20.
            Origin = new Vector2((int)BoundingRectangle.Width / 2, (int)BoundingRectangle.Height / 2);
            IsSolidObject = true;
        }

        public override LevelObject Clone()
        {
            // Copies only the rectangle and texture; position, rotation, scale and colour are not
            // carried over.
            return new LevelSolidObject(BoundingRectangle, TextureID);
        }

        public override void Clone(Level level)
        {
            LevelSolidObject tempObj = new LevelSolidObject();
            CloneType(tempObj, level);
        }
    }

    //Breakable Object
    public class LevelBreakableObject : LevelObject
    {
        public LevelBreakableObject()
        {
            BoundingRectangle = new Rectangle();
            Type = this.GetType();
            this.CollisionRules = CuteThingsDyingViolently.CollisionRules.Solid;
            this.DrawOrder = CTIngame.sortSolidObjects;
            IsSolidObject = true;
        }

        /// <summary>
        /// Unlike the solid version, this leaves the texture-centred Origin set by the base
        /// constructor.
        /// </summary>
        public LevelBreakableObject(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = this.GetType();
            this.CollisionRules = CuteThingsDyingViolently.CollisionRules.Solid;
            this.DrawOrder = CTIngame.sortSolidObjects;
            IsSolidObject = true;
        }

        public override LevelObject Clone()
        {
            return new LevelBreakableObject(BoundingRectangle, TextureID);
        }

        public override void Clone(Level level)
        {
            LevelBreakableObject tempObj = new LevelBreakableObject();
            CloneType(tempObj, level);
        }

        /// <summary>
        /// Spawns the broken-wall particle effect at the wall's position in the current level's
        /// style.
        /// </summary>
        public override void Destroy()
        {
            CTMain.ParticleManager.CreateFX_BrokenWall(Position, CTIngame.LevelCurrent.LevelStyle);
            CTIngame.texLight_Mask = null;
        }
    }

    /// <summary>
    /// Level fields without XmlIgnore are written to the level file; the others are reset to
    /// constructor defaults whenever a level is loaded or cloned.
    /// </summary>
    public class Level
    {
        [XmlIgnore]
        public float InternalTimer = 0;

        public string Name = "Blank";
        public LevelStyle LevelStyle = LevelStyle.Debug;
        [XmlIgnore]
        public bool SpecialLevel;
        [XmlIgnore]
        public int TotalObjects=0;
        [XmlIgnore]
        public bool BossLevel = false;

        [XmlIgnore]
        public Ruleset Ruleset = null;

        /// <summary>
        /// Only the ruleset kind is saved; the Ruleset object itself is rebuilt from this
        /// elsewhere.
        /// </summary>
        public RulesetType RulesetType;

        /// <summary>
        /// Serialized polymorphically through the XmlInclude list on LevelObject.
        /// </summary>
        public List<LevelObject> ListAllObjects = new List<LevelObject>();

        public float ccGRAVITY = 900;

        public Target TargetPlayer1;
        public Target TargetPlayer2;
        public Elevator Elevator1;
        public Elevator Elevator2;

        public int MP_TargetPlayer1 = -1;
        public int MP_TargetPlayer2 = -1;
        public int MP_Elevator1 = -1;
        public int MP_Elevator2 = -1;

        /// <summary>
        /// Twice the viewport size, centred on the title-safe area centre. Example: a 1280x720
        /// viewport with a centre of (640,360) gives a 2560x1440 rectangle at (-640,-360).
        /// </summary>
        [XmlIgnore]
        public Rectangle rectOutOfBounds;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; both constructors read the graphics
        /// device, so it must already exist.
        /// </summary>
        public Level()
        {
            rectOutOfBounds = new Rectangle(0, 0, CTMain.graphics.GraphicsDevice.Viewport.Width * 2, CTMain.graphics.GraphicsDevice.Viewport.Height * 2);
            rectOutOfBounds.X = CTMain.TITLESAFEAREA.Center.X - rectOutOfBounds.Width / 2;
            rectOutOfBounds.Y = CTMain.TITLESAFEAREA.Center.Y - rectOutOfBounds.Height / 2;
        }

        public Level(RulesetType type)
        {
            this.RulesetType = type;
            rectOutOfBounds = new Rectangle(0, 0, CTMain.graphics.GraphicsDevice.Viewport.Width*2, CTMain.graphics.GraphicsDevice.Viewport.Height*2);
            rectOutOfBounds.X = CTMain.TITLESAFEAREA.Center.X - rectOutOfBounds.Width / 2;
            rectOutOfBounds.Y = CTMain.TITLESAFEAREA.Center.Y - rectOutOfBounds.Height / 2;
        }

        [XmlIgnore]
        public ParticleEmitter Emitter;

        /// <summary>
        /// Makes a deep copy by serializing to memory and reading it back. Ruleset, Emitter,
        /// TotalObjects and the other ignored fields return at their defaults, and every object's
        /// constructor runs again.
        /// </summary>
        public Level Clone()
        {
            var xmlSerializer = new XmlSerializer(typeof(Level));

            using (var stream = new System.IO.MemoryStream())
            {
                xmlSerializer.Serialize(stream, this);
                // Rewinds the stream so that Deserialize reads from the start of what was just
                // written.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                return (Level)xmlSerializer.Deserialize(stream);
            }
        }
    }
}
