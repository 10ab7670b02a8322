/*
 * An inspector-editable dialog object and its show delay, plus a runtime list of that object's
 * components to toggle.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
class ScaleDialogItem {

	[SerializeField]
	private GameObject gameObject;

	[SerializeField]
	private float time;

	[HideInInspector]
	public List<MonoBehaviour> script = new List<MonoBehaviour> ();

	public float GetTime {
		get {
			return time;
		}
	}

	public GameObject GetGameObject {
		get {
			return gameObject;
		}
	}
}
