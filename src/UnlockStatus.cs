/*
 * Three states describing whether something is unlocking, not unlocking, or being reset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CuteThingsDyingViolently
{
    public enum UnlockStatus
    {
        NotUnlocking,
        Unlocking,
        Reset
    }
}
