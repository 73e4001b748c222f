/*
 * Feeds a vehicle controller from one of several input schemes, chosen by the saved control type.
 * OnEnable finds a controller if none is set, gives the accelerometer mode the camera and picks
 * the mode. Update reads steering from that mode every frame. Throttle, brake and handbrake come
 * from the mode only if it reports UsesEngine; otherwise they are the values other code sets on
 * the public properties. The transmission state decides how these reach the controller: drive
 * passes them through, reverse negates throttle, neutral zeroes throttle and park forces full
 * brake.
 */
using System;
using UnityEngine;

public class VehicleMobileInput : MonoBehaviour
{
    public enum Transmission : int { P, R, N, D }

    public EVP.VehicleController target;
    public Camera mainCamera;

    [Space]
    public EditorInputMode editorInput = new EditorInputMode();
    public AcceleromenerInputMode accelerometerInput = new AcceleromenerInputMode();
    public WheelInputMode wheelInput = new WheelInputMode();
    public ArrowsInputMode arrowsInput = new ArrowsInputMode();

    private InputMode currentInput;

    /// <summary>
    /// The defaults return zero input and no engine control, so subclasses override only what they
    /// provide.
    /// </summary>
    public abstract class InputMode
    {
        public virtual float GetSteerInput()
        {
            return 0f;
        }

        public virtual bool UsesEngine()
        {
            return false;
        }

        public virtual float GetAcceleratorInput()
        {
            return 0f;
        }

        public virtual float GetBrakeInput()
        {
            return 0f;
        }

        public virtual float GetHandbrakeInput()
        {
            return 0f;
        }
    }

    [Serializable]
    public class EditorInputMode : InputMode
    {
        private float steeringAmount = 0.0f;

        [Space]
        public float steerSpeed = 0.1f;

        [Space]
        public KeyCode accelerator = KeyCode.W;
        public KeyCode brake = KeyCode.S;
        public KeyCode handBrake = KeyCode.Space;
        public KeyCode right = KeyCode.D;
        public KeyCode left = KeyCode.A;

        public override float GetSteerInput()
        {
            float input = 0;

            if (Input.GetKey(right))
            {
                input += 1;
            }

            if (Input.GetKey(left))
            {
                input -= 1;
            }

            // Holding both keys cancels to 0. The value eases toward the target by steerSpeed on
            // each call, so the speed depends on frame rate; from 0 with right held and steerSpeed
            // 0.1, successive calls give 0.1, 0.19 and 0.271.
            if (input != 0)
            {
                steeringAmount = Mathf.Lerp(steeringAmount, input, steerSpeed);
            }
            else
            {
                steeringAmount = Mathf.Lerp(steeringAmount, input, input != 0 ? steerSpeed * 5 : steerSpeed);
            }

            return steeringAmount;
        }

        public override bool UsesEngine()
        {
            return true;
        }

        public override float GetAcceleratorInput()
        {
            return Input.GetKey(accelerator) ? 1 : 0;
        }

        public override float GetBrakeInput()
        {
            return Input.GetKey(brake) ? 1 : 0;
        }

        public override float GetHandbrakeInput()
        {
            return Input.GetKey(handBrake) ? 1 : 0;
        }
    }

    [Serializable]
    public class AcceleromenerInputMode : InputMode
    {
        protected Camera mainCamera;
        private float acceleration;

        public float accelerationFactor = 1.0f;

        [Space]
        public float maxCameraRotation = 90f;

        public void SetCamera(Camera camera)
        {
            this.mainCamera = camera;
        }

        public override float GetSteerInput()
        {
            // Device tilt along x times accelerationFactor, without clamping, so values can go
            // beyond ±1.
            acceleration = Input.acceleration.x * accelerationFactor;

            if (mainCamera != null)
            {
                Vector3 rotation = mainCamera.transform.rotation.eulerAngles;
                // Rolls the camera against the tilt while keeping x and y; for example, steering
                // 0.5 with maxCameraRotation 90 sets z to -45 degrees.
                rotation.z = -acceleration * maxCameraRotation;
                mainCamera.transform.rotation = Quaternion.Euler(rotation);
            }
            return acceleration;
        }
    }

