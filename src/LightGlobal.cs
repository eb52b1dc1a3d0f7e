/*
 * Stores a directional light, with its ambient and diffuse colours converted to Vector4 components
 * from 0 to 1.
 */
using Microsoft.Xna.Framework;

namespace CuteThingsDyingViolently
{
    public class LightGlobal
    {
        public Vector3 Direction;
        public Vector4 Ambient;
        public Vector4 Diffuse;

        public LightGlobal(Vector3 direction, Color ambient, Color diffuse)
        {
            this.Direction = direction;

            this.Ambient = ambient.ToVector4();
            this.Diffuse = diffuse.ToVector4();
        }
    }
}
