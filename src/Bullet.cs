using UnityEngine;

/// <summary>
/// A projectile in a race. Damage calls EventHit on the car's owner, and the BulletEffect on the
/// same object decides what the hit does.
/// </summary>
public class Bullet : Photon.MonoBehaviour
{
    public void EventHit(GameObject car)
    {
        BulletEffect effect = GetComponent<BulletEffect>();
        if (effect)
        {
            effect.Hit(car);
        }
    }
}
