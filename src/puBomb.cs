/*
 * Models a thrown bomb: a physics object launched at 1100 times the given vector, falling under
 * gravity and spinning with its horizontal speed. It carries a fuse particle emitter on its
 * rotated top edge. Once its timer reaches 4.75, it removes itself and the fuse and creates an
 * explosion where it stands.
 */
using System;

using Microsoft.Xna.Framework;

namespace CuteThingsDyingViolently
{
    public class puBomb : PhysObject
    {
        public ParticleEmitter Emitter;
        private Vector2 emitterOffset = Vector2.Zero;
        /// <summary>
        /// Accumulates elapsed milliseconds times CTMain.GT and is compared with 4.75 in Update.
        /// </summary>
        public float timer;

        public puBomb(Vector2 position, Vector2 velocity)
        {
            this.BoundingRectangle = new Rectangle(0, 0, 48, 48);
            this.TextureID = 57;
            this.Type = GetType();
            this.CollisionRules = CollisionRules.Intangible;
            this.DrawOrder = CTIngame.sortPhysItems;
            this.Origin = new Vector2(this.BoundingRectangle.Width / 2, this.BoundingRectangle.Height / 2);
            this.IsSolidObject = false;
            this.IsPhysical = true;
            this.IsExplosive = true;
            this.Rotatable = false;
            this.Origin = new Vector2(32, 32);
            this.HP = 255;
            this.Position = position;
            this.Velocity = velocity * 1100;
            this.Emitter = CTMain.ParticleManager.CreateFX_Fuse(Position);
            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public override void Update(Level curLevel, GameTime gameTime)
        {
            // Gravity is applied before HandleCollisions, so the collision step uses this update's
            // velocity.
            Velocity.Y += Gravity * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            HandleCollisions(curLevel, gameTime);
            // Spin follows Velocity.X. A bomb moving right turns clockwise on screen, and one with
            // no horizontal speed stops turning.
            this.Rotation += MathHelper.ToRadians(1.4666667F * Velocity.X) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            // This is the unit vector 90 degrees behind Rotation. At Rotation 0 it is (0,-1), so
            // multiplying by 24 puts the fuse 24 pixels above the centre.
            this.emitterOffset.X = (float)Math.Cos(Rotation - MathHelper.ToRadians(90));
            this.emitterOffset.Y = (float)Math.Sin(Rotation - MathHelper.ToRadians(90));
            this.Emitter.ePosition = Position + (emitterOffset * 24);
            this.Emitter.eRotation = MathHelper.ToDegrees(Rotation) - 90;
            this.timer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;

            // On detonation, the fuse emitter is scheduled for removal together with the bomb, so
            // it does not outlive it.
            if (this.timer >= 4.75F)
            {
                this.ScheduleRemoval = true;
                new Explosion(this.Position, 128);
                CTMain.ParticleManager.CreateFX_Explosion(Position);
                this.Emitter.ScheduleRemoval = true;
            }
        }
    }
}
