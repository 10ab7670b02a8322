/*
 * Throws one cut piece on Start with a random impulse and torque between the min and max vectors,
 * applied in its own axes. On a critical cut it adds a strong extra push and a star trail that
 * follows the piece in x and y. When the piece is destroyed, the trail is left to finish its
 * duration.
 */
using UnityEngine;

public class ScriptModelCutPiece : MonoBehaviour 
{
	[SerializeField] Vector3 minForce;
	[SerializeField] Vector3 maxForce;
	[SerializeField] Vector3 minTorque;
	[SerializeField] Vector3 maxTorque;

	[SerializeField] ParticleSystem criticalStarsTrailPrefab;
	private ParticleSystem criticalStarsTrail;


	void Start()
	{
		GetComponent<Rigidbody>().AddRelativeForce(
			Random.Range( minForce.x, maxForce.x ),
			Random.Range( minForce.y, maxForce.y ),
			Random.Range( minForce.z, maxForce.z ),
			ForceMode.Impulse );

		GetComponent<Rigidbody>().AddRelativeTorque(
			Random.Range( minTorque.x, maxTorque.x ),
			Random.Range( minTorque.y, maxTorque.y ),
			Random.Range( minTorque.z, maxTorque.z ),
			ForceMode.Acceleration );
	}
	
	void FixedUpdate()
	{
		// The trail follows x and y but keeps the prefab's z depth.
		if( criticalStarsTrail != null )
			criticalStarsTrail.transform.position = new Vector3( transform.position.x, transform.position.y, criticalStarsTrail.transform.position.z );
	}

	void OnDestroy()
	{
		if( criticalStarsTrail != null )
		{
			Destroy( criticalStarsTrail.gameObject, criticalStarsTrail.duration );
		}
	}

	public void ApplyCriticalForce()
	{
		// Extra impulse of 1300 along local up, turned to down when minForce.y is negative, so the
		// piece keeps its configured direction.
		GetComponent<Rigidbody>().AddRelativeForce( Vector3.up * 1300 * ( minForce.y < 0 ? -1 : 1 ), ForceMode.Impulse );

		criticalStarsTrail = Instantiate( criticalStarsTrailPrefab, new Vector3( transform.position.x, transform.position.y, criticalStarsTrailPrefab.transform.position.z ), Quaternion.identity ) as ParticleSystem;
	}
    
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		// Red shows minForce and blue shows maxForce. They are drawn in world axes, while the
		// forces are applied in local ones.
		Gizmos.DrawLine( transform.position, transform.position + minForce );

		Gizmos.color = Color.blue;
		Gizmos.DrawLine( transform.position, transform.position + maxForce );
	}
}
