namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Specifies the five sound categories.
    /// </summary>
    public enum SoundType
    {
        /// <summary>
        /// Explosion is 0 and is the default for an unassigned SoundType.
        /// </summary>
        Explosion,
        Spatter,
        TargetFlick,
        OilBubbles,
        BullseyeBreak,
    }
}
