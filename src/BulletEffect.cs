/*
 * Base for networked projectile effects: touching a collider tagged World ends the effect here and
 * on every other client.
 */
using UnityEngine;

public class BulletEffect : Photon.PunBehaviour {
	public virtual void Hit(GameObject car) {
	}
	
	public void OnTriggerEnter(Collider other) {
		if (other.tag == "World") {
			PreFinish ();
		}
	}
	
	public void PreFinish() {
		this.Finish ();
		// Finish runs locally first, then as an RPC on other clients.
		photonView.RPC ("Finish", PhotonTargets.Others);
	}
	
	[PunRPC]
	public virtual void Finish() {
		Destroy(this.gameObject);
	}
}
