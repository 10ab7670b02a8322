using UnityEngine;

/// <summary>
/// Loading spinner; shown and hidden through its object.
/// </summary>
public class CheeseLoading : MonoBehaviour
{
}
