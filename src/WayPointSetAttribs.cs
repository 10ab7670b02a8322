/*
 * Holds an offset. Activate walks each child's PointActive/Stars, destroys each star's first child
 * immediately and hides the star; Update does nothing.
 */
using UnityEngine;

public class WayPointSetAttribs : MonoBehaviour 
{
	public int Offset;
	
	bool _active = true;
	
	private GameObject Stars;
	
	private bool Active = true;
	
	private void Update()
	{
	}
	
	private void Activate()
	{
		Debug.Log("Activate");
		for(int i = 0; i <  transform.childCount; i++)
		{
			
			
			Debug.Log("Waypoint" + (i+1));
			Stars = transform.GetChild(i).FindChild("PointActive").FindChild("Stars").gameObject;
			
			for(int j = 0; j < Stars.transform.childCount; j++)
			{
				DestroyImmediate(Stars.transform.GetChild(j).GetChild(0).gameObject);				
				
				Stars.transform.GetChild(j).gameObject.SetActive(false);
			}
		}
	}
}
