/*
 * An intangible marker carrying a serialized Message string that bobs up and down around the
 * position it had on its first update. Each update advances a degree counter and offsets Y by its
 * sine with an amplitude of 24.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    // Provides the player with information somehow...
    public class InfoPoint : LevelObject
    {
        [XmlIgnoreAttribute]
        private float timer;

        [XmlIgnoreAttribute]
        public bool Open = false;

        public string Message = "";

        [XmlIgnoreAttribute]
        private Vector2 positionModifier = Vector2.Zero;

        [XmlIgnoreAttribute]
        private Vector2 originalPosition = Vector2.Zero;

        public InfoPoint() : base()
        {
            BoundingRectangle = new Rectangle();

            Type = base.GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortSolidObjects;
            DrawOrderOverride = CTIngame.sortSolidObjects;
            Origin = new Vector2(32, 32);
        }

        public InfoPoint(Rectangle boundingRectangle, int texID) : base()
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;

            Type = base.GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortSolidObjects;
            DrawOrderOverride = CTIngame.sortSolidObjects;
            Origin = new Vector2(32, 32);
            // The later assignment wins, so instances built with this constructor draw at
            // sortSubHUD while the parameterless one keeps sortSolidObjects.
            DrawOrderOverride = CTIngame.sortSubHUD;
        }

        public override LevelObject Clone()
        {
            return new InfoPoint(BoundingRectangle, TextureID);
        }

        public override void Clone(Level level)
        {
            this.CloneType(new InfoPoint(), level);
        }

        public override void Update(Level level, GameTime gameTime)
        {
            // A zero originalPosition means not yet captured, so the placed position is stored on
            // the first update.
            if (originalPosition.X == 0 && originalPosition.Y == 0)
                originalPosition = Position;

            // With a milliseconds-times-GT product of 1, timer gains 115 degrees per update; at
            // timer 90 the offset is +24, at 270 it is -24.
            timer += 115f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
            positionModifier.Y = (float)Math.Sin(MathHelper.ToRadians(timer)) * 24;

            // Wraps the counter at 360 so it does not grow without bound.
            if (timer >= 360)
                timer = 0;

            Position = originalPosition + positionModifier;
            base.Update(level, gameTime);
        }
    }
}
