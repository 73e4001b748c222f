// Stand-in for the Photon network protocol: the message codes and a small tagged binary format
// shared by the client and the relay, in which every value keeps its exact type.
using System;
using System.IO;
using ExitGames.Client.Photon;
using UnityEngine;

internal static class PhotonWire
{
    // Client to relay.
    public const byte JoinLobby = 1;
    public const byte CreateRoom = 2;
    public const byte JoinRoom = 3;
    public const byte JoinRandom = 4;
    public const byte LeaveRoom = 5;
    public const byte PlayerProps = 6;
    public const byte RoomUpdate = 7;
    // The relay passes these on to the others with the sender's actor number after the code.
    public const byte Rpc = 8;
    public const byte Instantiate = 9;
    public const byte Serialize = 10;
    // Relay to client.
    public const byte Welcome = 20;
    public const byte Lobby = 21;
    public const byte RoomList = 22;
    public const byte Joined = 23;
    public const byte Failed = 24;
    public const byte Left = 25;
    public const byte PlayerIn = 26;
    public const byte PlayerOut = 27;
    // Queued by the client itself.
    public const byte Lost = 30;
    public const byte Closed = 31;
    public const byte ConnectFailed = 32;

    // A value's tag is its type's index here; 12 marks an array, followed by its element's tag.
    private static readonly Type[] types =
    {
        null, typeof(int), typeof(short), typeof(byte), typeof(float), typeof(double), typeof(bool),
        typeof(string), typeof(Vector3), typeof(Quaternion), typeof(Hashtable), typeof(object)
    };

    // The wall clock in seconds; the clients count the relay's clock from the start it sends.
    public static double Now()
    {
        return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
    }

    public static byte[] Encode(object[] message)
    {
        MemoryStream stream = new MemoryStream();
        Write(new BinaryWriter(stream), message);
        return stream.ToArray();
    }

    public static void Write(BinaryWriter w, object value)
    {
        if (value == null)
        {
            w.Write((byte)0);
            return;
        }
        Type type = value.GetType();
        if (type.IsArray)
        {
            Array array = (Array)value;
            w.Write((byte)12);
            w.Write((byte)Tag(type.GetElementType()));
            w.Write(array.Length);
            foreach (object item in array)
                Write(w, item);
            return;
        }
        int tag = Tag(type);
        w.Write((byte)tag);
        switch (tag)
        {
            case 1: w.Write((int)value); break;
            case 2: w.Write((short)value); break;
            case 3: w.Write((byte)value); break;
            case 4: w.Write((float)value); break;
            case 5: w.Write((double)value); break;
            case 6: w.Write((bool)value); break;
            case 7: w.Write((string)value); break;
            case 8:
                Vector3 v = (Vector3)value;
                w.Write(v.x); w.Write(v.y); w.Write(v.z);
                break;
            case 9:
                Quaternion q = (Quaternion)value;
                w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w);
                break;
            case 10:
                Hashtable table = (Hashtable)value;
                w.Write(table.Count);
                foreach (System.Collections.Generic.KeyValuePair<object, object> pair in table)
                {
                    Write(w, pair.Key);
                    Write(w, pair.Value);
                }
                break;
        }
    }

    public static object Read(BinaryReader r)
    {
        byte tag = r.ReadByte();
        switch (tag)
        {
            case 0: return null;
            case 1: return r.ReadInt32();
            case 2: return r.ReadInt16();
            case 3: return r.ReadByte();
            case 4: return r.ReadSingle();
            case 5: return r.ReadDouble();
            case 6: return r.ReadBoolean();
            case 7: return r.ReadString();
            case 8: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 9: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 10:
                Hashtable table = new Hashtable();
                int count = r.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    object key = Read(r);
                    table[key] = Read(r);
                }
                return table;
            case 12:
                Type element = types[r.ReadByte()];
                Array array = Array.CreateInstance(element, r.ReadInt32());
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(Read(r), i);
                return array;
        }
        throw new InvalidDataException("Unknown value tag " + tag);
    }

    private static int Tag(Type type)
    {
        // Only the types in the table can be sent, so a long, a Vector2, a PhotonPlayer or a type
        // added with PhotonPeer.RegisterType throws here, though PUN's own protocol carries all of
        // them.
        int tag = Array.IndexOf(types, type);
        if (tag < 1)
            throw new ArgumentException("Photon cannot send a value of type " + type);
        return tag;
    }
}
