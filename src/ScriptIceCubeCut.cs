/*
 * Checks every frame and destroys its object once every child rigidbody has fallen below y = -560;
 * with no rigidbodies it is destroyed on the first frame.
 */
using UnityEngine;

public class ScriptIceCubeCut : MonoBehaviour
{
	private Rigidbody[] rb;


	void Start()
	{
		rb = GetComponentsInChildren<Rigidbody>();
	}

	void Update()
	{
		bool destroy = true;

		for( int i = 0; i < rb.Length; i++ )
		{
			if( rb[i].position.y >= -560.0f )
			{
				destroy = false;
				break;
			}
		}

		if( destroy )
			Destroy( gameObject );
	}
}
