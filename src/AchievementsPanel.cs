using UnityEngine;
using System.Collections.Generic; 

public class AchievementsPanel : Area {

	[SerializeField]
	private GameObject WoodTop;
	[SerializeField]
	private GameObject WoodBottom;

	[SerializeField]
	private tk2dUIScrollableArea t2dScroll;

	[SerializeField]
	private tk2dUILayout itemButton;

	List<GameObject> Regionlist;

	public void Initialize(){

		// The first call adds ten copies of the item template, each inserted before the
		// container's last item; later calls keep them.
		if (Regionlist != null)
			return;
		Regionlist = new List<GameObject>();
		for (int i = 0; i<10; i++) {
			tk2dUILayout go = Instantiate(itemButton);
			t2dScroll.ContentLayoutContainer.AddLayoutAtIndex(go, tk2dUILayoutItem.FixedSizeLayoutItem(),t2dScroll.ContentLayoutContainer.ItemCount - 1);
			// Copies start in the template's active state, so they are activated explicitly.
			go.gameObject.SetActive(true);
			Regionlist.Add(go.gameObject);
		}

	}

	public void onItemClicked(tk2dUIItem clickedUIItem){

		Debug.Log ("clicked");

	}

}
