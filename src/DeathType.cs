/*
 * Lists eight kinds of death as plain values numbered zero through seven.
 */
namespace CuteThingsDyingViolently
{
    public enum DeathType
    {
        Impaled,
        Shredded,
        Exploded,
        Chopped,
        Drowned,
        Burned,
        Zapped,
        Fell,
    }
}
