/*
 * Describes one item of a formation: a bit mask of the item types it may spawn, plus its own
 * random offset, force and delay. Init rolls these values from a template entry. Throw adds them
 * to the formation's values, optionally turns the horizontal force toward the vertical axis, and
 * passes the mask with the final position and force to LevelController.SINGLETON.ThrowItem.
 */
using System;
using UnityEngine;

[Serializable]
public class FormationItem
{
    public enum BonusType
    {
        None        = 0x0,
        Freeze      = 0x1,
        Freedom     = 0x2,
        Double      = 0x3,
        Pumpkin     = 0x4,
        DragonEgg   = 0x5,
        MoneyBag    = 0x6
    }

	/// <summary>
	/// Each type is a separate bit, so itemTypeMask can combine several types.
	/// </summary>
	public enum ItemType
	{
		Bomba		= 1 << 0,
		Brokolica	= 1 << 1,
		Cesnak		= 1 << 2,
		Cibula		= 1 << 3,
		Huba		= 1 << 4,
		Kukurica	= 1 << 5,
		Oliva		= 1 << 6,
		Paprika		= 1 << 7,
		Paradajka	= 1 << 8,
		Salama		= 1 << 9,
		Slanina		= 1 << 10,
		Sunka		= 1 << 11,
		Syr			= 1 << 12,
		Chilli		= 1 << 13,
		Ananas		= 1 << 14,
		Ancovicka	= 1 << 15,
		Figa		= 1 << 16,
		Losos		= 1 << 17,
		Ginger		= 1 << 18,
		Balloon		= 1 << 19,
		Jahoda		= 1 << 20,
		Hruska 		= 1 << 21,
		Pomaranc 	= 1 << 22
	}


	public static readonly int ItemTypeEverything;


    [SerializeField]
    private int itemTypeMask;


    static FormationItem()
    {
        // ORs together every ItemType value, bits 0 through 22, which gives 8388607 (2^23 - 1).
        ItemTypeEverything = 0;
        foreach (int itemType in Enum.GetValues(typeof(FormationItem.ItemType)))
        {
            ItemTypeEverything |= itemType;
        }
    }

    public int ItemTypeMask
    {
        get { return itemTypeMask; }
    }

    public Vector2 Position { get; private set; }
    public Vector2 Force { get; private set; }

    public float DelayAfter { get; private set; }

    public bool ForceCrossVerticalAxis { get; private set; }

    public void Init(FormationItemEntry formationItemEntry)
    {
        Position = new Vector2(UnityEngine.Random.Range(formationItemEntry.positionMin.x, formationItemEntry.positionMax.x), UnityEngine.Random.Range(formationItemEntry.positionMin.y, formationItemEntry.positionMax.y));
        Force = new Vector2(UnityEngine.Random.Range(formationItemEntry.forceMin.x, formationItemEntry.forceMax.x), UnityEngine.Random.Range(formationItemEntry.forceMin.y, formationItemEntry.forceMax.y));

        // Float Random.Range can return either bound, so equal bounds give a fixed delay.
        DelayAfter = UnityEngine.Random.Range(formationItemEntry.delayAfter.x, formationItemEntry.delayAfter.y);

        ForceCrossVerticalAxis = formationItemEntry.forceCrossVerticalAxis;
    }

    public void Throw(Vector2 formationPos, Vector2 formationForce)
    {
        Vector2 pos = formationPos + Position;
        Vector2 force = formationForce + Force;

        if (ForceCrossVerticalAxis)
        {
            // Flips the x force when it has the same sign as pos.x. For example, pos.x 3 with
            // force.x 2 becomes force.x -2, so the item heads across x = 0; at pos.x 0 nothing
            // changes.
            if (((pos.x>0) && (force.x>0)) || ((pos.x<0) &&(force.x<0)))
            {
                force.x = -force.x;
            }
        }

        LevelController.SINGLETON.ThrowItem(ItemTypeMask, new Vector3(pos.x, pos.y, 0), new Vector3(force.x, force.y, 0), false);
    }
}
