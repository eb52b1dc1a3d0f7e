/*
 * Drives a boss enemy from its entry to its death, in one of six variants chosen by BossType. The
 * first Update runs Setup, which records the placed position as the rest height, lifts the boss
 * above the screen and builds its emitters, voice line and attachment. Every Update then applies
 * gravity and collisions, sets animation, facing and stun, manages the voice, and hands off to the
 * variant's own update. TakeDamage lowers HP behind a stun window and calls Kill at zero, which
 * launches the boss; EvaluateCollision, hooked up by both constructors, removes it when it then
 * hits something solid. ActiveBot and ThreatHasLooped are static and shared by all instances.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Screen = Microsoft.Xna.Framework.Rectangle;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Of the fields declared here, only BossType lacks XmlIgnoreAttribute, so it is the one field
    /// of this class that an XmlSerializer writes and reads. The rest is runtime state, set in
    /// Setup or during Update.
    /// </summary>
    public class BossBot : PhysObject
    {
        //Vars
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public static int NumberOfTypes = 6;

        //For Fourth Stages
        public BossBotType BossType;

        //Attachment
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public LevelObject Attachment;
        /// <summary>
        /// Offset from Position at which the Zapper and Flamethrower attachments are placed.
        /// Rampaging reuses its Y as the sliding coordinate on the shield spectrum, and its X as
        /// the growing death scale.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private Vector2 AttachmentOffset = Vector2.Zero;
        /// <summary>
        /// Angle in radians of the Buzzsaw's orbit. It grows every frame and is never wrapped; only
        /// its cosine and sine are used.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private float AttachmentRotation = 0;
        /// <summary>
        /// Reused per variant: the Buzzsaw's orbit direction, the Flamethrower's remembered target
        /// point, and for Rampaging the death spin angle (X) and the death timer (Y). It starts at
        /// (1,1).
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private Vector2 AttachmentProjection = Vector2.One;

        //Fourth Stage Vars
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public float StunTimer = 0;
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public float StunThreshold = 2;
        //Others for Fourth Stage
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private float AttackTimer = 0; //for attack loop
        /// <summary>
        /// Timer value that an attack waits for: 5 for Timebombs, 4 for Flamethrower, and 0
        /// otherwise.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private float AttackTreshold = 0;
        /// <summary>
        /// Used by the Drill alone. It is true from the moment the boss drops toward a critter
        /// until it is back at rest height, and it blocks patrol and new drops meanwhile.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private bool Attacking = false;
        /// <summary>
        /// Set once the first descent reaches rest height. Drill, Buzzsaw and Rampaging gate their
        /// entry descent on it, so later height changes fall to their other branches.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private bool DoneEntering = false;
        /// <summary>
        /// Guards the one-time Setup call at the top of Update.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private bool DoneSetup = false;


        //Particles
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public ParticleEmitter SmokeEmitter;
        /// <summary>
        /// The screw and nut debris emitters are switched on and off together in Update.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public ParticleEmitter DebrisEmitterScrews;
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public ParticleEmitter DebrisEmitterNuts;

        //Others
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public bool Dying = false;
        /// <summary>
        /// Recomputed each frame by the Buzzsaw while it is above rest height and unstunned.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private bool InFanZone = false;
        /// <summary>
        /// Rest height the boss descends to, taken from the placed Position by Setup. Most branches
        /// compare Position.Y with it for exact equality, which is why every descent snaps Position
        /// onto it rather than stopping near it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public Vector2 StoredPosition = Vector2.Zero; //for animation

        /// <summary>
        /// Fire emitter, created only for the Flamethrower; UpdateFlamethrower switches it on and
        /// off from AttackTimer.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public ParticleEmitter Emitter;
        /// <summary>
        /// Unit direction vector: the Flamethrower's aim toward its target, or Rampaging's travel
        /// direction, which EvaluateCollision turns on each wall hit.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private Vector2 ComputeVector = Vector2.Zero;
        /// <summary>
        /// Raised by Update when the sprite flips. It is cleared at the end of UpdateFlamethrower,
        /// its only reader, so for that variant it lasts one frame.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private bool JustChangedDirection = false;
        /// <summary>
        /// Position where the Drill last started a drop. A new drop needs the boss to be at least
        /// 32 away from it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public Vector2 LastAttackPos = Vector2.Zero;
        /// <summary>
        /// Together with clickStage, this times the two-click lighter sound that the Flamethrower
        /// plays while it is not firing.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private float clickTimer = 0;
        /// <summary>
        /// At stage 0 it waits 2.5 before the first click; at stage 1 it waits 0.25 before the
        /// second.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private int clickStage = 0;

        //Sounds
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public SoundEffectInstance vocThreat;
        /// <summary>
        /// Seconds before the voice line may start. It counts down with real milliseconds times
        /// 0.001, and only while the pause box is hidden.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private float DelayBeforeVocalThreat = 0;
        /// <summary>
        /// Points to whichever instance last ran Setup, so a later boss replaces an earlier one.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public static BossBot ActiveBot; //there should only be one, right?
        /// <summary>
        /// Because it is static, once any boss has played its voice line, a boss whose
        /// ThreatIsLooped is false will not start its own again.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public static bool ThreatHasLooped = false;

        /// <summary>
        /// Kept so that Unsubcribe can remove the same delegate instance the constructors added.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private PhysObject.CollisionEventHandler eBotCollision;

        /// <summary>
        /// Vertical speed per scaled tick for descents and for the Drill's climb back up. Rampaging
        /// raises it to 192 in Setup.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public Vector2 DescendSpeed = new Vector2(0, 128);

        /// <summary>
        /// One-pixel buffer and one-pixel source rectangle used to read the shield color from the
        /// spectrum texture; the rectangle's X moves each frame.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private Color[] shieldColor = new Color[1];
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private Rectangle shieldRectangle = new Rectangle(0, 0, 1, 1);
        /// <summary>
        /// False only for Rampaging, whose voice line then plays at most once, as governed by
        /// ThreatHasLooped.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        private bool ThreatIsLooped = true;

        //ctor
        public BossBot()
        {
            //Standard: Almost uncontrollable
            BoundingRectangle = new Rectangle();
            Type = this.GetType();
            // Setup sets Gravity to 0 in each of the six variant branches, so this pull acts only
            // until the first Update. Drill drops and Kill later set their own values.
            Gravity = 900;
            IsPhysical = true;
            CollisionRules = CollisionRules.Critter; //it plays nice with everyone
            DrawOrder = CTIngame.sortCritters; //now seen over spikeballs, above spikes
            Toggleable = true;
            // Three hits kill the boss. Patrol speed, saw spin and bomb count all scale with 3 -
            // HP.
            HP = 3;

            // The center of a 256 by 256 frame, so Position marks the middle of the sprite.
            Origin = new Vector2(128, 128);
            Scale = 1f;

            // The animations must exist before Update, which looks them up in AnimationList by
            // name every frame.
            LoadAnimations();
            eBotCollision = new PhysObject.CollisionEventHandler(EvaluateCollision);
            CollisionHandler += eBotCollision;
        }

        //ctor for level loading
        public BossBot(Rectangle boundingRectangle, int texID)
        {
            //Standard: Almost uncontrollable
            BoundingRectangle = boundingRectangle;
            // Same defaults as the parameterless constructor, but this one also keeps the given
            // bounds and texture, which Clone() passes back in.
            TextureID = texID;
            Type = this.GetType();
            Gravity = 900;
            IsPhysical = true;
            CollisionRules = CollisionRules.Critter; //it plays nice with everyone
            DrawOrder = CTIngame.sortCritters; //now seen over spikeballs, above spikes
            Toggleable = true;
            HP = 3;

            Origin = new Vector2(128, 128);
            Scale = 1f;

            LoadAnimations();
            eBotCollision = new PhysObject.CollisionEventHandler(EvaluateCollision);
            CollisionHandler += eBotCollision;
        }

        public override void Unsubcribe()
        {
            // Detaches the same delegate instance that both constructors attached.
            CollisionHandler -= eBotCollision;
        }

        public void LoadAnimations()
        {
            // All three animations cut 256 by 256 frames from texture 48 of the Debug style.
            AnimationFrame.Width = 256;
            AnimationFrame.Height = 256;

            AnimationList.Add("Idle", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 48), 4, 4, 0));
            AnimationList.Add("Hurt", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 48), 1, 1, 256));
            AnimationList.Add("Entry", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 48), 1, 1, 512));

            // Idle is the starting animation; Update and the variant updates switch among the
            // three by name.
            AnimationCurrent = AnimationList["Idle"];
            AnimationCurrent.Play();
        }


        public override LevelObject Clone()
        {
            // Copies only the bounds and texture. BossType stays at its default, and Setup runs
            // again on the copy's first Update.
            return new BossBot(BoundingRectangle, TextureID);
        }

        public override void Clone(Level level)
        {
            CloneType(new BossBot(), level);
        }

        public override void Update(Level curLevel, GameTime gameTime)
        {
            //one time setup moved from const 
            if (!DoneSetup)
            {
                // Setup reads Position and BossType, so running it on the first Update uses the
                // values the object holds by then rather than those at construction.
                Setup();
                ActiveBot = this;
                DoneSetup = true;
            }
            // Gravity accumulates into Velocity.Y before collisions are handled. The variant
            // update at the end of this method often overwrites Velocity anyway.
            Velocity.Y += Gravity * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            HandleCollisions(curLevel, gameTime);
            AnimationCurrent.Update(gameTime);

            // Dying and stun both show Hurt. The return to Idle waits until the boss is back at
            // rest height, so Entry stays on through a descent.
            if (Dying)
            {
                AnimationCurrent = AnimationList["Hurt"];
                AnimationCurrent.Play();
            }

            if (StunTimer > 0)
            {
                AnimationCurrent = AnimationList["Hurt"];
                AnimationCurrent.Play();
            }
            else if (AnimationCurrent != AnimationList["Idle"] && Position.Y == StoredPosition.Y)
            {
                AnimationCurrent = AnimationList["Idle"];
                AnimationCurrent.Play();
            }

            // Moving left clears the flip and moving right sets it; zero X velocity leaves the
            // facing as it is. Each change raises JustChangedDirection for the Flamethrower.
            if (Math.Sign(Velocity.X) == -1 && SpriteEffects == SpriteEffects.FlipHorizontally)
            {
                SpriteEffects = SpriteEffects.None;
                JustChangedDirection = true;
            }
            if (Math.Sign(Velocity.X) == 1 && SpriteEffects == SpriteEffects.None)
            {
                SpriteEffects = SpriteEffects.FlipHorizontally;
                JustChangedDirection = true;
            }
            // The stun counts down by scaled time and is clamped at 0. TakeDamage and the patrol
            // code test StunTimer == 0 exactly, so a small negative remainder would otherwise
            // block further damage for good.
            if (StunTimer >= 0) { StunTimer -= gameTime.ElapsedGameTime.Milliseconds * CTMain.GT; }
            if (StunTimer < 0) { StunTimer = 0; }

            // Debris sprays during the first half of a 2-long stun (while it is above 1) and
            // constantly once HP is below 2. Rampaging's 0.5 stun never exceeds 1, so its debris
            // comes only from low HP.
            if (StunTimer > 1 || HP < 2)
            {
                DebrisEmitterNuts.eEmitting = true;
                DebrisEmitterScrews.eEmitting = true;
            }
            else
            {
                DebrisEmitterNuts.eEmitting = false;
                DebrisEmitterScrews.eEmitting = false;
            }

            #region Sound pack
            // The voice follows the pause box: it is paused while the box is shown and resumed
            // once the box is hidden.
            if (CTIngame.mboxPause.Visible && vocThreat.State == SoundState.Playing)
            {
                vocThreat.Pause();
            }
            else if (!CTIngame.mboxPause.Visible & vocThreat.State == SoundState.Paused)
            {
                vocThreat.Play();
            }
            //Reduce threat voice delay
            if (DelayBeforeVocalThreat > 0 && !CTIngame.mboxPause.Visible)
            {
                DelayBeforeVocalThreat -= gameTime.ElapsedGameTime.Milliseconds * 0.001f;
            }
            //Play threat voice
            if (DelayBeforeVocalThreat <= 0 && StunTimer <= 0 && vocThreat != null)
            {
                if (vocThreat.State == SoundState.Stopped || vocThreat.State == SoundState.Paused)
                {
                    if (ThreatIsLooped || (!ThreatIsLooped && !ThreatHasLooped))
                    {
                        if (!CTIngame.mboxPause.Visible)
                        {
                            vocThreat.Play();
                            ThreatHasLooped = true;
                        }
                    }
                }
            }
            //Shut Voices Down
            if (vocThreat != null && DelayBeforeVocalThreat <= 0)
            {
                // Any of these conditions ends the line at once. Since a stun also blocks the
                // replay above, a stunned boss stays quiet until the stun ends.
                if (CTIngame.EndLevelCheck == true || CTIngame.msgResetLevel.Visible == true || this.ScheduleRemoval == true || Dying == true || StunTimer > 0)
                {
                    vocThreat.Stop();
                }
            }
            #endregion

            // Exactly one variant update runs per frame. A BossType outside these six gets only
            // the shared logic above.
            if (BossType == BossBotType.Timebombs)
            {
                UpdateTimebomb(curLevel, gameTime);
            }
            else if (BossType == BossBotType.Drill)
            {
                UpdateDrill(curLevel, gameTime);
            }
            else if (BossType == BossBotType.Buzzsaw)
            {
                UpdateBuzzsaw(curLevel, gameTime);
            }
            else if (BossType == BossBotType.Zapper)
            {
                UpdateZapper(curLevel, gameTime);
            }
            else if (BossType == BossBotType.Flamethrower)
            {
                UpdateFlamethrower(curLevel, gameTime);
            }
            else if (BossType == BossBotType.Rampaging)
            {
                UpdateRampaging(curLevel, gameTime);
            }
        }

        private void UpdateTimebomb(Level curLevel, GameTime gameTime)
        {
            //Fourth Stage 1
            if (!Dying && Position.Y == StoredPosition.Y)  //not flying around
            {
                // At rest height and unstunned, the boss keeps its direction but takes its speed
                // from HP: 128 at 3 HP, 160 at 2 HP, 192 at 1 HP. A stun freezes it in place.
                if (StunTimer == 0)
                {
                    //nothing else is reading what the boss is doing, so let's just fix it
                    if (Velocity.X == 0 && Velocity.Y == 0)
                    {
                        // Normalizing a zero vector has no direction, so a stopped boss first gets
                        // a unit X from its facing; an unflipped sprite gives +1.
                        Velocity.X = SpriteEffects == SpriteEffects.None ? 1 : -1;
                    }
                    Velocity = Vector2.Normalize(Velocity) * (128 + 32 * (3 - HP));
                }
                else
                {
                    Velocity.X = 0;
                    Velocity.Y = 0;
                }
            }
            // Any height other than rest height, including the start above the screen, makes the
            // boss slide straight down at DescendSpeed with the Entry animation. An overshoot
            // snaps it onto StoredPosition so the equality tests elsewhere pass.
            if (Position.Y != StoredPosition.Y && !Dying)  //descend
            {
                if (AnimationCurrent != AnimationList["Entry"])
                {
                    AnimationCurrent = AnimationList["Entry"];
                    AnimationCurrent.Play();
                }
                Velocity.X = 0;
                Velocity.Y = 0;
                Position += DescendSpeed * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (Position.Y > StoredPosition.Y)
                {
                    Position = StoredPosition;
                }
            }
            // Volleys fire only while the boss rests. Attack sets AttackTimer to -5, so with a
            // threshold of 5 the first volley waits 5 and each later one waits 10.
            if (!Dying && Position.Y == StoredPosition.Y) //only if it's not flying around, not dying, and not recalling
            {
                AttackTimer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (AttackTimer >= AttackTreshold)
                {
                    Attack(curLevel);
                }
            }
        }

        private void UpdateDrill(Level curLevel, GameTime gameTime)
        {
            //Fourth Stage 2
            if (!Dying && !Attacking && Position.Y == StoredPosition.Y)  //not flying around
            {
                if (StunTimer == 0)
                {
                    //nothing else is reading what the boss is doing, so let's just fix it
                    if (Velocity.X == 0 && Velocity.Y == 0)
                    {
                        Velocity.X = SpriteEffects == SpriteEffects.None ? 1 : -1;
                    }
                    Velocity = Vector2.Normalize(Velocity) * (128 + 32 * (3 - HP));
                }
                else
                {
                    Velocity.X = 0;
                    Velocity.Y = 0;
                }
            }
            // Unlike Timebombs, this descent applies only before the first arrival, because the
            // drill's own drop and climb take the boss below rest height.
            if (Position.Y != StoredPosition.Y && !Dying && DoneEntering == false)  //descend
            {
                if (AnimationCurrent != AnimationList["Entry"])
                {
                    AnimationCurrent = AnimationList["Entry"];
                    AnimationCurrent.Play();
                }
                Velocity.X = 0;
                Velocity.Y = 0;
                Position += DescendSpeed * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (Position.Y > StoredPosition.Y)
                {
                    Position = StoredPosition;
                    DoneEntering = true;
                }
            }
            // Any Critter whose center X lies inside the drill's horizontal bounds triggers a
            // drop, provided the boss has moved at least 32 from its last drop point, so it does
            // not drill the same spot over and over. Example: drill bounds from X 400 to 464 and a
            // critter centered at 430 start a drop.
            if (!Dying && !Attacking && Position.Y == StoredPosition.Y && Vector2.Distance(LastAttackPos, Position) >= 32) //only if it's not flying around, not dying, and not recalling
            {
                foreach (LevelObject lvlobj in curLevel.ListAllObjects)
                {
                    if (lvlobj.Type == typeof(Critter) && lvlobj.BoundingRectangle.Center.X > Attachment.BoundingRectangle.X && lvlobj.BoundingRectangle.Center.X < Attachment.BoundingRectangle.Right)
                    {
                        LastAttackPos = Position;
                        Attacking = true;
                        Gravity = 900;
                        // Drops at 512 downward with gravity restored to 900, and plays the drill
                        // sound.
                        Velocity = new Vector2(0, 512);
                        CTMain.Audio.PlaySound(AudioManager.sndDrill);
                    }
                }
            }
            // The climb starts only once something turns the vertical velocity upward while the
            // boss is below rest height. Velocity.Y is then pinned at -1 so this branch runs again
            // each frame, until the boss passes rest height; there it is snapped back, stopped,
            // and the attack ends.
            if (!Dying && Attacking && Velocity.Y < 0 && Position.Y > StoredPosition.Y)  //bring back up
            {
                Gravity = 0;
                Velocity.Y = -1;
                Position -= DescendSpeed * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (Position.Y <= StoredPosition.Y)
                {
                    Position = new Vector2(Position.X, StoredPosition.Y);
                    Velocity.X = 0;
                    Velocity.Y = 0;
                    Attacking = false;
                }
            }
        }

        private void UpdateBuzzsaw(Level curLevel, GameTime gameTime)
        {
            //Update positions
            if (Attachment != null)
            {
                // The saw circles the boss with its angle growing by 180, 270 or 360 degrees per
                // scaled tick at 3, 2 or 1 HP.
                AttachmentRotation += MathHelper.ToRadians(180 + (90 * (3 - HP))) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;

                AttachmentProjection.X = (float)Math.Cos(AttachmentRotation);
                AttachmentProjection.Y = (float)Math.Sin(AttachmentRotation);

                Attachment.Position = Position;
                // Cosine and sine already form a unit vector, so the saw sits 128 from Position
                // along the orbit angle; at angle 0 it is 128 to the right.
                Attachment.Position += Vector2.Normalize(AttachmentProjection) * 128;
            }
            //Fourth Stage 3
            if (!Dying && Position.Y == StoredPosition.Y)  //not flying around
            {
                if (StunTimer == 0)
                {
                    //nothing else is reading what the boss is doing, so let's just fix it
                    if (Velocity.X == 0 && Velocity.Y == 0)
                    {
                        Velocity.X = SpriteEffects == SpriteEffects.None ? 1 : -1;
                    }
                    Velocity = Vector2.Normalize(Velocity) * (128 + 32 * (3 - HP));
                }
                else
                {
                    Velocity.X = 0;
                    Velocity.Y = 0;
                }
            }
            if (Position.Y != StoredPosition.Y && !Dying && DoneEntering == false)  //descend
            {
                if (AnimationCurrent != AnimationList["Entry"])
                {
                    AnimationCurrent = AnimationList["Entry"];
                    AnimationCurrent.Play();
                }
                Velocity.X = 0;
                Velocity.Y = 0;
                Position += DescendSpeed * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (Position.Y > StoredPosition.Y)
                {
                    Position = StoredPosition;
                    DoneEntering = true;
                    //Sets Initial X Speed, fixes mirrored badness
                    foreach (LevelObject lvlobj in curLevel.ListAllObjects)
                    {
                        if (lvlobj.Type == typeof(Critter))
                        {
                            if (lvlobj.Position.X > Position.X)
                            {
                                Velocity.X = 1;
                                break;
                            }
                            else
                            {
                                Velocity.X = -1;
                                break;
                            }
                        }
                    }
                }
            }
            // After entry, being off rest height while stunned means the boss has been moved away.
            // It shows Hurt, keeps the stun pinned at 0.5 so it cannot expire midway, and moves
            // down at DescendSpeed; once it passes rest height it is snapped back and the stun is
            // cleared.
            if (Position.Y != StoredPosition.Y && !Dying && DoneEntering == true && StunTimer > 0)  //ascend animation
            {
                if (AnimationCurrent != AnimationList["Hurt"])
                {
                    AnimationCurrent = AnimationList["Hurt"];
                    AnimationCurrent.Play();
                }
                Velocity.X = 0;
                Velocity.Y = 0;
                StunTimer = 0.5f;
                Position += DescendSpeed * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (Position.Y > StoredPosition.Y)
                {
                    Position = new Vector2(Position.X, StoredPosition.Y);
                    StunTimer = 0;
                }
            }
            // Above rest height and unstunned: inside the push zone of any enabled Fan the boss is
            // left where it is moved, and otherwise it drops back down to rest height.
            if (Position.Y < StoredPosition.Y && !Dying && DoneEntering == true && StunTimer == 0)  //We're in fan zones.
            {
                InFanZone = false;
                foreach (LevelObject lvlobj in curLevel.ListAllObjects)
                {
                    if (lvlobj.Type == typeof(Fan))
                    {
                        Fan fan = (Fan)lvlobj;
                        if (this.BoundingRectangle.Intersects(fan.PushZone.PushZone) && fan.Enabled == true)
                        {
                            InFanZone = true;
                        }
                    }
                }
                if (!InFanZone) //descend like normal
                {
                    Velocity.X = 0;
                    Velocity.Y = 0;
                    Position += DescendSpeed * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    if (Position.Y > StoredPosition.Y)
                    {
                        Position = new Vector2(Position.X, StoredPosition.Y);
                    }
                }
            }
            // For this variant the boss is never allowed below rest height; it is snapped straight
            // up to it.
            if (Position.Y > StoredPosition.Y && !Dying)  //emergency comeback from wall bug
            {
                Velocity.X = 0;
                Velocity.Y = 0;
                Position = new Vector2(Position.X, StoredPosition.Y);
            }
        }

        private void UpdateZapper(Level curLevel, GameTime gameTime)
        {
            //Fourth Stage 4
            if (!Dying && Position.Y == StoredPosition.Y)  //not flying around
            {
                if (StunTimer == 0)
                {
                    //nothing else is reading what the boss is doing, so let's just fix it
                    if (Velocity.X == 0 && Velocity.Y == 0)
                    {
                        Velocity.X = SpriteEffects == SpriteEffects.None ? 1 : -1;
                    }
                    Velocity = Vector2.Normalize(Velocity) * (128 + 32 * (3 - HP));
                }
                else
                {
                    Velocity.X = 0;
                    Velocity.Y = 0;
                }
            }
            // This descent has no DoneEntering gate, so any later change of height is also pulled
            // back to rest. The zap zone then follows the boss at AttachmentOffset, 128 below it.
            if (Position.Y != StoredPosition.Y && !Dying)  //descend
            {
                if (AnimationCurrent != AnimationList["Entry"])
                {
                    AnimationCurrent = AnimationList["Entry"];
                    AnimationCurrent.Play();
                }
                Velocity.X = 0;
                Velocity.Y = 0;
                Position += DescendSpeed * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (Position.Y > StoredPosition.Y)
                {
                    Position = StoredPosition;
                    DoneEntering = true;
                }
            }
            //Position F
            Attachment.Position = Position + AttachmentOffset;
        }

        private void UpdateFlamethrower(Level curLevel, GameTime gameTime)
        {
            //Fourth Stage 5
            if (!Dying && Position.Y == StoredPosition.Y)  //not flying around
            {
                if (StunTimer == 0)
                {
                    //nothing else is reading what the boss is doing, so let's just fix it
                    if (Velocity.X == 0 && Velocity.Y == 0)
                    {
                        Velocity.X = SpriteEffects == SpriteEffects.None ? 1 : -1;
                    }
                    Velocity = Vector2.Normalize(Velocity) * (128 + 32 * (3 - HP));
                }
                else
                {
                    Velocity.X = 0;
                    Velocity.Y = 0;
                }
            }

            if (Position.Y != StoredPosition.Y && !Dying)  //descend
            {
                if (AnimationCurrent != AnimationList["Entry"])
                {
                    AnimationCurrent = AnimationList["Entry"];
                    AnimationCurrent.Play();
                }
                Velocity.X = 0;
                Velocity.Y = 0;
                Position += DescendSpeed * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (Position.Y > StoredPosition.Y)
                {
                    Position = StoredPosition;
                    DoneEntering = true;
                }
            }
            //Position F
            if (SpriteEffects == SpriteEffects.None)
            {
                // The nozzle sits 48 below the boss and 85 toward its facing side. An unflipped
                // sprite goes with leftward motion, so X is -85.
                AttachmentOffset.Y = 48;
                AttachmentOffset.X = -85;

                Origin.X = 124;
            }
            else
            {
                AttachmentOffset.Y = 48;
                AttachmentOffset.X = 85;

                Origin.X = 124;
            }

            // The attachment follows the boss every frame, before aiming reads its position.
            Attachment.Position = Position + AttachmentOffset;

            // AttackTimer runs only while the boss is unstunned; a stun also resets it to 0
            // further down.
            if (StunTimer <= 0)
            {
                AttackTimer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            }

            //Moving the fire to the correct spot
            if (!Emitter.eEmitting && StunTimer <= 0)
            {
                //Compute angle
                foreach (LevelObject lvlobj in curLevel.ListAllObjects)
                {
                    // Aims at the first Critter found. Its position is kept in
                    // AttachmentProjection, so a turn during a burst re-aims at that same point
                    // rather than at a moving target.
                    if (lvlobj.Type == typeof(Critter))
                    {
                        ComputeVector = Vector2.Normalize(lvlobj.Position - Position);
                        AttachmentProjection = lvlobj.Position;
                        break;
                    }
                }
                // Atan2 gives the emitter's angle in degrees, and the attachment's sprite is
                // turned a further 180 degrees. Example: a target straight to the right gives an
                // emitter angle of 0 and an attachment rotation of 180 degrees.
                Emitter.eRotation = MathHelper.ToDegrees((float)Math.Atan2(ComputeVector.Y, ComputeVector.X));
                Attachment.Rotation = MathHelper.ToRadians(Emitter.eRotation);
                Attachment.Rotation += MathHelper.ToRadians(180);
            }
            else if (JustChangedDirection)
            {
                // While firing, the aim changes only on the frame the sprite flips, because the
                // nozzle has moved to the other side.
                ComputeVector = Vector2.Normalize(AttachmentProjection - Position);
                Emitter.eRotation = MathHelper.ToDegrees((float)Math.Atan2(ComputeVector.Y, ComputeVector.X));
                Attachment.Rotation = MathHelper.ToRadians(Emitter.eRotation);
                Attachment.Rotation += MathHelper.ToRadians(180);
            }

            // The fire starts 128 along the aim from the nozzle.
            Emitter.ePosition = Attachment.Position + ComputeVector * 128;

            // With a threshold of 4 the cycle runs: off while the timer is under 3, firing between
            // 3 and 4, then the timer resets to 0. The flame never lights while the boss is dying.
            if (AttackTimer < AttackTreshold - 1)
            {
                Emitter.eEmitting = false;
            }
            if (AttackTimer > AttackTreshold - 1 && AttackTimer < AttackTreshold && !Dying)
            {
                Emitter.eEmitting = true;
            }
            if (AttackTimer > AttackTreshold)
            {
                AttackTimer = 0;
            }
            // The lighter clicks only while the boss is idle: 2.5 of quiet gives one click, then
            // 0.25 later a second, then the wait starts again. Firing or a stun resets the timer
            // but keeps the stage.
            if (!Emitter.eEmitting && StunTimer <= 0 && !Dying)
            {
                clickTimer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            }
            else
            {
                clickTimer = 0;
            }
            if (clickTimer >= 2.5f && clickStage == 0)
            {
                CTMain.Audio.PlaySound(AudioManager.sndLighter);
                clickTimer = 0;
                clickStage = 1;
            }
            else if (clickTimer >= 0.25f && clickStage == 1)
            {
                CTMain.Audio.PlaySound(AudioManager.sndLighter);
                clickTimer = 0;
                clickStage = 0;
            }
            // A stun puts out the flame and restarts the attack cycle.
            if (StunTimer > 0)
            {
                Emitter.eEmitting = false;
                AttackTimer = 0;
            }

            // JustChangedDirection is consumed here.
            JustChangedDirection = false;
        }

        private void UpdateRampaging(Level curLevel, GameTime gameTime)
        {
            //Fourth Stage 6
            /*
             * That Shield...
             * A rectangle moves across an image of the spectrum to pick the shield's color.
             * 256 Pixels per second to do whole thing.
             */
            if (Position.Y != StoredPosition.Y && !Dying && DoneEntering == false)  //descend
            {
                // Entry descent, as in the other variants, gated on DoneEntering.
                if (AnimationCurrent != AnimationList["Entry"])
                {
                    AnimationCurrent = AnimationList["Entry"];
                    AnimationCurrent.Play();
                }
                Velocity.X = 0;
                Velocity.Y = 0;
                Position += DescendSpeed * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (Position.Y > StoredPosition.Y)
                {
                    Position = StoredPosition;
                    DoneEntering = true;
                }
            }
            // After entry the boss moves at 256 along ComputeVector, which EvaluateCollision turns
            // on each wall hit; this motion ignores StunTimer.
            if (DoneEntering && !Dying)
            {
                Velocity = 256 * ComputeVector;
            }

            // AttachmentOffset.Y slides across the spectrum at 256 per scaled tick and wraps to 0
            // once the pixel X reaches 255.
            AttachmentOffset.Y += 256 * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            shieldRectangle.X = (int)AttachmentOffset.Y;
            if (shieldRectangle.X >= 255)
            {
                shieldRectangle.X = 0;
                AttachmentOffset.Y = 0;
            }
            // Reads the one pixel under the rectangle into shieldColor, then replaces its alpha
            // with a random value from 192 to 255 (Next excludes its upper bound), so the shield
            // flickers.
            CTIngame.texBossShieldSpectrum.GetData<Color>(0, shieldRectangle, shieldColor, 0, 1);
            shieldColor[0].A = (byte)(CTIngame.Random.Next(192, 256));
            Attachment.Color = shieldColor[0];

            // While dying, the boss spins at 270 degrees per scaled tick, grows in scale by 1 per
            // tick and drifts right at 64. AttachmentProjection starts at (1,1), so after 2 ticks
            // its Y reaches 3 and the scale has reached 3; the boss then explodes in four places,
            // enables the elevator, and is removed.
            if (Dying)
            {
                AttachmentProjection.X += MathHelper.ToRadians(270) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT; //Rotation Source
                AttachmentOffset.X += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                this.Scale = 1 + AttachmentOffset.X;

                AttachmentProjection.Y += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                this.Rotation = AttachmentProjection.X;

                Velocity.X = 64f;
                Velocity.Y = 0f;

                if (AttachmentProjection.Y >= 3)
                {
                    CTMain.ParticleManager.CreateFX_ExplosionNonLethal(this.Position + new Vector2(0, -256), 2.5f);
                    CTMain.ParticleManager.CreateFX_ExplosionNonLethal(this.Position + new Vector2(-256, -128), 2.5f);
                    CTMain.ParticleManager.CreateFX_ExplosionNonLethal(this.Position + new Vector2(256, -128), 2.5f);
                    CTMain.ParticleManager.CreateFX_ExplosionNonLethal(this.Position, 2.5f);
                    if (CTIngame.LevelCurrent.Elevator1 != null)
                    {
                        CTIngame.LevelCurrent.Elevator1.Enabled = true;
                    }
                    ScheduleRemoval = true;
                }
            }
        }

        private void Setup()
        {
            //Constructor Changes
            StoredPosition = Position;
            // Starts the boss above the top edge; with a box 256 high, Y becomes about -170.7.
            // Each variant update then slides it down to StoredPosition.
            Position = new Vector2(Position.X, 0 - BoundingRectangle.Height / 1.5f);
            if (BossType == BossBotType.Drill)
            {
                // The Drill starts a further 256 higher.
                Position -= new Vector2(0, 256);
            }

            // The emitters are created before the variant branches. Update switches the debris
            // emitters every frame, and TakeDamage tunes the smoke.
            SmokeEmitter = CTMain.ParticleManager.CreateFX_BossSmoking(this);
            DebrisEmitterNuts = CTMain.ParticleManager.CreateFX_BossDebrisNuts(this);
            DebrisEmitterScrews = CTMain.ParticleManager.CreateFX_BossDebrisScrews(this);

            //Fourth Stage 1: Wait for X intervals, then fire a bomb towards the player
            if (BossType == BossBotType.Timebombs)
            {
                DelayBeforeVocalThreat = 3;
                vocThreat = AudioManager.vocBossDestroyPinchSE;

                // The first volley comes after 5.
                AttackTreshold = 5;
                //Sets screen-side default motion
                Gravity = 0;
                Velocity.Y = 0; //fix vert position
                // Next(0, 2) returns 0 or 1, which picks the starting direction.
                int Dir = CTIngame.Random.Next(0, 2);
                if (Dir == 0)
                { Velocity.X = 128; }
                else { Velocity.X = -128; }
            }
            //Fourth Stage 2
            else if (BossType == BossBotType.Drill)
            {
                DelayBeforeVocalThreat = 2;
                vocThreat = AudioManager.vocBossGotoSE;

                //Sets screen-side default motion
                Gravity = 0;
                Velocity.Y = 0; //fix vert position
                //Setup attachment: drill
                Attachment = new BossBotDrill(this);
                // Narrows the collision box by 96.
                BoundingRectangle.Width -= 96;
            }
            //Fourth Stage 3
            else if (BossType == BossBotType.Buzzsaw)
            {
                DelayBeforeVocalThreat = 2;
                vocThreat = AudioManager.vocBossMutilateSE;

                Gravity = 0;
                Velocity.Y = 0;
                //Setup Attachment Sawblade
                Attachment = new Buzzsaw(new Rectangle(0, 0, 64, 64), 10);
                AttachmentOffset = new Vector2(128, 64);
                CTIngame.LevelCurrent.ListAllObjects.Add(Attachment);
                // Shrinks the box to 60 percent with int truncation, for example 256 to 153.
                BoundingRectangle.Width = (int)(BoundingRectangle.Width * 0.6);
                BoundingRectangle.Height = (int)(BoundingRectangle.Height * 0.6);
            }
            //Fourth Stage 4
            else if (BossType == BossBotType.Zapper)
            {
                DelayBeforeVocalThreat = 2;
                vocThreat = AudioManager.vocBossLadyGagaSE;

                Gravity = 0;
                Velocity.Y = 0;
                //Setup Attachment Zap Zone
                Attachment = new Zapper(new Rectangle(0, 0, 32, 32), 40, MathHelper.ToRadians(180));
                // The zap zone hangs 128 below the boss and is on from the start.
                AttachmentOffset = new Vector2(0, 128);
                Attachment.Enabled = true;
                CTIngame.LevelCurrent.ListAllObjects.Add(Attachment);
                BoundingRectangle.Width = (int)(BoundingRectangle.Width * 0.6);
                BoundingRectangle.Height = (int)(BoundingRectangle.Height * 0.6);
            }
            //Fourth Stage 5
            else if (BossType == BossBotType.Flamethrower)
            {
                DelayBeforeVocalThreat = 2;
                vocThreat = AudioManager.vocBossBeepDisappointSE;

                Gravity = 0;
                Velocity.Y = 0;
                // The Flamethrower switches to texture 50 and attacks on a cycle of 4.
                TextureID = 50;
                AttackTreshold = 4;
                //Setup Attachments: Flamethrower and the "Fire" emitter.
                Attachment = new BossBotFlamethrower(this);
                Emitter = CTMain.ParticleManager.CreateFX_BossFlamethrower(this);
            }
            //Fourth Stage 6
            else if (BossType == BossBotType.Rampaging)
            {
                Gravity = 0;
                Velocity.Y = 0;
                // Rampaging starts flipped and moving right, along ComputeVector (1,0).
                SpriteEffects = SpriteEffects.FlipHorizontally;
                Attachment = new BossBotShield(this);
                ComputeVector = new Vector2(1, 0);
                // Halves the box, for example 256 to 128.
                BoundingRectangle.Width = (int)(BoundingRectangle.Width * 0.5); //Smaller Collision Box for this boss
                BoundingRectangle.Height = (int)(BoundingRectangle.Height * 0.5);
                StunThreshold = 0.5f;
                DescendSpeed = new Vector2(0, 192);
                DelayBeforeVocalThreat = 1.5f;
                vocThreat = AudioManager.vocBossWelcomeSE;
                ThreatIsLooped = false;
            }

            // The volume is read once here, from the voice setting at that moment.
            if (vocThreat != null) { vocThreat.Volume = (float)AudioManager.VolumeVoice; }

        }

        //For Fourth Stage Bosses:
        //Battle Begins, speed up mechanism: change speed with HP
        #region BossType runners
        public void Kill()
        {
            //Fourth Stage 1
            if (BossType == BossBotType.Timebombs)
            {
                // Gravity returns, so the dying boss falls onto something solid, which triggers
                // removal in EvaluateCollision.
                Gravity = 200;
                Dying = true;

                // Horizontal motion is reversed when the boss is heading toward the nearer edge,
                // so it drifts toward the center of the title-safe area. Example: left of center
                // and moving at -160, it flips to +160. Zero X velocity is left alone.
                if ((Velocity.X < 0 && Position.X < CTMain.TITLESAFEAREA.Center.X) ||
                    (Velocity.X > 0 && Position.X > CTMain.TITLESAFEAREA.Center.X))
                { Velocity.X *= -1; }
            }
            //Fourth Stage 2
            else if (BossType == BossBotType.Drill)
            {
                Gravity = 200;
                Dying = true;
                // Launched up at 256 and toward the center at 128.
                Velocity.Y = -(256);
                Velocity.X = 128 * (Position.X < CTMain.TITLESAFEAREA.Center.X ? 1 : -1);
            }
            //Fourth Stage 3
            else if (BossType == BossBotType.Buzzsaw)
            {
                Gravity = 100;
                Dying = true;
                Velocity.Y = -(256);
                Velocity.X = 128 * (Position.X < CTMain.TITLESAFEAREA.Center.X ? 1 : -1);

                CTMain.ParticleManager.CreateFX_BossBrokenBuzzsaw(this);

                // Flags every Buzzsaw in the level for removal, the attached one included.
                for (int i = 0; i < CTIngame.LevelCurrent.ListAllObjects.Count; i++)
                {
                    if (CTIngame.LevelCurrent.ListAllObjects[i].Type == typeof(Buzzsaw))
                    {
                        CTIngame.LevelCurrent.ListAllObjects[i].ScheduleRemoval = true;
                    }
                }
            }
            //Fourth Stage 4
            else if (BossType == BossBotType.Zapper)
            {
                Gravity = 200;
                Dying = true;
                // Takes its own zone out of the list directly, clearing the slot and lowering
                // TotalObjects, then switches off every remaining Zapper.
                Zapper Zone = (Zapper)Attachment;
                Zone.Enabled = false;

                for (int i = 0; i < CTIngame.LevelCurrent.ListAllObjects.Count; i++)
                {
                    if (CTIngame.LevelCurrent.ListAllObjects[i] == Zone)
                    {
                        CTIngame.LevelCurrent.ListAllObjects[i] = null;
                        CTIngame.LevelCurrent.ListAllObjects.RemoveAt(i);
                        CTIngame.LevelCurrent.TotalObjects--;
                        break;
                    }
                }

                for (int i = 0; i < CTIngame.LevelCurrent.ListAllObjects.Count; i++)
                {
                    if (CTIngame.LevelCurrent.ListAllObjects[i].Type == typeof(Zapper))
                    {
                        Zapper zap = (Zapper)CTIngame.LevelCurrent.ListAllObjects[i];
                        zap.Enabled = false; //Turn off the killer laser machine for victory lap
                    }
                }

                if ((Velocity.X < 0 && Position.X < CTMain.TITLESAFEAREA.Center.X) ||
                    (Velocity.X > 0 && Position.X > CTMain.TITLESAFEAREA.Center.X))
                { Velocity.X *= -1; }
            }
            //Fourth Stage 5
            else if (BossType == BossBotType.Flamethrower)
            {
                Gravity = 200;
                Dying = true;

                // Starts at +128; the check below flips it when the boss is already right of
                // center, so the launch heads toward the middle.
                Velocity.X = 128;
                Velocity.Y = -(400);

                if ((Velocity.X < 0 && Position.X < CTMain.TITLESAFEAREA.Center.X) ||
                    (Velocity.X > 0 && Position.X > CTMain.TITLESAFEAREA.Center.X))
                { Velocity.X *= -1; }

                // The fire emitter is flagged for removal together with the boss's death.
                Emitter.ScheduleRemoval = true;
            }
            //Fourth Stage 6
            else if (BossType == BossBotType.Rampaging)
            {
                // Rampaging drops its shield and changes its draw order. Its gravity stays 0, so
                // its death runs through the Dying branch of UpdateRampaging instead of a fall.
                Attachment.ScheduleRemoval = true;
                DrawOrder = 0.12f;
                Dying = true;
            }
        }

        private void Attack(Level level)
        {
            //Fourth Stage 1 Attack: Fire 1-3 Bombs at John Player One.
            if (BossType == BossBotType.Timebombs)
            {
                AttackTimer = -5;
                // Falls back to the boss itself when no Critter exists.
                LevelObject TargetCritter = this;
                foreach (LevelObject o in level.ListAllObjects)
                {
                    if (o.Type == typeof(Critter))
                    {
                        TargetCritter = o;
                        break;
                    }
                }

                puBomb bomb = new puBomb(Position, Vector2.Zero);
                // The center bomb flies straight at the target at 256.
                bomb.Velocity = Vector2.Normalize(TargetCritter.Position - this.Position) * 256;

                float critterAngle = (float)Math.Atan2((TargetCritter.Position - this.Position).Y, (TargetCritter.Position - this.Position).X);

                // Side bombs leave 35 degrees to either side of the target direction. This gives 1
                // bomb at 3 HP, 2 at 2 HP and 3 at 1 HP.
                float left = critterAngle - MathHelper.ToRadians(35);
                float right = critterAngle + MathHelper.ToRadians(35);

                if (HP < 3)
                {
                    puBomb bombl = new puBomb(Position, Vector2.Zero);
                    bombl.Velocity.X = (float)Math.Cos(left);
                    bombl.Velocity.Y = (float)Math.Sin(left);
                    bombl.Velocity = Vector2.Normalize(bombl.Velocity) * 256;
                }
                if (HP < 2)
                {
                    puBomb bombr = new puBomb(Position, Vector2.Zero);
                    bombr.Velocity.X = (float)Math.Cos(right);
                    bombr.Velocity.Y = (float)Math.Sin(right);
                    bombr.Velocity = Vector2.Normalize(bombr.Velocity) * 256;
                }
            }
        }
        #endregion

        public void EvaluateCollision(PhysObject collider, LevelObject collidee, Vector2 normal)
        {
            //This is for the enemies dying, but may be for other things too.
            if (collider == this && collidee.IsSolidObject && Dying)
            {
                // In the special boss level, the ruleset moves on to its next boss.
                if (CTIngame.LevelCurrent.SpecialLevel && CTIngame.LevelCurrent.Name == "specialBoss")
                {
                    CTIngame.LevelCurrent.Ruleset.NextBoss();
                }
                // Three explosions around the wreck; after them the elevator is enabled and the
                // boss is flagged for removal.
                CTMain.ParticleManager.CreateFX_ExplosionNonLethal(this.Position + new Vector2(0, -48));
                CTMain.ParticleManager.CreateFX_ExplosionNonLethal(this.Position + new Vector2(-48, -24));
                CTMain.ParticleManager.CreateFX_ExplosionNonLethal(this.Position + new Vector2(48, -24));
                if (CTIngame.LevelCurrent.Elevator1 != null)
                {
                    CTIngame.LevelCurrent.Elevator1.Enabled = true;
                }
                ScheduleRemoval = true;
            }

            // Rampaging turns on every hit against a LevelSolidObject, dying or not: right becomes
            // up, up becomes left, and left becomes right. It never heads down.
            if (BossType == BossBotType.Rampaging)
            {
                if (collider == this && collidee.Type == typeof(LevelSolidObject))
                {
                    if (ComputeVector.X == 1)
                    {
                        ComputeVector.X = 0;
                        ComputeVector.Y = -1;
                    }
                    else if (ComputeVector.Y == -1)
                    {
                        ComputeVector.X = -1;
                        ComputeVector.Y = 0;
                    }
                    else if (ComputeVector.X == -1)
                    {
                        ComputeVector.X = 1;
                        ComputeVector.Y = 0;
                    }
                }
            }
        }

        public void TakeDamage()
        {
            // Hits during a stun are ignored, so each stun is an invulnerability window: 2 long,
            // or 0.5 for Rampaging.
            if (StunTimer == 0)
            {
                HP--;
                if (BossType == BossBotType.Rampaging)
                {
                    StunTimer = 0.5f;
                }
                else
                {
                    StunTimer = 2;
                }
                SmokeEmitter.eEmitting = true;
                // The smoke rate doubles on each hit ((int)2f is 2), for example from 10 to 20 to
                // 40.
                SmokeEmitter.EmissionsPerSecond *= (int)2f;
                // At 1 HP and again at 0 HP the smoke gets faster and larger, and spreads over a
                // wider part of the box: an eighth of it, then a quarter.
                if (HP == 1)
                {
                    SmokeEmitter.pVelocity = 96;
                    SmokeEmitter.pScale = 1.00f;
                    SmokeEmitter.pSpawnRectX = BoundingRectangle.Width / 8;
                    SmokeEmitter.pSpawnRectY = BoundingRectangle.Height / 8;
                }
                if (HP == 0)
                {
                    SmokeEmitter.pVelocity = 128;
                    SmokeEmitter.pScale = 1.25f;
                    SmokeEmitter.pSpawnRectX = BoundingRectangle.Width / 4;
                    SmokeEmitter.pSpawnRectY = BoundingRectangle.Height / 4;
                }

                // At zero HP the death voice plays and Kill starts the variant's death; otherwise
                // the hurt voice plays.
                if (HP <= 0)
                {
                    CTMain.Audio.PlayVocalsOnce(AudioManager.vocBossDie, 0f);
                    Kill();
                }
                else
                {
                    CTMain.Audio.PlayVocalsOnce(AudioManager.vocBossOw, 0f);
                }
            }
        }
    }
}
