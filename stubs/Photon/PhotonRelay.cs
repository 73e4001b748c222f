// Stand-in for the Photon cloud server: a loopback TCP relay that keeps the lobby and the rooms
// and passes messages between the clients of a room.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;

public class PhotonRelay
{
    private class Peer
    {
        public TcpClient Tcp;
        public RelayRoom Room;
        public int Actor;
        public string Name;
        public Hashtable Props;
        public bool InLobby;
    }

    private class RelayRoom
    {
        public string Name;
        public byte MaxPlayers;
        public bool Open = true;
        public Hashtable Props = new Hashtable();
        public List<Peer> Peers = new List<Peer>();
        public int NextActor = 1;
    }

    private TcpListener listener;
    private readonly List<Peer> peers = new List<Peer>();
    private readonly Dictionary<string, RelayRoom> rooms = new Dictionary<string, RelayRoom>();
    private double startTime;

    // Listens on 127.0.0.1 at the port (0 picks a free one) and returns the bound port.
    public int Start(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        startTime = PhotonWire.Now();
        Thread thread = new Thread(AcceptLoop);
        thread.IsBackground = true;
        thread.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    // Stops listening and drops every client, which then sees its connection lost.
    public void Stop()
    {
        listener.Stop();
        lock (peers)
        {
            foreach (Peer peer in peers)
                peer.Tcp.Close();
            peers.Clear();
            rooms.Clear();
        }
    }

    private void AcceptLoop()
    {
        try
        {
            while (true)
            {
                Peer peer = new Peer();
                peer.Tcp = listener.AcceptTcpClient();
                peer.Tcp.NoDelay = true;
                lock (peers)
                {
                    peers.Add(peer);
                    Send(peer, PhotonWire.Welcome, startTime);
                }
                Thread thread = new Thread(() => Serve(peer));
                thread.IsBackground = true;
                thread.Start();
            }
        }
        catch (Exception)
        {
            // The listener was stopped.
        }
    }

    private void Serve(Peer peer)
    {
        try
        {
            BinaryReader reader = new BinaryReader(peer.Tcp.GetStream());
            while (true)
            {
                object[] message = (object[])PhotonWire.Read(reader);
                lock (peers)
                    Handle(peer, message);
            }
        }
        catch (Exception)
        {
            // Closed by the client, or dropped by Stop.
        }
        lock (peers)
        {
            Leave(peer, false);
            peers.Remove(peer);
            peer.Tcp.Close();
        }
    }

    private void Handle(Peer peer, object[] m)
    {
        byte code = (byte)m[0];
        RelayRoom room = null;
        if (code == PhotonWire.JoinLobby)
        {
            peer.InLobby = true;
            Send(peer, PhotonWire.Lobby);
            Send(peer, PhotonWire.RoomList, RoomList());
            return;
        }
        if (code == PhotonWire.LeaveRoom)
        {
            Leave(peer, true);
            return;
        }
        if (code <= PhotonWire.JoinRandom)
        {
            // Create, join and random join: roomName, maxPlayers, playerName, playerProps.
            if (peer.Room != null)
                return;
            string name = (string)m[1];
            if (code != PhotonWire.JoinRandom)
                rooms.TryGetValue(name, out room);
            foreach (RelayRoom candidate in rooms.Values)
            {
                if (code == PhotonWire.JoinRandom && room == null && candidate.Open && !IsFull(candidate))
                    room = candidate;
            }
            short error = 0;
            if (code == PhotonWire.CreateRoom && room != null)
                error = ErrorCode.GameIdAlreadyExists;
            else if (code != PhotonWire.CreateRoom && room == null)
                error = code == PhotonWire.JoinRandom ? ErrorCode.NoRandomMatchFound : ErrorCode.GameDoesNotExist;
            else if (code == PhotonWire.JoinRoom && !room.Open)
                error = ErrorCode.GameClosed;
            else if (code == PhotonWire.JoinRoom && IsFull(room))
                error = ErrorCode.GameFull;
            if (error != 0)
            {
                Send(peer, PhotonWire.Failed, code, error, "Request failed with error code " + error + ".");
                return;
            }
            if (room == null)
            {
                room = new RelayRoom();
                room.Name = name;
                room.MaxPlayers = (byte)m[2];
                rooms[name] = room;
            }
            Enter(peer, room, (string)m[3], (Hashtable)m[4], code == PhotonWire.CreateRoom);
            return;
        }
        room = peer.Room;
        if (room == null)
            return;
        if (code == PhotonWire.PlayerProps)
        {
            foreach (Peer target in room.Peers)
            {
                if (target.Actor == (int)m[1])
                    target.Props.Merge((Hashtable)m[2]);
            }
            SendRoom(room, null, m);
        }
        else if (code == PhotonWire.RoomUpdate)
        {
            if (m[1] != null)
                room.Props.Merge((Hashtable)m[1]);
            room.Open = (bool)m[2];
            SendRoom(room, peer, m);
            SendLists();
        }
        else
        {
            object[] relayed = new object[m.Length + 1];
            relayed[0] = code;
            relayed[1] = peer.Actor;
            Array.Copy(m, 1, relayed, 2, m.Length - 1);
            SendRoom(room, peer, relayed);
        }
    }

    private void Enter(Peer peer, RelayRoom room, string name, Hashtable props, bool created)
    {
        peer.Room = room;
        peer.Actor = room.NextActor++;
        peer.Name = name;
        peer.Props = props;
        peer.InLobby = false;
        room.Peers.Add(peer);
        object[] players = new object[room.Peers.Count];
        for (int i = 0; i < players.Length; i++)
        {
            Peer member = room.Peers[i];
            players[i] = new object[] { member.Actor, member.Name, member.Props };
        }
        Send(peer, PhotonWire.Joined, created, Info(room), room.Props, peer.Actor, players);
        SendRoom(room, peer, new object[] { PhotonWire.PlayerIn, peer.Actor, name, props });
        SendLists();
    }

    private void Leave(Peer peer, bool backToLobby)
    {
        RelayRoom room = peer.Room;
        if (room == null)
            return;
        room.Peers.Remove(peer);
        peer.Room = null;
        if (room.Peers.Count == 0)
            rooms.Remove(room.Name);
        SendRoom(room, null, new object[] { PhotonWire.PlayerOut, peer.Actor });
        if (backToLobby)
        {
            Send(peer, PhotonWire.Left);
            peer.InLobby = true;
            Send(peer, PhotonWire.Lobby);
        }
        SendLists();
    }

    private static bool IsFull(RelayRoom room)
    {
        return room.MaxPlayers > 0 && room.Peers.Count >= room.MaxPlayers;
    }

    private object[] RoomList()
    {
        List<object> list = new List<object>();
        foreach (RelayRoom room in rooms.Values)
        {
            if (room.Open)
                list.Add(Info(room));
        }
        return list.ToArray();
    }

    private static object[] Info(RelayRoom room)
    {
        // Lobby entries carry no custom room properties here, while Photon's room list also
        // carries the properties a room chose to show in the lobby.
        return new object[] { room.Name, room.Peers.Count, room.MaxPlayers, room.Open };
    }

    private void SendLists()
    {
        object[] list = RoomList();
        foreach (Peer peer in peers)
        {
            if (peer.InLobby)
                Send(peer, PhotonWire.RoomList, list);
        }
    }

    private void SendRoom(RelayRoom room, Peer except, object[] message)
    {
        foreach (Peer peer in room.Peers)
        {
            if (peer != except)
                Send(peer, message);
        }
    }

    private static void Send(Peer peer, params object[] message)
    {
        byte[] bytes = PhotonWire.Encode(message);
        try
        {
            lock (peer)
                peer.Tcp.GetStream().Write(bytes, 0, bytes.Length);
        }
        catch (Exception)
        {
            // Its reader thread will see the closed socket and remove it.
            peer.Tcp.Close();
        }
    }
}
