/*
 * Serializable record of an ID, a name, min/max Vector2 pairs, an item list, a duration vector and
 * a private serialized comment.
 */
using UnityEngine;
using System;

[Serializable]
public class FormationEntry 
{
	public int ID;
	public string name;
	public Vector2 positionMin;
	public Vector2 positionMax;
	public Vector2 forceMin;
	public Vector2 forceMax;
	public FormationItemEntry[] items;
	public Vector2 duration;

	[SerializeField]
	private string comment;
}
