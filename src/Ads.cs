/// <summary>
/// Enumerates three advertising providers, numbered 0 to 2 by declaration order.
/// </summary>
public enum Ads
{
    AdColony,
    UnityAds,
    Chartboost,
}
