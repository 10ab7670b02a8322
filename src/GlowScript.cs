using UnityEngine;

/// <summary>
/// Pulsing glow of a button; switched on and off through enabled.
/// </summary>
public class GlowScript : MonoBehaviour
{
}
