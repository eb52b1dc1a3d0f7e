/*
 * Holds the data for one splash: a colour texture, its normal map, a scale, a random rotation, and
 * fade values LifeSpan and Alpha that start at 6 and 255.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public class Splash
    {

        public Texture2D SplashTexture;
        public Texture2D SplashNormal;
        public float Scale;
        public Vector2 Origin;
        public Vector2 Position;
        public float Rotation;
        public float LifeSpan = 6F;
        public Color Color = CTHUD.cWhite;
        public float Alpha = 255F;

        public Splash(Vector2 position, float scale)
        {
            // Random.Next(0, 1) returns 0 every time, so the texSplash01 pair is always chosen.
            int type = CTIngame.Random.Next(0, 1);

            if (type == 0)
            {
                SplashTexture = CTIngame.texSplash01;
                SplashNormal = CTIngame.texSplash01Normal;
            }

            this.Position = position;
            this.Scale = scale;
            // The origin is the centre of the normal map, so the splash rotates about its middle.
            Origin = new Vector2(SplashNormal.Width / 2F, SplashNormal.Height / 2F);
            // A random whole-degree rotation from 0 to 359.
            Rotation = MathHelper.ToRadians(CTIngame.Random.Next(0, 360));
        }

    }

}
