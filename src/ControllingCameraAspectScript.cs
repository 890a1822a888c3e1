/*
 * Sets the attached camera's orthographic size to 2.4 when it starts.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ControllingCameraAspectScript : MonoBehaviour {

    void Start()
    {
        Camera mainCamera = GetComponent<Camera>();
        mainCamera.orthographicSize = 2.4f;
    }

}
