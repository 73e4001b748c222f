/*
 * Drives a level made of an ordered list of parking end points, of which only the current one is
 * active. The shared indicator is reparented onto that point, and each frame the player car is
 * tested for nearness, contact with the point's detector and heading. A match colors the point and
 * raises OnPointReached, and SetPointReached hides the reached point and activates the next one.
 * Optional tutorial indicators ask the player to shift into drive and show when the car sits
 * correctly in the spot.
 */
using UnityEngine;
using System;
using RALNEDEX;

public class LevelController : MonoBehaviour {
	public delegate void PointReachDelegate (int index);
	
	public OGScene levelScene = OGScene.GAME;

	[Space]
	public Transform[] endPoints;
	public Transform startPoint;
	public Sprite levelPreviewImage;
	public GameObject endPointIndicator;

	[Header("Point indicators")]
	public Transform indicatorsContainer;
	public UnityEngine.Object indicatorPrefab;

	[Space]
	public GameObject playerCar;

	public Color[] availableCarColors = new Color[0];
	public Color activeEndPointColor = Color.green;
	public Color inactiveEndPointColor = Color.white;
	public Color unavailableEndPointColor = Color.white;

	/// <summary>
	/// Belongs to the current end point; UpdateEndPoint replaces it whenever the stage changes.
	/// </summary>
	private BasicColorChanger endPointColorChanger;

	[Space]
	public float updateDistance = 10f;

	[Header("Tutorial")]
	public bool showTutorial;
	
	[Space]
	public GameObject parkingHelpIndicator;
	[Space]
	public GameObject driveHelpIndicator;
	public VehicleMobileInput mobileInput;

	private bool isDriveTutorialComplete = false;
	//Callbacks
	public PointReachDelegate OnPointReached;
	//Current level stage number
	public int CurrentStageIndex { get; private set; }
	//Collider detector of the current level end point
	public CollidersDetector CurrentEndPointDetector { get; private set; }
	public float TimeSinceStart { get; private set; }
	public int TotalStages { get { return endPoints != null ? endPoints.Length : 0; } }

	private void Awake () {
		// Replaces the prefab reference with a scene instance, so later reparenting moves the
		// spawned copy and not the asset.
		endPointIndicator = Instantiate(endPointIndicator);
		CurrentStageIndex = 0;
		UpdateEndPoint();
	}

	// Use this for initialization
	private void Start () {
		Reset();
	}

    /// <summary>
    /// Gives each CarColorChanger in the scene its own random pick from availableCarColors; the
    /// integer Random.Range excludes its upper bound, so every index from 0 to Length-1 can be
    /// chosen.
    /// </summary>
    public void ChangeCarColors()
    {
        if (availableCarColors.Length > 0)
        {
            CarColorChanger[] carColors = FindObjectsOfType<CarColorChanger>();
            foreach (CarColorChanger colorController in carColors)
            {
                colorController.SetColor(availableCarColors[UnityEngine.Random.Range(0, availableCarColors.Length)]);
            }
        }
    }

	/// <summary>
	/// Hides the reached point and advances the stage. Once past the last stage, OnPointReached is
	/// raised with the stage count: with 3 end points, finishing stage 2 makes CurrentStageIndex 3
	/// and passes 3.
	/// </summary>
	public void SetPointReached (int index) {
		CurrentEndPointDetector.gameObject.SetActive(false);

		CurrentStageIndex++;
		if (CurrentStageIndex < TotalStages) {
			UpdateEndPoint();
		} else 
		{
			if (OnPointReached != null) {
				OnPointReached(CurrentStageIndex);
			}
		}
	}

