/*
 * Fades a UI image from startColor toward endColor and, after showLogoDelay seconds, back toward
 * startColor. Once it is nearly transparent it loads the scene at nextlevelIndex and disables
 * itself; with -1 it only fades back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour {
	private Image image;
	public float fadeSpeed = 1.5f;
	public float showLogoDelay = 5.0f;

	[Header("Fade colors")]
	public Color32 startColor = new Color32(255,255,255,0);   // The screen's current color.
	public Color32 endColor = Color.white;     
	public int nextlevelIndex = -1;


	private bool up = true;

    private void Awake()
    {
        image = GetComponent<Image>();
        image.color = startColor;

        Invoke("ShowLogo", showLogoDelay);
    }

	void ShowLogo() {
		up = false;
	}

	void Update() {
		if(up) {
			// The lerp factor grows with time since startup and Color32.Lerp clamps it; with
			// fadeSpeed 1.5 it reaches 1 after about 0.67 s, and from then on each frame jumps
			// straight to the target.
			image.color = Color32.Lerp(image.color, endColor, fadeSpeed * Time.time);
		}
		else {
			image.color = Color32.Lerp(image.color, startColor, fadeSpeed * Time.time);
			// Checks for alpha near zero rather than exactly zero, because the byte-based colour
			// may not land on an exact float.
			if(image.color.a <= 0.01f && nextlevelIndex != -1) {
				RALNEDEX.SceneLoader.LoadScene(nextlevelIndex, true, true);
				this.enabled = false;
			}
		}
	}

}
