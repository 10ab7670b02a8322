/*
 * Builds and drives the column of region items beside the leaderboard dialog. Initialize places
 * the wooden bars at the screen edges, creates one item per region on the first call (reusing the
 * scene's global item as entry 0) and only re-initialises them on later calls, then selects the
 * global entry and shows its ranking. Clicking an unlocked, unselected item moves the selection
 * and asks the dialog to rebuild for that index.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardCountryPanel : Area
{

    [SerializeField]
    private GameObject WoodBottom;

    [SerializeField]
    private GameObject WoodTop;

    [SerializeField]
    private LeaderboardCountrySetter CountryItem;

    [SerializeField]
    private Transform Container;

    [SerializeField]
    private tk2dUIScrollableArea ScrollArea;

    [SerializeField]
    private LeaderboardDialog leaderboardDialog;

    [SerializeField]
    private LeaderboardCountrySetter GlobalItem;

    private List<LeaderboardCountrySetter> CountryItems;
    private int SelectedItem;
    float CameraHeight;

    private void Start()
    {
        leaderboardDialog.gameObject.SetActive(false);
    }

    public void Initialize(WayPointsController wayPointController)
    {          
        CameraHeight = Camera.main.GetComponent<tk2dCamera>().ScreenExtents.height;

        // The bars sit at plus and minus half the screen height, so the layout below measures down
        // from the top edge.
        WoodBottom.transform.position = new Vector3(WoodBottom.transform.position.x, -CameraHeight / 2f, WoodBottom.transform.position.z);
        WoodTop.transform.position = new Vector3(WoodTop.transform.position.x, CameraHeight / 2f, WoodTop.transform.position.z);

        if (CountryItems == null)
        {
            CountryItems = new List<LeaderboardCountrySetter>();

            // The global item is added first so that each instantiated item lands at list index i
            // in the loop below.
            SetGlobalItem(wayPointController);

            for (int i = 1; i < LeaderboardCountryController.Countries.Count; i++)
            {
                CountryItems.Add(Instantiate(CountryItem));
                CountryItems[i].Init(LeaderboardCountryController.Countries[i], i, wayPointController);
                CountryItems[i].gameObject.transform.parent = Container;

                // Items stack below the top bar and the global item; e.g. with screen height 1136,
                // bar 60, global 194 and item 153, item 1 sits at y = 568 - 60 - 194 - 153 = 161.
                CountryItems[i].gameObject.transform.position = new Vector3(Container.transform.position.x, CameraHeight / 2f - WoodTop.GetComponent<Renderer>().bounds.size.y - CountryItems[0].GetHeight() - i * CountryItems[i].GetHeight(), -150);

                // Handlers are hooked only on this first build, so repeat calls add no duplicate
                // handlers.
                CountryItems[i].Button.OnClickUIItem += OnItemClick;
            }

            // Assumes 154 units per scrolling item; 8 regions give 7 × 154 = 1078.
            ScrollArea.ContentLength = (LeaderboardCountryController.Countries.Count - 1) * 154;
            ScrollArea.VisibleAreaLength = CameraHeight - WoodTop.GetComponent<Renderer>().bounds.size.y - WoodBottom.GetComponent<Renderer>().bounds.size.y - CountryItems[0].GetHeight();
            ScrollArea.SetScrollPercentWithoutEvent(0);
        }
        else
        {
            for (int i = 0; i < LeaderboardCountryController.Countries.Count; i++)
            {
                // Re-running Init refreshes each item's lock state and clears its highlight, so an
                // earlier selection does not linger.
                CountryItems[i].Init(LeaderboardCountryController.Countries[i], i, wayPointController);
            }
        }
        ScrollArea.SetScrollPercentWithoutEvent(0);
        SelectedItem = 0;

        CountryItems[SelectedItem].SetSelected();

        leaderboardDialog.Initialize(CountryItems[0].PlayersList);
        leaderboardDialog.ShowDialog();
    }

    void SetGlobalItem(WayPointsController wayPointController)
    {
        GlobalItem.Init(LeaderboardCountryController.Countries[0], 0, wayPointController);
        GlobalItem.Button.OnClickUIItem += OnItemClick;
        CountryItems.Add(GlobalItem);

        // The global item is placed through its parent so its top meets the bottom of the top bar;
        // unlike the others, it is not put under Container.
        GlobalItem.transform.parent.position =
                new Vector3(
                GlobalItem.transform.parent.position.x,
                CameraHeight / 2f - WoodTop.GetComponent<Renderer>().bounds.size.y,
                GlobalItem.transform.parent.position.z
            );
    }

    public void OnItemClick(tk2dUIItem clickedUIItem)
    {
        LeaderboardCountrySetter item = clickedUIItem.GetComponent<LeaderboardCountrySetter>();
        // Locked items and the current selection are ignored, so a repeat click starts no rebuild.
        if (!item.IsLocked() && item.Index != SelectedItem)
        {
            SelectItem(item.Index);
            StartCoroutine(leaderboardDialog.ReinitDialog(SelectedItem, item.PlayersList));
        }
    }

    void SelectItem(int indexOfNewItem)
    {
        CountryItems[SelectedItem].SetDeseleceted();
        SelectedItem = indexOfNewItem;
        CountryItems[SelectedItem].SetSelected();

    }
}
