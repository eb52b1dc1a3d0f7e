namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Identifies how the Position2 class should use decimals when specifying a horizontal position.
    /// Options are left, center, or right.
    /// </summary>
    public enum HorizontalPosition
    {
        /// <summary>
        /// Left is 0, so an unset HorizontalPosition means left alignment.
        /// </summary>
        Left,
        Center,
        Right,
    }
}
