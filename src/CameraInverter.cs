/*
 * Mirrors the rendered image by multiplying the projection matrix captured in Start by a scale of
 * invertVector before each cull.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraInverter : MonoBehaviour
{
    Matrix4x4 baseMat;

    public Vector3 invertVector = new Vector3(-1, 1, 1);

    Camera cam;

    // Use this for initialization
    void Start()
    {
        cam = GetComponent<Camera>();
        baseMat = cam.projectionMatrix;
    }

    void OnPreCull()
    {
        cam.ResetWorldToCameraMatrix();
        cam.ResetProjectionMatrix();
        // Resetting first keeps the scale from compounding each frame; the default x of -1 flips
        // the image horizontally.
        cam.projectionMatrix = baseMat * Matrix4x4.Scale(invertVector);
    }

    void OnPreRender()
    {
        // Mirroring reverses triangle winding, so culling is inverted only while this camera
        // renders and is restored afterwards.
        GL.invertCulling = true;
    }

    void OnPostRender()
    {
        GL.invertCulling = false;
    }
}
