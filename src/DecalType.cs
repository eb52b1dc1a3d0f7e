/*
 * Names four decal kinds; Blood is zero, so it is the default value.
 */
namespace CuteThingsDyingViolently
{
    public enum DecalType
    {
        Blood,
        Oil,
        Explosion,
        Dynamic,
    }
}
