/*
 * Spawns floating bonus texts from prefabs and keeps them from overlapping. Each Create method
 * instantiates a text at the given position, nudges it away from the texts already listed and
 * clamps it inside a box of the configured size centred on this object. It then subscribes to the
 * text's state changes, sets its values, parents it here and adds it to the list. When a text
 * reports Hided it is removed from the list, so only live texts take part in later placement.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextController : MonoBehaviour
{
    [SerializeField]
    ScriptComboText comboTextPrefab;
    [SerializeField]
    ScriptCriticalText criticalTextPrefab;
    [SerializeField]
    ScriptCoinsText coinsTextPrefab;
    [SerializeField]
    ScriptDeflectText deflectTextPrefab;
    [SerializeField]
    Vector2 size;

    /// <summary>
    /// Texts currently on screen, used as obstacles by FixPosition.
    /// </summary>
    List<ScriptText> texts = new List<ScriptText>();

    /// <summary>
    /// Draws the placement box in the editor while this object is selected.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(transform.position, size);
    }

    void OnTextStateChanged(ScriptText sender)
    {
        if (sender.CurrentState == ScriptText.State.Hided)
        {
            texts.Remove(sender);
            Destroy(sender.gameObject);
        }
    }

    /// <summary>
    /// Makes a single pass over the existing texts, resolving each overlap as it is met, then
    /// clamps to the box; the result is applied once at the end.
    /// </summary>
    void FixPosition(ScriptText scriptText)
    {
        Vector3 fixPosition = scriptText.transform.position;

        // Puts the text at this object's depth.
        fixPosition.z = gameObject.transform.position.z;

        // Starts true, so the first overlap may move along y; after a y move, the next overlap is
        // resolved along x.
        bool xFixed = true;

        //check out texts
        foreach (ScriptText text in texts)
        {
            // Every text needs a BoxCollider2D; the summed half sizes are the centre distance at
            // which two boxes just touch.
            Vector2 sumSize = (scriptText.GetComponent<Collider2D>() as BoxCollider2D).size/2 +
                              (text.GetComponent<Collider2D>() as BoxCollider2D).size/2;
            // Distance uses the position as adjusted so far, so each test sees earlier shifts.
            Vector3 distance = fixPosition - text.transform.position;
            // Positive on both axes means overlap, e.g. half sizes summing to (2, 1) with centres
            // (0.5, 0.3) apart give (1.5, 0.7).
            Vector2 intersectSize = new Vector2(sumSize.x - Mathf.Abs(distance.x), sumSize.y - Mathf.Abs(distance.y));

            if (intersectSize.x > 0 && intersectSize.y > 0)
            {
                // Moves along the axis with the smaller overlap; in the example y overlaps less,
                // so the text is set 1 unit above the other.
                if (intersectSize.y < intersectSize.x && xFixed)
                {
                    // Placed edge to edge on the side where it already lies; at zero distance it
                    // goes below, or to the left for x.
                    fixPosition.y = text.transform.position.y + (distance.y > 0 ? sumSize.y : -sumSize.y);
                    xFixed = false;
                }
                else
                {
                    fixPosition.x = text.transform.position.x + (distance.x > 0 ? sumSize.x : -sumSize.x);
                    xFixed = true;
                }
            }
        }

        //fix position inside the box
        if (fixPosition.x > transform.position.x + (size.x - (scriptText.GetComponent<Collider2D>() as BoxCollider2D).size.x) / 2)
        {
            fixPosition.x = transform.position.x 
                + (size.x - (scriptText.GetComponent<Collider2D>() as BoxCollider2D).size.x) / 2;
        }
        else if (fixPosition.x < transform.position.x - (size.x - (scriptText.GetComponent<Collider2D>() as BoxCollider2D).size.x) / 2)
        {
            fixPosition.x = transform.position.x
                - (size.x - (scriptText.GetComponent<Collider2D>() as BoxCollider2D).size.x) / 2;
        }
        // Same clamp on y, using the heights.
        if (fixPosition.y > transform.position.y + (size.y - (scriptText.GetComponent<Collider2D>() as BoxCollider2D).size.y) / 2)
        {
            fixPosition.y = transform.position.y
                + (size.y - (scriptText.GetComponent<Collider2D>() as BoxCollider2D).size.y) / 2;
        }
        else if (fixPosition.y < transform.position.y - (size.y - (scriptText.GetComponent<Collider2D>() as BoxCollider2D).size.y) / 2)
        {
            fixPosition.y = transform.position.y
                - (size.y - (scriptText.GetComponent<Collider2D>() as BoxCollider2D).size.y) / 2;
        }
        scriptText.transform.position = fixPosition;
    }

    public void CreateComboText(Vector3 position, int comboScore, int comboExtraBonus)
    {
        var text = Instantiate(comboTextPrefab, position, Quaternion.identity)
                    as ScriptComboText;

        // The new text is placed before it joins the list, so it is never tested against itself.
        FixPosition(text);

        // Subscribing right after Instantiate, before the text's Start, lets this controller see
        // every state change.
        text.OnStateChanged += OnTextStateChanged;
        text.ScoreBonus = comboScore;
        // A value above zero also makes the combo text show its extra bonus when it reaches
        // Showed.
        text.ExtraBonus = comboExtraBonus;
        // Setting Transform.parent keeps the world position, so the fixed placement survives
        // parenting.
        text.transform.parent = gameObject.transform;

        texts.Add(text);
    }

    public void CreateCriticalText(Vector3 position, int criticalScore)
    {
        var text = Instantiate(criticalTextPrefab, position, Quaternion.identity)
                    as ScriptCriticalText;

        FixPosition(text);

        text.OnStateChanged += OnTextStateChanged;
        text.ScoreBonus = criticalScore;
        text.transform.parent = gameObject.transform;

        texts.Add(text);
    }

    public void CreateCoinsText(Vector3 position, int coinsBonus)
    {
        var text = Instantiate(coinsTextPrefab, position, Quaternion.identity)
                    as ScriptCoinsText;

        FixPosition(text);

        text.OnStateChanged += OnTextStateChanged;
        text.CoinsBonus = coinsBonus;
        text.transform.parent = gameObject.transform;

        texts.Add(text);
    }

    public void CreateDeflectText(Vector3 position, int deflectLeft)
    {
        var text = Instantiate(deflectTextPrefab, position, Quaternion.identity)
                    as ScriptDeflectText;

        FixPosition(text);

        text.OnStateChanged += OnTextStateChanged;
        // Zero or less shows the none-left message instead of a count.
        text.Count = deflectLeft;
        text.transform.parent = gameObject.transform;

        texts.Add(text);
    }
}
