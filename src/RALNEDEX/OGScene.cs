namespace RALNEDEX
{
    /// <summary>
    /// Build indexes of the scenes that are loaded by name in code. 0 is the start-up scene and 6
    /// the online race.
    /// </summary>
    public enum OGScene
    {
        MAIN_MENU = 1,
        GARAGE = 2,
        GAME = 3,
        LOBBY = 5
    }
}
