namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Specifies the six types of particle.
    /// </summary>
    public enum ParticleImpactType
    {
        Blood,
        Water,
        Oil,
        Fire,
        Fireball,
        /// <summary>
        /// None is last with value 5, not 0, so it is not the default.
        /// </summary>
        None,
    }
}
