/*
 * Drives the online menu: the nickname panel, then a Photon connection, then the lobby room list,
 * then a two-seat room, then the race scene. Each asynchronous Photon call shows the preloader
 * with a message, and the matching callback hides it and switches panels. The local player's
 * stats, car and ready flag are published as custom properties. Any change to them fires
 * OnPhotonPlayerPropertiesChanged, which makes every client redraw the room through UpdateRoom.
 * The master picks the track through the UpdateTrack RPC, which also clears readiness. Once the
 * guest is ready, the master closes the room and sends LoadRace to everyone.
 */
using System.Collections;
using System.Collections.Generic;
using RALNEDEX;
using Photon;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PUNMenu : PunBehaviour
{
    public Transform startButton;
    public Transform readyButton;
    public Transform roomPanel;
    public Transform nicknamePanel;
    public Transform lobbyPanel;

    [Header("Nickname")]
    public InputField edtNickname;
    public Button setNicknameButton;

    [Header("Tracks")]
    public Image trackSprite;
    public Text trackNumberText;
    public Button nextLevelButton;
    public Button prevLevelButton;

    [Header("Players")]
    public PlayerInfoHolder hostHolder;
    public PlayerInfoHolder playerHolder;
    public Text earnXPText;
    public PlayerInfoHolder menuPlayerHolder;

    [Header("Cars")]
    public string unknownCarName;
    public Sprite unknownCarIcon;

    [Header("Preloader")]
    public GameObject preloaderPanel;
    public Text preloaderMessage;

    [Header("Lobby")]
    public Transform lobbyContent;
    public GameObject buttonPrefab;
    public GameObject emptyRoomsText;

    [Space]
    public bool IsReady = false;

    private int carIndex;

    /// <summary>
    /// Zero-based index into availableLevels; the room property stores it plus one.
    /// </summary>
    private int trackIndex;

    private List<LevelController> availableLevels;

    private List<CarConfig> availableCars;

    [Space]
    public string nextLevelEarnXpFormat = "Earn {0} XP to reach next level";
    
    [Header("Text")]
    public string loadingText = "Loading...";
    public string enteringLobbyText = "Entring lobby...";
    public string connectingText = "Connecting...";
    public string creatingText = "Creating...";
    public string findingRoomText = "Finding game...";
    public string joiningRoomText = "Joining game...";

    [Header("Room")]
    public byte MaxPlayers = 2;

    private List<RoomJoiner> rooms = new List<RoomJoiner>();

    void Start()
    {
        HidePreloader();

        roomPanel.gameObject.SetActive(false);
        lobbyPanel.gameObject.SetActive(false);
        nicknamePanel.gameObject.SetActive(true);

        LoadLevels();

        LoadCars();

        // When Photon is still connected, for example on returning from a race, the connect step
        // is skipped and the lobby state is rebuilt directly.
        if (PhotonNetwork.connected)
            OnJoinedLobby();
    }

    private void LoadLevels()
    {
        availableLevels = new List<LevelController>();

        // List order defines the track index shared over the network, so every client must load
        // the same locations in the same order.
        foreach (GameObject gameObject in OGResources.Locations.GetAll())
            availableLevels.Add(gameObject.GetComponent<LevelController>());

        // Shows the first track; with no levels UpdateTrack rejects index 0 and leaves the UI
        // unchanged.
        UpdateTrack(0);
    }

    private void LoadCars()
    {
        availableCars = new List<CarConfig>();

        // List order must match the car indexes other players publish, because FillPlayerData
        // looks icons up by that index.
        foreach (GameObject gameObject in OGResources.Cars.GetAll())
            availableCars.Add(gameObject.GetComponent<CarConfig>());
    }

    public void OnNicknameTextChanged(string name)
    {
        setNicknameButton.interactable = !string.IsNullOrEmpty(name);
    }

    public void EnteredNickname()
    {
        ShowPreloaderWithText(connectingText);

        PhotonNetwork.player.name = edtNickname.text;

        // The nickname is set before connecting so the player name is in place for the session.
        PhotonNetwork.ConnectUsingSettings("v1.0");
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("Connected");

        // Still being in a room after reaching the master server is handled as a rejoin; otherwise
        // the lobby join continues and OnJoinedLobby hides the preloader.
        if (PhotonNetwork.room != null)
        {
            OnJoinedRoom();
        }
        else
        {
            PhotonNetwork.JoinLobby();

            ShowPreloaderWithText(enteringLobbyText);
        }
    }

    public override void OnConnectionFail(DisconnectCause cause)
    {
        HidePreloader();
    }

    public override void OnJoinedLobby()
    {
        Debug.Log("Join lobby");

        nicknamePanel.gameObject.SetActive(false);
        lobbyPanel.gameObject.SetActive(true);
        
        HidePreloader();

        IsReady = false;

        // Published before FillPlayerData because that method unboxes every player key and expects
        // all of them to be present.
        UpdatePlayerProperties();

        FillPlayerData(menuPlayerHolder, PhotonNetwork.player);
        
        earnXPText.text = string.Format(nextLevelEarnXpFormat, PlayerInfo.XPToNextLevel);

        if (PhotonNetwork.room != null)
        {
            OnJoinedRoom();
        }
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        HidePreloader();

        // Redraws the room list so a room that has filled or closed is no longer offered.
        OnReceivedRoomListUpdate();
    }

    private void UpdatePlayerProperties()
    {
        PhotonPlayer player = PhotonNetwork.player;

        Hashtable playerProperties = new Hashtable()
        {
            { PlayerProperty.RATING_PROPERTY, PlayerInfo.OnlineRating },
            { PlayerProperty.WINS_PROPERTY, PlayerInfo.OnlineWins },
            { PlayerProperty.LOOSES_PROPERTY, PlayerInfo.OnlineLooses },
            { PlayerProperty.CAR_PROPERTY, PlayerInfo.CurrentCarIndex },
            { PlayerProperty.CAR_COLOR_PROPERTY, 0 },
            { PlayerProperty.PLAYER_LEVEL_PROPERTY, PlayerInfo.PlayerLevel },
            { PlayerProperty.PLAYER_READY_PROPERTY, IsReady }
        };

        player.SetCustomProperties(playerProperties);
    }

    private void UpdateRoomProperties()
    {
        // Only the master writes room properties; other clients run this through UpdateTrack but
        // do nothing.
        if (PhotonNetwork.player.isMasterClient)
        {
            Room room = PhotonNetwork.room;

            var properties = new Hashtable()
            {
                {RoomProperty.TRACK_PROPERTY, trackIndex + 1}
            };

            room.SetCustomProperties(properties);
        }
    }

    public void CreateGame()
    {
        CreateGame(PhotonNetwork.player.name);
    }

    public void CreateGame(string name)
    {
        RoomOptions options = new RoomOptions();

        options.maxPlayers = MaxPlayers;

        // The room is named after the nickname; a name clash is retried in
        // OnPhotonCreateRoomFailed.
        PhotonNetwork.CreateRoom(name, options, TypedLobby.Default);

        ShowPreloaderWithText(creatingText);
    }

    public void QuickGame()
    {
        ShowPreloaderWithText(findingRoomText);

        PhotonNetwork.JoinRandomRoom();
    }

    public void JoinRoom(string name)
    {
        ShowPreloaderWithText(joiningRoomText);

        PhotonNetwork.JoinRoom(name);
    }

    public override void OnReceivedRoomListUpdate()
    {
        Debug.Log("Update room list");
        
        // Destroy is deferred to the end of the frame, so childCount and the indexes stay stable
        // while the loop runs.
        for (int i = 0; i < lobbyContent.childCount; i++)
            Destroy(lobbyContent.GetChild(i).gameObject);

        RoomInfo[] rooms = PhotonNetwork.GetRoomList();

        foreach (RoomInfo room in rooms)
        {
            // Closed rooms, including those closed by CallLoadRace, are not listed.
            if (!room.open)
                continue;

            GameObject button = Instantiate(buttonPrefab);

            // Copied into a local so each button's listener joins its own room.
            string roomName = room.name;

            string roomDesc = CreateRoomName(room.name.Trim(), 0, room.playerCount, room.maxPlayers);

            button.GetComponentInChildren<Text>().text = roomDesc;
            button.GetComponent<Button>().onClick.AddListener(() => JoinRoom(roomName));

            button.transform.SetParent(lobbyContent, false);
        }

        // The placeholder text is shown only when no open room exists, which matches an empty list
        // of buttons.
        emptyRoomsText.SetActive(!System.Array.Exists(rooms, r => r.open));
    }

    public override void OnPhotonCreateRoomFailed(object[] codeMessage)
    {
        print("Create fail");

        HidePreloader();

        // On a duplicate name it retries with the game time appended, so "Max" at 12.5 seconds
        // becomes "Max12.5", and the preloader is shown again.
        if ((short)codeMessage[0] == ErrorCode.GameIdAlreadyExists)
        {
            CreateGame(PhotonNetwork.player.name + Time.time.ToString());
        }

        base.OnPhotonCreateRoomFailed(codeMessage);
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        HidePreloader();
    }

    public override void OnDisconnectedFromPhoton()
    {
        // The room panel is not toggled here; it is hidden by OnLeftRoom.
        lobbyPanel.gameObject.SetActive(false);
        nicknamePanel.gameObject.SetActive(true);
    }

    public override void OnCreatedRoom()
    {
        HidePreloader();
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("Join room");

        HidePreloader();

        lobbyPanel.gameObject.SetActive(false);
        roomPanel.gameObject.SetActive(true);

        // Every join starts unready and republishes, so the room shows fresh properties for this
        // player.
        IsReady = false;

        UpdatePlayerProperties();
    }

    public override void OnLeftRoom()
    {
        roomPanel.gameObject.SetActive(false);
        lobbyPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called locally from the Photon callbacks and also exposed as an RPC.
    /// </summary>
    [PunRPC]
    void UpdateRoom()
    {
        Debug.Log("Update room");

        hostHolder.Clear();
        playerHolder.Clear();

        // The master fills hostHolder and every other player fills playerHolder, so with more than
        // two players the last one listed is shown.
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (player.isMasterClient)
                FillPlayerData(hostHolder, player);
            else
                FillPlayerData(playerHolder, player);
        }

        UpdateTrackButtons();
        UpdatePlayButtons();
    }

    void FillPlayerData(PlayerInfoHolder holder, PhotonPlayer player)
    {
        // Direct unboxing casts, so a key that is missing or of another type throws; rating must
        // be published as a float.
        float rating = (float)player.customProperties[PlayerProperty.RATING_PROPERTY];
        int wins = (int)player.customProperties[PlayerProperty.WINS_PROPERTY];
        int looses = (int)player.customProperties[PlayerProperty.LOOSES_PROPERTY];
        int carIndex = (int)player.customProperties[PlayerProperty.CAR_PROPERTY];
        int carColorIndex = (int)player.customProperties[PlayerProperty.CAR_COLOR_PROPERTY];
        bool isReady = (bool)player.customProperties[PlayerProperty.PLAYER_READY_PROPERTY];
        int playerLevel = (int)player.customProperties[PlayerProperty.PLAYER_LEVEL_PROPERTY];

        if (holder.placeholderObject)
            holder.placeholderObject.SetActive(false);

        if (holder.mainPanel)
            holder.mainPanel.SetActive(true);

        // Out-of-range indexes, including -1, fall back to the unknown car icon.
        if (carIndex >= 0 && carIndex < availableCars.Count)
            holder.CarIcon.sprite = availableCars[carIndex].CarIcon;
        else
            holder.CarIcon.sprite = unknownCarIcon;

        holder.NameText.text = player.name;
        holder.levelText.text = playerLevel.ToString();
        holder.wins.text = wins.ToString();
        holder.looses.text = looses.ToString();

        if (holder.readyObject)
            holder.readyObject.SetActive(isReady);

        // Example: 3 wins and 1 loss give 3 / 4 * 100 = 75.00%; zero games give 0 and avoid
        // dividing by zero.
        float winLooseRate = (wins + looses) > 0 ? (float)wins / (wins + looses) * 100 : 0;

        holder.winLooseRate.text = string.Format("{0:0.00}%", winLooseRate);
    }

    public void ChangeReadyState()
    {
        // Readiness is only ever set here; it is cleared by a track change or by joining a room or
        // the lobby.
        IsReady = true;

        UpdatePlayerProperties();

        UpdatePlayButtons();
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        UpdateRoom();

        // Sends this client's track to the newcomer, who otherwise would still show track 0.
        photonView.RPC("UpdateTrack", PhotonTargets.Others, trackIndex);
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer disconnetedPlayer)
    {
        UpdateRoom();
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        // The ready update published in the lobby would otherwise fill the room panels outside a
        // room.
        if (PhotonNetwork.room != null)
            UpdateRoom();
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        UpdateRoom();
    }

    public void NextTrack()
    {
        // Bounds are checked before sending; the RPC goes to All so this client updates through
        // the same path.
        if (trackIndex < availableLevels.Count - 1)
        {
            trackIndex++;

            photonView.RPC("UpdateTrack", PhotonTargets.All, trackIndex);
        }
    }

    public void PreviousTrack()
    {
        if (trackIndex > 0)
        {
            trackIndex--;

            photonView.RPC("UpdateTrack", PhotonTargets.All, trackIndex);
        }
    }

    private void UpdateTrackButtons()
    {
        bool isMaster = PhotonNetwork.player.isMasterClient;

        nextLevelButton.gameObject.SetActive(isMaster && trackIndex < availableLevels.Count - 1);
        prevLevelButton.gameObject.SetActive(isMaster && trackIndex > 0);
    }

    private void UpdatePlayButtons()
    {
        bool isMaster = PhotonNetwork.player.isMasterClient;

        // Readiness is read from the guest's ready indicator, which FillPlayerData set from the
        // guest's published flag.
        startButton.gameObject.SetActive(isMaster && playerHolder.readyObject && playerHolder.readyObject.GetActive());
        readyButton.gameObject.SetActive(!isMaster && !IsReady);
    }

    [PunRPC]
    public void UpdateTrack(int index)
    {
        // Out-of-range indexes, such as a value from a client with fewer levels, are ignored.
        if (index < 0 || index >= availableLevels.Count)
            return;

        trackIndex = index;

        trackNumberText.text = (trackIndex + 1).ToString();
        trackSprite.sprite = availableLevels[trackIndex].levelPreviewImage;

        UpdateTrackButtons();

        // A track change clears readiness, so the guest must confirm again for the new track.
        if (IsReady)
        {
            IsReady = false;
            
            UpdatePlayerProperties();

            UpdatePlayButtons();
        }

        UpdateRoomProperties();
    }

    public void CallLoadRace()
    {
        // Closing the room removes it from room lists and stops new players joining during the
        // race.
        PhotonNetwork.room.open = false;

        photonView.RPC("LoadRace", PhotonTargets.All);
    }

    [PunRPC]
    public void LoadRace()
    {
        // The track reaches the race scene through SceneTransaction under "level".
        SceneTransaction.Instance.Put("level", trackIndex);

        LoadLevel(6);
    }

    public void OnBackPressed()
    {
        // Back steps out one layer at a time: preloader, then room, then lobby, then the main
        // menu.
        if (preloaderPanel.GetActive())
        {
            HidePreloader();
        }
        else if (roomPanel.gameObject.GetActive())
        {
            PhotonNetwork.LeaveRoom();
        }
        else if (lobbyPanel.gameObject.GetActive())
        {
            PhotonNetwork.Disconnect();
        }
        else
        {
            LoadLevel((int)OGScene.MAIN_MENU);
        }
    }

    public void ShowPreloaderWithText(string text)
    {
        preloaderPanel.SetActive(true);

        preloaderMessage.text = text;
    }

    public void HidePreloader()
    {
        preloaderPanel.SetActive(false);
    }

    void LoadLevel(int index)
    {
        PhotonNetwork.networkingPeer.SetLevelInPropsIfSynced(index);
        // The message queue is paused so RPCs arriving during the scene load are not handled by
        // this menu; the loading flag tells Photon to resume it after the load.
        PhotonNetwork.isMessageQueueRunning = false;
        PhotonNetwork.networkingPeer.loadingLevelAndPausedNetwork = true;

        SceneLoader.LoadScene(index, true, true);
    }

    private string CreateRoomName(string name, int track, int players, int maxPlayers)
    {
        
        // Example: room "Max" with 1 of 2 players gives "Max | 1/2".
        return string.Format("{0} | {1}/{2}", name, players, maxPlayers);
    }
}
