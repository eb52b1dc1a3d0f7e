/*
 * Runs the game's particle effects: a pool of reusable Particle objects plus a list of
 * ParticleEmitter instances that the manager advances each frame while play is active. Effect
 * methods call NewEmitter, which registers a fresh emitter in ParticleEmitterList, and then fill
 * in its emission and per-particle settings. NewParticle takes a pooled particle, clears the state
 * its last use left on it and sets it up from an emitter. Update pre-runs emitters that have a
 * prep time, updates the named ones and drops emitters that are scheduled for removal and have no
 * particles left. ActiveEmitters must stay equal to ParticleEmitterList.Count, and the static
 * particle counters must match the queue, because the loops and Dequeue rely on them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CuteThingsDyingViolently;
using System.Diagnostics;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Derives from GameComponent and overrides its Update. The constructor fills the particle pool
    /// before any level is activated, so the pool exists for the whole life of the manager rather
    /// than per level.
    /// </summary>
    public class ParticleManager : GameComponent
    {
        //test
        Particle testPart;
        
        //level
        public Level Level;
        //solid object list
        public List<LevelObject> ListOfSolidObjects;
        public int CountOfSolidObjects = 0;

        //global particle list
        public Queue<Particle> GlobalParticleList = new Queue<Particle>();
        /// <summary>
        /// Holds every particle the manager has created, including those NewParticle allocates when
        /// the pool runs dry. RefreshGlobalParticleList rebuilds the queue from this list, so a
        /// particle that is not recorded here can never go back into the queue.
        /// </summary>
        public List<Particle> backupParticleList = new List<Particle>();

        public static Stopwatch Watch = new Stopwatch();

        /// <summary>
        /// Static, so the count is shared by every ParticleManager instance. NewParticle dequeues
        /// only while this is below TotalParticlesAvailable, so the two have to track the queue:
        /// available minus active must equal the number of particles left in GlobalParticleList, or
        /// Dequeue meets an empty queue and throws InvalidOperationException.
        /// </summary>
        public static int TotalParticlesActive = 0;
        /// <summary>
        /// Starts at 2048 once the constructor has run. It rises by one each time NewParticle has
        /// to allocate a particle instead of dequeuing one. RefreshGlobalParticleList sets it to
        /// the size of backupParticleList.
        /// </summary>
        public static int TotalParticlesAvailable = 0;

        //global particle emitters
        public ParticleEmitter peRainSplash;

        //general placeholders
        public int TotalEmittersAvailable = 0;
        /// <summary>
        /// Number of emitters in ParticleEmitterList. NewEmitter raises it as it appends and Update
        /// lowers it as it removes. Both forward loops in Update stop at this value, so it has to
        /// equal ParticleEmitterList.Count.
        /// </summary>
        public int ActiveEmitters = 0;
        /// <summary>
        /// Holds the 0 to 100 roll that NewParticle compares against an emitter's pSolidChance.
        /// </summary>
        int temp; // for percentage chance
        /// <summary>
        /// Loop index shared by the passes in Update. Each pass sets it before it starts.
        /// </summary>
        int n; 
        /// <summary>
        /// Set by NewEmitter to the emitter it has just built. The effect methods declare their own
        /// local e, which hides this field inside them.
        /// </summary>
        ParticleEmitter e; //composit emitter
        /// <summary>
        /// Reused by NewParticle on every call and overwritten before it is returned.
        /// CreateFX_PowerupOilSpray's int parameter p hides it inside that method.
        /// </summary>
        Particle p; //composite particle

        //particle list for active emitters
        public Queue<ParticleEmitter> GlobalEmitterList = new Queue<ParticleEmitter>();
        /// <summary>
        /// Every live emitter, in creation order. Update removes entries from the end backwards.
        /// Activate resets every entry and then clears the list when a level starts.
        /// </summary>
        public List<ParticleEmitter> ParticleEmitterList = new List<ParticleEmitter>();
       

        /// <summary>
        /// Fills the pool up front with 2048 particles, each placed both in the queue and in
        /// backupParticleList. NewParticle can therefore dequeue up to 2048 particles before it has
        /// to allocate any.
        /// </summary>
        public ParticleManager(Game game)
            : base(game)
        {          
            for (int n = 0; n < 2048; n++)
            {
                // testPart only carries each new particle into the two collections. After the loop
                // it refers to the last particle created.
                testPart = new Particle(null);
                TotalParticlesAvailable++;
                GlobalParticleList.Enqueue(testPart);
                backupParticleList.Add(testPart);
            }
        }

        /// <summary>
        /// Prepares the manager for a new level. It resets every emitter still in the list, counts
        /// each one into TotalEmittersAvailable and then empties the list. ActiveEmitters is set to
        /// zero to stay equal to the now empty list. TotalParticlesActive is zeroed too, but
        /// GlobalParticleList is left as it is; RefreshGlobalParticleList is the method here that
        /// puts every particle back in the queue.
        /// </summary>
        public void Activate(Level level)
        {
            this.TotalEmittersAvailable = 0;
            this.Level = level;

            // Clear is called only after this loop, because changing a List<T> while a foreach
            // walks it throws.
            foreach (ParticleEmitter e in ParticleEmitterList)
            {
                e.Reset();
                TotalEmittersAvailable++;
            }

            ParticleEmitterList.Clear();

            ActiveEmitters = 0;
            TotalParticlesActive = 0;
        }

        /// <summary>
        /// Compared against emitter names in NewParticle. A particle keeps the Name it already had
        /// when the emitter's aName is null or empty.
        /// </summary>
        string strEmpty = "";
        /// <summary>
        /// Runs three passes over ParticleEmitterList each frame: a one-time catch-up for emitters
        /// with an ePrepTime, a normal update of named emitters, and a backwards removal pass.
        /// Nothing advances while a HUD message box or the reset-level message is visible, or in
        /// any GameState other than Ingame and Preview, so emitters and their particles hold still
        /// during those states.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // A message box that exists but is hidden does not stop the update.
            if (CTHUD.CurrentMessageBox != null)
            {
                if (CTHUD.CurrentMessageBox.Visible == true)
                {
                    return;
                }
            }

            if (CTIngame.msgResetLevel.Visible == true)
            {
                return;
            }

            // Any GameState other than these two skips the whole update.
            if (CTMain.GameState != GameState.Ingame && CTMain.GameState != GameState.Preview)
            {
                return;
            }

            //update prep emitters
            n = 0;
            // Catch-up pass. An emitter created with a prep time is updated several times within
            // this single frame. Each pass subtracts the frame's elapsed milliseconds, scaled by
            // CTMain.GT, until the budget is used up. With a product of 16 per pass, a prep time
            // of 6 takes one pass and 40 takes three passes (40, 24, 8, then -8).
            while (n < ActiveEmitters)
            {
                if (ParticleEmitterList[n].ePrepTime > 0)
                {
                    float tempPrepTimeMS = (float)ParticleEmitterList[n].ePrepTime;
                    // Because this is a do-while, the emitter gets at least one extra update even
                    // when the remaining budget is smaller than one step.
                    do
                    {
                        ParticleEmitterList[n].Update(gameTime);
                        tempPrepTimeMS -= gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    } while (tempPrepTimeMS > 0);
                    // Zeroing ePrepTime makes the catch-up happen once per emitter. These emitters
                    // still get their normal update in the next pass of this same frame.
                    ParticleEmitterList[n].ePrepTime = 0;
                }
                n++;
            }
            n = 0;

            //update emitters
            n = 0;
            while (n < ActiveEmitters)
            {
                // Emitters whose aName is empty are skipped. Every effect method in this class
                // gives its emitter a non-empty name.
                if (ParticleEmitterList[n].aName != "")
                {
                    ParticleEmitterList[n].Update(gameTime);
                }
                n++;
            }

            if (ActiveEmitters > 0)
            {
                // Walks from the last index down so that RemoveAt only shifts entries that were
                // already visited. With emitters A, B and C where only B qualifies, removing B at
                // index 1 moves C to index 1, and the loop goes on to index 0, so C is not checked
                // twice.
                n = ParticleEmitterList.Count - 1;
                while (n >= 0)
                {
                    
                    // An emitter leaves only when it is scheduled for removal and its
                    // TotalParticles count is zero. Particles still in flight therefore keep their
                    // emitter in the list after it has been asked to stop.
                    if (ParticleEmitterList[n].ScheduleRemoval == true && ParticleEmitterList[n].TotalParticles == 0)
                    {
                        // ActiveEmitters drops together with RemoveAt so that the count still
                        // matches the list.
                        ActiveEmitters--;
                        ParticleEmitterList[n].Reset();
                        TotalEmittersAvailable++;
                        ParticleEmitterList.RemoveAt(n);
                    }
                    n--;
                }
            }

            
            
        }

        /// <summary>
        /// Returns every particle the manager has created to the queue. The queue is emptied, then
        /// each particle in backupParticleList is marked available, has its collisions and parent
        /// emitter cleared, and is enqueued. The counters are set so that none are active and all
        /// are available. With the 2048 starting particles plus 10 allocated by NewParticle, the
        /// queue and TotalParticlesAvailable both become 2058.
        /// </summary>
        public void RefreshGlobalParticleList()
        {
            // Clearing first keeps a particle that was still waiting in the queue from being
            // enqueued a second time.
            GlobalParticleList.Clear();
            foreach (Particle p in backupParticleList)
            {
                p.AvailableForUse = true;
                p.ColliderList.Clear();
                p.ParentEmitter = null;
                GlobalParticleList.Enqueue(p);
            }
            foreach (Particle p in GlobalParticleList)
            {
                p.ColliderList.Clear();
                p.ParentEmitter = null;
            }
           
            // After this, available minus active again equals the queue length, which is the
            // condition NewParticle's Dequeue relies on.
            TotalParticlesActive = 0;
            TotalParticlesAvailable= backupParticleList.Count;
        }

        /// <summary>
        /// Always builds a new ParticleEmitter rather than reusing one. It appends the emitter to
        /// ParticleEmitterList and raises ActiveEmitters in step with it. It attaches
        /// CTIngame.LevelCurrent when one exists; otherwise Level keeps the value the emitter's
        /// constructor gave it. The emitter is in the list as soon as this returns, so the caller
        /// has to finish configuring it before the next Update reaches it.
        /// </summary>
        public ParticleEmitter NewEmitter()
        {
            e = new ParticleEmitter();
            ActiveEmitters++;

            if (CTIngame.LevelCurrent != null)
            {
                e.Level = CTIngame.LevelCurrent;
            }

            ParticleEmitterList.Add(e);

            return e;
        }

        /// <summary>
        /// Hands out a particle set up from the emitter pE. It dequeues from the pool while
        /// TotalParticlesActive is below TotalParticlesAvailable, and otherwise allocates a new
        /// particle. Pooled particles keep whatever their last use left on them, so every field set
        /// here is reset before the emitter's settings are copied in. Critter-part textures add an
        /// extra emitter through CreateFX_BloodGusher, and Fireball emitters add a Fire object.
        /// </summary>
        public Particle NewParticle(ParticleEmitter pE)
        {
            //find a particle
            if (TotalParticlesActive < TotalParticlesAvailable)
            {
                // Relies on the counters matching the queue. If the queue were empty while the
                // counts still showed particles available, Dequeue would throw.
                p = GlobalParticleList.Dequeue();
                TotalParticlesActive++;
            }
            else
            {
                // The pool is used up. The new particle goes into backupParticleList but not into
                // the queue, and both counters rise by one, so available minus active, which
                // tracks the queue length, stays the same. RefreshGlobalParticleList later brings
                // this particle into the queue.
                p = new Particle(null);
                backupParticleList.Add(p);
                TotalParticlesActive++;
                TotalParticlesAvailable++;
            }

            // Marks the particle as in use. Within this class, RefreshGlobalParticleList is where
            // it is set back to true.
            p.AvailableForUse = false;
            // Only a non-empty emitter name is copied. Otherwise the particle keeps whatever Name
            // it already had.
            if (pE.aName != null && pE.aName != strEmpty)
            {
                p.Name = pE.aName;
            }


            // Rotation, LifeInSeconds, and the collision and bounce fields below are not set again
            // later in this method, so these resets are their only starting values. The remaining
            // fields are overwritten from the emitter further down.
            p.Transparency = 0;
            p.Scale = 1;
            p.Rotation = 0;
            p.UniqueSort = 0;
            p.LifeInSeconds = 0;

            p.BoundingRectangleScale = 1;
            // Drops collisions recorded during the particle's previous use.
            p.ColliderList.Clear();

            p.Origin.X = 0;
            p.Origin.Y = 0;


            p.IsSolid = false;
            p.ScheduleRemoval = false;
            

            // A recycled particle may still own a child emitter, such as the blood gusher attached
            // further down. That emitter stops emitting and is scheduled for removal, so Update
            // drops it once its own particles are gone.
            if (p.ChildEmitter != null)
            {
                p.ChildEmitter.eEmitting = false;
                p.ChildEmitter.ScheduleRemoval = true;
            }

            p.centerA.X = 0;
            p.centerA.Y = 0;
            p.centerB.X = 0;
            p.centerB.Y = 0;
            p.collisionDepth.X = 0;
            p.collisionDepth.Y = 0;
            p.LastBounceNormal.X = 0;
            p.LastBounceNormal.Y = 0;

            p.NumBouncesX = 0;
            p.NumBouncesY = 0;

            
            // Links the particle to the emitter that produced it. RefreshGlobalParticleList clears
            // this link.
            p.ParentEmitter = pE;

           
            //set the particle up using the emitter
            if (pE.pSpawnType == ParticleSpawnType.Rectangle)
            {
                // Picks a point inside a pSpawnRectX by pSpawnRectY box centred on ePosition, and
                // Random.Next excludes its upper bound. With ePosition.X at 100 and pSpawnRectX at
                // 64, X is drawn from 68 to 131. pSpawnRectX / 2 uses integer division, so an odd
                // width of 5 halves to 2 and gives the range 98 to 102.
                p.Position.X = CTIngame.Random.Next((int)(pE.ePosition.X - pE.pSpawnRectX / 2), (int)pE.ePosition.X - pE.pSpawnRectX / 2 + pE.pSpawnRectX);

                p.Position.Y = CTIngame.Random.Next((int)(pE.ePosition.Y - pE.pSpawnRectY / 2), (int)pE.ePosition.Y - pE.pSpawnRectY / 2 + pE.pSpawnRectY);
               
            }
            else
            {
                // Point spawn, and any spawn type other than Rectangle, uses ePosition exactly.
                p.Position.X = pE.ePosition.X;
                p.Position.Y = pE.ePosition.Y;
            }

            // The texture's Width and Height are read below unless the emitter supplies both a
            // custom bounding rectangle and a non-zero origin.
            p.Texture = pE.Texture;

            p.Scale = pE.pScale;
            // pScaleVariance is a percentage spread centred on pScale. Next(0, v) / 100 gives 0 to
            // (v - 1) / 100, and half of v / 100 is then subtracted. For pScale 0.75 and variance
            // 50, the offset runs from -0.25 to 0.24, so the scale lands between 0.5 and 0.99.
            if (pE.pScaleVariance != 0)
            {
                p.Scale += ((float)CTIngame.Random.Next(0, pE.pScaleVariance) / 100 - (((float)pE.pScaleVariance / 100) / 2));
            }
            p.BoundingRectangleScale = pE.pBoundingRectangleScale;

            // A custom rectangle with zero width and zero height counts as no custom rectangle.
            // The box is then centred on Position and sized from the texture, the scale and
            // pBoundingRectangleScale. A 64 by 64 texture at Scale 1 and pBoundingRectangleScale
            // 0.5 gives a 32 by 32 box whose corner sits 16 left of and 16 above Position.
            // Texture.Width / 2 uses integer division before the multiply.
            if (pE.pCustomBoundingRectangle.Width == 0 && pE.pCustomBoundingRectangle.Height == 0)
            {
                p.BoundingRectangle.X = (int)(p.Position.X - (p.Texture.Width / 2 * p.Scale) * p.BoundingRectangleScale);
                p.BoundingRectangle.Y = (int)(p.Position.Y - (p.Texture.Height / 2 * p.Scale) * p.BoundingRectangleScale);
                p.BoundingRectangle.Width = (int)(p.Texture.Width * p.Scale * p.BoundingRectangleScale);
                p.BoundingRectangle.Height = (int)(p.Texture.Height * p.Scale * p.BoundingRectangleScale);
            }
            else
            {
                // The custom rectangle is copied as given, X and Y included. The effect methods in
                // this class build theirs at 0, 0.
                p.BoundingRectangle = pE.pCustomBoundingRectangle;
            }

            

            // An origin of zero means none was given, so the texture centre is used; a 64 by 64
            // texture gives 32, 32. As a result an emitter cannot ask for an origin of exactly 0,
            // 0.
            if (pE.pOrigin.X == 0f && pE.pOrigin.Y == 0f)
            {
                p.Origin.X = p.Texture.Width / 2;
                p.Origin.Y = p.Texture.Height / 2;
            }
            else
            {
                p.Origin.X = pE.pOrigin.X;
                p.Origin.Y = pE.pOrigin.Y;
            }

            p.Color = pE.pColor;

            // Uses the same percentage spread as the scale. With pTransparency 0.5 and variance 25
            // the result runs from 0.375 to 0.615. With a variance of 0, Next(0, 0) returns 0, so
            // the value is exactly pTransparency.
            p.Transparency = pE.pTransparency + (float)CTIngame.Random.Next(0, pE.pTransparencyVariance) / 100 - ((float)pE.pTransparencyVariance / 100 / 2);
            // The clamp keeps the result between 0 and 1 whatever base and variance the emitter
            // uses.
            p.Transparency = MathHelper.Clamp(p.Transparency, 0, 1);

            //unique sort
            p.UniqueSort = (float)(CTIngame.Random.Next(1, 1024) * (0.000001f));


            // Particles drawn with the critter-part texture, which CreateFX_DeathChopped emits,
            // each get their own blood gusher through CTMain.ParticleManager. That call goes
            // through NewEmitter, so ParticleEmitterList and ActiveEmitters grow by one for each
            // such particle.
            if (p.Texture == CTIngame.texCritterPart01)
            {
                CTMain.ParticleManager.CreateFX_BloodGusher(p);
            }

            // Fireball particles get a new Fire at the particle's position that takes a copy of
            // its bounding box. Within this class, only CreateFX_BossFlamethrower emits Fireball
            // particles. Rectangle is a struct, so the Fire holds the box as it is at this moment.
            // Every other impact type clears FireAttachment, so a recycled particle does not keep
            // an old one.
            if (pE.pImpactType == ParticleImpactType.Fireball)
            {
                p.FireAttachment = new Fire(CTIngame.LevelCurrent, p.Position);
                p.FireAttachment.Drawable = false;
                p.FireAttachment.Permanent = true;
                p.FireAttachment.Scale = 1;
                p.FireAttachment.BoundingRectangle = p.BoundingRectangle;
                p.FireAttachment.BossFireballs = true;
            }
            else
            {
                p.FireAttachment = null;
            }


            if (pE.pIsSolid == true)
            {
                // Solidity is rolled per particle. Next(0, 101) gives 0 to 100, and the particle
                // is solid when the roll is at most pSolidChance. A chance of 100 always passes,
                // 25 passes on 26 of the 101 possible rolls, and 0 still passes on a roll of 0.
                // Emitters with pIsSolid false never produce solid particles.
                temp = (int)CTIngame.Random.Next(0, 101);
                if (temp > pE.pSolidChance)
                {
                    p.IsSolid = false;
                }
                else
                {
                    p.IsSolid = true;
                }
            }
            else
            {
                p.IsSolid = false;
            }




            //return the particle that is ready to go
            return p;
          
        }

        #region Particle FX Creations
        #region Physical (Barrels...)
        #region Target

        /// <summary>
        /// Fires a short starburst at the target, aimed along the direction physObj is moving.
        /// Atan2 of the normalised velocity gives radians, which are converted to degrees for
        /// eRotation; a velocity of 0, 10 gives 90. Three emissions of three particles each go out
        /// over a 60 degree cone with equal steps, and each particle lives 0.18 seconds while
        /// spinning.
        /// </summary>
        public void CreateFX_TargetFlick(PhysObject physObj, Target target)
        {
            ParticleEmitter e = NewEmitter();

            e.aName = "Target Flick";

            Vector2 direction = Vector2.Normalize(physObj.Velocity);
            e.ePosition = target.Position;
            e.eRotation = MathHelper.ToDegrees((float)Math.Atan2(direction.Y, direction.X));

            e.eVelocity = Vector2.Zero;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 60;
            e.eEqualConeEmissionStep = true;
            e.ParticlesPerEmission = 3;
            e.MaxEmissions = 3;
            e.EmissionsPerSecond = 1;

            e.EmitterLifespanSeconds = 5;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLifespanSeconds = 0.18f;
            e.pFadeOutTimeSeconds = 0;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 180;
            e.pScale = 1;
            e.pVelocity = 1600;

            e.Texture = CTIngame.texFXstar;
        }

        #endregion
        #region Oildrums
        /// <summary>
        /// Builds an oil emitter tied to the drum and returns it switched off (eEmitting false), so
        /// the caller decides when the oil starts to flow. Particles start in a 64 by 4 strip
        /// offset 48 up from the parent, fall under gravity 900, are solid on every roll and die on
        /// contact. The 1 by 1 custom bounding rectangle replaces the texture-sized box in
        /// NewParticle.
        /// </summary>
        public ParticleEmitter CreateFX_OilLeak(Oildrum oildrum)
        {
            ParticleEmitter e = NewEmitter();

            e.aName = "Oil Drum Leak";

            e.Parent = oildrum;

            e.eRotation = -90;

            e.eParentOffset = new Vector2(0, -48);
            e.eEmissionConeDegrees = 60;
            e.eEqualConeEmissionStep = false;

            e.eNoLimit = true;
            e.eEmitting = false;

            e.ParticlesPerEmission = 1;
            e.EmissionsPerSecond = 32;

            e.EmitterLifespanSeconds = 5;

            e.pSpawnType = ParticleSpawnType.Rectangle;
            e.pSpawnRectX = 64;
            e.pSpawnRectY = 4;

            e.pColor = CTHUD.cWhite;
            e.pCustomBoundingRectangle = new Rectangle(0, 0, 1, 1);
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.Oil;
            e.pIsSolid = true;
            e.pKillOnContact = true;
            e.pLifespanSeconds = 16;
            e.pFadeOutTimeSeconds = 0;
            e.pRandomizeInitRotation = true;
            e.pInheritRotationFromDirection = true;
            e.pRotationOffset = 90;
            e.pScale = 0.75f;
            e.pVelocity = 200;
            e.pCollisionChance = 100;
            e.pSolidChance = 100;

            e.Texture = CTIngame.texOilPart01;

            return e;
        }
        #endregion
        #region Powerups
        /// <summary>
        /// An oil spray that follows player p's target and, through eInheritRotationFromParent,
        /// takes on its rotation. Unlike the leak, it emits from the moment it is created and is
        /// capped at 16 emissions, written as twice its EmissionsPerSecond of 8. The int parameter
        /// p indexes CTIngame.TargetPlayer.
        /// </summary>
        public ParticleEmitter CreateFX_PowerupOilSpray(int p)
        {
            ParticleEmitter e = NewEmitter();

            e.aName = "Powerup Oil Spray";

            e.Parent = CTIngame.TargetPlayer[p];

            e.eEmissionConeDegrees = 10;
            e.eEqualConeEmissionStep = false;
            e.eInheritRotationFromParent = true;

            e.eNoLimit = false;
            e.eEmitting = true;

            e.ParticlesPerEmission = 1;
            e.EmissionsPerSecond = 8;
            e.EmitterLifespanSeconds = 3;

            e.MaxEmissions = 8 * 2;

            e.pSpawnType = ParticleSpawnType.Point;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.25f;
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.Oil;
            e.pIsSolid = true;
            e.pKillOnContact = true;
            e.pLifespanSeconds = 16;
            e.pFadeOutTimeSeconds = 0;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pRotationOffset = 90;
            e.pScale = 2;
            e.pVelocity = 600;
            e.pCollisionChance = 100;
            e.pSolidChance = 100;

            e.Texture = CTIngame.texOilPart01;

            return e;
        }
        
        #endregion
        #region Critters
        /// <summary>
        /// Uses the same oil particle settings as CreateFX_OilLeak but is attached to a critter. It
        /// emits from creation, spawns over a 48 by 48 square around the emitter and throws
        /// particles at 50 instead of 200, through a wider 135 degree cone.
        /// </summary>
        public ParticleEmitter CreateFX_OilAnimal(Critter critter)
        {
            ParticleEmitter e = NewEmitter();

            e.aName = "Oil Animal";

            e.Parent = critter;

            e.eRotation = -90;
            e.eEmissionConeDegrees = 135;
            e.eEqualConeEmissionStep = false;

            e.eNoLimit = true;
            e.eEmitting = true;

            e.ParticlesPerEmission = 1;
            e.EmissionsPerSecond = 32;
            e.EmitterLifespanSeconds = 5;

            e.pSpawnType = ParticleSpawnType.Rectangle;
            e.pSpawnRectX = 48;
            e.pSpawnRectY = 48;
            e.pSolidChance = 100;
            e.pCollisionChance = 100;

            e.pColor = CTHUD.cWhite;
            e.pCustomBoundingRectangle = new Rectangle(0, 0, 1, 1);
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.Oil;
            e.pIsSolid = true;
            e.pKillOnContact = true;
            e.pLifespanSeconds = 16;
            e.pFadeOutTimeSeconds = 0;
            e.pRandomizeInitRotation = true;
            e.pInheritRotationFromDirection = true;
            e.pRotationOffset = 90;
            e.pScale = 0.75f;
            e.pVelocity = 50;

            e.Texture = CTIngame.texOilPart01;

            return e;
        }
        #endregion
        /// <summary>
        /// A one-off burst at pos: three black particles per emission, over a 60 degree upward cone
        /// with equal steps, using the blood spray texture. Nothing is returned. The emitter stays
        /// in ParticleEmitterList until Update finds it scheduled for removal and empty.
        /// </summary>
        public void CreateFX_OilSpray(Vector2 pos)
        {
            ParticleEmitter e = NewEmitter();

            e.aName = "Oil Spray (Barrel)";

            e.ePosition = pos;

            e.eRotation = -90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 60;
            e.eEqualConeEmissionStep = true;
            e.ParticlesPerEmission = 3;
            e.MaxEmissions = 2048;
            e.EmissionsPerSecond = 1;

            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cBlack;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 1;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 0.2f;
            e.pFadeOutTimeSeconds = 0.2f;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 1;
            e.pVelocity = 400;

            e.Texture = CTIngame.texBloodSpray01;
        }

        /// <summary>
        /// Up to three smoke particles at six emissions a second, with pDrawSorting at 0.6. A scale
        /// variance of 50 around 0.75 puts each puff between 0.5 and 0.99. Each puff lives one
        /// second.
        /// </summary>
        public void CreateFX_SmokePuff(Vector2 pos)
        {
            ParticleEmitter e = NewEmitter();

            e.aName = "Extinguished Fire Smoke Puff";

            e.ePosition = pos;

            e.eRotation = -90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 30;
            e.eEqualConeEmissionStep = false;
            e.ParticlesPerEmission = 1;

            e.MaxEmissions = 3;
            e.EmissionsPerSecond = 6;
            e.EmitterLifespanSeconds = 1f;
            e.pDrawSorting = 0.6f;
            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 1;
            e.pBounceAmount = 0.5f;
            e.pLifespanSeconds = 1;
            e.pFadeOutTimeSeconds = 0.5f;
            e.pRandomizeInitRotation = true;
            e.pInheritRotationFromDirection = false;
            e.pRotationSpeedSeconds = 90;
            e.pScale = 0.75f;
            e.pScaleVariance = 50;
            e.pVelocity = 128;

            e.Texture = CTIngame.texSmokePart01a;
        }
        #endregion
       
        #region Character
        public void CreateFX_DeathSpikes(Critter crit)
            // BLOOD THAT GOES UP
        {
            // Uses the same layout as CreateFX_OilSpray, but tinted white with a shorter fade of
            // 0.1 seconds: three particles per emission in an equal-step 60 degree cone around
            // -90, placed at the critter's position at the moment of the call.
            ParticleEmitter e = NewEmitter();

            e.aName = "Critter Death Spikes";
            e.ePosition = crit.Position;

            e.eRotation = -90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 60;
            e.eEqualConeEmissionStep = true;
            e.ParticlesPerEmission = 3;
            e.MaxEmissions = 2048;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 1;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 0.2f;
            e.pFadeOutTimeSeconds = 0.1f;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 1;
            e.pVelocity = 400;

            e.Texture = CTIngame.texBloodSpray01;
        }
        #endregion
        #region Enemies
        #region Explosions
        /// <summary>
        /// Three emitters share the position. The first throws five large smoke particles at 128,
        /// the second eight small smoke particles at 800, and the third twenty-four fire particles
        /// at 1200, each in a full 360 degree ring. The two smoke rings start at a random rotation
        /// from 0 to 359, and the fire ring starts at 0. The method also raises CTIngame.ShakeLimit
        /// by 3, plays the explosion sound and creates an Explosion at the position.
        /// </summary>
        public void CreateFX_Explosion(Vector2 position)
        {
            ParticleEmitter e = NewEmitter();
            ParticleEmitter e2 = NewEmitter();
            ParticleEmitter e3 = NewEmitter();

            e.aName = "Explosion (1)";
            e2.aName = "Explosion (2)";
            e3.aName = "Explosion (3)";


            CTIngame.ShakeLimit += 3;


            CTMain.Audio.PlaySound(SoundType.Explosion);

            e.ePosition = position;

            e.eRotation = CTIngame.Random.Next(0, 360);
            e.eVelocity = Vector2.Zero;
            e.eGravity = 0;

            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;

            e.ParticlesPerEmission = 5;
            e.MaxEmissions = 5;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 5;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 1f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLifespanSeconds = 1.5f;
            e.pFadeOutTimeSeconds = 0.75f;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 90;
            e.pScale = 1;
            e.pVelocity = 128;

            e.Texture = CTIngame.texSmokePartLg;

            e2.ePosition = position;

            e2.eRotation = CTIngame.Random.Next(0, 360);
            e2.eVelocity = Vector2.Zero;
            e2.eGravity = 0;

            e2.eEmissionConeDegrees = 360;
            e2.coneEmissionOffset = 0;
            e2.eEqualConeEmissionStep = true;

            e2.ParticlesPerEmission = 8;
            e2.MaxEmissions = 8;
            e2.EmissionsPerSecond = 1;
            e2.EmitterLifespanSeconds = 5;

            e2.pColor = CTHUD.cWhite;
            e2.pBoundingRectangleScale = 1f;
            e2.pGravity = 0;
            e2.pImpactType = ParticleImpactType.None;
            e2.pIsSolid = false;
            e2.pLifespanSeconds = 0.75f;
            e2.pFadeOutTimeSeconds = 0.5f;
            e2.pRandomizeInitRotation = true;
            e2.pRotationSpeedSeconds = 180;
            e2.pScale = 1;
            e2.pVelocity = 800;

            e2.Texture = CTIngame.texSmokePartSm;

            e3.ePosition = position;

            e3.eRotation = 0;
            e3.eVelocity = Vector2.Zero;
            e3.eGravity = 0;

            e3.eEmissionConeDegrees = 360;
            e3.eEqualConeEmissionStep = true;
            e3.coneEmissionOffset = 0;

            e3.ParticlesPerEmission = 24;
            e3.MaxEmissions = 24;
            e3.EmissionsPerSecond = 1;
            e3.EmitterLifespanSeconds = 5;

            e3.pColor = CTHUD.cWhite;
            e3.pBoundingRectangleScale = 1f;
            e3.pGravity = 0;
            e3.pImpactType = ParticleImpactType.Fire;
            e3.pIsSolid = false;
            e3.pLifespanSeconds = 0.3f;
            e3.pFadeOutTimeSeconds = 0.1f;
            e3.pRandomizeInitRotation = true;
            e3.pRotationSpeedSeconds = 0;
            e3.pInheritRotationFromDirection = true;
            e3.pScale = 0.75f;
            e3.pVelocity = 1200;

            e3.Texture = CTIngame.texFirePart01;

            // Needs CTIngame.LevelCurrent to be set, because its Name is read here. The level
            // named specialPigeons passes 128 as the Explosion's second argument, and every other
            // level passes 160.
            if (CTIngame.LevelCurrent.Name == "specialPigeons")
            {
                Explosion explosion = new Explosion(e.ePosition, 128);
            }
            else
            {
                Explosion explosion = new Explosion(e.ePosition, 160);
            }
           
        }

        /// <summary>
        /// Two stationary single particles at the impact point. One is aimed at -90 and the other
        /// at 90, and they spin at 90 and -90 degrees per second, so they turn in opposite
        /// directions. isActuallyGravity only switches both textures to the gravity impact texture.
        /// </summary>
        public void CreateFX_LaserImpact(Vector2 position, bool isActuallyGravity)
        {
            ParticleEmitter e = NewEmitter();
            ParticleEmitter e2 = NewEmitter();

            e.aName = "Laser Impact (1)";
            e2.aName = "Laser Impact (2)";
            
            e.ePosition = position;

            e.eRotation = -90;
            e.eGravity = 0;

            e.eEmissionConeDegrees = 0;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;

            e.ParticlesPerEmission = 1;
            e.MaxEmissions = 1;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 5;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 1f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLifespanSeconds = 0.4f;
            e.pFadeOutTimeSeconds = 0.12f;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 90;
            e.pScale = 1;
            e.pVelocity = 0;

            if (isActuallyGravity == false)
            {
                e.Texture = CTIngame.texLaserImpact01;
            }
            else
            {
                e.Texture = CTIngame.texGravityImpact01;
            }

            e2.ePosition = position;

            e2.eRotation = 90;
            e2.eVelocity = Vector2.Zero;
            e2.eGravity = 0;

            e2.eEmissionConeDegrees = 0;
            e2.coneEmissionOffset = 0;
            e2.eEqualConeEmissionStep = true;

            e2.ParticlesPerEmission = 1;
            e2.MaxEmissions = 1;
            e2.EmissionsPerSecond = 1;
            e2.EmitterLifespanSeconds = 4;

            e2.pColor = CTHUD.cWhite;
            e2.pBoundingRectangleScale = 1f;
            e2.pGravity = 0;
            e2.pImpactType = ParticleImpactType.None;
            e2.pIsSolid = false;
            e2.pLifespanSeconds = 0.4f;
            e2.pFadeOutTimeSeconds = 0.12f;
            e2.pRandomizeInitRotation = true;
            e2.pRotationSpeedSeconds = -90;
            e2.pScale = 1;
            e2.pVelocity = 0;

            if (isActuallyGravity == false)
            {
                e2.Texture = CTIngame.texLaserImpact01;
            }
            else
            {
                e2.Texture = CTIngame.texGravityImpact01;
            }

           
            
        }

        /// <summary>
        /// Builds the same three smoke and fire rings as CreateFX_Explosion, adds a Rumble.Vibrate
        /// call and an ExplosionFlash of scale 1, and creates no Explosion object. Because it does
        /// not read CTIngame.LevelCurrent, it also works with no current level.
        /// </summary>
        public void CreateFX_ExplosionNonLethal(Vector2 position)
        {
            ParticleEmitter e = NewEmitter();
            ParticleEmitter e2 = NewEmitter();
            ParticleEmitter e3 = NewEmitter();

            e.aName = "Explosion (1)";
            e2.aName = "Explosion (2)";
            e3.aName = "Explosion (3)";

            CTIngame.ShakeLimit += 3;

            CTMain.Audio.PlaySound(SoundType.Explosion);
            Rumble.Vibrate(1, 1, 1, 0, 0);

            new ExplosionFlash(position, 1);
            e.ePosition = position;

            e.eRotation = CTIngame.Random.Next(0, 360);
            e.eVelocity = Vector2.Zero;
            e.eGravity = 0;

            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;

            e.ParticlesPerEmission = 5;
            e.MaxEmissions = 5;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 5;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 1f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLifespanSeconds = 1.5f;
            e.pFadeOutTimeSeconds = 0.75f;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 90;
            e.pScale = 1;
            e.pVelocity = 128;

            e.Texture = CTIngame.texSmokePartLg;

            e2.ePosition = position;

            e2.eRotation = CTIngame.Random.Next(0, 360);
            e2.eVelocity = Vector2.Zero;
            e2.eGravity = 0;

            e2.eEmissionConeDegrees = 360;
            e2.coneEmissionOffset = 0;
            e2.eEqualConeEmissionStep = true;

            e2.ParticlesPerEmission = 8;
            e2.MaxEmissions = 8;
            e2.EmissionsPerSecond = 1;
            e2.EmitterLifespanSeconds = 5;

            e2.pColor = CTHUD.cWhite;
            e2.pBoundingRectangleScale = 1f;
            e2.pGravity = 0;
            e2.pImpactType = ParticleImpactType.None;
            e2.pIsSolid = false;
            e2.pLifespanSeconds = 0.75f;
            e2.pFadeOutTimeSeconds = 0.5f;
            e2.pRandomizeInitRotation = true;
            e2.pRotationSpeedSeconds = 180;
            e2.pScale = 1;
            e2.pVelocity = 800;

            e2.Texture = CTIngame.texSmokePartSm;

            e3.ePosition = position;

            e3.eRotation = 0;
            e3.eVelocity = Vector2.Zero;
            e3.eGravity = 0;

            e3.eEmissionConeDegrees = 360;
            e3.eEqualConeEmissionStep = true;
            e3.coneEmissionOffset = 0;

            e3.ParticlesPerEmission = 24;
            e3.MaxEmissions = 24;
            e3.EmissionsPerSecond = 1;
            e3.EmitterLifespanSeconds = 5;

            e3.pColor = CTHUD.cWhite;
            e3.pBoundingRectangleScale = 1f;
            e3.pGravity = 0;
            e3.pImpactType = ParticleImpactType.Fire;
            e3.pIsSolid = false;
            e3.pLifespanSeconds = 0.3f;
            e3.pFadeOutTimeSeconds = 0.1f;
            e3.pRandomizeInitRotation = true;
            e3.pRotationSpeedSeconds = 0;
            e3.pInheritRotationFromDirection = true;
            e3.pScale = 0.75f;
            e3.pVelocity = 1200;

            e3.Texture = CTIngame.texFirePart01;
        }

        /// <summary>
        /// A scaled form of the overload above: both smoke scales become scale, the fire scale
        /// becomes 0.75 times scale, and the flash gets scale times 2. A scale of 0.5 gives smoke
        /// at 0.5, fire at 0.375 and a flash of 1. A scale of 1 does not match the one-argument
        /// overload, whose flash is 1 rather than 2.
        /// </summary>
        public void CreateFX_ExplosionNonLethal(Vector2 position, float scale)
        {
            ParticleEmitter e = NewEmitter();
            ParticleEmitter e2 = NewEmitter();
            ParticleEmitter e3 = NewEmitter();

            e.aName = "Explosion (1)";
            e2.aName = "Explosion (2)";
            e3.aName = "Explosion (3)";

            CTIngame.ShakeLimit += 3;

            CTMain.Audio.PlaySound(SoundType.Explosion);
            Rumble.Vibrate(1, 1, 1, 0, 0);

            new ExplosionFlash(position, scale * 2);
            e.ePosition = position;

            e.eRotation = CTIngame.Random.Next(0, 360);
            e.eVelocity = Vector2.Zero;
            e.eGravity = 0;

            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;

            e.ParticlesPerEmission = 5;
            e.MaxEmissions = 5;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 5;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 1f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLifespanSeconds = 1.5f;
            e.pFadeOutTimeSeconds = 0.75f;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 90;
            e.pScale = 1 * scale;
            e.pVelocity = 128;

            e.Texture = CTIngame.texSmokePartLg;

            e2.ePosition = position;

            e2.eRotation = CTIngame.Random.Next(0, 360);
            e2.eVelocity = Vector2.Zero;
            e2.eGravity = 0;

            e2.eEmissionConeDegrees = 360;
            e2.coneEmissionOffset = 0;
            e2.eEqualConeEmissionStep = true;

            e2.ParticlesPerEmission = 8;
            e2.MaxEmissions = 8;
            e2.EmissionsPerSecond = 1;
            e2.EmitterLifespanSeconds = 5;

            e2.pColor = CTHUD.cWhite;
            e2.pBoundingRectangleScale = 1f;
            e2.pGravity = 0;
            e2.pImpactType = ParticleImpactType.None;
            e2.pIsSolid = false;
            e2.pLifespanSeconds = 0.75f;
            e2.pFadeOutTimeSeconds = 0.5f;
            e2.pRandomizeInitRotation = true;
            e2.pRotationSpeedSeconds = 180;
            e2.pScale = 1 * scale;
            e2.pVelocity = 800;

            e2.Texture = CTIngame.texSmokePartSm;

            e3.ePosition = position;

            e3.eRotation = 0;
            e3.eVelocity = Vector2.Zero;
            e3.eGravity = 0;

            e3.eEmissionConeDegrees = 360;
            e3.eEqualConeEmissionStep = true;
            e3.coneEmissionOffset = 0;

            e3.ParticlesPerEmission = 24;
            e3.MaxEmissions = 24;
            e3.EmissionsPerSecond = 1;
            e3.EmitterLifespanSeconds = 5;

            e3.pColor = CTHUD.cWhite;
            e3.pBoundingRectangleScale = 1f;
            e3.pGravity = 0;
            e3.pImpactType = ParticleImpactType.Fire;
            e3.pIsSolid = false;
            e3.pLifespanSeconds = 0.3f;
            e3.pFadeOutTimeSeconds = 0.1f;
            e3.pRandomizeInitRotation = true;
            e3.pRotationSpeedSeconds = 0;
            e3.pInheritRotationFromDirection = true;
            e3.pScale = 0.75f * scale;
            e3.pVelocity = 1200;

            e3.Texture = CTIngame.texFirePart01;
        }
        #endregion
        #endregion
        /// <summary>
        /// Throws three chunks spawned over a 64 by 64 square. They are solid on every roll, bounce
        /// at most twice vertically and never horizontally, and vary in scale from 0.5 to 0.99. The
        /// texture comes from the style argument, but the tint is read from CTIngame.LevelCurrent's
        /// LevelStyle.
        /// </summary>
        public void CreateFX_BrokenWall(Vector2 position, LevelStyle style)
        {
            ParticleEmitter e = NewEmitter();

            e.aName = "Broken Wall";

            e.ePosition = position;

            e.eRotation = 0;
            e.eEmissionConeDegrees = 360;
            e.coneEmissionOffset = 0;
            e.eEqualConeEmissionStep = false;
            e.ParticlesPerEmission = 3;
            e.EmissionsPerSecond = 1;
            e.MaxEmissions = 3;

            e.EmitterLifespanSeconds = 5;

            e.pSpawnType = ParticleSpawnType.Rectangle;
            e.pSpawnRectX = 64;
            e.pSpawnRectY = 64;

            e.pBoundingRectangleScale = 0.25f;
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = true;
            e.pLimitBounces = true;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 2;
            e.pKillOnContact = false;
            e.pBounceAmount = 0.5f;
            e.pLifespanSeconds = 3;
            e.pFadeOutTimeSeconds = 1;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 180;
            e.pInheritRotationFromDirection = false;
            e.pRotationOffset = 0;
            e.pScale = 0.75f;
            e.pScaleVariance = 50;
            e.pVelocity = 200;
            e.pCollisionChance = 100;
            e.pSolidChance = 100;


            // Each listed LevelStyle maps to a fixed, fully opaque colour, and any other style
            // falls back to CTHUD.cWhite. With no current level, pColor keeps the value the new
            // emitter started with.
            if (CTIngame.LevelCurrent != null)
            {
                if (CTIngame.LevelCurrent.LevelStyle == LevelStyle.Autumn)
                {
                    e.pColor = new Color(82, 48, 00, 255);
                }
                else if (CTIngame.LevelCurrent.LevelStyle == LevelStyle.Desert)
                {
                    e.pColor = new Color(104, 068, 047, 255);
                }
                else if (CTIngame.LevelCurrent.LevelStyle == LevelStyle.Forest)
                {
                    e.pColor = new Color(053, 034, 000, 255);
                }
                else if (CTIngame.LevelCurrent.LevelStyle == LevelStyle.Snowy)
                {
                    e.pColor = new Color(094, 060, 116, 255);
                }
                else if (CTIngame.LevelCurrent.LevelStyle == LevelStyle.Tropics)
                {
                    e.pColor = new Color(042, 108, 153, 255);
                }
                else
                {
                    e.pColor = CTHUD.cWhite;
                }
            }

            // The texture is looked up by the passed style together with the index 12.
            e.Texture = CTMain.GetTexture(style, 12);
        }

        /// <summary>
        /// Sparks from the bottom edge of the livewire: the emitter's Y is Position.Y plus the
        /// wire's bounding height. A 270 degree cone centred on 90 leaves a single 90 degree gap.
        /// Eight sparks per emission are solid on every roll, bounce at most twice on each axis,
        /// use a 2 by 2 custom bounding box and carry the Fire impact type.
        /// </summary>
        public void CreateFX_Sparks(Livewire wire)
        {
            ParticleEmitter e = NewEmitter();

            e.aName = "Livewire Sparks";

            e.ePosition = new Vector2(wire.Position.X, wire.Position.Y + wire.BoundingRectangle.Height);

            e.eRotation = 90;
            e.eVelocity = Vector2.Zero;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 270;
            e.eEqualConeEmissionStep = false;
            e.ParticlesPerEmission = 8;
            e.MaxEmissions = 8;
            e.EmissionsPerSecond = 32;
            e.EmitterLifespanSeconds = 1;

            e.pColor = CTHUD.cWhite;
            e.pCustomBoundingRectangle = new Rectangle(0, 0, 2, 2);
            e.pSolidChance = 100;
            e.pCollisionChance = 100;
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.Fire;
            e.pIsSolid = true;
            e.pLimitBounces = true;
            e.pMaxBouncesX = 2;
            e.pMaxBouncesY = 2;
            e.pBounceAmount = 0.5f;
            e.pLifespanSeconds = 0.5f;
            e.pFadeOutTimeSeconds = 0.1f;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 0.75f;
            e.pVelocity = 400;

            e.Texture = CTIngame.texSparkPart01;
        }

        /// <summary>
        /// Wind streaks for a fan, returned switched off. fan.Rotation is in radians, and
        /// subtracting 90 degrees gives the emit direction, so a rotation of 0 points straight up
        /// at 0, -1 and gives an eRotation of -90. The emitter is moved along that direction from
        /// the fan's position before its rotation is set.
        /// </summary>
        public ParticleEmitter CreateFX_WindZone(Fan fan)
        {
            ParticleEmitter pe = NewEmitter();

            pe.aName = "Wind Zone";

            pe.ePosition = fan.Position;
            Vector2 direction = new Vector2();

            direction.X = (float)Math.Cos(fan.Rotation - MathHelper.ToRadians(90));
            direction.Y = (float)Math.Sin(fan.Rotation - MathHelper.ToRadians(90));

            direction = Vector2.Normalize(direction);
            pe.ePosition.X += (int)direction.X * 32;
            pe.ePosition.Y += (int)direction.Y * 32;



            pe.eRotation = MathHelper.ToDegrees(fan.Rotation) - 90;
            pe.eEmissionConeDegrees = 0;
            pe.eEqualConeEmissionStep = false;

            pe.eNoLimit = true;
            pe.eEmitting = false;

            pe.ParticlesPerEmission = 1;
            pe.EmissionsPerSecond = 8;

            pe.EmitterLifespanSeconds = 5;

            pe.pSpawnType = ParticleSpawnType.Point;

            pe.pColor = CTHUD.cWhite;
            pe.pBoundingRectangleScale = 0.5f;
            pe.pGravity = 0;
            pe.pImpactType = ParticleImpactType.None;
            pe.pIsSolid = false;
            pe.pKillOnContact = false;
            pe.pLifespanSeconds = 1;
            pe.pFadeOutTimeSeconds = 0.2f;
            pe.pRandomizeInitRotation = false;
            pe.pRotationSpeedSeconds = 0;
            pe.pInheritRotationFromDirection = true;
            pe.pRotationOffset = 90;
            pe.pScale = 0.8f;
            // The speed is drawn once here, from 1300 to 1499, so every streak from this emitter
            // travels at the same speed.
            pe.pVelocity = CTIngame.Random.Next(1300, 1500);
            pe.pTransparency = 0.50f;
            pe.pTransparencyVariance = 25;

            pe.Texture = CTIngame.texWindPart02;



            return pe;
        }
        #region Particles
        /// <summary>
        /// Attaches a blood stream to a single particle. The particle's ChildEmitter and the
        /// emitter's ParentParticle point at each other, and NewParticle uses ChildEmitter to shut
        /// the stream down when that particle object is handed out again. The stream inherits its
        /// parent's rotation and emits four particles 24 times a second. With a solid chance of 25,
        /// a particle is solid on 26 of the 101 possible rolls.
        /// </summary>
        public void CreateFX_BloodGusher(Particle particle)
        {
            ParticleEmitter e = NewEmitter();

            particle.ChildEmitter = e;

            e.aName = "Blood Gusher";
            e.ParentParticle = particle;
            e.eEmissionConeDegrees = 60;
            e.eEqualConeEmissionStep = false;
            e.eInheritRotationFromParent = true;
            e.ParticlesPerEmission = 4;
            e.MaxEmissions = 8000;
            e.EmissionsPerSecond = 24;
            e.EmitterLifespanSeconds = 6;
            e.eNoLimit = false;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.25f;
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.Blood;
            e.pIsSolid = true;
            e.pSolidChance = 25;
            e.pCollisionChance = 66;
            e.pKillOnContact = true;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 0;
            e.pLifespanSeconds = 3;
            e.pFadeOutTimeSeconds = 1;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pRotationOffset = 0;
            e.pScale = 0.7f;
            e.pVelocity = 800;

            e.Texture = CTIngame.texBloodPart02;

            
        }

        public void CreateFX_DeathBloodSpray(Critter critter)
        // DEATH BLOODSPRAY
        {
            // A dense burst bound to the critter: 512 emissions per second over a 0.2 second
            // emitter lifespan, four particles each, under gravity 2000. Particles are not solid,
            // may bounce once vertically and live 12 seconds with a 4 second fade.
            ParticleEmitter e = NewEmitter();

            e.aName = "Death Blood Spray";

            e.ePosition = critter.Position;

            e.eRotation = -90;
            e.eEmissionConeDegrees = 180;
            e.eEqualConeEmissionStep = false;
            e.Parent = critter;
            e.ParticlesPerEmission = 4;
            e.MaxEmissions = 2048;
            e.EmissionsPerSecond = 512;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 2000;
            e.pImpactType = ParticleImpactType.Blood;
            e.pIsSolid = false;
            e.pLimitBounces = true;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 1;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 12f;
            e.pFadeOutTimeSeconds = 4;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 45;
            e.pScale = 1.5f;
            e.pVelocity = 600;

            e.Texture = CTIngame.texBloodPart01;
        }

        public void CreateFX_DeathBloodRadial(Critter critter)
        {
            // Ten short-lived sprays per emission, in an equal-step 360 degree ring around the
            // critter. They travel at 800 and last a quarter second.
            ParticleEmitter e = NewEmitter();

            e.aName = "Death Blood Radial";

            e.ePosition = critter.Position;

            e.eRotation = -90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;
            e.ParticlesPerEmission = 10;
            e.MaxEmissions = 2048;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 1;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 0.25f;
            e.pFadeOutTimeSeconds = 0.1f;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 1;
            e.pVelocity = 800;

            e.Texture = CTIngame.texBloodSpray01;
        }

        public void CreateFX_BrokenBullseye(Vector2 position)
        {
            // Seven shards in an equal-step ring that are solid on every roll and bounce at most
            // once vertically. A scale variance of 25 around 1.5 puts each shard between 1.375 and
            // 1.615.
            ParticleEmitter e = NewEmitter();

            e.aName = "Broken Bullseye";

            e.ePosition = position;

            e.eRotation = -90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;
            e.ParticlesPerEmission = 7;
            e.MaxEmissions = 7;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 100;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = true;
            e.pLimitBounces = true;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 1;
            e.pBounceAmount = 0.25f;
            e.pLifespanSeconds = 0.15f;
            e.pFadeOutTimeSeconds = 0.25f;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 1.5f;
            e.pScaleVariance = 25;
            e.pVelocity = 256;
            e.pSolidChance = 100;
            e.pCollisionChance = 100;

            e.Texture = CTIngame.texBullseyePart01;
            
        }

        public void CreateFX_WaterSpray(Vector2 position)
        {
            // Ten gray sprays in a ring. The transparency variance is 0, so NewParticle's Next(0,
            // 0) adds nothing and every spray has exactly 0.66.
            ParticleEmitter e = NewEmitter();

            e.aName = "Water Balloon Spray";

            e.ePosition = position;

            e.eRotation = -90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;
            e.ParticlesPerEmission = 10;
            e.MaxEmissions = 2048;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cGray;
            e.pTransparency = 0.66f;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 1;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 0.25f;
            e.pFadeOutTimeSeconds = 0.1f;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 1;
            e.pVelocity = 800;

            e.Texture = CTIngame.texWaterSpray01;
        }

        public void CreateFX_BubblePop(Vector2 position)
        {
            // Twelve droplets that fall under gravity 900, are solid on every roll, die on contact
            // and carry the Water impact type. A scale variance of 20 around 0.8 gives 0.7 to
            // 0.89.
            ParticleEmitter e = NewEmitter();

            e.aName = "Bubble Pop";

            e.ePosition = position;

            e.eRotation = -90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;
            e.ParticlesPerEmission = 12;
            e.MaxEmissions = 12;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.2f;
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.Water;
            e.pIsSolid = true;
            e.pSolidChance = 100;
            e.pCollisionChance = 100;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 0;
            e.pKillOnContact = true;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 6f;
            e.pFadeOutTimeSeconds = 1;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 0.8f;
            e.pScaleVariance = 20;
            e.pVelocity = 256;

            e.Texture = CTIngame.texWaterPart01;
        }

        public void CreateFX_PowerupAcquired(Vector2 position)
        {
            // Eighteen sparkles in a ring under light gravity. A scale variance of 100 around 1.5
            // gives offsets from -0.5 to 0.49, so scales run from 1.0 to 1.99.
            ParticleEmitter e = NewEmitter();

            e.aName = "Powerup Acquired";

            e.ePosition = position;

            e.eRotation = -90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;
            e.ParticlesPerEmission = 18;
            e.MaxEmissions = 18;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 450;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 0;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 0.25f;
            e.pFadeOutTimeSeconds = 0.05f;
            e.pRandomizeInitRotation = true;
            e.pInheritRotationFromDirection = false;
            e.pRotationSpeedSeconds = 128;
            e.pScale = 1.5f;
            e.pScaleVariance = 100;
            e.pVelocity = 512;

            e.Texture = CTIngame.texPowerupPart01;
        }

        public void CreateFX_CritterGravityGlow(Critter critter)
        {
            // A continuous glow on the critter, with eNoLimit set, one particle four times a
            // second and a 180 degree cone centred on 90. pDrawSorting is set 0.01 above the
            // critter's DrawOrder so the glow sorts just after the critter's own value.
            ParticleEmitter e = NewEmitter();

            e.aName = "Critter Gravity Glow";

            e.ePosition = critter.Position;


            e.eRotation = 90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 180;
            e.eEqualConeEmissionStep = false;
            e.coneEmissionOffset = 1;
            e.Parent = critter;
            e.ParticlesPerEmission = 1;
            e.MaxEmissions = 1024;
            e.EmissionsPerSecond = 4;
            e.EmitterLifespanSeconds = 0.2f;
            e.eNoLimit = true;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 0;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 1;
            e.pFadeOutTimeSeconds = 0.25f;
            e.pRandomizeInitRotation = true;
            e.pInheritRotationFromDirection = false;
            e.pRotationSpeedSeconds = 64;
            e.pScale = 1;
            e.pScaleVariance = 75;
            e.pVelocity = 128;
            e.pDrawSorting = critter.DrawOrder + 0.01f;

            e.Texture = CTIngame.texGravityPart01;
        }

        public void CreateFX_PerformanceTest(Critter critter)
        {
            // Puts 512 particles into a single emission. Four such emissions on their own would
            // use the whole starting pool of 2048, and NewParticle allocates any particle beyond
            // that.
            ParticleEmitter e = NewEmitter();

            e.aName = "Performance Test";

            e.ePosition = critter.Position;

            e.eRotation = -90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;
            e.ParticlesPerEmission = 512;
            e.MaxEmissions = 512;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 1;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 10;
            e.pFadeOutTimeSeconds = 1f;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 1;
            e.pVelocity = 32;

            e.Texture = CTIngame.texBloodSpray01;
        }
        #endregion
        #region Non Special Critters
        /// <summary>
        /// Two emitters take the critter's Velocity and Gravity at the moment of death. The first
        /// throws eight solid bone pieces that bounce once per axis. The second throws eight fast
        /// blood particles per emission, at 512 emissions per second, over a 0.2 second lifespan.
        /// </summary>
        public void CreateFX_DeathShredding(Critter critter)
        {
            ParticleEmitter e = NewEmitter();
            ParticleEmitter e2 = NewEmitter();

            e.aName = "Death Shredding (Bone)";
            e2.aName = "Death Shredding (Blood)";

            e.ePosition = critter.Position;
            e.eRotation = -90;
            e.eVelocity = critter.Velocity;
            e.eGravity = critter.Gravity;
            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = false;
            e.ParticlesPerEmission = 8;
            e.MaxEmissions = 8;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.25f;
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.Blood;
            e.pIsSolid = true;
            e.pLimitBounces = true;
            e.pMaxBouncesX = 1;
            e.pMaxBouncesY = 1;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 12f;
            e.pFadeOutTimeSeconds = 4;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 180;
            e.pScale = 1;
            e.pVelocity = 300;

            e.Texture = CTIngame.texBonePart01;

            e2.ePosition = critter.Position;
            e2.eRotation = -90;
            e2.eVelocity = critter.Velocity;
            e2.eGravity = critter.Gravity;
            e2.eEmissionConeDegrees = 360;
            e2.eEqualConeEmissionStep = false;
            e2.ParticlesPerEmission = 8;
            e2.MaxEmissions = 2048;
            e2.EmissionsPerSecond = 512;
            e2.EmitterLifespanSeconds = 0.2f;

            e2.pColor = CTHUD.cWhite;
            e2.pBoundingRectangleScale = 0.5f;
            e2.pGravity = 2000;
            e2.pImpactType = ParticleImpactType.Blood;
            e2.pIsSolid = false;
            e2.pLimitBounces = true;
            e2.pMaxBouncesX = 0;
            e2.pMaxBouncesY = 1;
            e2.pBounceAmount = 0.75f;
            e2.pLifespanSeconds = 12f;
            e2.pFadeOutTimeSeconds = 4;
            e2.pRandomizeInitRotation = true;
            e2.pRotationSpeedSeconds = 360;
            e2.pScale = 0.75f;
            e2.pVelocity = 1200;

            e2.Texture = CTIngame.texBloodPart01;
        }

        public void CreateFX_DeathExploded(Critter critter)
        {
            // Smoke that follows the critter 16 units above its position. That offset is applied
            // at creation through ePosition.Y and afterwards through eParentOffset. The emitter's
            // lifespan is taken from critter.TimeBeginFading.
            ParticleEmitter e = NewEmitter();

            e.aName = "Death Exploded (Smoke)";

            e.ePosition = critter.Position;
            e.ePosition.Y -= 16;
            e.eRotation = -90;
            e.eVelocity.X = 0;
            e.eVelocity.Y = 0;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 60;
            e.eEqualConeEmissionStep = false;
            e.Parent = critter;
            e.eParentOffset.X = 0;
            e.eParentOffset.Y = -16;
            e.ParticlesPerEmission = 1;
            e.MaxEmissions = 1024;
            e.EmissionsPerSecond = 4;
            e.EmitterLifespanSeconds = critter.TimeBeginFading;
            e.eNoLimit = false;


            e.pDrawSorting = 0.6f;
            e.pColor = CTHUD.cWhite;
            e.pTransparency = 1.0f;
            e.pBoundingRectangleScale = 0.25f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLifespanSeconds = 1.5f;
            e.pFadeOutTimeSeconds = 0.5f;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 90;
            e.pScale = 1;
            e.pVelocity = 64;

            e.Texture = CTIngame.texSmokePart01a;
        }

        public void CreateFX_DeathExplodeyBits(Critter critter)
        {
            // Bits and blood start high above at Y -2000 and -1500 in the critter's column and
            // fall under gravity 900, with pIgnoreOutOfBounds set on both. The bits are one
            // particle per emission, eight at most, with pCollisionChance 50 where most other
            // solid effects here use 100.
            ParticleEmitter e = NewEmitter();
            ParticleEmitter e2 = NewEmitter();

            e.aName = "Death Explodey Bits: Bits";
            e2.aName = "Death Explodey Bits: Blood";

            

            // this sets the height of the bits way up. Necessary for it chasing the body correctly.
            e.ePosition = new Vector2(critter.Position.X, -2000);
            e.eRotation = -90;
            e.eVelocity = Vector2.Zero;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 180;
            e.eEqualConeEmissionStep = true;
            e.ParticlesPerEmission = 1;
            e.MaxEmissions = 8;
            e.EmissionsPerSecond = 8;
            e.EmitterLifespanSeconds = 2f;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.25f;
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.Blood;
            e.pIgnoreOutOfBounds = true;
            e.pScaleVariance = 20;

            e.pSolidChance = 100;
            e.pCollisionChance = 50;

            e.pIsSolid = true;
            e.pLimitBounces = true;
            e.pMaxBouncesX = 1;
            e.pMaxBouncesY = 1;
            e.pBounceAmount = 0.25f;
            e.pLifespanSeconds = 8f;
            e.pFadeOutTimeSeconds = 4;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 180;
            e.pScale = 1;
            e.pVelocity = 64;

            e.Texture = CTIngame.texCritterPart02;

            e2.ePosition = new Vector2(critter.Position.X, -1500);
            e2.eRotation = -90;
            e2.eVelocity = Vector2.Zero;
            e2.eGravity = 0;
            e2.eEmissionConeDegrees = 360;
            e2.eEqualConeEmissionStep = false;
            e2.ParticlesPerEmission = 8;
            e2.MaxEmissions = 2048;
            e2.EmissionsPerSecond = 64;
            e2.EmitterLifespanSeconds = 0.2f;
            e2.pInheritRotationFromDirection = true;
            e2.pRotationOffset = -90;
            e2.pIgnoreOutOfBounds = true;

            e2.pColor = CTHUD.cWhite;
            e2.pBoundingRectangleScale = 0.5f;
            e2.pGravity = 900;
            e2.pImpactType = ParticleImpactType.Blood;
            e2.pIsSolid = false;
            e2.pLimitBounces = true;
            e2.pMaxBouncesX = 0;
            e2.pMaxBouncesY = 1;
            e2.pBounceAmount = 0.25f;
            e2.pLifespanSeconds = 5f;
            e2.pFadeOutTimeSeconds = 4;
            e2.pRandomizeInitRotation = true;
            e2.pRotationSpeedSeconds = 360;
            e2.pScale = 0.5f;
            e2.pVelocity = 128;

            e2.Texture = CTIngame.texBloodPart01;
        }

        public void CreateFX_DeathChopped(Critter critter)
        {
            // Two pieces drawn with texCritterPart01. That texture makes NewParticle attach a
            // CreateFX_BloodGusher emitter to each piece. The emitter's velocity and gravity and
            // the pieces' own gravity come from the critter, and each piece bounces at most twice
            // vertically.
            ParticleEmitter e = NewEmitter();

            e.aName = "Death Chopped";

            e.ePosition = critter.Position;
            e.eRotation = -90;
            e.eVelocity = critter.Velocity;
            e.eGravity = critter.Gravity;
            e.eEmissionConeDegrees = 135;
            e.eEqualConeEmissionStep = false;
            e.ParticlesPerEmission = 2;
            e.MaxEmissions = 2;
            e.EmissionsPerSecond = 3;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cWhite;
            e.pTransparency = 1;
            e.pBoundingRectangleScale = 0.25f;
            e.pGravity = critter.Gravity;
            e.pImpactType = ParticleImpactType.Blood;
            e.pIsSolid = true;
            e.pLimitBounces = true;
            e.pBounceAmount = 0.75f;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 2;
            e.pSolidChance = 100;
            e.pLifespanSeconds = 5f;
            e.pFadeOutTimeSeconds = 1;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 180;
            e.pScale = 1;
            e.pVelocity = 256;

            e.Texture = CTIngame.texCritterPart01;
        }
        #endregion
        #region Special Critters
        public ParticleEmitter CreateFX_Fuse(Vector2 position)
        {
            // A spark emitter returned to the caller, which keeps the reference. It has eNoLimit
            // set and emits one solid spark 36 times a second through a 30 degree cone.
            ParticleEmitter e = NewEmitter();

            e.aName = "Fuse";

            e.ePosition = position;
            e.eRotation = -90;
            e.eVelocity = Vector2.Zero;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 30;
            e.eEqualConeEmissionStep = false;
            e.ParticlesPerEmission = 1;
            e.MaxEmissions = 8;
            e.EmissionsPerSecond = 36;
            e.EmitterLifespanSeconds = 1;
            e.eNoLimit = true;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.25f;
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = true;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 0;
            e.pBounceAmount = 0.5f;
            e.pLifespanSeconds = 0.25f;
            e.pFadeOutTimeSeconds = 0.1f;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 0.75f;
            e.pVelocity = 400;

            e.Texture = CTIngame.texSparkPart01;


            return e;
        }
        #endregion
        #region Backgorund FX
        public void CreateFX_SnowZone()
        {
            // Snow falling across the top of the screen. The spawn strip is the viewport width
            // plus 512 and is centred 256 right of the title-safe centre. With a 1280-wide
            // viewport whose title-safe centre is 640, the strip is 1792 wide around X 896 and
            // spans 0 to 1791. Because ePrepTime is set, Update pre-runs this emitter once.
            ParticleEmitter e = NewEmitter();



            e.aName = "Snow Zone";
            e.ePrepTime = 6; // 6 = 6 ms

            e.pSpawnRectX = CTMain.graphics.GraphicsDevice.Viewport.Width + 512;
            e.pSpawnRectY = 64;
            e.ePosition.X = CTMain.TITLESAFEAREA.Center.X + 256;
            e.ePosition.Y = -32;



            e.eRotation = 120;
            e.eEmissionConeDegrees = 0;
            e.eEqualConeEmissionStep = false;

            e.eNoLimit = true;
            e.eEmitting = true;

            e.ParticlesPerEmission = 4;
            e.EmissionsPerSecond = 4;

            e.EmitterLifespanSeconds = 5;

            e.pSpawnType = ParticleSpawnType.Rectangle;
            e.pOrigin = new Vector2(32, 32);

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLifespanSeconds = 12;
            e.pFadeOutTimeSeconds = 1;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 90;
            e.pScale = 1;
            e.pScaleVariance = 66;
            e.pTransparency = 0.8f;
            e.pTransparencyVariance = 20;
            e.pVelocity = 128;

            e.Texture = CTIngame.texSnowPart01;
        }

        public void CreateFX_LeafZone1()
        {
            // Uses the same strip width as the snow but centred 256 left of the title-safe centre.
            // The same 1280 example gives X 384 and a strip from -512 to 1279. Two DarkRed leaves
            // are emitted per second at 60 degrees.
            ParticleEmitter e = NewEmitter();



            e.aName = "Leaf Zone 1";
            e.ePrepTime = 6; // 6 = 6 ms

            e.pSpawnRectX = CTMain.graphics.GraphicsDevice.Viewport.Width + 512;
            e.pSpawnRectY = 128;
            e.ePosition.X = CTMain.TITLESAFEAREA.Center.X - 256;
            e.ePosition.Y = -64;



            e.eRotation = 60;
            e.eEmissionConeDegrees = 0;
            e.eEqualConeEmissionStep = false;

            e.eNoLimit = true;
            e.eEmitting = true;

            e.ParticlesPerEmission = 2;
            e.EmissionsPerSecond = 1;

            e.EmitterLifespanSeconds = 5;

            e.pSpawnType = ParticleSpawnType.Rectangle;
            e.pOrigin = new Vector2(64, 64);

            e.pColor = Color.DarkRed;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLifespanSeconds = 12;
            e.pFadeOutTimeSeconds = 1;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = -90;
            e.pScale = 1;
            e.pScaleVariance = 50;
            e.pVelocity = 128;

            e.Texture = CTIngame.texLeafPart01;
        }

        public void CreateFX_LeafZone2()
        {
            // Differs from Leaf Zone 1 only in its eRotation of 45 instead of 60, its DarkOrange
            // tint and the texLeafPart02 texture.
            ParticleEmitter e = NewEmitter();



            e.aName = "Leaf Zone 2";
            e.ePrepTime = 6; // 6 = 6 ms

            e.pSpawnRectX = CTMain.graphics.GraphicsDevice.Viewport.Width + 512;
            e.pSpawnRectY = 128;
            e.ePosition.X = CTMain.TITLESAFEAREA.Center.X - 256;
            e.ePosition.Y = -64;



            e.eRotation = 45;
            e.eEmissionConeDegrees = 0;
            e.eEqualConeEmissionStep = false;

            e.eNoLimit = true;
            e.eEmitting = true;

            e.ParticlesPerEmission = 2;
            e.EmissionsPerSecond = 1;

            e.EmitterLifespanSeconds = 5;

            e.pSpawnType = ParticleSpawnType.Rectangle;
            e.pOrigin = new Vector2(64, 64);

            e.pColor = Color.DarkOrange;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLifespanSeconds = 12;
            e.pFadeOutTimeSeconds = 1;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = -90;
            e.pScale = 1;
            e.pScaleVariance = 50;
            e.pVelocity = 128;

            e.Texture = CTIngame.texLeafPart02;
        }

        public void CreateFX_RainZone()
        {
            // Rain has no ePrepTime and emits eight drops per emission, 64 times a second, at
            // velocity 3600. Drops are solid on 34 of 101 rolls (chance 33), die on contact and
            // use a 2 by 2 custom bounding box.
            ParticleEmitter e = NewEmitter();



            e.aName = "Rain Zone";

            e.pSpawnRectX = CTMain.graphics.GraphicsDevice.Viewport.Width + 416;
            e.pSpawnRectY = 64;
            // Integer division gives the half width. A 1280 viewport gives a strip 1696 wide, X at
            // 432, and a spawn range of -416 to 1279, so the strip reaches 416 past the left edge
            // and stops at the right edge.
            e.ePosition.X = e.pSpawnRectX / 2 - 416;
            e.ePosition.Y = -32;



            e.eRotation = 60;
            e.eEmissionConeDegrees = 0;
            e.eEqualConeEmissionStep = false;

            e.eNoLimit = true;
            e.eEmitting = true;

            e.ParticlesPerEmission = 8;
            e.EmissionsPerSecond = 64;

            e.EmitterLifespanSeconds = 5;


            e.pSpawnType = ParticleSpawnType.Rectangle;
            e.pOrigin = new Vector2(238, 8);

            e.pColor = CTHUD.cWhite;
            e.pCustomBoundingRectangle = new Rectangle(0, 0, 2, 2);
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.Water;
            e.pIsSolid = true;
            e.pSolidChance = 33;
            e.pCollisionChance = 40;
            e.pKillOnContact = true;
            e.pLifespanSeconds = 1;
            e.pFadeOutTimeSeconds = 0.1f;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 1;
            e.pScaleVariance = 75;
            e.pTransparency = 0.36f;
            e.pTransparencyVariance = 25;
            e.pVelocity = 3600;

            e.Texture = CTIngame.texRainPart01;


           
        }

        public ParticleEmitter CreateFX_RainSplash()
        {
            // Returned switched off, with zero velocity and a point spawn. It emits only after
            // eEmitting is set, and each splash appears wherever ePosition is at that time.
            // Transparency varies from 0.375 to 0.615.
            ParticleEmitter e = NewEmitter();


            e.aName = "Rain Splash";
            e.eRotation = 0;
            e.eEmissionConeDegrees = 0;
            e.eEqualConeEmissionStep = false;

            e.eNoLimit = true;
            e.eEmitting = false;

            e.ParticlesPerEmission = 1;
            e.EmissionsPerSecond = 1;

            e.EmitterLifespanSeconds = 5;


            e.pSpawnType = ParticleSpawnType.Point;


            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pKillOnContact = false;
            e.pLifespanSeconds = 0.5f;
            e.pFadeOutTimeSeconds = 0.5f;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 0;
            e.pScale = 1;
            e.pScaleVariance = 25;
            e.pTransparency = 0.5f;
            e.pTransparencyVariance = 25;
            e.pVelocity = 0;

            e.Texture = CTIngame.texWaterSpatter01;

            return e;
        }



        public void CreateFX_FireRadial(LevelObject obj)
        {
            // Five fire particles in an equal-step ring around the object's position, travelling
            // at 800 and living 0.2 seconds.
            ParticleEmitter e = NewEmitter();

            e.aName = "Fire Radial";

            e.ePosition = obj.Position;

            e.eRotation = -90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;
            e.ParticlesPerEmission = 5;
            e.MaxEmissions = 2048;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 1;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 0.2f;
            e.pFadeOutTimeSeconds = 0.1f;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 1;
            e.pVelocity = 800;

            e.Texture = CTIngame.texFirePart01;
        }

        public void CreateFX_ColoredBlockPop(LevelObject obj)
        {
            // Eight particles in an equal-step ring around the object, travelling at 512 for a
            // quarter second, with no fade-out.
            ParticleEmitter e = NewEmitter();

            e.aName = "Colored Block Pop";

            e.ePosition = obj.Position;

            e.eRotation = 0;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 360;
            e.eEqualConeEmissionStep = true;
            e.coneEmissionOffset = 0;
            e.ParticlesPerEmission = 8;
            e.MaxEmissions = 8;
            e.EmissionsPerSecond = 1;
            e.EmitterLifespanSeconds = 0.2f;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 0;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 0.25f;
            e.pFadeOutTimeSeconds = 0;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 1;
            e.pVelocity = 512;

            e.Texture = CTIngame.texColoredBlockPop;
        }
        #endregion
        #region Bosses
        public ParticleEmitter CreateFX_BossFlamethrower(PhysObject obj)
        {
            // Uses the Fireball impact type, so NewParticle gives every flame its own Fire. One
            // particle is emitted 36 times a second through a 15 degree cone, with eNoLimit set.
            // The emitter is returned so the caller can keep hold of it.
            ParticleEmitter e = NewEmitter();

            e.aName = "Boss Flamethrower";

            e.ePosition = obj.Position;

            e.eRotation = -90;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 15;
            e.eEqualConeEmissionStep = false;
            e.coneEmissionOffset = 1;
            e.ParticlesPerEmission = 1;
            e.MaxEmissions = 99999;
            e.EmissionsPerSecond = 36;
            e.EmitterLifespanSeconds = 0.2f;
            e.eNoLimit = true;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.Fireball;
            e.pIsSolid = false;
            e.pLimitBounces = false;
            e.pMaxBouncesX = 0;
            e.pMaxBouncesY = 0;
            e.pBounceAmount = 0.75f;
            e.pLifespanSeconds = 0.36f;
            e.pFadeOutTimeSeconds = 0.05f;
            e.pRandomizeInitRotation = false;
            e.pInheritRotationFromDirection = true;
            e.pScale = 0.5f;
            e.pVelocity = 800;

            e.Texture = CTIngame.texFirePart01;

            return e;
        }

        public ParticleEmitter CreateFX_BossSmoking(BossBot boss)
        {
            // Smoke bound to the boss, spawned in a box one sixteenth of its bounds; a boss 256 by
            // 128 gives a 16 by 8 box. eEmitting is set to false just before the emitter is
            // returned, so the caller decides when smoke starts.
            ParticleEmitter e = NewEmitter();


            e.aName = "Boss Smoking";

            e.ePosition = boss.Position;

            e.eRotation = -90;
            e.eVelocity = Vector2.Zero;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 60;
            e.eEqualConeEmissionStep = false;
            e.Parent = boss;
            e.ParticlesPerEmission = 1;
            e.MaxEmissions = 1024;
            e.EmissionsPerSecond = 4;
            e.EmitterLifespanSeconds = 8;
            e.eNoLimit = true;

            e.pSpawnType = ParticleSpawnType.Rectangle;
            e.pSpawnRectX = (int)boss.BoundingRectangle.Width / 16;
            e.pSpawnRectY = (int)boss.BoundingRectangle.Height / 16;

            e.pDrawSorting = 0.5f;
            e.pColor = CTHUD.cWhite;
            e.pTransparency = 1.0f;
            e.pBoundingRectangleScale = 0.25f;
            e.pGravity = 0;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pLifespanSeconds = 4;
            e.pFadeOutTimeSeconds = 1;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 90;
            e.pScale = 0.75f;
            e.pVelocity = 64;

            e.Texture = CTIngame.texSmokePart01a;
            e.eEmitting = false;
            return e;
        }

        public ParticleEmitter CreateFX_BossDebrisScrews(BossBot boss)
        {
            // Debris that spawns anywhere within the boss's full bounding box, two pieces a second
            // under gravity 900. Each piece is solid on every roll and bounces at most twice per
            // axis. It is returned switched off.
            ParticleEmitter e = NewEmitter();


            e.aName = "Boss Debris Screws";

            e.ePosition = boss.Position;

            e.eRotation = 90;
            e.eVelocity = Vector2.Zero;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 180;
            e.eEqualConeEmissionStep = false;
            e.Parent = boss;
            e.ParticlesPerEmission = 1;
            e.MaxEmissions = 1024;
            e.EmissionsPerSecond = 2;
            e.EmitterLifespanSeconds = 8;
            e.eNoLimit = true;

            e.pSpawnType = ParticleSpawnType.Rectangle;
            e.pSpawnRectX = (int)boss.BoundingRectangle.Width;
            e.pSpawnRectY = (int)boss.BoundingRectangle.Height;

            e.pColor = CTHUD.cWhite;
            e.pTransparency = 1.0f;
            e.pBoundingRectangleScale = 0.25f;
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.None;
            e.pBounceAmount = 0.5f;
            e.pIsSolid = true;
            e.pLimitBounces = true;
            e.pMaxBouncesX = 2;
            e.pMaxBouncesY = 2;
            e.pLifespanSeconds = 3;
            e.pFadeOutTimeSeconds = 0.5f;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 180;
            e.pScale = 1;
            e.pVelocity = 128;
            e.pCollisionChance = 100;
            e.pSolidChance = 100;

            e.Texture = CTIngame.texMachinePart02;
            e.eEmitting = false;
            return e;
        }

        public ParticleEmitter CreateFX_BossDebrisNuts(BossBot boss)
        {
            // Differs from the screw debris only in a scale of 0.75 instead of 1 and the
            // texMachinePart01 texture.
            ParticleEmitter e = NewEmitter();


            e.aName = "Boss Debris Nuts";

            e.ePosition = boss.Position;

            e.eRotation = 90;
            e.eVelocity = Vector2.Zero;
            e.eGravity = 0;
            e.eEmissionConeDegrees = 180;
            e.eEqualConeEmissionStep = false;
            e.Parent = boss;
            e.ParticlesPerEmission = 1;
            e.MaxEmissions = 1024;
            e.EmissionsPerSecond = 2;
            e.EmitterLifespanSeconds = 8;
            e.eNoLimit = true;

            e.pSpawnType = ParticleSpawnType.Rectangle;
            e.pSpawnRectX = (int)boss.BoundingRectangle.Width;
            e.pSpawnRectY = (int)boss.BoundingRectangle.Height;

            e.pColor = CTHUD.cWhite;
            e.pTransparency = 1.0f;
            e.pBoundingRectangleScale = 0.25f;
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.None;
            e.pBounceAmount = 0.5f;
            e.pIsSolid = true;
            e.pLimitBounces = true;
            e.pMaxBouncesX = 2;
            e.pMaxBouncesY = 2;
            e.pLifespanSeconds = 3;
            e.pFadeOutTimeSeconds = 0.5f;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 180;
            e.pScale = 0.75f;
            e.pVelocity = 128;
            e.pCollisionChance = 100;
            e.pSolidChance = 100;

            e.Texture = CTIngame.texMachinePart01;
            e.eEmitting = false;
            return e;
        }

        public void CreateFX_BossBrokenBuzzsaw(BossBot boss)
        {
            // Throws one spinning piece from the position of boss.Attachment at 600, turning 640
            // degrees per second, with a 2 second fade. Its texture is looked up with
            // CTIngame.LevelCurrent's LevelStyle and the index 10, so a current level has to be
            // set.
            ParticleEmitter e = NewEmitter();

            e.aName = "Boss Broken Buzzsaw";

            e.ePosition = boss.Attachment.Position;
            e.eRotation = -90;
            e.eEmissionConeDegrees = 15;
            e.coneEmissionOffset = 0;
            e.eEqualConeEmissionStep = false;
            e.ParticlesPerEmission = 1;
            e.EmissionsPerSecond = 1;
            e.MaxEmissions = 1;
            e.EmitterLifespanSeconds = 5;

            e.pColor = CTHUD.cWhite;
            e.pBoundingRectangleScale = 0.5f;
            e.pGravity = 900;
            e.pImpactType = ParticleImpactType.None;
            e.pIsSolid = false;
            e.pKillOnContact = false;
            e.pLifespanSeconds = 5;
            e.pFadeOutTimeSeconds = 2;
            e.pRandomizeInitRotation = true;
            e.pRotationSpeedSeconds = 640;
            e.pInheritRotationFromDirection = false;
            e.pRotationOffset = 0;
            e.pScale = 1;
            e.pVelocity = 600;

            e.Texture = CTMain.GetTexture(CTIngame.LevelCurrent.LevelStyle, 10);
        }

        #endregion
        #endregion
    }
}
