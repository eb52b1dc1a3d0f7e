/*
 * Three editor states; Startup is zero, so an unset field starts there.
 */
namespace CuteThingsDyingViolently
{
    public enum LevelEditorStatus
    {
        Startup,
        Editing,
        Preview,
    }
}
