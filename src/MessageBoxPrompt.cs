namespace CuteThingsDyingViolently
{
    /// <summary>
    /// A list of all 7 message types.
    /// </summary>
    public enum MessageBoxPrompt
    {
        /// <summary>
        /// Okay is 0 and is the default for an unassigned MessageBoxPrompt.
        /// </summary>
        Okay,
        YesAndNo,
        OkayAndCancel,
        OkayAndDelete,
        Paused,
        BuyAndCancel,
        Instructions,
    }
}
