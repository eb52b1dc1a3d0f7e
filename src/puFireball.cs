/*
 * Models a fireball projectile launched at 1100 times the given vector. It falls under gravity,
 * faces along its velocity and carries a hidden, permanent Fire object at its position. Each
 * update it burns any live, uncaptured critter it overlaps. A collision with a solid object
 * removes both the fireball and its fire, and Destroy adds a radial fire effect. Unsubcribe
 * detaches the collision handler added in the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public class puFireball : PhysObject
    {
        /// <summary>
        /// Hidden Fire that follows the fireball and has to be removed along with it.
        /// </summary>
        private Fire fire;
        public ParticleEmitter Emitter;
        private Vector2 emitterOffset = Vector2.Zero;
        /// <summary>
        /// Kept so Unsubcribe can remove the same delegate that was added.
        /// </summary>
        private CollisionEventHandler eFireballCollision;

        public puFireball(Vector2 position, Vector2 velocity)
        {
            this.BoundingRectangle = new Rectangle(0, 0, 32, 32);
            this.TextureID = 41;
            this.Type = GetType();
            this.CollisionRules = CollisionRules.Intangible;
            this.DrawOrder = CTIngame.sortPhysItems;
            this.IsNotFlickable = true;
            this.Origin = new Vector2(64, 64);
            this.IsPhysical = true;
            this.Position = position;
            this.Velocity = velocity * 1100;
            this.fire = new Fire(CTIngame.LevelCurrent, position);
            this.fire.Drawable = false;
            this.fire.Permanent = true;
            this.fire.Scale = 1F;
            this.fire.BossFireballs = true;
            // The fire takes the fireball's 32x32 rectangle, and fire.Position is set again on
            // each update.
            this.fire.BoundingRectangle = this.BoundingRectangle;
            eFireballCollision = new CollisionEventHandler(EvaluateCollision);
            this.CollisionHandler += eFireballCollision;
            CTMain.Audio.PlaySound(AudioManager.sndFireball);
            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public override void Unsubcribe()
        {
            this.CollisionHandler -= eFireballCollision;
        }

        public override void Update(Level curLevel, GameTime gameTime)
        {
            Velocity.Y += Gravity * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            HandleCollisions(curLevel, gameTime);
            fire.Position = Position;
            // Rotation is the angle of the velocity, so the sprite points the way it moves.
            Rotation = (float)Math.Atan2((double)Vector2.Normalize(Velocity).Y, (double)Vector2.Normalize(Velocity).X);

            foreach (LevelObject curObj in curLevel.ListAllObjects)
            {
                if (curObj.Type == typeof(Critter))
                {
                    if (this.BoundingRectangle.Intersects(curObj.BoundingRectangle))
                    {
                        Critter crit = (Critter)curObj;
                        // Captured or already dead critters are skipped, so each critter is burned
                        // once.
                        if (crit.Captured == false && crit.Dead == false)
                        {
                            crit.Kill(DeathType.Burned, null);
                            // The burned critter faces a random way and moves at 64 in that
                            // direction. A roll of 0 means no flip and +64; a roll of 1 means a
                            // horizontal flip and -64.
                            int randDir = CTIngame.Random.Next(0, 2);
                            crit.SpriteEffects = (randDir == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
                            crit.Velocity.X = (randDir == 0 ? 64 : -64);
                        }
                    }
                }
            }
        }

        public void EvaluateCollision(PhysObject collider, LevelObject collidee, Vector2 normal)
        {
            // Only events in which this fireball is the collider are handled.
            if (collider == this)
            {
                // Only solid objects end the fireball; any other contact lets it carry on.
                if (collidee.IsSolidObject == true)
                {
                    this.ScheduleRemoval = true;
                    this.fire.ScheduleRemoval = true;
                }
            }
        }

        public override void Destroy()
        {
            // This also removes the fire when the fireball is removed by something other than
            // EvaluateCollision.
            CTMain.ParticleManager.CreateFX_FireRadial(this);
            this.fire.ScheduleRemoval = true;
        }
    }
}
