// The host's build settings: the scenes as the engine's scene files would hold them, with UI
// events wired to their handlers as in the editor.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using RALNEDEX;

namespace Example
{
    public static partial class Host
    {
        // Registers the physics layers, the Resources assets and the scenes; call it again after
        // PlayerLoop.Reset.
        public static void Register()
        {
            // Crash boxes stop reacting to spot parts and pickups.
            Physics.IgnoreLayerCollision(CrashLayer, SpotLayer, true);
            Physics.IgnoreLayerCollision(CrashLayer, PickupLayer, true);
            // OpponentLayer is cut off from all 32 layers, itself included, so an object moved
            // onto it collides with nothing.
            for (int layer = 0; layer < 32; layer++)
            {
                Physics.IgnoreLayerCollision(OpponentLayer, layer, true);
            }

            // Reassigns every static prefab field and registers the assets again, which is why
            // Register can be called anew after a reset.
            RegisterResources();

            // StartUp and Race are registered by plain number, the others by OGScene value. The
            // start-up fader's nextlevelIndex uses the MAIN_MENU value.
            SceneManager.Register(0, "StartUp", StartUp);
            SceneManager.Register((int)OGScene.MAIN_MENU, "MainMenu", MainMenu);
            SceneManager.Register((int)OGScene.GARAGE, "Garage", Garage);
            SceneManager.Register((int)OGScene.GAME, "Game", Game);
            SceneManager.Register((int)OGScene.LOBBY, "Lobby", Lobby);
            SceneManager.Register(6, "Race", Race);
        }

        static Camera MainCamera()
        {
            // Tagged MainCamera, the tag that Camera.main looks for.
            Camera camera = Comp<Camera>("Main Camera", null);
            camera.tag = "MainCamera";
            return camera;
        }

        static Transform Canvas()
        {
            // A full-screen object at the origin; Commands.Path stops just below it.
            GameObject go = Ui("Canvas", null, 0f, 0f, 1920f, 1080f);
            go.AddComponent<Canvas>();
            return go.transform;
        }

        // ---- 0: start-up ----
        static void StartUp()
        {
            // InitScript's PlayerInfoVersion is set to 1, and the build fields are set just below.
            Comp<InitScript>("Init", null).PlayerInfoVersion = 1;
            BuildBehaviour build = Comp<BuildBehaviour>("Build", null);
            build.bundleName = "com.ralnedex.parking";
            build.buildVersion = "1.0";
            build.code = 1;

            // Ads are enabled in the main menu, garage, loading, pause and mission end, with a 60
            // s delay between ads.
            AdsManager ads = Comp<AdsManager>("AdsManager", null);
            ads.market = Market.GooglePlay;
            ads.adcolonyAppId_GP = "app-gp";
            ads.adcolonyZone_GP = "zone-gp";
            ads.adcolonyZoneV4VC_GP = "zone-v4vc-gp";
            ads.unityadsGameId_GP = "1000001";
            ads.unityadsZoneV4VC_GP = "rewardedVideo";
            ads.adsInMainMenu = true;
            ads.adsInGarage = true;
            ads.adsInLoading = true;
            ads.adsAtPause = true;
            ads.adsAtMissionEnd = true;
            // In-game ads are the only placement left off.
            ads.adsInGame = false;
            ads.delayBetweenAds = 60f;

            StaticSoundManager sound = Comp<StaticSoundManager>("Music", null);
            // Two music clips, of 95 and 120 seconds.
            sound.musicLoop = new AudioClip[] { Clip("Theme A", 95f), Clip("Theme B", 120f) };

            // The logo covers the screen, centred on 960, 540.
            GameObject logo = Ui("Logo", Canvas(), 960f, 540f, 1920f, 1080f);
            logo.AddComponent<Image>();
            ScreenFader fader = logo.AddComponent<ScreenFader>();
            fader.showLogoDelay = 1.5f;
            // showLogoDelay is 1.5, and nextlevelIndex is the index under which MainMenu is
            // registered.
            fader.nextlevelIndex = (int)OGScene.MAIN_MENU;
        }

