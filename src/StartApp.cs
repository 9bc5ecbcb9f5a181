using UnityEngine;
using UnityEngine.UI;

public class StartApp : MonoBehaviour
{



    // Start is called before the first frame update
    void Start()
    {
        int height = Screen.height;
        int width = Screen.width;
        Debug.Log(width + ", " + height);
        Debug.Log(0000000000);
        // SYSTEM is set before the first panel is pushed.
        GlobalData.systemInfo();
        UIManager.Instance.PushPanel("start");
        // Keeps the screen awake for the whole run.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

    }

    // Update is called once per frame
    void Update()
    {

    }
}
