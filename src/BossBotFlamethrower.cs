/*
 * Defines a flamethrower attachment for a boss. It copies the parent's draw order, adds itself to
 * the current level's object list, and flags itself for removal once the parent is flagged; its
 * Update does nothing else.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace CuteThingsDyingViolently
{
    public class BossBotFlamethrower : LevelObject
    {
        public LevelObject Parent;

        public BossBotFlamethrower(LevelObject parent)
        {
            BoundingRectangle = new Rectangle(0, 0, 32, 96);

            TextureID = 51;

            Type = GetType();

            CollisionRules = CollisionRules.Intangible;

            DrawOrder = parent.DrawOrder;

            // Offset by 0.0001 so it sorts next to the parent without sharing its key.
            DrawOrderModifier = parent.DrawOrderModifier - 0.0001f;

            Origin = new Vector2(112, 64);

            IsSolidObject = false;
            Parent = parent;

            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public override void Update(Level level, GameTime gameTime)
        {
            if (Parent.ScheduleRemoval || Parent == null)
            {
                ScheduleRemoval = true;
            }
        }
    }
}
