/// <summary>
/// Kind of an online room. It is stored in the room properties as an int, so Simple is 0.
/// </summary>
public enum PhotonRoomType
{
    Simple = 0
}
