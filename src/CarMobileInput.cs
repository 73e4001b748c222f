/*
 * Input component for a VehicleController whose ApplyInput only pushes a zero handbrake. GetInput
 * reads nothing, and Brake and TransmissionInput are not used here.
 */
using UnityEngine;
using EVP;

public class CarMobileInput : CarInput
{
    public VehicleController target; // the car controller we want to use

    public float Brake
    {
        get;
        set;
    }

    public int TransmissionInput {
         get;
         set;
    }

    private void OnEnable()
    {
        // get the vehicle controller
        if (target == null)
            target = GetComponent<VehicleController>();
    }

    protected override void GetInput()
    {
    }

    
    protected override void ApplyInput()
    {
        // If no controller was found on enable, it looks again here and skips this frame.
        if (target == null)
        {
            target = GetComponent<VehicleController>();
            return;
        }

        Handbrake = 0.0f;

        target.handbrakeInput = Handbrake;
    }

}
