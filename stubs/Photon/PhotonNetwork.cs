// Stand-in for the Photon PUN client's scripting surface: PhotonNetwork (over the game's own
// PhotonClient), PhotonView, and the Photon.MonoBehaviour and PunBehaviour bases.
using UnityEngine;

public static class PhotonNetwork
{
    // The game's own client: its callbacks reach the scene's PunBehaviours and PhotonViews.
    public static readonly PhotonClient Client;

    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

    private static float lastSerializeTime;

    static PhotonNetwork()
    {
        Client = new PhotonClient(true);
        PlayerLoop.EarlyUpdate += OnEarlyUpdate;
        PlayerLoop.SceneLoaded += OnSceneLoaded;
    }

    public static PhotonPlayer player
    {
        get { return Client.LocalPlayer; }
    }

    public static Room room
    {
        get { return Client.CurrentRoom; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return Client.PlayerList; }
    }

    public static bool connected
    {
        get { return Client.Connected; }
    }

    public static bool isMasterClient
    {
        get { return Client.LocalPlayer.isMasterClient; }
    }

    // The relay's clock in seconds, the same on every client.
    public static double time
    {
        get { return Client.Time; }
    }

    public static bool isMessageQueueRunning
    {
        get { return Client.IsMessageQueueRunning; }
        set { Client.IsMessageQueueRunning = value; }
    }

    /// <summary>
    /// The game version is ignored, so clients built with different versions can meet here, while
    /// PUN keeps them apart by it.
    /// </summary>
    public static void ConnectUsingSettings(string gameVersion)
    {
        Client.Connect();
    }

    public static void Disconnect()
    {
        Client.Disconnect();
    }

    public static void JoinLobby()
    {
        Client.JoinLobby();
    }

    public static RoomInfo[] GetRoomList()
    {
        return Client.RoomList;
    }

    /// <summary>
    /// The lobby argument is ignored and every room goes into one shared list, unlike PUN, where it
    /// picks the lobby that lists the room.
    /// </summary>
    public static void CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        Client.CreateRoom(roomName, roomOptions);
    }

    public static void JoinRoom(string roomName)
    {
        Client.JoinRoom(roomName);
    }

    public static void JoinRandomRoom()
    {
        Client.JoinRandomRoom();
    }

    public static void LeaveRoom()
    {
        Client.LeaveRoom();
    }

    // Builds the Resources prefab here and on the others, owned by this client.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        // The group argument is dropped here, while PUN uses it as the interest group of the new
        // object's view.
        int viewID = Client.Instantiate(prefabName, position, rotation);
        return Client.Build(prefabName, position, rotation, viewID, Client.LocalPlayer);
    }

    private static void OnEarlyUpdate()
    {
        Client.Dispatch();
        if (Time.time < lastSerializeTime || Time.time - lastSerializeTime >= 0.1f)
        {
            lastSerializeTime = Time.time;
            if (Client.IsMessageQueueRunning)
                Client.SerializeViews();
        }
    }

    private static void OnSceneLoaded()
    {
        if (networkingPeer.loadingLevelAndPausedNetwork)
        {
            networkingPeer.loadingLevelAndPausedNetwork = false;
            Client.IsMessageQueueRunning = true;
        }
    }
}

// A scene's view keeps the viewID the scene set; views built by PhotonNetwork.Instantiate get new
// ones. The owner's observed component is asked for OnPhotonSerializeView ten times a second.
public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    // The owner's actor number; 0 for scene views.
    public int ownerId;
    public Component observed;

    public PhotonPlayer owner
    {
        get { return PhotonNetwork.Client.GetPlayer(ownerId); }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.Client.RPC(viewID, methodName, parameters);
        if (target == PhotonTargets.All)
            PhotonClient.InvokeRpc(this, methodName, parameters);
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnConnectionFail(DisconnectCause cause)
        {
        }

        public virtual void OnDisconnectedFromPhoton()
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnReceivedRoomListUpdate()
        {
        }

        public virtual void OnCreatedRoom()
        {
        }

        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }

        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
        }

        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
        }

        public virtual void OnPhotonInstantiate(PhotonMessageInfo info)
        {
        }
    }
}
