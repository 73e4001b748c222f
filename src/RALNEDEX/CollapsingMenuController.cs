/*
 * Slides a set of UI panels sideways in response to horizontal swipes reported by GestureDetector.
 * The expanded and collapsed x positions are captured once, from where the panels sit at the first
 * OnGUI or collapse. DOTween then moves each panel between those two positions. A right swipe
 * collapses a shown menu, a left swipe expands a hidden one, and isShown records the last
 * requested state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

namespace RALNEDEX
{
    public class CollapsingMenuController : MonoBehaviour
    {
        public RectTransform[] hidableObjects;
        public float collapseAnimationSeconds = 1;
        public float collapsedRelativeSize = 0.2f;
        public bool isShown = true;
        [Space]
        public Canvas canvas;

        private GestureDetector swipeManager;
        /// <summary>
        /// Keyed by panel; both maps are filled together by updatePositions and stay fixed
        /// afterwards.
        /// </summary>
        private Dictionary<RectTransform, float> collapsedPosition;
        private Dictionary<RectTransform, float> expandedPosition;

        private void Start()
        {
            this.swipeManager = GestureDetector.Instance;
            // Without the singleton the menu never reacts to swipes, though ExpandMenu and
            // CollapseMenu still work when called directly.
            if (this.swipeManager == null)
            {
                print("CollapsingMenuController : Missing instance of GestureDetector");
                return;
            }

            this.swipeManager.onSwipe += OnSwipe;
        }

        void OnSwipe(Vector2 swipeVector)
        {
            if (!this.enabled)
            {
                return;
            }

            // Only the sign of x matters; a swipe toward the state the menu is already in does
            // nothing.
            if (swipeVector.x < 0 && !this.isShown)
            {
                ExpandMenu();
                this.isShown = true;
                return;
            }

            if (swipeVector.x > 0 && this.isShown)
            {
                CollapseMenu();
                this.isShown = false;
                return;
            }
        }

        private void OnGUI()
        {
            // Captures positions the first time GUI runs; once both maps exist, later calls do
            // nothing.
            if (this.expandedPosition == null || this.collapsedPosition == null)
            {
                this.updatePositions();
                return;
            }
        }

        /// <summary>
        /// Reads positions captured earlier by OnGUI or CollapseMenu.
        /// </summary>
        public void ExpandMenu()
        {
            foreach (RectTransform rect in hidableObjects)
            {
                rect.transform.DOMoveX(this.expandedPosition[rect], this.collapseAnimationSeconds);
            }
        }

        public void CollapseMenu()
        {
            if (this.expandedPosition == null || this.collapsedPosition == null)
            {
                this.updatePositions();
            }

            foreach (RectTransform rect in hidableObjects)
            {
                rect.transform.DOMoveX(this.collapsedPosition[rect], this.collapseAnimationSeconds);
            }
        }

        private void updatePositions()
        {
            this.expandedPosition = new Dictionary<RectTransform, float>();
            this.collapsedPosition = new Dictionary<RectTransform, float>();

            foreach (RectTransform rect in hidableObjects)
            {
                this.expandedPosition.Add(rect, rect.position.x);
                // The collapsed x leaves collapsedRelativeSize of the width in view. For example,
                // width 400, size 0.2 and scale factor 1.5 give x + 400 × 0.8 × 1.5 = x + 480.
                // Listing the same panel twice makes Add throw on the duplicate key.
                this.collapsedPosition.Add(rect, rect.position.x + rect.rect.width * (1 - this.collapsedRelativeSize) * this.canvas.scaleFactor);
            }
        }
    }
}
