/*
 * Spins its object in local space by rotate degrees per second, once per physics step.
 */
using UnityEngine;

public class ScriptClouds : MonoBehaviour
{	
	public Vector3 rotate;
	
	void FixedUpdate () 
	{
		transform.Rotate(rotate*Time.fixedDeltaTime);
	}
}
