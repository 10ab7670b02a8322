/*
 * Finds a level's waypoint as child level minus one. Past the end it uses the child before that,
 * so level 6 with 5 children gives child 4.
 */
using UnityEngine;

public class WayPointsController : MonoBehaviour 
{
	public const int LAST_LEVEL = 126;
	
	public WayPointAttribs GetWayPoint(int level)
	{
		int index = level - 1;
		
		if(index < transform.childCount)
			return transform.GetChild(index).GetComponent<WayPointAttribs>();
		
		return transform.GetChild(index - 1).GetComponent<WayPointAttribs>();
	}
	
	public int GetTotalLevel()
	{
		return transform.childCount;
	}
	
}
