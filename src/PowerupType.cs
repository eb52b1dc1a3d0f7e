namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Specifies the various powerup types supported by the game.
    /// </summary>
    public enum PowerupType
    {
        /// <summary>
        /// None is 0, so an unset PowerupType means no powerup.
        /// </summary>
        None,
        Bomb,
        Fireball,
        Shockwave,
        Oilspray,
        WaterBalloon,
        Laser,
        Gravity,
    }
}
