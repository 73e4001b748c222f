/*
 * On hit, stores the car and adds upward-axis torque each physics step until rotationTime runs
 * out, then ends itself with an explosion.
 */
using UnityEngine;

public class BulletEffectSpin : BulletEffect {
	public float impact = 5000f;
	public float rotationTime = 0.5f;
	private GameObject car;
	
	public override void Hit(GameObject car) {
		this.car = car;
	}
	
	public void FixedUpdate() {
		if (this.car) {
			if (this.rotationTime > 0) {
				this.car.GetComponent<Rigidbody>().AddTorque(this.car.transform.up * this.impact, ForceMode.VelocityChange);
				// With the defaults, torque applies for about 0.5 s of fixed steps.
				this.rotationTime -= Time.fixedDeltaTime;
			} else {
				this.car = null;
				this.PreFinish ();
			}
		}
	}
	
	[PunRPC]
	public override void Finish() {
		Instantiate(Resources.Load("Explosion"), this.transform.position, this.transform.rotation);
		Destroy(this.gameObject);
	}
}
