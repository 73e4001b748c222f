/*
 * On hit, shoves the car backward with an impulse, then ends itself on all clients, spawning an
 * explosion where it was.
 */
using UnityEngine;

public class BulletEffectSlowDown : BulletEffect {
	public float impact = 5000f;
	
	public override void Hit(GameObject car) {
		car.GetComponent<Rigidbody>().AddForce(-car.transform.forward * impact, ForceMode.Impulse);
		this.PreFinish ();
	}
	
	[PunRPC]
	public override void Finish() {
		Instantiate(Resources.Load("Explosion"), this.transform.position, this.transform.rotation);
		Destroy(this.gameObject);
	}
}
