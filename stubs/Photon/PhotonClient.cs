// Stand-in for the Photon PUN client's connection: a reader thread queues what the relay sends and
// Dispatch handles it. The game's client calls into the scene; any other (a test's) fills Log.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;

// A callback (Name as on PunBehaviour, with its Args), or "RPC" (Method, ViewID, Sender, Args),
// "Instantiate" (Method: prefab path, ViewID: first view id, Args: position, rotation) or
// "Serialize" (ViewID, Sender, Args: the values written).
public class PhotonEvent
{
    public string Name;
    public string Method;
    public int ViewID;
    public PhotonPlayer Sender;
    public object[] Args;
}

public class PhotonClient
{
    private const BindingFlags AnyMethod = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private readonly bool dispatchToScene;
    private readonly ConcurrentQueue<object[]> queue = new ConcurrentQueue<object[]>();
    private readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    private volatile TcpClient tcp;
    private double relayStart = PhotonWire.Now();
    private int lastViewId;

    // A client whose messages never reach the scene, e.g. a second player in a test.
    public PhotonClient() : this(false)
    {
    }

    internal PhotonClient(bool dispatchToScene)
    {
        this.dispatchToScene = dispatchToScene;
        LocalPlayer = new PhotonPlayer(this, -1, "", true);
        RoomList = new RoomInfo[0];
        IsMessageQueueRunning = true;
        Log = new List<PhotonEvent>();
    }

    public PhotonPlayer LocalPlayer { get; private set; }
    public Room CurrentRoom { get; private set; }
    public RoomInfo[] RoomList { get; private set; }
    public bool Connected { get; private set; }
    public bool InLobby { get; private set; }

    public bool IsMessageQueueRunning { get; set; }

    public List<PhotonEvent> Log { get; private set; }

    // The relay's clock in seconds.
    public double Time
    {
        get { return PhotonWire.Now() - relayStart; }
    }

    // The room's players by actor number, or none outside rooms.
    public PhotonPlayer[] PlayerList
    {
        get { return players.ToArray(); }
    }

    public PhotonPlayer MasterClient
    {
        get { return players.Count > 0 ? players[0] : null; }
    }

    public PhotonPlayer GetPlayer(int id)
    {
        foreach (PhotonPlayer player in players)
        {
            if (player.ID == id)
                return player;
        }
        return null;
    }

    // Connects to PHOTON_SERVER (host:port, default 127.0.0.1:5055); OnConnectedToMaster follows.
    public bool Connect()
    {
        if (tcp != null)
            return true;
        string address = Environment.GetEnvironmentVariable("PHOTON_SERVER");
        if (string.IsNullOrEmpty(address))
            address = "127.0.0.1:5055";
        int colon = address.LastIndexOf(':');
        // Opens a TCP socket to a relay, where PUN connects to a Photon server, by default over
        // UDP.
        TcpClient connection = new TcpClient();
        try
        {
            connection.NoDelay = true;
            connection.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
        }
        catch (Exception)
        {
            connection.Close();
            queue.Enqueue(new object[] { PhotonWire.ConnectFailed });
            return false;
        }
        tcp = connection;
        Thread thread = new Thread(() => ReadLoop(connection));
        thread.IsBackground = true;
        thread.Start();
        return true;
    }

    // Closes the connection at once; OnDisconnectedFromPhoton follows.
    public void Disconnect()
    {
        if (tcp == null)
            return;
        Reset();
        queue.Enqueue(new object[] { PhotonWire.Closed });
    }

    // Closes the connection and forgets everything, queued messages too, with no callback.
    public void Reset()
    {
        TcpClient connection = tcp;
        tcp = null;
        if (connection != null)
            connection.Close();
        queue.Clear();
        Connected = false;
        InLobby = false;
        CurrentRoom = null;
        players.Clear();
        LocalPlayer.ID = -1;
        RoomList = new RoomInfo[0];
        IsMessageQueueRunning = true;
    }

    public void JoinLobby()
    {
        Send(PhotonWire.JoinLobby);
    }

