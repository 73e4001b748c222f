using UnityEngine;
using UnityEngine.SceneManagement;

namespace RALNEDEX
{
    /// <summary>
    /// The one place where scenes are changed, so that a loading ad can be shown first.
    /// </summary>
    public abstract class SceneLoader
    {
        /// <summary>
        /// The load happens at the end of the current frame, so the caller's code after this call
        /// still runs. async is kept for the callers; both ways load the same.
        /// </summary>
        public static void LoadScene(int index, bool showAds, bool async)
        {
            if (showAds && AdsManager.Instance)
            {
                AdsManager.Instance.ShowAds(Location.Loading);
            }

            SceneManager.LoadScene(index);
        }
    }
}
