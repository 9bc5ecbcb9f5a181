/*
 * Widens the camera's field of view at Start when the screen is narrower than 16:9, keeping more
 * of the scene in view.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    void Start()
    {
        float windowWidth = Screen.width * (1080f / Screen.height);
        float sub = 1920 - windowWidth;
        if (sub > 0)
        {
            // Example on a 1440x1080 screen: sub is 480, so the field of view becomes 75.
            transform.GetComponent<Camera>().fieldOfView = 60 + (sub * 60 / 1920);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
