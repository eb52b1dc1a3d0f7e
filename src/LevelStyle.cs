namespace CuteThingsDyingViolently
{
    /// <summary>
    /// A list of each level style, including the debug style used when there are errors with loading level files.
    /// </summary>
    public enum LevelStyle
    {
        /// <summary>
        /// Members are listed out of numeric order; the explicit values, from Forest 0 to Debug 6,
        /// are what count.
        /// </summary>
        Storm = 5,
        Autumn = 3,
        Snowy = 4,
        Desert = 1,
        Forest = 0,
        Tropics = 2,
        Debug = 6,
    }
}
