/*
 * Spawns collectible powerups that fly straight across the screen and hands them to players, then
 * fires a stored powerup when a player uses it. Trigger adds a PowerupChild at an entry point just
 * outside one screen edge. Update moves every child in ActivePowerups along one shared direction
 * and checks it against flicked ammo and live critters. On a hit it stores the child's type in the
 * flicking player's first free slot in CTIngame. UsePowerup reads a slot, builds the matching
 * effect object and empties the slot. Until the first Update sets the entry point, Trigger places
 * children at the origin.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.IO.Compression;

namespace CuteThingsDyingViolently
{
    public class Powerup : LevelObject
    {
        /// <summary>
        /// Children created by Trigger, which Update moves and tests each frame. XmlIgnore keeps
        /// this runtime state, like the fields below, out of the serialized level.
        /// </summary>
        [XmlIgnore()]
        public List<PowerupChild> ActivePowerups = new List<PowerupChild>();
        /// <summary>
        /// Travel speed, multiplied by elapsed milliseconds and CTMain.GT on each update.
        /// </summary>
        [XmlIgnore()]
        private float Speed = 256;
        /// <summary>
        /// Unit vector built from Rotation on the first Update and shared by every child.
        /// </summary>
        [XmlIgnore()]
        private Vector2 vecDirection = Vector2.Zero;
        /// <summary>
        /// False until the first Update caches the screen rectangle, the direction and the entry
        /// point.
        /// </summary>
        [XmlIgnore()]
        private bool Initialized;
        [XmlIgnore()]
        private Rectangle rectScreen;
        /// <summary>
        /// Scratch result of the pickup test, recomputed for each overlapping object.
        /// </summary>
        [XmlIgnore()]
        private bool testPassed = true;
        [XmlIgnore()]
        private Critter crit;
        /// <summary>
        /// Start position for new children. It stays at (0,0) unless Rotation is exactly 0, 90, 180
        /// or 270 degrees at the first Update.
        /// </summary>
        [XmlIgnore()]
        private Vector2 InceptionPoint = Vector2.Zero;
        /// <summary>
        /// Static scratch value shared by every call to UsePowerup.
        /// </summary>
        private static PowerupType tempType;

        /// <summary>
        /// Parameterless form passed to CloneType. Both constructors keep the marker itself
        /// invisible and intangible.
        /// </summary>
        public Powerup()
        {
            this.BoundingRectangle = new Rectangle();
            this.Type = GetType();
            this.CollisionRules = CollisionRules.Intangible;
            this.DrawOrder = CTIngame.sortSolidObjects;
            this.IsSolidObject = false;
            this.Rotatable = true;
            this.Origin = new Vector2(64, 64);
            this.Visible = false;
        }

        public Powerup(Rectangle boundingRectangle, int texID)
        {
            this.BoundingRectangle = boundingRectangle;
            this.TextureID = texID;
            this.Type = GetType();
            this.CollisionRules = CollisionRules.Intangible;
            this.DrawOrder = CTIngame.sortSolidObjects;
            this.Origin = new Vector2(this.BoundingRectangle.Width / 2, this.BoundingRectangle.Height / 2);
            this.IsSolidObject = false;
            this.Rotatable = true;
            this.Origin = new Vector2(64, 64);
            this.Visible = false;
        }

        public override LevelObject Clone()
        {
            return new Powerup(BoundingRectangle, TextureID);
        }

        public override void Clone(Level level)
        {
            CloneType(new Powerup(), level);
        }

        /// <summary>
        /// Adds one child at InceptionPoint. The PowerupChild constructor also picks its type at
        /// random and registers it in the level's object list.
        /// </summary>
        public void Trigger()
        {
            PowerupChild U = new PowerupChild(InceptionPoint);
            ActivePowerups.Add(U);
        }

        public override void Update(Level level, GameTime gameTime)
        {
            if (Initialized == false)
            {
                // The screen rectangle is the viewport as it is at the first update. A child
                // counts as on screen while it overlaps this rectangle.
                rectScreen = new Rectangle(0, 0, CTMain.graphics.GraphicsDevice.Viewport.Width, CTMain.graphics.GraphicsDevice.Viewport.Height);
                // Rotation 0 gives (1,0), moving right, and 90 degrees gives about (0,1), moving
                // down in screen coordinates.
                vecDirection.X = (float)Math.Cos(Rotation);
                vecDirection.Y = (float)Math.Sin(Rotation);
                vecDirection = Vector2.Normalize(vecDirection);
                // These are exact float comparisons. Each case starts the child 64 pixels beyond
                // the edge it moves away from, on the marker's row or column. For example,
                // Rotation 0 starts at (-64, Position.Y) moving right, and 180 starts at (screen
                // right + 64, Position.Y). Any other angle leaves InceptionPoint at (0,0).
                if (Rotation == 0)
                {
                    InceptionPoint.Y = Position.Y;
                    InceptionPoint.X = 0 - 64;
                }
                else if (Rotation == MathHelper.ToRadians(90))
                {
                    InceptionPoint.X = Position.X;
                    InceptionPoint.Y = 0 - 64;
                }
                else if (Rotation == MathHelper.ToRadians(180))
                {
                    InceptionPoint.Y = Position.Y;
                    InceptionPoint.X = rectScreen.Right + 64;
                }
                else if (Rotation == MathHelper.ToRadians(270))
                {
                    InceptionPoint.X = Position.X;
                    InceptionPoint.Y = rectScreen.Bottom + 64;
                }
                Initialized = true;
            }

            ExplosionFlash newFlash;

            foreach (PowerupChild pU in ActivePowerups)
            {
                // HasEnteredScreen lets a child begin off screen without being removed by the exit
                // check at the end of this loop.
                if (pU.HasEnteredScreen == false && pU.BoundingRectangle.Intersects(rectScreen) == true)
                {
                    pU.HasEnteredScreen = true;
                }

                pU.Position += vecDirection * Speed * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;

                foreach (LevelObject checkObj in level.ListAllObjects)
                {
                    // Ammo and Critter objects are tested; the Critter branches inside skip dead
                    // critters and leave a collecting critter in play. An object that no player has
                    // flicked collects nothing.
                    if (checkObj.Type == typeof(Ammo) || checkObj.Type == typeof(Critter))
                    {
                        // Neither side may already be queued for removal, so a child cannot be
                        // collected twice and removed ammo collects nothing.
                        if (checkObj.BoundingRectangle.Intersects(pU.BoundingRectangle) && checkObj.ScheduleRemoval == false && pU.ScheduleRemoval == false)
                        {
                            crit = null;
                            // A PlayerLastFlicked below zero means no player owns the object.
                            // Otherwise it indexes the per-player slot arrays.
                            testPassed = checkObj.PlayerLastFlicked >= 0;
                            if (checkObj.Type == typeof(Critter))
                            {
                                crit = (Critter)checkObj;
                                if (crit.Dead == true)
                                {
                                    testPassed = false;
                                }
                            }
                            if (testPassed == true)
                            {
                                // Slot 1 is filled first, then slot 2. The stored frame records
                                // which sprite-sheet cell the icon uses. If both slots are full,
                                // the type is not stored, but the effects below still play and the
                                // child is still removed.
                                if (CTIngame.PowerupSlot1[checkObj.PlayerLastFlicked] == PowerupType.None)
                                {
                                    CTIngame.PowerupSlot1[checkObj.PlayerLastFlicked] = pU.PowerupType;
                                    CTIngame.PowerupSlot1Frame[checkObj.PlayerLastFlicked] = pU.AnimationCurrent.animationFrame;
                                }
                                else if (CTIngame.PowerupSlot2[checkObj.PlayerLastFlicked] == PowerupType.None)
                                {
                                    CTIngame.PowerupSlot2[checkObj.PlayerLastFlicked] = pU.PowerupType;
                                    CTIngame.PowerupSlot2Frame[checkObj.PlayerLastFlicked] = pU.AnimationCurrent.animationFrame;
                                }
                                CTMain.ParticleManager.CreateFX_PowerupAcquired(pU.Position);
                                newFlash = new ExplosionFlash(pU.Position, 0.5F);
                                newFlash.Color = Color.LimeGreen;
                                CTMain.Audio.PlaySound(AudioManager.sndPowerupAcquired);

                                // The child is consumed here. A collecting critter stays in the
                                // level, while collecting ammo is removed with the child. The
                                // break ends the scan, so only one object collects each child.
                                pU.ScheduleRemoval = true;
                                if (checkObj.Type == typeof(Critter))
                                {
                                    break;
                                }
                                else
                                {
                                    checkObj.ScheduleRemoval = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // A child that has been on screen is scheduled for removal once it leaves again.
                if (pU.HasEnteredScreen == true && pU.BoundingRectangle.Intersects(rectScreen) == false)
                {
                    pU.ScheduleRemoval = true;
                }
            }

        }

        /// <summary>
        /// Fires the powerup in the given player's slot. Slot 0 reads PowerupSlot1 and any other
        /// value reads PowerupSlot2. The effect constructors add themselves to the level, so most
        /// of the new objects are not kept here.
        /// </summary>
        public static void UsePowerup(int player, int slot, Vector2 position, Vector2 angle)
        {
            tempType = PowerupType.None;
            if (slot == 0)
            {
                tempType = CTIngame.PowerupSlot1[player];
            }
            else
            {
                tempType = CTIngame.PowerupSlot2[player];
            }

            // An empty slot fires nothing and leaves both slots unchanged.
            if (tempType == PowerupType.None)
            {
                return;
            }

            switch (tempType)
            {
                case PowerupType.Bomb :
                    new puBomb(position, angle); 
                    break;

                case PowerupType.Fireball:
                    new puFireball(position, angle);
                    break;

                // Gravity reuses the laser beam with its gravity flag set, so the beam zeroes
                // critter gravity instead of killing.
                case PowerupType.Gravity :
                    new puLaserBeam(position, angle, true);
                    break;

                case PowerupType.Laser :
                    puLaserBeam newLaserBeam = new puLaserBeam(position, angle, false);
                    // On the special level named specialLaser, the beam lasts 5 before fading,
                    // instead of the default 2.
                    if (CTIngame.LevelCurrent.SpecialLevel == true && CTIngame.LevelCurrent.Name == "specialLaser")
                    {
                        newLaserBeam.MaxTime = 5F;
                    }
                    break;

                case PowerupType.Shockwave :
                    new puShockwave(position, angle);
                    break;

                case PowerupType.Oilspray :
                    // Oil spray takes only the player, since it follows that player's aim each
                    // update.
                    new puOilspray(player);
                    break;

                case PowerupType.WaterBalloon :
                    new puWaterBalloon(position, angle);
                    break;
            }

            // The used slot is emptied once the effect has been built.
            if (slot == 0)
            {
                CTIngame.PowerupSlot1[player] = PowerupType.None;
            }
            else
            {
                CTIngame.PowerupSlot2[player] = PowerupType.None;
            }
        }

    }
}
