namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Identifies the primary game states used to execute specific code in the main Game class.
    /// </summary>
    public enum GameState
    {
        /// <summary>
        /// Setup is 0, so a GameState field starts as Setup until assigned.
        /// </summary>
        Setup,
        MainMenu,
        LevelEditor,
        Preview,
        Ingame,
        Exiting,
        MultiplayerMenu,
        Options,
        Credits,
    }
}
