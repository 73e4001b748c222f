/*
 * In Awake, attaches a contact-tracking component to each listed collider and to the center
 * collider, then reports their combined state. Each child flags contact while any trigger overlap
 * stays and clears on exit, and Reset clears every flag. IsCollided is true only when the center
 * reports contact and none of the listed colliders do.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollidersDetector : MonoBehaviour
{

    public Collider[] colliders = new Collider[0];

    public Collider centerCollider;

    private CollideDetector[] detectors;

    private CollideDetector centerDetector;

    private List<WheelCollider> wheelColliders = new List<WheelCollider>();

    private void Awake()
    {
        // Detectors are created once, so colliders added to the array later are not tracked.
        this.detectors = new CollideDetector[this.colliders.Length];

        for (int i = 0; i < this.colliders.Length; i++)
        {
            this.detectors[i] = this.colliders[i].gameObject.AddComponent<CollideDetector>();
        }

        if (this.centerCollider)
        {
            this.centerDetector = this.centerCollider.gameObject.AddComponent<CollideDetector>();
        }
    }

    public void Reset()
    {
        foreach (CollideDetector detector in detectors)
        {
            detector.Collided = false;
        }
        if (this.centerDetector)
        {
            this.centerDetector.Collided = false;
        }
    }

    public bool IsCollided()
    {
        // Still null before Awake has run.
        if (this.detectors == null)
        {
            return false;
        }

        foreach (CollideDetector detector in this.detectors)
        {
            if (detector.Collided)
            {
                return false;
            }
        }

        return this.centerDetector && this.centerDetector.Collided;
    }

    private class CollideDetector : MonoBehaviour
    {

        public bool Collided;

        /// <summary>
        /// Set on every physics step while a trigger overlap persists.
        /// </summary>
        private void OnTriggerStay(Collider col)
        {
            Collided = true;
        }

        private void OnTriggerExit(Collider col)
        {
            // Any single exit clears the flag even if another collider still overlaps, until the
            // next stay event sets it again.
            Collided = false;
        }

    }

}
