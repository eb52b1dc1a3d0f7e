/*
 * Stop sign level object that, on its first update, adds invisible StopBlock colliders beside its
 * left and right edges wherever no solid object already overlaps. The parameterless constructor
 * supplies the blank instance that Clone(Level) hands to CloneType, and the other constructor
 * builds a copy with the same bounds and texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace CuteThingsDyingViolently
{
    public class StopSign : LevelObject
    {
        /// <summary>
        /// Set after the first Update, so each instance places its blocks once.
        /// </summary>
        [XmlIgnore] private bool done = false;

        public StopSign()
        {
            BoundingRectangle = new Rectangle(0, 0, 0, 0);
            Type = GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortSolidItems;
            DrawOrderOverride = CTIngame.sortStopBlocks;
            Origin = new Vector2(32, 32);
        }

        public StopSign(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortSolidItems;
            DrawOrderOverride = CTIngame.sortStopBlocks;
            Origin = new Vector2(32, 32);
        }

        public override LevelObject Clone()
        {
            return new StopSign(BoundingRectangle, TextureID);
        }

        public override void Clone(Level level)
        {
            CloneType(new StopSign(), level);
        }

        public override void Update(Level level, GameTime gameTime)
        {
            if (!done)
            {
                for (int i = 0; i < 2; i++)
                {
                    // Each strip is 16 wide and 80 tall and starts 64 above the sign's top; for a
                    // sign at X=100, Y=200 and 64 wide, the left strip sits at (84,136) and the
                    // right at (164,136).
                    Rectangle r = new Rectangle((i == 0) ? BoundingRectangle.X - 16 : BoundingRectangle.Right, BoundingRectangle.Y - 64, 16, 80);
                    Boolean notNeeded = false;

                    foreach (LevelObject obj in level.ListAllObjects)
                    {
                        // Any overlapping solid means that side needs no block.
                        if (obj.CollisionRules == CollisionRules.Solid && obj.BoundingRectangle.Intersects(r))
                        { notNeeded = true; break; }
                    }

                    if (notNeeded == false)
                        new StopBlock(r, (i == 0) ? -1f : 1f);
                }

                done = true;
            }
        }
    }

    /// <summary>
    /// Invisible collider with StopBlock collision rules that stores the side value it was given in
    /// Origin.X.
    /// </summary>
    public class StopBlock : LevelObject
    {
        public StopBlock(Rectangle boundingRectangle, float f)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = 0;
            Visible = false;
            Type = GetType();
            CollisionRules = CollisionRules.StopBlock;
            // Adds itself to the level list when built, so creating one is enough to place it.
            CTIngame.LevelCurrent.ListAllObjects.Add(this);
            Origin = new Vector2(f, 0);
        }
    }
}
