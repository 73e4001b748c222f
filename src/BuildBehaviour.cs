/*
 * Copies the Inspector build info into the static Build properties in Awake, so other scripts can
 * read it from their Start onward.
 */
using UnityEngine;

public class BuildBehaviour : MonoBehaviour {

    public string bundleName = "com.example.game";
    public string buildVersion = "1.0";
    public int code = 1;

	void Awake () {
        Build.BundleName = bundleName;
        Build.Version = buildVersion;
        Build.Code = code;
        print(Build.Version);
    }
}
