/*
 * Applies one colour to four colour properties of this object's material; the alpha property gets
 * the same RGB with alpha 0.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class CarColorChanger : MonoBehaviour {

    private MeshRenderer meshRenderer;

    private void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }


	// Update is called once per frame
	void Update () {
	}

    public void SetColor(Color color)
    {
        if (meshRenderer == null)
        {
            return;
        }

        // These names must match the shader's properties. Accessing material gives this renderer
        // its own material instance, so other objects sharing it are not tinted.
        meshRenderer.material.SetColor("_RedColor", color);
        meshRenderer.material.SetColor("_GreenColor", color);
        meshRenderer.material.SetColor("_BlueColor", color);
        meshRenderer.material.SetColor("_AlphaColor", new Color(color.r, color.g, color.b, 0f));
    }
}
