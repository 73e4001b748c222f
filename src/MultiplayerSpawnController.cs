using UnityEngine;

public class MultiplayerSpawnController : Photon.PunBehaviour{
    public Material opponentMaterial;
    public int opponentLayer;
     /// <summary>
     /// Standart photon method for setting up the object for all clients
     /// </summary>
     /// <param name="info"></param>
    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
            // Only cars owned by other clients get the opponent look; the local player's car keeps
            // its own.
            if (!info.sender.isLocal)
            {
             
                        // Applied to the whole hierarchy of the spawned car.
                        SetLayerAndMaterial(this.gameObject, opponentLayer, opponentMaterial);
            }
    }
     /// <summary>
     /// Method that changes the object to match the player and opponent
     /// it is recursive and loops through each object's child.
     /// </summary>
     /// <param name="obj"></param>
     /// <param name="newLayer"></param>
     /// <param name="material"></param>
    private void SetLayerAndMaterial(GameObject obj, int newLayer, Material material)
    {
            if (null == obj)
            {
            return;
            }
         
            // Every object gets the layer, but only objects with a MeshRenderer get the material.
            obj.layer = newLayer;
            if (obj.GetComponent<MeshRenderer>())
            {
                obj.GetComponent<MeshRenderer>().material = material;
            }
         
            foreach (Transform child in obj.transform)
            {
                if (null == child)
                {
                 
                        continue;
                }
             
                SetLayerAndMaterial(child.gameObject, newLayer, material);
        }
    }
}
