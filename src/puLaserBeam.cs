/*
 * Runs one laser or gravity beam as a chain of puLaserBeamChild segments, each of which freezes on
 * a solid and spawns the next. The constructor registers the beam, adjusts the aim through
 * InputManager.CorrectVelocityInput and creates the first segment, which adds itself to Children.
 * Update ages the beam and fades it after MaxTime, and trims the oldest segment so the chain stays
 * near MaxLength. Every few updates it also samples points along each segment to kill critters or
 * zero their gravity. Destroy queues every segment for removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace CuteThingsDyingViolently
{
    public class puLaserBeam : LevelObject
    {
        public float MaxLength = 256;
        /// <summary>
        /// How long the beam lasts, in the units of CurrentTime, before it starts to fade.
        /// UsePowerup sets it to 5 on one special level.
        /// </summary>
        public float MaxTime = 2F;
        public bool GravityBeam;
        public float CurrentLength;
        public float CurrentTime;
        private float ColorAlpha = 255;
        /// <summary>
        /// Spacing in pixels between sampled points during critter tests.
        /// </summary>
        private int tTestStep = 8;
        private int tCurrentFrame;
        /// <summary>
        /// Critter tests run when tCurrentFrame reaches this value, after which the counter
        /// restarts.
        /// </summary>
        private int tUpdatesBetweenTests = 4;
        private Point tTestPoint = new Point();
        private Vector2 tTestAngle;
        public List<puLaserBeamChild> Children = new List<puLaserBeamChild>();
        public float LaserSpeed = 800;

        public puLaserBeam(Vector2 position, Vector2 velocity, bool isGravity)
        {
            this.Visible = false;
            this.Type = GetType();
            this.GravityBeam = isGravity;
            CTIngame.LevelCurrent.ListAllObjects.Add(this);
            InputManager.CorrectVelocityInput(ref velocity);
            puLaserBeamChild newChild = new puLaserBeamChild(this, position, velocity);
            CTMain.Audio.PlaySound(AudioManager.sndLaserBlast);
        }

        public override void Update(Level curLevel, GameTime gameTime)
        {
            this.CurrentTime += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            
            if (this.CurrentTime > this.MaxTime )
            {
                // Alpha falls by 255 per unit of elapsed time times GT and is clamped at 0. At 0
                // the beam removes itself, and its segments follow through their own Parent check.
                this.ColorAlpha -= 255 * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;

                if (this.ColorAlpha <= 0)
                {
                    this.ColorAlpha = 0;
                    this.ScheduleRemoval = true;
                }
            }

            foreach (puLaserBeamChild curChild in Children)
            {
                // ColorAlpha stays between 0 and 255 here, so the byte cast keeps its value.
                curChild.Color.A = (byte)ColorAlpha;
            }

            // With a single segment there is no trimming here; that segment is held to about 256
            // pixels by its own tail logic.
            if (Children.Count > 1)
            {
                this.CurrentLength = 0;
                foreach (puLaserBeamChild curChild in Children)
                {
                    this.CurrentLength += Vector2.Distance(curChild.Position, curChild.BackPoint);
                }

                if (this.CurrentLength > MaxLength)
                {
                    // The oldest segment's tail moves forward along its original direction by the
                    // excess. For example, MaxLength 256 with segments of 200 and 100 gives 300,
                    // so the tail moves 44 pixels toward the head.
                    this.Children[0].BackPoint += Vector2.Normalize(Children[0].Position - Children[0].OldBackPoint) * (CurrentLength - MaxLength);
                    // Once the tail has reached or passed the head, both measured from the
                    // segment's start, the oldest segment is dropped from the chain and from the
                    // level.
                    if (Vector2.Distance(Children[0].OldBackPoint, Children[0].BackPoint) >= Vector2.Distance(Children[0].OldBackPoint, Children[0].Position))
                    {
                        Children[0].ScheduleRemoval = true;
                        Children.RemoveAt(0);
                    }
                }
            }

            // tCurrentFrame starts at 0 and is incremented after this check. So the first test
            // runs on the fifth update and each later one every fourth update.
            if (tCurrentFrame == tUpdatesBetweenTests)
            {
                foreach (puLaserBeamChild curChild in Children)
                {
                    this.tTestPoint.X = (int)curChild.Position.X;
                    this.tTestPoint.Y = (int)curChild.Position.Y;
                    
                    // This points from the head back toward the tail, and sampling starts at the
                    // head.
                    tTestAngle.X = curChild.BackPoint.X - curChild.Position.X;
                    tTestAngle.Y = curChild.BackPoint.Y - curChild.Position.Y;
                    tTestAngle = Vector2.Normalize(tTestAngle);

                    // Samples every 8 pixels and stops 32 short of the tail. A 100-pixel segment
                    // tests i = 0, 8, ..., 64, which is nine points. A segment shorter than 32
                    // pixels is not tested at all.
                    for (int i = 0; i <= Vector2.Distance(curChild.Position, curChild.BackPoint) - 32; i += tTestStep)
                    {
                        foreach (LevelObject curObj in curLevel.ListAllObjects)
                        {
                            if (curObj.Type == typeof(Critter))
                            {
                                if (curObj.Captured == false)
                                {
                                    if (curObj.BoundingRectangle.Contains(tTestPoint))
                                    {
                                        Critter crit = (Critter)curObj;
                                        if (crit.Dead == false)
                                        {
                                            if (this.GravityBeam == false)
                                            {
                                                crit.Kill(DeathType.Zapped, null);
                                            }
                                            else
                                            {
                                                // A gravity beam changes each critter only once and
                                                // plays the glow effect on that first change.
                                                if (crit.Gravity != 0)
                                                {
                                                    crit.Gravity = 0;
                                                    CTMain.ParticleManager.CreateFX_CritterGravityGlow(crit);
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }

                        // Each step is truncated to whole pixels. A direction of (0.6, 0.8) moves
                        // by (4, 6) rather than (4.8, 6.4), so diagonal samples fall a little
                        // short.
                        this.tTestPoint.X += (int)(tTestAngle.X * tTestStep);
                        this.tTestPoint.Y += (int)(tTestAngle.Y * tTestStep);
                    }
                }
                this.tCurrentFrame = 0;
            }
            tCurrentFrame++;
        }

        public override void Destroy()
        {
            // Only marks the children; the Children list itself is left as it is.
            foreach (puLaserBeamChild child in this.Children)
            {
                child.ScheduleRemoval = true;
            }
        }
    }
}
