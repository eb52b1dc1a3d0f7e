/*
 * Names three level sources: campaign, special or custom, numbered zero to two.
 */
namespace CuteThingsDyingViolently
{
    public enum LoadLevelType
    {
        Campaign,
        Special,
        Custom,
    }
}
