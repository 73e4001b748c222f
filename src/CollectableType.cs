/// <summary>
/// What a collectable gives to the car that takes it.
/// </summary>
public enum CollectableType
{
    Ammo,
    PowerUp
}
