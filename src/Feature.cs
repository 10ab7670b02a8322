/*
 * Plain serializable record of a feature's kind, positions, speed and timing, linked to a
 * ScriptFeature.
 */
using UnityEngine;

/// <summary>
/// Lets Unity save and show these public fields inside serialized objects.
/// </summary>
[System.Serializable]
public class Feature {
	public enum FeatureType{
		Poleno,
		Plamen,
		Balloon,
		Hak
	}
	public FeatureType featureType;
	
	public Vector2[] position;
	public float speed;
	public float startDelay;
	public float duration;
	public float delay;
	
	public ScriptFeature scriptFeature;
	
}
