/*
 * A falling, explosive drum that applies its own gravity each frame and resolves collisions
 * through the shared PhysObject routine. It also drives an oil-leak particle emitter from its
 * motion. The emitter is created on the first Update that finds a particle manager. It switches on
 * while the drum moves faster than 64 and off once the drum lands on top of something or stops
 * using gravity. Destroy spawns an explosion at the screen position and schedules the emitter for
 * removal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace CuteThingsDyingViolently
{
    public class Oildrum : PhysObject
    {
        [System.Xml.Serialization.XmlIgnore]
        public ParticleEmitter ParticleEmitter;
        [System.Xml.Serialization.XmlIgnore]
        private bool setup = false;

        public Oildrum()
            : base()
        {
            BoundingRectangle = new Rectangle();
            Type = this.GetType();
            Gravity = 900;
            IsPhysical = true;
            CollisionRules = CollisionRules.Oildrum;

            DrawOrder = CTIngame.sortSolidItems;
            Bounce = 0.25f;
            Origin = new Vector2(64, 64);

            IsExplosive = true; HP = 255;
        }

        public Oildrum(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = this.GetType();
            Gravity = 900;
            IsPhysical = true;
            CollisionRules = CollisionRules.Oildrum;

            DrawOrder = CTIngame.sortSolidItems;
            Bounce = 0.25f;
            Origin = new Vector2(64, 64);

            IsExplosive = true; HP = 255;
        }

        public override LevelObject Clone()
        {
            // Only the bounds and texture carry over; velocity, HP and other state start from the
            // constructor defaults.
            Oildrum tempObj = new Oildrum(BoundingRectangle, TextureID);
            return tempObj;
        }
        public override void Clone(Level level)
        {
            Oildrum tempObj = new Oildrum();
            CloneType(tempObj, level);
        }

        public override void Update(Level curLevel, GameTime gameTime)
        {
            if (!setup)
            {
                Origin.X = 64;
                Origin.Y = 64;
                setup = true;
            }
            // The emitter is created lazily because the particle manager may not exist yet; until
            // then ParticleEmitter stays null and the checks below skip it.
            if (this.ParticleEmitter == null)
            {
                if (CTMain.ParticleManager != null)
                    this.ParticleEmitter = CTMain.ParticleManager.CreateFX_OilLeak(this);
            }
            // Same gravity step as PhysObject.Update, but without realigning
            // GroundBoundingRectangle, since base.Update is not called.
            Velocity.Y += Gravity * (float)(gameTime.ElapsedGameTime.Milliseconds) * CTMain.GT;

            HandleCollisions(curLevel, gameTime);

            // Emission starts above speed 64 and stops when this frame recorded an upward-facing
            // bounce normal (Y at most -0.9, a landing on top of something). Because && binds
            // tighter than ||, Gravity == 0 stops it whatever the emitting flag is, as when a
            // bubble holds the drum.
            if (this.ParticleEmitter != null && Velocity.Length() > 64 && this.ParticleEmitter.eEmitting == false)
            {
                this.ParticleEmitter.eEmitting = true;
            }
            else if (this.ParticleEmitter != null && (this.ParticleEmitter.eEmitting == true && LastBounceNormal.Y <= -0.9f || Gravity == 0))
            {
                this.ParticleEmitter.eEmitting = false;
            }
        }
        public override void Destroy()
        {
            CTMain.ParticleManager.CreateFX_Explosion(this.ScreenPosition);
            this.ParticleEmitter.ScheduleRemoval = true;
        }
    }
}
