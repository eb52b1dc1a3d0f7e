/*
 * Enumerations of easing styles for scaling and fading, build targets, and glow rotation modes,
 * shared as plain named options across the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public enum ScaleStyle
    {
        Linear,
        SoftToHard,
        HardToSoft
    }

    public enum FadeStyle
    {
        Linear,
        HardToSoft,
        SoftToHard
    }

    public enum GameType
    {
        Xbox360,
        PC_Regular,
        PC_IndieCity,
        PC_Desura,
        PC_Indievania
    }

    public enum GlowRotation
    {
        TowardsSource,
        RotateAwayFromSource
    }
}
