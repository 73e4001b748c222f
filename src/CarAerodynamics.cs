/*
 * Each physics step, pushes back against the Rigidbody's velocity with a drag force that grows
 * with speed.
 */
using UnityEngine;

public class CarAerodynamics : MonoBehaviour
{
    Rigidbody rb;
    public float coeficient = 0.3f;
    public float frontalArea = 2f;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        float _velocity = rb.velocity.magnitude;
        float _DragForce = _velocity * coeficient * frontalArea * 1.1f * 1.29f;
        // For example, at 10 m/s with defaults the multiplier is 8.514 + 15 = 23.514, giving a
        // force of about 235.
        rb.AddForce(-rb.velocity * ( _DragForce + 15f));
        Debug.Log(_velocity);
    }
}
