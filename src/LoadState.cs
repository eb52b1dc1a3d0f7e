namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Identifies the five primary stages of loading the game
    /// </summary>
    public enum LoadState
    {
        /// <summary>
        /// Declared in loading order, so GetPlayer is 0 and Ready is the highest value.
        /// </summary>
        GetPlayer,
        AcquireStorage,
        InitialLoad,
        BriefPause,
        Ready,
    }
}
