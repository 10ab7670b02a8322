/*
 * Spins its object by a fixed Euler step every frame, restarting its coroutine after each cycle so
 * rotation never stops.
 */
using UnityEngine;
using System.Collections;

public class RotateScript : MonoBehaviour {

    public bool left;
    public float speed;
    public Vector3 rotate;

	void Start () {
        StartCoroutine(Rotate(left));
	}
	
	void Update () {
	}

    private IEnumerator Rotate(bool left)
    {
        float t = 0;
        while(t < 1)
        {
            transform.Rotate(rotate);
            yield return null;
            // The speed only sets how long a cycle lasts, not how far the object turns per frame.
            t += speed * Time.deltaTime;
        }
        StartCoroutine(Rotate(left));
        yield return null;
    }
}
