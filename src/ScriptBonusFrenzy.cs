using UnityEngine;

/// <summary>
/// Overlay shown during the bonus wave; the environment picks its look.
/// </summary>
public class ScriptBonusFrenzy : MonoBehaviour
{
	public LevelController.EnviromentType Enviroment { get; set; }
}
