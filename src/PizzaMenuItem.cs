/*
 * Shows one pizza recipe row in a menu. An unlocked row shows name, position number, icon and
 * ingredient counts; a locked row shows a localized hint with the unlock level. Init must be
 * called first: it stores the pizza and position and fills the matching On or Off view. For a
 * reveal, BeforeAnimation hides everything, and AnimateLocked or AnimateUnlocked then builds the
 * row up again with typed text, scaling icons, sounds, particles and a shake of the active dialog.
 */
using System;
using UnityEngine;
using System.Collections;

public class PizzaMenuItem : MonoBehaviour
{
    [SerializeField]
    GameObject On;

    [SerializeField]
    GameObject Off;

    [SerializeField]
    EasyFontTextMesh position;

    [SerializeField]
    EasyFontTextMesh Name;

    [SerializeField]
    tk2dSprite Icon;

    [SerializeField]
    ScriptItem[] ItemsIcons;

    [SerializeField]
    EasyFontTextMesh[] ItemsTexts;

    [SerializeField]
    EasyFontTextMesh TextLocked;

    [SerializeField]
    GameObject ObjPizzaLocked;

    [SerializeField]
    tk2dSlicedSprite Background;

    [SerializeField]
    ParticleSystem ParticlesPizza;

    [SerializeField]
    GameObject[] QuestionMarks;

    [SerializeField]
    AudioClip[] SoundIngredient;

    [SerializeField]
    AudioClip SoundPizza;

    [SerializeField]
    AudioClip SoundQuestionMark;

    PizzaMenuController.Pizza Pizza;

    [HideInInspector]
    public int pos;

    public void Init(int position, PizzaMenuController.Pizza pizza, bool unlocked)
    {
        Pizza = pizza;
        pos = position;

        if (unlocked)
        {
            Off.SetActive(false);
            On.SetActive(true);
            InitUnlocked();
        }
        else
        {
            Off.SetActive(true);
            On.SetActive(false);
            InitLocked();
        }
    }

    void InitUnlocked()
    {
        Name.Text = Pizza.name;
        position.Text = pos + ".";
        Icon.SetSprite(Pizza.type.ToString());
        SetIngredients();
    }

