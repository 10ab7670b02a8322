/*
 * Holds the leaderboard regions in a static list filled once by the static constructor, each
 * pairing a region type with a sprite name and the level that unlocks it. The panel uses list
 * position as each item's index, so Universe is 6 and Australia 7 despite enum order.
 */
using UnityEngine;
using System.Collections.Generic;

public class Country
{

    public enum Type
    {
        Global,
        Italy,
        Usa,
        Egypt,
        Russia,
        India,
        Australia,
        Universe,
    }

    public Country(Country.Type type, string SpriteName, int unlockLevel)
    {
        CountryType = type;

        UnlockLevel = unlockLevel;
        this.SpriteName = SpriteName;
    }

    public Country.Type CountryType { get; private set; }

    public string SpriteName { get; private set; }

    public int UnlockLevel { get; private set; }
}

public static class LeaderboardCountryController
{

    public static List<Country> Countries;

    static LeaderboardCountryController()
    {
        Countries = new List<Country>();
        // Index 0 must stay the global entry, since the panel treats entry 0 as its separate top
        // item.
        Countries.Add(new Country(Country.Type.Global, "world", 0));
        Countries.Add(new Country(Country.Type.Italy, "italy", 0));
        Countries.Add(new Country(Country.Type.Usa, "usa", 19));
        Countries.Add(new Country(Country.Type.Egypt, "egypt", 37));
        Countries.Add(new Country(Country.Type.Russia, "rusia", 55));
        Countries.Add(new Country(Country.Type.India, "india", 73));
        Countries.Add(new Country(Country.Type.Universe, "space", 91));
        Countries.Add(new Country(Country.Type.Australia, "australia", 109));
    }
}
