/*
 * Moves the object around a closed loop of 2D waypoints while keeping its own z, and can draw that
 * route from point and edge prefabs. InitPosition builds the waypoints, snaps the object to the
 * first one, starts the endless movement coroutine when there are two or more, then builds the
 * path. The coroutine only advances while CanMove is true, and each step goes through the
 * overridable OnMove.
 */
using UnityEngine;
using System.Collections;

public class ScriptFeature : MonoBehaviour {
	[SerializeField]
	private GameObject pathPoint;
	[SerializeField]
	private GameObject pathEdge;

	protected Vector3[] positions;

	protected float speed;

	protected bool Paused;
	protected bool CanMove;

	public virtual void Pause() {
		Paused = true;
	}

	public virtual void Resume() {
		Paused = false;
	}

	public virtual void InitPosition(Vector2[] positions, float speed, LevelController.EnviromentType enviroment) {
		this.positions = new Vector3[positions.Length];
		this.speed = speed;

		if (positions.Length > 0) {
			for (int i = 0; i < positions.Length; i++) {
				this.positions[i] = new Vector3(positions[i].x, positions[i].y, transform.localPosition.z);
			}

			// With a single waypoint the object is placed here and never moves.
			transform.localPosition = this.positions[0];

			if (positions.Length > 1) {
				StartCoroutine(AnimPosition());
			}
		}

		InitPath(enviroment);	
	}

	void InitPath(LevelController.EnviromentType enviroment) {
		if (pathPoint == null || pathEdge == null || positions.Length <= 1) {
			return;
		}

		switch (enviroment) {
		case LevelController.EnviromentType.Italy:
		// Setting sharedMaterial recolours every renderer that shares this material, not just the
		// edges built below.
		case LevelController.EnviromentType.Russia: 	pathEdge.GetComponent<Renderer>().sharedMaterial.color = new Color(49.0f/255.0f, 25.0f/255.0f, 16.0f/255.0f); break;
		case LevelController.EnviromentType.USA: 		pathEdge.GetComponent<Renderer>().sharedMaterial.color = new Color(29.0f/255.0f, 44.0f/255.0f, 62.0f/255.0f); break;
		case LevelController.EnviromentType.Egypt:   	pathEdge.GetComponent<Renderer>().sharedMaterial.color = new Color(24.0f/255.0f, 53.0f/255.0f, 37.0f/255.0f); break;

		default: break;
		}

		foreach (Vector3 position in positions) {
			// Vector3.back is (0,0,-1), so this shifts each marker toward +z by twice the prefab's
			// z scale.
			Instantiate(pathPoint, position - Vector3.back * pathPoint.transform.localScale.z * 2, Quaternion.identity);
		}

		// Two points give one edge; three or more also close the loop, e.g. 3 points give edges
		// 0-1, 1-2 and 2-0.
		int count = positions.Length > 2 ? positions.Length : positions.Length - 1;

		for (int i = 0; i < count; i++) {
			Vector3 direction = positions[(i + 1) % positions.Length] - positions[i];
			float angle = Common.Angle(direction) - 90;

			GameObject edge = Instantiate(pathEdge, Vector3.MoveTowards(positions[i], 
				positions[(i + 1) % positions.Length], direction.magnitude / 2.0f) 
				- Vector3.back * pathEdge.transform.localScale.z * 2, 
				Quaternion.Euler(0, 0, angle)) as GameObject;
			// The y scale is half the segment length, so a segment of length 4 gets a y scale of
			// 2.
			edge.transform.localScale = new Vector3(edge.transform.localScale.x, direction.magnitude / 2.0f, edge.transform.localScale.z);
		}
	}

	IEnumerator AnimPosition() {
		int currentPos = 0;

		while (true) {
			Vector3 target = positions[currentPos];
			Vector3 final = positions[(currentPos + 1) % positions.Length];

			// The exact comparison ends because MoveTowards returns final itself once the
			// remaining gap is within one step.
			while (target != final) {
				while (!CanMove) {
					yield return null;
				}

				yield return null;

				target = Vector3.MoveTowards(target, final, speed * Time.deltaTime);

				OnMove(target);
			}

			// Wraps back to the first segment after the last one.
			currentPos = (currentPos + 1) % positions.Length;
		}
	}

	protected virtual void OnMove(Vector3 newPosition) {
		transform.localPosition = newPosition;
	}

	public virtual void Cut(Vector3 position, Vector3 distance, float angle) { }
}
