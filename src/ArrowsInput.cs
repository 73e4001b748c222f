/*
 * Combines the right and left steering values into one axis that eases toward their difference
 * each frame and is read through GetInput.
 */
using UnityEngine;


public class ArrowsInput : MonoBehaviour
{

    float input;

    public float steeringSpeed = 1;


    public float RightSteering {
        get;
        set;
    }


    public float LeftSteering {
        get;
        set;
    }

    // Update is called once per frame
    void Update()
    {
        float targetInput = RightSteering - LeftSteering;
        // steeringSpeed is a per-frame lerp factor: 1 jumps straight to the target, while 0.2
        // closes 20% of the gap each frame.
        input = Mathf.Lerp(input, targetInput, steeringSpeed);
    }

    public float GetInput()
    {
        return input;
    }

}