        // ---- 1: main menu ----
        static void MainMenu()
        {
            Camera camera = MainCamera();
            Transform canvas = Canvas();
            // The canvas gets a GestureDetector.
            canvas.gameObject.AddComponent<GestureDetector>();

            MainMenuController menu = Comp<MainMenuController>("MainMenu", null);
            // Loads through the Resources key of the first car, so RegisterResources must already
            // have run.
            menu.defaultCar = Resources.Load<GameObject>("Cars/" + CarNames[0]);
            // The car spawn point sits at the origin, turned 150 degrees.
            menu.spawnPoint = Go("CarSpawn", null, Vector3.zero, 150f).transform;
            menu.tutorialDelay = 0.5f;

            // A 400-wide strip at x 1720, spanning 1520 to 1920 along the right edge. Its five
            // buttons are 150 apart, from +300 down to -300.
            GameObject side = Ui("Menu", canvas, 1720f, 540f, 400f, 1080f);
            menu.menuGraphic = side;
            // The array is handed to the tutorial's disablableButtons, so every menu button is
            // listed there.
            Button[] buttons =
            {
                Btn("Play", side.transform, "Play", 0f, 300f, menu.OnPlayButtonPressed),
                Btn("Multiplayer", side.transform, "Multiplayer", 0f, 150f, menu.OnMultiplayerButtonPressed),
                Btn("Options", side.transform, "Options", 0f, 0f, menu.OnOptionsButtonPressed),
                Btn("MoreGames", side.transform, "More Games", 0f, -150f, menu.OnMoreGamesButtonPressed),
                Btn("Exit", side.transform, "Exit", 0f, -300f, menu.OnExitButtonPressed)
            };

            CollapsingMenuController collapsing = Comp<CollapsingMenuController>("MenuCollapser", null);
            // Only the side strip can collapse.
            collapsing.hidableObjects = new RectTransform[] { (RectTransform)side.transform };
            collapsing.canvas = canvas.GetComponent<Canvas>();
            collapsing.collapseAnimationSeconds = 0.5f;

            // Created active, like the Popup panel below.
            GameObject options = Panel("OptionsPanel", canvas, true);
            MainMenuController.Options config = menu.optionsController;
            config.optionsGraphic = options;
            config.qualityDropDown = Ui("Quality", options.transform, 960f, 800f, 300f, 60f).AddComponent<Dropdown>();
            // The value is set before the listener is attached, so this assignment never reaches
            // OnQualitySettingsChanged.
            config.qualityDropDown.value = QualitySettings.GetQualityLevel();
            config.qualityDropDown.onValueChanged.AddListener(menu.OnQualitySettingsChanged);
            RadioGroup controls = Ui("ControlType", options.transform, 960f, 600f, 600f, 100f).AddComponent<RadioGroup>();
            controls.gameObject.AddComponent<Image>();
            // Arrows, Wheel and Tilt pass 0, 1 and 2 to OnControlTypeChanged. Only Arrows and
            // Wheel also open the side selector, matching the input prefabs, where only those two
            // kinds have left and right forms.
            Btn("Arrows", controls.transform, "Arrows", -200f, 0f, () => { menu.OnControlTypeChanged(0); menu.ShowControlTypeOptionsSelector(); });
            Btn("Wheel", controls.transform, "Wheel", 0f, 0f, () => { menu.OnControlTypeChanged(1); menu.ShowControlTypeOptionsSelector(); });
            Btn("Tilt", controls.transform, "Tilt", 200f, 0f, () => { menu.OnControlTypeChanged(2); });
            config.controlTypeRadioGroup = controls;
            GameObject sidePanel = Ui("ControlSide", options.transform, 960f, 450f, 600f, 100f);
            // Left and Right pass PlayerInfo.ControlTypeOption values cast to int.
            Btn("Left", sidePanel.transform, "Left", -150f, 0f, () => { menu.OnSelectControlTypeOption((int)PlayerInfo.ControlTypeOption.LEFT); });
            Btn("Right", sidePanel.transform, "Right", 150f, 0f, () => { menu.OnSelectControlTypeOption((int)PlayerInfo.ControlTypeOption.RIGHT); });
            config.controlsTypeGraphics = sidePanel;
            // Website gets no listener from Btn. The one added below captures its UrlLink
            // component and calls OpenUrl with a fixed address.
            Button website = Btn("Website", options.transform, "Website", 960f, 320f, null);
            UrlLink link = website.gameObject.AddComponent<UrlLink>();
            website.onClick.AddListener(() => { link.OpenUrl("https://play.google.com/store/apps/developer?id=Calbetor%20Games"); });
            Btn("CloseOptions", options.transform, "Back", 960f, 200f, menu.OnExitOptionsPressed);

            menu.popupPanel = Panel("Popup", canvas, true);
            // The popup's only content is this message.
            Label("PopupText", menu.popupPanel.transform, "Multiplayer is not available", 960f, 540f);

            MainMenuController.Tutorial tutorial = new MainMenuController.Tutorial();
            // Hidden at the start; the CanvasGroup on the panel serves as the fade graphic.
            tutorial.guiPanel = Panel("Tutorial", canvas, false);
            tutorial.fadeGraphic = tutorial.guiPanel.AddComponent<CanvasGroup>();
            Label("TutorialText", tutorial.guiPanel.transform, "Swipe right to fold the menu away, left to bring it back", 960f, 600f);
            // HideTutorial(0) refers to this tutorial, the only entry in tutorials.
            Btn("CloseTutorial", tutorial.guiPanel.transform, "Got it", 960f, 400f, () => { menu.HideTutorial(0); });
            // A clear, full-height RawImage inside the side menu. activeColor is half-transparent
            // yellow and defaultColor is clear.
            GameObject highlight = Ui("MenuHighlight", side.transform, 0f, 0f, 400f, 1080f);
            highlight.AddComponent<RawImage>().color = Color.clear;
            tutorial.images = new GameObject[] { highlight };
            tutorial.activeColor = new Color(1f, 1f, 0f, 0.5f);
            tutorial.defaultColor = Color.clear;
            tutorial.disablableButtons = buttons;
            tutorial.menuController = collapsing;
            menu.tutorials = new MainMenuController.Tutorial[] { tutorial };

            // A black full-screen image that the director uses as its fade sprite.
            Image fade = Ui("Fade", canvas, 960f, 540f, 1920f, 1080f).AddComponent<Image>();
            fade.color = Color.black;
            MainMenuCameraController director = Comp<MainMenuCameraController>("CameraDirector", null);
            director.animationConfig = new MainMenuCameraController.AnimationConfig();
            director.fadeSprite = fade;
            director.mainCamera = camera;
            // The first path runs from (-6, 1.5, -5) to (6, 1.5, -5), pitched down 10 degrees. The
            // second runs from (5, 3, 6) to (-5, 2, 6), turned 180 and pitched down 20.
            director.movingCameras = new MovingCameraController[]
            {
                CameraPath("CameraPath1", camera, new Vector3(-6f, 1.5f, -5f), new Vector3(6f, 1.5f, -5f), new Vector3(10f, 0f, 0f)),
                CameraPath("CameraPath2", camera, new Vector3(5f, 3f, 6f), new Vector3(-5f, 2f, 6f), new Vector3(20f, 180f, 0f))
            };
        }

