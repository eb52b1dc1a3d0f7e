namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Identifies the 7 vocal categories.
    /// </summary>
    public enum VocalsType
    {
        /// <summary>
        /// AboutToDie is 0 and is the default for an unassigned VocalsType.
        /// </summary>
        AboutToDie,
        Grabbed,
        Idle,
        Impact,
        Ungrabbed,
        Falling,
        OnFire,
    }
}
