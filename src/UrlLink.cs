/*
 * Exposes a public method that UI events can call to open a URL through Application.OpenURL.
 */
using UnityEngine;

public class UrlLink : MonoBehaviour {
    public void OpenUrl(string url) {
       
        Application.OpenURL(url);
        
    }
}
