/*
 * Defines a physics-driven ammo object for multiplayer battle and the spawner that places one.
 * AmmoCreator, on its first update, builds an Ammo at its own position and links itself as Parent;
 * the Ammo then reads Parent.Enabled to decide which player and elevator a hit counts for. On its
 * first update an Ammo subscribes to the global flick event and draws a UniqueID no other level
 * object holds, because flick notifications are matched by that ID. Each update applies gravity,
 * collisions and rolling rotation, checks for any Bullseye within 56 units, and once flicked
 * counts toward its lifespan before scheduling its own removal.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    // A piece of ammo that can only be annihilated for points.
    public class Ammo : PhysObject
    {
        /// <summary>
        /// Set once the flick subscription and UniqueID draw have run, so the first Update performs
        /// them only once.
        /// </summary>
        [XmlIgnoreAttribute]
        private bool hasSubscribed;

        /// <summary>
        /// Kept so Unsubcribe removes the same delegate instance that Update added.
        /// </summary>
        [XmlIgnoreAttribute]
        private CTIngame.FlickEventHandler eAmmoFlick;

        /// <summary>
        /// The creator that spawned this ammo; its Enabled flag selects player 2 and Elevator2 when
        /// true, player 1 and Elevator1 otherwise.
        /// </summary>
        public  AmmoCreator Parent;
        /// <summary>
        /// Accumulates milliseconds times CTMain.GT, but only while Bounce is above 0.1, which
        /// happens only after a flick.
        /// </summary>
        private float Timer;
        private float Lifespan = 3.0f;

        /// <summary>
        /// Parameterless form used by Clone(Level) and AmmoCreator; it leaves the rectangle empty
        /// and the texture unset for the caller to fill in.
        /// </summary>
        public Ammo() : base()
        {
            BoundingRectangle = new Rectangle();

            Type = base.GetType();
            CollisionRules = CollisionRules.Solid;
            DrawOrder = CTIngame.sortSprings;
            Bounce = 0.1f;
        }

        public Ammo(Rectangle boundingRectangle, int texID) : base()
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;

            Type = base.GetType();
            CollisionRules = CollisionRules.Solid;
            DrawOrder = CTIngame.sortSprings;
            Bounce = 0.1f;
        }

        public override LevelObject Clone()
        {
            return new Ammo(BoundingRectangle, TextureID);
        }

        public override void Clone(Level level)
        {
            this.CloneType(new Ammo(), level);
        }

        /// <summary>
        /// Every subscribed ammo receives every flick, so the UniqueID comparison limits the change
        /// to the flicked one: it raises Bounce to 0.5 and records player index i. The higher
        /// Bounce also starts the lifespan count in Update.
        /// </summary>
        public void WasFlicked(PhysObject p, int i)
        {
            if (p.UniqueID == UniqueID)
            {
                Bounce = 0.5f;
                PlayerLastFlicked = i;
            }
        }

        /// <summary>
        /// Removes the delegate stored during the first Update.
        /// </summary>
        public override void Unsubcribe()
        {
            CTIngame.FlickHandler -= eAmmoFlick;
        }

        public override void Update(Level curLevel, GameTime gameTime)
        {
            int i;

            if (!hasSubscribed)
            {
                eAmmoFlick = new CTIngame.FlickEventHandler(WasFlicked);
                CTIngame.FlickHandler += eAmmoFlick;
                hasSubscribed = true;

                // Draws IDs from 1 to 8095 (the upper bound of Next is exclusive) and retries
                // until no other object in the level holds the same ID; a shared ID would let
                // another object's flick alter this ammo.
                do
                {
                    bool doReset = true;
                    UniqueID = CTIngame.Random.Next(1, 8096);

                    for (i = 0; i < curLevel.ListAllObjects.Count; i++)
                    {
                        if (curLevel.ListAllObjects[i].UniqueID == this.UniqueID && curLevel.ListAllObjects[i] != this)
                            doReset = false;
                    }

                    if (!doReset)
                        continue;

                    break;
                } while (true);
            }

            // Gravity is scaled by frame milliseconds times CTMain.GT, so fall speed follows
            // elapsed time.
            Velocity.Y += Gravity * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            HandleCollisions(curLevel, gameTime);
            // Spin is proportional to horizontal speed: with Velocity.X of 10 and a
            // milliseconds-times-GT product of 1, rotation grows by about 14.67 degrees.
            Rotation += MathHelper.ToRadians(1.4666667f * Velocity.X * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);

            // Check for bullseye hits.
            for (i = 0; i < curLevel.ListAllObjects.Count; i++)
            {
                // Bullseyes are found by exact Type and a center distance of at most 56 units
                // rather than by collision, since Bullseye is Intangible.
                if (curLevel.ListAllObjects[i].Type == typeof(Bullseye) && Vector2.Distance(this.Position, curLevel.ListAllObjects[i].Position) <= 56)
                {
                    // Bullseye broken, spit out a new critter.
                    Critter newCritter = new Critter(new Rectangle(0, 0, 50, 60), 30);
                    newCritter.Position = curLevel.ListAllObjects[i].Position;
                    // Player 2 when the parent creator is enabled, player 1 otherwise.
                    newCritter.Player_MP = (Parent.Enabled != false) ? 2 : 1;

                    LevelObject targetElevator = (Parent.Enabled != false) ? CTIngame.LevelCurrent.Elevator2
                        : CTIngame.LevelCurrent.Elevator1;

                    // Point the critter towards the needed elevator.
                    if (targetElevator != null)
                    {
                        // The critter walks at 8 units toward the elevator's X and is flipped when
                        // walking left; an equal X leaves it still, and a null elevator leaves its
                        // velocity untouched.
                        if (newCritter.Position.X == targetElevator.Position.X)
                        {
                            newCritter.Velocity.X = 0;
                        }
                        else if (newCritter.Position.X < targetElevator.Position.X)
                        {
                            newCritter.Velocity.X = 8;
                        }
                        else if (newCritter.Position.X > targetElevator.Position.X)
                        {
                            newCritter.Velocity.X = -8;
                            newCritter.SpriteEffects = SpriteEffects.FlipHorizontally;
                        }
                    }

                    // Appending at the end keeps index i pointing at the hit bullseye for the
                    // removal below.
                    curLevel.ListAllObjects.Add(newCritter);

                    // Replace the hit bullseye with the next one in line.
                    if (!curLevel.ListAllObjects[i].Enabled)
                    {
                        // A disabled bullseye goes back to the P1 lists and an enabled one to the
                        // P2 lists; after it leaves the level and mp_FillContainers runs, the
                        // first entry of that side's active list, if any, is moved into the level.
                        curLevel.Ruleset.P1TargetsContainer.Add((Bullseye)curLevel.ListAllObjects[i]);
                        curLevel.ListAllObjects.RemoveAt(i);
                        curLevel.TotalObjects--;

                        curLevel.Ruleset.mp_FillContainers(curLevel);

                        if (curLevel.Ruleset.P1TargetsActive.Count > 0)
                        {
                            curLevel.ListAllObjects.Add(curLevel.Ruleset.P1TargetsActive[0]);
                            curLevel.TotalObjects++;
                            curLevel.Ruleset.P1TargetsActive.RemoveAt(0);
                        }
                    }
                    else
                    {
                        curLevel.Ruleset.P2TargetsContainer.Add((Bullseye)curLevel.ListAllObjects[i]);
                        curLevel.ListAllObjects.RemoveAt(i);
                        curLevel.TotalObjects--;

                        curLevel.Ruleset.mp_FillContainers(curLevel);

                        if (curLevel.Ruleset.P2TargetsActive.Count > 0)
                        {
                            curLevel.ListAllObjects.Add(curLevel.Ruleset.P2TargetsActive[0]);
                            curLevel.TotalObjects++;
                            curLevel.Ruleset.P2TargetsActive.RemoveAt(0);
                        }
                    }
                    
                    CTMain.ParticleManager.CreateFX_BrokenBullseye(Position);
                    CTMain.Audio.PlaySound(SoundType.BullseyeBreak);
                    // The break ends the scan after one hit, so index i is not reused after
                    // RemoveAt shifted the list.
                    ScheduleRemoval = true;
                    break;
                }
            }

            // Only a flicked ammo (Bounce 0.5) ages; an unflicked one stays until it hits a
            // bullseye.
            if (Bounce > 0.1f)
                Timer += CTMain.GT * gameTime.ElapsedGameTime.Milliseconds;

            if (Timer > Lifespan)
                ScheduleRemoval = true;
        }
    }

    // Does the creating of the ammo because that's what you do in Battle!
    public class AmmoCreator : LevelObject
    {
        /// <summary>
        /// True until the first Update spawns the child ammo.
        /// </summary>
        [XmlIgnoreAttribute]
        private bool StartUp = true;
        /// <summary>
        /// The ammo made by CreateChild, replaced on each call.
        /// </summary>
        public LevelObject Child;

        /// <summary>
        /// Intangible and non-solid so it never blocks anything; Toggleable exposes the Enabled
        /// flag that the spawned Ammo reads to pick a player.
        /// </summary>
        public AmmoCreator() : base()
        {
            BoundingRectangle = new Rectangle();

            Type = base.GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortPhysItems;
            IsSolidObject = false;
            Toggleable = true;
        }

        public AmmoCreator(Rectangle boundingRectangle, int texID) : base()
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;

            Type = base.GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortPhysItems;
            Origin = new Vector2(BoundingRectangle.Width / 2, BoundingRectangle.Height / 2);
            IsSolidObject = false;
            Toggleable = true;
        }

        public override LevelObject Clone()
        {
            return new AmmoCreator(BoundingRectangle, TextureID);
        }

        public override void Clone(Level level)
        {
            this.CloneType(new AmmoCreator(), level);
        }

        /// <summary>
        /// The first Update switches the texture to 58 and spawns the child once, then defers to
        /// LevelObject's update.
        /// </summary>
        public override void Update(Level level, GameTime gameTime)
        {
            if (StartUp)
            {
                TextureID = 58;
                CreateChild(level);
                StartUp = false;
            }

            base.Update(level, gameTime);
        }

        /// <summary>
        /// Builds a 64 by 64 ammo with texture 28 at this creator's position and appends it to the
        /// level; CollisionRules is set to Intangible after the Ammo constructor had set Solid.
        /// </summary>
        public void CreateChild(Level level)
        {
            Ammo newObject = new Ammo();
            newObject.Parent = this;
            Child = newObject;

            Child.TextureID = 28;
            Child.BoundingRectangle = new Rectangle(0, 0, 64, 64);
            Child.Position = new Vector2(this.Position.X, this.Position.Y);
            Child.CollisionRules = CollisionRules.Intangible;
            level.ListAllObjects.Add(Child);
        }
    }
}
