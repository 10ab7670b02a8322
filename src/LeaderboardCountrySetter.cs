/*
 * Drives one region entry of the leaderboard panel: Init stores its region and list index, then
 * InitGraphics picks selected or unselected sprites, decides from the player's level and waypoint
 * state whether the region is locked, and shows either a greyed flag with a lock or the flag with
 * the top-ranked friend's avatar. SetSelected and SetDeseleceted flip the highlight and redraw
 * through the same path.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardCountrySetter : MonoBehaviour
{


    [SerializeField]
    private tk2dSlicedSprite SpriteBackground;

    [SerializeField]
    private tk2dSprite SpriteCountry;

    [SerializeField]
    private tk2dSlicedSprite SpriteCountryBorder;

    [SerializeField]
    private tk2dSprite SpritePlayer;

    [SerializeField]
    private tk2dSprite SpriteLock;

    [SerializeField]
    private tk2dUIItem UIButton;

    [SerializeField]
    private GameObject playerObj;

    bool IsSelected;

    int index;
    public Country Country;
    bool isLocked;
    public int Index { get; private set; }
    public tk2dSlicedSprite Background { get; private set; }
    public tk2dUIItem Button { get; private set; }

    WayPointsController WayPointController;

    /// <summary>
    /// Recomputed from PlayerData on every read: index 0 gives the overall cup ranking, any other
    /// index the ranking for that country index.
    /// </summary>
    public List<Friend> PlayersList
    {

        get
        {
            if (Index == 0)
                return PlayerData.SortFriendsByCups();
            else
                return PlayerData.SortFriendsByCupsInCountry(Index);

        }
        private set { }
    }

    public float GetHeight()
    {
        // The global entry reports 41 units more than its background, which the panel's layout and
        // visible-area math subtract.
        if(Country.CountryType == Country.Type.Global)
            return SpriteBackground.GetComponent<Renderer>().bounds.size.y + 41;   
        return SpriteBackground.GetComponent<Renderer>().bounds.size.y;
    }

    public void Init(Country country, int index, WayPointsController WayPointControllers)
    {
        this.Country = country;
        this.Index = index;
        Button = UIButton;
        WayPointController = WayPointControllers;

        PlayersList = new List<Friend>();
        

        if (country.CountryType == Country.Type.Global)
        {
            PlayersList = PlayerData.SortFriendsByCups();
        }
        else
        {
            PlayersList = PlayerData.SortFriendsByCupsInCountry(index);
        }

        IsSelected = false;
        InitGraphics();
    }

    public bool IsLocked()
    {
        return isLocked;
    }

    public void SetSelected()
    {
        IsSelected = true;
        InitGraphics();
    }

    public void SetDeseleceted()
    {
        IsSelected = false;
        InitGraphics();
    }

    void InitGraphics()
    {
        if (IsSelected)
        {
				SpriteBackground.SetSprite ("bg_player");
            SpriteCountryBorder.SetSprite("leaderboard_on");
        }
        else
        {
            SpriteBackground.SetSprite("face_bg");
            SpriteCountryBorder.SetSprite("leaderboard_off");
        }

        // Locked when the level is below the unlock level, or equal to it while that level's
        // waypoint is not open; e.g. Usa (19) is locked at 18 and at 19 with a closed waypoint,
        // and unlocked at 19 open or at 20.
        if (PlayerData.currentLevel < Country.UnlockLevel || 
            (PlayerData.currentLevel == Country.UnlockLevel && !WayPointController.GetWayPoint(PlayerData.currentLevel).IsOpen()))
        {
            isLocked = true;
            SpriteCountry.SetSprite(Country.SpriteName + "_bw");
            SpriteLock.gameObject.SetActive(true);
            SpritePlayer.gameObject.SetActive(false);
            playerObj.SetActive(false);
        }
        else
        {
            isLocked = false;
            playerObj.SetActive(true);
            SpriteCountry.SetSprite(Country.SpriteName);
            SpriteLock.gameObject.SetActive(false);
            SpritePlayer.gameObject.SetActive(true);


            // PlayersList[0] is the top of a fresh sort, so an unlocked item needs at least one
            // friend in its ranking.
            if (FB.IsLoggedIn)
            {
                if (!PlayersList[0].isVirtual)
                {
                    PlayerData.CreatePlayerSprite(SpritePlayer, PlayersList[0].UID);
                }
                else
                {
                    SpritePlayer.SetSprite(PlayersList[0].VirtualAvatar);
                    SpritePlayer.scale = new Vector3(0.95f, 0.95f, 0.95f);
                }
            }
            else
            {
                // Without a login, a real friend's picture is not fetched and a generic avatar
                // sprite is shown instead.
                if (PlayersList[0].isVirtual)
                {
                    SpritePlayer.SetSprite(PlayersList[0].VirtualAvatar);
                    SpritePlayer.scale = new Vector3(0.95f, 0.95f, 0.95f);
                }
                else
                {
                    SpritePlayer.SetSprite("avatar");
                }
            }
        }
    }
}
