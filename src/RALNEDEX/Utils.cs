/*
 * Static helpers that switch off components on a game object without removing them: one disables
 * every Behaviour, the other only the networking-related ones.
 */
using UnityEngine;
using EVP;

namespace RALNEDEX
{
    public abstract class Utils
    {
        public static void ClearGameObject(GameObject obj)
        {
            // Renderers and colliders derive from Component rather than Behaviour, so they stay
            // active.
            foreach(Behaviour comp in obj.GetComponents<Behaviour>())
            {
                comp.enabled = false;
            }
        }

        public static void DisableMultiplayerComponents(GameObject obj)
        {
            // Each component is looked up first, so objects lacking it are skipped without error.
            if (obj.GetComponent<PhotonView>())
            {
                obj.GetComponent<PhotonView>().enabled = false;
            }
            if (obj.GetComponent<NetworkCar>())
            {
                obj.GetComponent<NetworkCar>().enabled = false;
            }
            if (obj.GetComponent<MultiplayerSpawnController>()) 
            {
                obj.GetComponent<MultiplayerSpawnController>().enabled = false;
            }
        }
    }
}
