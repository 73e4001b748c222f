/*
 * Marks a point on a track, linked to the following point through next, with a flag for the
 * start/finish point.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    public bool isStartFinish = false;

    public Checkpoint next = null;
}
