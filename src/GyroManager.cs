/*
 * Turns on the gyroscope in Awake and sets Instance for GyroBase.Init to register with. Each
 * Update passes the gravity's x component to every registered GyroBase.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 陀螺仪管理：每帧读取手机的倾斜，通知跟随它的 GyroBase
/// </summary>
public class GyroManager : MonoBehaviour
{
    public static GyroManager Instance;
    private List<GyroBase> gyroList = new List<GyroBase>();

    void Awake()
    {
        Instance = this;
        Input.gyro.enabled = true;
    }

    internal void add(GyroBase gyroBase)
    {
        gyroList.Add(gyroBase);
    }

    void Update()
    {
        // 左右倾斜：-1 到 1
        float tilt = Input.gyro.gravity.x;
        foreach (GyroBase gyroBase in gyroList)
        {
            gyroBase.follow(tilt);
        }
    }
}
