using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Sawblade that spins and damages everything but critters.
    /// </summary>
    public class Buzzsaw : LevelSolidObject
    {
        /// <summary>
        /// Used for hit detection. It's a bad design habit.
        /// </summary>
        public float Radius = 48; // Default radius of spinning circle

        /// <summary>
        /// If true, Buzzsaw will kill critters. Otherwise, critters bounce off it.
        /// </summary>
        public bool Chops;

        /// <summary>
        /// Initializes a new instance of the Buzzsaw class with default values.
        /// </summary>
        public Buzzsaw()
        {
            BoundingRectangle = new Rectangle();
            Type = GetType();
            CollisionRules = CollisionRules.Buzzsaw;
            Random rand = new Random(); // Used to randomize starting rotation.
            // Random start angle from 0 to 359 degrees.
            Rotation = MathHelper.ToRadians((float)rand.Next(0, 360));
            DrawOrder = CTIngame.sortSolidItems;

            // Radius and Origin take Scale as it is at construction; Clone copies Scale, Radius
            // and Origin from the source after the constructor runs.
            Radius *= Scale; 
            Origin = new Vector2(64, 64) * Scale;
        }

        /// <summary>
        /// Initializes a new instance of the Buzzsaw class with default values.
        /// </summary>
        /// <param name="boundingRectangle">Collision box to use.</param>
        /// <param name="texID">Texture to use.</param>
        public Buzzsaw(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = GetType();
            CollisionRules = CollisionRules.Buzzsaw;
            Random rand = new Random(); // Used to randomize starting rotation.
            Rotation = MathHelper.ToRadians((float)rand.Next(0, 360));
            DrawOrder = CTIngame.sortSolidItems;

            Radius *= Scale;
            Origin = new Vector2(64, 64) * Scale;
        }

        /// <summary>
        /// Retrieves a clone of this instance.
        /// </summary>
        /// <returns></returns>
        public override LevelObject Clone()
        {
            return new Buzzsaw(BoundingRectangle, TextureID) { Scale = Scale, Radius = Radius, Origin = Origin };
        }

        /// <summary>
        /// Clones this instance into the specified Level.
        /// </summary>
        /// <param name="level"></param>
        public override void Clone(Level level)
        {
            CloneType(new Buzzsaw(), level);
        }
    }
}
