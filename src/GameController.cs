using UnityEngine;
using UnityEngine.UI;
using RALNEDEX;

/// <summary>
/// Runs one single-player level. The car drives to each end point of the level and parks there in
/// P. Parking at the last point wins, and a crash fails the level.
/// </summary>
public class GameController : MonoBehaviour
{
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
    [Space]
    public Transmission transmissionConfig = new Transmission();
    [Space]
    public Transform inputContainer;
    [Header("Tutorial")]
    public GameObject driveHelpIndicator;
    [Space]
    public int CurrentLevelIndex;
    [Space]
    public GameObject currentCar;
    public GameCameraController cameraController;
    public VehicleMobileInput mobileInput;
    public LevelController levelController;
    public CollidersDetector currentCarCollider;
    private bool isFinished;

    public GameStateSettings completeLevelSettings = new GameStateSettings();
    public GameStateSettings failedLevelSettings = new GameStateSettings();

    public Color[] availableCarColors = new Color[0];

    public Color reachedColor = Color.green;
    public Color inactiveColor = Color.grey;

    /// <summary>
    /// The gear controls: the slider and the radio group of gear buttons, in the order P, R, N, D.
    /// </summary>
    [System.Serializable]
    public class Transmission
    {
        public GameObject parkingHelpIndicator;
        public Slider transmissionSlider;
        public RadioGroup transmissionButtons;

        public void SelectButton(int index)
        {
            if (transmissionButtons)
            {
                transmissionButtons.SelectItem(index);
            }
        }
    }

    /// <summary>
    /// A result screen, e.g. level complete or failed.
    /// </summary>
    [System.Serializable]
    public class GameStateSettings
    {
        public GameObject panel;

        private bool active;

        public bool Active
        {
            get { return active; }
        }

