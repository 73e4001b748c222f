using UnityEngine;

/// <summary>
/// Keeps the copies of a car on the other clients where the owner's car is. The PhotonView of the
/// car observes this component.
/// </summary>
public class NetworkCar : Photon.MonoBehaviour
{
    /// <summary>
    /// The owner writes its position and rotation; the other clients read them in the same order
    /// and put their copy there.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }
        else
        {
            transform.position = (Vector3)stream.ReceiveNext();
            transform.rotation = (Quaternion)stream.ReceiveNext();
        }
    }
}
