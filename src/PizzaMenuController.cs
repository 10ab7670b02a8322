/*
 * Keeps the static list of pizzas and the level each unlocks at, built once when the class is
 * first used. IsNewPizzaUnlocked looks for a pizza that unlocks at a given level and remembers it,
 * so GetNewUnlockedPizza is meant to be read after a true result; GetUnlockedCount counts the
 * pizzas already unlocked below the player's current level.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;

public class PizzaMenuController
{
    public static List<Pizza> PizzaList;

    public static System.DateTime LastClaimTime;

    /// <summary>
    /// Equals the unlock level of the first pizza in the list.
    /// </summary>
    public static int FIRST_PIZZAUNLOCKED = 4;

    static Pizza newUnlockedPizza;

    static PizzaMenuController()
    {
        PizzaList = new List<Pizza>();
        Init();
    }

    private static void Init()
    {
        // List order follows rising unlock level, from 4 to 113.
        CreatePizza(ScriptOrder.Type.Margherita, 4, "PizzaName1.Margherita");
        CreatePizza(ScriptOrder.Type.LaNapoletana, 5, "PizzaName2.LaNapoletana");
        CreatePizza(ScriptOrder.Type.Funghi, 12, "PizzaName3.Funghi");
        CreatePizza(ScriptOrder.Type.AlVerde, 13, "PizzaName4.AlVerde");
        CreatePizza(ScriptOrder.Type.HotHawaii, 21, "PizzaName5.HotHawaii");
        CreatePizza(ScriptOrder.Type.Mexicana, 26, "PizzaName6.Mexicana");
        CreatePizza(ScriptOrder.Type.Pepperoni, 29, "PizzaName7.Pepperoni");
        CreatePizza(ScriptOrder.Type.Vegetariana, 41, "PizzaName8.Vegetariana");
        CreatePizza(ScriptOrder.Type.Broccoli, 46, "PizzaName9.Broccoli");
        CreatePizza(ScriptOrder.Type.Onioni, 51, "PizzaName10.Onioni");
        CreatePizza(ScriptOrder.Type.TonnoECipolle, 59, "PizzaName11.TonnoECipolle");
        CreatePizza(ScriptOrder.Type.Mockba, 69, "PizzaName12.Mockba");
        CreatePizza(ScriptOrder.Type.RedHeat, 71, "PizzaName13.RedHeat");
        CreatePizza(ScriptOrder.Type.TikkaMasala, 75, "PizzaName14.TikkaMasala");
        CreatePizza(ScriptOrder.Type.GingerVeggie, 86, "PizzaName15.GingerVeggie");
        CreatePizza(ScriptOrder.Type.Marinara, 94, "PizzaName16.Marinara");
        CreatePizza(ScriptOrder.Type.Calabrese, 113, "PizzaName17.Calabrese");
    }

    private static void CreatePizza(ScriptOrder.Type type, int unlockLevel, string nameKey)
    {
        PizzaList.Add(new Pizza(type, unlockLevel, nameKey));
    }

    public static bool IsNewPizzaUnlocked(int level)
    {
        foreach (Pizza p in PizzaList)
        {
            // The first match in list order wins; on false the remembered pizza keeps its earlier
            // value, or null before any match.
            if (p.unlockLevel == level)
            {
                newUnlockedPizza = p;
                return true;
            }
        }
        return false;
    }

    public static Pizza GetNewUnlockedPizza()
    {
        return newUnlockedPizza;
    }

    public static int GetUnlockedCount()
    {
        int count = 0;
        foreach(Pizza p in PizzaList)
        {
            // Strictly below the current level: at level 13 the pizzas at 4, 5 and 12 count (3),
            // while the one at 13 does not.
            if (p.unlockLevel < PlayerData.CurrentLevel)
                count++;
        }
        return count;
    }

    public class Pizza
    {
        /// <summary>
        /// Localization key, resolved only when name is read.
        /// </summary>
        string nameKey;

        public Pizza(ScriptOrder.Type type, int unlockLevel, string nameKey)
        {
            this.type = type;
            this.unlockLevel = unlockLevel;
            this.nameKey = nameKey;
        }

        public ScriptOrder.Type type { get; private set; }
        public int unlockLevel { get; private set; }
        public string name
        {
            get
            {
                // Looked up on every read, so the name follows the active language.
                return LanguageManager.Instance.GetTextValue(nameKey);
            }
        }
    }
}
