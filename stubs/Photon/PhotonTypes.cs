// Stand-in for the Photon PUN client's small types: players, rooms, room options, targets,
// error codes, the RPC attribute, message info, the serialisation stream and Photon's Hashtable.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    // Reading a missing key gives null.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }

        internal void Merge(Hashtable changes)
        {
            foreach (KeyValuePair<object, object> pair in changes)
            {
                if (pair.Value == null)
                    Remove(pair.Key);
                else
                    base[pair.Key] = pair.Value;
            }
        }
    }
}

public enum PhotonTargets
{
    All,
    Others
}

public enum DisconnectCause
{
    ExceptionOnConnect,
    Exception
}

public class ErrorCode
{
    public const short GameIdAlreadyExists = 32766;
    public const short GameFull = 32765;
    public const short GameClosed = 32764;
    public const short NoRandomMatchFound = 32760;
    public const short GameDoesNotExist = 32758;
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class PhotonMessageInfo
{
    public PhotonPlayer sender;

    internal PhotonMessageInfo(PhotonPlayer sender)
    {
        this.sender = sender;
    }
}

// What an observed component writes with SendNext on its owner is read back in the same order with
// ReceiveNext on the other clients.
public class PhotonStream
{
    private readonly List<object> values;
    private int next;

    internal PhotonStream(bool writing, object[] received)
    {
        isWriting = writing;
        values = new List<object>(received);
    }

    public bool isWriting { get; private set; }

    public void SendNext(object obj)
    {
        values.Add(obj);
    }

    public object ReceiveNext()
    {
        return next < values.Count ? values[next++] : null;
    }

    internal object[] ToArray()
    {
        return values.ToArray();
    }
}

public class RoomOptions
{
    public byte maxPlayers;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomInfo
{
    internal RoomInfo(object[] info)
    {
        name = (string)info[0];
        playerCount = (int)info[1];
        maxPlayers = (byte)info[2];
        open = (bool)info[3];
    }

    public string name { get; internal set; }
    public int playerCount { get; internal set; }
    public byte maxPlayers { get; internal set; }
    public bool open { get; internal set; }
}

public class Room : RoomInfo
{
    private readonly PhotonClient client;

    internal Room(PhotonClient client, object[] info) : base(info)
    {
        this.client = client;
        customProperties = new Hashtable();
    }

    public Hashtable customProperties { get; private set; }

    // A closed room leaves the lobby's list and random joins.
    public new bool open
    {
        get { return base.open; }
        set
        {
            base.open = value;
            client.UpdateRoom(null, value);
        }
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        customProperties.Merge(propertiesToSet);
        client.UpdateRoom(propertiesToSet, base.open);
    }
}

public class PhotonPlayer
{
    private readonly PhotonClient client;

    internal PhotonPlayer(PhotonClient client, int id, string name, bool isLocal)
    {
        this.client = client;
        ID = id;
        this.name = name;
        this.isLocal = isLocal;
        customProperties = new Hashtable();
    }

    public string name;

    // The actor number in the room; -1 outside rooms.
    public int ID { get; internal set; }

    public bool isLocal { get; private set; }

    public Hashtable customProperties { get; private set; }

    public bool isMasterClient
    {
        get { return client.MasterClient == this; }
    }

    // Merged here at once; in a room every member then gets OnPhotonPlayerPropertiesChanged.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        customProperties.Merge(propertiesToSet);
        client.SendPlayerProperties(this, propertiesToSet);
    }
}

// Automatic scene sync is off, so only the paused-load flag does anything.
public class NetworkingPeer
{
    // Set before a scene load with the message queue stopped; the queue runs again once it ends.
    public bool loadingLevelAndPausedNetwork;

    public void SetLevelInPropsIfSynced(object levelId)
    {
    }
}
