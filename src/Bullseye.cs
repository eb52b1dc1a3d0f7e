/*
 * A multiplayer battle target with no behaviour of its own: Ammo scans the level for objects of
 * this exact Type within 56 units, and the bullseye's Enabled flag decides whether a hit one
 * returns to the P1 or P2 target lists. It is Intangible, so it never stops ammo physically, yet
 * it is flagged IsSolidObject.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    // A bullseye target for Multiplayer Battle
    public class Bullseye : LevelObject
    {
        public Bullseye() : base()
        {
            BoundingRectangle = new Rectangle();

            Type = base.GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortSolidObjects;
            IsSolidObject = true;
            Toggleable = true;
        }

        public Bullseye(Rectangle boundingRectangle, int texID) : base()
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;

            Type = base.GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortSolidObjects;
            Origin = new Vector2(BoundingRectangle.Width / 2, BoundingRectangle.Height / 2);
            IsSolidObject = true;
            Toggleable = true;
        }

        public override LevelObject Clone()
        {
            return new Bullseye(BoundingRectangle, TextureID);
        }

        public override void Clone(Level level)
        {
            this.CloneType(new Bullseye(), level);
        }
    }
}
