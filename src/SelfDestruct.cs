/*
 * Destroys its GameObject once timeout seconds of frame time have passed.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour
{

	public float timeout = 3;

	void Start ()
	{
	}

	void Update ()
	{
		timeout -= Time.deltaTime;
		if (timeout <= 0)
		{
			Destroy (this.gameObject);
		}
	}
}
