/*
 * Randomizes each splash's duration and rotation once at start, and tints every child sprite at
 * once through the write-only color setter.
 */
using UnityEngine;

public class ScriptBaloonSplash : MonoBehaviour
{
    [SerializeField]
    private ScriptSplash[] splashSprite;

    public Color color
    {
        set
        {
            foreach (tk2dSprite sprite in this.GetComponentsInChildren<tk2dSprite>())
            {
                sprite.color = value;
            }
        }
    }

    void Start()
    {
        foreach (ScriptSplash splash in this.splashSprite)
        {
            splash.Duration = UnityEngine.Random.Range(20f, 30f);
            // The integer overload gives whole degrees from 0 to 359.
            splash.transform.Rotate(0f, 0f, UnityEngine.Random.Range(0, 360));
        }
    }
}
