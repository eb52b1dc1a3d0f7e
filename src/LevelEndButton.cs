/*
 * A static, intangible end-of-level button sprite that is placed at a given position with texture
 * 21 and adds itself to the current level's object list when constructed.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    // A placed end level button.
    public class LevelEndButton : LevelObject
    {
        public LevelEndButton(Vector2 position) : base()
        {
            DrawOrder = CTIngame.sortSolidItems;
            DrawOrderModifier = 0.0f;
            Origin = new Vector2(32, 32);
            Position = position;
            TextureID = 21;
            CollisionRules = CollisionRules.Intangible;

            Type = base.GetType();
            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }
    }
}
