using UnityEngine;

/// <summary>
/// Bare behaviour that the static classes add to their kept objects to run coroutines on, as the
/// engine adds no MonoBehaviour itself.
/// </summary>
public class CoroutineRunner : MonoBehaviour
{
}
