/*
 * Drives one feature slot of the sword upgrade menu for the type set in the inspector. Init caches
 * the catalog entry from SwordController and compares the player's level with its unlock level.
 * Below that level it shows the locked panel with the level text. Otherwise it shows the unlocked
 * panel, where stars show the owned level and the icon is greyed while dependencies are unmet. The
 * query methods re-read ownership from SwordController.GetSword() on each call, and the coroutines
 * play the unlock and star-upgrade effects. Init must run before any member that reads the cached
 * feature.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;

public class FeatureSetter : MonoBehaviour 
{
    /// <summary>
    /// Highest star count; GetNextUpgradePrice returns 0 once the owned level reaches it.
    /// </summary>
    const int MAX_LEVEL = 3;

    [SerializeField]
    SwordController.Type Type;

    [SerializeField]
    GameObject ObjLocked;
    [SerializeField]
    GameObject ObjUnlocked;

    [SerializeField]
    tk2dSprite Icon;
    [SerializeField]
    tk2dSprite star1;
    [SerializeField]
    tk2dSprite star2;
    [SerializeField]
    tk2dSprite star3;

    [SerializeField]
    ParticleSystem StarParticles;
    [SerializeField]
    ParticleSystem UnlockParticles;

    [SerializeField]
    SmartLocalization.Editor.LocalizedTextMesh TxtUnlockLevel;

    [SerializeField]
    tk2dSprite SpriteStarsBg;

    [SerializeField]
    AudioClip SoundUpgrade;

    [SerializeField]
    SelectorSwordItem selectorTrail;

    /// <summary>
    /// Catalog entry for Type, set by Init and null before it runs; ownership state is looked up
    /// separately through SwordController.GetSword().
    /// </summary>
    SwordFeature feature;

    public void Init()
    {
        feature = SwordController.FindFeatureOfType(Type);

        // Strict comparison, so a slot opens only after its unlock level is passed: with an unlock
        // level of 8 it stays locked at player level 8 and opens at 9.
        if (PlayerData.CurrentLevel > feature.UnlockLevel)
        {
            InitUnlocked();
        }
        else
        {
            InitLocked();
        }
    }

    public void ShowSelector()
    {
        selectorTrail.Init();
    }

    public void HideSelector(bool anim = false)
    {
        selectorTrail.Hide(anim);
    }

    public SwordFeature GetFeature()
    {
        return feature;
    }

    /// <summary>
    /// Grows the unlocked panel from zero to full scale over about one second, since t advances by
    /// deltaTime, then hides the locked panel and fires the unlock particles at this slot.
    /// beforeUnlockAnimation puts the slot in the locked state this sequence starts from.
    /// </summary>
    public IEnumerator StartNewUnlockedAnim()
    { 
        ObjUnlocked.gameObject.SetActive(true);
        ObjUnlocked.transform.localScale = Vector3.zero;

        for (float t = 0; t < 1.0f; t += Time.deltaTime)
        {
            ObjUnlocked.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
            yield return null;
        }
        // The loop exits at the first t at or above 1 without applying it, so the final scale is
        // set explicitly.
        ObjUnlocked.transform.localScale = Vector3.one;

        ObjLocked.gameObject.SetActive(false);
       


        // Only x and y follow the slot; the particle system keeps its own z.
        UnlockParticles.transform.position = new Vector3(transform.position.x, transform.position.y, UnlockParticles.transform.position.z);
        UnlockParticles.gameObject.SetActive(true);
        UnlockParticles.Play();
    }

    /// <summary>
    /// starNum must be 1, 2 or 3, since other values leave starObj null. The sequence hides the
    /// star and the selector, waits 0.4 s, then grows the star row to double size over 0.5 s. It
    /// bursts particles at the star, waits 1 s, plays the sound and shows the star at full scale.
    /// After 0.9 s more it shrinks the row back over about a third of a second.
    /// </summary>
    public IEnumerator StartStarParticle(int starNum)
    {
        tk2dSprite starObj = null;
        switch(starNum)
        {
            case 1:
	            starObj = star1;
	            break;
            case 2:
	            starObj = star2;
	            break;
            case 3:
	            starObj = star3;
	            break;
        } 

        starObj.scale = Vector3.zero;
        HideSelector(true);
        yield return new WaitForSeconds(0.4f);

        // The three stars share one parent, so scaling star1's parent scales the whole row.
        Transform parentObj = star1.gameObject.transform.parent;
        Vector3 endScale = new Vector3(2.0f, 2.0f, 2.0f);
        for (float t = 0; t < 1.0f; t += 2 * Time.deltaTime)
        {
            parentObj.localScale = myTween.easeOutBack(Vector3.one, endScale, t);
            yield return null;
        }
        parentObj.transform.localScale = endScale;

        StarParticles.gameObject.transform.position = starObj.transform.position;
        StarParticles.Play();

        yield return new WaitForSeconds(1f);
        ScriptAudio.PlaySound(SoundUpgrade);
        
        starObj.scale = Vector3.one;

        yield return new WaitForSeconds(0.9f);

        for (float t = 0; t < 1.0f; t += 3 * Time.deltaTime)
        {
            parentObj.localScale = myTween.easeInBack(endScale, Vector3.one, t);
            yield return null;
        }
        parentObj.transform.localScale = Vector3.one;
    }

    private void InitLocked()
    {
        ObjLocked.SetActive(true);
        ObjUnlocked.SetActive(false);
        // The localized Common.Level text is used as a format string, with the unlock level passed
        // as argument {0}.
        TxtUnlockLevel.ChangeText(string.Format(LanguageManager.Instance.GetTextValue("Common.Level"), feature.UnlockLevel));
    }

    private void InitUnlocked()
    {
        ObjLocked.SetActive(false);
        ObjUnlocked.SetActive(true);
        // Stars reflect the owned copy's level, while the icon name comes from the catalog entry.
        if (SwordController.GetSword().HasFeature(Type))
        {
            SwordFeature fea = SwordController.GetSword().GetFeature(Type);

            // Levels outside 1 to 3 match no case and leave the stars as they were.
            switch(fea.CurrentLevel)
            {
                case 1:
                    star1.gameObject.SetActive(true);
                    star2.gameObject.SetActive(false);
                    star3.gameObject.SetActive(false);
                    break;
                case 2:
                    star1.gameObject.SetActive(true);
                    star2.gameObject.SetActive(true);
                    star3.gameObject.SetActive(false);
                    break;
                case 3:
                    star1.gameObject.SetActive(true);
                    star2.gameObject.SetActive(true);
                    star3.gameObject.SetActive(true);
                    break;
            }

            Icon.SetSprite(feature.IconName);
            SpriteStarsBg.gameObject.SetActive(true);
        }
        else
        {
            // Not owned: full-colour icon and star background once every dependency is met,
            // otherwise the "_bw" sprite and no background; all stars stay hidden either way.
            if (IsDependencyCompleted())
            {
                Icon.SetSprite(feature.IconName);
                SpriteStarsBg.gameObject.SetActive(true);
            }
            else
            {
                Icon.SetSprite(feature.IconName + "_bw");
                SpriteStarsBg.gameObject.SetActive(false);
            }

            star1.gameObject.SetActive(false);
            star2.gameObject.SetActive(false);
            star3.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same icon choice as InitUnlocked, computed on demand without changing any sprite.
    /// </summary>
    public string getIconName() 
    {
        if(SwordController.GetSword().HasFeature(Type) || IsDependencyCompleted())
            return feature.IconName;
        else 
            return feature.IconName + "_bw";
    }


    /// <summary>
    /// Returns the price of the next level for an owned feature, 0 at MAX_LEVEL, and the level 1
    /// price when not owned. An owned feature at level 2 returns GetPriceAtLevel(3), and at level 3
    /// returns 0.
    /// </summary>
    public int GetNextUpgradePrice()
    {
        if (SwordController.GetSword().HasFeature(Type))
        {
            SwordFeature fea = SwordController.GetSword().GetFeature(Type);
            if (fea.CurrentLevel < MAX_LEVEL)
            {
                return feature.GetPriceAtLevel(fea.CurrentLevel + 1);
            }
            else return 0;
        }
        return feature.GetPriceAtLevel(1);
    }

    /// <summary>
    /// True when every dependency is owned at or above its required level; an empty list gives
    /// true. Pumpkin, for example, needs Double 1 and Freeze 1, so owning only Double returns false
    /// at the Freeze ownership check.
    /// </summary>
    public bool IsDependencyCompleted()
    {
        List<SwordDependency> dependencies = feature.GetDependencies();
        foreach (var dependency in dependencies)
        {
             if (!SwordController.GetSword().HasFeature(dependency.Type))
               {
                 return false;
             }  
             if (SwordController.GetSword().GetFeature(dependency.Type).CurrentLevel < dependency.Level)
             {
                  return false;
             }
        }
        return true;
    }

    /// <summary>
    /// Compares with the feature's own MaxLevel rather than MAX_LEVEL; an unowned feature reports
    /// false.
    /// </summary>
    public bool IsMaxLevel()
    {
        if (SwordController.GetSword().HasFeature(Type))
        {
            SwordFeature fea = SwordController.GetSword().GetFeature(Type);
            if (fea.CurrentLevel == fea.MaxLevel) return true;
        }
        return false;
    }

    /// <summary>
    /// Restores the locked look, the state StartNewUnlockedAnim animates away from.
    /// </summary>
    public void beforeUnlockAnimation(){
        this.InitLocked();
    }

}
