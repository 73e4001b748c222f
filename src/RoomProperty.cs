/// <summary>
/// Key for the room's one-based track number written by the master client.
/// </summary>
public abstract class RoomProperty
{
    public const string TRACK_PROPERTY = "track";
}
