/*
 * Describes one purchasable sword upgrade: its type, localized name and level-based description,
 * icon name, price list, optional dependencies and the numbers the game reads for each level.
 * CurrentLevel starts at 0 and is raised by Buy, Upgrade or SetFeatureLevelSync. Description,
 * GetIntValue and GetFloatValue all read CurrentLevel. Below level 3 the description is filled
 * with the next level's value, so the text shows what buying the next step gives; at level 3 it
 * shows the current value. Static helpers return random intervals for pickups.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;

public class SwordFeature {

    public const int CriticalProbability = 5;

    /// <summary>
    /// MaxLevel equals the number of prices, so Prices[i] is the cost of reaching level i+1. Both
    /// arrays are copied into new lists, so later changes to the caller's arrays do not reach this
    /// feature. A null dependencies array leaves Dependencies null, which is what HasDependency
    /// tests.
    /// </summary>
    public SwordFeature(SwordController.Type Id, string Name, string Desc, int UnlockLevel, int[] Prices, SwordDependency[] dependencies = null) {
        Type = Id;
        name = Name;
        description = Desc;
        this.UnlockLevel = UnlockLevel;
        
        MaxLevel = Prices.Length;
        // Must run after Type is assigned, because it switches on Type.
        SetIconName();
        CurrentLevel = 0;

        if(dependencies != null) {
            Dependencies = new List<SwordDependency>();
            for(int i = 0; i < dependencies.Length; ++i) {
                Dependencies.Add(dependencies[i]);
            }
        }

        this.Prices = new List<int>();
        for(int i=0;i<Prices.Length;i++){
            this.Prices.Add(Prices[i]);
        }
    }


    /// <summary>
    /// name holds a localization key and is resolved on every read, so the text follows the current
    /// language.
    /// </summary>
    public string Name {
        get { return LanguageManager.Instance.GetTextValue(name); }
    }

    public SwordController.Type Type { get; private set; }
    public string Description {
        get {            
            // Keys are the description key plus 1, 2 or 3. CurrentLevel 0 uses suffix 1,
            // CurrentLevel 1 uses suffix 2, and any level above 2 falls back to suffix 3.
            int textSuffix = CurrentLevel + 1;
            string txt;
            if (textSuffix > 3) {
                txt = LanguageManager.Instance.GetTextValue(description + "3");
            } else {
                txt = LanguageManager.Instance.GetTextValue(description + textSuffix);
            }
            switch (Type) {
                case SwordController.Type.Combo:
                case SwordController.Type.Critical:
                case SwordController.Type.Bubble:
                case SwordController.Type.Money:
                    // For example, a Combo feature at level 1 formats GetIntValue(2) = 10, and at
                    // level 3 it formats its own value, 15.
                    if (CurrentLevel < 3) {
                        return string.Format(txt, GetIntValue(CurrentLevel + 1));
                    }
                    return string.Format(txt, GetIntValue());
                case SwordController.Type.Lives:
                    if (CurrentLevel < 3) {
                        // Shown as 600 minus the table value, so level 1's 540 appears as 60,
                        // level 2 as 120 and level 3 as 180.
                        return string.Format(txt, 600 - GetIntValue(CurrentLevel + 1));
                    }
                    return string.Format(txt, 600 - GetIntValue());
                case SwordController.Type.Freeze:
                case SwordController.Type.Double:
                case SwordController.Type.Freedom:
                    // Level 0 shows plain text. Level 1 passes one argument, and level 2 and above
                    // pass two, with GetBonus2Desc as {0} and GetBonus1Desc as {1}.
                    if (textSuffix == 1) {
                        return txt;
                    } else if(textSuffix == 2) {                        
                        return string.Format(txt, GetBonus1Desc());
                    } else {
                        return string.Format(txt, GetBonus2Desc(), GetBonus1Desc());
                    }
                default:
                    return txt;
            }
        }
    }
    public int MaxLevel { get; private set; }
    public int UnlockLevel { get; private set; }
    public int CurrentLevel { get; private set; }
    public string IconName { get; private set; }
    public string UnlockTextDsc {
        get {
            // name must contain at least two dot-separated parts, or indexing txt[1] throws. The
            // unlock key is the first two parts followed by ".Unlock".
            string[] txt = name.Split('.');
            return LanguageManager.Instance.GetTextValue(txt[0] + "." + txt[1] + ".Unlock");
        }
    }
    private string name;
    private string description;

    private List<SwordDependency> Dependencies;
    private List<int> Prices;
    /// <summary>
    /// A type with no case here leaves IconName null.
    /// </summary>
    private void SetIconName() {
        switch (Type) {
            case SwordController.Type.Bubble:
                IconName = "bubble_icon";
                break;
            case SwordController.Type.Combo:
                IconName = "combo_icon";
                break;
            case SwordController.Type.Critical:
                IconName = "critical_icon";
                break;
            case SwordController.Type.Deflect:
                IconName = "deflect_icon";
                break;
            case SwordController.Type.Double:
                IconName = "double_icon";
                break;
            case SwordController.Type.Freedom:
                IconName = "freedom_icon";
                break;
            case SwordController.Type.Freeze:
                IconName = "freez_icon";
                break;
            case SwordController.Type.Money:
                IconName = "mince_icon";
                break;
            case SwordController.Type.Lives:
                IconName = "time+_icon";
                break;
            case SwordController.Type.Pumpkin:
                IconName = "pumpkin_icon";
                break;
            case SwordController.Type.Vajce:
                IconName = "vajce_icon";
                break;
        }
    }

    public bool HasDependency() {
        return Dependencies != null;
    }

    /// <summary>
    /// Sets level 1 directly rather than incrementing, so calling it twice does not stack.
    /// </summary>
    public void Buy() {
        CurrentLevel = 1;
    }

    /// <summary>
    /// Capped at MaxLevel, which is the number of prices.
    /// </summary>
    public void Upgrade() {
        if(CurrentLevel < MaxLevel) {
            CurrentLevel++;
        }
    }
    /// <summary>
    /// Stores the level as given, with no clamping to 0..MaxLevel.
    /// </summary>
    public void SetFeatureLevelSync(int level) {
        CurrentLevel = level;
    }

    public List<SwordDependency> GetDependencies() {
        if(Dependencies != null) {
            return Dependencies;
        }
        return new List<SwordDependency>();
    }

    /// <summary>
    /// level is 1-based: level 1 reads Prices[0]. For Freeze and Double, the first purchase costs
    /// at most the player's gold; with 30 gold and a first price of 100, it returns 30. Levels
    /// outside 1..Prices.Count log a warning and return 0.
    /// </summary>
    public int GetPriceAtLevel(int level) {        
        if(level > 0 && level <= Prices.Count) {
            if(level == 1) {
                if(Type == SwordController.Type.Freeze || Type == SwordController.Type.Double) {
                    if(PlayerData.GetGold() < Prices[level - 1]) {
                        return PlayerData.GetGold();
                    }                    
                }
            }
            return Prices[level - 1];
        }
        Debug.LogWarning("SwordFeature.GetPriceAtLevel : You are trying to get non existing price");
        return 0;
    }

    /// <summary>
    /// A negative argument (the default) means the current level. Freeze, Double and Freedom map
    /// levels 1..3 to 6, 8 and 10. Pumpkin draws a fresh random value on each call from a range
    /// that shrinks as the level rises. Other types, and levels outside 1..3 including 0, return 0.
    /// </summary>
    public float GetFloatValue(int currLevel = -1) {
        if(currLevel < 0) {
            currLevel = CurrentLevel;
        }
        switch(Type) {            
            case SwordController.Type.Freeze:
                if(currLevel == 1) {
                    return 6f;
                } else if(currLevel == 2) {
                    return 8f;
                } else if(currLevel == 3) {
                    return 10f;
                }
                break;
            case SwordController.Type.Double:
                if(currLevel == 1) {
                    return 6f;
                } else if(currLevel == 2) {
                    return 8f;
                } else if(currLevel == 3) {
                    return 10f;
                }
                break;
            case SwordController.Type.Freedom:
                if(currLevel == 1) {
                    return 6f;
                } else if(currLevel == 2) {
                    return 8f;
                } else if(currLevel == 3) {
                    return 10f;
                }
                break;
            case SwordController.Type.Pumpkin:
                if(currLevel == 1) {
                    return UnityEngine.Random.Range(15f, 25f);
                } else if(currLevel == 2) {
                    return UnityEngine.Random.Range(12f, 20f);
                } else if(currLevel == 3) {
                    return UnityEngine.Random.Range(8f, 15f);
                }
                break;
        }
        return 0f;
    }

    /// <summary>
    /// Percent gain over a base of 6, using the next level below 3 and the current level otherwise.
    /// At level 1 it reads level 2's 8: 100/6*8-100 = 33.3, truncated to 33. At level 3, the value
    /// 10 gives 66.
    /// </summary>
    private int GetBonus1Desc() {
        if(CurrentLevel < 3) {
            return (int)(100f / 6f * GetFloatValue(CurrentLevel + 1) - 100f);
        }
        return (int)(100f / 6f * GetFloatValue() - 100f);
    }

    /// <summary>
    /// Same formula with a base of 8: a value of 10 gives 100/8*10-100 = 25, and a value of 8 gives
    /// 0.
    /// </summary>
    private int GetBonus2Desc() {
        if(CurrentLevel < 3) {
            return (int)(100f / 8f * GetFloatValue(CurrentLevel + 1) - 100f);
        }
        return (int)(100f / 8f * GetFloatValue() - 100f);
    }

    /// <summary>
    /// A negative argument means the current level. Types without a case, and levels outside 1..3,
    /// return 0.
    /// </summary>
    public int GetIntValue(int currLevel = -1) {
        if(currLevel < 0) {
            currLevel = CurrentLevel;
        }
        switch(Type) {
            case SwordController.Type.Deflect:
                if(currLevel == 1) {
                    return 1;
                } else if(currLevel == 2) {
                    return 2;
                } else if(currLevel == 3) {
                    return 3;
                }
                break;            
            case SwordController.Type.Money:
                if(currLevel == 1) {
                    return 50;
                } else if(currLevel == 2) {
                    return 100;
                } else if(currLevel == 3) {
                    return 150;
                }
                break;
            case SwordController.Type.Bubble:
                if(currLevel == 1) {
                    return 33;
                } else if(currLevel == 2) {
                    return 66;
                } else if(currLevel == 3) {
                    return 100;
                }
                break;
            case SwordController.Type.Combo:
                if(currLevel == 1) {
                    return 5;
                } else if(currLevel == 2) {
                    return 10;
                } else if(currLevel == 3) {
                    return 15;
                }
                break;
            case SwordController.Type.Critical:
                if(currLevel == 1) {
                    return 15;
                } else if(currLevel == 2) {
                    return 25;
                } else if(currLevel == 3) {
                    return 40;
                }
                break;
            case SwordController.Type.Lives:
                if(currLevel == 1) {
                    return 540;
                } else if(currLevel == 2) {
                    return 480;
                } else if(currLevel == 3) {
                    return 420;
                }
                break;
        }
        return 0;
    }

    public static float GetMoneyBagInterval() {
        return UnityEngine.Random.Range(15f, 25f);
    }

    public static float GetBonusInterval(int level) {
        if((PlayerData.CurrentLevel == 7 && PlayerData.CurrentLevel == level) || (PlayerData.CurrentLevel == 9 && PlayerData.CurrentLevel == level)) {
            return Common.GetRandomGausian(15d, 10d);
        }
        return Common.GetRandomGausian(15d, 10d);
    }

    public static float GetDragonEggInterval() {
        return UnityEngine.Random.Range(15f, 25f);
    }

}
