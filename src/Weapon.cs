using UnityEngine;

/// <summary>
/// A car's weapon. WeaponManager finds it by its object's name.
/// </summary>
public class Weapon : MonoBehaviour
{
    public int ammo;
}
