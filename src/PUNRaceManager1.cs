/*
 * Runs one networked race on each client. Start builds the level, input controls and this player's
 * networked car, then reports the load to all clients. The master client starts a shared countdown
 * once every player has confirmed or 5 seconds have passed. Each client counts down to the same
 * network timestamp, shows GO for a second and enables input. A player who reaches all points
 * while in P wins, and a collision loses. Each outcome runs locally and sends the opposite outcome
 * to the others by RPC. Results change XP, rating and win/loss counts, which are published as
 * Photon player properties.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PUNRaceManager1 : Photon.PunBehaviour
{
    [Header("Preloader")]
    public GameObject preloaderPanel;
    public Text preloaderText;
    [Header("Level")]
    public GameObject gameContainer;
    public Transform levelContainer;
    public Text levelTimeText;
    [Header("Point indicators")]
    public Transform indicatorsContainer;
    public UnityEngine.Object indicatorPrefab;
    [Header("Input")]
    public UnityEngine.Object accelerometerPrefab;
    public UnityEngine.Object arrowsRightPrefab;
    public UnityEngine.Object arrowsLeftPrefab;
    public UnityEngine.Object visualWheelRightPrefab;
    public UnityEngine.Object visualWheelLeftPrefab;
    public Text countDownText;
    /// <summary>
    /// Counts seconds from scene start and serves as the load timeout before the race;
    /// StartRaceAsync resets it to zero so it becomes the race clock.
    /// </summary>
    public float raceTime;
    /// <summary>
    /// Photon network time at which the countdown ends, set through the StartCountdown RPC so every
    /// client counts to the same moment.
    /// </summary>
    public double startTimestamp;
    public Text timerText;
    [Space]
    public GameController.Transmission transmissionConfig;
    [Space]
    public Transform inputContainer;
    [Space]
    public int CurrentLevelIndex;
    [Space]
    public GameObject currentCar;
    public RALNEDEX.GameCameraController cameraController;
    public VehicleMobileInput mobileInput;
    public LevelController levelController;
    public CollidersDetector currentCarCollider;
    private float levelTime;
    /// <summary>
    /// Incremented by ConfirmLoad RPCs, including this client's own, because the RPC targets All.
    /// </summary>
    private int loadedPlayers;
    private int finishedPlayers;
    private RaceState state;
    /// <summary>
    /// Keeps StartRaceAsync from starting again on later frames: the COUNTDOWN branch keeps running
    /// until the coroutine switches state one second later.
    /// </summary>
    private bool raceStarting;
    [Space]
    public float countdownSeconds = 3f;
    [Header("Rating")]
    public float winRatingAmount = 100f;
    public float opponentLooseRatingAmount = 50f;
    public float looseRatingAmount = -100f;
    public float opponentWinRatingAmount = -50f;
    /// <summary>
    /// The placeholder receives the positive size of the loss.
    /// </summary>
    public string looseRatingFormat = "You loss {0} RP";
    public Color looseRatingTextColor = Color.red;
    public string earnRatingFormat = "Earned {0} RP";
    public Color earnRatingTextColor = Color.green;
    [Header("XP")]
    public int winXPAmount = 100;
    public int opponentLooseXPAmount = 50;
    public int looseXPAmount = 25;
    public int opponentWinXPAmount = 50;
    public string levelUpFormat = "Level {0} reached!";
    public string earnXPFormat = "+ {0} XP";
    public Color earnXPTextColor = Color.green;
    [Space]
    public Text ratingText;
    [Space]
    public Text levelUpText;
    [Space]
    public Text xpText;
    [Space]
    public string waitingPlayertText = "Waiting for opponents...";

    public GameController.GameStateSettings completeLevelSettings = new GameController.GameStateSettings();
    public GameController.GameStateSettings failedLevelSettings = new GameController.GameStateSettings();
    public GameController.GameStateSettings screenShotSettings = new GameController.GameStateSettings();

    public Color[] availableCarColors = new Color[0];

    public Color reachedColor = Color.green;
    public Color inactiveColor = Color.grey;

    /// <summary>
    /// Order matters: indicators need the level controller from LoadLevel, CreateCar assigns the
    /// input made by InitializeInput, and the transmission call needs the camera that CreateCar
    /// finds.
    /// </summary>
    private void Start()
    {
        if (!LoadLevel())
        {
            Debug.Log ("ERROR when loading level");
            // Without a valid level the client goes back to the lobby and skips the rest of the
            // setup.
            RALNEDEX.SceneLoader.LoadScene((int)RALNEDEX.OGScene.LOBBY, true, true);
            return;
        }

        InitializeIndicators();
        InitializeInput();
        CreateCar();
        SetCurrenttransmissionType(0f);

        // Every client sends this once, so the master can compare the count with the player list.
        photonView.RPC("ConfirmLoad", PhotonTargets.All);

        ShowPreloader(waitingPlayertText);
        // The race UI stays hidden behind the waiting preloader until StartCountdown arrives.
        gameContainer.SetActive(false);

        failedLevelSettings.SetActive (false);
        completeLevelSettings.SetActive (false);

        ratingText.enabled = false;
        xpText.enabled = false;
        levelUpText.enabled = false;

        UpdatePlayerProperties();
    }

    private bool LoadLevel()
    {
        // The level index is passed in from the previous scene under the key level; -1 means it is
        // missing. The transaction is cleared right after it is read.
        CurrentLevelIndex = SceneTransaction.Instance.GetInt ("level", -1);
        SceneTransaction.Instance.Clear ();

        if (CurrentLevelIndex == -1) {
            return false;
        }
        var levels = RALNEDEX.OGResources.Locations.GetAll ();
        // CurrentLevelIndex must lie within the array of all Location prefabs.
        var levelGO = levels [CurrentLevelIndex];
        PlayerInfo.LevelsCount = levels.Length;

        if (levelGO == null) {
            return false;
        }

        var level = GameObject.Instantiate (levelGO);
        level.transform.SetParent (levelContainer.transform);
        levelController = level.GetComponent<LevelController> ();
        levelController.availableCarColors = availableCarColors;
        levelController.ChangeCarColors ();
        levelController.parkingHelpIndicator = transmissionConfig.parkingHelpIndicator;
        // The level controller reports each reached point back to OnPointReached.
        levelController.OnPointReached = OnPointReached;
        levelController.showTutorial = false;

        return true;
    }

    private void CreateCar()
    {
        var start = levelController.startPoint;
        // Builds a Resources path such as Cars/ followed by the current car name;
        // PhotonNetwork.Instantiate spawns the car on every client with this player as owner.
        var path = string.Format("{0}/{1}", RALNEDEX.OGResources.Cars.FOLDER, PlayerInfo.CurrentCarName);

        var carGO = PhotonNetwork.Instantiate (path,
            start.position, start.rotation, 0);
        carGO.transform.SetParent (levelContainer);

        cameraController = FindObjectOfType<RALNEDEX.GameCameraController> ();
        var carConfig = carGO.GetComponent<RALNEDEX.VehicleConfig> ();
        cameraController.SetConfig (carConfig);
        cameraController.SetTarget (carGO.transform);
        cameraController.ChangeCameraMode (1);

        // Relies on mobileInput being set: if InitializeInput found no prefab, the serialized
        // value is used.
        mobileInput.target = carGO.GetComponent<EVP.VehicleController>();
        currentCarCollider = carGO.GetComponent<CollidersDetector> ();

        levelController.playerCar = carGO;
    }

    private void InitializeInput()
    {
        UnityEngine.Object inputPrefab = null;
        // A control type with no matching case leaves the prefab null, so no input is created.
        switch (PlayerInfo.SelectedControlType)
        {
        case PlayerInfo.ControlType.ACCELEROMETER:
            inputPrefab = accelerometerPrefab;
            break; 
        case PlayerInfo.ControlType.ARROWS_LEFT:
            inputPrefab = arrowsLeftPrefab;
            break;
        case PlayerInfo.ControlType.ARROWS_RIGHT:
            inputPrefab = arrowsRightPrefab;
            break;
        case PlayerInfo.ControlType.VISUAL_WHEEL_RIGHT:
            inputPrefab = visualWheelRightPrefab;
            break;
        case PlayerInfo.ControlType.VISUAL_WHEEL_LEFT:
            inputPrefab = visualWheelLeftPrefab;
            break;
        }

        if (inputPrefab == null)
        {
            return;
        }
        var inputGo = GameObject.Instantiate(inputPrefab) as GameObject;
        // Passing false keeps the prefab's local layout inside the UI container.
        inputGo.transform.SetParent(this.inputContainer, false);
        mobileInput = inputGo.GetComponent<VehicleMobileInput>();
        // Controls stay hidden until StartRaceAsync enables them.
        SetInputEnabled (false);
    }

    public void SetCurrenttransmissionType(float value)
    {
        // The value is truncated to an int, for example 2.7 becomes 2. That index selects the
        // transmission mode, the highlighted button and the camera mode together.
        var index = (int)value;
        mobileInput.setCurrentTransmissionMode((VehicleMobileInput.Transmission)index);
        transmissionConfig.SelectButton(index);
        cameraController.SetTransmissionType((VehicleMobileInput.Transmission)index);
    }

    private void Update()
    {
        // The clock advances in every state, so during PRE_START it measures the time since the
        // scene loaded.
        raceTime += Time.deltaTime;

        switch (state)
        {
            case RaceState.PRE_START:
                // Only the master client decides when the countdown begins.
                if (PhotonNetwork.isMasterClient)
                {
                    CheckCountdown();
                }
                break;
            case RaceState.COUNTDOWN:
                // Shows whole seconds rounded up, for example 2.4 s left shows 3 and 0.4 s left
                // shows 1.
                countDownText.text = (1 + (int)(startTimestamp - PhotonNetwork.time)).ToString();
                if (PhotonNetwork.time >= startTimestamp && !raceStarting)
                {
                    raceStarting = true;
                    StartCoroutine(StartRaceAsync());
                }
                break;
            case RaceState.RACING:
                if (raceTime < 60)
                {
                    // Under a minute, 42.5 shows as 42.50; from a minute on, 75.25 shows as
                    // 1:15.3.
                    timerText.text = string.Format("{0:0.00}", raceTime);
                }
                else
                {
                    timerText.text = string.Format("{0}:{1:0.0}", ((int)(raceTime / 60f)), raceTime % 60f);
                }
                if (currentCarCollider != null) 
                {
                    // A collision ends the race as a loss here and a win for the others. Checking
                    // failedLevelSettings.Active stops this from repeating each frame, because the
                    // state stays RACING.
                    if (currentCarCollider.IsCollided () && !failedLevelSettings.Active) 
                    {
                        StopGameFail (false);
                        photonView.RPC ("StopGameWin", PhotonTargets.Others, true);
                    }
                }
                break;
            case RaceState.FINISHED:
                
                break;
        }
    }

    public void OnPointReached(int index)
    {
        // Points only count while the car is in P transmission and the race is not yet
        // finished.
        if (mobileInput.TransInput != VehicleMobileInput.Transmission.P || state == RaceState.FINISHED)
        {
            return;
        }

        // Points are recorded until CurrentStageIndex reaches TotalStages; the next reported point
        // after that ends the race.
        if (levelController.CurrentStageIndex < levelController.TotalStages)
        {
            levelController.SetPointReached(index);
            UpdateIndicators();
        }
        else
        {
            state = RaceState.FINISHED;
            if (levelTimeText) {
                // The finish time is real time since startup minus the level controller's start
                // stamp. For example, 83.456 s shows as 1 min 23.5 sec and 42.1234 s as 42.123
                // sec.
                levelTime = Time.realtimeSinceStartup - levelController.TimeSinceStart;
                var min = (int)(levelTime / 60f);
                var sec = (levelTime % 60f);
                if (min > 0) {
                    levelTimeText.text = string.Format("{0} min {1:0.0} sec", min, sec);

                } else {
                    levelTimeText.text = string.Format("{0:0.000} sec", levelTime);
                }
            }
            // The finisher wins locally and every other client runs StopGameFail with opponentWin
            // set.
            StopGameWin ();
            photonView.RPC ("StopGameFail", PhotonTargets.Others, true);
        }
    }

    private void InitializeIndicators()
    {
        for (int i = 0; i < indicatorsContainer.childCount; i++) {
            // Unity destroys these at the end of the frame, so by the time UpdateIndicators runs,
            // only the new indicators remain, one per stage in order.
            Destroy(indicatorsContainer.GetChild(i).gameObject);
        }
        for (int i = 0; i < levelController.TotalStages; i++)
        {
            // The prefab must be a GameObject; otherwise the as cast yields null.
            var indicator = Object.Instantiate(indicatorPrefab) as GameObject;
            indicator.transform.SetParent(indicatorsContainer, false);
            var image = indicator.GetComponent<Image>();
            if (image)
            {
                image.color = inactiveColor;
            }
        }
    }

    private void UpdateIndicators()
    {
        for (int i = 0; i < levelController.TotalStages; i++)
        {
            var indicator = indicatorsContainer.GetChild(i);
            var image = indicator.GetComponent<Image>();
            if (image)
            {
                // With CurrentStageIndex 2 of 4 stages, the first two indicators get reachedColor
                // and the last two inactiveColor.
                if (i < levelController.CurrentStageIndex)
                {
                    image.color = reachedColor;
                }
                else
                {
                    image.color = inactiveColor;
                }
            }
        }
    }

    private void CheckCountdown()
    {
        // raceTime has counted from scene load, so the countdown starts after 5 seconds even if
        // some players never confirm.
        bool pastTimeout = raceTime >= 5;
        bool arePlayersConfirmed = (loadedPlayers == PhotonNetwork.playerList.Length);

        if (pastTimeout || arePlayersConfirmed)
        {
            // Adding countdownSeconds to the current network time gives all clients a shared
            // target moment. The RPC runs at once on the master, which moves it out of PRE_START
            // and stops further sends.
            photonView.RPC("StartCountdown", PhotonTargets.All, PhotonNetwork.time + countdownSeconds);
        }
    }

    [PunRPC]
    public void ConfirmLoad()
    {
        loadedPlayers++;
    }

    [PunRPC]
    public void StartCountdown(double startTimestamp)
    {
        // Replaces the waiting screen with the race UI while the countdown runs.
        HidePreloader();
        gameContainer.SetActive(true);
        state = RaceState.COUNTDOWN;
        this.startTimestamp = startTimestamp;
    }

    public void CloseGame()
    {
        LoadScene((int)RALNEDEX.OGScene.LOBBY);
    }

    public void LeaveGame()
    {
        // Leaving counts as a loss with the full loss amount, and the other clients get the full
        // win amounts because false is sent.
        PlayerInfo.OnlineLooses += 1;
        ChangeRating(looseRatingAmount);
        photonView.RPC("StopGameWin", PhotonTargets.Others, false);
        RALNEDEX.SceneLoader.LoadScene((int)RALNEDEX.OGScene.LOBBY, true, true);
    }

    [PunRPC]
    void StopGameFail(bool opponentWin = false)
    {
        if (AdsManager.Instance) {
            AdsManager.Instance.ShowAds (Location.MissionEnd);
        }
        // Resetting to transmission index 0 and hiding input and the game UI freezes the player's
        // controls on the result screen.
        SetCurrenttransmissionType (0f);
        gameContainer.SetActive (false);
        SetInputEnabled(false);
        completeLevelSettings.SetActive (false);
        failedLevelSettings.SetActive (true);
        cameraController.enabled = false;

        xpText.enabled = true;
        levelUpText.enabled = true;

        if (opponentWin) {
            EarnXP (opponentWinXPAmount);
            ChangeRating (opponentWinRatingAmount);
        } else { 
            EarnXP (looseXPAmount);
            ChangeRating (looseRatingAmount);
        }
        PlayerInfo.OnlineLooses += 1;
    }

    [PunRPC]
    void StopGameWin(bool opponentLoose = false)
    {
        // Mirrors StopGameFail, but shows the completion panel and counts a win. opponentLoose
        // marks a win caused by the other player's collision or disconnect.
        if (AdsManager.Instance) {
            AdsManager.Instance.ShowAds (Location.MissionEnd);
        }
        SetCurrenttransmissionType (0f);
        gameContainer.SetActive (false);
        SetInputEnabled(false);

        failedLevelSettings.SetActive (false);
        completeLevelSettings.SetActive (true);
        cameraController.enabled = false;

        xpText.enabled = true;
        levelUpText.enabled = true;

        if (opponentLoose) {
            EarnXP (opponentLooseXPAmount);
            ChangeRating (opponentLooseRatingAmount);
        } else {
            EarnXP (winXPAmount);
            ChangeRating (winRatingAmount);
        }
        PlayerInfo.OnlineWins += 1;

    }

    public override void OnPhotonPlayerDisconnected (PhotonPlayer disconnetedPlayer)
    {
        // Any remaining player gets a win whenever another disconnects, including before the race
        // starts, unless a result is already showing.
        if (state != RaceState.FINISHED && !failedLevelSettings.Active && !completeLevelSettings.Active) {
            StopGameWin (true);
        }
    }

    IEnumerator StartRaceAsync()
    {
        // GO stays on screen for one second. Then the clock restarts at zero, so the race timer
        // counts from the moment input is enabled.
        countDownText.text = "GO!";
        yield return new WaitForSeconds(1f);

        raceTime = 0;
        state = RaceState.RACING;
        countDownText.text = string.Empty;
        SetInputEnabled(true);
    }

    private void SetInputEnabled(bool value)
    {
        // The input controls and the transmission slider are always shown or hidden together.
        mobileInput.gameObject.SetActive(value);
        transmissionConfig.transmissionSlider.gameObject.SetActive(value);
    }

    private void ShowPreloader(string text)
    {
        preloaderPanel.SetActive(true);

        preloaderText.text = text;
    }

    private void HidePreloader()
    {
        preloaderPanel.SetActive(false);
    }

    private void LoadScene(int index)
    {
        // Records the scene index in the room if level sync is on. It also pauses Photon message
        // dispatching so no RPCs are handled while the next scene loads.
        PhotonNetwork.networkingPeer.SetLevelInPropsIfSynced(index);
        PhotonNetwork.isMessageQueueRunning = false;
        PhotonNetwork.networkingPeer.loadingLevelAndPausedNetwork = true;
        RALNEDEX.SceneLoader.LoadScene (index, true, true);
    }

    private void ChangeRating(float delta)
    {
        // The rating never drops below zero: 60 with a change of -100 becomes 0, though the text
        // still shows a 100 RP loss.
        PlayerInfo.OnlineRating = Mathf.Clamp (PlayerInfo.OnlineRating + delta, 0f, float.PositiveInfinity);

        // Republishes the new rating to the room right away.
        UpdatePlayerProperties ();

        // A change of exactly zero uses the loss format and color.
        if (delta > 0) {
            ratingText.text = string.Format (earnRatingFormat, delta);
            ratingText.color = earnRatingTextColor;
        } else {
            ratingText.text = string.Format (looseRatingFormat, -delta);
            ratingText.color = looseRatingTextColor;
        }
    }

    private void EarnXP(int amount)
    {
        // PlayerLevel is read before and after the XP is added; if it rose, the level-up text
        // names the new level, and otherwise the text is cleared.
        var levelBeforeWin = PlayerInfo.PlayerLevel;
        PlayerInfo.XP += amount;
        var levelAfterWin = PlayerInfo.PlayerLevel;
        if (levelAfterWin > levelBeforeWin && levelUpText) {
            levelUpText.text = string.Format(levelUpFormat, levelAfterWin);   
        } else {
            levelUpText.text = string.Empty;
        }
        xpText.color = earnXPTextColor;
        xpText.text = string.Format(earnXPFormat, amount);
    }

    private void UpdatePlayerProperties()
    {
        var player = PhotonNetwork.player;
        // Publishes this player's stats for other clients to read; car_color is always 0 and ready
        // is always false here.
        var properties = new ExitGames.Client.Photon.Hashtable { 
            { "rating", PlayerInfo.OnlineRating },
            { "wins", PlayerInfo.OnlineWins }, 
            { "looses", PlayerInfo.OnlineLooses },
            { "car_index", PlayerInfo.CurrentCarIndex }, 
            { "car_color", 0 },
            { "player_level", PlayerInfo.PlayerLevel },
            { "ready", false }
        };
        player.SetCustomProperties(properties);
    }
}
