namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Identifies how the Position2 class should use decimals when specifying a vertical position.
    /// Options are top, center, or bottom.
    /// </summary>
    public enum VerticalPosition
    {
        /// <summary>
        /// Top is 0, so an unset VerticalPosition means top alignment.
        /// </summary>
        Top,
        Center,
        Bottom,
    }
}
