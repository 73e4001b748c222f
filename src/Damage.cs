/*
 * Handles trigger hits on this client's own object: bullets and collectables that touch it are
 * told to apply their effect to it.
 */
using UnityEngine;

public class Damage : Photon.MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update ()
	{
	}

	void OnTriggerEnter(Collider other) {
		// Only check own player
		if (photonView.owner != PhotonNetwork.player) {
			return;
		}
		
		if (other.tag == "Bullet") {
			// damaged with bullet
			var bullet = other.GetComponent<Bullet>();
			// Bullets owned by the same player are ignored.
			if (photonView.owner != bullet.photonView.owner) {
				bullet.EventHit(this.gameObject);
			}
		} else if (other.tag == "Collectable") {
			// take the bonus
			var bonus = other.GetComponent<CollectableEffect>();
			bonus.EventHit(this.gameObject);
		}
	}
}
