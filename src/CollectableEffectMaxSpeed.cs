/*
 * A timed power-up: Hit scales the car's forward maximum speed and keeps the old value, and
 * FixedUpdate counts lifetime down, then restores that value and calls PreFinish.
 */
using UnityEngine;

public class CollectableEffectMaxSpeed : CollectableEffect {

	public float maxSpeedMultiplier = 1f;
	public float lifetime = 5;
	private GameObject car;
	private float oldMaxSpeed;

	public override CollectableType GetCollectableType() {
		return CollectableType.PowerUp;
	}

	public override void Hit(GameObject car) {
		this.car = car;
		oldMaxSpeed = this.car.GetComponent<EVP.VehicleController>().maxSpeedForward;
		this.car.GetComponent<EVP.VehicleController>().maxSpeedForward = oldMaxSpeed * maxSpeedMultiplier;
	}

	public void FixedUpdate() {
		// The countdown starts only once Hit has stored a car.
		if(car) {
			lifetime -= Time.fixedDeltaTime;
			if(lifetime <= 0) {
				car.GetComponent<EVP.VehicleController>().maxSpeedForward = oldMaxSpeed;
				PreFinish();
			}
		}
	}
}
