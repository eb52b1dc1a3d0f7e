namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Identifies the two mechanisms for spawning particles:  by point or rectangle.
    /// </summary>
    public enum ParticleSpawnType
    {
        /// <summary>
        /// Point is 0 and is the default for an unassigned ParticleSpawnType.
        /// </summary>
        Point,
        Rectangle,
    }
}
