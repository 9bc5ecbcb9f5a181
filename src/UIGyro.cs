/*
 * Hands GyroBase the object's current local y together with fixed numbers and a callback, and
 * writes each value that GyroBase reports back into local y.
 */
using UnityEngine;

public class UIGyro : MonoBehaviour
{
    public GyroManager mManager;
    // Start is called before the first frame update
    void Start() {
        GyroBase gyroBase = new GyroBase();
        gyroBase.mManager = mManager;
        gyroBase.Init(80f, transform.localPosition.y, 90F, 0.1f, true, Change);
    }

    private void Change(float value)
    {
        // The two-argument Vector3 sets z to 0 and keeps x.
        this.transform.localPosition = new Vector3(transform.localPosition.x, value);
    }
}
