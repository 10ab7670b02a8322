/*
 * Looks up one formation template by ID in a collection asset, rolls its random values, and then
 * throws its items one after another. Init must run before Throw. Init finds and caches the
 * template and draws a shared Position, Force and Duration from the template's min and max ranges.
 * It then resizes the serialized items to the template's item count and initializes each item from
 * the template item at the same index. Throw is a coroutine that throws each item with the
 * formation's offset and force, waits out each item's delay, and stops once isBreaked is set.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Formation
{
	[SerializeField]
	private FormationCollectionData formationCollectionData;

	[SerializeField]
	private int formationEntryID;

	[SerializeField]
	private FormationItem[] items;


	/// <summary>
	/// Not serialized; it is set by the first successful Init and reused by later calls, which only
	/// re-roll the random values.
	/// </summary>
	private FormationEntry formationEntry;


	public string Name
	{
		get { return formationEntry.name; }
	}

	public int ItemsCount
	{
		get { return formationEntry.items.Length; }
	}

	public Vector2 Position { get; private set; }
	public Vector2 Force { get; private set; }

	public float Duration { get; private set; }

	/// <summary>
	/// Throw checks this before each item, so setting it true stops the remaining items; Init
	/// resets it to false.
	/// </summary>
	public bool isBreaked { get; set; }

	public bool Contain(FormationCollectionData formationCollectionData, int formationEntryID)
	{
        // Matches only when both the collection asset reference and the entry ID are equal.
        return (this.formationCollectionData == formationCollectionData && this.formationEntryID == formationEntryID);
	}

	public void Init()
	{
        isBreaked = false;

        if (formationEntry == null)
        {
            foreach (FormationEntry entry in formationCollectionData.entries)
            {
                if (entry.ID == formationEntryID)
                {
                    formationEntry = entry;
                    break;
                }
            }
        }

        if (formationEntry == null)
        {
            Debug.LogError("Nepodarilo sa inicializovat formaciu! ID=" + formationEntryID);
            return;
        }    

        Position = new Vector2(UnityEngine.Random.Range(formationEntry.positionMin.x, formationEntry.positionMax.x), UnityEngine.Random.Range(formationEntry.positionMin.y, formationEntry.positionMax.y));
        Force = new Vector2(UnityEngine.Random.Range(formationEntry.forceMin.x, formationEntry.forceMax.x), UnityEngine.Random.Range(formationEntry.forceMin.y, formationEntry.forceMax.y));

        Duration = UnityEngine.Random.Range(formationEntry.duration.x, formationEntry.duration.y);

		// With 3 template items and 5 serialized items, the first 3 are kept. With 5 template
		// items and 3 serialized items, the 3 are copied and 2 fresh items are added. Either way,
		// the loop below can index both arrays alike.
		if (formationEntry.items.Length < items.Length)
        {
            Debug.LogError("Template formacie ma definovanych menej itemov ako sa ocakava.");
            FormationItem[] temp = items;
            items = new FormationItem[formationEntry.items.Length];
            Array.Copy(temp, items, formationEntry.items.Length);
        }
        else if (formationEntry.items.Length > items.Length)
        {
            Debug.LogError("Template formacie ma definovanych viac itemov ako sa ocakava.");
            FormationItem[] temp = items;
            items = new FormationItem[formationEntry.items.Length];
            Array.Copy(temp, items, temp.Length);

            for (int i = temp.Length; i < items.Length; i++)
            {
                items[i] = new FormationItem();
            }
        }

        for (int i = 0; i < items.Length; i++)
        {
            items[i].Init(formationEntry.items[i]);
        }
	}

    public IEnumerator Throw()
    {		
        foreach (FormationItem f in items)
        {
            if (isBreaked)
                break;

            f.Throw(Position, Force);

            float delayAfter = f.DelayAfter;
            		
			// A zero delay throws the next item in the same frame.
			if (delayAfter != 0)
				yield return new WaitForSeconds(delayAfter);
        }
    }
}
