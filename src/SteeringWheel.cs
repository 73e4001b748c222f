using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen steering wheel. Pressing and dragging around its centre turns it, up to maximumAngle
/// either way, and it turns back to 0 once released.
/// </summary>
public class SteeringWheel : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public float maximumAngle = 200f;
    // Degrees per second while turning back after release.
    public float releaseSpeed = 300f;

    private float angle;
    private float lastPointerAngle;
    private bool pressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        lastPointerAngle = PointerAngle(eventData.position);
    }

    /// <summary>
    /// Follows the pointer's turn around the centre since the last event, so the wheel keeps the
    /// angle it had when it was grabbed.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        float pointerAngle = PointerAngle(eventData.position);
        float delta = pointerAngle - lastPointerAngle;
        // Crossing the -180/180 line, e.g. from 170 to -170, is a 20 degree turn, not -340.
        if (delta > 180f)
        {
            delta -= 360f;
        }
        else if (delta < -180f)
        {
            delta += 360f;
        }
        lastPointerAngle = pointerAngle;

        // Screen angles grow anticlockwise, and a clockwise turn steers right, so it is subtracted.
        angle = Mathf.Clamp(angle - delta, -maximumAngle, maximumAngle);
        UpdateRotation();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;
    }

    void Update()
    {
        if (pressed || angle == 0f)
        {
            return;
        }

        float step = releaseSpeed * Time.deltaTime;
        if (angle > 0f)
        {
            angle = angle > step ? angle - step : 0f;
        }
        else
        {
            angle = angle < -step ? angle + step : 0f;
        }
        UpdateRotation();
    }

    /// <summary>
    /// Degrees, right positive.
    /// </summary>
    public float GetAngle()
    {
        return angle;
    }

    /// <summary>
    /// From -1 (full left) to 1 (full right), e.g. 100 degrees of 200 gives 0.5.
    /// </summary>
    public float GetInput()
    {
        return maximumAngle > 0f ? angle / maximumAngle : 0f;
    }

    public bool isPressed()
    {
        return pressed;
    }

    /// <summary>
    /// Direction from the wheel's centre to the pointer, in degrees on the screen.
    /// </summary>
    private float PointerAngle(Vector2 position)
    {
        Vector3 centre = transform.position;
        return (float)(System.Math.Atan2(position.y - centre.y, position.x - centre.x) * 180.0 / System.Math.PI);
    }

    private void UpdateRotation()
    {
        transform.rotation = Quaternion.Euler(0f, 0f, -angle);
    }
}
