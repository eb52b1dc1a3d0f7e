/*
 * Two transition directions; FadeIn is zero, so it is the default.
 */
namespace CuteThingsDyingViolently
{
    public enum TransitionType
    {
        FadeIn,
        FadeOut,
    }
}
