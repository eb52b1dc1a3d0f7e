/*
 * Defines a level object that emits bubbles, and the bubble it produces. BubbleMaker is a
 * physical, intangible object whose constructors set the same gravity, bounce and draw order. A
 * Bubble keeps its maker as Parent, starts 64 units further along the Y axis than the maker, and
 * plays a creation sound when built.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public class BubbleMaker : PhysObject
    {
        public float EmissionTimer;
        public float EmissionReset = 5;

        public BubbleMaker()
        {
            this.BoundingRectangle = new Rectangle();
            this.Type = this.GetType();
            this.Gravity = 900;
            IsPhysical = true;
            this.CollisionRules = CollisionRules.Intangible;

            DrawOrder = CTIngame.sortSolidItems;
            DrawOrderOverride = CTIngame.sortSprings;
            Bounce = 0.25f;
        }
        /// <summary>
        /// Used by Clone(); keeps the given bounds and texture, and every other setting matches the
        /// parameterless constructor.
        /// </summary>
        public BubbleMaker(Rectangle boundingRectangle, int texID)
        {
            this.BoundingRectangle = boundingRectangle;
            this.TextureID = texID;
            this.Type = this.GetType();
            this.Gravity = 900;
            IsPhysical = true;
            this.CollisionRules = CollisionRules.Intangible;

            DrawOrder = CTIngame.sortSolidItems;
            DrawOrderOverride = CTIngame.sortSprings;
            Bounce = 0.25f;
        }

        public override LevelObject Clone()
        {
            return new BubbleMaker(BoundingRectangle, TextureID);
        }
        public override void Clone(Level level)
        {
            CloneType(new BubbleMaker(), level);
        }
    }
    public class Bubble
    {
        public float Scale;
        public Vector2 Position = Vector2.Zero;
        public Vector2 Origin = new Vector2(64, 128);
        public Vector2 Velocity = Vector2.Zero;
        public Rectangle BoundingRectangle;

        public BubbleMaker Parent;
        public PhysObject Child;
        public bool ScheduleRemoval;

        /// <summary>
        /// Vector2 is a struct, so the bubble gets its own copy of the maker's position, and the
        /// offset below moves only the bubble.
        /// </summary>
        public Bubble(BubbleMaker bubblemaker)
        {
            this.Position = bubblemaker.Position;
            this.Position.Y += 64;
            this.Parent = bubblemaker;

            CTMain.Audio.PlaySound(AudioManager.sndBubbleCreate, 0.6f);
        }
    }
}
