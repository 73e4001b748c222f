/// <summary>
/// Phases of an online race, in order.
/// </summary>
public enum RaceState
{
    PRE_START,
    COUNTDOWN,
    RACING,
    FINISHED
}