        public void SetActive(bool value)
        {
            active = value;
            if (panel != null)
            {
                panel.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Same order as the online race: LoadLevel sets levelController, which the indicators and the
    /// car need, and InitializeInput sets mobileInput before CreateCar gives it the car.
    /// </summary>
    private void Start()
    {
        if (!LoadLevel())
        {
            Debug.Log("ERROR when loading level");
            SceneLoader.LoadScene((int)OGScene.GARAGE, true, true);
            return;
        }

        InitializeIndicators();
        InitializeInput();
        CreateCar();
        SetCurrenttransmissionType(0f);

        failedLevelSettings.SetActive(false);
        completeLevelSettings.SetActive(false);
        gameContainer.SetActive(true);
    }

    private bool LoadLevel()
    {
        // The garage puts the chosen index under "level"; -1 means none was handed over.
        CurrentLevelIndex = SceneTransaction.Instance.GetInt("level", -1);
        SceneTransaction.Instance.Clear();

        var levels = OGResources.Locations.GetAll();
        if (CurrentLevelIndex < 0 || CurrentLevelIndex >= levels.Length)
        {
            return false;
        }
        PlayerInfo.LevelsCount = levels.Length;

        var level = Object.Instantiate(levels[CurrentLevelIndex]);
        level.transform.SetParent(levelContainer);
        levelController = level.GetComponent<LevelController>();
        if (levelController == null)
        {
            return false;
        }
        levelController.availableCarColors = availableCarColors;
        levelController.ChangeCarColors();
        // showTutorial stays as the level prefab sets it; the hints themselves live in this scene.
        levelController.parkingHelpIndicator = transmissionConfig.parkingHelpIndicator;
        levelController.driveHelpIndicator = driveHelpIndicator;
        levelController.OnPointReached = OnPointReached;

        return true;
    }

    private void CreateCar()
    {
        var start = levelController.startPoint;
        var carPrefab = OGResources.Cars.Load(PlayerInfo.CurrentCarName);
        if (carPrefab == null)
        {
            // No saved car yet: the first one in the Cars folder.
            carPrefab = OGResources.Cars.GetAll()[0];
        }

        currentCar = Object.Instantiate(carPrefab, start.position, start.rotation) as GameObject;
        currentCar.transform.SetParent(levelContainer);
        Utils.DisableMultiplayerComponents(currentCar);

        if (cameraController == null)
        {
            cameraController = FindObjectOfType<GameCameraController>();
        }
        cameraController.SetConfig(currentCar.GetComponent<VehicleConfig>());
        cameraController.SetTarget(currentCar.transform);
        cameraController.ChangeCameraMode(1);

        mobileInput.target = currentCar.GetComponent<EVP.VehicleController>();
        currentCarCollider = currentCar.GetComponent<CollidersDetector>();

        levelController.playerCar = currentCar;
        levelController.mobileInput = mobileInput;
    }

    private void InitializeInput()
    {
        UnityEngine.Object inputPrefab = null;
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

        // With no matching prefab, mobileInput keeps whatever the inspector assigned.
        if (inputPrefab == null)
        {
            return;
        }
        var inputGo = Object.Instantiate(inputPrefab) as GameObject;
        inputGo.transform.SetParent(inputContainer, false);
        mobileInput = inputGo.GetComponent<VehicleMobileInput>();
    }

    /// <summary>
    /// Takes a float so a UI slider can call it; 1.7 becomes gear 1 (R).
    /// </summary>
    public void SetCurrenttransmissionType(float value)
    {
        var index = (int)value;
        mobileInput.setCurrentTransmissionMode((VehicleMobileInput.Transmission)index);
        transmissionConfig.SelectButton(index);
        cameraController.SetTransmissionType((VehicleMobileInput.Transmission)index);
    }

    private void Update()
    {
        // The Active check makes a crash count once.
        if (!isFinished && currentCarCollider != null && currentCarCollider.IsCollided() && !failedLevelSettings.Active)
        {
            StopGameFail();
        }
    }

    public void OnPointReached(int index)
    {
        // Points only count while the car is in P and the level is not over.
        if (mobileInput.TransInput != VehicleMobileInput.Transmission.P || isFinished)
        {
            return;
        }

        // SetPointReached calls back here with TotalStages after the last point, which is the win.
        if (levelController.CurrentStageIndex < levelController.TotalStages)
        {
            levelController.SetPointReached(index);
            UpdateIndicators();
        }
        else
        {
            if (levelTimeText)
            {
                // Example: 83.25 s shows "1 min 23.3 sec", and 42.5 s shows "42.500 sec".
                var levelTime = Time.realtimeSinceStartup - levelController.TimeSinceStart;
                var min = (int)(levelTime / 60f);
                var sec = levelTime % 60f;
                if (min > 0)
                {
                    levelTimeText.text = string.Format("{0} min {1:0.0} sec", min, sec);
                }
                else
                {
                    levelTimeText.text = string.Format("{0:0.000} sec", levelTime);
                }
            }
            // Index 0 done opens level 1 in the garage; replaying an old level never lowers it.
            PlayerInfo.LevelReached = System.Math.Max(PlayerInfo.LevelReached, CurrentLevelIndex + 1);
            StopGame(completeLevelSettings);
        }
    }

    private void StopGameFail()
    {
        StopGame(failedLevelSettings);
    }

    private void StopGame(GameStateSettings result)
    {
        isFinished = true;
        if (AdsManager.Instance)
        {
            AdsManager.Instance.ShowAds(Location.MissionEnd);
        }
        SetCurrenttransmissionType(0f);
        gameContainer.SetActive(false);
        SetInputEnabled(false);
        completeLevelSettings.SetActive(result == completeLevelSettings);
        failedLevelSettings.SetActive(result == failedLevelSettings);
        cameraController.enabled = false;
    }

    private void InitializeIndicators()
    {
        // Destroy only takes effect at the end of the frame, so childCount stays stable here.
        for (int i = 0; i < indicatorsContainer.childCount; i++)
        {
            Destroy(indicatorsContainer.GetChild(i).gameObject);
        }
        for (int i = 0; i < levelController.TotalStages; i++)
        {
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
        // The old indicators are destroyed at the end of the first frame, so the new ones are the
        // last TotalStages children.
        int first = indicatorsContainer.childCount - levelController.TotalStages;
        for (int i = 0; i < levelController.TotalStages; i++)
        {
            var image = indicatorsContainer.GetChild(first + i).GetComponent<Image>();
            if (image)
            {
                image.color = i < levelController.CurrentStageIndex ? reachedColor : inactiveColor;
            }
        }
    }

    private void SetInputEnabled(bool value)
    {
        if (mobileInput)
        {
            mobileInput.gameObject.SetActive(value);
        }
        if (transmissionConfig.transmissionSlider)
        {
            transmissionConfig.transmissionSlider.gameObject.SetActive(value);
        }
    }

    public void RestartLevel()
    {
        LoadLevelScene(CurrentLevelIndex);
    }

    /// <summary>
    /// After the last level there is no next one, so it goes back to the garage.
    /// </summary>
    public void NextLevel()
    {
        if (CurrentLevelIndex + 1 < OGResources.Locations.GetAll().Length)
        {
            LoadLevelScene(CurrentLevelIndex + 1);
        }
        else
        {
            CloseGame();
        }
    }

    public void CloseGame()
    {
        SceneLoader.LoadScene((int)OGScene.GARAGE, true, true);
    }

    private void LoadLevelScene(int index)
    {
        SceneTransaction.Instance.Put("level", index);
        SceneLoader.LoadScene((int)OGScene.GAME, true, true);
    }
}
