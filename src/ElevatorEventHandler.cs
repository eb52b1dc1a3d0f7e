namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Identifies the prototype for elevator event delegates.  The Elevator class contains an event using this delegate.
    /// </summary>
    /// <param name="elevator">The Elevator object being referenced.</param>
    public delegate void ElevatorEventHandler(Elevator elevator);
}
