/*
 * Fires a toggleable electric beam from a Zapper and destroys explosives caught in it. On its
 * first Update a Zapper creates its ZapZone and subscribes to the shared button event. On every
 * Update it lays out a beam rectangle from its position to the screen edge it faces, shortens it
 * at the nearest blocking object, and gives the result to the zone as its BoundingRectangle. The
 * zone animates and, while the parent is enabled, removes oil drums and bombs touching that
 * rectangle with an explosion effect. Matching button presses toggle the zapper.
 */
#region Using Statements
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace CuteThingsDyingViolently
{
    public class Zapper : LevelObject
    {
        /// <summary>
        /// A zapper that zaps any critters that it comes into contact with
        /// </summary>
        #region Declarations

        [XmlIgnore()]
        public ZapZone Child;

        #region Events
        /// <summary>
        /// Kept so Unsubcribe can remove the same delegate from the static Button.ButtonHandler
        /// event.
        /// </summary>
        [XmlIgnore()]
        private ButtonEventHandler eZapperButton;
        #endregion

        /// <summary>
        /// The list of objects this zapper has collided with
        /// </summary>
        [XmlIgnore()]
        private List<LevelObject> ColliderList = new List<LevelObject>();
        /// <summary>
        /// The actual area that zaps the critters
        /// </summary>
        [XmlIgnore()]
        private Rectangle ColliderRectangle = new Rectangle();

        /// <summary>
        /// The nearest blocking object found in the current Update, or null.
        /// </summary>
        [XmlIgnore()]
        private LevelObject checkObj;

        /// <summary>
        /// The direction which the zapper zaps, dependant on rotation
        /// </summary>
        [XmlIgnore()]
        public Vector2 Direction;
        /// <summary>
        /// The location of the zapper's child in relation to its position
        /// </summary>
        [XmlIgnore()]
        public Vector2 ChildRotation;
        #endregion

        /// <summary>
        /// All three constructors set the same collision, draw order, origin and toggle settings;
        /// only the third sets Rotation.
        /// </summary>
        public Zapper()
        {
            this.BoundingRectangle = new Rectangle();
            this.Type = this.GetType();
            this.CollisionRules = CollisionRules.Intangible;

            DrawOrder = CTIngame.sortSolidObjectsBackground;
            DrawOrderOverride = CTIngame.sortSolidObjects;
            Rotatable = true;
            Origin = new Vector2(32, 32);

            Toggleable = true;
        }
        public Zapper(Rectangle boundingRectangle, int texID)
        {
            this.BoundingRectangle = boundingRectangle;
            this.TextureID = texID;
            this.Type = this.GetType();
            this.CollisionRules = CollisionRules.Intangible;

            DrawOrder = CTIngame.sortSolidObjectsBackground;
            DrawOrderOverride = CTIngame.sortSolidObjects;
            Rotatable = true;
            Origin = new Vector2(32, 32);

            Toggleable = true;
        }
        public Zapper(Rectangle boundingRectangle, int texID, float rotation)
        {
            this.BoundingRectangle = boundingRectangle;
            this.TextureID = texID;
            this.Type = this.GetType();
            this.CollisionRules = CollisionRules.Intangible;

            DrawOrder = CTIngame.sortSolidObjectsBackground;
            DrawOrderOverride = CTIngame.sortSolidObjects;
            Rotatable = true;
            Origin = new Vector2(32, 32);

            Toggleable = true;

            Rotation = rotation;
        }

        #region Clone()
        public override LevelObject Clone()
        {
            return new Zapper(BoundingRectangle, TextureID);
        }
        public override void Clone(Level level)
        {
            CloneType(new Zapper(), level);
        }
        #endregion
        #region Unsubscribe()
        /// <summary>
        /// Removing the handler stops the static event from reaching this zapper after it leaves
        /// the level. If Update never ran, the field is null and the removal does nothing.
        /// </summary>
        public override void Unsubcribe()
        {
            Button.ButtonHandler -= eZapperButton;
        }
        #endregion
        #region Update()
        public override void Update(Level level, GameTime gameTime)
        {
            // The zone and the button subscription are made on the first Update. ZapZone's
            // constructor adds itself to CTIngame.LevelCurrent, so a level must be current by
            // then.
            if (this.Child == null)
            {
                this.Child = new ZapZone(this, Vector2.Zero);
                this.eZapperButton = new ButtonEventHandler(OnButtonClick);
                Button.ButtonHandler += eZapperButton;

                ChildRotation = Vector2.Zero;
                // ChildRotation is (32, 512) only when the zapper faces 180 degrees, and zero
                // otherwise.
                if (this.Rotation == MathHelper.ToRadians(180))
                {
                    ChildRotation = new Vector2(32, 512);
                }
            }

            #region Determine Collider Positioning Based On Rotation
            // The beam runs from the zapper's position to the screen edge it faces, 32 pixels wide
            // and centred on the position. Rotation is compared exactly with these four float
            // radian values, and any other value leaves ColliderRectangle and Direction as last
            // set. Example at 90 degrees from (200, 300) with SCREENAREA.Right 1280: X 200, Y 284,
            // width 1080, height 32.
            if (this.Rotation == MathHelper.ToRadians(90))
            {
                ColliderRectangle.X = (int)Position.X;
                ColliderRectangle.Y = (int)Position.Y - 16;
                ColliderRectangle.Width = CTMain.SCREENAREA.Right - ColliderRectangle.X;
                ColliderRectangle.Height = 32;
                this.Direction.X = 1; this.Direction.Y = 0;
            }
            else if (this.Rotation == MathHelper.ToRadians(180))
            {
                ColliderRectangle.X = (int)Position.X - 16;
                ColliderRectangle.Y = (int)Position.Y;
                ColliderRectangle.Width = 32;
                ColliderRectangle.Height = CTMain.SCREENAREA.Bottom - ColliderRectangle.Y;
                this.Direction.X = 0; this.Direction.Y = 1;
            }
            else if (this.Rotation == MathHelper.ToRadians(270))
            {
                ColliderRectangle.X = 0;
                ColliderRectangle.Y = (int)Position.Y - 16;
                ColliderRectangle.Width = (int)Position.X;
                ColliderRectangle.Height = 32;
                this.Direction.X = -1; this.Direction.Y = 0;
            }
            else if (this.Rotation == MathHelper.ToRadians(0))
            {
                ColliderRectangle.X = (int)Position.X - 16;
                ColliderRectangle.Y = 0;
                ColliderRectangle.Width = 32;
                ColliderRectangle.Height = (int)Position.Y;
                this.Direction.X = 0; this.Direction.Y = -1;
            }
            #endregion

            #region Modify Collider If Object In Way
            ColliderList.Clear();
            foreach (LevelObject obj in level.ListAllObjects)
            {
                // Blockers are solid objects plus physical objects other than critters, bombs, oil
                // drums and targets. Those pass through, so oil drums and bombs can still reach
                // the zone.
                if (obj.IsSolidObject || (obj.IsPhysical && obj.Type != typeof(Critter) && obj.Type != typeof(puBomb) && obj.Type != typeof(Bomb) && obj.Type != typeof(Oildrum) && obj.Type != typeof(Target)))
                {
                    if (ColliderRectangle.Intersects(obj.BoundingRectangle))
                    {
                        ColliderList.Add(obj);
                    }
                }
            }
            if (ColliderList.Count > 0)
            {
                checkObj = ColliderList[0];
            }
            else
            {
                checkObj = null;
            }
            // Picks the blocker whose near edge is closest to the zapper: the smallest left edge
            // when facing right, the smallest top when facing down, the largest right edge when
            // facing left, and the largest bottom when facing up.
            foreach (LevelObject obj in ColliderList)
            {
                if (this.Rotation == MathHelper.ToRadians(90))
                {
                    if(obj.BoundingRectangle.X < checkObj.BoundingRectangle.X)
                        { checkObj = obj; }
                }
                else if (this.Rotation == MathHelper.ToRadians(180))
                {
                    if (obj.BoundingRectangle.Y < checkObj.BoundingRectangle.Y)
                        { checkObj = obj; }
                }
                else if (this.Rotation == MathHelper.ToRadians(270))
                {
                    if (obj.BoundingRectangle.Right > checkObj.BoundingRectangle.Right)
                        { checkObj = obj; }
                }
                else if (this.Rotation == MathHelper.ToRadians(0))
                {
                    if (obj.BoundingRectangle.Bottom > checkObj.BoundingRectangle.Bottom)
                        { checkObj = obj; }
                }
            }
            if (checkObj != null)
            {
                if (this.Rotation == MathHelper.ToRadians(90))
                {
                    // Cuts the beam at the blocker: a blocker at X 500 with the zapper at 200
                    // leaves width 300, and a blocker whose edge lies behind the zapper gives
                    // width 0.
                    ColliderRectangle.Width = (int)MathHelper.Max(0, checkObj.BoundingRectangle.X - this.Position.X);
                }
                else if (this.Rotation == MathHelper.ToRadians(180))
                {
                    ColliderRectangle.Height = (int)MathHelper.Max(0, checkObj.BoundingRectangle.Y - this.Position.Y);
                }
                else if (this.Rotation == MathHelper.ToRadians(270))
                {
                    // When facing left the beam's start moves instead: with the zapper at X 600
                    // and a blocker whose right edge is 250, X becomes 250 and width 350. An edge
                    // past the zapper gives width 0.
                    ColliderRectangle.X = (int)MathHelper.Min(this.Position.X, checkObj.BoundingRectangle.Right);
                    ColliderRectangle.Width = (int)this.Position.X - ColliderRectangle.X;
                }
                else if (this.Rotation == MathHelper.ToRadians(0))
                {
                    ColliderRectangle.Y = (int)MathHelper.Min(this.Position.Y, checkObj.BoundingRectangle.Bottom);
                    ColliderRectangle.Height = (int)this.Position.Y - ColliderRectangle.Y;
                }
            }
            #endregion

            // Rectangle is a struct, so the zone gets a copy of this frame's beam. It is assigned
            // whether or not the zapper is enabled; ZapZone checks Parent.Enabled itself.
            Child.BoundingRectangle = ColliderRectangle;
        }
        #endregion

        #region Events
        #region OnButtonClick()
        /// <summary>
        /// Every button event whose UniqueID matches Activator flips Enabled, whatever the alert,
        /// so two such events restore the previous state.
        /// </summary>
        public void OnButtonClick(Button button, ButtonAlert alert)
        {
            if (this.Activator == button.UniqueID)
            {
                this.Enabled = !this.Enabled;
            }
        }
        #endregion
        #endregion
    }
    #region Zap Zone
    /// <summary>
    /// The zapping area of one Zapper: the parent rewrites its BoundingRectangle each Update, and
    /// the zone animates and triggers explosives inside that rectangle.
    /// </summary>
    public class ZapZone : LevelObject
    {
        #region Declarations
        public Vector2 Position;
        public Zapper Parent;
        public Vector2 ReferenceOffset = new Vector2();
        public Vector2 Origin = new Vector2(32, 0);

        public bool Enabled = true;

        public Microsoft.Xna.Framework.Rectangle AnimationFrame = new Microsoft.Xna.Framework.Rectangle(0, 0, 64, 512);

        public Animation AnimationCurrent;
        public Dictionary<string, Animation> AnimationList = new Dictionary<string, Animation>();

        private Rectangle drawRectangle = new Rectangle();
        /// <summary>
        /// Widens the bounding rectangle by 16 pixels on each side across the beam, so the drawn
        /// beam is 64 pixels thick. For example, a horizontal beam at Y 284 with height 32 draws at
        /// Y 268 with height 64. The backing field is reused, but callers receive a copy.
        /// </summary>
        public Rectangle DrawRectangle
        {
            get
            {
                drawRectangle.X = this.BoundingRectangle.X;
                drawRectangle.Y = this.BoundingRectangle.Y;
                drawRectangle.Width = this.BoundingRectangle.Width;
                drawRectangle.Height = this.BoundingRectangle.Height;
                if (Parent.Direction.X != 0) { drawRectangle.Y -= 16; drawRectangle.Height += 32; }
                else { drawRectangle.X -= 16; drawRectangle.Width += 32; }
                return drawRectangle;
            }
        }
        #endregion
        #region Constructor
        public ZapZone(Zapper zapper, Vector2 offset)
        {
            this.Parent = zapper;
            this.CollisionRules = CollisionRules.Zapping;
            Type = this.GetType();
            ReferenceOffset = this.Position - this.Parent.Position;

            AnimationCurrent = new Animation(AnimationFrame, CTIngame.texElectricity, 12, 8, 0);
            AnimationList.Add("Idle", AnimationCurrent);
            AnimationList["Idle"].Play(true);

            // The zone joins the current level's object list; CTIngame.LevelCurrent must not be
            // null here.
            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }
        #endregion
        #region Update()
        public override void Update(Level level, GameTime gameTime)
        {
            // The animation advances whether or not the parent is enabled; only the explosions
            // depend on it.
            AnimationCurrent.Update(gameTime);

            foreach (LevelObject obj in level.ListAllObjects)
            {
                #region Zap Oildrum
                // Checking ScheduleRemoval makes each drum explode once, and its particle emitter
                // is scheduled for removal along with it.
                if (obj.Type == typeof(Oildrum) && !obj.ScheduleRemoval && obj.BoundingRectangle.Intersects(this.BoundingRectangle) && this.Parent.Enabled)
                {
                    CTMain.ParticleManager.CreateFX_Explosion(obj.Position);
                    obj.ScheduleRemoval = true;
                    Oildrum oilObj = (Oildrum)obj;
                    oilObj.ParticleEmitter.ScheduleRemoval = true;
                }
                #endregion
                #region Zap Bomb
                else if (obj.Type == typeof(puBomb) || obj.Type == typeof(Bomb))
                {
                    // Same test as for drums, applied to both bomb types, with no emitter to
                    // remove.
                    if (!obj.ScheduleRemoval && obj.BoundingRectangle.Intersects(this.BoundingRectangle) && this.Parent.Enabled)
                    {
                        CTMain.ParticleManager.CreateFX_Explosion(obj.Position);
                        obj.ScheduleRemoval = true;
                    }
                }
                #endregion
            }
        }
        #endregion
    }
    #endregion
}
