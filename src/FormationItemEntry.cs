/*
 * Serializable item data made of min/max Vector2 pairs, a delayAfter vector and a
 * forceCrossVerticalAxis flag that defaults to false.
 */
using UnityEngine;

[System.Serializable]
public class FormationItemEntry 
{
	public Vector2 positionMin;
	public Vector2 positionMax;
	public Vector2 forceMin;
	public Vector2 forceMax;
	public Vector2 delayAfter;

	public bool forceCrossVerticalAxis = false;
}
