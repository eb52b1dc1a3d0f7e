/*
 * Adds decals through a single entry point. It refuses a new oil decal that would sit too near an
 * existing one, raises CTIngame's blood-effects flag, counts each added decal, and gives explosion
 * decals a random alpha.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CuteThingsDyingViolently
{
    public static class DecalManager
    {
        public static List<Decal> Decals = new List<Decal>();
        /// <summary>
        /// The count goes up once for each decal created through AddDecal, and the oil check uses
        /// it as the upper index into Decals.
        /// </summary>
        public static int TotalDecals = 0;

        /// <summary>
        /// Add a decal; explosion decals get a random transparency
        /// </summary>
        public static void AddDecal(Vector2 position, Texture2D texture, DecalType type)
        {
            if (type == DecalType.Oil) // Do not allow a new oil if there's one in the area already
            {
                for (int i = (TotalDecals - 1); i >= 0; i--)
                {
                    if (Decals[i].DecalType == DecalType.Oil)
                    {
                        // Oil closer than 16 units to an existing oil decal returns early, before
                        // the flag, the decal or the count changes.
                        if (Vector2.Distance(position, Decals[i].Position) < 16)
                        {
                            return;
                        }
                    }
                }
            }
            CTIngame.UpdateBloodFX = true;
            Decal d = new Decal(position, texture, type);
            TotalDecals++;
            if (type == DecalType.Explosion)
            {
                // Next(128,256) gives an alpha from 128 to 255, so explosions range from half to
                // fully opaque.
                d.Color.A = (byte)CTIngame.Random.Next(128, 256);
            }
        }
    }
}
