/*
 * Holds one placed texture together with its rotation, colour, draw layer and bounds. Its
 * constructor registers the instance in DecalManager.Decals, so creating a Decal is enough to make
 * it part of the shared list.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace CuteThingsDyingViolently
{
    public class Decal
    {
        public Vector2 Position = new Vector2();
        /// <summary>
        /// The point is reused: each read of Point refreshes it from Position with truncation
        /// toward zero, so (10.7, -3.2) gives (10, -3).
        /// </summary>
        Point point = new Point();
        public Point Point
        {
            get
            {
                point.X = (int)this.Position.X;
                point.Y = (int)this.Position.Y;
                return point;
            }
        }
        public float Scale = 1f;
        public Color Color = Color.White;
        public float Rotation;
        public float DrawOrder = CTIngame.sortDecalsFront;
        public float DrawOrderModifier;
        public Vector2 Origin = new Vector2(32, 32);
        public Type Type;
        public Texture2D Texture;
        public DecalType DecalType;
        public Fire Fire;
        public Rectangle BoundingRectangle;
        public bool ScheduleRemoval;

        public Decal(Vector2 position, Texture2D texture, DecalType type)
        {
            Position = position;
            Random r = new Random();
            // The rotation is a random whole number of degrees from 0 to 359, converted to
            // radians.
            Rotation = MathHelper.ToRadians(r.Next(0, 360));
            Type = typeof(Decal);
            Texture = texture;
            DecalType = type;
            // Explosion decals sort into the back layer and are centred on a 128,128 origin
            // instead of 32,32.
            if (DecalType == DecalType.Explosion)
            {
                DrawOrder = CTIngame.sortDecalsBack;
                Origin.X = 128;
                Origin.Y = 128;
            }
            // Next(1,128) yields 1 to 127, so the draw-order offset runs from 0.0001 to 0.0127.
            DrawOrderModifier = (CTIngame.Random.Next(1, 128)) * 0.0001f;
            // The bounds are centred on Position at the current scale; a 64×64 texture at
            // (100,100) gives a rectangle at (68,68) that is 64 wide and 64 high.
            BoundingRectangle = new Rectangle(
                (int)(Position.X - ((Texture.Width * Scale) / 2)),
                (int)(Position.Y - ((Texture.Height * Scale) / 2)),
                (int)(Texture.Width * Scale),
                (int)(Texture.Height * Scale));
            DecalManager.Decals.Add(this);
        }
    }
}
