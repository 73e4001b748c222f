/*
 * Adds light and interior toggles to the base vehicle visuals. Stop lights follow the vehicle's
 * brake input every frame, while the light container, back lights and interior objects change only
 * when their setters are called.
 */
using EVP;
using UnityEngine;

namespace RALNEDEX
{
    public class VehicleVisuals : EVP.VehicleVisuals
    {
        [Header("Main config")]
        public GameObject lightsContainer;

        [Header("Front lights")]
        public GameObject[] frontLights = new GameObject[0];

        [Header("Rear lights")]
        public GameObject[] stopLights = new GameObject[0];
        /// <summary>
        /// Arrays start empty, so the loops below run zero times when nothing is assigned in the
        /// inspector.
        /// </summary>
        public GameObject[] backLights = new GameObject[0];

        [Header("Blinkers")]
        public GameObject[] leftBlunkers = new GameObject[0];
        public GameObject[] rightBlunkers = new GameObject[0];

        [Header("Saloon")]
        public GameObject[] saloonObjects = new GameObject[0];

        void Awake()
        {
        }

        public void SetLightsEnable(bool value)
        {
            // Does nothing when no container is assigned.
            if(lightsContainer)
            {
                lightsContainer.SetActive(value);
            }
        }

        override protected void Update()
        {
            // Keeps the base class's per-frame visual work; the stop lights are set after it.
            base.Update();

            foreach(GameObject stopLight in stopLights)
            {
                // Any brake input above zero lights them, and exactly zero turns them off.
                stopLight.SetActive(m_vehicle.brakeInput > 0);
            }
        }

        public void SetBackLightsEnable(bool value)
        {
            foreach (GameObject backLight in backLights)
            {
                backLight.SetActive(value);
            }
        }

        public void SetSaloonVisible(bool value)
        {
            foreach (GameObject saloonObj in saloonObjects)
            {
                saloonObj.SetActive(value);
            }
        }
    }
}
