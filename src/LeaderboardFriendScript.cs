/*
 * Fills one friend row of the leaderboard with avatar, rank, name, cups and score, adds a medal
 * for the top three ranks, and highlights the row when it is the player's own.
 */
using UnityEngine;

public class LeaderboardFriendScript : MonoBehaviour
{

    [SerializeField]
    private tk2dSlicedSprite Background;

    [SerializeField]
    private tk2dSprite AvatarRamik;

    [SerializeField]
    private EasyFontTextMesh Position;

    [SerializeField]
    private tk2dSprite Avatar;

    [SerializeField]
    private tk2dSprite Trophy;

    [SerializeField]
    private EasyFontTextMesh FriendName;

    [SerializeField]
    private EasyFontTextMesh Cups;

    [SerializeField]
    private EasyFontTextMesh Score;

    public void Init(bool isPlayer, Friend f, string position, int countryIdx = -1)
    {
        if (!f.isVirtual)
        {
            PlayerData.CreatePlayerSprite(Avatar, f.UID);
        }
        else
        {
            Avatar.SetSprite(f.VirtualAvatar);
            Avatar.scale = new Vector3(1.25f, 1.25f, 1.25f);
        }

        Position.Text = position;
        FriendName.Text = f.Name;
        // The default -1 marks the global list, which shows the total score; any other value shows
        // that country's score.
        if (countryIdx > -1)
        {
            Cups.Text = f.Cups.ToString();
            Score.Text = f.GetScoreInCountry(countryIdx).ToString();
        }
        else
        {
            Cups.Text = f.Cups.ToString();
            Score.Text = f.TotalScores.ToString();
        }

        // The medal is chosen from the rank text, so only exactly "1", "2" or "3" get one; any
        // other rank hides the trophy.
        if (position.Equals("1"))
        {
            Trophy.SetSprite("medal_g");
        }
        else if (position.Equals("2"))
        {
            Trophy.SetSprite("medal_s");
        }
        else if (position.Equals("3"))
        {
            Trophy.SetSprite("medal_b");
        }
        else
        {
            Trophy.gameObject.SetActive(false);
        }

        // Rows that are not the player's keep the prefab's default border and background.
        if (isPlayer)
        {
            AvatarRamik.SetSprite("map_border1");
            Background.SetSprite("friendList_player");
        }

    }
}
