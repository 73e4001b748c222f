using UnityEngine;

/// <summary>
/// Base for networked collectables. Subclasses tell their type and override Hit for the effect.
/// </summary>
public abstract class CollectableEffect : Photon.PunBehaviour
{
    public abstract CollectableType GetCollectableType();

    public virtual void Hit(GameObject car)
    {
    }

    /// <summary>
    /// Called by Damage when a car drives into the collectable.
    /// </summary>
    public void EventHit(GameObject car)
    {
        Hit(car);
    }

    public void PreFinish()
    {
        // Removes the collectable here, then on every other client through the RPC.
        this.Finish();
        photonView.RPC("Finish", PhotonTargets.Others);
    }

    [PunRPC]
    public virtual void Finish()
    {
        Destroy(this.gameObject);
    }
}