        /// <summary>
        /// Both end points are children of the path object, so moving that object moves the whole
        /// path.
        /// </summary>
        static MovingCameraController CameraPath(string name, Camera camera, Vector3 from, Vector3 to, Vector3 rotation)
        {
            GameObject path = Go(name, null);
            MovingCameraController mover = path.AddComponent<MovingCameraController>();
            mover.startPoint = Go("From", path.transform, from).transform;
            mover.endPoint = Go("To", path.transform, to).transform;
            mover.rotation = rotation;
            mover.Camera = camera;
            return mover;
        }

        // ---- 2: garage ----
        static void Garage()
        {
            Camera camera = MainCamera();
            Transform canvas = Canvas();
            canvas.gameObject.AddComponent<GestureDetector>();

            GameObject root = Go("Garage", null);
            // The orbit camera uses angle (20, 30), distance 6 and speed 0.3.
            OrbitCamera orbit = root.AddComponent<OrbitCamera>();
            orbit.mainCamera = camera;
            orbit.orbitAngle = new Vector2(20f, 30f);
            orbit.distance = 6f;
            orbit.cameraSpeed = 0.3f;
            GarageController garage = root.AddComponent<GarageController>();
            garage.mainCamera = camera;
            garage.orbitCameraController = orbit;
            garage.spawnPoints = new Transform[6];
            // Six car spots 12 m apart along x, at 0, 12 up to 60, each turned 150 degrees.
            for (int i = 0; i < 6; i++)
            {
                garage.spawnPoints[i] = Go("CarSpot" + (i + 1), null, new Vector3(i * 12f, 0f, 0f), 150f).transform;
            }

            GameObject main = Panel("MainPanel", canvas, true);
            // Previous sits at the left edge and Next at the right.
            Btn("Previous", main.transform, "<", 200f, 540f, garage.Previous);
            Btn("Next", main.transform, ">", 1720f, 540f, garage.Next);
            // Stored as a GameObject rather than a Button.
            garage.selectButton = Btn("Select", main.transform, "Select", 960f, 120f, garage.Select).gameObject;
            Btn("Menu", main.transform, "Menu", 150f, 1000f, garage.OnMenuButtonClick);
            // The Unavailable overlay sits at Select's position, 960, 120, and carries a Locked
            // label.
            garage.unavailableCarOverlay = Ui("Unavailable", main.transform, 960f, 120f, 600f, 100f);
            garage.unavailableText = Label("UnavailableText", garage.unavailableCarOverlay.transform, "Locked");
            // The rotate-help image carries a hint label as its child.
            garage.rotateHelpImage = Ui("RotateHelp", main.transform, 960f, 540f, 400f, 200f);
            garage.rotateHelpImage.AddComponent<Image>();
            Label("RotateHelpText", garage.rotateHelpImage.transform, "Drag to look around the car");

            // The level list starts hidden; selectLevelConfig receives both panels to switch
            // between.
            GameObject levels = Panel("LevelsPanel", canvas, false);
            GarageController.SelectLevel select = garage.selectLevelConfig;
            select.mainPanel = main;
            select.selectLevelPanel = levels;
            // scrollViewContent is the container; the two level-button prefabs come from
            // RegisterResources.
            select.scrollViewContent = Ui("Levels", levels.transform, 960f, 540f, 1600f, 600f);
            select.availableLevelButton = LevelButton;
            select.unavailableLevelButton = LockedLevelButton;
            Btn("Back", levels.transform, "Back", 150f, 1000f, garage.OnBackButtonPressed);
        }

