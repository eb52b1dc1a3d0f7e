/*
 * Spawns, moves, ages and recycles the particles of one emitter. Update makes the emitter follow a
 * parent PhysObject or a parent Particle, or drift on its own velocity, and decides whether to
 * keep emitting or to schedule its own removal. Whenever the emission timer has been reset to zero
 * it emits a batch of ParticlesPerEmission particles obtained from CTMain.ParticleManager. It then
 * advances every live particle through fading, movement, rotation, igniting oil decals and, for
 * solid particles, collision via HandleCollision, CalculateDepth and HandleBounce. Expired or
 * out-of-bounds particles are marked available and queued back on the manager's
 * GlobalParticleList, and Reset restores the defaults so the emitter object can be reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// A class for handling procedural emmission, initialization, updating and destruction
    /// </summary>
    public class ParticleEmitter
    {
        #region Variables

        /// <summary>
        /// Counts the entries in ParticleList; both per-frame loops in Update iterate up to it, so
        /// it has to rise with every Add and fall with every RemoveAt.
        /// </summary>
        public int TotalParticles = 0;
        /// <summary>
        /// Remembers the first parent seen, so that when Parent later becomes null Update can tell
        /// it was detached and stop the emitter.
        /// </summary>
        LevelObject oldParent = null;
        Particle oldParentParticle = null;

        public float ePrepTime = 0;
        public int eEmissionConeDegrees = 0;
        public bool eEqualConeEmissionStep = false;
        /// <summary>
        /// Degrees added to each successive particle in an equal-step cone batch; it is reset to 0
        /// at the start of every batch.
        /// </summary>
        public float coneEmissionStep = 0;
        /// <summary>
        /// Subtracted from ParticlesPerEmission in the step divisor; with the default 1, five
        /// particles over a 90 degree cone give a step of 90 / 4, which is 22 after integer
        /// division.
        /// </summary>
        public int coneEmissionOffset = 1;
        /// <summary>
        /// Emitter direction in degrees; eDirection converts it with ToRadians.
        /// </summary>
        public float eRotation = 0;
        public float eRotationOffset = 0;
        public bool eInheritRotationFromParent = false;
        public PhysObject Parent = null;
        public Particle ParentParticle = null;
        public Vector2 eParentOffset = Vector2.Zero;
        /// <summary>
        /// Emitter velocity and gravity only apply when the emitter has no live parent to follow.
        /// </summary>
        public Vector2 eVelocity = new Vector2();
        public float eGravity = 0;

        /// <summary>
        /// Is the emitter still emitting new particles?
        /// </summary>
        public bool eEmitting = true;
        /// <summary>
        /// Sets an unlimited number of emissions per frame and creates an unlimited number of total emissions
        /// </summary>
        public bool eNoLimit = false;
        /// <summary>
        /// Rotation speed of the particle emitter's direction
        /// </summary>
        public float eDirectionRotationSpeedSeconds = 0.0f;

        /// <summary>
        /// The get-method for the direction pointed at the pointed by the rotation
        /// </summary>
        public Vector2 eDirection
        {
            // Turns eRotation into a unit vector and snaps near-zero components to 0, so that 90
            // degrees yields (0, 1) instead of a tiny nonzero X.
            get
            {
                edirection.X = (float)Math.Cos(MathHelper.ToRadians(eRotation));
                edirection.Y = (float)Math.Sin(MathHelper.ToRadians(eRotation));
                if (Math.Abs(edirection.X) < 0.001f) edirection.X = 0;
                if (Math.Abs(edirection.Y) < 0.001f) edirection.Y = 0;

                return edirection;
            }
        }

        /// <summary>
        /// How long the emitter has been alive
        /// </summary>
        public float EmitterLifespan
        {
            // Accumulates elapsed milliseconds times CTMain.GT and is compared against
            // EmitterLifespanSeconds.
            get { return emitterLifespan; }
        }

        /// <summary>
        /// Total particles emitted so far
        /// </summary>
        public int TotalEmissions
        {
            get { return totalEmissions; }
        }

        public ParticleSpawnType pSpawnType = ParticleSpawnType.Point;
        /// <summary>
        /// Size of the rectangular spawn
        /// </summary>
        public int pSpawnRectX = 0;
        /// <summary>
        /// Size of the rectangular spawn
        /// </summary>
        public int pSpawnRectY = 0;
        /// <summary>
        /// Should the emitter rotation it's child's rotation on top of itself?
        /// </summary>
        public bool pInheritRotationFromDirection = false;
        /// <summary>
        /// The particle's rotation offset from the emitter
        /// </summary>
        public float pRotationOffset = 0;
        /// <summary>
        /// Alpha blending sorting, higher is often drawn on top, but not always
        /// </summary>
        public float pDrawSorting = CTIngame.sortParticleFX;
        /// <summary>
        /// Movement speed per second
        /// </summary>
        public float pVelocity = 0;
        /// <summary>
        /// Movement graivty to be applied per second
        /// </summary>
        public float pGravity = 0;
        /// <summary>
        /// The origin where the particle's position is based off of, 0,0 spawns at top left and 1,1 spawns at bottom right (never use a play value above 1)
        /// </summary>
        public Vector2 pOrigin = new Vector2();
        /// <summary>
        /// The scale of the particle from 0-1, or above if you want to go crazy
        /// </summary>
        public float pScale = 1;
        /// <summary>
        /// Rotation speed in degrees per second
        /// </summary>
        public float pRotationSpeedSeconds = 0;
        /// <summary>
        /// Should the particle's random unseeded rotation be > 0?
        /// </summary>
        public bool pRandomizeInitRotation = false;
        /// <summary>
        /// The variable amount of scale from the minimum (0) to a max for randomization
        /// </summary>
        public int pScaleVariance = 0;
        /// <summary>
        /// Fully custom bounding rectangle from the particle's Origin
        /// </summary>
        public Rectangle pCustomBoundingRectangle = new Rectangle();
        /// <summary>
        /// The scale of the custom bounding rect from 0-1, or above if you want to go crazy
        /// </summary>
        public float pBoundingRectangleScale = 1;
        /// <summary>
        /// The amount of bounce each collision will bounce off the objects normal (between 0 and 1)
        /// </summary>
        public float pBounceAmount = 0;
        /// <summary>
        /// The should the particle bounce on the X or Y axis limited to a certain amount?
        /// </summary>
        public bool pLimitBounces = false;
        /// <summary>
        /// The max amount of bounces allowed in the X axis
        /// </summary>
        public int pMaxBouncesX = 0;
        /// <summary>
        /// The max amount of bounces allowed in the Y axis
        /// </summary>
        public int pMaxBouncesY = 0;
        /// <summary>
        /// Does this particle get scheduled to be removed by a LevelObject colliding with it?
        /// </summary>
        public bool pIsSolid = false;
        /// <summary>
        /// The percent chance of a collision to happen
        /// </summary>
        public int pSolidChance = 25;
        /// <summary>
        /// The percent chance of a collision to happen
        /// </summary>
        public int pCollisionChance = 100;
        /// <summary>
        /// Should the particle be removed when it bounces off a LevelObject?
        /// </summary>
        public bool pKillOnContact = false;
        /// <summary>
        /// The color of the particle
        /// </summary>
        public Color pColor = Color.White;
        /// <summary>
        /// The alpha amount (0-1) which is multiplied directly with the color's own alpha channel
        /// </summary>
        public float pTransparency = 1.0f;
        /// <summary>
        /// The variable amount of transparency from the minimum (0) to a max for randomization
        /// </summary>
        public int pTransparencyVariance = 0;
        /// <summary>
        /// The particle's lifelspan per frame in seconds
        /// </summary>
        public float pLifespanSeconds = 2;
        /// <summary>
        /// The amount of time it takes to completely fade from 100% to 0%
        /// </summary>
        public float pFadeOutTimeSeconds = 0;
        /// <summary>
        /// The specific impact type. Specified enums edit spawn rules for the specific impact types of the particles
        /// such as decals and new emission inheritance
        /// </summary>
        public ParticleImpactType pImpactType = ParticleImpactType.None;
        /// <summary>
        /// Should the particles bounce be ignored when going out of bounds?
        /// </summary>
        public bool pIgnoreOutOfBounds = false;

        /// <summary>
        /// The texture of the emitted particles
        /// </summary>
        public Texture2D Texture;

        /// <summary>
        /// Total particle emissions that can happen each second
        /// </summary>
        public int EmissionsPerSecond = 1;
        /// <summary>
        /// Total particles per emission
        /// </summary>
        public int ParticlesPerEmission = 4;
        /// <summary>
        /// Total maximum emissions even on an unlimited emitter
        /// </summary>
        public int MaxEmissions = 4; 

        /// <summary>
        /// TIMERS AND COUNTDOWNS
        /// </summary>
        float emissionTimer = 0.0f;
        /// <summary>
        /// How long the emitter should emit for
        /// </summary>
        public float EmitterLifespanSeconds = 5.0f;
        /// <summary>
        /// totalEmissions is incremented once per particle, not per batch, so MaxEmissions limits
        /// particles; with the defaults of 4 and 4, the first batch already reaches the limit.
        /// </summary>
        float emitterLifespan = 0.0f;
        int totalEmissions = 0;
        /// <summary>
        /// Once Update sets this, only Reset clears it, and no further batches are emitted while it
        /// is set.
        /// </summary>
        public bool ScheduleRemoval = false;

        /// <summary>
        /// An independent local particle
        /// </summary>
        Particle particle = null;
        /// <summary>
        /// The particle to be emitted in this method
        /// </summary>
        Particle newParticle = null;
        /// <summary>
        /// A temporary integer
        /// </summary>
        int temp = 0;
        /// <summary>
        /// For loops
        /// </summary>
        int i = 0;
        /// <summary>
        /// A temporary float
        /// </summary>
        float f = 0.0f;

        /// <summary>
        /// Collision detection stuff
        /// </summary>
        float halfWidthA, halfHeightA, halfWidthB, halfHeightB;
        /// <summary>
        /// Scratch values shared by CalculateDepth and HandleCollision; they are overwritten on
        /// every call and carry no meaning between calls.
        /// </summary>
        float distanceX, distanceY, minDistanceX, minDistanceY;
        Vector2 depthCalc = Vector2.Zero;
        int x = 0;
        int c = 0;
        int t = 0;
        LevelObject tempObj = null;
        Quad testQuad = null;

        #endregion

        public string aName = "";
        public List<Particle> ParticleList = new List<Particle>();
        public Vector2 ePosition = new Vector2();
        private Vector2 edirection = new Vector2();
        /// <summary>
        /// Captures the shared CTIngame.Random instance; CreateSingleParticle uses this field,
        /// while Update calls CTIngame.Random directly.
        /// </summary>
        Random random = CTIngame.Random;
        /// <summary>
        /// Update reads Level.rectOutOfBounds for every particle not already marked for removal,
        /// and fire creation passes Level on, so it has to be set before particles exist.
        /// </summary>
        public Level Level = null;

        /// <summary>
        /// Leaves Level null, so Level has to be assigned before Update processes any particle.
        /// </summary>
        public ParticleEmitter()
        {
        }

        public ParticleEmitter(Level lvl)
        {
            Level = lvl;
        }

        /// <summary>
        /// Restores every setting to its default so a pooled emitter can start fresh. Level becomes
        /// null and Texture becomes CTIngame.texHeat, so the caller has to set both again before
        /// use.
        /// </summary>
        public void Reset()
        {
            aName = "";
            temp = 0;
            i = 0;
            f = 0;
            c = 0;
            t = 0;
            tempObj = null;
            halfWidthA = halfHeightA = halfWidthB = halfHeightB = 0;
            distanceX = distanceY = minDistanceX = minDistanceY = 0;
            x = 0;
            TotalParticles = 0;
            ParticleList.Clear();
            depthCalc.X = depthCalc.Y = 0;
            oldParent = null;
            oldParentParticle = null;
            ePosition.X = ePosition.Y = 0;
            edirection.X = edirection.Y = 0;
            eEmissionConeDegrees = 0;
            eEqualConeEmissionStep = false;
            coneEmissionStep = 0;
            coneEmissionOffset = 1;
            eRotation = 0;
            eRotationOffset = 0;
            eInheritRotationFromParent = false;
            Parent = null;
            ParentParticle = null;
            eParentOffset.X = eParentOffset.Y = 0;
            eVelocity.X = eVelocity.Y = 0;
            eGravity = 0;
            eEmitting = true;
            eNoLimit = false;
            eDirectionRotationSpeedSeconds = 0;
            pSpawnType = ParticleSpawnType.Point;
            pSpawnRectX = 0;
            pSpawnRectY = 0;
            pInheritRotationFromDirection = false;
            pRotationOffset = 0;
            pDrawSorting = CTIngame.sortParticleFX;
            pVelocity = 0;
            pGravity = 0;
            pOrigin.X = pOrigin.Y = 0;
            pRotationSpeedSeconds = 0;
            pRandomizeInitRotation = false;
            pScale = 1;
            pScaleVariance = 0;
            pCustomBoundingRectangle.X = pCustomBoundingRectangle.Y = pCustomBoundingRectangle.Width = pCustomBoundingRectangle.Height = 0;
            pBoundingRectangleScale = 1;
            pBounceAmount = 0;
            pLimitBounces = false;
            pMaxBouncesX = 0;
            pMaxBouncesY = 0;
            pIsSolid = false;
            pSolidChance = 100;
            pCollisionChance = 100;
            pKillOnContact = false;
            pColor = CTHUD.cWhite;
            pTransparency = 1;
            pTransparencyVariance = 0;
            pLifespanSeconds = 2;
            pFadeOutTimeSeconds = 0;
            pImpactType = ParticleImpactType.None;
            pIgnoreOutOfBounds = false;
            Level = null;
            Texture = CTIngame.texHeat;
            emissionTimer = 0;
            EmissionsPerSecond = 1;
            ParticlesPerEmission = 4;
            MaxEmissions = 4;
            EmitterLifespanSeconds = 5;
            emitterLifespan = 0;
            totalEmissions = 0;
            ScheduleRemoval = false;
            particle = null;
            newParticle = null;
        }

        /// <summary>
        /// Loop flag for the quadtree descent in HandleCollision.
        /// </summary>
        bool DoneDigging = true;

        /// <summary>
        /// Advances the particle, and only if the timer is greater or equal to 1 second divided by
        /// the emitter's emissions per second, a set amount of particles will be emitted.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Outside Ingame and Preview nothing advances, so the emitter and all of its particles
            // freeze, including their timers.
            if (CTMain.GameState != GameState.Ingame && CTMain.GameState != GameState.Preview) return;
            // Position comes first from a PhysObject parent, then from a parent particle that is
            // still in use (AvailableForUse is false), and otherwise from the emitter's own
            // velocity.
            if (Parent != null)
            {
                ePosition.X = Parent.Position.X + eParentOffset.X;
                ePosition.Y = Parent.Position.Y + eParentOffset.Y;
            }
            else if (ParentParticle != null && !ParentParticle.AvailableForUse)
            {
                ePosition.X = ParentParticle.Position.X + eParentOffset.X;
                ePosition.Y = ParentParticle.Position.Y + eParentOffset.Y;
            }
            else
            {
                // The position advances with the old velocity before gravity is added, so gravity
                // takes effect one frame later.
                ePosition += (eVelocity * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT); //ADVANCE!!
                eVelocity.Y += eGravity * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            }

            if (eDirectionRotationSpeedSeconds != 0)
            {
                eRotation += eDirectionRotationSpeedSeconds * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            }

            // Inheriting rotation overwrites whatever eDirectionRotationSpeedSeconds added earlier
            // in the same frame.
            if (eInheritRotationFromParent)
            {
                if (Parent != null)
                {
                    this.eRotation = Parent.Rotation + this.eRotationOffset;
                }
                else if (ParentParticle != null)
                {
                    this.eRotation = ParentParticle.Rotation + this.eRotationOffset;
                }
            }

            //newly assigned
            if (Parent != null && oldParent == null)
            {
                // Storing the first parent lets the checks below detect a parent that has since
                // been cleared.
                oldParent = Parent;
            }

            if (ParentParticle != null && oldParentParticle == null)
            {
                oldParentParticle = ParentParticle;
            }

            //check emitter lifespan settings
            emitterLifespan += (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            // Both the lifespan limit and the MaxEmissions limit are skipped entirely when
            // eNoLimit is set.
            if (EmitterLifespan >= EmitterLifespanSeconds && !eNoLimit)
            {
                ScheduleRemoval = true;
            }

            if (TotalEmissions >= MaxEmissions && !eNoLimit)
            {
                ScheduleRemoval = true;
            }

            // A detached parent, or one marked for removal, ends the emitter.
            if ((Parent == null && oldParent != null) || (Parent != null && Parent.ScheduleRemoval))
            {
                eEmitting = false;
                ScheduleRemoval = true;
            }

            // A parent particle that was cleared, marked for removal, or already returned to the
            // pool (AvailableForUse true) also ends the emitter.
            if ((ParentParticle == null && oldParentParticle != null) || ((ParentParticle != null && ParentParticle.ScheduleRemoval) || (ParentParticle != null && ParentParticle.AvailableForUse)))
            {
                eEmitting = false;
                ScheduleRemoval = true;
            }
            //end


            if (!ScheduleRemoval && eEmitting)
            {
                // A batch is emitted only on a frame that starts with the timer at zero: on the
                // first Update, and on the frame after each reset at the bottom of the method.
                if (emissionTimer == 0)
                {
                    coneEmissionStep = 0;
                    for (temp = 0; temp < ParticlesPerEmission; temp++)
                    {
                        // Each particle comes from the manager's pool, which receives this
                        // emitter.
                        newParticle = CTMain.ParticleManager.NewParticle(this);
                        TotalParticles++;

                        //emit rotation stuff
                        if (eEmissionConeDegrees != 0)
                        {
                            // Falls back to random spread when there are fewer than 2 particles;
                            // with one particle and the default offset, the equal-step divisor
                            // would be zero.
                            if (!eEqualConeEmissionStep || ParticlesPerEmission < 2)
                            {
                                // Random.Next(0, cone) returns 0 to cone - 1, and subtracting cone
                                // / 2 centers the range on eRotation; a 60 degree cone at rotation
                                // 0 gives -30 to 29.
                                f = CTIngame.Random.Next(0, eEmissionConeDegrees) - eEmissionConeDegrees / 2 + eRotation;
                                // Because f already contains +eRotation, this replaces that term
                                // with ToDegrees(eRotation), reading eRotation as radians, which
                                // is the unit of particle rotations.
                                if (ParentParticle != null)
                                    f -= eRotation - MathHelper.ToDegrees(eRotation);
                                // For a Target parent the same swap is made, together with a
                                // further 90 degree turn.
                                if (Parent != null && Parent.Type == typeof(Target))
                                    f -= eRotation - (MathHelper.ToDegrees(eRotation)) + 90;

                                newParticle.Velocity.X = (float)Math.Cos(MathHelper.ToRadians(f));
                                newParticle.Velocity.Y = (float)Math.Sin(MathHelper.ToRadians(f));
                                // Normalizing and then scaling makes every particle's speed
                                // exactly pVelocity, whatever its angle.
                                newParticle.Velocity = Vector2.Normalize(newParticle.Velocity) * pVelocity;
                            }
                            else
                            {
                                // The first particle starts at the cone's lower edge; for a 90
                                // degree cone, 5 particles and rotation 0, the angles are -45,
                                // -23, -1, 21 and 43.
                                f = eRotation - eEmissionConeDegrees / 2f;
                                f += coneEmissionStep;
                                newParticle.Velocity.X = (float)Math.Cos(MathHelper.ToRadians(f));
                                newParticle.Velocity.Y = (float)Math.Sin(MathHelper.ToRadians(f));
                                newParticle.Velocity = Vector2.Normalize(newParticle.Velocity) * pVelocity;
                                // Both operands are ints, so the step is truncated before being
                                // stored in the float.
                                coneEmissionStep += (eEmissionConeDegrees / (ParticlesPerEmission - coneEmissionOffset));
                            }
                        }
                        else
                        {
                            // With no cone, every particle travels straight along eDirection.
                            newParticle.Velocity = eDirection * pVelocity;
                        }

                        // The random start is a whole degree from 0 to 359, converted to radians.
                        if (pRandomizeInitRotation)
                            newParticle.Rotation = MathHelper.ToRadians(CTIngame.Random.Next(0, 360));
                        else newParticle.Rotation = 0;

                        ParticleList.Add(newParticle);
                        totalEmissions++;
                    }
                }
            }

            // When the timer reaches 1 / EmissionsPerSecond it resets to 0 and the next Update
            // emits; with EmissionsPerSecond at 0 the threshold is infinite, so only the first
            // batch is emitted.
            emissionTimer += (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            if (emissionTimer >= 1f / EmissionsPerSecond)
                emissionTimer = 0;


            //PARTICLE PROCESSING//
            for (i = 0; i < TotalParticles; i++)
            {
                // The index i is a field, and HandleCollision declares its own local i, so
                // collision checks do not disturb this loop.
                particle = ParticleList[i];

                particle.LifeInSeconds += (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;

                // The color is rebuilt from pColor each frame, so the fade and transparency below
                // never compound across frames.
                particle.Color = pColor;
                if (pFadeOutTimeSeconds > 0 && particle.LifeInSeconds >= pLifespanSeconds - pFadeOutTimeSeconds)
                {
                    // Alpha falls linearly from 255 to 0 over the last pFadeOutTimeSeconds,
                    // because the denominator reduces to pFadeOutTimeSeconds; with a lifespan of
                    // 2, a fade of 0.5 and a life of 1.75, alpha is 255 * 0.25 / 0.5, which gives
                    // 127.
                    particle.Color.A = (byte)((float)255 * ((pLifespanSeconds - particle.LifeInSeconds) / (pLifespanSeconds - (pLifespanSeconds - pFadeOutTimeSeconds))));
                }
                if (particle.Transparency != 1)
                {
                    particle.Color.A = (byte)((float)particle.Color.A * particle.Transparency);
                }

                // An expired particle is only marked here; it still moves this frame and is
                // removed in the loop at the end of the method.
                if (particle.LifeInSeconds >= pLifespanSeconds)
                {
                    particle.ScheduleRemoval = true;
                }

                particle.Position += particle.Velocity * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT; //move
                // The bounding rectangle is re-centered on the truncated position after each move.
                particle.BoundingRectangle.X = (int)particle.Position.X - particle.BoundingRectangle.Width / 2;
                particle.BoundingRectangle.Y = (int)particle.Position.Y - particle.BoundingRectangle.Height / 2;

                // The attached fire copies the particle's position and rectangle so it travels
                // with the particle.
                if (particle.FireAttachment != null)
                {
                    particle.FireAttachment.Position.X = particle.Position.X;
                    particle.FireAttachment.Position.Y = particle.Position.Y;

                    particle.FireAttachment.BoundingRectangle.X = particle.BoundingRectangle.X;
                    particle.FireAttachment.BoundingRectangle.Y = particle.BoundingRectangle.Y;
                }

                particle.Velocity.Y += pGravity * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;

                // The rotation either follows the velocity's angle in radians or spins by
                // pRotationSpeedSeconds scaled by 0.001 per elapsed millisecond.
                if (pInheritRotationFromDirection)
                {
                    particle.VelocityNormalized = Vector2.Normalize(particle.Velocity);
                    particle.Rotation = (float)Math.Atan2(particle.VelocityNormalized.Y, particle.VelocityNormalized.X);
                }
                else particle.Rotation += MathHelper.ToRadians(pRotationSpeedSeconds * (float)gameTime.ElapsedGameTime.Milliseconds * 0.001f);

                // This is added every frame: with direction-following it acts as a constant offset
                // on the freshly computed angle, and otherwise it accumulates as extra spin.
                particle.Rotation += MathHelper.ToRadians(pRotationOffset);

                //DECAL CREATION!!
                if (pImpactType == ParticleImpactType.Fire)
                {
                    // Scans the decals from last to first for oil decals that are not yet burning.
                    for (temp = DecalManager.TotalDecals - 1; temp >= 0; temp--)
                    {
                        if (DecalManager.Decals[temp].DecalType == DecalType.Oil && DecalManager.Decals[temp].Fire == null)
                        {
                            // An oil decal within 16 units catches fire; the loop continues
                            // afterwards, so one particle can ignite several nearby decals in the
                            // same frame.
                            if (Vector2.Distance(DecalManager.Decals[temp].Position, particle.Position) <= 16)
                            {
                                // Particles using texFirePart01 that are more than 128 units from
                                // their emitter do not ignite oil.
                                if (Texture == CTIngame.texFirePart01 && Vector2.Distance(particle.Position, particle.ParentEmitter.ePosition) > 128)
                                {
                                    //pass
                                }
                                else
                                {
                                    // The fire and the decal are linked both ways, so the decal
                                    // counts as burning on later scans.
                                    Fire fire = new Fire(this.Level, DecalManager.Decals[temp].Position);
                                    DecalManager.Decals[temp].Fire = fire;
                                    fire.decal = DecalManager.Decals[temp];
                                    particle.ScheduleRemoval = true;
                                }
                            }
                        }
                    }
                }

                if (particle.IsSolid)
                {
                    HandleCollision(particle);
                }
            }

            // Iterates backwards so that RemoveAt does not shift the indices still to be visited.
            if (TotalParticles > 0)
            {
                for (temp = TotalParticles - 1; temp >= 0; temp--)
                {
                    // A particle is removed when it is marked for removal, or when its rectangle
                    // lies outside the level's rectOutOfBounds and pIgnoreOutOfBounds is off.
                    if (ParticleList[temp].ScheduleRemoval || (!ParticleList[temp].BoundingRectangle.Intersects(this.Level.rectOutOfBounds) && !pIgnoreOutOfBounds))
                    {
                        // For the Fireball type the attached fire is marked for removal as well,
                        // which relies on the attachment being set.
                        if (pImpactType == ParticleImpactType.Fireball)
                            ParticleList[temp].FireAttachment.ScheduleRemoval = true;
                        // Returning the particle means flagging it available, decrementing both
                        // counters and enqueueing it on the manager's pool before removing it from
                        // this list.
                        ParticleList[temp].AvailableForUse = true;
                        ParticleManager.TotalParticlesActive -= 1;
                        TotalParticles -= 1;
                        CTMain.ParticleManager.GlobalParticleList.Enqueue(ParticleList[temp]);
                        ParticleList.RemoveAt(temp);
                    }
                }
            }
        }

        /// <summary>
        /// Computes the overlap between two axis-aligned rectangles, with a sign that points from
        /// the object's center toward the particle's. For a particle at (0,0,4,4) and an object at
        /// (2,0,10,10), the centers are (2,2) and (7,5), the distances are -5 and -3, and the depth
        /// is (-2,-4). The centers are stored on the particle, and the result goes to vec.
        /// </summary>
        public void CalculateDepth(Particle particle, LevelObject tempObj, out Vector2 vec)
        {
            halfWidthA = particle.BoundingRectangle.Width * 0.5f;
            halfHeightA = particle.BoundingRectangle.Height * 0.5f;

            halfWidthB = tempObj.BoundingRectangle.Width * 0.5f;
            halfHeightB = tempObj.BoundingRectangle.Height * 0.5f;

            particle.centerA.X = particle.BoundingRectangle.Left + halfWidthA;
            particle.centerA.Y = particle.BoundingRectangle.Top + halfHeightA;

            particle.centerB.X = tempObj.BoundingRectangle.Left + halfWidthB;
            particle.centerB.Y = tempObj.BoundingRectangle.Top + halfHeightB;

            distanceX = particle.centerA.X - particle.centerB.X;
            distanceY = particle.centerA.Y - particle.centerB.Y;
            minDistanceX = halfWidthA + halfWidthB;
            minDistanceY = halfHeightA + halfHeightB;

            // When the particle's center lies to the right of or below the object's, the depth is
            // positive; otherwise it is negative.
            depthCalc.X = distanceX > 0 ? minDistanceX - distanceX : -minDistanceX - distanceX;
            depthCalc.Y = distanceY > 0 ? minDistanceY - distanceY : -minDistanceY - distanceY;

            vec = depthCalc;
        }

        /// <summary>
        /// Requires particle.LastBounceNormal to have been set by HandleCollision first. The
        /// velocity is mirrored about that normal, impact effects are added, and then the axis that
        /// was hit is damped and counted. For velocity (4,3), normal (-1,0) and a bounce of 0.5,
        /// the reflection gives (-4,3) and the damping gives (-2,3).
        /// </summary>
        void HandleBounce(Particle particle, float bounce, LevelObject tempObj)
        {
            particle.Velocity = Vector2.Reflect(particle.Velocity, particle.LastBounceNormal);

            if (pImpactType == ParticleImpactType.Blood)
            {
                // For texBloodPart02, Next(0, 3) picks one of three spatter textures with equal
                // odds; the others always use spatter 01.
                if (Texture == CTIngame.texBloodPart02)
                {
                    x = CTIngame.Random.Next(0, 3);
                    if (x == 0)
                    {
                        DecalManager.AddDecal(particle.Position, CTIngame.texBloodSpatter02, DecalType.Blood);
                        DecalManager.Decals[DecalManager.TotalDecals - 1].Rotation = particle.Rotation;
                        DecalManager.Decals[DecalManager.TotalDecals - 1].Origin = new Vector2(8, 16);
                        // Sets rotation, origin and a scale of 0.40 to 0.75 on the entry at index
                        // TotalDecals - 1.
                        DecalManager.Decals[DecalManager.TotalDecals - 1].Scale = CTIngame.Random.Next(40, 76) / 100f;
                    }
                    else if (x == 1)
                    {
                        DecalManager.AddDecal(particle.Position, CTIngame.texBloodSpatter03, DecalType.Blood);
                        DecalManager.Decals[DecalManager.TotalDecals - 1].Rotation = MathHelper.ToRadians(CTIngame.Random.Next(0, 360));
                        DecalManager.Decals[DecalManager.TotalDecals - 1].Origin = new Vector2(16, 16);
                        DecalManager.Decals[DecalManager.TotalDecals - 1].Scale = CTIngame.Random.Next(75, 101) / 100f;
                    }
                    else if (x == 2)
                    {
                        DecalManager.AddDecal(particle.Position, CTIngame.texBloodSpatter04, DecalType.Blood);
                        DecalManager.Decals[DecalManager.TotalDecals - 1].Rotation = MathHelper.ToRadians(CTIngame.Random.Next(0, 360));
                        DecalManager.Decals[DecalManager.TotalDecals - 1].Origin = new Vector2(16, 16);
                        DecalManager.Decals[DecalManager.TotalDecals - 1].Scale = CTIngame.Random.Next(75, 101) / 100f;
                    }
                }
                else
                    DecalManager.AddDecal(particle.Position, CTIngame.texBloodSpatter01, DecalType.Blood);
            }

            // Oil impacts leave oil decals, which fire particles can later ignite in Update.
            if (pImpactType == ParticleImpactType.Oil)
            {
                DecalManager.AddDecal(particle.Position, CTIngame.texOilSpatter01, DecalType.Oil);
            }

            if (pImpactType == ParticleImpactType.Water)
            {
                // Reuses the manager's shared peRainSplash emitter, moving it to the impact point
                // and emitting one batch there.
                CTMain.ParticleManager.peRainSplash.ePosition.X = particle.Position.X;
                CTMain.ParticleManager.peRainSplash.ePosition.Y = particle.Position.Y;
                CTMain.ParticleManager.peRainSplash.CreateSingleParticle();
            }

            // Counts bounces on each axis; HandleCollision compares the counts with pMaxBouncesX
            // and pMaxBouncesY.
            if (particle.LastBounceNormal.X != 0)
            {
                particle.Velocity.X *= bounce;
                particle.NumBouncesX += 1;
            }

            if (particle.LastBounceNormal.Y != 0)
            {
                particle.Velocity.Y *= bounce;
                particle.NumBouncesY += 1;
            }

            // Killing on contact still happens after the decals and splashes are created.
            if (pKillOnContact)
            {
                particle.ScheduleRemoval = true;
            }
        }

        /// <summary>
        /// Descends the quadtree from the root, each time moving into the child whose rectangle
        /// fully contains the particle's rectangle. At a bottom quad it tests that quad's solid
        /// objects and then stops. If no child fully contains the particle, because it straddles a
        /// boundary, the loop ends without testing any object.
        /// </summary>
        void HandleCollision(Particle particle)
        {
            testQuad = CTIngame.Quadtree.QuadRoot;
            do
            {
                // This is reset at every level and set to false only when the search moves one
                // level deeper.
                DoneDigging = true;
                // This local i shadows the field i used by Update's particle loop.
                for (int i = 0; i < 4; i++)
                {
                    if (testQuad.QuadChildren[i].BoundingRectangle.Contains(particle.BoundingRectangle))
                    {
                        if (!testQuad.QuadChildren[i].IsBottomQuad)
                        {
                            testQuad = testQuad.QuadChildren[i];
                            DoneDigging = false;
                            break;
                        }
                        else
                        {
                            for (t = 0; t < testQuad.QuadChildren[i].ListOfSolidObjects.Count; t++)
                            {
                                if (testQuad.QuadChildren[i].ListOfSolidObjects[t] != null && !testQuad.QuadChildren[i].ListOfSolidObjects[t].ScheduleRemoval)
                                {
                                    // Returns at once while the reset-level message is visible.
                                    if (CTIngame.msgResetLevel.Visible) return; //has to leave

                                    tempObj = testQuad.QuadChildren[i].ListOfSolidObjects[t];
                                    if (particle.BoundingRectangle.Intersects(tempObj.BoundingRectangle))
                                    {
                                        // Any object already in ColliderList makes the method
                                        // return, so no later objects are tested this frame.
                                        if (particle.ColliderList != null)
                                        {
                                            foreach (LevelObject obj in particle.ColliderList)
                                            {
                                                if (tempObj == obj) { return; } //leave! dear-o-dear!
                                            }

                                            // Next(0, 101) returns 0 to 100, so with
                                            // pCollisionChance at 75 the rolls 76 to 100 (25 of
                                            // 101) skip the object and add it to ColliderList, and
                                            // later frames return when they meet it.
                                            c = CTIngame.Random.Next(0, 101);
                                            if (c > pCollisionChance)
                                            {
                                                particle.ColliderList.Add(tempObj);
                                                return;
                                            }
                                        }

                                        // Writes the depth straight into the particle's
                                        // CollisionDepth field.
                                        CalculateDepth(particle, tempObj, out particle.CollisionDepth);


                                        // Only objects that have CollisionRules.Solid and
                                        // IsSolidObject push the particle back; other overlapping
                                        // objects have no effect.
                                        if (tempObj.CollisionRules == CollisionRules.Solid && tempObj.IsSolidObject)
                                        {
                                            // The collision is resolved along the shallower axis,
                                            // and a tie goes to the Y branch.
                                            if (Math.Abs(particle.CollisionDepth.X) < Math.Abs(particle.CollisionDepth.Y))
                                            {
                                                // Once the X limit is used up, the particle is
                                                // neither pushed out nor bounced, so it passes
                                                // through.
                                                if (!pLimitBounces || particle.NumBouncesX < pMaxBouncesX)
                                                {
                                                    particle.CollisionDepth.Y = 0f;
                                                    particle.Position += particle.CollisionDepth;

                                                    // The normal takes the sign of the depth, pointing
                                                    // from the object toward the particle.
                                                    particle.LastBounceNormal.X = 1.0f * Math.Sign(particle.CollisionDepth.X);
                                                    particle.LastBounceNormal.Y = 0;

                                                    HandleBounce(particle, this.pBounceAmount, tempObj);
                                                }
                                            }
                                            else
                                            {
                                                if (!pLimitBounces || particle.NumBouncesY < pMaxBouncesY)
                                                {
                                                    particle.CollisionDepth.X = 0f;
                                                    particle.Position += particle.CollisionDepth;

                                                    particle.LastBounceNormal.X = 0;
                                                    // A normal of (0, 1) means the particle's center has
                                                    // a greater Y than the object's center.
                                                    particle.LastBounceNormal.Y = 1.0f * Math.Sign(particle.CollisionDepth.Y);

                                                    // With limited bounces, a normal of (0, 1) only
                                                    // pushes the particle out without reflecting it;
                                                    // without a limit, every Y contact bounces.
                                                    if (!pLimitBounces || (particle.NumBouncesY < pMaxBouncesY && pLimitBounces && particle.LastBounceNormal.Y != 1))
                                                    {
                                                        HandleBounce(particle, this.pBounceAmount, tempObj);
                                                    }
                                                }
                                            }


                                        }
                                    }
                                }
                            }

                            // Tested objects in a bottom quad end the descent, whether or not
                            // anything was hit.
                            DoneDigging = true;
                            break;
                        }
                    }
                }
            }
            while (!DoneDigging);
        }

        /// <summary>
        /// Emits one full batch of ParticlesPerEmission particles immediately, ignoring the timer,
        /// eEmitting, ScheduleRemoval, MaxEmissions and the game state. It uses the same cone logic
        /// as Update but without the Target adjustment, and it draws from the cached random field.
        /// </summary>
        public void CreateSingleParticle()
        {
            coneEmissionStep = 0;
            // This local temp shadows the field temp.
            for (int temp = 0; temp < ParticlesPerEmission; temp++)
            {
                newParticle = CTMain.ParticleManager.NewParticle(this);
                TotalParticles++;

                //emit rotation stuff
                if (eEmissionConeDegrees != 0)
                {
                    if (!eEqualConeEmissionStep || ParticlesPerEmission < 2)
                    {
                        // This local f shadows the field f, so the field keeps its last value from
                        // Update.
                        float f = random.Next(0, eEmissionConeDegrees) - eEmissionConeDegrees / 2 + eRotation;
                        if (ParentParticle != null)
                            f -= eRotation - MathHelper.ToDegrees(eRotation);

                        newParticle.Velocity.X = (float)Math.Cos(MathHelper.ToRadians(f));
                        newParticle.Velocity.Y = (float)Math.Sin(MathHelper.ToRadians(f));
                        newParticle.Velocity = Vector2.Normalize(newParticle.Velocity) * pVelocity;
                    }
                    else
                    {
                        float f = eRotation - eEmissionConeDegrees / 2f;
                        f += coneEmissionStep;
                        newParticle.Velocity.X = (float)Math.Cos(MathHelper.ToRadians(f));
                        newParticle.Velocity.Y = (float)Math.Sin(MathHelper.ToRadians(f));
                        newParticle.Velocity = Vector2.Normalize(newParticle.Velocity) * pVelocity;
                        coneEmissionStep += (eEmissionConeDegrees / (ParticlesPerEmission - coneEmissionOffset));
                    }
                }
                else
                {
                    newParticle.Velocity = eDirection * pVelocity;
                }

                if (pRandomizeInitRotation)
                    newParticle.Rotation = MathHelper.ToRadians(random.Next(0, 360));
                else newParticle.Rotation = 0;

                ParticleList.Add(newParticle);
                totalEmissions++;
            }
        }
    }
}
