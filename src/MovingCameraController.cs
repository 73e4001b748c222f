/*
 * Moves a camera at a constant speed from a start point to an end point with a fixed rotation,
 * reporting progress every frame and handing the camera back on arrival. The object hides itself
 * in Awake and only runs after ActivateCamera, which places the camera at the start and stores
 * both callbacks. Update then reports the distance from the start against the start-to-end
 * distance measured in Start, and shuts the object off once the camera is within switchDistance of
 * the end.
 */
using UnityEngine;

public class MovingCameraController : MonoBehaviour
{
    public delegate void OnCameraInLastPosition(Camera camera);
    public delegate void OnCameraPositionChange(float currentDistance, float maxDIstance);

    [Space]
    public Transform startPoint;
    public Transform endPoint;
    public float speed = 1;
    public Vector3 rotation;

    [Space]
    public Camera Camera;
    [Space]
    public float switchDistance = 0.05f;

    private OnCameraInLastPosition onCameraInLastPositionDelegate = null;
    private OnCameraPositionChange onCameraPositionChangeDelegate = null;

    private float maxDistance;


    private void Awake()
    {
        gameObject.SetActive(false);
    }

    private void Start()
    {
        maxDistance = Vector3.Distance(startPoint.position, endPoint.position);
    }

    public void ActivateCamera(OnCameraInLastPosition onCameraInLastPositionDelegate, OnCameraPositionChange onCameraPositionChangeDelegate)
    {
        gameObject.SetActive(true);

        Camera.transform.position = startPoint.position;
        this.onCameraInLastPositionDelegate = onCameraInLastPositionDelegate;
        this.onCameraPositionChangeDelegate = onCameraPositionChangeDelegate;
    }

    private void Update()
    {
        onCameraPositionChangeDelegate(Vector3.Distance(startPoint.position, Camera.transform.position), maxDistance);

        if (Vector3.Distance(Camera.transform.position, endPoint.position) < switchDistance && onCameraInLastPositionDelegate != null && Camera != null)
        {
            // Deactivating before the callback stops further Updates, so arrival is reported once
            // per activation.
            gameObject.SetActive(false);
            onCameraInLastPositionDelegate(Camera);
            return;
        }

        Camera.transform.position = Vector3.MoveTowards(Camera.transform.position, endPoint.position, Time.deltaTime * speed);
        Camera.transform.rotation = Quaternion.Euler(rotation);
    }
}
