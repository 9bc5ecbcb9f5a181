/*
 * Hands GyroBase the object's current local x together with fixed numbers and a callback, and
 * writes each value that GyroBase reports back into local x.
 */
using UnityEngine;

public class UIGyro1 : MonoBehaviour
{
    public GyroManager mManager;

    // Start is called before the first frame update
    void Start()
    {
        GyroBase gyroBase = new GyroBase();
        gyroBase.mManager = mManager;
        gyroBase.Init(-40f, transform.localPosition.x, 40F, 0.1f, true, Change);
    }

    private void Change(float value)
    {
        // The two-argument Vector3 sets z to 0 and keeps y.
        this.transform.localPosition = new Vector3(value, transform.localPosition.y);
    }
}
