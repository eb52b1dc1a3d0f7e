/*
 * Simulates one level critter each frame: gravity, ground probing, walking and skidding, reactions
 * to being dragged, burning and shock deaths, fading out and removal. Update drives all of this
 * and reads the flags that Kill and EvaluateCollision set. Collisions with oil drums, spikes and
 * buzzsaws arrive through the collision event and end in Kill. For the most recently flicked
 * critter, Update clones a hidden decoy and steps it ahead over up to 1200 ms of frame time; if
 * the decoy dies, the real critter gets its warning vocal and a predicted time in
 * CountdownToDeath. Deaths are broadcast through one static event shared by all critters.
 */
using System;
using System.Collections.Generic;

#region XNA Framework
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// A physical level object that registers for its own collisions and for flick events when
    /// constructed, so every instance, decoys included, must be detached through Unsubcribe once it
    /// is discarded.
    /// </summary>
    public class Critter : PhysObject
    {
        public delegate void DeathEventHandler(Critter critter, DeathType deathType);
        /// <summary>
        /// Public wrapper over the private static DeathEvent, so one subscription receives the
        /// deaths of every critter, not of a single instance.
        /// </summary>
        public static event DeathEventHandler DeathHandler
        {
            add { DeathEvent += value; }
            remove { DeathEvent -= value; }
        }

        private static Random random = new Random();

        /// <summary>
        /// Set by Kill for every death type except through the decoy path; once true, the walk,
        /// skid and animation logic in Update and every rule in EvaluateCollision stop acting.
        /// </summary>
        public bool Dead;
        /// <summary>
        /// -1 means not fading. Any value of 0 or more is counted up in Update: alpha starts
        /// dropping once it passes TimeBeginFading, and the critter is removed at TimeBeginFading
        /// plus CTIngame.CritterFadeTime.
        /// </summary>
        public float TimeFaded = -1;
        public float TimeBeginFading = 4;

        [System.Xml.Serialization.XmlIgnore]
        public static Critter CritterLastFlicked;
        [System.Xml.Serialization.XmlIgnore]
        public bool isGrounded;
        [System.Xml.Serialization.XmlIgnore]
        private bool wasBeingDragged;
        /// <summary>
        /// Set to 4 when a drag ends and cleared when speed exceeds 96. While positive it freezes
        /// horizontal movement and shows the eyebrows or blinking animation.
        /// </summary>
        private float blinkTimer;
        [System.Xml.Serialization.XmlIgnore]
        public bool IsOiled;
        [System.Xml.Serialization.XmlIgnore]
        public ParticleEmitter OilEmitter;
        [System.Xml.Serialization.XmlIgnore]
        public bool IsOnFire;
        [System.Xml.Serialization.XmlIgnore]
        public Fire Fire;
        /// <summary>
        /// Shared by two effects: it counts burning time up to 4, and it also counts the zapped
        /// pause up to 2.4 before the skull explosion.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private float OnFireTimer;
        [System.Xml.Serialization.XmlIgnore]
        public bool NavigatingSpikes;
        [System.Xml.Serialization.XmlIgnore]
        public int Player_MP;
        /// <summary>
        /// Hidden clone stepped ahead inside Update to test whether the current trajectory ends in
        /// a death; it exists only during that one Update call.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private Critter DecoyCritter;
        [System.Xml.Serialization.XmlIgnore]
        private Critter DecoyParent;
        [System.Xml.Serialization.XmlIgnore]
        public float DecoyCheckTimer;
        /// <summary>
        /// Set only by Kill when the critter is a decoy; Update reads it on the decoy to stop the
        /// lookahead loop.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private bool BreakDecoyChecks;
        [System.Xml.Serialization.XmlIgnore]
        public SoundEffectInstance Vocalization;
        [System.Xml.Serialization.XmlIgnore]
        public VocalsType VocalizationType;
        [System.Xml.Serialization.XmlIgnore]
        public bool IsSkidding;
        private static event DeathEventHandler DeathEvent;
        /// <summary>
        /// Holds the last four BoundingRectangle.Y values. Update uses it to detect a critter that
        /// has come to rest vertically.
        /// </summary>
        private List<int> yCoordList = new List<int>();
        [System.Xml.Serialization.XmlIgnore]
        public PhysObject.CollisionEventHandler eCritterCollision;
        [System.Xml.Serialization.XmlIgnore]
        public CTIngame.FlickEventHandler eCritterFlick;
        /// <summary>
        /// -5 is the idle value. A positive value is the predicted number of seconds until death,
        /// counted down once per frame.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public float CountdownToDeath = -5;

        /// <summary>
        /// Parameterless form leaves BoundingRectangle empty and TextureID at its default. The two
        /// handlers are kept in fields so that Unsubcribe can detach exactly these delegates.
        /// </summary>
        public Critter()
        {
            BoundingRectangle = new Rectangle();
            Type = this.GetType();
            Gravity = 900.0f;
            IsPhysical = true;
            CollisionRules = CollisionRules.Critter;
            DrawOrder = CTIngame.sortCritters;
            Toggleable = true;
            HP = 255;

            LoadAnimations();
            eCritterCollision = new PhysObject.CollisionEventHandler(this.EvaluateCollision);
            CollisionHandler += eCritterCollision;
            eCritterFlick = new CTIngame.FlickEventHandler(this.WasFlicked);
            // FlickHandler is static on CTIngame, so without Unsubcribe every critter ever built,
            // decoys included, would keep receiving flicks.
            CTIngame.FlickHandler += eCritterFlick;
        }
        public Critter(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = this.GetType();
            Gravity = 900.0f;
            IsPhysical = true;
            CollisionRules = CollisionRules.Critter;
            DrawOrder = CTIngame.sortCritters;
            Toggleable = true;
            HP = 255;

            LoadAnimations();
            eCritterCollision = new PhysObject.CollisionEventHandler(this.EvaluateCollision);
            CollisionHandler += eCritterCollision;
            eCritterFlick = new CTIngame.FlickEventHandler(this.WasFlicked);
            CTIngame.FlickHandler += eCritterFlick;
        }

        public override void Unsubcribe()
        {
            CollisionHandler -= eCritterCollision;
            CTIngame.FlickHandler -= eCritterFlick;
        }

        #region Animation Loading
        public void LoadAnimations()
        {
            // Every animation built below shares this 64 by 64 frame. The Inflamed and Zapped
            // cases in Kill widen the frame to 128 and re-center Origin afterwards.
            AnimationFrame.Width = 64;
            AnimationFrame.Height = 64;

            // Idle and Idle01 use the same strip. Idle only acts as a marker that Update replaces
            // at random with one of the three Idle0x variants.
            AnimationList.Add("Idle", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 8, 8, 0));
            AnimationList.Add("Idle01", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 8, 8, 0));
            AnimationList.Add("Idle02", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 8, 8, 576));
            AnimationList.Add("Idle03", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 8, 8, 640));
            AnimationList.Add("Dead", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 1, 1, 64));
            
            AnimationList.Add("Flailing", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 12, 4, 128));

            AnimationList.Add("Annoyed", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 1, 1, 192));
            AnimationList.Add("Blinking", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 8, 8, 256));
            AnimationList.Add("Smug", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 1, 1, 320));
            AnimationList.Add("Eyebrows", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 12, 8, 384));
            AnimationList.Add("Exploded", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 1, 1, 448));
            AnimationList.Add("Inflamed", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 35), 12, 8, 0));
            AnimationList.Add("Zapped", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 37), 12, 8, 0));
            AnimationList.Add("Skull", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 1, 1, 512));

            AnimationCurrent = AnimationList["Idle"];
            AnimationCurrent.Play(true);
        }
        #endregion

        public override LevelObject Clone()
        {
            // Only the rectangle and texture carry over; every runtime state such as velocity,
            // fire, oil or Dead starts fresh.
            return (new Critter(this.BoundingRectangle, this.TextureID));
        }
        public override void Clone(Level level)
        {
            CloneType(new Critter(), level);
        }
        public override void Update(Level curLevel, GameTime gameTime)
        {
            // A critter placed with texture 5 is switched to texture 30 on its first update.
            if (TextureID == 5)
            {
                int rand = random.Next(0, 3);
                rand = 0;
                TextureID = 30 + rand;
            }

            // Critter is falling
            Velocity.Y += Gravity * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;

            HandleCollisions(curLevel, gameTime);
            
            // Probe strip along the bottom edge, with the same X and width as the body. Touching a
            // solid object, or a prison while Captured, counts as standing on ground for this
            // frame.
            GroundBoundingRectangle.X = BoundingRectangle.X;
            GroundBoundingRectangle.Width = BoundingRectangle.Width;
            GroundBoundingRectangle.Y = BoundingRectangle.Bottom;
            // Cleared and recomputed every frame, so ground contact never carries over from a
            // previous frame.
            isGrounded = false;
            foreach (LevelObject o in curLevel.ListAllObjects)
            {
                if (o.IsSolidObject)
                {
                    if (o.CollisionRules == CollisionRules.Solid ||
                        (o.CollisionRules == CollisionRules.Prison && Captured))
                    {
                        if (GroundBoundingRectangle.Intersects(o.BoundingRectangle))
                            isGrounded = true;
                    }
                }
            }

            // First burning frame: builds an invisible, permanent Fire object that follows the
            // critter and starts the radial fire particles.
            if (IsOnFire && Fire == null)
            {
                Fire = new Fire(curLevel, Position);
                Fire.Drawable = false;
                Fire.Scale = 1;
                Fire.Permanent = true;
                CTMain.ParticleManager.CreateFX_FireRadial(this);
            }

            if (IsOnFire && Fire != null)
            {
                Fire.Position = Position;
                if (OnFireTimer < 4)
                    OnFireTimer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                // After about 4 units of burning, switches to texture 36, lowers Bounce and starts
                // the fade, but only if fading has not already begun.
                if (OnFireTimer >= 4 && TimeFaded == -1)
                {
                    TextureID = 36;
                    Bounce = 0.25f;
                    IsOnFire = false;
                    TimeFaded = 0;
                }
            }

            if (Fire != null)
            {
                // Fire size follows the critter's alpha. When the critter has faded to 0, the fire
                // shrinks to nothing and is removed along with it.
                Fire.Scale = Color.A / 255.0f;
                if (Fire.Scale <= 0)
                    Fire.ScheduleRemoval = true;
            }

            // Texture 37 is set only by the Zapped case of Kill. Once OnFireTimer reaches 4 - 1.6
            // = 2.4, the zapped critter explodes into the skull sprite, regains gravity and begins
            // fading.
            if (TextureID == 37 && TimeFaded == -1)
            {
                OnFireTimer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (OnFireTimer >= 4 - 1.6f)
                {
                    Gravity = 900.0f;
                    TimeFaded = 0;
                    CTMain.ParticleManager.CreateFX_DeathExploded(this);
                    TextureID = 30;
                    AnimationCurrent = AnimationList["Skull"];
                    AnimationCurrent.Play();
                    AnimationCurrent.animationFrame.Width = 64;
                    AnimationCurrent.animationFrame.Height = 64;
                    Origin.X = 32;
                    Origin.Y = 32;
                }
            }

            // Runs before the check that freezes X during blinking, so a critter launched fast
            // enough cancels its own blink pause in the same frame.
            if (Velocity.Length() > 96)
                blinkTimer = 0.0f;

            // Walks the emitters backwards and checks the index against the current count again on
            // each pass. When this critter is removed or captured, it schedules the removal of its
            // own unlimited emitters.
            for (int ii = CTMain.ParticleManager.ActiveEmitters - 1; ii >= 0; ii--)
            {
                if (ii < CTMain.ParticleManager.ActiveEmitters)
                {
                    if (CTMain.ParticleManager.ParticleEmitterList[ii].Parent == this &&
                        CTMain.ParticleManager.ParticleEmitterList[ii].eNoLimit)
                    {
                        if (ScheduleRemoval || Captured)
                            CTMain.ParticleManager.ParticleEmitterList[ii].ScheduleRemoval = true;
                    }
                }
            }

            // Trimmed back to four entries. Four equal Y values mean the critter has not moved
            // vertically for four frames.
            yCoordList.Add(BoundingRectangle.Y);
            if (yCoordList.Count > 4)
            {
                yCoordList.RemoveAt(0);
                if (yCoordList[0] == yCoordList[1] &&
                    yCoordList[2] == yCoordList[3] &&
                    yCoordList[1] == yCoordList[2])
                {
                    // Resting on ground, or having last bounced off a surface with normal Y of 1,
                    // and alive: walk or skid.
                    if (isGrounded || LastBounceNormal.Y == 1)
                    {
                        if (!Dead)
                        {
                            // Slow critters are set to walk at 64 toward their current heading, or
                            // toward their facing when X is 0. For example, Velocity.X of -30
                            // becomes -64.
                            if (Velocity.Length() < 512)
                            {
                                if (Velocity.X != 0)
                                    Velocity.X = 64 * Math.Sign(Velocity.X);
                                else
                                    Velocity.X = 64 * (SpriteEffects == SpriteEffects.None ? 1.0f : -1.0f);
                                IsSkidding = false;
                            }
                            else
                            {
                                // Fast critters brake by 1600 per time step against the direction
                                // of motion, and IsSkidding is raised while this lasts.
                                Velocity.X += -1600.0f * Math.Sign(Velocity.X) * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                                IsSkidding = true;
                            }
                        }
                    }
                }
            }

            if (blinkTimer > 0)
                Velocity.X = 0;

            // Drag state is derived from the two CTIngame.lvlDragObject slots each frame; holding
            // neither slot means this critter is not dragged.
            if (CTIngame.lvlDragObject[0] != this &&
                CTIngame.lvlDragObject[1] != this) IsBeingDragged = false;

            // If drag has stopped
            if (!IsBeingDragged && wasBeingDragged)
                blinkTimer = 4;

            if (!Dead)
            {
                // If being dragged and not set to annoyed animation
                if (IsBeingDragged && AnimationCurrent != AnimationList["Annoyed"])
                {
                    AnimationCurrent = AnimationList["Annoyed"];
                    AnimationCurrent.Play();
                    CTMain.Audio.PlayVocals(this, VocalsType.Grabbed);
                }

                // Chooses eyebrows or blinking once at random when the pause starts, then counts
                // blinkTimer down until the idle or flailing logic takes over again.
                if (!IsBeingDragged && blinkTimer > 0)
                {
                    if (AnimationCurrent != AnimationList["Eyebrows"] &&
                        AnimationCurrent != AnimationList["Blinking"])
                    {
                        int rand = CTIngame.Random.Next(0, 2);
                        if (rand == 0)
                            AnimationCurrent = AnimationList["Eyebrows"];
                        else
                            AnimationCurrent = AnimationList["Blinking"];

                        AnimationCurrent.Play();

                    }
                    blinkTimer -= (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                }
                if (!IsBeingDragged && blinkTimer <= 0)
                {
                    // If Critter is grounded, play idle animation
                    if (Velocity.Length() < 256 && isGrounded)
                    {
                        if (AnimationCurrent != AnimationList["Idle01"] &&
                            AnimationCurrent != AnimationList["Idle02"] &&
                            AnimationCurrent != AnimationList["Idle03"])
                        {
                            AnimationCurrent = AnimationList["Idle"];
                            AnimationCurrent.Play(true);
                        }
                    }
                    else
                    {
                        // Set to flailing animation
                        if (AnimationCurrent != AnimationList["Flailing"])
                        {
                            AnimationCurrent = AnimationList["Flailing"];
                            AnimationCurrent.Play();
                        }
                    }
                }
            }

            // Resolves the Idle marker into Idle01, Idle02 or Idle03 with equal chance. This also
            // runs for dead critters.
            if (AnimationCurrent == AnimationList["Idle"])
            {
                int rand = CTIngame.Random.Next(0, 3);
                if (rand == 0) AnimationCurrent = AnimationList["Idle01"];
                else if (rand == 1) AnimationCurrent = AnimationList["Idle02"];
                else if (rand == 2) AnimationCurrent = AnimationList["Idle03"];
                AnimationCurrent.Play(true);
            }

            // Holds a zapped critter in place until the skull explosion above restores gravity.
            if (TextureID == 37)
            {
                Velocity.X = 0;
                Velocity.Y = 0;
            }

            if (TimeFaded >= 0)
            {
                TimeFaded += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                // Linear fade. At the midpoint of CritterFadeTime past TimeBeginFading, alpha is
                // 255 - 127.5, stored as 127. The clamp keeps the byte in the range 0 to 255.
                if (TimeFaded >= TimeBeginFading)
                    Color.A = (byte)MathHelper.Clamp(255 -
                        (255 * ((TimeFaded - TimeBeginFading) / CTIngame.CritterFadeTime)), 0, 255);
            }
            if (TimeFaded >= CTIngame.CritterFadeTime + TimeBeginFading)
                ScheduleRemoval = true;

            if (AnimationCurrent != null)
                AnimationCurrent.Update(gameTime);

            // The release vocal plays only when the critter is let go while standing on ground.
            // wasBeingDragged is updated afterwards so that the next frame can detect the release
            // edge.
            if (!IsBeingDragged && wasBeingDragged && isGrounded)
                CTMain.Audio.PlayVocals(this, VocalsType.Ungrabbed);

            if (IsBeingDragged) wasBeingDragged = true;
            else wasBeingDragged = false;

            // The steps below are fall prediction. It is skipped in multiplayer, for dead or
            // captured critters, and for decoys, so a decoy never spawns decoys of its own.
            if (curLevel.RulesetType == RulesetType.Multiplayer || Dead || IsDecoyCritter || Captured) return;

            if (CountdownToDeath == -5 && CritterLastFlicked == this && !isGrounded)
                DecoyCheckTimer += (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;

            // Starts a prediction when the timer reaches 0.5 and no countdown is running.
            // WasFlicked sets the timer to exactly 0.5, so a flick triggers one on the next
            // Update.
            if (DecoyCheckTimer >= 0.5f && CountdownToDeath == -5)
            {
                // The decoy copies position, velocity, gravity and ground state, so its Update
                // calls follow the same path the real critter would take.
                DecoyCritter = new Critter(BoundingRectangle, TextureID);
                DecoyCritter.IsDecoyCritter = true;
                DecoyCritter.isGrounded = isGrounded;
                DecoyCritter.Velocity.X = Velocity.X;
                DecoyCritter.Velocity.Y = Velocity.Y;
                DecoyCritter.Position = this.Position;
                DecoyCritter.Gravity = Gravity;
                DecoyCheckTimer = 0;
            }

            if (DecoyCritter != null)
            {
                DecoyCritter.UniqueID = CTIngame.Random.Next(2000, 8000);
                DecoyCritter.DecoyParent = this;
                // Steps the decoy through 1200 ms worth of current frames. At 16 ms per frame,
                // that is up to 75 iterations.
                for (int ii = 0; ii < 1200 / (float)gameTime.ElapsedGameTime.Milliseconds; ii++)
                {
                    if (DecoyCritter != null)
                    {
                        // Re-applied before every step: the decoy mirrors the parent's blink
                        // freeze, and clearing fire keeps its Update from building a Fire object.
                        DecoyCritter.blinkTimer = blinkTimer;
                        DecoyCritter.IsOiled = false;
                        DecoyCritter.IsOnFire = false;
                        DecoyCritter.Fire = null;
                        DecoyCritter.Visible = false;
                        DecoyCritter.Update(curLevel, gameTime);
                    }
                    if (DecoyCritter != null && DecoyCritter.BreakDecoyChecks)
                    {
                        // Predicted time to death, in seconds. At 16 ms frames, a decoy that dies
                        // on iteration 30 gives 16 * 30 * 0.001 = 0.48.
                        CountdownToDeath = gameTime.ElapsedGameTime.Milliseconds * ii * 0.001f;
                        break;
                    }
                }
                if (DecoyCritter != null)
                {
                    // Detaches the decoy from its collision handler and from the static flick
                    // event before it is dropped.
                    DecoyCritter.Unsubcribe();
                    DecoyCritter = null;
                }
            }

            // Counts the prediction down in real seconds. Reaching 0 or below resets it to the
            // idle value -5, which allows a new prediction.
            if (!Dead && CountdownToDeath > -5)
                CountdownToDeath -= (float)gameTime.ElapsedGameTime.Milliseconds * 0.001f;

            if (CountdownToDeath <= 0)
                CountdownToDeath = -5;
        }

        /// <summary>
        /// Called for every flick on every subscribed critter; only the critter that was flicked
        /// records itself, and player index i, and arms an immediate prediction.
        /// </summary>
        public void WasFlicked(PhysObject p, int i)
        {
            if (this == p)
            {
                CritterLastFlicked = this;
                PlayerLastFlicked = i;
                DecoyCheckTimer = 0.5f;
            }
        }

        /// <summary>
        /// Plays the about-to-die vocal unless the critter is burning, then raises the death event
        /// with DeathType.Fell. It sets no Dead flag and no animation.
        /// </summary>
        public void NotifyOfFall()
        {
            if (!IsOnFire)
                CTMain.Audio.PlayVocals(this, VocalsType.AboutToDie);


            if (DeathEvent != null)
                DeathEvent(this, DeathType.Fell);
        }

        /// <summary>
        /// Drag slots are released and the death event is raised before the decoy check, so these
        /// steps also happen when a decoy dies.
        /// </summary>
        public void Kill(DeathType deathType, LevelObject obj)
        {
            AnimationCurrent = AnimationList["Dead"];
            AnimationCurrent.Play();
            DrawOrder = CTIngame.sortDeadCritters;
            Color = CTHUD.cWhite;

            if (this == CTIngame.lvlDragObject[0])
                CTIngame.lvlDragObject[0] = null;
            if (this == CTIngame.lvlDragObject[1])
                CTIngame.lvlDragObject[1] = null;

            if (OilEmitter != null) OilEmitter.ScheduleRemoval = true;

            if (DeathEvent != null)
                DeathEvent(this, deathType);

            if (CTIngame.LevelCurrent.RulesetType == RulesetType.Multiplayer)
            {
                // In multiplayer, a dying critter owned by player 1 credits player 2's saves, and
                // the reverse for player 2. Any other owner value credits nothing.
                if (Player_MP == 1)
                    CTIngame.LevelCurrent.Ruleset.Tracker_P2Saves += 1;
                else if (Player_MP == 2)
                    CTIngame.LevelCurrent.Ruleset.Tracker_P1Saves += 1;
            }

            // A decoy death only warns its parent: the parent's vocal restarts as AboutToDie, and
            // the lookahead loop in the parent's Update stops. Nothing below runs for decoys.
            if (IsDecoyCritter)
            {
                if (!Dead && DecoyParent.Vocalization != null)
                    DecoyParent.Vocalization.Stop();
                
                if (!Dead)
                    CTMain.Audio.PlayVocals(DecoyParent, VocalsType.AboutToDie);
                BreakDecoyChecks = true;
                return;
            }

            if (Vocalization != null)
                Vocalization.Stop();

            // The global death total counts only single-player deaths on levels that are not
            // special.
            if (CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.RulesetType == RulesetType.Singleplayer && !CTIngame.LevelCurrent.SpecialLevel)
                CTIngame.TotalDeadCritters++;

            CritterDeadCheck = true;

            switch (deathType)
            {
                case DeathType.Burned:
                    Dead = true;
                    IsOnFire = true;
                    CTMain.Audio.PlayVocals(this, VocalsType.OnFire);

                    CTMain.Audio.PlaySound(AudioManager.sndIgnite);
                    TextureID = 35;
                    AnimationCurrent = AnimationList["Inflamed"];
                    AnimationCurrent.Play(true);
                    AnimationCurrent.animationFrame.Width = 128;
                    AnimationCurrent.animationFrame.Height = 128;
                    Origin.X = 64;
                    Origin.Y = 64;

                    // A grounded burning critter is launched upward at 640. If standing still, it
                    // is sent left or right at 64 with a matching facing, chosen at random.
                    if (isGrounded)
                    {
                        Velocity.Y = -64 * 10;
                        if (Velocity.X == 0)
                        {
                            int rand = CTIngame.Random.Next(0, 2);
                            if (rand == 0)
                            {
                                SpriteEffects = SpriteEffects.None;
                                Velocity.X = 64;
                            }
                            else
                            {
                                SpriteEffects = SpriteEffects.FlipHorizontally;
                                Velocity.X = -64;
                            }
                        }
                    }

                    if (CTMain.PlayerInfo.DeathRumble)
                        Rumble.Vibrate(0.25f, 0.5f, 0.1f, 0f, 0f);

                    break;

                // Gravity and velocity are zeroed, so the critter hangs in place. Update later
                // turns texture 37 into the skull explosion.
                case DeathType.Zapped:
                    Dead = true;
                    Gravity = 0;
                    Velocity = Vector2.Zero;
                    TextureID = 37;
                    AnimationCurrent = AnimationList["Zapped"];
                    AnimationCurrent.Play();
                    AnimationCurrent.animationFrame.Width = 128;
                    AnimationCurrent.animationFrame.Height = 128;
                    Origin.X = 64;
                    Origin.Y = 64;
                    Color = CTHUD.cWhite;
                    CTMain.Audio.PlaySound(AudioManager.sndDeathShocked);
                    if (CTMain.PlayerInfo.DeathRumble)
                        Rumble.Vibrate(1.5f, 0.1f, 0.5f, 0.1f, 0.5f);
                    break;

                case DeathType.Impaled:
                    Dead = true;
                    TimeFaded = 0;
                    // The speed is redirected straight down. For example, (300, 400) becomes (0,
                    // 500). obj must be the spikes object, because the decals use its Y.
                    Velocity.Y = Velocity.Length();
                    Velocity.X = 0;
                    Bounce = 0;
                    CTMain.ParticleManager.CreateFX_DeathSpikes(this);
                    DecalManager.AddDecal(new Vector2(Position.X, obj.Position.Y), CTIngame.texBloodSpatter01, DecalType.Blood);
                    DecalManager.AddDecal(new Vector2(Position.X, obj.Position.Y + 32), CTIngame.texBloodSpatter01, DecalType.Blood);

                    CTMain.Audio.PlaySound(AudioManager.sndDeathSplat1);

                    if (CTMain.PlayerInfo.DeathRumble)
                        Rumble.Vibrate(0.2f, 0.5f, 0.5f, 0.25f, 0.25f);
                    break;

                case DeathType.Chopped:
                case DeathType.Shredded:
                    Dead = true;
                    // Sets TimeFaded straight to the removal threshold, so the next Update
                    // schedules removal and the particle effects stand in for the body.
                    TimeFaded = CTIngame.CritterFadeTime + TimeBeginFading;
                    if (deathType == DeathType.Chopped)
                    {
                        CTMain.ParticleManager.CreateFX_DeathBloodRadial(this);
                        CTMain.ParticleManager.CreateFX_DeathChopped(this);

                        CTMain.Audio.PlaySound(AudioManager.sndBuzzsaw);

                        if (CTMain.PlayerInfo.DeathRumble)
                            Rumble.Vibrate(0.5f, 0.15f, 0.4f, 0.05f, 0.1f);
                    }
                    else if (deathType == DeathType.Shredded)
                    {
                        CTMain.ParticleManager.CreateFX_DeathShredding(this);

                        if (CTMain.PlayerInfo.DeathRumble)
                            Rumble.Vibrate(0.5f, 0.2f, 0.75f, 0.1f, 0.25f);
                    }
                    break;

                case DeathType.Exploded:
                    Dead = true;
                    TimeFaded = 0;
                    // Same straight-down velocity redirect as impalement, combined with the
                    // explosion particles. Fading starts immediately.
                    Velocity.Y = Velocity.Length();
                    Velocity.X = 0;
                    Bounce = 0;
                    AnimationCurrent = AnimationList["Exploded"];
                    AnimationCurrent.Play();
                    CTMain.ParticleManager.CreateFX_DeathExploded(this);
                    CTMain.ParticleManager.CreateFX_DeathExplodeyBits(this);

                    break;
            }
        }

        /// <summary>
        /// Each rule acts only when this critter is the moving collider and is still alive.
        /// </summary>
        public void EvaluateCollision(PhysObject collider, LevelObject collidee, Vector2 normal)
        {
            // Critter "oiled" implementation
            if (collider == this && !Dead && collidee.Type == typeof(Oildrum) &&
                this.Color != CTHUD.cBlack)
            {
                this.Color = CTHUD.cBlack;
                if (!IsDecoyCritter)
                {
                    OilEmitter = CTMain.ParticleManager.CreateFX_OilAnimal(this);
                    IsOiled = true;
                }
            }

            if (collider == this && !Dead &&
                collidee.Type == typeof(Spikes))
            {
                this.Kill(DeathType.Impaled, collidee);
            }

            // A saw whose Chops flag is set shreds the critter; otherwise it chops. Only a real
            // critter's death changes the saw's texture to 44.
            if (collider == this && !Dead &&
                collidee.Type == typeof(Buzzsaw))
            {
                Buzzsaw buzz = (Buzzsaw)collidee;
                if (buzz.Chops)
                    this.Kill(DeathType.Shredded, null);
                else
                    this.Kill(DeathType.Chopped, null);
                if (!this.IsDecoyCritter)
                    collidee.TextureID = 44;
            }
        }
    }
}
