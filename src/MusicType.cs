namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Specifies the four different musical tracks.  Stopped is used for when the program is loading or
    /// when MediaPlayer is otherwise unwanted.
    /// </summary>
    public enum MusicType
    {
        Ingame,
        Boss,
        Menu,
        Credits,
        /// <summary>
        /// Stopped is last with value 4, so adding tracks after it shifts nothing before it.
        /// </summary>
        Stopped,
    }
}
