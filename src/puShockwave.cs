/*
 * Spawns an expanding, fading wave that travels in a fixed direction and flings each physical
 * object it sweeps over once. The constructor sets direction and rotation from the given velocity,
 * plays a sound and adds the wave to the current level's object list. Update then moves it, grows
 * its scale with elapsed life, fades it near the end and applies impacts.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace CuteThingsDyingViolently
{
    public class puShockwave : LevelObject
    {
        private Vector2 Angle;
        /// <summary>
        /// Objects already flung by this wave; checked before each impact so an object is hit at
        /// most once.
        /// </summary>
        private List<LevelObject> ImpactList = new List<LevelObject>();
        private float CurrentLife = 0f;
        private Vector2 StartPosition;
        private float TravelSpeed = 64f;
        private float MaxScale = 1.25f;
        private float Lifespan = 0.37f;
        private float FadeTime = 0.05f;
        private float ColorAlpha = 255f;
        private float FlingSpeed = 800f;

        public puShockwave(Vector2 position, Vector2 velocity)
        {
            Scale = 0f;
            this.Position = position;
            this.TextureID = 43;
            Origin = new Vector2(0f, 256f);
            this.Type = this.GetType();
            this.DrawOrder = CTIngame.sortParticleFX;
            InputManager.CorrectVelocityInput(ref velocity);
            StartPosition = position;
            // Only the direction of the velocity is kept; speed comes from TravelSpeed.
            Angle = Vector2.Normalize(velocity);
            Rotation = (float)Math.Atan2(Angle.Y, Angle.X);
            CTMain.Audio.PlaySound(AudioManager.sndShockwave);
            // Registering with the current level is what makes this wave take part in the level's
            // object list.
            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public override void Update(Level level, GameTime gameTime)
        {
            Position += Angle * TravelSpeed * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            // Life advances by the same scaled elapsed time used for movement above.
            CurrentLife += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            if (CurrentLife >= Lifespan)
            {
                this.ScheduleRemoval = true;
            }
            if (CurrentLife >= Lifespan - FadeTime)
            {
                ColorAlpha = 255f*((Lifespan-CurrentLife)/(Lifespan-FadeTime));
            }
            Color.A = (byte)ColorAlpha;
            // Scale grows linearly: at half of Lifespan (0.185) it is 0.625, giving a hit radius
            // of 160.
            Scale = MaxScale*(CurrentLife/Lifespan);
            foreach (LevelObject co in level.ListAllObjects)
            {
                if (!co.IsPhysical) continue;
                // The hit radius is 256 times the current scale, so it starts at zero and widens
                // as the wave grows.
                if (Vector2.Distance(co.Position, this.Position) > 256f * Scale) continue;
                if (co.Type == typeof(Target)) continue;
                bool addToImpact = true;
                foreach (LevelObject affected in ImpactList)
                {
                    if (co == affected) addToImpact = false;
                }
                Vector2 directionToCO = Vector2.Normalize(co.Position - Position);
                float dot = Vector2.Dot(Angle, directionToCO);
                // A dot product of at least 0.5111 limits hits to roughly 59 degrees either side
                // of the travel direction.
                if (dot >= 0.5111f && addToImpact)
                {
                    if (co.Type == typeof(Critter))
                    {
                        Critter critter = (Critter)co;
                        if (critter.Dead) continue;
                        if (critter.isGrounded)
                        {
                            critter.Velocity.Y = -32f;
                        }
                    }
                    PhysObject phys = (PhysObject)co;
                    phys.Velocity = directionToCO * FlingSpeed;
                    ImpactList.Add(co);
                }
            }
        }
    }
}
