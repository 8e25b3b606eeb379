/*
 * Holds a float that moves linearly between two values as time is fed in by Update, while Get
 * reads it and IsCompleted reports when the duration is reached.
 */
using UnityEngine;

/// <summary>
/// A value that goes from one number to another over a time
/// </summary>
public class Interpolator {

    public enum EaseType { Linear }

    private float from;
    private float to;
    private float duration;
    private float time;

    public static Interpolator CREATE(EaseType easeType, float from, float to, float duration)
    {
        Interpolator interpolator = new Interpolator();
        interpolator.Init(from, to, duration);
        return interpolator;
    }

    public void Init(float from, float to, float duration)
    {
        this.from = from;
        this.to = to;
        this.duration = duration;
        time = 0;
    }

    public void Update()
    {
        Update(Time.deltaTime);
    }

    public void Update(float deltaTime)
    {
        // Time stops at the duration, so Get never passes the end value.
        time = Mathf.Min(time + deltaTime, duration);
    }

    public float Get()
    {
        // A duration of zero or less gives the end value at once: from 0 to 1 over 0 s reads 1.
        return from + (to - from) * (duration > 0 ? time / duration : 1);
    }

    public bool IsCompleted()
    {
        return time >= duration;
    }
}
