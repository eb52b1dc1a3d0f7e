namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Identifies the two values that a button delegate or event may use to determine whether the button has been
    /// pressed or released.  
    /// </summary>
    public enum ButtonAlert
    {
        /// <summary>
        /// Up is 0, so it is the default value of an unassigned ButtonAlert field.
        /// </summary>
        Up,
        Down,
    }

    /// <summary>
    /// Identifies the prototype for button event delegates.  The Button class contains an event using this delegate.
    /// </summary>
    /// <param name="button">The button that is pressed or released.</param>
    /// <param name="alert">The status of the button, up or down.</param>
    public delegate void ButtonEventHandler(Button button, ButtonAlert alert);
}
