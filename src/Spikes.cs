/*
 * A static level object whose Spikes collision rule PhysObject.HandleCollisions checks for
 * critters. It draws with the background solid-object order and carries a Normal that points up.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace CuteThingsDyingViolently
{
    public class Spikes : LevelSolidObject
    {
        public Vector2 Normal = new Vector2(0, -1);

        public Spikes()
            : base()
        {
            BoundingRectangle = new Rectangle();
            Type = this.GetType();
            CollisionRules = CollisionRules.Spikes;

            DrawOrder = CTIngame.sortSolidItems;
            DrawOrderOverride = CTIngame.sortSolidObjectsBackground;
        }

        public Spikes(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = this.GetType();
            CollisionRules = CollisionRules.Spikes;

            DrawOrder = CTIngame.sortSolidItems;
            DrawOrderOverride = CTIngame.sortSolidObjectsBackground;
        }

        public override LevelObject Clone()
        {
            Spikes tempObj = new Spikes(BoundingRectangle, TextureID);
            return tempObj;
        }
        public override void Clone(Level level)
        {
            Spikes tempObj = new Spikes();
            CloneType(tempObj, level);
        }

        public override void Update(Level level, GameTime gameTime)
        {
            // Legacy Support
            if (BoundingRectangle.Height == 64)
            {
                // Shrinks a 64-high strip to its lower half while keeping the bottom edge: Y 100
                // with height 64 (bottom 164) becomes Y 132 with height 32. The height check then
                // fails on later updates, so the change happens only once.
                BoundingRectangle.Height = 32;
                BoundingRectangle.Y += 32;
            }
        }
    }
}
