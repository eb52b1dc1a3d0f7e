/*
 * Level object whose Alpha flickers: it eases linearly toward a random target and picks a new
 * target between Min and Max every Period seconds. The constructor adds it to the current level's
 * object list, and an optional Parent decides whether it is enabled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace CuteThingsDyingViolently
{
    public class LightGlow : LevelObject
    {
        public LightGlow(Vector2 position, float scale, Color color, float period, float min, float max)
        {
            BoundingRectangle = new Rectangle(0, 0, 128, 128);
            TextureID = 0;
            Visible = false;

            Type = GetType();
            CollisionRules = CollisionRules.Intangible;
            Origin = new Vector2(64f, 64f);

            Position = position;
            Scale = scale;
            Color = color;

            Period = period;
            Min = min;
            Max = max;

            current = min;
            goal = max;
            timer = Period;

            Visible = true;
            Enabled = true;

            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public LevelObject Parent;
        public float Period = 0.5f, Min, Max = 1f;

        float timer, current, goal;

        public override void Update(Level level, GameTime gameTime)
        {
            // Copies the parent's Enabled on every frame.
            if (Parent != null)
                Enabled = Parent.Enabled;

            timer += gameTime.ElapsedGameTime.Milliseconds * 0.001f;
            if (timer >= Period)
            {
                timer = 0f;
                Alpha = goal;
                current = goal;
                // Random.Next has an exclusive upper bound, so a target is a multiple of 1/1024 in
                // [Min, Max); for example, Min 0.5 and Max 1 give 512 to 1023 out of 1024.
                goal = (CTIngame.Random.Next((int)(Min * 1024f), (int)(Max * 1024f)) / 1024f);
            }

            // Linear interpolation: halfway through a 0.5 s period going from 0.4 to 0.8 gives
            // 0.6.
            Alpha = current + ((goal - current) * (timer / Period));
        }
    }
}
