/*
 * A level object that places a permanent fire. On its first Update it creates a full-size Fire at
 * its own position that never fades, marks itself as run and flags itself for removal, so the fire
 * outlives the marker.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public class FireStarter : LevelObject
    {
        /// <summary>
        /// The marker is intangible and drawn as a 128-pixel frame from debug texture 26 with a
        /// bottom-centre origin.
        /// </summary>
        public FireStarter()
        {
            BoundingRectangle = new Rectangle(0, 0, 0, 0);
            Type = this.GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortParticleFX;
            Origin = new Vector2(64, 96);
            AnimationCurrent = new Animation(new Rectangle(0, 0, 128, 128), CTMain.GetTexture(LevelStyle.Debug, 26), 1, 1, 0);
            AnimationCurrent.animationFrame = new Rectangle(0, 0, 128, 128);
        }
        public FireStarter(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = this.GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortParticleFX;
            Origin = new Vector2(64, 96);
            AnimationCurrent = new Animation(new Rectangle(0, 0, 128, 128), CTMain.GetTexture(LevelStyle.Debug, 26), 1, 1, 0);
            AnimationCurrent.animationFrame = new Rectangle(0, 0, 128, 128);
        }
        /// <summary>
        /// Copies the bounding rectangle and texture ID into a new starter; HasRun is not copied,
        /// so the clone fires again.
        /// </summary>
        public override LevelObject Clone()
        {
            return new FireStarter(BoundingRectangle, TextureID);
        }
        public override void Clone(Level level)
        {
            CloneType(new FireStarter(), level);
        }
        /// <summary>
        /// Stops a second fire from being spawned on later updates before the scheduled removal
        /// takes effect.
        /// </summary>
        private bool HasRun = false;
        public override void Update(Level level, GameTime gameTime)
        {
            if (!HasRun)
            {
                Fire fire = new Fire(level, Position);
                // Starting at scale 1 skips the growth phase. Because the fire is permanent it
                // never uses a decal, so none is linked.
                fire.Scale = 1f;
                fire.Permanent = true;
                HasRun = true;
                ScheduleRemoval = true;
            }
            base.Update(level, gameTime);
        }
    }
}
