using UnityEngine;

namespace RALNEDEX
{
    /// <summary>
    /// The driving camera. It follows the car from behind in the chosen mode, looks from the car's
    /// back view in gear R, and places the mirror cameras at the car's mirror views.
    /// </summary>
    public class GameCameraController : MonoBehaviour
    {
        [System.Serializable]
        public class CameraMode
        {
            // Relative to the car's heading, e.g. (0, 3, -6) is 3 up and 6 behind.
            public Vector3 offset;
            // Downward tilt in degrees.
            public float pitch;
        }

        // Close, normal and high views.
        public CameraMode[] cameraModes = new CameraMode[]
        {
            new CameraMode { offset = new Vector3(0f, 2f, -4.5f), pitch = 10f },
            new CameraMode { offset = new Vector3(0f, 3f, -6f), pitch = 15f },
            new CameraMode { offset = new Vector3(0f, 8f, -8f), pitch = 40f }
        };

        [Space]
        public Camera leftMirrorCamera;
        public Camera rightMirrorCamera;

        private Transform target;
        private VehicleConfig config;
        private int currentMode;
        private bool backView;

        public void SetTarget(Transform target)
        {
            this.target = target;
        }

        public void SetConfig(VehicleConfig config)
        {
            this.config = config;
        }

        /// <summary>
        /// An index outside cameraModes is ignored.
        /// </summary>
        public void ChangeCameraMode(int mode)
        {
            if (mode >= 0 && mode < cameraModes.Length)
            {
                currentMode = mode;
            }
        }

        public void SetTransmissionType(VehicleMobileInput.Transmission transmission)
        {
            backView = transmission == VehicleMobileInput.Transmission.R;
        }

        /// <summary>
        /// Runs after the car has moved in this frame, so the camera never lags a frame behind.
        /// </summary>
        void LateUpdate()
        {
            if (target == null)
            {
                return;
            }

            if (backView && config != null && config.backView != null)
            {
                transform.position = config.backView.position;
                transform.rotation = config.backView.rotation;
            }
            else if (currentMode < cameraModes.Length)
            {
                // Only the car's heading is followed, so the camera does not roll or pitch with it.
                CameraMode mode = cameraModes[currentMode];
                float heading = target.rotation.eulerAngles.y;
                transform.position = target.position + Quaternion.Euler(0f, heading, 0f) * mode.offset;
                transform.rotation = Quaternion.Euler(mode.pitch, heading, 0f);
            }

            if (config != null)
            {
                PlaceMirror(leftMirrorCamera, config.leftMirrorView);
                PlaceMirror(rightMirrorCamera, config.rightMirrorView);
            }
        }

        private void PlaceMirror(Camera mirror, Transform view)
        {
            if (mirror != null && view != null)
            {
                mirror.transform.position = view.position;
                mirror.transform.rotation = view.rotation;
            }
        }
    }
}
