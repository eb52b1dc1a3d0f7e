namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Identifies the six types of boss bot.
    /// </summary>
    public enum BossBotType
    {
        /// <summary>
        /// Members have no explicit values, so reordering them changes the underlying numbers from
        /// 0 upward.
        /// </summary>
        Timebombs,
        Drill,
        Buzzsaw,
        Zapper,
        Flamethrower,
        Rampaging,
    }
}
