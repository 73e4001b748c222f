/*
 * Runs the garage scene, where the player browses car previews placed at spawn points, picks an
 * unlocked one and then chooses a level. Start fills the car list, spawns a preview of each car
 * that has a spawn point and builds one level button for each location. Next, Previous and the
 * initial load all go through ReplaceCurrentCar, which applies the unlock rule, retargets the
 * orbit camera and keeps currentCarIndex in step with the preview shown. Select saves the car to
 * PlayerInfo and swaps the main panel for the level panel, and OnLevelSelected stores the level
 * index before loading that level's scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UnityEngine;
using RALNEDEX;
using UnityEngine.UI;
using DG.Tweening;

public class GarageController : MonoBehaviour {
	public GameObject unavailableCarOverlay;
	public Text unavailableText;

	[Space]
	public Camera mainCamera;
	public GameObject selectButton;

	[Space]
	public OrbitCamera orbitCameraController;

	public GameObject rotateHelpImage;

	[Space]
	public float switchCarDurationSeconds = 1f;

	public float rotateHelpDisplayDelay = 2f;

	/// <summary>
	/// Holds the spawned preview for each car index; it is sized to cars, but only indices below
	/// spawnPoints.Length are filled.
	/// </summary>
	private GameObject[] cachedCars;

	//Current view objects
	private GameObject currentCar;

	//Cars data
	public GameObject[] cars = new GameObject[0];

	public Transform[] spawnPoints = new Transform[0];

	private int currentCarIndex;

	//Data required for selecting level
	[Space]
	public SelectLevel selectLevelConfig = new SelectLevel();

	/// <summary>
	/// LoadCars must run before anything reads currentCar, and SetEnabled(false) starts the scene
	/// on the main panel with the level panel hidden.
	/// </summary>
	private void Start() {
		orbitCameraController = GetComponent<OrbitCamera>();
		if (cars == null || cars.Length == 0) {
			// An empty inspector array falls back to every car resource.
			cars = OGResources.Cars.GetAll();
		}
		cachedCars = new GameObject[cars.Length];
		LoadCars();
		LoadLevels();
		selectLevelConfig.SetEnabled(false);
		orbitCameraController.enabled = true;

		orbitCameraController.OnCameraMoveEvent += OrbitCameraController_OnCameraMove;
		if (rotateHelpImage) {
			rotateHelpImage.SetActive(false);
		}
		// The coroutine is started by name, so renaming ShowHelpImage would stop the hint from
		// appearing.
		StartCoroutine("ShowHelpImage");
	}

	/// <summary>
	/// The first camera swipe counts as having seen the rotate hint, so ShowHelpImage will not show
	/// it later.
	/// </summary>
	private void OrbitCameraController_OnCameraMove(Vector2 swipeVector) {
		PlayerInfo.GarageTutorialViewed = true;
		if (rotateHelpImage) {
			rotateHelpImage.SetActive(false);
		}
	}

	/// <summary>
	/// Spawns a preview for each car that has a matching spawn point and starts on the saved car;
	/// if no spawned car matches the saved name, index 0 is used.
	/// </summary>
	private void LoadCars() {
		currentCarIndex = 0;

		string carName = PlayerInfo.CurrentCarName;
		for (int i = 0; i < cars.Length; i++) {
			GameObject carPreset = cars[i];

			// Cars beyond the number of spawn points get no preview and can never be selected.
			if (i < spawnPoints.Length) {
				Transform spawnPoint = spawnPoints[i];
				GameObject tempCar = (GameObject)Instantiate(carPreset, spawnPoint.position, spawnPoint.rotation);
				Utils.ClearGameObject(tempCar);

				//Hide all doors 
				if (tempCar.GetComponent<VehicleVisuals>()) {
					tempCar.GetComponent<VehicleVisuals>().SetSaloonVisible(false);
				}

				cachedCars[i] = tempCar;
			}

			if (i < spawnPoints.Length && carPreset.name.Equals(carName)) {
				currentCarIndex = i;
			}
		}

		ReplaceCurrentCar(currentCarIndex);
	}

	private void Update() 
	{
	}

	/// <summary>
	/// Wraps over the cars that actually have a spawn point: with 5 cars and 4 spawn points, index
	/// 3 goes to 0.
	/// </summary>
	public void Next() {
		currentCarIndex = (currentCarIndex + 1) % Math.Min(cars.Length, spawnPoints.Length);

		ReplaceCurrentCar(currentCarIndex);

	}

	/// <summary>
	/// Going back from 0 wraps to the last spawned car, for example index 3 when 4 spawn points are
	/// in use.
	/// </summary>
	public void Previous() {
		if (currentCarIndex > 0) {
			currentCarIndex--;
		} else {
			currentCarIndex = Math.Max(0, Math.Min(cars.Length, spawnPoints.Length) - 1);
		}
		ReplaceCurrentCar(currentCarIndex);
	}

	public void Select() {
		if (currentCar != null) {
			PlayerInfo.CurrentCarName = cars[currentCarIndex].name;
			PlayerInfo.CurrentCarIndex = currentCarIndex;

			print("GARAGE CONTROLLER REMOVE FALSE. OPEN FIRST LEVEL IF NO LEVELS REACHED");

			selectLevelConfig.SetEnabled(true);
			// The orbit camera is turned off while the level panel is open, so touches on the
			// panel do not rotate the view.
			orbitCameraController.enabled = false;
		}
	}

	/// <summary>
	/// Unlock rules by index: 0 is always open, 1 to 3 need LevelReached of 10, 20 and 30, 4 and 5
	/// need multiplayer PlayerLevel 2 and 4, and any higher index opens only for admins. For
	/// example, LevelReached 15 makes car 1 selectable and shows the overlay on car 2.
	/// </summary>
	private void ReplaceCurrentCar(int carIndex) {
		switch (carIndex) {
			case 0:
				// Case 0 hides the overlay, so the previous unlock text is left as it is but
				// cannot be seen.
				selectButton.SetActive(true);
				unavailableCarOverlay.SetActive(false);
				break;
			case 1:
				selectButton.SetActive(PlayerInfo.LevelReached >= 10 || PlayerInfo.IsAdmin);
				unavailableCarOverlay.SetActive(PlayerInfo.LevelReached < 10 && !PlayerInfo.IsAdmin);
				unavailableText.text = "Complete 10 level to unlock";
				break;
			case 2:
				selectButton.SetActive(PlayerInfo.LevelReached >= 20 || PlayerInfo.IsAdmin);
				unavailableCarOverlay.SetActive(PlayerInfo.LevelReached < 20 && !PlayerInfo.IsAdmin);
				unavailableText.text = "Complete 20 level to unlock";
				break;
			case 3:
				selectButton.SetActive(PlayerInfo.LevelReached >= 30 || PlayerInfo.IsAdmin);
				unavailableCarOverlay.SetActive(PlayerInfo.LevelReached < 30 && !PlayerInfo.IsAdmin);
				unavailableText.text = "Complete 30 level to unlock";
				break;
			case 4:
				selectButton.SetActive(PlayerInfo.PlayerLevel >= 2 || PlayerInfo.IsAdmin);
				unavailableCarOverlay.SetActive(PlayerInfo.PlayerLevel < 2 && !PlayerInfo.IsAdmin);
				unavailableText.text = "Reach Level 2 in Multiplayer to unlock";
				break;
			case 5:
				selectButton.SetActive(PlayerInfo.PlayerLevel >= 4 || PlayerInfo.IsAdmin);
				unavailableCarOverlay.SetActive(PlayerInfo.PlayerLevel < 4 && !PlayerInfo.IsAdmin);
				unavailableText.text = "Reach Level 4 in Multiplayer to unlock";
				break;
			default:
				selectButton.SetActive(PlayerInfo.IsAdmin);
				unavailableCarOverlay.SetActive(!PlayerInfo.IsAdmin);
				unavailableText.text = "Locked";
				break;

		}

		currentCar = cachedCars[carIndex];

		//Update camera orbit angle
		Transform spawnPoint = spawnPoints[carIndex];

		// The camera orbits the spawn point itself and tweens back to its start view over
		// switchCarDurationSeconds.
		if (orbitCameraController != null) {
			orbitCameraController.orbitTarget = spawnPoint;
			orbitCameraController.MoveCameraToStartPosition(switchCarDurationSeconds);
		}

	}

	public void OnMenuButtonClick() {
		SceneLoader.LoadScene((int)OGScene.MAIN_MENU, true, true);
	}

	public void OnBackButtonPressed() {
		selectLevelConfig.SetEnabled(false);
		orbitCameraController.enabled = true;
	}

	/// <summary>
	/// The index is a position in the location resource list, the same order LoadLevels used to
	/// build the buttons.
	/// </summary>
	public void OnLevelSelected(int index) {
		GameObject[] locations = OGResources.Locations.GetAll();
		GameObject location = locations[index];
		LevelController controller = location.GetComponent<LevelController>();
		if (controller) {
			// The level index goes into SceneTransaction before the load, so the level scene can
			// read which location to use.
			SceneTransaction.Instance.Put("level", index);
			SceneLoader.LoadScene((int)controller.levelScene, true, true);
		} else {
			Debug.LogError("Cannot find LevelController component in object " + location.name);
		}
	}

	/// <summary>
	/// A level is available when its index is no greater than LevelReached. LevelReached 0 opens
	/// only the first level, and LevelReached 3 opens indices 0 to 3, labelled 1 to 4.
	/// </summary>
	public void LoadLevels() {
		int levelReached = PlayerInfo.LevelReached;
		GameObject[] locations = OGResources.Locations.GetAll();
		GameObject levelButtonPrefab;
		for (int i = 0; i < locations.Length; i++) {
			// A per-iteration copy is needed because the click lambda would otherwise capture the
			// shared loop variable and see its final value.
			int index = i;
			bool isAvaliable = i <= levelReached || PlayerInfo.IsAdmin;
			if (isAvaliable) {
				levelButtonPrefab = (GameObject)Instantiate(selectLevelConfig.availableLevelButton);
			} else {
				levelButtonPrefab = (GameObject)Instantiate(selectLevelConfig.unavailableLevelButton);
			}

			levelButtonPrefab.transform.SetParent(selectLevelConfig.scrollViewContent.transform, false);

			Button btn = levelButtonPrefab.GetComponent<Button>();
			LevelController locationController = locations[i].GetComponent<LevelController>();
			if (locationController != null) {
				Image imagePreview = levelButtonPrefab.GetComponent<Image>();
				imagePreview.sprite = locationController.levelPreviewImage;
			}
			// Only the first child that has a Text component gets the 1-based level number.
			for (int j = 0; j < btn.transform.childCount; j++) {
				Text text = btn.transform.GetChild(j).GetComponent<Text>();
				if (text) {
					text.text = (index + 1).ToString();
					break;
				}
			}
			// Locked buttons get no click listener, so they show up but do nothing.
			if (isAvaliable) {
				btn.onClick.AddListener(() => { OnLevelSelected(index); });
			}


		}
	}

	/// <summary>
	/// Waits rotateHelpDisplayDelay seconds and then shows the hint only if no swipe has already
	/// marked it viewed; it marks the hint viewed at once, so it appears in at most one visit.
	/// </summary>
	public IEnumerator ShowHelpImage() {
		yield return new WaitForSeconds(rotateHelpDisplayDelay);
		if (rotateHelpImage && !PlayerInfo.GarageTutorialViewed) {
			PlayerInfo.GarageTutorialViewed = true;
			rotateHelpImage.SetActive(true);
		}
	}

	[System.Serializable]
	public class SelectLevel {
		public GameObject mainPanel;
		public GameObject selectLevelPanel;

		[Space]
		public MonoBehaviour backgroundEffect;

		[Space]
		public GameObject scrollViewContent;
		public UnityEngine.Object availableLevelButton;
		public UnityEngine.Object unavailableLevelButton;

		public bool enabled;
		/// <summary>
		/// Shows exactly one of the main panel and the level panel, and runs the background effect
		/// only while the level panel is shown.
		/// </summary>
		public void SetEnabled(bool value) {

			if (mainPanel != null) {
				mainPanel.SetActive(!value);
			}
			if (selectLevelPanel != null) {
				selectLevelPanel.SetActive(value);
			}
			if (backgroundEffect != null) {
				backgroundEffect.enabled = value;
			}
		}
	}
}
