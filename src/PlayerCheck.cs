/*
 * Four player checks, with both-players and either-player as their own values.
 */
namespace CuteThingsDyingViolently
{
    public enum PlayerCheck
    {
        One,
        Two,
        OneAndTwo,
        OneOrTwo,
    }
}
