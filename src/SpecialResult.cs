/*
 * Three score outcomes: best, tied or neither, numbered zero to two.
 */
namespace CuteThingsDyingViolently
{
    public enum SpecialResult
    {
        BestScore,
        Tied,
        Neither,
    }
}
