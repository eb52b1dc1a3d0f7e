/*
 * Shared physics for movable level objects. Each Update realigns the ground strip, adds gravity to
 * velocity and calls HandleCollisions. That method moves the object by its velocity, gathers every
 * overlapping level object, sorts them deepest overlap first and picks a response from the other
 * object's CollisionRules. Pushes out of solids go through HandleBounce, which raises the
 * CollisionHandler event, frees the object from any bubble and reflects velocity. Springs, spikes
 * and oil drums react only on the first frame of contact, which CustomCollisionList tracks at the
 * end of HandleCollisions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace CuteThingsDyingViolently
{
    public class PhysObject : LevelObject
    {
        /// <summary>
        /// Static, so one value is shared by every PhysObject and subclass instance.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static Color GhostColor;
        [System.Xml.Serialization.XmlIgnore]
        public static Vector2 GhostTargetPosition;
        [System.Xml.Serialization.XmlIgnore]
        public static PhysObject GhostObject;

        /// <summary>
        /// Downward acceleration added to Velocity.Y each frame, scaled by elapsed milliseconds and
        /// CTMain.GT. Zero turns gravity off; bubble capture sets it to zero, and the bubble check
        /// and Oildrum's emitter test for that.
        /// </summary>
        public float Gravity;
        public Vector2 Velocity;
        /// <summary>
        /// A 4-pixel-tall strip directly under BoundingRectangle; Update moves and widens it to
        /// match the bounds but never changes its height.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Rectangle GroundBoundingRectangle;
        [System.Xml.Serialization.XmlIgnore]
        public bool IsBeingDragged;
        [System.Xml.Serialization.XmlIgnore]
        public bool IsGhostObject;

        /// <summary>
        /// Backing delegate of CollisionHandler; HandleCollisions and HandleBounce invoke it
        /// directly after a null check.
        /// </summary>
        private CollisionEventHandler g;

        public delegate void CollisionEventHandler(PhysObject collider, LevelObject collidee, Vector2 normal);
        /// <summary>
        /// Add and remove build a new delegate chain and swap it in with
        /// Interlocked.CompareExchange. They retry whenever another thread changed g between the
        /// read and the swap, so concurrent subscriptions are not lost.
        /// </summary>
        public event CollisionEventHandler CollisionHandler
        {
            add
            {
                CollisionEventHandler collisionEventHandler = this.g;
                CollisionEventHandler collisionEventHandler2;
                do
                {
                    collisionEventHandler2 = collisionEventHandler;
                    CollisionEventHandler value2 = (CollisionEventHandler)Delegate.Combine(collisionEventHandler2, value);
                    collisionEventHandler = System.Threading.Interlocked.CompareExchange<CollisionEventHandler>(ref g, value2, collisionEventHandler2);
                }
                while (collisionEventHandler != collisionEventHandler2);
            }
            remove
            {
                CollisionEventHandler collisionEventHandler = this.g;
                CollisionEventHandler collisionEventHandler2;
                do
                {
                    collisionEventHandler2 = collisionEventHandler;
                    CollisionEventHandler value2 = (CollisionEventHandler)Delegate.Remove(collisionEventHandler2, value);
                    collisionEventHandler = System.Threading.Interlocked.CompareExchange<CollisionEventHandler>(ref g, value2, collisionEventHandler2);
                }
                while (collisionEventHandler != collisionEventHandler2);
            }
        }

        /// <summary>
        /// Restitution applied in HandleBounce to the velocity component along the normal; 0.5
        /// keeps half the speed into the surface.
        /// </summary>
        public float Bounce = 0.5f;
        /// <summary>
        /// Zeroed at the start of each HandleCollisions and set by the last solid, spring or
        /// oildrum push. After the step it shows whether, and on which side, the object touched
        /// something this frame.
        /// </summary>
        public Vector2 LastBounceNormal = new Vector2();
        public Vector2 LastCollision = new Vector2(0, 0);
        /// <summary>
        /// Signed overlap with the object being processed, filled by CalculateDepth; one axis is
        /// zeroed before it is added to Position.
        /// </summary>
        private Vector2 CollisionDepth = new Vector2();
        [System.Xml.Serialization.XmlIgnore]
        public List<LevelObject> CollisionList = new List<LevelObject>();
        [System.Xml.Serialization.XmlIgnore]
        public List<LevelObject> CustomCollisionList = new List<LevelObject>();
        [System.Xml.Serialization.XmlIgnore]
        Vector2 centerA = Vector2.Zero;
        [System.Xml.Serialization.XmlIgnore]
        Vector2 centerB = Vector2.Zero;
        [System.Xml.Serialization.XmlIgnore]
        Vector2 depthCalc = Vector2.Zero;
        [System.Xml.Serialization.XmlIgnore]
        Vector2 velocityStorage = Vector2.Zero;

        public PhysObject()
            : base()
        {
            // The ground strip is built from the empty rectangle here; Update realigns it on the
            // first frame.
            BoundingRectangle = new Rectangle();
            Type = this.GetType();
            Gravity = 900;

            IsPhysical = true;
            CollisionRules = CuteThingsDyingViolently.CollisionRules.Solid;
            GroundBoundingRectangle = new Rectangle(BoundingRectangle.X, BoundingRectangle.Bottom, BoundingRectangle.Width, 4);
        }

        public PhysObject(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = this.GetType();
            Gravity = 900;

            IsPhysical = true;
            CollisionRules = CuteThingsDyingViolently.CollisionRules.Solid;
            GroundBoundingRectangle = new Rectangle(BoundingRectangle.X, BoundingRectangle.Bottom, BoundingRectangle.Width, 4);
        }

        public override LevelObject Clone()
        {
            PhysObject tempObj = new PhysObject(BoundingRectangle, TextureID);
            return tempObj;
        }
        public override void Clone(Level level)
        {
            PhysObject tempObj = new PhysObject();
            CloneType(tempObj, level);
        }

        public override void Update(Level curLevel, GameTime gameTime)
        {            
            // Set before HandleCollisions moves the object, so the strip follows the position
            // resolved in the previous frame.
            GroundBoundingRectangle.X = BoundingRectangle.X;
            GroundBoundingRectangle.Width = BoundingRectangle.Width;
            GroundBoundingRectangle.Y = BoundingRectangle.Bottom;

            // TimeSpan.Milliseconds is only the integer millisecond component of the elapsed time,
            // so a 16.7 ms frame counts as 16.
            Velocity.Y += Gravity * (float)(gameTime.ElapsedGameTime.Milliseconds) * CTMain.GT;

            HandleCollisions(curLevel, gameTime);
        }

        /// <summary>
        /// Returns the signed vector that, added to this object's position, separates the two
        /// rectangles along each axis. Example: this object at (0,0) and tempObj at (8,0), both
        /// 10×10, have centres 5 and 13 on X. That gives distanceX -8 and depth X -10 + 8 = -2, so
        /// moving 2 left clears the overlap. When the centres are equal on an axis, the negative
        /// branch is taken, giving minus the sum of the half sizes.
        /// </summary>
        public void CalculateDepth(LevelObject tempObj, out Vector2 vec)
        {
            float halfWidthA = (float)BoundingRectangle.Width / 2.0f;
            float halfHeightA = (float)BoundingRectangle.Height / 2.0f;

            float halfWidthB = (float)tempObj.BoundingRectangle.Width / 2.0f;
            float halfHeightB = (float)tempObj.BoundingRectangle.Height / 2.0f;

            centerA.X = BoundingRectangle.Left + halfWidthA;
            centerA.Y = BoundingRectangle.Top + halfHeightA;

            centerB.X = tempObj.BoundingRectangle.Left + halfWidthB;
            centerB.Y = tempObj.BoundingRectangle.Top + halfHeightB;

            float distanceX = centerA.X - centerB.X;
            float distanceY = centerA.Y - centerB.Y;
            float minDistanceX = halfWidthA + halfWidthB;
            float minDistanceY = halfHeightA + halfHeightB;

            depthCalc.X = distanceX > 0 ? minDistanceX - distanceX : -minDistanceX - distanceX;
            depthCalc.Y = distanceY > 0 ? minDistanceY - distanceY : -minDistanceY - distanceY;

            vec = depthCalc;
        }
        /// <summary>
        /// Computes the same depth as the overload above, but stores the negated sum of the
        /// absolute axis depths on tempObj.PreviousCollisionDepth for sorting. With X at -2 and Y
        /// at -10 that is -(2 + 10) = -12, so deeper overlaps get more negative values.
        /// </summary>
        public void CalculateDepth(LevelObject tempObj)
        {
            float halfWidthA = (float)BoundingRectangle.Width / 2.0f;
            float halfHeightA = (float)BoundingRectangle.Height / 2.0f;

            float halfWidthB = (float)tempObj.BoundingRectangle.Width / 2.0f;
            float halfHeightB = (float)tempObj.BoundingRectangle.Height / 2.0f;

            centerA.X = BoundingRectangle.Left + halfWidthA;
            centerA.Y = BoundingRectangle.Top + halfHeightA;

            centerB.X = tempObj.BoundingRectangle.Left + halfWidthB;
            centerB.Y = tempObj.BoundingRectangle.Top + halfHeightB;

            float distanceX = centerA.X - centerB.X;
            float distanceY = centerA.Y - centerB.Y;
            float minDistanceX = halfWidthA + halfWidthB;
            float minDistanceY = halfHeightA + halfHeightB;

            depthCalc.X = distanceX > 0 ? minDistanceX - distanceX : -minDistanceX - distanceX;
            depthCalc.Y = distanceY > 0 ? minDistanceY - distanceY : -minDistanceY - distanceY;

            tempObj.PreviousCollisionDepth = (float)Math.Abs(depthCalc.X) + (float)Math.Abs(depthCalc.Y);
            tempObj.PreviousCollisionDepth = -tempObj.PreviousCollisionDepth;
        }

        public virtual void HandleCollisions(Level curLevel, GameTime gameTime)
        {
            CollisionList.Clear();

            // Cleared so LastBounceNormal stays zero when nothing pushes the object this frame.
            LastBounceNormal.X = 0;
            LastBounceNormal.Y = 0;

            // Position moves first and the bounds are then recentred on it. The integer division
            // of the size and the int cast truncate, so odd sizes and fractional positions round
            // toward zero.
            Position = Position + Velocity * ((float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);

            BoundingRectangle.X = (int)(Position.X - BoundingRectangle.Width / 2);
            BoundingRectangle.Y = (int)(Position.Y - BoundingRectangle.Height / 2);

            // Broad phase: every level object whose rectangle overlaps after the move, except this
            // object itself.
            foreach (LevelObject tempObj in curLevel.ListAllObjects)
            {
                if (BoundingRectangle.Intersects(tempObj.BoundingRectangle) == true)
                {
                    if (tempObj != this)
                    {
                        CollisionList.Add(tempObj);
                    }
                }
            }

            // Sorting by ascending PreviousCollisionDepth puts the largest combined overlap first,
            // so the deepest contact is resolved before shallower ones. The comparer recalculates
            // both depths on each comparison because it writes them onto the objects.
            CollisionList.Sort
            (
                delegate(LevelObject o1, LevelObject o2)
                {
                    CalculateDepth(o1);
                    CalculateDepth(o2);
                    return o1.PreviousCollisionDepth.CompareTo(o2.PreviousCollisionDepth);
                }
            );

            foreach (LevelObject tempObj in CollisionList)
            {
                // Checked again because a push out of an earlier object may already have cleared
                // this overlap.
                if (BoundingRectangle.Intersects(tempObj.BoundingRectangle) == true)
                {
                    CalculateDepth(tempObj,out CollisionDepth);
                    // A living critter fully inside an enabled elevator is captured once, unless
                    // it is a decoy or a ghost; Captured then blocks repeat scoring. In
                    // singleplayer it counts toward critters saved. In multiplayer the elevator's
                    // UniqueID picks the scoring player, and an elevator matching neither ID
                    // captures without scoring.
                    if (tempObj.Type == typeof(Elevator) && Type == typeof(Critter) && tempObj.BoundingRectangle.Contains(BoundingRectangle) && tempObj.Enabled)
                    {
                        Critter tempCritter = (Critter)this;

                        if (!tempCritter.Captured && !tempCritter.Dead && !tempCritter.IsDecoyCritter && !tempCritter.IsGhostObject)
                        {
                            tempCritter.Captured = true;

                            if (curLevel.RulesetType == RulesetType.Singleplayer)
                            {
                                curLevel.Ruleset.Tracker_CrittersSaved += 1;
                                curLevel.Ruleset.sp_IconFadeTimer = 2;
                                PlusOneNotice tempNotice = new PlusOneNotice(this.Position);
                            }
                            else
                            {
                                if (tempObj.UniqueID == curLevel.MP_Elevator1)
                                {
                                    curLevel.Ruleset.Tracker_P1Saves += 1;
                                    curLevel.Ruleset.mp_P1IconFadeTimer = 2;
                                    PlusOneNotice tempNotice = new PlusOneNotice(this.Position);
                                    CTMain.Audio.PlaySound(AudioManager.sndBeepGreat);
                                }
                                else if (tempObj.UniqueID == curLevel.MP_Elevator2)
                                {
                                    curLevel.Ruleset.Tracker_P2Saves += 1;
                                    curLevel.Ruleset.mp_P2IconFadeTimer = 2;
                                    PlusOneNotice tempNotice = new PlusOneNotice(this.Position);
                                    CTMain.Audio.PlaySound(AudioManager.sndBeepGreat);
                                }
                            }
                        }
                    }
                    // Solids block everything; prisons block only captured objects.
                    if (tempObj.CollisionRules == CollisionRules.Solid || (tempObj.CollisionRules == CollisionRules.Prison && this.Captured == true))
                    {
                        // First, lets make sure that we're not a goal.
                        if (this.Type != typeof(Target) || (this.Type == typeof(Target) && tempObj.IsSolidObject))
                        {
                            // Resolves along the shallower axis. Example: a depth of (-2, -10)
                            // moves the object 2 left and sets the normal to (-1, 0). When the two
                            // depths are equal, the Y branch is taken.
                            if (Math.Abs(CollisionDepth.X) < Math.Abs(CollisionDepth.Y)) // X adjustment necessary, bounce accordingly.
                            {
                                CollisionDepth.Y = 0;
                                if (CTIngame.LoggingCollisions)
                                {
                                    if (CollisionList.Count > 1 && tempObj.Type == typeof(LevelColoredObject))
                                    {
                                        Console.WriteLine("Obstacle Position: " + tempObj.Position.ToString() + ", Collider Position: " + Position.ToString() + ", Uncollide Level: " + CollisionDepth.ToString() + ", Prev: " + tempObj.PreviousCollisionDepth.ToString());
                                        Console.WriteLine("Obstacle Type: " + tempObj.Type.ToString() + ", Obstacle CollisionRules: " + tempObj.CollisionRules.ToString());
                                    }
                                }
                                Position += CollisionDepth;
                                // Bounds are resynced at once so later objects in CollisionList
                                // are tested against the pushed position.
                                BoundingRectangle.X = (int)(Position.X - BoundingRectangle.Width / 2);
                                BoundingRectangle.Y = (int)(Position.Y - BoundingRectangle.Height / 2);

                                // The normal points from the obstacle toward this object along X.
                                LastBounceNormal.X = (1) * Math.Sign(CollisionDepth.X);
                                LastBounceNormal.Y = 0;
                                HandleBounce(LastBounceNormal, Bounce, tempObj);
                            }
                            else // Y adjustment necessary, gravEffect accordingly.
                            {
                                CollisionDepth.X = 0;
                                if (CTIngame.LoggingCollisions)
                                {
                                    if (CollisionList.Count > 1 && tempObj.Type == typeof(LevelColoredObject))
                                    {
                                        Console.WriteLine("Obstacle Position: " + tempObj.Position.ToString() + ", Collider Position: " + Position.ToString() + ", Uncollide Level: " + CollisionDepth.ToString() + ", Prev: " + tempObj.PreviousCollisionDepth.ToString());
                                        Console.WriteLine("Obstacle Type: " + tempObj.Type.ToString() + ", Obstacle CollisionRules: " + tempObj.CollisionRules.ToString());
                                    }
                                }
                                Position += CollisionDepth;
                                BoundingRectangle.X = (int)(Position.X - BoundingRectangle.Width / 2);
                                BoundingRectangle.Y = (int)(Position.Y - BoundingRectangle.Height / 2);

                                LastBounceNormal.X = 0;
                                // A negative Y depth means this object sits above the obstacle,
                                // which gives normal (0, -1), the floor case HandleBounce treats
                                // as landing.
                                LastBounceNormal.Y = (1) * Math.Sign(CollisionDepth.Y);
                                HandleBounce(LastBounceNormal, Bounce, tempObj);
                            }
                        }
                    }
                    else if (tempObj.CollisionRules == CollisionRules.Spring && this.Type != typeof(Target))
                    {
                        Spring tempSpring = (Spring)tempObj;

                        //Correct our position if we collide on the Y axis only.
                        if (Math.Abs(CollisionDepth.Y) < Math.Abs(CollisionDepth.X) && CollisionDepth.Y < 0 && !this.IsInCustomCollisionList(tempObj))
                        {
                            // Reached only when this object is above the spring, the vertical
                            // overlap is the smaller one, and the spring was not already
                            // overlapping last frame.
                            CollisionDepth.X = 0;
                            Position += CollisionDepth;

                            //Set bounce normal
                            LastBounceNormal.X = 0;
                            LastBounceNormal.Y = -1;

                            // A factor of 1.1 returns more speed than came in. Half the spring's
                            // own vertical velocity is then added, and the spring is bounced the
                            // opposite way at 0.75.
                            HandleBounce(LastBounceNormal, 1.1f, tempObj);
                            Velocity.Y += tempSpring.Velocity.Y * 0.5f;
                            // Decoys and ghosts still get launched, but they leave the spring's
                            // motion, animation, reset timer and sound untouched.
                            if (!IsDecoyCritter && !IsGhostObject) tempSpring.HandleBounce(-LastBounceNormal, 0.75f, this);
                            //Make the spring play its Bounce animation, if it is available.
                            if (!IsDecoyCritter && !IsGhostObject) tempSpring.AnimationCurrent = tempSpring.AnimationList["Bounce"];
                            if (!IsDecoyCritter && !IsGhostObject) tempSpring.AnimationCurrent.Play();
                            if (!IsDecoyCritter && !IsGhostObject) tempSpring.ResetTimer = 1;
                            if (!IsDecoyCritter && !IsGhostObject) CTMain.Audio.PlaySound(AudioManager.sndSpring, 0.5f);

                        }
                    }
                    else if (tempObj.CollisionRules == CollisionRules.Spikes && this.Type == typeof(Critter))
                    {
                        Spikes tempSpikes = (Spikes)tempObj;
                        // A critter landing on the spikes from above while falling raises the
                        // event with a zero normal. It must overlap more than 8 pixels
                        // horizontally, and it must be the first frame of contact. Any other
                        // contact sets NavigatingSpikes instead.
                        if (Math.Abs(CollisionDepth.Y) < Math.Abs(CollisionDepth.X) && CollisionDepth.Y < 0 &&
                            Velocity.Y > 0 && Math.Abs(CollisionDepth.X) > 8f && !this.IsInCustomCollisionList(tempObj))
                        {
                            if (this.Type == typeof(Critter))
                            {
                                Critter tempCritter = (Critter)this;

                                if (g != null) g(this, tempObj, Vector2.Zero);
                            }
                            else
                            {
                                if (g != null) g(this, tempObj, Vector2.Zero);
                            }
                        }
                        else
                        {
                            if (this.Type == typeof(Critter))
                            {
                                Critter tempCritter = (Critter)this;

                                if (tempCritter.NavigatingSpikes == false)
                                {
                                    tempCritter.NavigatingSpikes = true;
                                }
                            }
                        }
                    }
                    else if (tempObj.CollisionRules == CollisionRules.Buzzsaw)
                    {
                        Buzzsaw tempBuzzsaw = (Buzzsaw)tempObj;
                        // The event is raised once for each VertexInfo vertex within Radius ×
                        // Scale of the saw's position, so several vertices inside give several
                        // calls in one frame.
                        VertexInfo tempInfo = new VertexInfo(this);
                        for (int i = 0; i < tempInfo.Vertex.Length; i++)
                        {
                            if (Vector2.Distance(tempInfo.Vertex[i], tempBuzzsaw.Position) < tempBuzzsaw.Radius * tempBuzzsaw.Scale)
                            {
                                if (g != null) g(this, tempObj, Vector2.Zero);
                            }
                        }
                    }
                    else if (tempObj.CollisionRules == CollisionRules.Oildrum && this.Type == typeof(Critter))
                    {
                        // We don't interact with the oildrum unless we're on top of it while it's falling.
                        if (Math.Abs(CollisionDepth.Y) < Math.Abs(CollisionDepth.X) && CollisionDepth.Y < 0 &&
                            Velocity.Y > 0 && Math.Abs(CollisionDepth.X) > BoundingRectangle.Width / 2f && !this.IsInCustomCollisionList(tempObj))
                        {
                            // The horizontal overlap must exceed half the critter's width. The
                            // critter is pushed up, bounced at full speed and given at least 128
                            // horizontal speed: -50 becomes -128, 0 becomes +128 and 200 is kept.
                            CollisionDepth.X = 0;
                            Position += CollisionDepth;

                            //Set bounce normal
                            LastBounceNormal.X = 0;
                            LastBounceNormal.Y = -1;

                            HandleBounce(LastBounceNormal, 1f, tempObj);

                            if (Math.Abs(Velocity.X) < 128 && Velocity.X != 0)
                            {
                                Velocity.X = 128 * Math.Sign(Velocity.X);
                            }
                            else if (Velocity.X == 0)
                            {
                                Velocity.X = 128;
                            }

                            if (!IsDecoyCritter && !IsGhostObject)
                            {
                                // The spray starts 64 above the drum's position; like the sound,
                                // it is skipped for decoys and ghosts.
                                CTMain.ParticleManager.CreateFX_OilSpray(tempObj.Position - new Vector2(0, 64));
                                CTMain.Audio.PlaySound(AudioManager.sndOildrumGlug);
                            }
                        }
                    }
                    else if (tempObj.CollisionRules == CollisionRules.Zapping && this.Type == typeof(Critter))
                    {
                        ZapZone tempZap = (ZapZone)tempObj;
                        Critter tempCritter = (Critter)this;

                        // Kills only while the parent is enabled, and never a captured or already
                        // dead critter.
                        if (tempZap.Parent.Enabled)
                        {
                            if (!tempCritter.Captured && !tempCritter.Dead)
                            {
                                tempCritter.Kill(DeathType.Zapped, null);
                            }
                        }
                    }
                }
            }
            // Last step: if we're colliding with bubble space or bubble objects, then float.
            if (BubbleManager.Bubbles.Count > 0 && !this.IsGhostObject)
            {
                foreach (Bubble tempBubble in BubbleManager.Bubbles)
                {
                    // Gravity != 0 skips objects a bubble already holds, since capture sets their
                    // Gravity to zero.
                    if (BoundingRectangle.Intersects(tempBubble.BoundingRectangle) && Gravity != 0)
                    {
                        if (this.Type == typeof(Critter))
                        {
                            Critter tempCritter = (Critter)this;
                            // For such critters this return ends the whole HandleCollisions call,
                            // including the remaining bubbles and the custom-collision pass below.
                            if (tempCritter.Dead || tempCritter.Captured || tempCritter.IsDecoyCritter || tempCritter.IsGhostObject) return;
                        }
                        // If there is ALREADY a child, then don't.
                        if (tempBubble.Child == null)
                        {
                            // The caught object stops falling, snaps to the bubble's centre, and
                            // both move at speed 64 along the object's previous direction.
                            // Example: a velocity of (300, -400) normalises to (0.6, -0.8), giving
                            // (38.4, -51.2).
                            Gravity = 0;
                            Position = tempBubble.Position;
                            // An object caught while still has no direction to normalise, so it
                            // and the bubble keep zero velocity.
                            Vector2 bubbleDirection = Velocity != Vector2.Zero ? Vector2.Normalize(Velocity) : Vector2.Zero;
                            tempBubble.Velocity = (bubbleDirection * 64);
                            Velocity = (bubbleDirection * 64);
                            tempBubble.Child = this;
                        }
                        else
                        {
                            // A second object touching an occupied bubble makes that bubble
                            // schedule its own removal.
                            tempBubble.ScheduleRemoval = true;
                        }

                    }
                }
            }

            // Custom Collisions

            foreach (LevelObject tempObj in curLevel.ListAllObjects)
            {
                // This pass runs after the responses above, so on the first overlapping frame the
                // object is not yet listed and its spring, spike or drum response can fire. From
                // the next frame on it is listed and suppressed until the rectangles separate and
                // it is removed.
                if (tempObj.Type == typeof(Oildrum) || tempObj.Type == typeof(Spring) || tempObj.Type == typeof(Spikes))
                {
                    if (tempObj.BoundingRectangle.Intersects(BoundingRectangle))
                    {
                        bool customPresent = false;
                        foreach (LevelObject iObj in CustomCollisionList)
                        {
                            // Keeps each object in the list at most once.
                            if (iObj == tempObj) customPresent = true;
                        }
                        if (!customPresent)
                        {
                            CustomCollisionList.Add(tempObj);
                        }
                    }
                    else
                    {
                        for (int i = CustomCollisionList.Count - 1; i >= 0; i--)
                        {
                            if (CustomCollisionList[i] == tempObj)
                            {
                                CustomCollisionList.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
            }
        }
        bool isinCustReturn = false;
        /// <summary>
        /// Linear search comparing references across the whole list.
        /// </summary>
        public bool IsInCustomCollisionList(LevelObject obj)
        {
            isinCustReturn = false;
            foreach (LevelObject tempObj in CustomCollisionList)
            {
                if (tempObj == obj) isinCustReturn = true;
            }
            return isinCustReturn;
        }

        Vector2 testReflect;
        /// <summary>
        /// Every call raises the event and frees the object from any bubble, even when the velocity
        /// change below is skipped. Velocity is reflected about the normal, only its component
        /// along the normal is scaled by bounce, and then type-specific effects follow.
        /// </summary>
        public void HandleBounce(Vector2 normal, float bounce, LevelObject tempObj)
        {
            //Announce any collisions. If, for whatever reason, the collision announced is meaningless to the game, it will be ignored by the rest of the process.
            if (g != null) g(this, tempObj, normal);

            //Delete associated Bubble, if present
            foreach (Bubble bubble in BubbleManager.Bubbles)
            {
                if (this == bubble.Child)
                {
                    bubble.ScheduleRemoval = true;
                }
            }

            // Skips the reflection when the object already moves away from the surface along the
            // normal, since reflecting would send it back in. Example: with normal (0, -1), a
            // Velocity.Y of -50 (rising off a floor) would reflect to +50, so the method returns.
            // A Velocity.Y of +100 reflects to -100 and is scaled.
            testReflect = Vector2.Reflect(Velocity, normal);
            if
                (
                    (Math.Sign(Velocity.X) == Math.Sign(normal.X) && Math.Sign(normal.X) != Math.Sign(testReflect.X)) ||
                    (Math.Sign(Velocity.Y) == Math.Sign(normal.Y) && Math.Sign(normal.Y) != Math.Sign(testReflect.Y))
                )
            {
                return;
            }

            Velocity = Vector2.Reflect(Velocity, normal);
            // Only the axis the normal lies on is damped; with bounce 0.5, a fall at 100 leaves
            // upward at 50 while horizontal speed is unchanged.
            if (normal.X != 0) Velocity.X *= bounce;
            if (normal.Y != 0) Velocity.Y *= bounce;

            if (Type == typeof(Critter) && !IsDecoyCritter && !IsGhostObject)
            {
                Critter tempCritter = (Critter)this;

                // Impact vocals also need a post-bounce speed above 160 and CountdownToDeath equal
                // to -5.
                if (Velocity.Length() > 160 && !tempCritter.IsOnFire && !tempCritter.Dead && !tempCritter.IsDecoyCritter && !tempCritter.IsGhostObject && !tempCritter.Captured && !tempCritter.IsSkidding)
                {
                    if (tempCritter.CountdownToDeath == -5)
                        CTMain.Audio.PlayVocals(tempCritter, VocalsType.Impact);
                }
                if (tempCritter.IsOnFire)
                {
                    // A burning critter that lands on a floor is launched upward at a fixed 640,
                    // whatever the bounce factor produced.
                    if (normal.X == 0 && normal.Y == -1)
                    {
                        tempCritter.Velocity.Y = -640;
                    }
                }
            }

            if (Type == typeof(Spring) || Type == typeof(BubbleMaker) || Type == typeof(Oildrum))
            {
                // Oil drums make a louder thunk and the others a quieter tink; hitting a spring
                // makes no sound.
                if (Velocity.Length() > 160 && tempObj.Type != typeof(Spring) && !IsDecoyCritter && !IsGhostObject)
                {
                    if (Type == typeof(Oildrum)) CTMain.Audio.PlaySound(AudioManager.sndObjectThunk1, 1f);
                    else CTMain.Audio.PlaySound(AudioManager.sndObjectTink1, 0.7f);
                }

                // Landing on anything other than a spring stops these objects completely, so they
                // settle instead of hopping.
                if (tempObj.Type != typeof(Spring) && normal.Y < -0.9f)
                {
                    Velocity.X = 0;
                    Velocity.Y = 0;
                }
            }
            // Critters with TextureID 36 also lose horizontal speed by their own Bounce factor on
            // landing.
            if (Type == typeof(Critter) && this.TextureID == 36 && tempObj.Type != typeof(Spring) && normal.Y < -0.9f)
            {
                Velocity.X *= Bounce;
            }
            if (Type == typeof(Critter))
            {
                // Facing follows the sign of horizontal velocity; zero keeps the previous facing.
                if (Velocity.X > 0)
                {
                    SpriteEffects = SpriteEffects.None;
                }
                else if (Velocity.X < 0)
                {
                    SpriteEffects = SpriteEffects.FlipHorizontally;
                }
            }
        }



        /// <summary>
        /// Static ghost settings shared by every PhysObject; nothing in this class reads or writes
        /// them.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static Vector2[] GhostVectors = new Vector2[8];
        [System.Xml.Serialization.XmlIgnore]
        public static float GhostAlpha = 0.35f;
        [System.Xml.Serialization.XmlIgnore]
        public static float GhostArrowAngle = 0;
        [System.Xml.Serialization.XmlIgnore]
        public static float GhostTimer = 0;
        [System.Xml.Serialization.XmlIgnore]
        public static float GhostTimerThreshold = .125f;
        [System.Xml.Serialization.XmlIgnore]
        public static int GhostTimerStep = 0;
        [System.Xml.Serialization.XmlIgnore]
        public static int GhostTimerStepThreshold = 8;
        [System.Xml.Serialization.XmlIgnore]
        public static bool GhostAvailable = false;
        [System.Xml.Serialization.XmlIgnore]
        public static float GhostTargetArrowAngle = 0;
        [System.Xml.Serialization.XmlIgnore]
        public static float GhostTargetArrowScale = 0;
        [System.Xml.Serialization.XmlIgnore]
        public static bool GhostVisible = false;
    }
}