	private void Update () {
		// The drive hint stays visible until the transmission reads D, or at once if no
		// mobileInput is set; after that it is marked complete and not checked again until Reset.
		if (showTutorial && !isDriveTutorialComplete) 
		{
			if (mobileInput && mobileInput.TransInput != VehicleMobileInput.Transmission.D)
			{
				if (driveHelpIndicator)
				{
					driveHelpIndicator.SetActive(true);
				}
			} else 
			{
				isDriveTutorialComplete = true;
				if (driveHelpIndicator) {
					driveHelpIndicator.SetActive(false);
				}
			}
		}
		if (playerCar != null) {
			if (CurrentEndPointDetector != null && Vector3.Distance(playerCar.transform.position, CurrentEndPointDetector.transform.position) < updateDistance) {
				// A point counts as reached only while the detector reports a collision and the
				// car is aligned; in every other case inside the distance, the point goes back to
				// the inactive color.
				if (CurrentEndPointDetector.IsCollided() && AreCarInSameDirectionWithPoint()) {
					if (parkingHelpIndicator && showTutorial)
					{
						parkingHelpIndicator.SetActive(true);
					}
					SetEndPointColor(activeEndPointColor);

					if (OnPointReached != null) {
						OnPointReached(CurrentStageIndex);
					} else {
						Debug.Log("Level success delegate is MISSING");
					}
				} else {
					if (parkingHelpIndicator && showTutorial)
					{
						parkingHelpIndicator.SetActive(false);
					}
					SetEndPointColor(inactiveEndPointColor);
				}
			}
		}
	}

	private void SetEndPointColor (Color color) {
		if (endPointColorChanger != null) {
			endPointColorChanger.SetColor(color);
		}
	}

	/// <summary>
	/// Both axes are unit vectors, so a dot product above 0.7 means the car's forward is within
	/// about 45.6 degrees of the point's right axis; a car parked facing the opposite way fails.
	/// </summary>
	private bool AreCarInSameDirectionWithPoint () {
		return Vector3.Dot(playerCar.transform.forward, CurrentEndPointDetector.transform.right) > 0.7f;
	}

	public void OnDestroyLevel () {
		if (showTutorial)
		{
			if (parkingHelpIndicator)
			{
				parkingHelpIndicator.SetActive(false);
			}
			if (driveHelpIndicator)
			{
				driveHelpIndicator.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Restarts timing from real time, hides and recolors every end point, resets each detector,
	/// and then reactivates stage 0 through UpdateEndPoint. Points after index 0 get the
	/// unavailable color and index 0 gets the inactive color.
	/// </summary>
	public void Reset () {
		TimeSinceStart = Time.realtimeSinceStartup;
		CurrentStageIndex = 0;
		for (int i = 0; i < TotalStages; i++) {
			Transform point = endPoints [i];

			BasicColorChanger colorChanger = point.GetComponent<BasicColorChanger> ();
			CollidersDetector detector = point.GetComponent<CollidersDetector> ();
			if (colorChanger) {
				if (i > CurrentStageIndex) {
					colorChanger.SetColor (unavailableEndPointColor);
				} else 
				{
					colorChanger.SetColor (inactiveEndPointColor);
				}
			}
			if (detector) {
				detector.Reset ();
			}
			point.gameObject.SetActive (false);
		}

		UpdateEndPoint();
		if (showTutorial)
		{
			// Restarting the tutorial shows the drive hint again until the player next shifts into
			// D.
			isDriveTutorialComplete = false;
			if (parkingHelpIndicator)
			{
				parkingHelpIndicator.SetActive(false);
			}
			if (driveHelpIndicator)
			{
				driveHelpIndicator.SetActive(true);
			}
		} else if (driveHelpIndicator)
		{
			driveHelpIndicator.SetActive(false);
		}
	}

	/// <summary>
	/// The range check makes this a no-op after the final stage; inside the range, each end point
	/// must have a CollidersDetector.
	/// </summary>
	private void UpdateEndPoint () {
		if (CurrentStageIndex >= 0 && CurrentStageIndex < endPoints.Length) {
			CurrentEndPointDetector = endPoints [CurrentStageIndex].GetComponent<CollidersDetector> ();
			endPointColorChanger = endPoints [CurrentStageIndex].GetComponent<BasicColorChanger> ();
			CurrentEndPointDetector.gameObject.SetActive (true);
			endPointIndicator.transform.SetParent (CurrentEndPointDetector.transform, false);
		}
	}
}
