namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Identifies all types of tiles
    /// </summary>
    public enum CollisionRules
    {
        /// <summary>
        /// Solid is 0, so it is the default rule for an unset CollisionRules value.
        /// </summary>
        Solid,
        Intangible,
        Spring,
        Spikes,
        Critter,
        Buzzsaw,
        Oildrum,
        Prison,
        Zapping,
        StopBlock,
    }
}
