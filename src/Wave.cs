/*
 * Holds the alternative formations for one wave and a group ID; Init picks one formation at random
 * and initializes it, and Formation then returns that choice.
 */
using UnityEngine;

[System.Serializable]
public class Wave
{
	[SerializeField]
	private Formation[] formations;

    [SerializeField]
    private int groupID;

    /// <summary>
    /// Stays -1 until Init runs, so Formation returns null before then.
    /// </summary>
    private int random_index = -1;

    public Formation Formation
    {
        get
        {
            if (random_index < 0)
                return null;

            return formations[random_index];
        }
    }

    public int GroupID
    {
        get { return groupID; }
    }

    public void Init()
    {
        // Integer Random.Range excludes the upper bound, which gives an index from 0 to Length -
        // 1.
        random_index = Random.Range(0, formations.Length);

        Formation.Init();
    }

    public bool Contain(FormationCollectionData formationCollectionData, int formationEntryID)
    {
        foreach (Formation f in formations)
        {
            if (f.Contain(formationCollectionData, formationEntryID) == true)
                return true;
        }

        return false;
    }
}
