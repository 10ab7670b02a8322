/*
 * Tracks a combo chain: setting the item count derives a level, and each level change updates
 * statistics and DeltaTimescale, plays a sound and raises OnChainLevelChanged. While a level is
 * active, the child sprites fade in, scroll upward and fade out near the end of the countdown.
 * When the countdown runs out, Break resets everything. Awake must run first, because it collects
 * and hides the sprites.
 */
using System.Collections;
using UnityEngine;

public class ScriptBlitzEffect : MonoBehaviour
{
    private const float CHAINTIME = 6f;
    private const float CHAINTIMEWITHSWORD = 9f;
    private const float HIDETIME = 3f;
    private const float BLITZTIMEINCREMENT = 0.075f;

    public delegate void OnChainLevelChangedEventHandler(ScriptBlitzEffect sender);
    public event OnChainLevelChangedEventHandler OnChainLevelChanged;

    [SerializeField]
    private Color color;
    [SerializeField]
    private AudioClip comboBlitzStartSound;
    [SerializeField]
    private AudioClip comboBlitzSound;
    [SerializeField]
    private AudioClip comboBlitzEndSound;
    [SerializeField]
    private AudioClip[] chainSounds;

    /// <summary>
    /// Seconds of game time left before the chain breaks; any positive item count refills it to
    /// CHAINTIME.
    /// </summary>
    private float timeToElapse;
    private tk2dSprite[] elements;

    public int ChainLostCounter { get; private set; }

    public int MaxChain { get; private set; }

    public int ExtremeChainCount { get; private set; }

    public int ChainStartCount { get; private set; }

    public float DeltaTimescale { get; private set; }

    public bool isActive
    {
        get
        {
            return Level > 0;
        }
    }

    private int _itemsInChain;

    public int ItemsInChain
    {
        get
        {
            return this._itemsInChain;
        }

        set
        {
            this._itemsInChain = value;
            // Each new item restarts the full six-second countdown.
            if (this._itemsInChain > 0)
            {
                this.timeToElapse = CHAINTIME;
            }
            // Nine items make one level: for example, 20 items give level 2 and 8 give level 0.
            Level = this._itemsInChain / 9;
            // A new fade-in starts on every set while active, not only when the level changes.
            if (isActive)
                StartCoroutine(AnimShow());
        }
    }

    /// <summary>
    /// _level keeps the uncapped level. real_level is capped at 6, is what Level returns and
    /// indexes chainSounds.
    /// </summary>
    private int _level;
    private int real_level;
    public int Level
    {
        get
        {
            return this.real_level;
        }

        private set
        {
            if (this._level != value)
            {
                this._level = value;
                this.real_level = this._level < 7 ? this._level : 6;
                if (this._level > 0)
                {
                    if (this._level > this.MaxChain)
                    {
                        this.MaxChain = this._level;
                    }
                    if (this._level == 1)
                    {
                        this.ChainStartCount++;
                    }
                    if (this._level >= 6)
                    {
                        this.ExtremeChainCount++;
                    }

                    // real_level is between 1 and 6 here, so chainSounds needs six clips.
                    ScriptAudio.PlaySound(this.chainSounds[this.real_level - 1]);
                }

                // This is 0 at level 0 and up to 0.45 at the capped level 6.
                this.DeltaTimescale = this.real_level * BLITZTIMEINCREMENT;

                this.OnChainLevelChanged(this);
            }
        }
    }

    void Awake()
    {
        this.ChainLostCounter = 0;
        this.MaxChain = 0;
        this.ChainStartCount = 0;
        this.ExtremeChainCount = 0;
        this.DeltaTimescale = 0f;
        this.timeToElapse = 0f;
        this._level = 0;
        this._itemsInChain = 0;

        this.elements = this.GetComponentsInChildren<tk2dSprite>();

        foreach (var element in this.elements)
        {
            element.color = new Color(
                this.color.r,
                this.color.g,
                this.color.b,
                0f);
            element.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (this.isActive)
        {
            // Higher levels scroll faster, for example 240 units per second at level 2.
            // Subtracting 260 at the top makes the motion loop.
            this.transform.position += Vector3.up * Time.deltaTime * (160f + this.Level * 40f);
            if (this.transform.position.y >= 260f)
                this.transform.position -= Vector3.up * 260f;
        }

        if (this.timeToElapse > 0f)
        {
            this.timeToElapse -= Common.deltaGameTime;

            if (this.isActive)
            {
                // In the last three seconds alpha falls linearly: it is full color.a with 3
                // seconds left and half of it with 1.5 left.
                if (this.timeToElapse < HIDETIME)
                {
                    float alphaV = 2f;
                    Color color = new Color(
                        this.color.r,
                        this.color.g,
                        this.color.b,
                        (alphaV * this.timeToElapse / CHAINTIME) * this.color.a);
                    SetColor(color);

                    if (this.timeToElapse <= 0f)
                    {
                        this.Break();
                    }
                }
            }
            else if (this.timeToElapse <= 0f)
            {
                // A count below nine never shows, yet it still times out and adds to
                // ChainLostCounter.
                this.Break();
            }
        }
    }

    public void Break()
    {
        // Going through the setter drops Level to 0, which clears DeltaTimescale and raises the
        // event if a level was active.
        this.ItemsInChain = 0;
        this.timeToElapse = 0f;
        this.ChainLostCounter++;

        foreach (var element in this.elements)
        {
            element.color = new Color(element.color.r,
                                      element.color.g,
                                      element.color.b,
                                      0f);
            element.gameObject.SetActive(false);
        }
    }

    private IEnumerator AnimShow()
    {
        foreach (var element in this.elements)
        {
            element.gameObject.SetActive(true);
        }

        // Needs at least one child sprite. The fade starts from the current alpha and takes about
        // half a second.
        Color startColor = this.elements[0].color;
        Color finalColor = this.color;

        float t = 0f;
        while(t < 1f)
        {
            Color newColor = Color.Lerp(startColor, finalColor, t);
            SetColor(newColor);

            yield return null;
            t += 2f * Time.deltaTime;
        }

        SetColor(finalColor);
    }

    private void SetColor(Color color)
    {
        foreach (tk2dSprite sprite in this.elements)
        {
            sprite.color = color;
        }
    }
}
