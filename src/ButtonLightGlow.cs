/*
 * A half-transparent glow that tracks a parent object: the constructor copies the parent's
 * position and color, sets alpha to 128, picks a random starting angle and adds itself to the
 * current level, and each update follows the parent's position and scale, shows only while the
 * parent is enabled, and keeps spinning.
 */
using System;
using Microsoft.Xna.Framework;

namespace CuteThingsDyingViolently
{
    // Used to create the radial gradientish on an object.
    public class ButtonLightGlow : LevelObject
    {
        LevelObject Parent;
        Vector2 pos;
        int Modifier = 1;

        public ButtonLightGlow(LevelObject light, int modifier) : base()
        {
            Position = light.Position;
            Color = light.Color;
            Origin = new Vector2(128, 128);

            TextureID = 45;
            Type = base.GetType();
            DrawOrder = CTIngame.sortParticleFX;
            CollisionRules = CollisionRules.Intangible;
            Scale = 0.75f;
            Color.A = 128;

            Parent = light;
            Modifier = modifier;

            Rotation = MathHelper.ToRadians(CTIngame.Random.Next(0, 360));

            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public override void Update(Level level, GameTime gameTime)
        {
            Visible = Parent.Enabled;

            pos.X = Parent.Position.X;
            pos.Y = Parent.Position.Y;
            Position = pos;
            Scale = Parent.Scale;
            // Turns 30 degrees per unit of milliseconds times GT, multiplied by Modifier, so a
            // negative modifier reverses the spin and 2 doubles its speed.
            Rotation += MathHelper.ToRadians((30f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT) * Modifier);
        }
    }
}
