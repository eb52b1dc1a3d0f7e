using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Springboard lives here.
    /// </summary>
    public class Spring : PhysObject
    {
        public Rectangle RectSideCollisions;
        public Rectangle DrawRectangle;
        [XmlIgnore] private bool Setup;
        public float RecoverHeight;
        [XmlIgnore] public float ResetTimer;

        /// <summary>
        /// Initializes a new instance of the Spring class with default values.
        /// </summary>
        public Spring()
        {
            BoundingRectangle = new Rectangle();
            Type = GetType();
            CollisionRules = CollisionRules.Spring;
            DrawOrder = CTIngame.sortSprings;
            Bounce = 0.25f;
            // Draw and side-collision boxes are built from Position here, before the object is
            // placed, so they only become correct once Update moves them each frame.
            DrawRectangle = new Rectangle((int)Position.X - 32, (int)Position.Y - 32, 64, 64);
            RectSideCollisions = new Rectangle((int)Position.X, (int)Position.Y + 32, 64, 32);
            
            // A Y origin of 96 on a 128-tall frame pivots the sprite near its lower part; Update
            // sets it again once so the value holds after loading.
            Origin = new Vector2(32, 96);

            AnimationFrame.Width = 64;
            AnimationFrame.Height = 128;
            AnimationList.Add("Idle", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 8), 1, 1, 0));
            // Defined here but never selected in this class; only the reset below switches back to
            // "Idle".
            AnimationList.Add("Bounce", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 8), 8, 8, 128));
            AnimationCurrent = AnimationList["Idle"];
            AnimationCurrent.Play();
        }

        /// <summary>
        /// Initializes a new instance of the Spring class with default values.
        /// </summary>
        /// <param name="boundingRectangle">Collision box to use.</param>
        /// <param name="texID">Texture to use.</param>
        public Spring(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = GetType();
            CollisionRules = CollisionRules.Spring;
            DrawOrder = CTIngame.sortSprings;
            Bounce = 0.25f;
            DrawRectangle = new Rectangle((int)Position.X - 32, (int)Position.Y - 32, 64, 64);
            RectSideCollisions = new Rectangle((int)Position.X, (int)Position.Y + 32, 64, 32);
            
            Origin = new Vector2(32, 96);

            AnimationFrame.Width = 64;
            AnimationFrame.Height = 128;
            AnimationList.Add("Idle", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 8), 1, 1, 0));
            AnimationList.Add("Bounce", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 8), 8, 8, 128));
            AnimationCurrent = AnimationList["Idle"];
            AnimationCurrent.Play();
        }

        /// <summary>
        /// Retrieves a clone of this instance.
        /// </summary>
        /// <returns></returns>
        public override LevelObject Clone()
        {
            return new Spring(BoundingRectangle, TextureID);
        }

        /// <summary>
        /// Clones this instance into the specified Level.
        /// </summary>
        /// <param name="level"></param>
        public override void Clone(Level level)
        {
            CloneType(new Spring(), level);
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="curLevel"></param>
        /// <param name="gameTime"></param>
        public override void Update(Level curLevel, GameTime gameTime)
        {

            /* The origin set in the top pivot version would revert as soon as the level was loaded back into the editor,
             * so it is set once here.
             */
            if (!Setup)
            {
                Origin.Y = 96;
                Setup = true;
            }

            AnimationCurrent.Update(gameTime); // Update animation frame

            if (ResetTimer > 0) // Did we get thrown into the air recently?
            {
                // Counts down in scaled milliseconds; when it reaches zero the spring returns to
                // the idle animation.
                ResetTimer -= gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (ResetTimer <= 0) // When in doubt, defaultify, yo.
                {
                    ResetTimer = 0;
                    AnimationCurrent = AnimationList["Idle"];
                    AnimationCurrent.Play();
                }
            }

            // Gravity is applied before collisions so HandleCollisions can resolve the fall in the
            // same frame.
            Velocity.Y += Gravity * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT; // Gravity is operation No. 1, pal
            HandleCollisions(curLevel, gameTime); // Common code that is LIKE, legendary, OMG, like, part of epic win.
            // The side box sits 32 below the bounding box top and follows it after collisions have
            // moved the spring.
            RectSideCollisions.X = BoundingRectangle.X;
            RectSideCollisions.Y = BoundingRectangle.Y + 32;
            DrawRectangle.X = (int)Position.X - 32;
            // Keeps the bottom of the drawn spring fixed at Position.Y + 32, so a shorter height
            // lifts the top edge rather than the bottom.
            DrawRectangle.Y = (int)Position.Y + 32 - DrawRectangle.Height;
            // Recovery starts once the spring is squashed to 16 or less and continues each frame
            // while RecoverHeight is nonzero.
            if (RecoverHeight != 0 || DrawRectangle.Height <= 16) // Calculate secondary animations based on height of spring.
            {
                // Growth is 256 per scaled millisecond, truncated to int; with 16 ms and a scale
                // of 1 that is 4096, so one frame restores full height.
                RecoverHeight = 256 * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                DrawRectangle.Height += (int)RecoverHeight;
                if (DrawRectangle.Height >= 64)
                {
                    // Clamped so recovery never overshoots the resting height, and clearing
                    // RecoverHeight stops further growth.
                    DrawRectangle.Height = 64; // 64 is how tall spring is when its at default height
                    RecoverHeight = 0;
                }
            }
        }
    }
}
