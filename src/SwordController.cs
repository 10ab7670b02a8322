/*
 * Static store for the sword feature catalog and the player's owned set. The static constructor
 * builds the fixed catalog and then loads saved ownership from an encrypted JSON file, so the
 * first use of any member triggers that file read. Changes flow from MySword to Save, which writes
 * the file and then calls Sync to push every level through the sync script for non-guest players.
 * OnSyncSuccess merges server levels back, only ever raising local levels, and then saves once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;

public static class SwordController
{
    /// <summary>
    /// freeze=0, double=1, vajce=10, krit=6, dubel=3, freedom=4, combo=5, zhivot=7, bubble=8, money=9, pumpkin=2
    /// </summary>
    public enum Type{ Freeze, Double, Pumpkin, Deflect,  Freedom, Combo, Critical, Lives, Bubble, Money, Vajce, Start };

    const int MAX_LEVEL = 3;
    const string KEY = "SWORD_DATA_KEY_PLACEHOLDER";
    
    static List<SwordFeature> SwordFeatures;
    static MySword MySword;

    /// <summary>
    /// Order matters: Load resolves saved types through the catalog that Init builds.
    /// </summary>
    static SwordController()
    {
        Init();
        Load();
       
    }

    /// <summary>
    /// Each entry gives a type, title and description localization keys, an integer, a three-value
    /// int array and its dependencies (null for none). Pumpkin needs Double and Freeze, Deflect and
    /// Freedom need Pumpkin, and Money follows Freedom. Combo follows Deflect, Vajce follows Money,
    /// Critical follows Combo, and Bubble needs both Vajce and Critical.
    /// </summary>
    static void Init()
    {
        SwordFeatures = new List<SwordFeature>();

        MySword = new MySword();

        SwordFeatures.Add
        (
            new SwordFeature 
            (
                Type.Freeze, "Sword.Freeze.Title", "Sword.Freeze.Desc",
                8, 
                new int[] {1424,1780,2225},
                null
            )
        );

        SwordFeatures.Add
        (
            new SwordFeature 
            (
                Type.Double, "Sword.Double.Title", "Sword.Double.Desc",
                6, 
                new int[] {1032,1290,1613},
                null
            )
        );

        SwordFeatures.Add
        (
            new SwordFeature 
            (
                Type.Pumpkin, "Sword.Pumpkin.Title", "Sword.Pumpkin.Desc",
                10, 
                new int[] {1784,2230,2788},
                new SwordDependency[]{new SwordDependency(Type.Double, 1), new SwordDependency(Type.Freeze, 1)}
            )
        );

        SwordFeatures.Add
        (
            new SwordFeature
            (
                Type.Deflect, "Sword.Deflect.Title", "Sword.Deflect.Desc", 
                14,
                new int[] {3920,4900,6125}, 
                new SwordDependency[]{new SwordDependency(Type.Pumpkin, 1)}
            )
        );

        SwordFeatures.Add
        (
            new SwordFeature
            (
                Type.Freedom, "Sword.Freedom.Title", "Sword.Freedom.Desc", 
                20, 
                new int[] {3320,4150,5188}, 
                new SwordDependency[]{new SwordDependency(Type.Pumpkin, 1)}
            )
        );

        SwordFeatures.Add
        (
            new SwordFeature 
            (
                Type.Money, "Sword.Coins.Title", "Sword.Coins.Desc",
                31, 
                new int[] {4796,5995,7494}, 
                new SwordDependency[]{new SwordDependency(Type.Freedom, 1)}
            )
        );

        SwordFeatures.Add
        (
            new SwordFeature 
            (
                Type.Combo, "Sword.Combo.Title", "Sword.Combo.Desc", 
                47, 
                new int[] {3540,4425,5531}, 
                new SwordDependency[]{new SwordDependency(Type.Deflect, 1)}
            )
        );

        SwordFeatures.Add
        (
            new SwordFeature 
            (
                Type.Vajce, "Sword.Egg.Title", "Sword.Egg.Desc",
                52, 
                new int[] {5220,6900,8625}, 
                new SwordDependency[]{new SwordDependency(Type.Money, 1)}
            )
        );

        SwordFeatures.Add
        (
            new SwordFeature 
            (
                Type.Critical, "Sword.Critical.Title", "Sword.Critical.Desc",
                62, 
                new int[] {3880,4850,6063}, 
                new SwordDependency[]{new SwordDependency(Type.Combo, 1)}
            )
        );

        SwordFeatures.Add
        (
            new SwordFeature
            (
                Type.Bubble, "Sword.Rebound.Title", "Sword.Rebound.Desc",
                68, 
                new int[] {6560,8200,10250}, 
                new SwordDependency[]{new SwordDependency(Type.Vajce, 1), new SwordDependency(Type.Critical, 1)}
            )
        );


    }

    public static List<SwordFeature> GetFeatureList()
    {
        return SwordFeatures;
    }

    static void Test()
    {
        Debug.Log("SwordController.Test()");
    }

    /// <summary>
    /// Lowest next-purchase price among features the player's level has reached (level at or above
    /// UnlockLevel). Unowned features count at their level 1 price, and owned ones at the next
    /// level's price while between 1 and MAX_LEVEL - 1. Returns int.MaxValue when nothing
    /// qualifies.
    /// </summary>
    public static int GetCheapestItem()
    {
        int minPrice = int.MaxValue;
        foreach (SwordFeature item in SwordFeatures)
        {
            if (PlayerData.CurrentLevel >= item.UnlockLevel)
            {
                if (MySword.HasFeature(item.Type))
                {
                    if (MySword.GetFeature(item.Type).CurrentLevel < MAX_LEVEL && MySword.GetFeature(item.Type).CurrentLevel > 0)
                    {
                        if (item.GetPriceAtLevel(MySword.GetFeature(item.Type).CurrentLevel + 1) < minPrice)
                        {
                            minPrice = item.GetPriceAtLevel(MySword.GetFeature(item.Type).CurrentLevel + 1);
                        }
                    }
                }
                else
                {
                    if (item.GetPriceAtLevel(1) < minPrice)
                    {
                        minPrice = item.GetPriceAtLevel(1);
                    }
                }
            }
        }

        return minPrice;
    }

    /// <summary>
    /// Returns the shared catalog object, or null when the type has no catalog entry.
    /// </summary>
    public static SwordFeature FindFeatureOfType(Type type)
    {
        foreach (SwordFeature item in SwordFeatures)
        {
            if (item.Type == type)
            {
                return item;
            }
        }
        return null;
    }

    public static MySword GetSword()
    {
        return MySword;
    }

    /// <summary>
    /// Returns false when no save file exists, leaving nothing owned. Each saved entry is rebuilt
    /// by adding the catalog feature and upgrading it currentLevel - 1 times, so level 3 means one
    /// AddFeature plus two UpgradeFeature calls.
    /// </summary>
    public static bool Load()
    {
        string path = Application.persistentDataPath + "/sword.data";
        if (!File.Exists(path)) return false;

        string txt = File.ReadAllText(path);
        txt = Common.Decrypt(txt, KEY);

        JSONNode json = JSON.Parse(txt);

        for (int i = 0; i < json.Count; i++)
        {
            // Entries are read by position; the keys Save writes are not used here.
            Type type = Util.ParseEnum<Type>(json[i]["type"]);
            int lvl = json[i]["currentLevel"].AsInt;
            
            SwordFeature fea = SwordController.FindFeatureOfType(type);
            MySword.AddFeature(fea);
            if(lvl > 1)
            {
                for (int j = 0; j < lvl - 1; j++)
                {
                    MySword.UpgradeFeature(type);
                }    
            }
        }

        return true;
    }

    /// <summary>
    /// Writes one object per owned feature, keyed by its type name and holding type and
    /// currentLevel as strings. The text is encrypted with KEY before writing, and Sync follows
    /// every save.
    /// </summary>
    public static void Save()
    {
        string path = Application.persistentDataPath + "/sword.data";

        JSONClass json = new JSONClass();
        foreach (var item in MySword.myFeatures)
        {
            json[item.Type.ToString()]["type"] = item.Type.ToString();
            json[item.Type.ToString()]["currentLevel"] = item.CurrentLevel.ToString();
        }

        string txt = json.ToString();
        txt = Common.Encrypt(txt, KEY);
        File.WriteAllText(path, txt);

        Sync();

    }

    public static void Sync()
    {
        // Guests keep their data only in the local file.
        if (PlayerData.playerIsGuest())
        {
            return;
        }

        foreach(var fea in MySword.myFeatures)
        {
            PlayerData.GetSyncScript().UpdateSword(PlayerData.uid, fea.Type.ToString(), fea.CurrentLevel);
        }
    }

    /// <summary>
    /// strData maps type names to levels. Owned features below the server level get one upgrade per
    /// missing level, so local 1 against server 3 means two upgrades. Unowned ones are added and
    /// upgraded with saving deferred. Features missing from the JSON, or at or above the server
    /// level, are left alone, and the lives timer is refreshed even when the text parses to null.
    /// </summary>
    public static void OnSyncSuccess(string strData)
    {
        JSONNode json = JSON.Parse(strData);
        int lvl = 0;
        if (json != null)
        {
            foreach (SwordFeature feature in SwordFeatures)
            {
                if (json[feature.Type.ToString()] != null)
                {
                    lvl = json[feature.Type.ToString()].AsInt;
                    if (MySword.HasFeature(feature.Type))
                    {
                        int currentLevel = MySword.GetFeature(feature.Type).CurrentLevel;
                        if (MySword.GetFeature(feature.Type).CurrentLevel < lvl)
                        {
                            for (int j = lvl; j > currentLevel; j--)
                            {
                                MySword.UpgradeFeature(feature.Type);
                            }
                        }
                    }
                    else
                    {
                        MySword.AddFeature(feature, false);

                        int currentLevel = MySword.GetFeature(feature.Type).CurrentLevel;
                        // A new addition starts at whatever CurrentLevel Buy leaves, and the loop
                        // runs lvl - currentLevel times.
                        for (int j = lvl; j > currentLevel; j--)
                        {
                            MySword.UpgradeFeature(feature.Type, false);
                        }
                    }
                }
            }

            Save();
        }

        PlayerData.setTimeToNextLive();
    }
}