    public void CreateRoom(string roomName, RoomOptions roomOptions)
    {
        // Of roomOptions only maxPlayers reaches the relay, where PUN also sends its other
        // settings, such as custom room properties and visibility.
        Send(PhotonWire.CreateRoom, roomName, roomOptions.maxPlayers, LocalPlayer.name, LocalPlayer.customProperties);
    }

    public void JoinRoom(string roomName)
    {
        Send(PhotonWire.JoinRoom, roomName, (byte)0, LocalPlayer.name, LocalPlayer.customProperties);
    }

    public void JoinRandomRoom()
    {
        Send(PhotonWire.JoinRandom, null, (byte)0, LocalPlayer.name, LocalPlayer.customProperties);
    }

    public void LeaveRoom()
    {
        Send(PhotonWire.LeaveRoom);
    }

    // Calls the [PunRPC] method on the other clients' view with this id.
    public void RPC(int viewID, string methodName, params object[] parameters)
    {
        Send(PhotonWire.Rpc, viewID, methodName, parameters);
    }

    // Has the others build the Resources prefab, owned by this client; returns the first new
    // view id (one for each PhotonView, in hierarchy order).
    public int Instantiate(string prefabName, Vector3 position, Quaternion rotation)
    {
        // Nothing is built on this client; PUN's Instantiate also creates the local copy and
        // returns that object, not a view id.
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        int count = prefab == null ? 1 : Math.Max(1, prefab.GetComponentsInChildren<PhotonView>(true).Length);
        if (lastViewId + count >= 1000)
            lastViewId = 0;
        int first = LocalPlayer.ID * 1000 + lastViewId + 1;
        lastViewId += count;
        Send(PhotonWire.Instantiate, prefabName, position, rotation, first);
        return first;
    }

    // Sends what an owned view's observed component wrote; the others' copies read it.
    public void SendSerialize(int viewID, params object[] values)
    {
        Send(PhotonWire.Serialize, viewID, values);
    }

    // Handles the queued messages (unless the queue is stopped) and returns how many.
    public int Dispatch()
    {
        int count = 0;
        object[] message;
        while (IsMessageQueueRunning && queue.TryDequeue(out message))
        {
            Handle(message);
            count++;
        }
        return count;
    }

    internal void SendPlayerProperties(PhotonPlayer player, Hashtable changes)
    {
        if (CurrentRoom != null)
            Send(PhotonWire.PlayerProps, player.ID, changes);
        else
            queue.Enqueue(new object[] { PhotonWire.PlayerProps, player, changes });
    }

    internal void UpdateRoom(Hashtable changes, bool open)
    {
        Send(PhotonWire.RoomUpdate, changes, open);
    }

    private void Send(params object[] message)
    {
        TcpClient connection = tcp;
        if (connection == null)
            return;
        byte[] bytes = PhotonWire.Encode(message);
        try
        {
            lock (connection)
                connection.GetStream().Write(bytes, 0, bytes.Length);
        }
        catch (Exception)
        {
            // The reader thread reports the lost connection.
        }
    }

    private void ReadLoop(TcpClient connection)
    {
        try
        {
            BinaryReader reader = new BinaryReader(connection.GetStream());
            while (true)
            {
                object[] message = (object[])PhotonWire.Read(reader);
                if ((byte)message[0] == PhotonWire.Welcome)
                    relayStart = (double)message[1];
                if (tcp == connection)
                    queue.Enqueue(message);
            }
        }
        catch (Exception)
        {
            // Closed here or by the relay.
        }
        if (tcp == connection)
            queue.Enqueue(new object[] { PhotonWire.Lost });
    }