    void InitLocked()
    {
        // Locked rows hide position and background. The position text is still filled although it
        // is hidden.
        position.gameObject.SetActive(false);
        Background.gameObject.SetActive(false);

        position.Text = pos + ".";
        // The localized format string receives the unlock level as argument 0.
        TextLocked.Text = String.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("DialogPizzeria.NextRecipe"), Pizza.unlockLevel);
    }

    void SetIngredients()
    {
        int count;
        int ingredient = 0;
        // Each item type with a positive count fills the next free slot, so the used slots are
        // always contiguous from slot 0.
        foreach (FormationItem.ItemType item in System.Enum.GetValues(typeof(FormationItem.ItemType)))
        {
            // Search number of items needed for pizza
            count = ScriptOrder.GetItemCountInOrder(Pizza.type, item);
            // For example, two types needed 2 and 1 times fill slots 0 and 1 with "2x" and "1x",
            // and slots 2 to 4 are hidden below.
            if (count > 0)
            {
                ItemsIcons[ingredient].gameObject.SetActive(true);
                ItemsTexts[ingredient].gameObject.SetActive(true);
                ItemsIcons[ingredient].ItemType = item;
                ItemsTexts[ingredient].Text = count + "x";
                ingredient++;
            }
        }

        // Disable unused buttons
        for (int i = ingredient; i < 5; i++)
        {
            ItemsIcons[i].gameObject.SetActive(false);
            ItemsTexts[i].gameObject.SetActive(false);
        }
    }


    public void BeforeAnimation()
    {
        // Hides both views, the background and the position, so the animations start from blank.
        On.SetActive(false);    
        Off.SetActive(false);
        Background.gameObject.SetActive(false);
        position.gameObject.SetActive(false);
    }

    public IEnumerator AnimateLocked()
    {
        Off.SetActive(true);
        String tmpText = TextLocked.Text;
        int steps = tmpText.Length;
        TextLocked.Text = string.Empty;

        ObjPizzaLocked.SetActive(true);
        for (int j = 0; j < QuestionMarks.Length; j++)
        {
            QuestionMarks[j].gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(0.25f);

        // Reveals the text one character per frame, starting from the empty string at i 0.
        for (int i = 0; i <= tmpText.Length; i++)
        {
            TextLocked.Text = tmpText.Substring(0, i);
            yield return null;
        }

        TextLocked.Text = tmpText;

        yield return null;

        // Question marks pop in one after another, 0.15 s apart.
        for (int j = 0; j < QuestionMarks.Length; j++)
        {
            QuestionMarks[j].gameObject.SetActive(true);
            StartCoroutine(AnimScaleQuestionMarks(QuestionMarks[j], j * 0.15f));
        }

        yield return null;
    }

    public IEnumerator AnimateUnlocked()
    {
        On.SetActive(true);
        Background.gameObject.SetActive(true);
        position.gameObject.SetActive(false);
        Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, 0);

        int counterIngredients = 0;

        // Counts the slots SetIngredients left active and hides them. Because those slots are
        // contiguous, the reveal loop below can show slots 0 to counterIngredients-1.
        for (int i = 0; i < ItemsIcons.Length; i++)
        {
            if (ItemsIcons[i].gameObject.activeSelf)
            {
                counterIngredients++;
                ItemsIcons[i].gameObject.SetActive(false);
                ItemsTexts[i].gameObject.SetActive(false);
            }
        }
        Icon.gameObject.SetActive(false);

        String tmpText = Name.Text;
        int steps = tmpText.Length;
        Name.Text = string.Empty;

        yield return new WaitForSeconds(0.15f);

        // Background alpha rises by 4 per second, taking about 0.25 s, and is then set to exactly
        // 1.
        for (float t = 0; t < 1; t += 4 * Time.deltaTime)
        {
            Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, t);
            yield return null;
        }

        Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, 1);
        position.gameObject.SetActive(true);

        for (int i = 0; i <= tmpText.Length; i++)
        {
            Name.Text = tmpText.Substring(0, i);
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < counterIngredients; i++)
        {
            ItemsIcons[i].gameObject.SetActive(true);
            ItemsTexts[i].gameObject.SetActive(true);
            // Each ingredient shrinks from triple size to normal over about a third of a second
            // before the next one starts.
            for (float t = 0; t < 1; t += Time.deltaTime * 3)
            {
                ItemsIcons[i].transform.localScale = Vector3.Lerp(Vector3.one * 3, Vector3.one, t);
                ItemsTexts[i].transform.localScale = Vector3.Lerp(Vector3.one * 3, Vector3.one, t);
                yield return null;
            }
            
            // Uses the ingredient's own sound while clips last, then repeats the last clip;
            // SoundIngredient must not be empty.
            if (i < SoundIngredient.Length)
            {
                ScriptAudio.PlaySound(SoundIngredient[i]);
            }
            else
            {
                ScriptAudio.PlaySound(SoundIngredient[SoundIngredient.Length - 1]);
            }

            ItemsIcons[i].transform.localScale = Vector3.one;
            ItemsTexts[i].transform.localScale = Vector3.one;
        }

        yield return new WaitForSeconds(0.1f);
        Icon.gameObject.SetActive(true);

        Color startColor = new Color(Icon.color.r, Icon.color.g, Icon.color.b, 0);
        Color endColor = new Color(Icon.color.r, Icon.color.g, Icon.color.b, 1);

        Icon.color = startColor;

        // The icon fades in while shrinking from 3 to 0.9 over about half a second.
        for (float t = 0; t < 1; t += Time.deltaTime * 2)
        {
            Icon.scale = Vector3.Lerp(Vector3.one * 3, Vector3.one * 0.9f, t);
            Icon.color = Color.Lerp(startColor, endColor, t);
            yield return null;
        }

        ScriptAudio.PlaySound(SoundPizza);

        Icon.scale = Vector3.one * 0.9f;
        ParticlesPizza.gameObject.SetActive(true);
        ParticlesPizza.Play();

        yield return StartCoroutine(AnimShake(7, 0.15f));
    }

    IEnumerator AnimShake(float intensity, float duration)
    {
        Transform dialog = Dialog.GetActiveDialog().transform;
        Vector3 tempPosition;
        Vector3 startPosition = dialog.localPosition;

        // t advances by deltaTime/duration, so the shake lasts duration seconds. The magnitude
        // falls linearly; for example, intensity 7 at t 0.5 gives offsets up to 3.5 on each axis.
        for (float t = 0; t < 1; t += Time.deltaTime / (duration))
        {
            float magnitude = intensity * (1.0f - t);
            tempPosition = startPosition + (Vector3.right * UnityEngine.Random.Range(-magnitude, magnitude)) + (Vector3.up * UnityEngine.Random.Range(-magnitude, magnitude));
            dialog.localPosition = tempPosition;
            yield return null;
        }

        dialog.localPosition = startPosition;
    }
   
    IEnumerator AnimScaleQuestionMarks(GameObject obj, float delay)
    {
        obj.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(delay);
        ScriptAudio.PlaySound(SoundQuestionMark);
        // After its delay, scales from zero to full size with easeOutBack over about 0.29 s.
        for (float t = 0; t < 1; t += 3.5f * Time.deltaTime)
        {
            obj.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
            yield return null;
        }

        obj.transform.localScale = Vector3.one;
    }
}
