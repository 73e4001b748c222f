/*
 * Wrappers that read and write custom properties of Photon rooms and players. The setters and the
 * setter-style methods only keep values locally, and Save sends them all to Photon in one
 * SetCustomProperties call. The getters read from the Photon object's property table, not from the
 * local fields. A value set here therefore shows up in a getter only after Save has run and the
 * property update has reached the table. A missing key reads as a default instead. PhotonRoom or
 * Player must be assigned before any getter or Save is used.
 */
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MultiplayerConstants
{
    public const string PROPERTY_CAR = "car";
    public const string PROPERTY_SPAWN = "spawn";
}

public class PhotonMatchmaker
{
    private void Start()
    {

    }
}

public class PhotonRoomHolder
{
    private const string ROOM_TYPE_PROPERTY = "room_type";
    private const string MAP_PROPERTY = "map";

    private PhotonRoomType type;
    private int map;

    public Room PhotonRoom { get; internal set; }

    /// <summary>
    /// Missing key falls back to Simple; a stored value that is not a boxed int makes the unboxing
    /// cast throw.
    /// </summary>
    public PhotonRoomType Type
    {
        get { return PhotonRoom.customProperties.ContainsKey(ROOM_TYPE_PROPERTY) ? (PhotonRoomType)(int)PhotonRoom.customProperties[ROOM_TYPE_PROPERTY] : PhotonRoomType.Simple; }
    }

    public int Map
    {
        // -1 means no map has been stored yet.
        get { return PhotonRoom.customProperties.ContainsKey(MAP_PROPERTY) ? (int)PhotonRoom.customProperties[MAP_PROPERTY] : -1; }
    }

    public PhotonRoomHolder SetType(PhotonRoomType type)
    {
        this.type = type;
        return this;
    }

    public PhotonRoomHolder SetMap(int index)
    {
        map = index;
        return this;
    }

    /// <summary>
    /// Both fields are always sent, so a field never set goes out as its default, for example 0 for
    /// map.
    /// </summary>
    public PhotonRoomHolder Save()
    {
        Hashtable properties = new Hashtable()
        {
            { ROOM_TYPE_PROPERTY, (int)type },
            { MAP_PROPERTY, map }
        };

        PhotonRoom.SetCustomProperties(properties);

        return this;
    }
}

public class PhotonPlayerHolder
{
    private const string CAR_PROPERTY = "player_car";
    private const string CAR_COLOR_PROPERTY = "car_color";

    private int carIndex;
    private int carColorIndex;

    public PhotonPlayer Player { get; internal set; }

    /// <summary>
    /// Only factory shown; it fills Player, and each getter and Save depend on it.
    /// </summary>
    public static PhotonPlayerHolder With(PhotonPlayer player)
    {
        return new PhotonPlayerHolder() { Player = player };
    }

    /// <summary>
    /// Reads come from the player's published properties while writes only stage carIndex, so Car =
    /// 3 still reads the old value until Save completes.
    /// </summary>
    public int Car
    {
        get
        {
            return Player.customProperties.ContainsKey(CAR_PROPERTY) ? (int)Player.customProperties[CAR_PROPERTY] : -1;
        }

        set { carIndex = value; }
    }

    public int CarColor
    {
        get
        {
            return Player.customProperties.ContainsKey(CAR_COLOR_PROPERTY) ? (int)Player.customProperties[CAR_COLOR_PROPERTY] : -1;
        }

        set { carColorIndex = value; }
    }

    /// <summary>
    /// Sends both staged indexes together; one never assigned is sent as 0.
    /// </summary>
    public PhotonPlayerHolder Save()
    {
        Hashtable properties = new Hashtable()
        {
            { CAR_PROPERTY, carIndex },
            { CAR_COLOR_PROPERTY, carColorIndex }
        };

        Player.SetCustomProperties(properties);

        return this;
    }
}