        // ---- 3: single-player game; 6: online race ----
        // What both have; returns the canvas.
        static Transform DrivingScene(out Transform level, out GameObject panel, out GameController.Transmission gears, out Transform indicators, out Transform input)
        {
            // The out parameters let Game and Race pass their controllers' own fields, so one
            // builder fills either controller.
            Camera camera = MainCamera();
            GameCameraController follow = camera.gameObject.AddComponent<GameCameraController>();
            // CameraInverter requires a Camera, which comes first.
            follow.leftMirrorCamera = Comp<CameraInverter>("LeftMirror", null).GetComponent<Camera>();
            follow.rightMirrorCamera = Comp<CameraInverter>("RightMirror", null).GetComponent<Camera>();
            // An empty root for the level.
            level = Go("Level", null).transform;

            Transform canvas = Canvas();
            panel = Panel("GamePanel", canvas, true);
            indicators = Ui("Indicators", panel.transform, 960f, 1020f, 400f, 50f).transform;
            gears = new GameController.Transmission();
            // The slider holds the gear as a whole number from 0 to 3. The names below map 0 to 3
            // onto P, R, N and D, so "set Transmission 3" selects D.
            Slider slider = Ui("Transmission", panel.transform, 960f, 120f, 100f, 300f).AddComponent<Slider>();
            slider.minValue = 0f;
            slider.maxValue = 3f;
            slider.wholeNumbers = true;
            gears.transmissionSlider = slider;
            gears.transmissionButtons = Ui("Gears", panel.transform, 1080f, 120f, 60f, 300f).AddComponent<RadioGroup>();
            string[] names = { "P", "R", "N", "D" };
            for (int i = 0; i < names.Length; i++)
            {
                // gear is a fresh float on each pass for the lambda. The buttons only move the
                // slider; the caller's slider listener passes the value on.
                float gear = i;
                // Inside the Gears group the buttons sit at y 120, 40, -40 and -120.
                Btn(names[i], gears.transmissionButtons.transform, names[i], 0f, 120f - i * 80f, () => { slider.value = gear; });
            }
            gears.parkingHelpIndicator = Ui("ParkingHelp", panel.transform, 960f, 700f, 600f, 60f);
            Label("ParkingHelpText", gears.parkingHelpIndicator.transform, "Shift to P to park here");
            // Starts hidden.
            gears.parkingHelpIndicator.SetActive(false);
            // A full-screen, empty container.
            input = Ui("Input", panel.transform, 0f, 0f, 1920f, 1080f).transform;
            return canvas;
        }

