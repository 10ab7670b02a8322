/*
 * Each frame, turns the object to face along the main camera's view, using orientation rotated by
 * the camera as up.
 */
using UnityEngine;

public class ScriptBilboard : MonoBehaviour
{
    public Vector3 orientation = Vector3.up;

    void Update()
    {
        this.transform.LookAt(this.transform.position + Camera.main.transform.rotation * Vector3.back, Camera.main.transform.rotation * orientation);
    }
}
