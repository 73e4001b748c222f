/*
 * Holds a car's display name and icon as Inspector data for other scripts to read.
 */
using UnityEngine;
using System;

[Serializable]
public class CarConfig : MonoBehaviour
{

    public string CarName = "Car";

    public Sprite CarIcon;

}