        static GameObject ResultPanel(string name, Transform canvas, string title)
        {
            // Built hidden, with a Title label.
            GameObject panel = Panel(name, canvas, false);
            Label("Title", panel.transform, title, 960f, 800f);
            return panel;
        }

        static Color[] CarColors()
        {
            // Returns a new array on each call, so Game and Race never share one.
            return new Color[] { Color.red, Color.blue, Color.yellow, Color.white, Color.black };
        }

        static void Game()
        {
            GameController game = Comp<GameController>("Game", null);
            // C# accepts an object's fields as out arguments, so DrivingScene writes straight into
            // the GameController's fields.
            Transform canvas = DrivingScene(out game.levelContainer, out game.gameContainer, out game.transmissionConfig, out game.indicatorsContainer, out game.inputContainer);
            // This listener connects the gear slider to the controller; without it, the P, R, N
            // and D buttons would move only the slider.
            game.transmissionConfig.transmissionSlider.onValueChanged.AddListener(game.SetCurrenttransmissionType);
            game.indicatorPrefab = IndicatorPrefab;
            // Inputs slots 0 to 4 go to tilt, arrows right, arrows left, wheel right and wheel
            // left.
            InputPrefabs(out game.accelerometerPrefab, out game.arrowsRightPrefab, out game.arrowsLeftPrefab, out game.visualWheelRightPrefab, out game.visualWheelLeftPrefab);
            game.driveHelpIndicator = Ui("DriveHelp", game.gameContainer.transform, 960f, 760f, 600f, 60f);
            Label("DriveHelpText", game.driveHelpIndicator.transform, "Shift to D and press Gas");
            game.availableCarColors = CarColors();

            // Both result panels have buttons named Restart and Menu. Commands.Find keeps only
            // active objects, so a click reaches the button on whichever panel is shown.
            GameObject complete = ResultPanel("CompletePanel", canvas, "Level complete");
            game.levelTimeText = Label("LevelTime", complete.transform, "", 960f, 700f);
            Btn("Restart", complete.transform, "Restart", 660f, 300f, game.RestartLevel);
            Btn("NextLevel", complete.transform, "Next level", 960f, 300f, game.NextLevel);
            Btn("Menu", complete.transform, "Menu", 1260f, 300f, game.CloseGame);
            game.completeLevelSettings.panel = complete;
            GameObject failed = ResultPanel("FailedPanel", canvas, "You crashed");
            Btn("Restart", failed.transform, "Restart", 760f, 300f, game.RestartLevel);
            Btn("Menu", failed.transform, "Menu", 1160f, 300f, game.CloseGame);
            game.failedLevelSettings.panel = failed;

            StaticSoundManager sound = Comp<StaticSoundManager>("LevelMusic", null);
            // overrideLoop is on, with two drive clips of 80 and 100 seconds.
            sound.overrideLoop = true;
            sound.musicLoop = new AudioClip[] { Clip("Drive A", 80f), Clip("Drive B", 100f) };
        }

