/// <summary>
/// Places in the game where AdsManager may show an ad.
/// </summary>
public enum Location
{
    MainMenu,
    Garage,
    Loading,
    Pause,
    MissionEnd,
    InGame
}
