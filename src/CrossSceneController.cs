using UnityEngine;

/// <summary>
/// Marker of the object the menu creates once and keeps across scene loads.
/// </summary>
public class CrossSceneController : MonoBehaviour
{
}