        static void InputPrefabs(out Object tilt, out Object arrowsRight, out Object arrowsLeft, out Object wheelRight, out Object wheelLeft)
        {
            // The mapping depends on the Inputs order set in RegisterResources.
            tilt = Inputs[0];
            arrowsRight = Inputs[1];
            arrowsLeft = Inputs[2];
            wheelRight = Inputs[3];
            wheelLeft = Inputs[4];
        }

        static void Race()
        {
            GameObject root = Go("Race", null);
            // The race root gets viewID 2, and the lobby root gets 1.
            View(root, 2);
            PUNRaceManager1 race = root.AddComponent<PUNRaceManager1>();
            Transform canvas = DrivingScene(out race.levelContainer, out race.gameContainer, out race.transmissionConfig, out race.indicatorsContainer, out race.inputContainer);
            // The race's countdown, timer and Leave button go on the game panel.
            Transform panel = race.gameContainer.transform;
            race.transmissionConfig.transmissionSlider.onValueChanged.AddListener(race.SetCurrenttransmissionType);
            race.indicatorPrefab = IndicatorPrefab;
            InputPrefabs(out race.accelerometerPrefab, out race.arrowsRightPrefab, out race.arrowsLeftPrefab, out race.visualWheelRightPrefab, out race.visualWheelLeftPrefab);
            race.countDownText = Label("Countdown", panel, "", 960f, 600f);
            race.timerText = Label("Timer", panel, "", 960f, 960f);
            // Leave sits at the top left.
            Btn("Leave", panel, "Leave", 150f, 1000f, race.LeaveGame);
            race.availableCarColors = CarColors();

            // The preloader is created active here, unlike the lobby's.
            race.preloaderPanel = Panel("Preloader", canvas, true);
            race.preloaderText = Label("PreloaderText", race.preloaderPanel.transform, "", 960f, 540f);

            GameObject complete = ResultPanel("CompletePanel", canvas, "You won");
            race.levelTimeText = Label("LevelTime", complete.transform, "", 960f, 700f);
            // Each result panel has only a Close button.
            Btn("Close", complete.transform, "Close", 960f, 300f, race.CloseGame);
            race.completeLevelSettings.panel = complete;
            GameObject failed = ResultPanel("FailedPanel", canvas, "You lost");
            Btn("Close", failed.transform, "Close", 960f, 300f, race.CloseGame);
            race.failedLevelSettings.panel = failed;
            // The rating, XP and level-up labels are direct children of the canvas, outside the
            // result panels, at y 600, 540 and 480.
            race.ratingText = Label("Rating", canvas, "", 960f, 600f);
            race.xpText = Label("XP", canvas, "", 960f, 540f);
            race.levelUpText = Label("LevelUp", canvas, "", 960f, 480f);
        }

