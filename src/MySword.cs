/*
 * Holds the features the player owns and answers lookups by type with linear scans. AddFeature and
 * UpgradeFeature change a feature through its Buy and Upgrade methods and refresh the lives timer
 * for the Lives type. When sync is true they persist through SwordController.Save, and they then
 * check the all-bought or all-max achievements against the size of SwordController's catalog.
 */
using UnityEngine;
using System.Collections.Generic;

public class MySword
{

    /// <summary>
    /// Owned features in the order added. AddFeature does not reject a type already present, and
    /// every lookup returns the first match.
    /// </summary>
    public List<SwordFeature> myFeatures { get; private set; }

    public MySword()
    {
        myFeatures = new List<SwordFeature>();
    }

    public bool HasFeature(SwordController.Type type)
    {
        foreach (var item in myFeatures)
        {
            if (item.Type == type)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same as HasFeature(type) except in one case: Freeze reports not owned when the player's
    /// level is exactly one above Double's unlock level and also equals level. With Double's
    /// catalog entry using 6, HasFeature(Freeze, 7) at player level 7 returns false.
    /// </summary>
    public bool HasFeature(SwordController.Type type, int level)
    {
        foreach (var item in myFeatures)
        {
            if (item.Type == type)
            {
                if (item.Type == SwordController.Type.Freeze)
                {
                    if (PlayerData.CurrentLevel == SwordController.FindFeatureOfType(SwordController.Type.Double).UnlockLevel + 1 &&
                        PlayerData.CurrentLevel == level)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        return false;
    }

    public SwordFeature GetFeature(SwordController.Type type)
    {
        foreach (var item in myFeatures)
        {
            if (item.Type == type)
            {
                return item;  
            }
        }
        return null;
    }

    /// <summary>
    /// Relies on a count comparison with the catalog, so it assumes no type is added twice.
    /// </summary>
    void CheckAchievementAllBuy()
    {
        if (myFeatures.Count == SwordController.GetFeatureList().Count)
        {
            Achievement.Unlock("ACHIEVEMENT_ALL_UPGRADES_ID");
        }
    }

    void CheckAchievementAll3Stars()
    {
        if (myFeatures.Count == SwordController.GetFeatureList().Count)
        {
            foreach (SwordFeature item in myFeatures)
            {
                if (item.CurrentLevel < item.MaxLevel)
                {
                    return;
                }
            }

            Achievement.Unlock("ACHIEVEMENT_ALL_MAX_ID");
        }
    }

    /// <summary>
    /// sync false lets callers that add several features skip a Save per call.
    /// </summary>
    public void AddFeature(SwordFeature feature, bool sync = true)
    {
        feature.Buy();

        myFeatures.Add(feature);

        if (feature.Type == SwordController.Type.Lives)
        {
            PlayerData.setTimeToNextLive();
        }

        if(sync) SwordController.Save();
        

        CheckAchievementAllBuy();
    }
        
    public void UpgradeFeature(SwordController.Type featureType, bool sync = true)
    {
        SwordFeature feature = GetFeature(featureType);
        if (feature != null)
        {
            feature.Upgrade();
            if (featureType == SwordController.Type.Lives)
            {
                PlayerData.setTimeToNextLive();
            }

            if(sync) SwordController.Save();
        }

        // Runs even when the type is not owned, in which case nothing has changed.
        CheckAchievementAll3Stars();
    }
}
