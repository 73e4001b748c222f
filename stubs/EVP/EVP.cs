// Stand-in for the vehicle physics asset (EVP): a plain car on flat ground, and the bases the game extends.
using UnityEngine;

namespace EVP
{
    // Each fixed step adjusts the Rigidbody's velocity, so an impulse carries through; steering
    // turns the car in proportion to its speed; sideways drift and spin die out.
    public class VehicleController : MonoBehaviour
    {
        public float maxSpeedForward = 25f;

        public float throttleInput;
        public float brakeInput;
        public float steerInput;
        public float handbrakeInput;

        private const float Acceleration = 6f;
        private const float BrakeDeceleration = 10f;
        private const float HandbrakeDeceleration = 8f;
        private const float SideGrip = 10f;
        private const float SpinGrip = 20f;
        private const float DegreesPerMetre = 10f;

        private Rigidbody body;

        /// <summary>
        /// Steers and pushes the Rigidbody by setting its velocity every fixed step, with no wheels
        /// or suspension, where EVP drives the car through wheel colliders.
        /// </summary>
        void FixedUpdate()
        {
            if (body == null)
            {
                body = GetComponent<Rigidbody>();
                if (body == null)
                {
                    return;
                }
            }

            float deltaTime = Time.fixedDeltaTime;
            Vector3 forward = transform.forward;
            forward.y = 0f;
            forward = forward.normalized;

            Vector3 velocity = body.velocity;
            float speed = velocity.x * forward.x + velocity.z * forward.z;
            Vector3 rest = velocity - forward * speed;

            speed += Mathf.Clamp(throttleInput, -1f, 1f) * Acceleration * deltaTime;
            float slowing = (Mathf.Clamp01(brakeInput) * BrakeDeceleration + Mathf.Clamp01(handbrakeInput) * HandbrakeDeceleration) * deltaTime;
            speed = speed > 0f ? Mathf.Max(0f, speed - slowing) : Mathf.Min(0f, speed + slowing);
            speed = Mathf.Clamp(speed, -maxSpeedForward, maxSpeedForward);

            Quaternion turn = Quaternion.Euler(0f, Mathf.Clamp(steerInput, -1f, 1f) * DegreesPerMetre * speed * deltaTime, 0f);
            transform.rotation = turn * transform.rotation;
            forward = turn * forward;

            rest = Vector3.MoveTowards(rest, new Vector3(0f, rest.y, 0f), SideGrip * deltaTime);
            body.velocity = forward * speed + rest;
            body.angularVelocity = Vector3.MoveTowards(body.angularVelocity, Vector3.zero, SpinGrip * deltaTime);
        }
    }

    public class VehicleViewConfig : MonoBehaviour
    {
    }

    public class VehicleVisuals : MonoBehaviour
    {
        protected VehicleController m_vehicle;

        protected virtual void Update()
        {
            if (m_vehicle == null)
            {
                m_vehicle = GetComponent<VehicleController>();
            }
        }
    }

    public abstract class CarInput : MonoBehaviour
    {
        public float Handbrake;

        void Update()
        {
            GetInput();
            ApplyInput();
        }

        protected virtual void GetInput()
        {
        }

        protected virtual void ApplyInput()
        {
        }
    }
}