    [Serializable]
    public class WheelInputMode : InputMode
    {
        public SteeringWheel wheel;

        public override float GetSteerInput()
        {
            // A missing wheel, or a missing arrows component below, gives zero steering.
            return wheel ? wheel.GetInput() : 0;
        }
    }

    [Serializable]
    public class ArrowsInputMode : InputMode
    {
        public ArrowsInput arrowsInput;

        public override float GetSteerInput()
        {
            return arrowsInput ? arrowsInput.GetInput() : 0;
        }
    }

    /// <summary>
    /// Setters are public and getters private: other code pushes pedal values here, and Update
    /// reads them.
    /// </summary>
    public float ThrottleInput { private get; set; }
    public float BrakeInput { private get; set; }
    public float HandbrakeInput { private get; set; }
    public Transmission TransInput { get; private set; }

    void OnEnable()
    {
        if (target == null)
        {
            // Takes the first active controller Unity finds; if there is none, Update writes
            // nothing.
            target = GameObject.FindObjectOfType<EVP.VehicleController>();
        }

        // Passing a null camera leaves tilt steering working but turns off the camera roll.
        accelerometerInput.SetCamera(mainCamera);

        // Read on each enable, so a changed control type takes effect when the component is
        // enabled again.
        switch (PlayerInfo.SelectedControlType)
        {
            case PlayerInfo.ControlType.ACCELEROMETER: currentInput = accelerometerInput; break;
            case PlayerInfo.ControlType.ARROWS_RIGHT:
            case PlayerInfo.ControlType.ARROWS_LEFT: currentInput = arrowsInput; break;
            case PlayerInfo.ControlType.VISUAL_WHEEL_RIGHT:
            case PlayerInfo.ControlType.VISUAL_WHEEL_LEFT: currentInput = wheelInput; break;

            // Any stored value without a case falls back to the accelerometer.
            default: currentInput = accelerometerInput; break;
        }
    }

    // Use this for initialization

    void Start ()
    {
        // Starts in park, so the vehicle is held at full brake until setCurrentTransmissionMode
        // picks another gear.
        TransInput = Transmission.P;
    }
	
	// Update is called once per frame

	void Update ()
    {
        // currentInput is assigned in OnEnable, which Unity runs before the first Update.
        if (target == null)
            return;

        if (currentInput.UsesEngine())
        {
            ThrottleInput = currentInput.GetAcceleratorInput();
            BrakeInput = currentInput.GetBrakeInput();
            HandbrakeInput = currentInput.GetHandbrakeInput();
        }

        switch(TransInput)
        {
            case Transmission.D:
                target.throttleInput = ThrottleInput;
                target.brakeInput = BrakeInput;
                break;
            case Transmission.R:
                // Full accelerator in reverse becomes -1 throttle.
                target.throttleInput = -ThrottleInput;
                target.brakeInput = BrakeInput;
                break;
            case Transmission.P:
                // Park ignores the stored throttle and brake values.
                target.brakeInput = 1.0f;
                target.throttleInput = 0;
                break;
            case Transmission.N:
                target.throttleInput = 0;
                target.brakeInput = BrakeInput;
                break;
        }

        // Steering and handbrake are applied in every gear, park included.
        target.steerInput = currentInput.GetSteerInput();
        target.handbrakeInput = HandbrakeInput;
    }

    /// <summary>
    /// Clears only the pushed pedal values; the gear and steering are left unchanged.
    /// </summary>
    public void Reset()
    {
        ThrottleInput = 0;
        BrakeInput = 0;
        HandbrakeInput = 0;
    }

    public void setCurrentTransmissionMode(Transmission mode)
    {
        TransInput = mode;
        // Runs Update at once so the gear change reaches the controller this frame instead of
        // waiting for the next Update.
        Update();
    }
}
