/// <summary>
/// The store the build is made for. AdsManager picks its ad ids and more-games link by it.
/// </summary>
public enum Market
{
    GooglePlay,
    Amazon,
    AppStore
}
