/*
 * Draws one straight segment of a laser beam. Its head at Position moves at the parent's
 * LaserSpeed, and its tail BackPoint trails up to about 256 pixels behind. When the head hits a
 * solid, breakable or solid coloured object, the segment freezes. While the parent has fewer than
 * nine segments, it also spawns a new segment at the impact point along the reflected velocity.
 * Update holds a moving segment's speed constant and sizes the source rectangle so only the
 * current length of the beam texture is drawn. A segment removes itself once its parent is
 * scheduled for removal.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public class puLaserBeamChild : PhysObject
    {
        /// <summary>
        /// The owning beam, which supplies LaserSpeed, the gravity flag and the shared Children
        /// list.
        /// </summary>
        private puLaserBeam Parent;
        public Vector2 BackPoint;
        /// <summary>
        /// The segment's starting point. The parent trims the oldest segment along the line from
        /// here to Position.
        /// </summary>
        public Vector2 OldBackPoint;
        /// <summary>
        /// Set on impact. A frozen segment stops rotating, colliding and renormalizing its speed.
        /// </summary>
        public bool Frozen = false;
        private CollisionEventHandler eLaserCollision;
        /// <summary>
        /// Source rectangle in the beam texture. It starts at X 224 with zero width and height 64,
        /// and Update widens it as the segment grows.
        /// </summary>
        public Rectangle rectLength = new Rectangle(224, 0, 0, 64);

        public puLaserBeamChild(puLaserBeam parent, Vector2 position, Vector2 velocity)
        {
            Parent = parent;
            // The segment joins the parent's list on construction, so the first segment and every
            // reflected one count toward the limit of nine.
            Parent.Children.Add(this);
            this.Position = position;
            this.BackPoint = position;
            this.OldBackPoint = position;
            if (Parent.GravityBeam == false)
            {
                this.TextureID = 42;
            }
            else
            {
                this.TextureID = 53;
            }

            this.IsNotFlickable = true;
            this.DrawOrder = CTIngame.sortPhysItems;
            this.Origin = new Vector2(32, 32);
            this.BoundingRectangle = new Rectangle(0, 0, 18, 18);
            this.Gravity = 0;
            this.Type = GetType();
            this.CollisionRules = CollisionRules.Intangible;
            this.Visible = true;
            this.SpriteEffects = SpriteEffects.FlipHorizontally;
            this.Bounce = 1.001F;
            // Only the direction of the input is kept; the speed is fixed at LaserSpeed.
            this.Velocity = Vector2.Normalize(velocity) * Parent.LaserSpeed;
            this.AnimationCurrent = new Animation(new Rectangle(), CTMain.GetTexture(CTIngame.LevelCurrent.LevelStyle, this.TextureID), 1, 1, 0);
            this.AnimationCurrent.animationFrame = rectLength;
            eLaserCollision = new CollisionEventHandler(EvaluateCollision);
            this.CollisionHandler += eLaserCollision;
            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public override void Unsubcribe()
        {
            this.CollisionHandler -= eLaserCollision;
        }

        public override void Update(Level curLevel, GameTime gameTime)
        {
            if (!Frozen)
            {
                // The sprite faces backward along the velocity (angle minus 180 degrees), which
                // matches the horizontal flip set in the constructor.
                Rotation = (float)Math.Atan2((double)Vector2.Normalize(Velocity).Y, (double)Vector2.Normalize(Velocity).X) - MathHelper.ToRadians(180);
            }
            // Runs once after freezing: Origin becomes (0,32), so the Origin.X check fails on
            // later updates. It unflips the sprite, moves the pivot to the left middle of the
            // frame and pushes the tail 32 pixels forward.
            if (Frozen == true && Origin.X != 0)
            {
                this.SpriteEffects = SpriteEffects.None;
                this.Origin = new Vector2(0, 32);
                this.BackPoint += Vector2.Normalize(Velocity) * 32;
            }

            if (!Frozen)
            {
                HandleCollisions(curLevel, gameTime);
            }

            if (!Frozen)
            {
                // Reset to LaserSpeed every update, so collisions and bounces never change the
                // beam's speed.
                Velocity = Vector2.Normalize(Velocity) * Parent.LaserSpeed;
            }

            if (!Frozen)
            {
                // Source X is 224 minus the segment length, clamped at 0, with the width reaching
                // to 256. A 100-pixel segment draws from X 124 with width 132; at 224 pixels or
                // more it draws the full 256.
                this.AnimationCurrent.animationFrame.X = 224 - (int)Vector2.Distance(Position, BackPoint);
                if (this.AnimationCurrent.animationFrame.X < 0)
                {
                    this.AnimationCurrent.animationFrame.X = 0;
                }
                this.AnimationCurrent.animationFrame.Width = 256 - this.AnimationCurrent.animationFrame.X;
            }
            else
            {
                // Frozen segments use 256 instead of 224, so the drawn strip equals the length:
                // 100 pixels gives X 156 and width 100.
                this.AnimationCurrent.animationFrame.X = 256 - (int)Vector2.Distance(Position, BackPoint);
                if (this.AnimationCurrent.animationFrame.X < 0)
                {
                    this.AnimationCurrent.animationFrame.X = 0;
                }
                this.AnimationCurrent.animationFrame.Width = 256 - this.AnimationCurrent.animationFrame.X;
            }

            // Once the segment is longer than 256, the tail advances by the same velocity step, so
            // the segment slides at a fixed length. This also runs while frozen.
            if (Vector2.Distance(Position, BackPoint) > 256)
            {
                BackPoint += Velocity * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            }
            if (Parent.ScheduleRemoval == true)
            {
                ScheduleRemoval = true;
            }
        }

        public void EvaluateCollision(PhysObject collider, LevelObject collidee, Vector2 normal)
        {
            if (collider == this)
            {
                if (collidee.Type == typeof(LevelSolidObject) ||
                    collidee.Type == typeof(LevelBreakableObject) ||
                    (collidee.Type == typeof(LevelColoredObject) && collidee.IsSolidObject == true))
                {
                    this.Frozen = true;
                    // The count is checked before the new segment adds itself, so a beam has at
                    // most nine segments. Later hits only freeze the segment.
                    if (Parent.Children.Count < 9)
                    {
                        puLaserBeamChild newBeam = new puLaserBeamChild(Parent, Position, Vector2.Reflect(Velocity, normal));
                        CTMain.Audio.PlaySound(AudioManager.sndLaserImpact);
                    }
                    // Impact particles are skipped once the beam has faded to alpha 48 or below.
                    if (this.Color.A > 48)
                    {
                        CTMain.ParticleManager.CreateFX_LaserImpact(this.Position, Parent.GravityBeam);
                    }
                }
            }
        }
    }
}
