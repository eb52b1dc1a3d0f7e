/*
 * Models a thrown water balloon: a physics object launched at 1100 times the given vector and
 * pulled down by gravity. It bursts when its collision handler sees a hit on something with
 * Buzzsaw, Solid or Spikes collision rules. On bursting it removes itself and adds two splashes
 * and a spray effect. It also puts out every fire within 192 pixels and marks oil decals within
 * the same radius for removal. Destroy detaches the collision handler.
 */
using System;
using Microsoft.Xna.Framework;

namespace CuteThingsDyingViolently
{
    public class puWaterBalloon : PhysObject
    {
        public puWaterBalloon(Vector2 position, Vector2 velocity)
        {
            this.BoundingRectangle = new Rectangle(0, 0, 32, 32);
            this.TextureID = 54;
            this.Type = GetType();
            this.CollisionRules = CollisionRules.Intangible;
            this.DrawOrder = CTIngame.sortPhysItems;
            this.Origin = new Vector2(this.BoundingRectangle.Width / 2, this.BoundingRectangle.Height / 2);
            this.IsSolidObject = false;
            this.IsPhysical = true;
            this.Rotatable = false;
            this.Origin = new Vector2(32, 32);
            this.Position = position;
            this.Velocity = velocity * 1100;
            CTIngame.LevelCurrent.ListAllObjects.Add(this);
            // The handler is stored so Destroy can remove the same delegate.
            eBalloonCollision = new CollisionEventHandler(EvaluateCollision);
            this.CollisionHandler += eBalloonCollision;
        }

        private CollisionEventHandler eBalloonCollision;

        public void EvaluateCollision(PhysObject collider, LevelObject collidee, Vector2 normal)
        {
            if (this == collider)
            {
                // A contact with any other collision rule leaves the balloon intact.
                if (collidee.CollisionRules == CollisionRules.Buzzsaw || collidee.CollisionRules == CollisionRules.Solid || collidee.CollisionRules == CollisionRules.Spikes)
                {
                    this.ScheduleRemoval = true;
                    // Two splashes at scale 2 are stacked at the burst point, each with its own
                    // random rotation.
                    ExplosionManager.Splashes.Add(new Splash(Position, 2F));
                    ExplosionManager.Splashes.Add(new Splash(Position, 2F));
                    CTMain.ParticleManager.CreateFX_WaterSpray(Position);
                    CTMain.Audio.PlaySound(AudioManager.sndWaterSplashLg);
                    bool DidNullifyFire = false;

                    // Fires are only flagged with ScheduleRemoval here, so this loop does not
                    // change FireManager.Fires while it iterates.
                    foreach (Fire curFire in FireManager.Fires)
                    {
                        if (Vector2.Distance(curFire.Position, Position) <= 192)
                        {
                            CTMain.ParticleManager.CreateFX_SmokePuff(curFire.Position);
                            curFire.ScheduleRemoval = true;
                            DidNullifyFire = true;
                        }
                    }

                    // The hiss plays once per burst, however many fires went out.
                    if (DidNullifyFire == true)
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndHiss);
                    }

                    // Only Oil decals are cleared, and the 192-pixel distance is inclusive.
                    for (int i = DecalManager.Decals.Count - 1; i >= 0; i--)
                    {
                        if (DecalManager.Decals[i].DecalType == DecalType.Oil)
                        {
                            if (Vector2.Distance(DecalManager.Decals[i].Position, Position) <= 192)
                            {
                                DecalManager.Decals[i].ScheduleRemoval = true;
                            }
                        }
                    }
                }
            }
        }

        public override void Destroy()
        {
            this.CollisionHandler -= eBalloonCollision;
        }

        public override void Update(Level curLevel, GameTime gameTime)
        {
            // Gravity is applied before HandleCollisions, as in the other thrown powerups.
            Velocity.Y += Gravity * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            HandleCollisions(curLevel, gameTime);
        }

    }
}
