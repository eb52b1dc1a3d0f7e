namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Specifies whether a ruleset is for single player or multiplayer.
    /// </summary>
    public enum RulesetType
    {
        /// <summary>
        /// Singleplayer is 0 and is the default for an unassigned RulesetType.
        /// </summary>
        Singleplayer,
        Multiplayer,
    }
}