    private void Handle(object[] m)
    {
        PhotonPlayer player;
        byte code = (byte)m[0];
        if (CurrentRoom == null && (code == PhotonWire.PlayerIn || code == PhotonWire.PlayerOut || code == PhotonWire.RoomUpdate))
            return;
        switch (code)
        {
            case PhotonWire.Welcome:
                Connected = true;
                Emit("OnConnectedToMaster");
                break;
            case PhotonWire.Lobby:
                InLobby = true;
                Emit("OnJoinedLobby");
                break;
            case PhotonWire.RoomList:
                object[] list = (object[])m[1];
                RoomList = new RoomInfo[list.Length];
                for (int i = 0; i < list.Length; i++)
                    RoomList[i] = new RoomInfo((object[])list[i]);
                Emit("OnReceivedRoomListUpdate");
                break;
            case PhotonWire.Joined:
                InLobby = false;
                CurrentRoom = new Room(this, (object[])m[2]);
                CurrentRoom.customProperties.Merge((Hashtable)m[3]);
                LocalPlayer.ID = (int)m[4];
                players.Clear();
                foreach (object[] item in (object[])m[5])
                    AddPlayer(item[0], item[1], item[2]);
                if ((bool)m[1])
                    Emit("OnCreatedRoom");
                Emit("OnJoinedRoom");
                break;
            case PhotonWire.Failed:
                byte request = (byte)m[1];
                string callback = request == PhotonWire.CreateRoom ? "OnPhotonCreateRoomFailed" : request == PhotonWire.JoinRoom ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed";
                Emit(callback, new object[] { new object[] { m[2], m[3] } });
                break;
            case PhotonWire.Left:
                CurrentRoom = null;
                players.Clear();
                LocalPlayer.ID = -1;
                Emit("OnLeftRoom");
                break;
            case PhotonWire.PlayerIn:
                player = AddPlayer(m[1], m[2], m[3]);
                Emit("OnPhotonPlayerConnected", player);
                break;
            case PhotonWire.PlayerOut:
                PhotonPlayer master = MasterClient;
                player = GetPlayer((int)m[1]);
                if (player == null)
                    break;
                players.Remove(player);
                CurrentRoom.playerCount = players.Count;
                Emit("OnPhotonPlayerDisconnected", player);
                if (MasterClient != master)
                    Emit("OnMasterClientSwitched", MasterClient);
                break;
            case PhotonWire.PlayerProps:
                player = m[1] as PhotonPlayer;
                if (player == null)
                    player = GetPlayer((int)m[1]);
                if (player == null)
                    break;
                player.customProperties.Merge((Hashtable)m[2]);
                Emit("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { player, m[2] } });
                break;
            case PhotonWire.RoomUpdate:
                // Room property changes raise no callback here, where PUN calls
                // OnPhotonCustomRoomPropertiesChanged.
                if (m[1] != null)
                    CurrentRoom.customProperties.Merge((Hashtable)m[1]);
                ((RoomInfo)CurrentRoom).open = (bool)m[2];
                break;
            case PhotonWire.Rpc:
                Receive("RPC", (string)m[3], (int)m[2], GetPlayer((int)m[1]), (object[])m[4]);
                break;
            case PhotonWire.Instantiate:
                Receive("Instantiate", (string)m[2], (int)m[5], GetPlayer((int)m[1]), new object[] { m[3], m[4] });
                break;
            case PhotonWire.Serialize:
                Receive("Serialize", "OnPhotonSerializeView", (int)m[2], GetPlayer((int)m[1]), (object[])m[3]);
                break;
            case PhotonWire.Lost:
            case PhotonWire.ConnectFailed:
            case PhotonWire.Closed:
                // A connection that ends inside a room leaves the room first.
                bool inRoom = CurrentRoom != null;
                if (code == PhotonWire.Lost)
                    Reset();
                if (inRoom)
                {
                    CurrentRoom = null;
                    players.Clear();
                    Emit("OnLeftRoom");
                }
                if (code != PhotonWire.Closed)
                    Emit("OnConnectionFail", code == PhotonWire.Lost ? DisconnectCause.Exception : DisconnectCause.ExceptionOnConnect);
                Emit("OnDisconnectedFromPhoton");
                break;
        }
    }

    private PhotonPlayer AddPlayer(object actor, object name, object props)
    {
        int id = (int)actor;
        PhotonPlayer player = id == LocalPlayer.ID ? LocalPlayer : new PhotonPlayer(this, id, (string)name, false);
        player.customProperties.Merge((Hashtable)props);
        players.Add(player);
        players.Sort((a, b) => a.ID.CompareTo(b.ID));
        CurrentRoom.playerCount = players.Count;
        return player;
    }

    private void Emit(string name, params object[] args)
    {
        Receive(name, null, 0, null, args);
    }

    private void Receive(string name, string method, int viewID, PhotonPlayer sender, object[] args)
    {
        if (!dispatchToScene)
        {
            Log.Add(new PhotonEvent { Name = name, Method = method, ViewID = viewID, Sender = sender, Args = args });
            return;
        }
        if (name == "Instantiate")
        {
            Build(method, (Vector3)args[0], (Quaternion)args[1], viewID, sender);
            return;
        }
        if (method == null)
        {
            // Only PunBehaviour components on active objects get these callbacks, where PUN calls
            // any MonoBehaviour that has a method of that name.
            MethodInfo callback = typeof(Photon.PunBehaviour).GetMethod(name);
            foreach (Photon.PunBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
            {
                if (behaviour != null)
                    Call(callback, behaviour, args);
            }
            return;
        }
        PhotonView view = FindView(viewID);
        if (view == null && name == "RPC")
            Debug.LogWarning("Photon: no PhotonView " + viewID + " for RPC " + method);
        else if (view != null && name == "RPC")
            InvokeRpc(view, method, args);
        else if (view != null && view.observed != null)
            CallByName(view.observed, "OnPhotonSerializeView", new PhotonStream(false, args), new PhotonMessageInfo(sender));
    }

    // Builds the prefab (its views numbered from firstViewId and owned by owner before their Awake),
    // then calls OnPhotonInstantiate on its components.
    internal GameObject Build(string prefabName, Vector3 position, Quaternion rotation, int firstViewId, PhotonPlayer owner)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Photon: no prefab at Resources/" + prefabName);
            return null;
        }
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < views.Length; i++)
        {
            views[i].viewID = firstViewId + i;
            views[i].ownerId = owner == null ? 0 : owner.ID;
        }
        GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView view in views)
        {
            view.viewID = 0;
            view.ownerId = 0;
        }
        PhotonMessageInfo info = new PhotonMessageInfo(owner);
        foreach (UnityEngine.MonoBehaviour behaviour in instance.GetComponents<UnityEngine.MonoBehaviour>())
            CallByName(behaviour, "OnPhotonInstantiate", info);
        return instance;
    }

    internal void SerializeViews()
    {
        if (CurrentRoom == null)
            return;
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (view.enabled && view.observed != null && view.ownerId == LocalPlayer.ID)
            {
                PhotonStream stream = new PhotonStream(true, new object[0]);
                CallByName(view.observed, "OnPhotonSerializeView", stream, new PhotonMessageInfo(LocalPlayer));
                SendSerialize(view.viewID, stream.ToArray());
            }
        }
    }

    private static PhotonView FindView(int viewID)
    {
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (view.viewID == viewID)
                return view;
        }
        return null;
    }

    // Calls the [PunRPC] method of that name (private or inherited too) on every component of the
    // view's object; missing trailing arguments take their defaults.
    internal static void InvokeRpc(PhotonView view, string methodName, object[] args)
    {
        foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            for (Type type = behaviour.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo found = null;
                foreach (MethodInfo method in type.GetMethods(AnyMethod | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = method.GetParameters();
                    // A trailing PhotonMessageInfo parameter is filled only when it is optional,
                    // and then with its default, where PUN passes the sender's message info in it.
                    if (method.Name == methodName && method.IsDefined(typeof(PunRPC), true) && ps.Length >= args.Length
                        && (ps.Length == args.Length || ps[args.Length].IsOptional))
                        found = method;
                }
                if (found == null)
                    continue;
                object[] full = new object[found.GetParameters().Length];
                for (int i = 0; i < full.Length; i++)
                    full[i] = i < args.Length ? args[i] : found.GetParameters()[i].DefaultValue;
                Call(found, behaviour, full);
                break;
            }
        }
    }

    private static void CallByName(object target, string methodName, params object[] args)
    {
        MethodInfo method = target.GetType().GetMethod(methodName, AnyMethod);
        if (method != null)
            Call(method, target, args);
    }

    private static void Call(MethodInfo method, object target, object[] args)
    {
        try
        {
            method.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }
}
