/*
 * Immutable pair of a required feature type and the minimum owned level IsDependencyCompleted
 * checks for.
 */
using UnityEngine;

public class SwordDependency
{
    public SwordDependency(SwordController.Type type, int level)
    {
        Type = type;
        Level = level;
    }

    public SwordController.Type Type
    {
        get;
        private set;
    }

    public int Level
    {
        get;
        private set;
    }
}
