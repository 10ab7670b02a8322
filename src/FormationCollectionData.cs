/*
 * Unity component holding a serialized array of FormationEntry records.
 */
using UnityEngine;

public class FormationCollectionData : MonoBehaviour 
{
	[SerializeField]
	public FormationEntry[] entries;
}
