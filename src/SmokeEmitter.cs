/*
 * Wraps a ParticleEmitter as an invisible, intangible level object. Update advances the emitter
 * each frame. Once the emitter is scheduled for removal and has no particles left, Update drops it
 * and schedules this object for removal. The two Calc methods give each particle's glow angle and
 * fade.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public class SmokeEmitter : LevelObject
    {
        public ParticleEmitter Emitter;
        public Texture2D TextureBase;
        public Texture2D TextureMatte;
        public Texture2D TextureOverlay;
        public Texture2D TextureGlow;
        public bool Foreground;

        public GlowRotation GlowRotation;
        public float TimerGlowLife = 0.5f;
        public float TimerGlowFadeout = 0.5f;

        private float tempRot;
        private float tempTimer;
        private Vector2 test;

        public SmokeEmitter(ParticleEmitter emitter, Texture2D basetex, Texture2D matte, bool foreground)
        {
            Visible = false;
            Type = GetType();
            CollisionRules = CollisionRules.Intangible;

            Emitter = emitter;
            Emitter.Level = CTIngame.LevelCurrent;
            TextureBase = basetex;
            TextureMatte = matte;

            // Enabled comes from the foreground argument; the Foreground field is not set here.
            Enabled = foreground;

            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public float CalcGlowRotation(Particle p)
        {
            tempRot = 0f;
            // Atan2(y, x) gives, in radians, the angle of the vector from the particle to the
            // emitter.
            if (GlowRotation == GlowRotation.TowardsSource)
                tempRot = (float)(Math.Atan2((double)(Emitter.ePosition - p.Position).Y, (double)(Emitter.ePosition - p.Position).X));
            else // GlowRotation.RotateAwayFromSource
            {
                test = Emitter.ePosition - p.Position;
                // Negating X mirrors the angle across the vertical axis: a vector (1,0) at angle 0
                // becomes (-1,0) at pi.
                test.X *= -1;
                tempRot = (float)(Math.Atan2((double)test.Y, (double)test.X));
            }
            return tempRot;
        }

        public float CalcGlowFade(Particle p)
        {
            if (p.LifeInSeconds <= TimerGlowLife)
                tempTimer = 1.0f;
            else
            {
                // Full glow up to TimerGlowLife, then a linear fade over TimerGlowFadeout; with
                // both at 0.5, a particle aged 0.75 s gets 0.5.
                tempTimer = MathHelper.Clamp((p.LifeInSeconds - TimerGlowLife) / TimerGlowFadeout, 0f, 1f);
                tempTimer = Math.Abs((1f - tempTimer) / 1f);
            }
            return tempTimer;
        }

        public override void Update(Level level, GameTime gameTime)
        {
            if (Emitter != null)
                Emitter.Update(gameTime);

            // Waits until the removed emitter's last particle is gone, so particles already in
            // flight finish their lives.
            if (Emitter.ScheduleRemoval && Emitter.TotalParticles == 0)
            {
                Emitter = null;
                ScheduleRemoval = true;
            }
        }
    }
}
