/*
 * Holds one friend's leaderboard data: per-level scores and stars kept in level order, a
 * per-country array and a cup counter. Real friends start empty and are filled by callers. The
 * virtual constructor fills Scores at once with one of three per-level target sets, chosen by
 * character, and sums them into TotalScores. Country totals treat the lists as blocks of 18
 * consecutive levels, so countryIdx covers levels 18*countryIdx+1 to 18*countryIdx+18.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Friend describe all information about our friends.
/// Friend with special flag isVirtual describe our virtual player, which we want play in background
/// to show progress with our original
/// </summary>
public class Friend
{
    public Friend(string UID, string Name)
    {
        this.UID = UID;
        // The literal is treated as a localization key: only that exact name is replaced by its
        // translated text, and any other name is kept as given.
        if (Name == "Common.Player")
            this.Name = SmartLocalization.LanguageManager.Instance.GetTextValue(Name);
        else
            this.Name = Name;

        // There is one slot per entry in LeaderboardCountryController.Countries, sized at
        // construction, so later growth of that list is not reflected here.
        this.ActCountry = new int[LeaderboardCountryController.Countries.Count];

        StarsList = new List<int>();
        Scores = new List<int>();
        Cups = 0;

        isVirtual = false;
    }

    public Friend(string Name, string Avatar, bool isVirt, VirtualFriend.Character character)
    {

        // The avatar string doubles as the UID, so two virtual friends with the same avatar share
        // a UID.
        this.UID = Avatar;
        this.Name = Name;
        Cups = 0;
        VirtualAvatar = Avatar;
        this.ActCountry = new int[LeaderboardCountryController.Countries.Count];
        StarsList = new List<int>();
        Scores = new List<int>();

        isVirtual = true;

        // Any other character value leaves Scores empty and TotalScores at 0, so MaxLevel is 0.
        if (character == VirtualFriend.Character.Man)
            SetVirtualScore3();
        else if (character == VirtualFriend.Character.Woman)
            SetVirtualScore2();
        else if (character == VirtualFriend.Character.Boy)
            SetVirtualScore1();
    }

    public string UID
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public List<int> Scores
    {
        get;
        set;
    }

    public int MaxLevel
    {
        get
        {
            // Counts the levels with a recorded score, relying on Scores holding one entry per
            // level in order from level 1.
            return Scores.Count;
        }
    }

    public int TotalScores
    {
        get;
        set;
    }

    public int Stars
    {
        get;
        set;
    }

    public List<int> StarsList
    {
        get;
        set;
    }

    public int[] ActCountry
    {
        get;
        set;
    }

    public bool isVirtual
    {
        get;
        private set;
    }

    public string VirtualAvatar
    {
        get;
        private set;
    }

    public int Cups
    {
        get;
        private set;
    }

    /// <summary>
    /// Boy uses ScoreTarget1 for levels 1 to 126; Woman uses ScoreTarget2 and Man uses
    /// ScoreTarget3. TotalScores keeps the running sum.
    /// </summary>
    private void SetVirtualScore1()
    {
        // isVirtual is set true before the virtual constructor calls this, so the loop runs for
        // virtual friends.
        if (isVirtual)
        {
            for (int i = 1; i <= WayPointsController.LAST_LEVEL; i++)
            {
                LevelController levelData = ScriptLevelUpdater.GetLevel(i);

                // Scores[i - 1] gets level i's target, which GetScoreByLevel reads back with the
                // same offset.
                Scores.Add(levelData.ScoreTarget1);
                TotalScores += levelData.ScoreTarget1;
            }
        }
    }

    private void SetVirtualScore2()
    {
        if (isVirtual)
        {
            for (int i = 1; i <= WayPointsController.LAST_LEVEL; i++)
            {
                LevelController levelData = ScriptLevelUpdater.GetLevel(i);
                Scores.Add(levelData.ScoreTarget2);
                TotalScores += levelData.ScoreTarget2;
            }
        }
    }

    private void SetVirtualScore3()
    {
        if (isVirtual)
        {
            for (int i = 1; i <= WayPointsController.LAST_LEVEL; i++)
            {
                LevelController levelData = ScriptLevelUpdater.GetLevel(i);
                Scores.Add(levelData.ScoreTarget3);
                TotalScores += levelData.ScoreTarget3;
            }
        }
    }

    public void ResetCups()
    {
        Cups = 0;
    }

    public void AddCup()
    {
        Cups += 1;
    }

    public int GetScoreByLevel(int level)
    {
        // Levels are 1-based; 0, negatives and levels past the last recorded one return 0 instead
        // of throwing.
        if (level > 0 && level <= this.Scores.Count)
        {
            return this.Scores[level - 1];
        }
        return 0;
    }

    public int GetStarsInCountry(int countryIdx)
    {
        int s = 0;

        // Example for countryIdx 2 (indices 36 to 53): fewer than 36 entries returns 0, 40 entries
        // sums indices 36 to 39, and 54 or more sums all 18.
        if (StarsList.Count < countryIdx * 18)
            return 0;

        if (StarsList.Count < (countryIdx + 1) * 18)
        {
            for (int i = countryIdx * 18; i < StarsList.Count; i++)
            {
                s += StarsList[i];
            }
        }
        else
        {
            for (int i = countryIdx * 18; i < countryIdx * 18 + 18; i++)
            {
                s += StarsList[i];
            }
        }

        return s;
    }

    /// <summary>
    /// Uses the same block arithmetic as GetStarsInCountry, applied to Scores.
    /// </summary>
    public int GetScoreInCountry(int countryIdx)
    {
        int sc = 0;
        if (Scores.Count < countryIdx * 18)
            return 0;

        if (Scores.Count < (countryIdx + 1) * 18)
        {
            for (int i = countryIdx * 18; i < Scores.Count; i++)
            {
                sc += Scores[i];
            }
        }
        else
        {
            for (int i = countryIdx * 18; i < countryIdx * 18 + 18; i++)
            {
                sc += Scores[i];
            }
        }
        return sc;
    }
}