        // ---- 5: lobby ----
        static void Lobby()
        {
            GameObject root = Go("Lobby", null);
            View(root, 1);
            PUNMenu lobby = root.AddComponent<PUNMenu>();
            // MaxPlayers is 2, matching the host and guest cards.
            lobby.MaxPlayers = 2;
            lobby.unknownCarName = "Unknown car";
            lobby.unknownCarIcon = Sprite("Unknown car icon");
            lobby.buttonPrefab = RoomButton;
            Transform canvas = Canvas();

            GameObject nickname = Panel("NicknamePanel", canvas, true);
            lobby.nicknamePanel = nickname.transform;
            lobby.edtNickname = Ui("Nickname", nickname.transform, 960f, 600f, 500f, 60f).AddComponent<InputField>();
            // Every edit of the nickname field is passed to OnNicknameTextChanged.
            lobby.edtNickname.onValueChanged.AddListener(lobby.OnNicknameTextChanged);
            lobby.setNicknameButton = Btn("Connect", nickname.transform, "Connect", 960f, 450f, lobby.EnteredNickname);
            // Starts non-interactable, so Commands.Click refuses Connect until something enables
            // it.
            lobby.setNicknameButton.interactable = false;

            // The room list starts hidden. MyCard is built without the Waiting label, so its
            // details stay visible.
            GameObject list = Panel("LobbyPanel", canvas, false);
            lobby.lobbyPanel = list.transform;
            lobby.menuPlayerHolder = Card("MyCard", list.transform, 300f, 700f, false);
            lobby.earnXPText = Label("EarnXP", list.transform, "", 300f, 450f);
            Btn("Create", list.transform, "Create game", 960f, 150f, lobby.CreateGame);
            Btn("Quick", list.transform, "Quick game", 1300f, 150f, lobby.QuickGame);
            lobby.lobbyContent = Ui("Rooms", list.transform, 1200f, 600f, 800f, 600f).transform;
            // The NoRooms label sits at the same position as the Rooms container.
            lobby.emptyRoomsText = Label("NoRooms", list.transform, "No games yet: create one", 1200f, 600f).gameObject;

            GameObject room = Panel("RoomPanel", canvas, false);
            lobby.roomPanel = room.transform;
            // The host card sits at x 480 and the guest card at 1440, both with Waiting labels.
            lobby.hostHolder = Card("HostCard", room.transform, 480f, 600f, true);
            lobby.playerHolder = Card("GuestCard", room.transform, 1440f, 600f, true);
            lobby.trackSprite = Ui("TrackImage", room.transform, 960f, 600f, 300f, 200f).AddComponent<Image>();
            lobby.trackNumberText = Label("TrackNumber", room.transform, "1", 960f, 450f);
            // The track arrows flank the track number at 960, 450, 140 to either side.
            lobby.nextLevelButton = Btn("NextTrack", room.transform, ">", 1100f, 450f, lobby.NextTrack);
            lobby.prevLevelButton = Btn("PreviousTrack", room.transform, "<", 820f, 450f, lobby.PreviousTrack);
            // Ready and Start both sit at 960, 150 and are stored as transforms.
            lobby.readyButton = Btn("Ready", room.transform, "Ready", 960f, 150f, lobby.ChangeReadyState).transform;
            lobby.startButton = Btn("Start", room.transform, "Start", 960f, 150f, lobby.CallLoadRace).transform;

            lobby.preloaderPanel = Panel("Preloader", canvas, false);
            lobby.preloaderMessage = Label("PreloaderText", lobby.preloaderPanel.transform, "", 960f, 540f);
            // Back is placed on the canvas itself, outside every panel, so hiding a panel never
            // hides it.
            Btn("Back", canvas, "Back", 150f, 1000f, lobby.OnBackPressed);
        }

        // A player's card: the details panel, or the placeholder while the slot is empty.
        static PlayerInfoHolder Card(string name, Transform parent, float x, float y, bool withPlaceholder)
        {
            GameObject go = Ui(name, parent, x, y, 400f, 400f);
            PlayerInfoHolder card = go.AddComponent<PlayerInfoHolder>();
            // The details panel fills the card, and every stat below is its child.
            card.mainPanel = Ui("Details", go.transform, 0f, 0f, 400f, 400f);
            Transform details = card.mainPanel.transform;
            card.CarIcon = Ui("CarIcon", details, 0f, 120f, 200f, 100f).AddComponent<Image>();
            card.NameText = Label("Name", details, "", 0f, 40f);
            card.ratingStar = Ui("RatingStar", details, -150f, 0f, 40f, 40f).AddComponent<Image>();
            card.levelText = Label("Level", details, "0", -100f, 0f);
            card.wins = Label("Wins", details, "0", -100f, -50f);
            card.looses = Label("Looses", details, "0", 0f, -50f);
            // The labels start at 0 and 0.0.
            card.winLooseRate = Label("WinRate", details, "0.0", 100f, -50f);
            if (withPlaceholder)
            {
                // ReadyMark lives inside the details and starts hidden.
                card.readyObject = Label("ReadyMark", details, "Ready", 0f, -120f).gameObject;
                card.readyObject.SetActive(false);
                // The Waiting label hangs off the card, not the details, so it stays visible while
                // the details are hidden on the next line. Without withPlaceholder, readyObject
                // and placeholderObject stay unset and the details stay visible.
                card.placeholderObject = Label("Waiting", go.transform, "Waiting for a player...").gameObject;
                card.mainPanel.SetActive(false);
            }
            return card;
        }
    }
}
