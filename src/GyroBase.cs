/*
 * Holds one value that follows the phone's sideways tilt. Init stores the range and registers with
 * mManager or, when that is null, with GyroManager.Instance, which then calls follow on every
 * Update.
 */
using System;
using UnityEngine;

/// <summary>
/// 跟随陀螺仪的一个值，保持在 min 与 max 之间
/// </summary>
public class GyroBase
{
    public GyroManager mManager;
    private float min, start, max, lerp, value;
    private bool enabled;
    private Action<float> onChange;

    public void Init(float min, float start, float max, float lerp, bool enabled, Action<float> onChange)
    {
        this.min = min;
        this.start = start;
        this.max = max;
        this.lerp = lerp;
        this.value = start;
        this.enabled = enabled;
        this.onChange = onChange;
        (mManager != null ? mManager : GyroManager.Instance).add(this);
    }

    internal void follow(float tilt)
    {
        if (!enabled) return;
        // Example: min 0, max 10, start 5 and tilt 0.5 give target 7.5; lerp 0.2 then moves value
        // from 5 to 5.5.
        float target = Mathf.Clamp(start + tilt * (max - min) / 2, min, max);
        value = Mathf.Clamp(Mathf.Lerp(value, target, lerp), min, max);
        onChange(value);
    }
}
