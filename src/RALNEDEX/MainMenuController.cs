/*
 * Runs the main menu: it shows the saved car, or a default one, at a spawn point and switches
 * between the menu, options and popup panels. Start loads saved quality and control settings into
 * the option widgets, shows an ad on every menu visit after the first, and runs the first tutorial
 * once unless alwaysShowTutorial is set. Option changes are written straight to PlayerInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using DG.Tweening;
using RALNEDEX;

namespace RALNEDEX {
public class MainMenuController : MonoBehaviour {
	public GameObject defaultCar;
	public Transform spawnPoint;

	[Space]
	public GameObject menuGraphic;

	[Space]
	public bool alwaysShowTutorial;
	public float tutorialDelay = 0.5f;
	public Tutorial[] tutorials;

	[Space]
	public GameObject popupPanel;

	[Space]
	public Options optionsController = new Options();

	private bool EnableMultiplayer = true;
	/// <summary>
	/// Being static, the flag outlives scene reloads, so ads appear only when the player returns to
	/// the menu, never on the first menu load.
	/// </summary>
	private static bool isLaunched = false;

	void Start () {
		LoadCar();

		optionsController.SetActive(false);
		popupPanel.SetActive(false);
		if (optionsController.qualityDropDown != null) {
			optionsController.qualityDropDown.value = PlayerInfo.QualityLevel;
		}
		if (optionsController.controlTypeRadioGroup != null) {
			int controlType = (int)PlayerInfo.SelectedControlType;
			// Stored values 3 and 4 are shown as radio items 0 and 1, and any other value is
			// passed through unchanged.
			if (controlType > 2) {
				if (controlType == 3) controlType = 0;
				if (controlType == 4) controlType = 1;

			}
			optionsController.controlTypeRadioGroup.SelectItem(controlType);
		}

		if (AdsManager.Instance && isLaunched) {
			AdsManager.Instance.ShowAds(Location.MainMenu);
		}

		isLaunched = true;

		if (!PlayerInfo.MenuTutorialViewed || alwaysShowTutorial) {
			PlayerInfo.MenuTutorialViewed = true;
			StartCoroutine(ShowTutorial());
		}
	}

	/// <summary>
	/// A missing saved car falls back to defaultCar and records it as the current car at index 0,
	/// so later scenes find a valid name.
	/// </summary>
	private void LoadCar() 
	{
		var currentCar = OGResources.Cars.Load(PlayerInfo.CurrentCarName);
		GameObject car = null;
		if (currentCar != null) {
			car = Instantiate(currentCar, spawnPoint.position, spawnPoint.rotation) as GameObject;
		} else if (defaultCar != null) {
			car = Instantiate(defaultCar, spawnPoint.position, spawnPoint.rotation) as GameObject;
			PlayerInfo.CurrentCarName = defaultCar.name;
			PlayerInfo.CurrentCarIndex = 0;
		} else {
			Debug.Log("EMPTY DEFAULT CAR. IT IS REQUIRED ON THE FIRST LAUNCH!");
		}

        if (car != null ) {
            Utils.ClearGameObject(car);
			//Hide all doors 
			if (car.GetComponent<VehicleVisuals>()) {
				car.GetComponent<VehicleVisuals>().SetSaloonVisible(false);
			}
        }
    }

	public void OnPlayButtonPressed() {
		SceneLoader.LoadScene((int)OGScene.GARAGE, true, true);
	}

	public void OnMultiplayerButtonPressed() {
		if (EnableMultiplayer) {
			SceneLoader.LoadScene((int)OGScene.LOBBY, true, true);
		} else {
			menuGraphic.SetActive(false);
			optionsController.SetActive(false);
			popupPanel.SetActive(true);
			// The popup closes itself after 2 seconds through ClosePopup, which restores the menu.
			StartCoroutine(ClosePopup());
		}
	}

	public void OnOptionsButtonPressed() {
		menuGraphic.SetActive(false);
		optionsController.SetActive(true);
		popupPanel.SetActive(false);
	}

	public void OnMoreGamesButtonPressed() {
		if (AdsManager.Instance) { 
			AdsManager.Instance.ShowMoreGames(); 
		}
	}

	public void OnExitButtonPressed() {
		Application.Quit();
	}

	public void OnExitOptionsPressed() {
		menuGraphic.SetActive(true);
		optionsController.SetActive(false);
		popupPanel.SetActive(false);
	}

	public void OnControlTypeChanged (int val) {
		PlayerInfo.SelectedControlType = (PlayerInfo.ControlType)val;
		print(PlayerInfo.SelectedControlType);
	}

	public void ShowControlTypeOptionsSelector () {
		optionsController.controlsTypeGraphics.SetActive(true);
	}

	/// <summary>
	/// Each case changes the type only when the chosen option differs from the current one, so
	/// picking the option already in use keeps the type; the selector is always closed afterwards.
	/// </summary>
	public void OnSelectControlTypeOption (int type) {
		switch (PlayerInfo.SelectedControlType) {
			case PlayerInfo.ControlType.ARROWS_LEFT:
				if (type == 1) {
					OnControlTypeChanged(0);
				}
				break;
			case PlayerInfo.ControlType.ARROWS_RIGHT:
				if (type == 0) {
					OnControlTypeChanged(3);
				}
				break;
			case PlayerInfo.ControlType.VISUAL_WHEEL_LEFT:
				if (type == 1) {
					OnControlTypeChanged(1);
				}
				break;
			case PlayerInfo.ControlType.VISUAL_WHEEL_RIGHT:
				if (type == 0) {
					OnControlTypeChanged(4);
				}
				break;
			}
			optionsController.controlsTypeGraphics.SetActive(false);
		}
	

	public void OnQualitySettingsChanged (int val) {
		PlayerInfo.QualityLevel = val;
	}

	public void ShowTutorial(int index) {
		tutorials[index].SetActive(true);
	}

	public void HideTutorial(int index) {
		tutorials[index].SetActive(false);
	}

	/// <summary>
	/// This parameterless overload is the coroutine that Start runs; after tutorialDelay it shows
	/// the first tutorial.
	/// </summary>
	private IEnumerator ShowTutorial(){
		yield return new WaitForSeconds(tutorialDelay);
		ShowTutorial(0);
	}

	private IEnumerator ClosePopup() {
		yield return new WaitForSeconds(2f);

		menuGraphic.SetActive(true);
		optionsController.SetActive(false);
		popupPanel.SetActive(false);
	}

	[System.Serializable]
	public class Options {

		public GameObject optionsGraphic;
		public GameObject controlsTypeGraphics;

		public MonoBehaviour backgroundEffect;

		[Space]
		public Dropdown qualityDropDown;
		public RadioGroup controlTypeRadioGroup;

		public bool active;

		/// <summary>
		/// The control-type selector is hidden on every call, whether the options are being shown
		/// or hidden.
		/// </summary>
		public void SetActive(bool value)
		{
			active = value;
			if (controlsTypeGraphics) {
				controlsTypeGraphics.SetActive(false);
			}
			if (optionsGraphic != null)
			{
				optionsGraphic.SetActive(value);
			}
			if (backgroundEffect != null)
			{
				backgroundEffect.enabled = active;
			}
		}
	}

	[System.Serializable]
	public class Tutorial
	{
		[Space]
		public MonoBehaviour backgroundEffect;
		public GameObject guiPanel;

		public CanvasGroup fadeGraphic;
		public Color activeColor;
		public Color defaultColor;
		 
		[Space]
		public CollapsingMenuController menuController;
		public float animationDuration = 0.5f;

		[Space]
		public GameObject[] images = new GameObject[0];
		public Button [] disablableButtons = new Button[0];

		/// <summary>
		/// While a tutorial is shown, its listed buttons and the collapsing menu are disabled and
		/// its images take activeColor; hiding the tutorial reverses all of these.
		/// </summary>
		public void SetActive(bool value)
		{
			if (guiPanel != null)
				guiPanel.SetActive(value);
			if (backgroundEffect != null)
				backgroundEffect.enabled = value;

			foreach (GameObject image in images) {
				RawImage rawImage = image.GetComponent<RawImage>();
				if (!rawImage)
					continue;
				
				if (value) 
				{
					rawImage.color = activeColor;
				} else {
					rawImage.color = defaultColor;
				}
			}

			foreach (Button button in disablableButtons) {
				button.enabled = !value;
			}

			if (menuController) {
				menuController.enabled = !value; 
			}

			// The fade-in restarts from transparent and runs only when the tutorial is being
			// shown.
			if (fadeGraphic && value) 
			{ 
				fadeGraphic.alpha = 0;
				fadeGraphic.DOFade(1, 0.2f); 
			}
		}

		private IEnumerator StartAnimator (float delay) {
			yield return new WaitForSeconds(delay);
		}
	}
}
}
