/*
 * Tints the material colour of the target's MeshRenderer, which is looked up once in Start; calls
 * made before Start, or with no renderer, do nothing.
 */
using UnityEngine;

public class BasicColorChanger : MonoBehaviour
{

    public GameObject target;

    private MeshRenderer meshRenderer;

    void Start()
    {
        meshRenderer = target ? target.GetComponent<MeshRenderer>() : null;
    }

    public void SetColor(Color color)
    {
        if (meshRenderer)
        {
            if (!meshRenderer.material.color.Equals(color))
                meshRenderer.material.color = color;
        }
    }


}
