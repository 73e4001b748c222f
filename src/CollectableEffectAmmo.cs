/*
 * A pickup effect that refills ammo through the hitting car's WeaponManager, then calls PreFinish.
 */
using UnityEngine;

public class CollectableEffectAmmo : CollectableEffect {
	public Weapon weapon;
	public int ammount = 1;

	public override CollectableType GetCollectableType() {
		return CollectableType.Ammo;
	}

	public override void Hit(GameObject car) {
		// With no weapon assigned, null is passed as the name.
		car.GetComponent<WeaponManager>().Refill(weapon ? weapon.name : null, ammount);
		PreFinish();
	}
}
