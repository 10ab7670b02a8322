/*
 * Removes its own GameObject 1.2 seconds after the component awakes.
 */
using UnityEngine;

public class PostponedDestroy : MonoBehaviour {
	
	void Awake () {
        Destroy(gameObject, 1.2f);
    }
	
}
