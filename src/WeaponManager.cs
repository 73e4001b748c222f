using UnityEngine;

/// <summary>
/// Holds the weapons of a car. Ammo collectables refill them through Refill.
/// </summary>
public class WeaponManager : MonoBehaviour
{
    public Weapon[] weapons = new Weapon[0];

    /// <summary>
    /// Adds amount to the weapon whose object has that name. A null name refills every weapon.
    /// </summary>
    public void Refill(string weaponName, int amount)
    {
        foreach (Weapon weapon in weapons)
        {
            if (weapon && (weaponName == null || weapon.name == weaponName))
            {
                weapon.ammo += amount;
            }
        }
    }
}
