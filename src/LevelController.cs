/*
 * Runs one level of an item-throwing game as a scene-wide singleton. Awake reads the serialized
 * level settings, sets physics gravity for the environment, loads item and bonus prefabs, and
 * wires up the score, count, life and order bars and the bonus effect objects. Init then starts
 * the formation and bonus coroutines in a paused state. Every spawned object goes into the static
 * ActiveItems list: FixedUpdate uses it for bomb repulsion and off-screen removal, and Update uses
 * it to prune destroyed entries and apply Double-bonus scaling. Throwing only advances while
 * isPausedFormations and isPausedBonuses are false. A status bar running out calls Finish and
 * raises OnLevelElapsed, and PlayOn or Refil reopen a finished level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LevelController : MonoBehaviour
{

    #region Testing

    /// <summary>
    /// Shared by every instance and spawner: holds each model the controller tracks. An entry can
    /// become null once Unity destroys its object, and Update removes such entries.
    /// </summary>
    public static List<ScriptModel> ActiveItems = new List<ScriptModel>();

    #endregion


    #region Events

    public delegate void OnLevelElapsedEventHandler(object sender);
    /// <summary>
    /// Raised by OnStatusBarElapsed only after Finish has run, so subscribers already see
    /// isLevelFinished as true.
    /// </summary>
    public event OnLevelElapsedEventHandler OnLevelElapsed;

    public delegate void OnGameOverEventHandler(LevelController sender);
    /// <summary>
    /// Raised by GameOver after Finish and after gameOverType is stored, so handlers can read the
    /// cause from the sender.
    /// </summary>
    public event OnGameOverEventHandler OnGameOver;

    #endregion

    #region Serialized

    /// <summary>
    /// Drives gravity in Awake, the vertical mirroring of spawn positions and forces, bonus spawn
    /// sides, and feature placement.
    /// </summary>
    [SerializeField]
    private EnviromentType enviroment;

    [SerializeField]
    private float levelTime;
    /// <summary>
    /// Loaded into Countbar.LevelCount by InitBars, but only in the Count, OrderByCount and
    /// LivesByCount modes.
    /// </summary>
    [SerializeField]
    private int itemsCount;


    /// <summary>
    /// Handed to ScoreBar.Target only in the Count and Target modes.
    /// </summary>
    [SerializeField]
    private int scoreTarget;


    /// <summary>
    /// The three thresholds may be entered in any order; GetScoreTarget1, GetScoreTarget2 and
    /// GetScoreTarget3 return them sorted from lowest to highest.
    /// </summary>
    [SerializeField]
    private int scoreTarget1;
    [SerializeField]
    private int scoreTarget2;
    [SerializeField]
    private int scoreTarget3;

    [SerializeField]
    private ModeType levelMode;

    /// <summary>
    /// Passed to OrderBar.Init in the Order and OrderByCount modes; OrdersCount reads its Length.
    /// </summary>
    [SerializeField]
    private ScriptOrder.Type[] levelOrders;

    [SerializeField]
    private int beltQuota;

    [SerializeField]
    private float beltInterval;
    [SerializeField]
    private int ingredientsCount;
    /// <summary>
    /// Percent chance, from 0 to 100, that ThrowItem freezes a newly thrown item while the Freedom
    /// bonus is inactive. A value of 0 never freezes; 100 or more always freezes.
    /// </summary>
    [SerializeField]
    private int freezeItems;
    /// <summary>
    /// When true, FixedUpdate skips the whole repulsion pass and only does the off-screen check.
    /// </summary>
    [SerializeField]
    private bool bombRepelDisable;

    /// <summary>
    /// Bit mask of ItemType flags. Bit n stands for itemsFullPrefab[n], because PushItem, ThrowItem
    /// and AnimSpringWave use one index both as the shift in 1 &lt;&lt; n and as the prefab slot.
    /// ThrowItem also falls back to this mask when a request ends up empty.
    /// </summary>
    [SerializeField]
    private int defaultItemTypeMask;

    /// <summary>
    /// Played in array order by FormationController. InitCollections reshuffles waves that share a
    /// positive GroupID in place, so the order can change on every pass.
    /// </summary>
    [SerializeField]
    private Wave[] waves;

    /// <summary>
    /// During Awake, each entry gets its spawned ScriptFeature written back into scriptFeature; the
    /// Freedom and Frenzy bonuses pause those features, and StartFeatures resumes them.
    /// </summary>
    [SerializeField]
    private Feature[] features;

    [SerializeField]
    private string comment;
    #endregion

    #region Properties
    public EnviromentType Enviroment { get { return enviroment; } }
    public float LevelTime { get { return levelTime; } }
    /// <summary>
    /// Returns the integer field widened to float.
    /// </summary>
    public float ItemsCount { get { return itemsCount; } }
    public int ScoreTarget { get { return scoreTarget; } }
    public int ScoreTarget1 { get { return scoreTarget1; } }
    public int ScoreTarget2 { get { return scoreTarget2; } }
    public int ScoreTarget3 { get { return scoreTarget3; } }

    /// <summary>
    /// Smallest of the three thresholds. For example, targets 300, 100 and 200: 300 &lt; 100 is
    /// false, then 100 &lt; 200 is true, so the result is 100.
    /// </summary>
    public int GetScoreTarget1() { return ScoreTarget1 < ScoreTarget2 ? (ScoreTarget1 < ScoreTarget3 ? ScoreTarget1 : ScoreTarget3) : (ScoreTarget2 < ScoreTarget3 ? ScoreTarget2 : ScoreTarget3); }
    /// <summary>
    /// Middle of the three thresholds. With 300, 100 and 200: 300 &gt; 100 and 300 &gt; 200 are
    /// both true, then 100 &gt; 200 is false, so the result is 200.
    /// </summary>
    public int GetScoreTarget2() { return ScoreTarget1 > ScoreTarget2 ? (ScoreTarget1 > ScoreTarget3 ? (ScoreTarget2 > ScoreTarget3 ? ScoreTarget2 : ScoreTarget3) : ScoreTarget1) : (ScoreTarget2 > ScoreTarget3 ? (ScoreTarget1 > ScoreTarget3 ? ScoreTarget1 : ScoreTarget3) : ScoreTarget2); }
    /// <summary>
    /// Largest of the three thresholds; with 300, 100 and 200 the result is 300.
    /// </summary>
    public int GetScoreTarget3() { return ScoreTarget1 > ScoreTarget2 ? (ScoreTarget1 > ScoreTarget3 ? ScoreTarget1 : ScoreTarget3) : (ScoreTarget2 > ScoreTarget3 ? ScoreTarget2 : ScoreTarget3); }

    public ModeType LevelMode { get { return levelMode; } }
    public ScriptOrder.Type[] LevelOrder { get { return levelOrders; } }
    public int OrdersCount { get { return levelOrders.Length; } }
    public int BeltQuota { get { return beltQuota; } }

    public bool isPausedFormations { get; set; }
    public bool isPausedBonuses { get; set; }

    /// <summary>
    /// The setter pushes the new deflect state onto every bomb already in ActiveItems, so a change
    /// made mid-level also reaches bombs in flight. ThrowItem copies the same state onto each item
    /// it creates.
    /// </summary>
    public int BombDeflectCount
    {
        get
        {
            return bombDeflectCount;
        }
        set
        {
            bombDeflectCount = value;
            foreach (ScriptModel model in LevelController.ActiveItems)
            {
                if (model.isBomb)
                    model.isDeflectable = bombDeflectCount > 0;
            }
        }
    }
    private int bombDeflectCount;

    public ScriptScorebar ScoreBar { get; private set; }
    public ScriptCountbar Countbar { get; private set; }
    public ScriptLifebar Lifebar { get; private set; }

    public OrdersController OrderBar { get; private set; }

    public bool isLevelFinished { get; private set; }
    public GameOverType gameOverType { get; private set; }
    /// <summary>
    /// Static box built in Awake from the main camera. FixedUpdate removes any tracked rigidbody
    /// that leaves it, or bounces it back.
    /// </summary>
    public static Bounds GameArea { get; private set; }

    #region Temporary

    /// <summary>
    /// Incremented by each PlayOn and Refil call; reset to 0 at the end of Awake.
    /// </summary>
    public int continue_used { get; private set; }


    #endregion

    /// <summary>
    /// Parsed from the GameObject name in Awake, before any sword-feature lookups that take it.
    /// </summary>
    public int LevelNumber { get; private set; }

    /// <summary>
    /// Ranks the current score against the sorted thresholds, from 1 (at or above the highest) to 4
    /// (below the lowest). With targets 100, 200 and 300 and a score of 250, the check against 300
    /// fails and the check against 200 passes, giving 2.
    /// </summary>
    public int GetVirtualLeaderboardPosition()
    {
        if (ScoreBar.Score >= GetScoreTarget3())
            return 1;
        if (ScoreBar.Score >= GetScoreTarget2())
            return 2;
        if (ScoreBar.Score >= GetScoreTarget1())
            return 3;
        return 4;
    }

    /// <summary>
    /// Counted whenever PushItem, ThrowItem or AnimSpringWave spawns an Oliva item.
    /// </summary>
    public int OliveCount { get; private set; }
    public ScriptBonusFreeze bonusFreezeEffect { get; private set; }
    public ScriptBonusFreedom bonusFreedomEffect { get; private set; }
    public ScriptBonusFrenzy bonusFrenzyEffect { get; private set; }
    public ScriptBonusDouble bonusDoubleEffect { get; private set; }
    /// <summary>
    /// Activating the effect object is what starts the bonus; isActiveBonus and ThrowItem treat
    /// activeSelf as meaning the bonus is running. The call is ignored once the level has finished.
    /// </summary>
    public void StartBonusDouble()
    {
        if (!isLevelFinished)
            bonusDoubleEffect.gameObject.SetActive(true);
    }

    public void StartBonusFreeze()
    {
        if (!isLevelFinished)
            bonusFreezeEffect.gameObject.SetActive(true);
    }

    /// <summary>
    /// Freedom pauses every spawned feature and the background snow, and OnFreedomBonusFinish
    /// undoes both. While the Freedom object is active, ThrowItem removes bombs and balloons from
    /// requests and skips freezing.
    /// </summary>
    public void StartBonusFreedom()
    {
        if (!isLevelFinished)
        {
            foreach (var feature in features)
            {
                if (feature.scriptFeature != null)
                    feature.scriptFeature.Pause();
            }
            bonusFreedomEffect.Activate();
            Background.PauseSnow();
        }
    }

    /// <summary>
    /// Subscribed in Awake; when the Double effect ends, the score it collected is added to the
    /// score bar.
    /// </summary>
    void OnDoubleBonusFinish(object sender)
    {
        ScoreBar.Score += bonusDoubleEffect.Score;
    }
    void OnFreezeBonusFinish(object sender)
    {

    }
    /// <summary>
    /// Reverses the pauses made by StartBonusFreedom.
    /// </summary>
    void OnFreedomBonusFinish(object sender)
    {
        foreach (var feature in features)
        {
            if (feature.scriptFeature != null)
                feature.scriptFeature.Resume();
        }
        Background.ResumeSnow();
    }

    /// <summary>
    /// Pauses features and snow, clears the stop flag, then starts the throwing coroutine. The
    /// coroutine's item budget is the current Countbar.LevelCount, read at the moment of the call.
    /// </summary>
    public void StartBonusFrenzy()
    {
        if (!isLevelFinished)
        {
            foreach (var feature in features)
            {
                if (feature.scriptFeature != null)
                    feature.scriptFeature.Pause();
            }
            Background.PauseSnow();
            isFrenzyFinished = false;
            StartCoroutine(StartBonusFrenzyCoroutine(Countbar.LevelCount));
        }
    }

    /// <summary>
    /// Only sets a flag. The coroutine checks it once per loop pass, so a burst or wait already
    /// under way finishes before throwing stops.
    /// </summary>
    public void StopBonusFrenzy()
    {
        isFrenzyFinished = true;
    }

    /// <summary>
    /// Throws up to count items, either one at a time or in six-item bursts, then waits until
    /// ActiveItems is empty before hiding the Frenzy effect.
    /// </summary>
    IEnumerator StartBonusFrenzyCoroutine(int count)
    {
        bonusFrenzyEffect.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        // burstBalancer grows by one with each single throw, and the burst chance is ten percent
        // per step. After 3 singles the chance is 30%; at 10 or more a burst is certain, since
        // Range(0, 100) is always below 100.
        int burstBalancer = 0;
        int sideBalancer = 0;
        for (int i = 0; i < count; i++)
        {
            if (isFrenzyFinished)
                break;
            // A burst needs more than 5 items of budget left. It throws three pairs, one from each
            // side, spaced 0.1s apart, then waits 0.8s. Adding 5 to i, plus the loop's own
            // increment, consumes 6 from count.
            if (count - i > 5 && UnityEngine.Random.Range(0, 100) < burstBalancer * 10)
            {
                burstBalancer = 0;
                PushItem();
                PushItem(true);
                yield return new WaitForSeconds(0.1f);
                PushItem();
                PushItem(true);
                yield return new WaitForSeconds(0.1f);
                PushItem();
                PushItem(true);
                yield return new WaitForSeconds(0.8f);
                i += 5;
            }
            else
            {
                burstBalancer++;
                // The default-side chance is (60 + 20 × sideBalancer) out of 120, and each throw
                // moves sideBalancer away from the side just used. At 0 the chance is 50%; after a
                // default-side throw it is 40/120, about 33%; after a rightSide throw it is
                // 80/120, about 67%.
                if (UnityEngine.Random.Range(0, 120) < (60 + sideBalancer * 20))
                {
                    PushItem();
                    sideBalancer--;
                }
                else
                {
                    PushItem(true);
                    sideBalancer++;
                }
                yield return new WaitForSeconds(0.3f);
            }
        }
        // Keeps the Frenzy effect showing until every tracked item is gone, including items that
        // Frenzy did not spawn.
        while (LevelController.ActiveItems.Count > 0)
        {
            yield return null;
        }
        bonusFrenzyEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Spawns one random item from defaultItemTypeMask at x = ±720 and launches it across the
    /// screen. rightSide = true starts at -720 with a positive x impulse; the default side starts
    /// at +720 with a negative one. Outside Vesmir, the start y lies in -300..0 and the vertical
    /// impulse gets an extra 600.
    /// </summary>
    void PushItem(bool rightSide = false)
    {
        Vector3 startPosition;
        Vector3 startForce;
        if (rightSide)
        {
            if (Enviroment == EnviromentType.Vesmir)
            {
                startPosition = new Vector3(-720f, UnityEngine.Random.Range(-300f, 300f), 0);
                // The vertical impulse is centred on -2/3 of the start y, give or take 50, which
                // pulls items toward mid-height. For example, y = -150 gives a range of 50..150.
                startForce = new Vector3(700, UnityEngine.Random.Range(-2 * startPosition.y / 3 - 50, -2 * startPosition.y / 3 + 50), 0);
            }
            else
            {
                startPosition = new Vector3(-720f, UnityEngine.Random.Range(-300f, 0f), 0);
                startForce = new Vector3(700, 600 + UnityEngine.Random.Range(-2 * startPosition.y / 3 - 50, -2 * startPosition.y / 3 + 50), 0);
            }
        }
        else
        {
            if (Enviroment == EnviromentType.Vesmir)
            {
                startPosition = new Vector3(720f, UnityEngine.Random.Range(-300f, 300f), 0);
                // On this side the range runs from -2y/3 up to 200 - y. For example, y = -150
                // gives 100..350.
                startForce = new Vector3(-700, UnityEngine.Random.Range(-2 * startPosition.y / 3, 200 - startPosition.y), 0);
            }
            else
            {
                startPosition = new Vector3(720f, UnityEngine.Random.Range(-300f, 0f), 0);
                startForce = new Vector3(-700, 600 + UnityEngine.Random.Range(-2 * startPosition.y / 3, 200 - startPosition.y), 0);
            }
        }
        // Australia mirrors the spawn vertically to match the reversed gravity that Awake sets for
        // it.
        if (Enviroment == EnviromentType.Australia)
        {
            startPosition.y = -startPosition.y;
            startForce.y = -startForce.y;
        }

        // Counts the checked bits, draws a random ordinal below that count, and asks
        // Common.getIndexFromMask for the matching index. That index is used both as the ItemType
        // bit and as the itemsFullPrefab slot.
        var itemTypeLength = Common.getCheckedCount(defaultItemTypeMask & FormationItem.ItemTypeEverything);
        var itemTypeIndex = Common.getIndexFromMask(defaultItemTypeMask, UnityEngine.Random.Range(0, itemTypeLength));

        var itemType = (FormationItem.ItemType)(1 << itemTypeIndex);
        if (itemType == FormationItem.ItemType.Oliva)
            OliveCount++;

        // Relies on Awake having sorted itemsFullPrefab by ItemType, so that slot n lines up with
        // the flag 1 << n.
        var model = Instantiate(itemsFullPrefab[itemTypeIndex], startPosition, Quaternion.identity) as ScriptModel;
        LevelController.ActiveItems.Add(model);

        // Random spin of up to ±350000 on the y and z axes, applied as a continuous force for this
        // step.
        model.GetComponent<Rigidbody>().AddTorque(0, UnityEngine.Random.Range(-350000, 350000), UnityEngine.Random.Range(-350000, 350000), ForceMode.Force);
        model.GetComponent<Rigidbody>().AddForce(startForce, ForceMode.Impulse);

        // Each pushed item uses one unit of the level count, the same budget that ends the counted
        // modes.
        Countbar.LevelCount--;

        TotalItems++;
    }

    #region Gamemodes
    public int TotalItems { get; private set; }
    public int BombCount { get; private set; }
    /// <summary>
    /// Spawns one item for the caller's mask, position and impulse. It narrows or replaces the
    /// mask, draws one type from it, assigns a free depth, mirrors the throw for inverted-gravity
    /// environments, updates the counters, and tracks the new item.
    /// </summary>
    public void ThrowItem(int item_type_mask, Vector3 position, Vector3 force, bool rebounded = false)
    {
        // Drops any bits outside the known item types.
        item_type_mask &= FormationItem.ItemTypeEverything;

        // While Freedom runs, bombs and balloons are removed from the request; if nothing is left,
        // the fallback below uses the level's default mask.
        if (bonusFreedomEffect.gameObject.activeSelf)
        {
            item_type_mask &= ~(int)FormationItem.ItemType.Bomba;
            item_type_mask &= ~(int)FormationItem.ItemType.Balloon;
        }

        // An empty mask, whether none was requested or everything was stripped, becomes the level
        // default.
        if (item_type_mask == 0)
        {
            item_type_mask = defaultItemTypeMask & FormationItem.ItemTypeEverything;
        }

        // In OrderByCount, a request that overlaps the default set is replaced by the mask
        // OrderBar currently asks for, when that mask is non-zero. A request outside the default
        // set lowers TotalItems by one instead.
        if (LevelMode == ModeType.OrderByCount)
        {
            if ((defaultItemTypeMask & item_type_mask) != 0)
            {
                int itemsMask = OrderBar.GetItemsMask();
                if (itemsMask != 0)
                {
                    item_type_mask = itemsMask;
                }
            }
            else
            {
                TotalItems--;
            }
        }

        var length = Common.getCheckedCount(item_type_mask);
        var index = Common.getIndexFromMask(item_type_mask, UnityEngine.Random.Range(0, length));

        var itemType = (FormationItem.ItemType)(1 << index);

        // Takes a depth lane that no tracked item is using; see GetFreeIndent for the search
        // order.
        position.z = GetFreeIndent(itemType, FormationItem.BonusType.None);

        // Australia and Brazilia get inverted gravity in Awake, so the caller's position and
        // impulse are mirrored vertically.
        var dragonWay = (enviroment == EnviromentType.Australia || enviroment == EnviromentType.Brazilia);

        if (dragonWay)
        {
            position.y = -position.y;
            force.y = -force.y;
        }

        var item = Instantiate(itemsFullPrefab[index], position, Quaternion.identity) as ScriptModel;
        item.GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);

        // TotalItems counts only items that are neither fruit, bomb nor balloon.
        if (!item.isFruit)
        {
            if (!item.isBomb)
            {
              if (item.ItemType != FormationItem.ItemType.Balloon)
              {
                TotalItems++;
              }
            }
        }

        if (item.ItemType == FormationItem.ItemType.Oliva)
            OliveCount++;
        if (item.isBomb)
            BombCount++;

        if (!bonusFreedomEffect.gameObject.activeSelf)
        {
            if (UnityEngine.Random.Range(0, 100) < freezeItems)
                item.Freeze();
        }

        // New items take the current deflect state; later changes arrive through the
        // BombDeflectCount setter.
        item.isDeflectable = BombDeflectCount > 0;

        LevelController.ActiveItems.Add(item);
        // Only the counted modes spend the level count on each throw.
        if (LevelMode == ModeType.Count || LevelMode == ModeType.OrderByCount || LevelMode == ModeType.LivesByCount)
        {
            Countbar.LevelCount--;
        }
    }

    /// <summary>
    /// Searches for a free depth in steps of 250, where a slot is free if no tracked item is within
    /// 150 of it. Bombs, Jahoda, Hruska and Pomaranc scan upward from 0 to 4750. A non-default
    /// bonus type scans upward from 1250. Everything else scans downward from 5000 to 250. If
    /// nothing is free, it returns 0. Example: with items at z = 0 and 250, a bomb gets 500.
    /// </summary>
    float GetFreeIndent(FormationItem.ItemType itemType, FormationItem.BonusType bonusType)
    {
        var max = 5000f;
        var start = 0f;
        var change = -250f;

        if (itemType == FormationItem.ItemType.Bomba || itemType == FormationItem.ItemType.Jahoda || itemType == FormationItem.ItemType.Hruska || itemType == FormationItem.ItemType.Pomaranc)
        {
            while (max > start)
            {
                if (isFreeIndent(start))
                    return start;
                else
                    start -= change;
            }
        }
        else if (bonusType != default(FormationItem.BonusType))
        {
            start -= 5 * change;
            while (max > start)
            {
                if (isFreeIndent(start))
                    return start;
                else
                    start -= change;
            }
        }
        else
        {
            while (max > start)
            {
                if (isFreeIndent(max))
                    return max;
                else
                    max += change;
            }
        }
        return 0;
    }

    /// <summary>
    /// Compares against each tracked item's local z, not its world position.
    /// </summary>
    bool isFreeIndent(float indent)
    {
        foreach (var model in LevelController.ActiveItems)
        {
            if (Mathf.Abs(indent - model.gameObject.transform.localPosition.z) < 150)
                return false;
        }
        return true;
    }
    #endregion

    /// <summary>
    /// Destroys the objects but leaves their entries in the list; Update removes them once they
    /// compare as null. ClearItems empties the list at once instead.
    /// </summary>
    public void RemoveAllModels()
    {
        foreach (var item in LevelController.ActiveItems)
        {
            Destroy(item.gameObject);
        }
    }

    #endregion


    void Awake()
    {
        // Drops the first 6 and last 7 characters of the object name and parses what remains. For
        // example, a 15-character name yields Substring(6, 2). This throws if the name is shorter
        // than 13 characters or the middle part is not an integer.
        this.LevelNumber = int.Parse(gameObject.name.Substring(6, gameObject.name.Length - 13));
        // Static copies let other code reach the mode and the controller without a reference; the
        // most recent Awake overwrites them.
        modeType = levelMode;
        OliveCount = 0;
        TotalItems = 0;
        BombCount = 0;
        SINGLETON = this;

        // Gravity is reversed for Brazilia and Australia, turned off for Vesmir, and left at the
        // default elsewhere.
        if (enviroment == EnviromentType.Brazilia || enviroment == EnviromentType.Australia)
            UnityEngine.Physics.gravity = -DefsAnimation.DefaultGravity;
        else if (enviroment == EnviromentType.Vesmir)
            UnityEngine.Physics.gravity = Vector3.zero;
        else
            UnityEngine.Physics.gravity = DefsAnimation.DefaultGravity;

        itemsFullPrefab = Resources.LoadAll<ScriptModel>("ItemsFull/");
        // Sorting by ItemType makes the array index match the bit order that the mask code relies
        // on.
        Array.Sort(itemsFullPrefab, (item1, item2) => item1.ItemType.CompareTo(item2.ItemType));

        var bonusPrefabsAll = Resources.LoadAll<ScriptModel>("Bonuses/");
        var bonusPrefabsList = new List<ScriptModel>();

        // Keeps only the bonuses the sword has unlocked for this level. Double, Freeze and Freedom
        // join the random pool for BonusController, while Pumpkin, DragonEgg and MoneyBag each
        // start their own spawning coroutine right here, before Init runs.
        foreach (var bonus in bonusPrefabsAll)
        {
            switch (bonus.BonusType)
            {
                case FormationItem.BonusType.Double:
                    if (SwordController.GetSword().HasFeature(SwordController.Type.Double, LevelNumber))
                        bonusPrefabsList.Add(bonus);
                    break;
                case FormationItem.BonusType.Freeze:
                    if (SwordController.GetSword().HasFeature(SwordController.Type.Freeze, LevelNumber))
                        bonusPrefabsList.Add(bonus);
                    break;
                case FormationItem.BonusType.Freedom:
                    if (SwordController.GetSword().HasFeature(SwordController.Type.Freedom, LevelNumber))
                        bonusPrefabsList.Add(bonus);
                    break;
                case FormationItem.BonusType.Pumpkin:
                    if (SwordController.GetSword().HasFeature(SwordController.Type.Pumpkin, LevelNumber))
                    {
                        PumpkinBonus = bonus;
                        StartCoroutine(PumpkinController());
                    }
                    break;
                case FormationItem.BonusType.DragonEgg:
                    if (SwordController.GetSword().HasFeature(SwordController.Type.Vajce, LevelNumber))
                    {
                        DragonEggBonus = bonus;
                        StartCoroutine(DragonEggController());
                    }
                    break;
                case FormationItem.BonusType.MoneyBag:
                    if (SwordController.GetSword().HasFeature(SwordController.Type.Money, LevelNumber))
                    {
                        MoneyBagBonus = bonus;
                        StartCoroutine(MoneyBagController());
                    }
                    break;
            }
        }
        BonusPrefabs = bonusPrefabsList.ToArray();
        // The pool is sorted by bonus type, which sets the order that getBonusPrefab scans.
        Array.Sort(BonusPrefabs, (item1, item2) => item1.BonusType.CompareTo(item2.BonusType));

        // FindObjectOfType skips inactive objects, so these effect objects must be active when the
        // scene loads; they are deactivated a few steps below.
        this.bonusFreezeEffect = FindObjectOfType<ScriptBonusFreeze>();
        this.bonusDoubleEffect = FindObjectOfType<ScriptBonusDouble>();
        this.bonusFreedomEffect = FindObjectOfType<ScriptBonusFreedom>();
        this.bonusFrenzyEffect = FindObjectOfType<ScriptBonusFrenzy>();

        bonusFrenzyEffect.Enviroment = this.Enviroment;

        Background = FindObjectOfType<ScriptBackground>();
        // Dispersion finishing is one of the events that lets throwing begin, since Init leaves
        // everything paused.
        Background.OnDispersionFinished += OnDispersionFinished;
        Background.InitEnviroment(this.Enviroment);

        bonusDoubleEffect.OnFinish += this.OnDoubleBonusFinish;
        bonusDoubleEffect.gameObject.SetActive(false);
        bonusFreezeEffect.OnFinish += this.OnFreezeBonusFinish;
        bonusFreezeEffect.gameObject.SetActive(false);
        bonusFreedomEffect.OnFinish += this.OnFreedomBonusFinish;
        bonusFreedomEffect.gameObject.SetActive(false);
        bonusFrenzyEffect.gameObject.SetActive(false);

        ScoreBar = FindObjectOfType<ScriptScorebar>();
        Countbar = FindObjectOfType<ScriptCountbar>();
        Lifebar = FindObjectOfType<ScriptLifebar>();
        OrderBar = FindObjectOfType<OrdersController>();
        // Both the count running out and the lives running out end the level through the same
        // handler.
        Countbar.OnElapsed += this.OnStatusBarElapsed;
        Lifebar.OnLivesLost += this.OnStatusBarElapsed;

        tk2dCameraRef = Camera.main.GetComponent<tk2dCamera>();

        // The box is centred far/2 in front of the camera along +z. It is sized to the native
        // resolution plus 400 in width and 800 in height, with full clip depth. For example,
        // 1280×720 gives 1680 by 1520.
        GameArea = new Bounds(Camera.main.transform.position - Vector3.back * Camera.main.farClipPlane / 2, new Vector3(tk2dCameraRef.nativeResolutionWidth + 400, tk2dCameraRef.nativeResolutionHeight + 800, Camera.main.farClipPlane));

        LampatienTotalCount = 0;
        // Spawns each configured feature from Resources by type and passes it its timing, except
        // for Balloon. Each one then gets its position, speed and environment, and the instance is
        // stored back on the entry.
        foreach (var f in features)
        {
            ScriptFeature feature = null;
            switch (f.featureType)
            {
                case Feature.FeatureType.Poleno:
                    feature = Instantiate<ScriptFeature>(Resources.Load<ScriptFeature>("Features/Poleno"));

                    (feature as ScriptTrunk).Init(f.startDelay, f.duration, f.delay);
                    // Half the Poleno features are mirrored horizontally.
                    if (UnityEngine.Random.Range(0, 100) < 50)
                        feature.GetComponent<tk2dSprite>().FlipX = true;
                    break;
                case Feature.FeatureType.Plamen:
                    feature = Instantiate<ScriptFeature>(Resources.Load<ScriptFeature>("Features/FlameHole"));
                    (feature as ScriptFlameHole).Init(f.startDelay, f.duration, f.delay);
                    break;
                case Feature.FeatureType.Balloon:
                    feature = Instantiate<ScriptFeature>(Resources.Load<ScriptFeature>("Features/Balloon"));
                    break;
                case Feature.FeatureType.Hak:
                    feature = Instantiate<ScriptFeature>(Resources.Load<ScriptFeature>("Features/Hak"));
                    (feature as ScriptHak).Init(f.startDelay, f.duration, f.delay);
                    break;
            }
            feature.InitPosition(f.position, f.speed, enviroment);
            f.scriptFeature = feature;
        }

        // Runs last because it reads BonusPrefabs and the bars found above.
        Init();
        continue_used = 0;
    }

    /// <summary>
    /// Resumes every spawned feature; entries with no feature are skipped.
    /// </summary>
    public void StartFeatures()
    {
        foreach (var f in features)
        {
            if (f.scriptFeature != null)
                f.scriptFeature.Resume();
        }
    }

    public int LampatienTotalCount { get; private set; }

    /// <summary>
    /// Unpauses throwing once the background dispersion ends, unless the level has already
    /// finished.
    /// </summary>
    void OnDispersionFinished(ScriptBackground sender)
    {
        if (!isLevelFinished)
        {
            isPausedFormations = false;
            isPausedBonuses = false;
        }
    }

    public void ClearItems()
    {
        foreach (var model in LevelController.ActiveItems)
        {
            Destroy(model.gameObject);
        }
        LevelController.ActiveItems.Clear();
    }

    /// <summary>
    /// Reopens a finished level: 3 lives in LivesByCount, or 20 items in Count and OrderByCount.
    /// The callback runs when the bar's refill completes. In other modes nothing is refilled and
    /// the callback is not called. Throwing stays paused until Resume or a dispersion event.
    /// </summary>
    public void PlayOn(ScriptLifebar.LifebarDelegate callback)
    {
        isLevelFinished = false;
        this.continue_used++;

        if (this.LevelMode == ModeType.LivesByCount)
        {
            Lifebar.Refil(3, () =>
            {
                if (callback != null)
                    callback();
            });
        }
        else if (this.LevelMode == ModeType.Count)
        {
            Countbar.Refil(20, () =>
            {
                if (callback != null)
                    callback();
            });
        }
        else if (this.LevelMode == ModeType.OrderByCount)
        {
            Countbar.Refil(20, () =>
            {
                if (callback != null)
                    callback();
            });
        }
    }
    /// <summary>
    /// Same flow as PlayOn, but with smaller refills: 1 life, or 10 items.
    /// </summary>
    public void Refil(ScriptLifebar.LifebarDelegate callback)
    {
        isLevelFinished = false;
        this.continue_used++;

        if (this.LevelMode == ModeType.LivesByCount)
        {
            Lifebar.Refil(1, () =>
            {
                if (callback != null)
                    callback();
            });
        }
        else if (this.LevelMode == ModeType.Count)
        {
            Countbar.Refil(10, () =>
            {
                if (callback != null)
                    callback();
            });
        }
        else if (this.LevelMode == ModeType.OrderByCount)
        {
            Countbar.Refil(10, () =>
            {
                if (callback != null)
                    callback();
            });
        }
    }

    /// <summary>
    /// Finish runs first, so throwing is paused and bonuses are stopped before listeners react.
    /// </summary>
    private void OnStatusBarElapsed(object sender)
    {
        Finish();
        if (OnLevelElapsed != null)
            OnLevelElapsed(this);
    }

    public void Pause()
    {
        isPausedFormations = true;
        isPausedBonuses = true;
    }
    /// <summary>
    /// Does nothing after the level has finished, which is why PlayOn and Refil clear
    /// isLevelFinished first.
    /// </summary>
    public void Resume()
    {
        if (!isLevelFinished)
        {
            isPausedFormations = false;
            isPausedBonuses = false;
        }
    }

    /// <summary>
    /// Pauses both spawners and ends every bonus before marking the level finished; the Start*
    /// bonus methods check that mark.
    /// </summary>
    public void Finish()
    {
        Pause();
        BreakBonuses();
        isLevelFinished = true;
    }

    public void BreakBonuses()
    {
        bonusDoubleEffect.Finish();
        bonusFreedomEffect.Finish();
        bonusFreezeEffect.Finish();
        // Frenzy is only flagged to stop; its coroutine ends on its next loop check.
        StopBonusFrenzy();
    }

    public void GameOver(GameOverType type)
    {
        Finish();
        this.gameOverType = type;
        if (OnGameOver != null)
            OnGameOver(this);
    }

    /// <summary>
    /// Returns true if any wave reports the given formation entry, and false when there are no
    /// waves.
    /// </summary>
    public bool Contain(FormationCollectionData formationCollectionData, int formationEntryID)
    {
        if (waves == null)
            return false;
        foreach (var wave in waves)
        {
            if (wave.Contain(formationCollectionData, formationEntryID))
                return true;
        }
        return false;
    }


    /// <summary>
    /// Everything starts paused; FormationController and BonusController wait until the flags are
    /// cleared. The bonus coroutine starts only if Awake kept at least one pooled bonus.
    /// </summary>
    void Init()
    {
        isPausedFormations = true;
        isPausedBonuses = true;
        gameOverType = GameOverType.None;
        isLevelFinished = false;
        StartCoroutine(FormationController());
        if (BonusPrefabs.Length > 0)
            StartCoroutine(BonusController());
        InitBars();

        if (SwordController.GetSword().HasFeature(SwordController.Type.Deflect, LevelNumber))
        {
            // The deflect count comes from the sword's Deflect feature; going through the property
            // also updates bombs already active.
            BombDeflectCount = SwordController.GetSword().GetFeature(SwordController.Type.Deflect).GetIntValue(-1);
        }
        else
        {
            BombDeflectCount = 0;
        }
    }

    void InitBars()
    {
        // Uses this level's best score from the top player as the score bar's reference, or 0 when
        // there is none.
        var player = PlayerData.GetTopPlayer(LevelNumber);
        var top = 0;
        if (player != null)
            top = player.GetScoreByLevel(LevelNumber);

        ScoreBar.Init(top, 0);
        // Sets up the bars for the chosen mode. Only the counted modes load itemsCount, and only
        // Count and Target set a score target. The life and order bars are left inactive in every
        // mode.
        switch (this.LevelMode)
        {
            case ModeType.Order:
                Countbar.gameObject.SetActive(false);
                Lifebar.gameObject.SetActive(false);
                OrderBar.Init(levelOrders);
                OrderBar.gameObject.SetActive(false);
                break;

            case ModeType.OrderByCount:
                Countbar.LevelCount = itemsCount;
                Lifebar.gameObject.SetActive(false);
                OrderBar.Init(levelOrders);
                OrderBar.gameObject.SetActive(false);
                break;

            case ModeType.Ingredients:
                Countbar.gameObject.SetActive(false);
                Lifebar.gameObject.SetActive(false);
                OrderBar.gameObject.SetActive(false);
                break;
            case ModeType.Time:
                Countbar.gameObject.SetActive(false);
                Lifebar.gameObject.SetActive(false);
                OrderBar.gameObject.SetActive(false);
                break;
            case ModeType.Energy:
                Countbar.gameObject.SetActive(false);
                Lifebar.gameObject.SetActive(false);
                OrderBar.gameObject.SetActive(false);
                break;
            case ModeType.Lives:
                Countbar.gameObject.SetActive(false);
                Lifebar.Init();
                Lifebar.gameObject.SetActive(false);
                OrderBar.gameObject.SetActive(false);
                break;
            case ModeType.LivesByCount:
                Countbar.LevelCount = itemsCount;
                Lifebar.Init();
                Lifebar.gameObject.SetActive(false);
                OrderBar.gameObject.SetActive(false);
                break;
            case ModeType.Count:
                ScoreBar.Target = scoreTarget;
                Countbar.LevelCount = itemsCount;
                Lifebar.gameObject.SetActive(false);
                OrderBar.gameObject.SetActive(false);
                break;

            case ModeType.Target:
                ScoreBar.Target = scoreTarget;
                Countbar.gameObject.SetActive(false);
                Lifebar.gameObject.SetActive(false);
                OrderBar.gameObject.SetActive(false);
                break;
        }
    }

    public void HideBars()
    {
        ScoreBar.Hide();
        Countbar.Hide();
        Lifebar.Hide();
    }

    /// <summary>
    /// Each physics step, pushes repelling items away from nearby non-bomb items, then handles any
    /// item that has left GameArea.
    /// </summary>
    void FixedUpdate()
    {
        for (int i = 0; i < ActiveItems.Count; i++)
        {
            if (ActiveItems[i] != null)
            {
                // When j equals i and the item is not a bomb, the distance is zero and the
                // normalized vector is zero, so the item adds no force to itself.
                if (!bombRepelDisable && ActiveItems[i].CanRepel)
                {
                    for (int j = 0; j < ActiveItems.Count; j++)
                    {
                        if (ActiveItems[j] != null)
                        {
                            if (!ActiveItems[j].isBomb)
                            {
                                Vector2 vec = ActiveItems[i].transform.position - ActiveItems[j].transform.position;
                                if (vec.magnitude < 150f)
                                {
                                    // The push has strength 25 - d/6 along the separation, so it
                                    // fades to zero at 150. At d = 60 it is 15, and times 60 ×
                                    // 0.02 that gives a 18 velocity change per step.
                                    Vector2 repelVec = (vec.normalized * 25f - vec / 6) * 60 * Time.fixedDeltaTime;
                                    ActiveItems[i].GetComponent<Rigidbody>().AddForce(repelVec.x, repelVec.y, 0, ForceMode.VelocityChange);
                                }
                            }
                        }
                    }
                }

                if (!GameArea.Contains(ActiveItems[i].GetComponent<Rigidbody>().position))
                {
                    // Only ordinary items, meaning not bombs, fruit, bonuses or balloons, cost
                    // something when lost: they either bounce back through the Bubble feature or
                    // remove a life.
                    if (!(ActiveItems[i].isBomb || ActiveItems[i].isFruit || ActiveItems[i].isBonus || ActiveItems[i].ItemType == FormationItem.ItemType.Balloon))
                    {
                        // Bubble fires at most once per item, since Rebounded must still be false,
                        // and fires with the feature's percent chance.
                        if (!ActiveItems[i].Rebounded && SwordController.GetSword().HasFeature(SwordController.Type.Bubble) && UnityEngine.Random.Range(0, 100) < SwordController.GetSword().GetFeature(SwordController.Type.Bubble).GetIntValue(-1))
                        {
                            // Pulls the item back 150 inside each edge it crossed.
                            Vector3 pos = new Vector3(ActiveItems[i].GetComponent<Rigidbody>().position.x, ActiveItems[i].GetComponent<Rigidbody>().position.y, ActiveItems[i].GetComponent<Rigidbody>().position.z);
                            if (pos.x > GameArea.max.x)
                                pos.x = GameArea.max.x - 150f;
                            if (pos.x < GameArea.min.x)
                                pos.x = GameArea.min.x + 150f;
                            if (pos.y > GameArea.max.y)
                                pos.y = GameArea.max.y - 150f;
                            if (pos.y < GameArea.min.y)
                                pos.y = GameArea.min.y + 150f;
                            ActiveItems[i].GetComponent<Rigidbody>().position = pos;

                            // Vesmir reverses the item's current heading, Australia sets a
                            // downward push, and other environments leave bubbleModifier
                            // unchanged.
                            if (Enviroment == EnviromentType.Vesmir)
                            {
                                ActiveItems[i].bubbleModifier = -ActiveItems[i].gameObject.GetComponent<Rigidbody>().velocity.normalized;
                            }
                            else if (Enviroment == EnviromentType.Australia)
                            {
                                ActiveItems[i].bubbleModifier = Vector3.down;
                            }
                            ActiveItems[i].Rebound(Enviroment != EnviromentType.Vesmir);
                            // Skips removal so the bounced item stays tracked.
                            continue;
                        }
                        else
                            Lifebar.RemoveLife();
                    }

                    // After RemoveAt, the index steps back so the item that moved into slot i is
                    // not skipped.
                    Destroy(ActiveItems[i].gameObject);
                    ActiveItems.RemoveAt(i);
                    i--;
                }

            }
        }
    }

    /// <summary>
    /// Drops entries whose objects were destroyed, and scales non-bomb, non-fruit items to 1.2
    /// while the Double effect is active.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < ActiveItems.Count; i++)
        {
            if (ActiveItems[i] == null)
            {
                ActiveItems.RemoveAt(i);
                i--;
            }
            else
            {
                if (bonusDoubleEffect.gameObject.activeSelf && !ActiveItems[i].isBomb && !ActiveItems[i].isFruit)
                    ActiveItems[i].transform.localScale = Vector3.one * 1.2f;
                else
                    ActiveItems[i].transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Loops over the waves forever. The first pass plays every wave; later passes skip waves with
    /// GroupID 0. Before each wave it waits while formations are paused. A pause during a wave
    /// marks the formation isBreaked, but the wave's Duration countdown keeps running.
    /// </summary>
    IEnumerator FormationController()
    {
        bool leaveWavesWithGroupZero = false;
        while (true)
        {
            InitCollections(leaveWavesWithGroupZero);

            int currentWaveIndex = 0;
            foreach (var wave in waves)
            {
                while (isPausedFormations)
                    yield return null;

                if (leaveWavesWithGroupZero && wave.GroupID == 0)
                    continue;

                currentWaveIndex++;
                StartCoroutine(wave.Formation.Throw());
                var delay = wave.Formation.Duration;

                while (delay > 0)
                {
                    if (isPausedFormations)
                        wave.Formation.isBreaked = true;
                    delay -= Time.deltaTime;
                    yield return null;
                }
            }
            // If a pass started no wave, it logs an error and pauses formations, then idles until
            // something clears the flag.
            if (currentWaveIndex == 0)
            {
                Debug.LogError("Nie je co vyhadzovat!");
                isPausedFormations = true;
                while (isPausedFormations)
                    yield return null;
            }
            leaveWavesWithGroupZero = true;
        }
    }

    /// <summary>
    /// Counts the waves seen so far per group, shuffles waves within each positive group, then
    /// calls Init on them. GroupID 0 waves are not re-initialized on later passes.
    /// </summary>
    void InitCollections(bool leaveWavesWithGroupZero)
    {
        var groupWaveIDs = new Dictionary<int, int>();

        for (int i = 0; i < waves.Length; i++)
        {
            if (groupWaveIDs.ContainsKey(waves[i].GroupID))
            {
                groupWaveIDs[waves[i].GroupID]++;
            }
            else
            {
                groupWaveIDs.Add(waves[i].GroupID, 1);
            }

            if (waves[i].GroupID > 0)
            {
                var delta = 0;
                for (int j = i + 1; j < waves.Length; j++)
                {
                    if (waves[j].GroupID == waves[i].GroupID)
                    {
                        // The k-th later wave in the same group replaces wave i with a chance of
                        // 100/(seen + k) percent. For the first wave of a group, the first match
                        // swaps every time, the second half the time, and the third a third of the
                        // time.
                        if (UnityEngine.Random.Range(0, 100) < 100f / (groupWaveIDs[waves[i].GroupID] + delta))
                        {
                            var tmp = waves[i];
                            waves[i] = waves[j];
                            waves[j] = tmp;
                        }
                        delta++;
                    }
                }
            }
            if (!leaveWavesWithGroupZero || waves[i].GroupID != 0)
                waves[i].Init();
        }
    }

    /// <summary>
    /// Waits for a bonus interval, counting down only while bonuses are unpaused, then throws one
    /// bonus from the pool. The first wait is 7 seconds on the level right after Double unlocks. If
    /// no bonus is eligible, that cycle spawns nothing.
    /// </summary>
    IEnumerator BonusController()
    {
        bool first = true;
        while (true)
        {
            float delay;

            if (first && SwordController.GetSword().HasFeature(SwordController.Type.Double, LevelNumber) && LevelNumber == SwordController.GetSword().GetFeature(SwordController.Type.Double).UnlockLevel + 1)
            {
                delay = 7;
                first = false;
            }
            else
                delay = SwordFeature.GetBonusInterval(LevelNumber);

            while (delay > 0)
            {
                if (!isPausedBonuses)
                    delay -= Time.deltaTime;
                yield return null;
            }

            ScriptModel bonusPrefab = getBonusPrefab();
            if (bonusPrefab != null)
            {
                // lastBonus is updated only when the pool has more than one entry, so a
                // single-type pool can repeat the same bonus.
                if (BonusPrefabs.Length > 1)
                    lastBonus = bonusPrefab.BonusType;
                Vector3 bonusStartPosition = getBonusStartPosition(bonusPrefab.BonusType);

                if (Enviroment == EnviromentType.Australia)
                    bonusStartPosition.y = -bonusStartPosition.y;

                ScriptModel model = Instantiate(bonusPrefab, bonusStartPosition, Quaternion.Euler(0, 0, 90)) as ScriptModel;
                LevelController.ActiveItems.Add(model);
                Vector3 bonusForce = getBonusForce(model.transform.position);
                // Australia sets the bonus's forceModifier to -1 and Vesmir sets it to 0; other
                // environments keep the prefab's value.
                if (Enviroment == EnviromentType.Australia)
                    model.forceModifier = -1;
                else if (Enviroment == EnviromentType.Vesmir)
                    model.forceModifier = 0;
                model.GetComponent<Rigidbody>().AddForce(bonusForce, ForceMode.Impulse);
            }
        }
    }

    /// <summary>
    /// Picks uniformly among pooled bonuses that are neither the previous pick nor currently
    /// active; returns null when none qualify.
    /// </summary>
    ScriptModel getBonusPrefab()
    {
        List<ScriptModel> activeBonuses = new List<ScriptModel>();

        foreach (var bonusPrefab in BonusPrefabs)
        {
            if (bonusPrefab.BonusType != lastBonus && !isActiveBonus(bonusPrefab.BonusType))
            {
                activeBonuses.Add(bonusPrefab);
            }
        }
        if (activeBonuses.Count > 0)
            return activeBonuses[UnityEngine.Random.Range(0, activeBonuses.Count)];
        return null;
    }

    /// <summary>
    /// Chooses a spawn edge: left or right at x = ±840, or top. Bottom is added only in Vesmir. The
    /// top and bottom distance is half the visible height plus 80; for a native width of 1280 at a
    /// 16:9 aspect, that is 360 + 80 = 440. The integer Range calls exclude their upper bound.
    /// </summary>
    Vector3 getBonusStartPosition(FormationItem.BonusType bonusType)
    {
        int random = UnityEngine.Random.Range(0, Enviroment == EnviromentType.Vesmir ? 4 : 3);
        switch (random)
        {
            case 0:
                if (Enviroment == EnviromentType.Vesmir)
                    return new Vector3(-840f, UnityEngine.Random.Range(-360, 360), GetFreeIndent(default(FormationItem.ItemType), bonusType));
                else
                    return new Vector3(-840f, UnityEngine.Random.Range(0, 160), GetFreeIndent(default(FormationItem.ItemType), bonusType));
            case 1:
                if (Enviroment == EnviromentType.Vesmir)
                    return new Vector3(840f, UnityEngine.Random.Range(-360, 360), GetFreeIndent(default(FormationItem.ItemType), bonusType));
                else
                    return new Vector3(840f, UnityEngine.Random.Range(0, 160), GetFreeIndent(default(FormationItem.ItemType), bonusType));
            case 2:
                return new Vector3(UnityEngine.Random.Range(-640, 640), (0.5f * tk2dCameraRef.nativeResolutionWidth / Camera.main.aspect) + 80f, GetFreeIndent(default(FormationItem.ItemType), bonusType));
            case 3:
                return new Vector3(UnityEngine.Random.Range(-640, 640), -(0.5f * tk2dCameraRef.nativeResolutionWidth / Camera.main.aspect) - 80f, GetFreeIndent(default(FormationItem.ItemType), bonusType));
        }
        return Vector3.zero;
    }

    /// <summary>
    /// In Vesmir, the impulse is simply the negated position, aimed at the origin. Elsewhere, x is
    /// 90% of the way back and y reaches the hidden edge. From (-840, 100) with an edge of 440, the
    /// result is (756, 340).
    /// </summary>
    Vector3 getBonusForce(Vector3 position)
    {
        if (Enviroment == EnviromentType.Vesmir)
            return new Vector3(-position.x, -position.y, 0);
        var unseenPart = (0.5f * tk2dCameraRef.nativeResolutionWidth / Camera.main.aspect) + 80f;
        // For Australia both the spawn y and the edge are negated, so (-840, -100) gives a y of
        // -440 - (-100) = -340.
        if (Enviroment == EnviromentType.Australia)
            unseenPart = -unseenPart;
        var force = unseenPart - position.y;
        return new Vector3(-position.x * 0.9f, force, 0);
    }

    /// <summary>
    /// Only Double, Freeze and Freedom report activity; any other type counts as inactive.
    /// </summary>
    bool isActiveBonus(FormationItem.BonusType bonusType)
    {
        switch (bonusType)
        {
            case FormationItem.BonusType.Double:
                return bonusDoubleEffect.gameObject.activeSelf;
            case FormationItem.BonusType.Freeze:
                return bonusFreezeEffect.gameObject.activeSelf;
            case FormationItem.BonusType.Freedom:
                return bonusFreedomEffect.gameObject.activeSelf;
        }
        return false;
    }

    /// <summary>
    /// Set in Awake only when the matching sword feature is unlocked; each one has its own spawning
    /// coroutine.
    /// </summary>
    private ScriptModel PumpkinBonus;
    private ScriptModel DragonEggBonus;
    private ScriptModel MoneyBagBonus;
    /// <summary>
    /// Repeats forever: waits the Pumpkin feature's interval, re-read every cycle and counted only
    /// while bonuses are unpaused, then launches one pumpkin. Outside Vesmir it starts at the
    /// bottom centre with an upward impulse of 1300..1400 and a sideways impulse of ±200; Vesmir
    /// uses an edge spawn aimed at the centre.
    /// </summary>
    IEnumerator PumpkinController()
    {
        while (true)
        {
            var delay = SwordController.GetSword().GetFeature(SwordController.Type.Pumpkin).GetFloatValue(-1);

            while (delay > 0)
            {
                if (!isPausedBonuses)
                    delay -= Time.deltaTime;
                yield return null;
            }

            Vector3 startPosition = Vector3.zero;
            if (Enviroment == EnviromentType.Vesmir)
            {
                startPosition = getBonusStartPosition(FormationItem.BonusType.Pumpkin);
            }
            else
            {
                startPosition = new Vector3(0, -560, GetFreeIndent(default(FormationItem.ItemType), FormationItem.BonusType.Pumpkin));
            }

            if (Enviroment == EnviromentType.Australia)
                startPosition.y = -startPosition.y;

            ScriptModel model = Instantiate(PumpkinBonus, startPosition, Quaternion.identity) as ScriptModel;
            LevelController.ActiveItems.Add(model);

            Vector3 startForce = Vector3.zero;
            if (Enviroment == EnviromentType.Vesmir)
            {
                startForce = getBonusForce(startPosition);
            }
            else
            {
                startForce = new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(1300f, 1400f), 0);
                if (Enviroment == EnviromentType.Australia)
                    startForce.y = -startForce.y;
            }

            model.GetComponent<Rigidbody>().AddForce(startForce, ForceMode.Impulse);
        }
    }
    /// <summary>
    /// Same pattern as PumpkinController, using the dragon egg interval. BonusType.Pumpkin is
    /// passed only to choose the bonus depth lane.
    /// </summary>
    IEnumerator DragonEggController()
    {
        while (true)
        {
            var delay = SwordFeature.GetDragonEggInterval();

            while (delay > 0)
            {
                if (!isPausedBonuses)
                    delay -= Time.deltaTime;
                yield return null;
            }

            Vector3 startPosition = Vector3.zero;
            if (Enviroment == EnviromentType.Vesmir)
            {
                startPosition = getBonusStartPosition(FormationItem.BonusType.Pumpkin);
            }
            else
            {
                startPosition = new Vector3(0, -560, GetFreeIndent(default(FormationItem.ItemType), FormationItem.BonusType.Pumpkin));
            }

            if (Enviroment == EnviromentType.Australia)
                startPosition.y = -startPosition.y;

            ScriptModel model = Instantiate(DragonEggBonus, startPosition, Quaternion.identity) as ScriptModel;
            LevelController.ActiveItems.Add(model);

            Vector3 startForce = Vector3.zero;
            if (Enviroment == EnviromentType.Vesmir)
            {
                startForce = getBonusForce(startPosition);
            }
            else
            {
                startForce = new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(1300f, 1400f), 0);
                if (Enviroment == EnviromentType.Australia)
                    startForce.y = -startForce.y;
            }

            model.GetComponent<Rigidbody>().AddForce(startForce, ForceMode.Impulse);
        }
    }
    /// <summary>
    /// Same pattern as PumpkinController, using the money bag interval and the Pumpkin depth lane.
    /// </summary>
    IEnumerator MoneyBagController()
    {
        while (true)
        {
            var delay = SwordFeature.GetMoneyBagInterval();

            while (delay > 0)
            {
                if (!isPausedBonuses)
                    delay -= Time.deltaTime;
                yield return null;
            }

            Vector3 startPosition = Vector3.zero;
            if (Enviroment == EnviromentType.Vesmir)
            {
                startPosition = getBonusStartPosition(FormationItem.BonusType.Pumpkin);
            }
            else
            {
                startPosition = new Vector3(0, -560, GetFreeIndent(default(FormationItem.ItemType), FormationItem.BonusType.Pumpkin));
            }

            if (Enviroment == EnviromentType.Australia)
                startPosition.y = -startPosition.y;

            ScriptModel model = Instantiate(MoneyBagBonus, startPosition, Quaternion.identity) as ScriptModel;
            LevelController.ActiveItems.Add(model);

            Vector3 startForce = Vector3.zero;
            if (Enviroment == EnviromentType.Vesmir)
            {
                startForce = getBonusForce(startPosition);
            }
            else
            {
                startForce = new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(1300f, 1400f), 0);
                if (Enviroment == EnviromentType.Australia)
                    startForce.y = -startForce.y;
            }

            model.GetComponent<Rigidbody>().AddForce(startForce, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// The dragon egg feature level sets the size of the wave. Above 2, two 5-item waves start from
    /// opposite ends; at 2, one 7-item wave; at 1, one 5-item wave; below 1, nothing is thrown.
    /// </summary>
    public void ThrowSpringWave()
    {
        int dragonEggLevel = 0;
        if (SwordController.GetSword().HasFeature(SwordController.Type.Vajce, LevelNumber))
        {
            dragonEggLevel = SwordController.GetSword().GetFeature(SwordController.Type.Vajce).CurrentLevel;
        }
        if (dragonEggLevel > 2)
        {
            StartCoroutine(AnimSpringWave(5, false));
            StartCoroutine(AnimSpringWave(5, true));
        }
        else if (dragonEggLevel > 1)
        {
            StartCoroutine(AnimSpringWave(7));
        }
        else if (dragonEggLevel > 0)
        {
            StartCoroutine(AnimSpringWave(5));
        }
    }
    /// <summary>
    /// Launches itemsCount default-mask items in a row spread across 900 units, one every 0.2
    /// seconds. They start at y = -560 (560 in Australia) and get an impulse of 1450 (400 in
    /// Vesmir), upward or downward for Australia.
    /// </summary>
    IEnumerator AnimSpringWave(int itemsCount, bool rightSide = false)
    {
        // With 5 items the spacing is 900/4 = 225, so x runs from -450 to 450, or from 450 to -450
        // when rightSide is true.
        float itemsIndent = 900f / (itemsCount - 1);
        Vector3 startPosition = new Vector3((rightSide ? -1 : 1) * (1 - itemsCount) * itemsIndent / 2, (Enviroment == EnviromentType.Australia ? 560 : -560), GetFreeIndent(FormationItem.ItemType.Ananas, FormationItem.BonusType.None));
        for (int i = 0; i < itemsCount; i++)
        {
            var itemTypeLength = Common.getCheckedCount(defaultItemTypeMask);
            var itemTypeIndex = Common.getIndexFromMask(defaultItemTypeMask, UnityEngine.Random.Range(0, itemTypeLength));
            var itemType = (FormationItem.ItemType)(1 << itemTypeIndex);
            if (itemType == FormationItem.ItemType.Oliva)
                OliveCount++;

            startPosition.z = GetFreeIndent(itemType, FormationItem.BonusType.None);
            ScriptModel model = Instantiate(itemsFullPrefab[itemTypeIndex], startPosition, Quaternion.identity) as ScriptModel;

            TotalItems++;
            model.GetComponent<Rigidbody>().AddForce((Enviroment == EnviromentType.Australia ? Vector3.down : Vector3.up) * (Enviroment == EnviromentType.Vesmir ? 400 : 1450), ForceMode.Impulse);
            LevelController.ActiveItems.Add(model);
            startPosition += (rightSide ? -1 : 1) * Vector3.right * itemsIndent;

            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// InitBars sets the bars per mode; Count, OrderByCount and LivesByCount also spend the level
    /// count on each ThrowItem.
    /// </summary>
    public enum ModeType
    {
        Time,
        Energy,
        Lives,
        Order,
        Ingredients,
        Count,
        Target,
        OrderByCount,
        LivesByCount
    }
    public enum GameOverType
    {
        None,
        BombCut
    }
    public enum EnviromentType
    {
        Italy,
        USA,
        Egypt,
        Russia,
        India,
        Vesmir,
        Australia,
        Brazilia,
        Anglicko,
    }
    /// <summary>
    /// Random pool for BonusController, filtered by unlocks and sorted by bonus type in Awake.
    /// </summary>
    private ScriptModel[] BonusPrefabs;
    private bool isFrenzyFinished;
    /// <summary>
    /// The last pooled bonus thrown, excluded from the next pick.
    /// </summary>
    private FormationItem.BonusType lastBonus;
    private tk2dCamera tk2dCameraRef;
    /// <summary>
    /// Static and sorted by ItemType in Awake, so index n matches the item flag 1 &lt;&lt; n.
    /// </summary>
    public static ScriptModel[] itemsFullPrefab;

    public ScriptBackground Background { get; private set; }

    public static ModeType modeType;

    public static LevelController SINGLETON;
}
